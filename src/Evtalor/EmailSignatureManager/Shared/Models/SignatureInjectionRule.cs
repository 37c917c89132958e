/*
 * Holds one user-defined signature injection rule and writes it into a table row through a
 * DataChangeManager. Every property setter compares the new value with its backing field and sets
 * IsChanged only on a real change. Save stamps the creator and modifier, builds an XML fragment of
 * method-specific flags for the Data column, maps the text columns and then commits when needed.
 * After a successful commit it calls MarkUnchanged. Default-method rules reuse the TextToReplace
 * column for their do-not-add text, so what that column holds depends on Method.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Text;

using Evtalor.Common;
using Evtalor.Common.Signatures.Injection;
using Evtalor.DataAccessShared;
using Evtalor.DataAccessShared.Enumerations;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.Enumerations;

namespace Evtalor.EmailSignatureManager.Shared.Models
{
    public partial class SignatureInjectionRule : DataObjectBase, IUserDefinedInjectionRule
    {
        /// <summary>
        /// Backing fields for the properties below, hidden from the debugger's variable windows so
        /// only the property values show there; each setter writes its field directly and then sets
        /// IsChanged.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int mId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private String mName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private String mDescription;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int mOrdinal;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private String mDoNotAddIfMessageContains;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Boolean mAnywhereInMessage;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private String mTextToReplace;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Boolean mDirectReplacement;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Boolean mCheckNewLinePrefix;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Boolean mCheckNewLineSuffix;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Boolean mApplyToHtml;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Boolean mApplyToPlainText;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Boolean mActive;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private String mCreatedBy;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private String mModifiedBy;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private InjectionMethod mInjectionMethod = InjectionMethod.Normal;
        /// <summary>
        /// Starts true, so a rule is case sensitive unless a setter or loader clears it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Boolean mIsCaseSensitive = true;
        /// <summary>
        /// MinValue marks a rule that has never been stamped; Save replaces it on the first save of
        /// a new row.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime mCreatedDateTime = DateTime.MinValue;

        /// <summary>
        /// The field already defaults to Normal, so passing Normal leaves IsChanged untouched.
        /// Passing Default, as BuildDefault does, goes through the setter and marks the new rule
        /// changed at once.
        /// </summary>
        public SignatureInjectionRule(InjectionMethod method = InjectionMethod.Normal)
        {
            Method = method;
        }

        /// <summary>
        /// Starts from the Normal defaults, so any field that Populate does not read keeps its
        /// field default. The caller must already have advanced the reader to a row.
        /// </summary>
        internal SignatureInjectionRule(IDataReader reader)
            : this(InjectionMethod.Normal)
        {
            Populate(reader);
        }

        /// <summary>
        /// Wraps a standard match-and-replace rule. With direct replacement, the options' content
        /// flags are ignored and the rule is forced to HTML only with no new-line checks; otherwise
        /// the four flags are copied as given. For example, options with DirectReplacement true and
        /// ApplyToPlainTextContent true still give ApplyToPlainText false.
        /// </summary>
        internal SignatureInjectionRule(string name, MatchAndReplaceInjectionOptions options)
            : this(InjectionMethod.Normal)
        {
            Name = name;
            TextToReplace = options.TextToMatch;
            DirectReplacement = options.DirectReplacement;
            if (options.DirectReplacement != true)
            {
                ApplyToHtml = options.ApplyToHtmlContent;
                ApplyToPlainText = options.ApplyToPlainTextContent;
                CheckNewLinePrefix = options.RequiresNewLinePrefix;
                CheckNewLineSuffix = options.RequiresNewLineSuffix;
            }
            else
            {
                ApplyToHtml = true;
                ApplyToPlainText = false;
                CheckNewLinePrefix = false;
                CheckNewLineSuffix = false;
            }
        }

        /// <summary>
        /// Names used in the rule's XML; Save builds its Data fragment from the Data root and the
        /// element names below, so renaming one changes what newly saved rows contain.
        /// </summary>
        public static class Constants
        {
            internal const String XML_ELEMENT_NAME_ROOT = "Rule";
            internal const String XML_ATTRIBUTE_NAME_LIMITED = "Limited";

            internal const String XML_ELEMENT_NAME_DATA_ROOT = "Data";

            internal const String XML_ELEMENT_NAME_ID = "Id";
            internal const String XML_ELEMENT_NAME_NAME = "Name";
            internal const String XML_ELEMENT_NAME_ORDINAL = "Ordinal";
            internal const String XML_ELEMENT_NAME_METHOD = "Method";
            internal const String XML_ELEMENT_NAME_IS_DEFAULT_RULE = "IsDefaultRule";

            internal const String XML_ELEMENT_NAME_DO_NOT_ADD_IF_SIGNATURE_CONTAINS = "DoNotAddIfSignatureContains";
            internal const String XML_ELEMENT_NAME_ANYWHERE_IN_MESSAGE = "AnywhereInMessage";

            internal const String XML_ELEMENT_NAME_TEXT_TO_REPLACE = "TextToReplace";
            internal const String XML_ELEMENT_NAME_DIRECT_REPLACEMENT = "DirectReplacement";
            internal const String XML_ELEMENT_NAME_IS_CASE_SENSITIVE = "IsCaseSensitive";
            internal const String XML_ELEMENT_NAME_CHECK_NEW_LINE_PREFIX = "CheckNewLinePrefix";
            internal const String XML_ELEMENT_NAME_CHECK_NEW_LINE_SUFFIX = "CheckNewLineSuffix";
            internal const String XML_ELEMENT_NAME_APPLY_TO_HTML = "ApplyToHtml";
            internal const String XML_ELEMENT_NAME_APPLY_TO_PLAIN_TEXT = "ApplyToPlainText";
            internal const String XML_ELEMENT_NAME_ACTIVE = "Active";

            internal const String KEY_APPLY_TO_HTML = "APPLY_TO_HTML";
            internal const String KEY_APPLY_TO_PLAIN_TEXT = "APPLY_TO_PLAIN_TEXT";
            internal const String KEY_CHECK_IS_CASE_SENSITIVE = "IS_CASE_SENSITIVE";
            internal const String KEY_CHECK_NEW_LINE_PREFIX = "NEW_LINE_PREFIX";
            internal const String KEY_CHECK_NEW_LINE_SUFFIX = "NEW_LINE_SUFFIX";
        }

        /// <summary>
        /// Writes the rule into its row and commits when needed. The guards reject a null manager
        /// and an undefined or Unknown mode before any row is fetched. A new row is always
        /// committed even when commit is false, because its ID is known only from LastIdentity
        /// afterwards. An existing row with commit false only stages the changes and returns true.
        /// When CommitChanges reports failure, Id is not updated and MarkUnchanged is not called.
        /// </summary>
        internal override bool Save(DataChangeManager manager,
                                    SaveObjectMode mode,
                                    bool commit = true,
                                    bool isDuringImport = false)
        {
            Guard.NotNull(nameof(manager), manager);
            Guard.EnumDefined(nameof(mode), mode);
            Guard.EnumIsNot(nameof(mode), mode, SaveObjectMode.Unknown);

            var saved = false;
            // One timestamp and one user name serve both the created and the modified stamps, so
            // on a first save the two are equal.
            var now = DateTime.Now;
            var userName = SignUtilities.GetCurrentUserName();

            // Fetches or creates the row keyed by Id in the ID column; isNew tells the later steps
            // whether to add the row to the table and read back the identity.
            manager.GetRowForObject(Id, "ID", mode,
                                    out var row,
                                    out var isNew);

            // The creator fields are also filled when CreatedBy is blank on an existing row, so
            // such a row takes the current user and time instead of staying empty.
            if (isNew == true || String.IsNullOrWhiteSpace(CreatedBy) == true)
            {
                CreatedBy = userName;
                CreatedDateTime = now;
            }

            // The modified stamps are refreshed on every save, even when no other field changed.
            ModifiedBy = userName;
            ModifiedDateTime = now;

            // The Data column holds an XML fragment under a Data root. Its flags are written in a
            // fixed order, and which of them appear depends on Method.
            var dataBuilder = new StringBuilder();

            using (var xmlWriter = XmlSerialisationUtilities.GetXmlWriter(dataBuilder, false, Encoding.Unicode, true))
            {
                xmlWriter.WriteStartElement(Constants.XML_ELEMENT_NAME_DATA_ROOT);
                xmlWriter.WriteElementString(Constants.XML_ELEMENT_NAME_METHOD, Method);

                // IsDefaultRule is derived from Method. It is written with the IsFalse mode, while
                // the other flags use IsTrue.
                xmlWriter.WriteElementString(Constants.XML_ELEMENT_NAME_IS_DEFAULT_RULE, IsDefaultRule,
                                             default(BooleanSerialisationMode), OnlyWriteBooleanWhen.IsFalse);
                xmlWriter.WriteElementString(Constants.XML_ELEMENT_NAME_ACTIVE, Active,
                                             default(BooleanSerialisationMode), OnlyWriteBooleanWhen.IsTrue);
                xmlWriter.WriteElementString(Constants.XML_ELEMENT_NAME_APPLY_TO_HTML, ApplyToHtml,
                                             default(BooleanSerialisationMode), OnlyWriteBooleanWhen.IsTrue);
                xmlWriter.WriteElementString(Constants.XML_ELEMENT_NAME_APPLY_TO_PLAIN_TEXT, ApplyToPlainText,
                                             default(BooleanSerialisationMode), OnlyWriteBooleanWhen.IsTrue);

                xmlWriter.WriteElementString(Constants.XML_ELEMENT_NAME_IS_CASE_SENSITIVE, IsCaseSensitive,
                                             default(BooleanSerialisationMode), OnlyWriteBooleanWhen.IsTrue);

                // Only Normal rules carry the new-line and direct-replacement flags, and only
                // Default rules carry AnywhereInMessage; a rule with any other method gets just
                // the common flags above.
                if (Method == InjectionMethod.Normal)
                {
                    xmlWriter.WriteElementString(Constants.XML_ELEMENT_NAME_CHECK_NEW_LINE_PREFIX, CheckNewLinePrefix,
                                                 default(BooleanSerialisationMode), OnlyWriteBooleanWhen.IsTrue);
                    xmlWriter.WriteElementString(Constants.XML_ELEMENT_NAME_CHECK_NEW_LINE_SUFFIX, CheckNewLineSuffix,
                                                 default(BooleanSerialisationMode), OnlyWriteBooleanWhen.IsTrue);
                    xmlWriter.WriteElementString(Constants.XML_ELEMENT_NAME_DIRECT_REPLACEMENT, DirectReplacement,
                                                 default(BooleanSerialisationMode), OnlyWriteBooleanWhen.IsTrue);
                }
                else if (Method == InjectionMethod.Default)
                {
                    xmlWriter.WriteElementString(Constants.XML_ELEMENT_NAME_ANYWHERE_IN_MESSAGE, AnywhereInMessage,
                                                 default(BooleanSerialisationMode), OnlyWriteBooleanWhen.IsTrue);
                }

                xmlWriter.WriteEndElement();
            }

            var isDirtyForUpdate = false;

            isDirtyForUpdate |= row.UpdateFieldValue("Name", Name);
            isDirtyForUpdate |= row.UpdateFieldValue("Description", Description);
            isDirtyForUpdate |= row.UpdateFieldValue("Ordinal", Ordinal);

            // The single TextToReplace column is shared: Default rules store their do-not-add text
            // there and other rules their match text, with null saved as an empty string. For
            // example, a Default rule whose DoNotAddIfMessageContains is null writes an empty
            // string and ignores its TextToReplace value.
            if (Method == InjectionMethod.Default)
            {
                var dnaOrEmpty = DoNotAddIfMessageContains ?? String.Empty;

                isDirtyForUpdate |= row.UpdateFieldValue("TextToReplace", dnaOrEmpty);
            }
            else
            {
                var toReplaceOrEmpty = TextToReplace ?? String.Empty;

                isDirtyForUpdate |= row.UpdateFieldValue("TextToReplace", toReplaceOrEmpty);
            }

            // The builder is read only after the using block has disposed the writer, so the XML
            // is flushed and complete when the column is set.
            isDirtyForUpdate |= row.UpdateFieldValue("Data", dataBuilder);
            isDirtyForUpdate |= row.UpdateFieldValue("Created_Time", CreatedDateTime);
            isDirtyForUpdate |= row.UpdateFieldValue("Created_By", CreatedBy);
            isDirtyForUpdate |= row.UpdateFieldValue("Modified_Time", ModifiedDateTime);
            isDirtyForUpdate |= row.UpdateFieldValue("Modified_By", ModifiedBy);

            // A new row has to join the table before the commit so that CommitChanges inserts it.
            if (isNew == true)
            {
                manager.AddNewRowToTable(row);
            }

            if (commit == true || isNew == true)
            {
                try
                {
                    // The row-updated handler is subscribed only around the commit, and the
                    // finally block unsubscribes it even if CommitChanges throws.
                    manager.SubscribeToRowUpdatedHandler();

                    saved = manager.CommitChanges(false, !isDuringImport);

                    if (saved == true)
                    {
                        if (isNew == true)
                        {
                            // Reads the database identity for the inserted row and writes it into
                            // the ID column. AcceptChanges then marks the row unchanged, so the ID
                            // edit is not left pending as a further update.
                            Id = manager.LastIdentity;
                            row["ID"] = Id;

                            row.AcceptChanges();
                        }

                        MarkUnchanged();
                    }
                }
                finally
                {
                    manager.UnsubscribeFromRowUpdatedHandler();
                }
            }
            else
            {
                // Nothing is committed here; the staged row changes wait in the manager for a
                // later commit, and MarkUnchanged is not called.
                saved = true;
            }

            return saved;
        }

        /// <summary>
        /// Builds the fallback rule with Method Default, applied to both HTML and plain text and
        /// inactive unless asked. Ordinal and Id stay 0 until the collection and Save assign them.
        /// </summary>
        public static SignatureInjectionRule BuildDefault(bool active = false)
        {
            var rule = new SignatureInjectionRule(InjectionMethod.Default)
                       {
                           Name = "Default Injection Rule",
                           Description = "Injects a signature if no other rule matches",
                           Active = active,
                           ApplyToHtml = true,
                           ApplyToPlainText = true
                       };

            return rule;
        }

        /// <summary>
        /// The internal setter keeps outside code from changing the key; Save sets it from the
        /// database identity after inserting a new row.
        /// </summary>
        public int Id {
            [DebuggerStepThrough] get {
                return this.mId;
            }

            internal set {
                if (value != this.mId)
                {
                    this.mId = value;
                    IsChanged = true;
                }
            }
        }

        /// <summary>
        /// Like every setter below, this one compares with the stored value and sets IsChanged only
        /// when they differ. For strings the comparison is ordinal value equality, so a change of
        /// case alone counts as a change.
        /// </summary>
        public String Name {
            [DebuggerStepThrough] get {
                return this.mName;
            }

            set {
                if (value != this.mName)
                {
                    this.mName = value;
                    IsChanged = true;
                }
            }
        }

        public String Description {
            [DebuggerStepThrough] get {
                return this.mDescription;
            }

            set {
                if (value != this.mDescription)
                {
                    this.mDescription = value;
                    IsChanged = true;
                }
            }
        }

        public int Ordinal {
            [DebuggerStepThrough] get {
                return this.mOrdinal;
            }

            set {
                if (value != this.mOrdinal)
                {
                    this.mOrdinal = value;
                    IsChanged = true;
                }
            }
        }

        /// <summary>
        /// Changing Method also changes IsDefaultRule and which fields Save writes to the Data XML
        /// and to the TextToReplace column.
        /// </summary>
        public InjectionMethod Method {
            [DebuggerStepThrough] get {
                return this.mInjectionMethod;
            }

            set {
                if (value != this.mInjectionMethod)
                {
                    this.mInjectionMethod = value;
                    IsChanged = true;
                }
            }
        }

        /// <summary>
        /// For any method other than Default, Save stores this value in the TextToReplace column.
        /// </summary>
        public String TextToReplace {
            [DebuggerStepThrough] get {
                return this.mTextToReplace;
            }

            set {
                if (value != this.mTextToReplace)
                {
                    this.mTextToReplace = value;
                    IsChanged = true;
                }
            }
        }

        /// <summary>
        /// Saved only for Normal rules; in the options constructor a true value forces HTML-only
        /// output with no new-line checks.
        /// </summary>
        public Boolean DirectReplacement {
            [DebuggerStepThrough] get {
                return this.mDirectReplacement;
            }

            set {
                if (value != this.mDirectReplacement)
                {
                    this.mDirectReplacement = value;
                    IsChanged = true;
                }
            }
        }

        public Boolean IsCaseSensitive {
            [DebuggerStepThrough] get {
                return this.mIsCaseSensitive;
            }

            set {
                if (value != this.mIsCaseSensitive)
                {
                    this.mIsCaseSensitive = value;
                    IsChanged = true;
                }
            }
        }

        /// <summary>
        /// This flag and CheckNewLineSuffix are saved in the Data XML only when Method is Normal.
        /// </summary>
        public Boolean CheckNewLinePrefix {
            [DebuggerStepThrough] get {
                return this.mCheckNewLinePrefix;
            }

            set {
                if (value != this.mCheckNewLinePrefix)
                {
                    this.mCheckNewLinePrefix = value;
                    IsChanged = true;
                }
            }
        }

        public Boolean CheckNewLineSuffix {
            [DebuggerStepThrough] get {
                return this.mCheckNewLineSuffix;
            }

            set {
                if (value != this.mCheckNewLineSuffix)
                {
                    this.mCheckNewLineSuffix = value;
                    IsChanged = true;
                }
            }
        }

        public Boolean ApplyToHtml {
            [DebuggerStepThrough] get {
                return this.mApplyToHtml;
            }

            set {
                if (value != this.mApplyToHtml)
                {
                    this.mApplyToHtml = value;
                    IsChanged = true;
                }
            }
        }

        public Boolean ApplyToPlainText {
            [DebuggerStepThrough] get {
                return this.mApplyToPlainText;
            }

            set {
                if (value != this.mApplyToPlainText)
                {
                    this.mApplyToPlainText = value;
                    IsChanged = true;
                }
            }
        }

        public Boolean Active {
            [DebuggerStepThrough] get {
                return this.mActive;
            }

            set {
                if (value != this.mActive)
                {
                    this.mActive = value;
                    IsChanged = true;
                }
            }
        }

        /// <summary>
        /// Has no field of its own: it is true exactly when Method is Default, so setting Method is
        /// the only way to change it.
        /// </summary>
        public Boolean IsDefaultRule => Method == InjectionMethod.Default;

        /// <summary>
        /// Saved into the TextToReplace column, and only when Method is Default.
        /// </summary>
        public String DoNotAddIfMessageContains {
            [DebuggerStepThrough] get {
                return this.mDoNotAddIfMessageContains;
            }

            set {
                if (value != this.mDoNotAddIfMessageContains)
                {
                    this.mDoNotAddIfMessageContains = value;
                    IsChanged = true;
                }
            }
        }

        /// <summary>
        /// Saved in the Data XML only for Default rules.
        /// </summary>
        public Boolean AnywhereInMessage {
            [DebuggerStepThrough] get {
                return this.mAnywhereInMessage;
            }

            set {
                if (value != this.mAnywhereInMessage)
                {
                    this.mAnywhereInMessage = value;
                    IsChanged = true;
                }
            }
        }

        /// <summary>
        /// The internal setter is used by Save, which stamps this value on a new row or when
        /// CreatedBy is blank.
        /// </summary>
        public DateTime CreatedDateTime {
            [DebuggerStepThrough] get {
                return this.mCreatedDateTime;
            }

            internal set {
                if (value != this.mCreatedDateTime)
                {
                    this.mCreatedDateTime= value;
                    IsChanged = true;
                }
            }
        }

        public String CreatedBy {
            [DebuggerStepThrough] get {
                return this.mCreatedBy;
            }

            internal set {
                if (value != this.mCreatedBy)
                {
                    this.mCreatedBy = value;
                    IsChanged = true;
                }
            }
        }

        /// <summary>
        /// Overwritten with the current user on each save.
        /// </summary>
        public String ModifiedBy {
            [DebuggerStepThrough] get {
                return this.mModifiedBy;
            }

            internal set {
                if (value != this.mModifiedBy)
                {
                    this.mModifiedBy = value;
                    IsChanged = true;
                }
            }
        }

        /// <summary>
        /// The identifier is numeric. NumericId reads and writes Id, so setting it through the base
        /// type also marks the rule changed when the value differs.
        /// </summary>
        internal override bool IdIsString => false;

        internal override int NumericId {
            [DebuggerStepThrough] get {
                return Id;
            }

            [DebuggerStepThrough] set {
                Id = value;
            }
        }
    }
}
