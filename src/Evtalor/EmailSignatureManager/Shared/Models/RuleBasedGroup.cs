/*
 * Models a rule-based group: a named set of attribute conditions that becomes an LDAP filter
 * selecting user objects, together with its storage and change tracking. Populate loads a group
 * from a data reader row and parses the stored Fields XML into FieldDefinition entries. Save
 * writes the properties and the re-serialised fields back into a DataRow through the
 * DataChangeManager. Change tracking combines the base flag, which the property setters raise when
 * a value differs, with a snapshot of the serialised fields taken by MarkUnchanged, so edits made
 * directly to the Fields list are also detected. BuildQuery joins each field's GetExpression
 * output into one AND filter, which BuildDomainObject wraps in a QueryBasedGroup and Validate
 * tests against the current user.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Xml;
using SmartAssembly.Attributes;
using Evtalor.Common;
using Evtalor.DataAccessShared;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Operations;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory;
using Evtalor.RuntimeSupport.Enumerations;
using Evtalor.RuntimeSupport.Operations;

namespace Evtalor.EmailSignatureManager.Shared.Models
{
    public partial class RuleBasedGroup : DataObjectBase
    {
        /// <summary>
        /// Prefix for DistinguishedName. That value is this prefix followed by the identifier GUID
        /// in braced "B" format, and it is set both in the constructor and in Populate.
        /// </summary>
        internal const string RULE_BASED_GROUP_IDENTIFIER = "RBG://";

        /// <summary>
        /// Used both as the data column that holds the serialised fields and as the root element
        /// name of that XML.
        /// </summary>
        private const string XML_ELEMENT_NAME_FIELDS = "Fields";

        #region Fields

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mDistinguishedName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mDescription;

        /// <summary>
        /// Conditions that make up the group. This is null for a group loaded from a row whose
        /// Fields column is blank, because only the name-and-identifier constructor and non-blank
        /// XML create the list. BuildQuery, SerialiseFields, SetFields and IsChanged all check for
        /// null.
        /// </summary>
        private List<FieldDefinition> mFields;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mOrganisationalUnit;

        /// <summary>
        /// Stays MinValue until Populate loads it or Save stamps a new row.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime mCreatedDateTime = DateTime.MinValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mCreatedBy;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mModifiedBy;

        /// <summary>
        /// Serialised fields as of the last MarkUnchanged, which IsChanged compares against the
        /// current serialisation. It stays null until MarkUnchanged first runs, because
        /// SerialiseFields never returns null.
        /// </summary>
        private string mBaseSerialisedFields;

        /// <summary>
        /// Objects that use this group, added by MarkUsedBy without duplicates and reported by
        /// InUseBy.
        /// </summary>
        private List<object> mInUseBy = new List<object>();

        #endregion

        #region  Constructors

        /// <summary>
        /// DistinguishedName always differs from its initial null here, so the new group is marked
        /// changed until it is saved or MarkUnchanged runs. A new group also starts with an empty
        /// field list rather than null.
        /// </summary>
        private RuleBasedGroup(string name, Guid identifier)
        {
            Id = Utilities.ConvertGuidToId(identifier);

            DistinguishedName = RULE_BASED_GROUP_IDENTIFIER + identifier.ToString("B");
            Name = name;
            OrganisationalUnit = null;
            IsValid = TripleState.Unknown;
            mFields = new List<FieldDefinition>();
        }

        /// <summary>
        /// Populate ends in MarkUnchanged, so a loaded group starts unchanged. IsValid stays
        /// Unknown until Validate runs.
        /// </summary>
        internal RuleBasedGroup(IDataReader reader)
        {
            Populate(reader);

            IsValid = TripleState.Unknown;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Copies the columns of the current reader row into the properties. DistinguishedName is
        /// rebuilt from the stored Id rather than read, so it is derived from that Id.
        /// </summary>
        internal override void Populate(IDataReader reader)
        {
            Guard.NotNull(nameof(reader), reader);

            Id = reader.GetFieldValue<string>("ID");
            Name = reader.GetFieldValue<string>("Name");
            Description = reader.GetFieldValue<string>("Description");

            var identifier = Utilities.ConvertIdToGuid(this.Id);
            DistinguishedName = RULE_BASED_GROUP_IDENTIFIER + identifier.ToString("B");

            OrganisationalUnit = reader.GetFieldValue<string>("Organizational_Unit");
            CreatedDateTime = reader.GetDateTimeFieldValue("Created_Time");
            CreatedBy = reader.GetFieldValue<string>("Created_By");
            ModifiedDateTime = reader.GetDateTimeFieldValue("Modified_Time");
            ModifiedBy = reader.GetFieldValue<string>("Modified_By");

            string serialisedFields = reader.GetFieldValue<string>(XML_ELEMENT_NAME_FIELDS);

            // Blank XML leaves mFields as it was, which is null for a group read through the
            // reader constructor, rather than an empty list.
            if (!string.IsNullOrWhiteSpace(serialisedFields))
            {
                // Reset to default list...
                this.mFields = new List<FieldDefinition>();

                // A parse failure is logged without a visible error. Any fields read before the
                // failure stay in the list, and the row still loads.
                try
                {
                    using (var xr = XmlSerialisationUtilities.GetXmlReaderForString(serialisedFields, true))
                    {
                        bool hasMore = xr.Read();

                        while (hasMore)
                        {
                            // Deserialise receives the reader positioned at a Field element, and
                            // the loop continues from wherever Deserialise leaves it, without an
                            // extra Read.
                            bool readerAlreadyConsumed = false;

                            if (xr.NodeType == XmlNodeType.Element)
                            {
                                readerAlreadyConsumed = true;

                                // Other elements, such as the enclosing Fields root, are stepped
                                // over with an ordinary Read.
                                if (xr.Name == FieldDefinition.XML_ELEMENT_NAME_ROOT)
                                {
                                    var fieldDefinition = FieldDefinition.Deserialise(xr);
                                    this.mFields.Add(fieldDefinition);
                                }
                                else
                                {
                                    readerAlreadyConsumed = false;
                                }
                            }

                            if (!readerAlreadyConsumed)
                            {
                                hasMore = xr.Read();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ApplicationLog.WriteFrameworkException(ex, ExceptionLogLevel.NoVisibleError);
                }
            }

            // Takes the fields snapshot and clears the change flag, since setting
            // DistinguishedName above always raises it.
            MarkUnchanged();
        }

        /// <summary>
        /// Writes this group into the DataRow that the manager returns for its Id, and adds the row
        /// when it is new. With commit false, it only stages the row and returns true, leaving the
        /// object marked changed. With commit true, the result is that of CommitChanges, and change
        /// tracking is reset only on success.
        /// </summary>
        internal override bool Save(DataChangeManager manager, Evtalor.DataAccessShared.Enumerations.SaveObjectMode mode, bool commit = true, bool isDuringImport = false)
        {
            Guard.NotNull(nameof(manager), manager);
            Guard.EnumDefined(nameof(mode), mode);
            Guard.EnumIsNot(nameof(mode), mode, Evtalor.DataAccessShared.Enumerations.SaveObjectMode.Unknown);

            bool result = false;

            // One time and one user are taken up front, so the creation and modification stamps of
            // a new row agree exactly.
            var now = DateTime.Now;
            var currentUser = SignUtilities.GetCurrentUserName();
            DataRow row;
            bool shouldInsertRow;
            manager.GetRowForObject(Id, "ID", mode, out row, out shouldInsertRow);
            // Creation stamps are filled for a new row, or when this object has no CreatedBy yet.
            // Modification stamps are refreshed on every save.
            if(shouldInsertRow || String.IsNullOrWhiteSpace(CreatedBy)) 
            {
                CreatedBy = currentUser;
                CreatedDateTime = now;
            }
            ModifiedBy = currentUser;
            ModifiedDateTime = now;
    
            bool objectPropertiesChanged = false;

            // Serialised once, so the same string is stored in the row and, after a successful
            // commit, kept as the unchanged baseline.
            var serialisedFields = SerialiseFields();
            
            objectPropertiesChanged |= row.UpdateFieldValue("Name", Name);
            objectPropertiesChanged |= row.UpdateFieldValue("Description", Description);
            objectPropertiesChanged |= row.UpdateFieldValue(XML_ELEMENT_NAME_FIELDS, serialisedFields);
            objectPropertiesChanged |= row.UpdateFieldValue("Organizational_Unit", OrganisationalUnit);
            objectPropertiesChanged |= row.UpdateFieldValue("Created_Time", CreatedDateTime);
            objectPropertiesChanged |= row.UpdateFieldValue("Created_By", CreatedBy);
            objectPropertiesChanged |= row.UpdateFieldValue("Modified_Time", ModifiedDateTime);
            objectPropertiesChanged |= row.UpdateFieldValue("Modified_By", ModifiedBy);

            // ID is set directly on a new row before the row is added. Existing rows get it
            // through UpdateFieldValue, like the other columns.
            if (shouldInsertRow)
            {
                // PK at this time is not an identity, it is just a regular data field
                // so we can manually set it:
                row["ID"] = Id;

                manager.AddNewRowToTable(row);
            }
            else
            {
                objectPropertiesChanged |= row.UpdateFieldValue("ID", Id);
            }

            if (commit)
            {
                result = manager.CommitChanges(false, !isDuringImport);

                if (result)
                {
                    // Reuses the string already written to the row instead of serialising again.
                    MarkUnchanged(serialisedFields);
                }
            }
            else
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Returns an empty string when mFields is null. When the list exists, it returns a Fields
        /// element holding one Field element per entry in list order, so a null list and an empty
        /// list serialise differently. That difference reaches Equals and IsChanged, which compare
        /// these strings ordinally.
        /// </summary>
        private string SerialiseFields()
        {
            var sb = new StringBuilder();

            if(mFields != null)
            {
                using (var w = XmlSerialisationUtilities.GetXmlWriter(sb, false, Encoding.Unicode, true))
                {
                    w.WriteStartElement(XML_ELEMENT_NAME_FIELDS);

                    foreach (var field in this.mFields)
                    {
                        field.Serialise(w);
                    }

                    w.WriteEndElement();
                }
            }

            string result = sb.ToString();

            return result;
        }

        #region Factory methods

        /// <summary>
        /// Each call gets a fresh GUID, so two groups created with the same name still have
        /// different Id and DistinguishedName values.
        /// </summary>
        public static RuleBasedGroup Create(string name)
        {
            Guid identifier = Guid.NewGuid();
            var result = new RuleBasedGroup(name, identifier);
            return result;
        }

        /// <summary>
        /// Builds a group from Guid.Empty and a placeholder name instead of a fresh GUID. Equals
        /// takes its identifier shortcut only when neither converted identifier is Guid.Empty.
        /// </summary>
        public static RuleBasedGroup CreateForComparison()
        {
            var result = new RuleBasedGroup("<Comparator>", Guid.Empty);
            return result;
        }

        #endregion

        /// <summary>
        /// The comparison a FieldDefinition applies. GetExpression turns Is and IsNot into exact
        /// matches and IsLike and IsNotLike into prefix matches, and wraps each Not form in an LDAP
        /// negation.
        /// </summary>
        [DoNotPruneType]
        public enum FieldEvaluator
        {
            [SerialisableEnum("Is")]
            Is,

            [SerialisableEnum("IsLike")]
            IsLike,

            [SerialisableEnum("IsNot")]
            IsNot,

            [SerialisableEnum("IsNotLike")]
            IsNotLike
        }

        public partial class FieldDefinition
        {
            /// <summary>
            /// Element names for one serialised condition: a Field element holding Name, Evaluator
            /// and Value children.
            /// </summary>
            internal const string XML_ELEMENT_NAME_ROOT = "Field";
            private const string XML_ELEMENT_NAME_NAME = "Name";
            private const string XML_ELEMENT_NAME_EVALUATOR = "Evaluator";
            private const string XML_ELEMENT_NAME_VALUE = "Value";

            /// <summary>
            /// Defaults to an Is comparison with no name or value.
            /// </summary>
            public FieldDefinition()
            {
                this.Name = null;
                this.Evaluator = FieldEvaluator.Is;
                this.Value = null;
            }

            public FieldDefinition(string name, FieldEvaluator evaluator, string value)
                : this()
            {
                this.Name = name;
                this.Evaluator = evaluator;
                this.Value = value;
            }

            public string Name { get; set; }

            public FieldEvaluator Evaluator { get; set; }

            public string Value { get; set; }

            /// <summary>
            /// Builds the LDAP filter term for this condition. Friendly names are mapped
            /// case-insensitively to directory attribute names, and any other name is used
            /// unchanged. For example, Name "office", Evaluator Is and Value "Sales" give
            /// "(physicalDeliveryOfficeName=Sales)" when escaping leaves the value as it is.
            /// Returns null if Evaluator matches none of the four values.
            /// </summary>
            public string GetExpression()
            {
                string result = null;

                // Make sure interchangeable attribute names produce the same rule-based group
                // as the 'original' attribute name (stored with the RBG).
                string name = this.Name;

                // A null or blank name skips the mapping and is placed into the term as it is.
                if (!string.IsNullOrWhiteSpace(name))
                {
                    if (name.Equals("email", StringComparison.OrdinalIgnoreCase)
                        || name.Equals("emailAddress", StringComparison.OrdinalIgnoreCase))
                    {
                        name = "mail";
                    }
                    else if (name.Equals("firstName", StringComparison.OrdinalIgnoreCase))
                    {
                        name = "givenName";
                    }
                    else if (name.Equals("lastName", StringComparison.OrdinalIgnoreCase))
                    {
                        name = "sn";
                    }
                    else if (name.Equals("fullName", StringComparison.OrdinalIgnoreCase))
                    {
                        name = "displayName";
                    }
                    else if (name.Equals("office", StringComparison.OrdinalIgnoreCase))
                    {
                        name = "physicalDeliveryOfficeName";
                    }
                    else if (name.Equals("street", StringComparison.OrdinalIgnoreCase))
                    {
                        name = "streetAddress";
                    }
                    else if (name.Equals("pobox", StringComparison.OrdinalIgnoreCase))
                    {
                        name = "postOfficeBox";
                    }
                    else if (name.Equals("city", StringComparison.OrdinalIgnoreCase))
                    {
                        name = "l";
                    }
                    else if (name.Equals("state", StringComparison.OrdinalIgnoreCase) 
                        || name.Equals("province", StringComparison.OrdinalIgnoreCase))
                    {
                        name = "st";
                    }
                    else if (name.Equals("country", StringComparison.OrdinalIgnoreCase))
                    {
                        name = "co";
                    }
                    else if (name.Equals("countryCode", StringComparison.OrdinalIgnoreCase))
                    {
                        name = "c";
                    }
                    else if (name.Equals("zipCode", StringComparison.OrdinalIgnoreCase))
                    {
                        name = "postalCode";
                    }
                    else if (name.Equals("homepage", StringComparison.OrdinalIgnoreCase))
                    {
                        name = "wWWHomePage";
                    }
                    else if (name.StartsWith("extAttrib", StringComparison.OrdinalIgnoreCase))
                    {
                        // "extAttrib" is nine characters long, so the remainder is kept.
                        // "extAttrib12" becomes "extensionAttribute12", and the bare prefix
                        // becomes "extensionAttribute".
                        var numberPart = name.Substring(9);
                        name = "extensionAttribute" + numberPart;
                    }
                }

                if (this.Evaluator == FieldEvaluator.Is)
                {
                    var escapedValue = ActiveDirectoryUtilities.EscapeLdapFilterTerm(this.Value, true);
                    result = string.Format("({0}={1})", name, escapedValue);
                }
                else if (this.Evaluator == FieldEvaluator.IsLike)
                {
                    // A trailing wildcard is appended, so Value "Lon" under IsLike gives
                    // "(name=Lon*)" if escaping leaves it unchanged. A value that escapes to a
                    // lone "*" is emptied first, which gives the presence test "(name=*)" instead
                    // of "(name=**)".
                    var escapedValue = ActiveDirectoryUtilities.EscapeLdapFilterTerm(this.Value, false);

                    if (escapedValue == "*")
                    {
                        escapedValue = string.Empty;
                    }

                    result = string.Format("({0}={1}*)", name, escapedValue);
                }
                else if (this.Evaluator == FieldEvaluator.IsNot)
                {
                    var escapedValue = ActiveDirectoryUtilities.EscapeLdapFilterTerm(this.Value, true);
                    // Negation wraps the equality term in the form "(!(name=value))".
                    result = string.Format("(!({0}={1}))", name, escapedValue);
                }
                else if (this.Evaluator == FieldEvaluator.IsNotLike)
                {
                    var escapedValue = ActiveDirectoryUtilities.EscapeLdapFilterTerm(this.Value, false);

                    // Same lone-"*" handling as IsLike. IsNotLike with "*" gives "(!(name=*))",
                    // which matches entries that lack the attribute.
                    if (escapedValue == "*")
                    {
                        escapedValue = string.Empty;
                    }

                    result = string.Format("(!({0}={1}*))", name, escapedValue);
                }

                return result;
            }

            /// <summary>
            /// Writes one Field element with Name, Evaluator and Value children, in that order.
            /// Populate reads these back through Deserialise.
            /// </summary>
            internal void Serialise(XmlWriter writer)
            {
                writer.WriteStartElement(XML_ELEMENT_NAME_ROOT);
                writer.WriteElementString(XML_ELEMENT_NAME_NAME, this.Name);
                writer.WriteElementString(XML_ELEMENT_NAME_EVALUATOR, this.Evaluator, null);
                writer.WriteElementString(XML_ELEMENT_NAME_VALUE, this.Value);
                writer.WriteEndElement();
            }

            /// <summary>
            /// Returns a new instance with the same three values, so later edits to either one do
            /// not affect the other.
            /// </summary>
            public FieldDefinition Duplicate()
            {
                return new FieldDefinition(this.Name, this.Evaluator, this.Value);
            }

            /// <summary>
            /// Name and Value are compared ordinally and case-sensitively. "City" and "city"
            /// therefore differ here, even though GetExpression maps both to "l".
            /// </summary>
            public bool Equals(FieldDefinition other)
            {
                if (other == null)
                    return false;

                if (ReferenceEquals(this, other))
                    return true;

                if (!String.Equals(Name, other.Name, StringComparison.Ordinal))
                    return false;

                if (Evaluator != other.Evaluator)
                    return false;

                if (!String.Equals(Value, other.Value, StringComparison.Ordinal))
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Recreates the list if it is null, and adds the group at most once, as judged by
        /// Contains.
        /// </summary>
        internal void MarkUsedBy(UserGroup group)
        {
            if (mInUseBy == null)
            {
                mInUseBy = new List<object>();
            }

            if (!mInUseBy.Contains(group))
            {
                mInUseBy.Add(group);
            }
        }

        /// <summary>
        /// Has no effect when the group is not in the list.
        /// </summary>
        internal void MarkUnusedBy(UserGroup group)
        {
            if (mInUseBy != null && mInUseBy.Contains(group))
            {
                mInUseBy.Remove(group);
            }
        }

        /// <summary>
        /// Returns null when nothing uses this group, the single user when there is exactly one, or
        /// the count as a boxed int when there are several. With three users it returns 3, so
        /// callers must check the runtime type of the result.
        /// </summary>
        public object InUseBy()
        {
            object result = null;

            if (mInUseBy != null)
            {
                if (mInUseBy.Count == 1)
                {
                    result = this.mInUseBy[0];
                }
                else if (mInUseBy.Count > 1)
                {
                    result = mInUseBy.Count;
                }
            }

            return result;
        }

        /// <summary>
        /// True if this rule-based group has a reference to a source object of a particular type.
        /// </summary>
        public bool InUseBy(Type inUseBy)
        {
            // Compares exact runtime types, so an instance of a subclass of inUseBy does not
            // count.
            bool result = false;

            if (mInUseBy != null)
            {
                foreach (object item in mInUseBy)
                {
                    if (item.GetType() == inUseBy)
                    {
                        result = true;
                        break; // from foreach
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Set the name and description of this rule-based group, and optionally update all objects
        /// in the in-use by collection to use the new name and description too.
        /// </summary>
        public void SetNameAndDescription(string name, string description, bool updateInUseByObjects)
        {
            // Both values go through the change-tracking setters, so the group is marked changed
            // only when a value differs.
            Name = name;
            Description = description;

            if (updateInUseByObjects && mInUseBy != null)
            {
                foreach (object item in mInUseBy)
                {
                    // At present only this is valid; this code should change if other types can be added:
                    if (item is UserGroup)
                    {
                        UserGroup userGroup = (UserGroup)item;
                        userGroup.Name = this.Name;
                        userGroup.Description = this.Description;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the fields for this rule-based group.
        /// </summary>
        public void SetFields(IEnumerable<FieldDefinition> fields)
        {
            // Replaces the contents of the existing list in place, so a list obtained earlier from
            // Fields sees the new entries. No change flag is set here; IsChanged notices the
            // difference through the serialised-fields snapshot. A null argument throws
            // ArgumentNullException on both paths.
            if (mFields != null)
            {
                mFields.Clear();
                mFields.AddRange(fields);
            }
            else
            {
                mFields = new List<FieldDefinition>(fields);
            }
        }



        #region DataObjectBase overrides

        /// <summary>
        /// Clearing the change flag also refreshes the fields snapshot. Without that refresh, edits
        /// to Fields made before this call would still read as changes.
        /// </summary>
        internal override void MarkUnchanged()
        {
            // Call the base method to mark all other property changes as saved:
            var serialisedFields = SerialiseFields();
            MarkUnchanged(serialisedFields);
        }

        /// <summary>
        /// Lets Save pass in the string it already stored, so the baseline matches the saved column
        /// exactly.
        /// </summary>
        internal void MarkUnchanged(string serialisedFields)
        {
            base.MarkUnchanged();

            // Remember the last saved (i.e. serialised) lists of fields so we can check if they've changed later:
            this.mBaseSerialisedFields = serialisedFields;
        }

        #endregion



        #region IEquatable<T> implementation

        /// <summary>
        /// Checks run from cheapest to most costly: null, same reference, matching non-empty
        /// identifiers, Name and OrganisationalUnit, and finally the serialised fields. Description
        /// and the audit stamps are not compared. The same fields in a different order count as
        /// different, because serialisation follows list order.
        /// </summary>
        public bool Equals(RuleBasedGroup other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // This fast-track check isn't particularly important, but is added in case it saves time:
            //
            var thisIdentifier = Utilities.ConvertIdToGuid(this.Id);
            var otherIdentifier = Utilities.ConvertIdToGuid(other.Id);

            if (thisIdentifier != Guid.Empty && otherIdentifier != Guid.Empty && thisIdentifier.Equals(otherIdentifier))
                return true;

            // For this not to match, no point in comparing any other object.
            if (!String.Equals(Name, other.Name, StringComparison.Ordinal))
                return false;

            if (!String.Equals(OrganisationalUnit, other.OrganisationalUnit, StringComparison.Ordinal))
                return false;

            var fields1 = SerialiseFields();
            var fields2 = other.SerialiseFields();

            if (!String.Equals(fields1, fields2, StringComparison.Ordinal))
                return false;

            return true;
        }

        #endregion

        /// <summary>
        /// Wraps the group in a QueryBasedGroup that carries its name, DistinguishedName, the GUID
        /// form of its Id, the filter from BuildQuery and its organisational unit.
        /// </summary>
        public QueryBasedGroup BuildDomainObject(ADSearchConfiguration searchConfiguration)
        {
            var query = this.BuildQuery();

            var suuId = Utilities.ConvertIdToGuid(this.Id);
            var result = new QueryBasedGroup(this.Name, this.DistinguishedName, suuId, query, this.OrganisationalUnit, searchConfiguration);
            return result;
        }

        #endregion

        /// <summary>
        /// ANDs a user-class test with every field's term, so a null or empty list gives
        /// "(&amp;(objectClass=user))". For example, city IsLike "Lon" plus department IsNot
        /// "Sales" give "(&amp;(objectClass=user)(l=Lon*)(!(department=Sales)))" for values that
        /// need no escaping. A null term adds nothing, since StringBuilder.Append ignores null.
        /// </summary>
        internal string BuildQuery()
        {
            var sb = new StringBuilder("(&(objectClass=user)");

            if (this.Fields != null)
            {
                foreach (var field in this.Fields)
                {
                    var fieldExpression = field.GetExpression();
                    sb.Append(fieldExpression);
                }
            }

            sb.Append(")");

            string result = sb.ToString();
            return result;
        }



        /// <summary>
        /// Validates this rule-based group against Active Directory, and returns the result.
        /// </summary>
        public ValidateObjectResult Validate(ADSearchConfiguration searchConfiguration)
        {
            ValidateObjectResult result = ValidateObjectResult.Valid;

            var operation = new SignSharedOperation("RuleBasedGroup.Validate");

            using (var ab = new AuditedBlock(operation, true, true, false))
            {
                ab.WriteLine("Validating rule-based group '{0}' ({1})...", this.Name, this.DistinguishedName);

                try
                {
                    var adObject = BuildDomainObject(searchConfiguration);

                    // Validity depends only on whether the current user's membership under the
                    // built query can be determined. True or False counts as valid and Unknown as
                    // invalid, and a thrown exception is logged and also counts as invalid.
                    var isMember = ADUser.GetCurrentUser().IsMemberOfQBG(adObject);
                    if(isMember != TripleState.Unknown)
                        result = ValidateObjectResult.Valid;
                    else
                        result = ValidateObjectResult.Invalid;
                }
                catch (Exception ex)
                {
                    ApplicationLog.WriteFrameworkException(ex, operation, ExceptionLogLevel.NoVisibleError);
                    result = ValidateObjectResult.Invalid;
                }
                finally
                {
                    // Runs on every path through the try, so IsValid ends as True or False.
                    // Assigning it does not touch change tracking.
                    this.IsValid = result != ValidateObjectResult.Invalid ? TripleState.True : TripleState.False;
                }

                ab.SetReturnValue(EnumFormat.ToEnglishName(result));
            }

            return result;
        }



        #region Properties

        /// <summary>
        /// As with the other tracked setters, assigning an equal value leaves the change flag
        /// alone, and strings are compared by value.
        /// </summary>
        public string Id
        {
            [DebuggerStepThrough]
            get { return this.mId; }
            set
            {
                if (value != this.mId)
                {
                    this.mId = value;
                    this.IsChanged = true;
                }
            }
        }

        public string Name
        {
            [DebuggerStepThrough]
            get { return this.mName; }
            set
            {
                if (value != this.mName)
                {
                    this.mName = value;
                    this.IsChanged = true;
                }
            }
        }

        /// <summary>
        /// The private setter means the value is only derived from the identifier inside this
        /// class.
        /// </summary>
        public string DistinguishedName
        {
            [DebuggerStepThrough]
            get { return this.mDistinguishedName; }
            private set
            {
                if (value != this.mDistinguishedName)
                {
                    this.mDistinguishedName = value;
                    this.IsChanged = true;
                }
            }
        }

        public string Description
        {
            [DebuggerStepThrough]
            get { return this.mDescription; }
            set
            {
                if (value != this.mDescription)
                {
                    this.mDescription = value;
                    this.IsChanged = true;
                }
            }
        }

        /// <summary>
        /// Returns the live list itself. Callers may edit it directly, and IsChanged detects those
        /// edits because no setter runs. It is null when no fields were loaded.
        /// </summary>
        public List<FieldDefinition> Fields
        {
            [DebuggerStepThrough]
            get { return this.mFields; }
        }

        public string OrganisationalUnit
        {
            [DebuggerStepThrough]
            get { return this.mOrganisationalUnit; }
            set
            {
                if (value != this.mOrganisationalUnit)
                {
                    this.mOrganisationalUnit = value;
                    this.IsChanged = true;
                }
            }
        }

        public DateTime CreatedDateTime
        {
            [DebuggerStepThrough]
            get { return this.mCreatedDateTime; }
            internal set
            {
                if(value != this.mCreatedDateTime)
                {
                    this.mCreatedDateTime = value;
                    this.IsChanged = true;
                }
            }
        }

        public string CreatedBy
        {
            [DebuggerStepThrough]
            get { return this.mCreatedBy; }
            internal set
            {
                if (value != this.mCreatedBy)
                {
                    this.mCreatedBy = value;
                    this.IsChanged = true;
                }
            }
        }

        public string ModifiedBy
        {
            [DebuggerStepThrough]
            get { return this.mModifiedBy; }
            internal set
            {
                if(value != this.mModifiedBy)
                {
                    this.mModifiedBy = value;
                    this.IsChanged = true;
                }
            }
        }

        /// <summary>
        /// Result of the last Validate. It starts as Unknown from both constructors and is not part
        /// of change tracking.
        /// </summary>
        public TripleState IsValid { get; private set; }

        #endregion

        #region IDataObjectBase implementation

        /// <summary>
        /// Tells the base class that the key is the string Id, which is exposed through StringId.
        /// </summary>
        internal override bool IdIsString
        {
            [DebuggerStepThrough]
            get
            {
                return true;
            }
        }

        internal override string StringId
        {
            [DebuggerStepThrough]
            get
            {
                return this.Id;
            }
            [DebuggerStepThrough]
            set
            {
                this.Id = value;
            }
        }

        #endregion

        #region IChangeTracking implementation

        /// <summary>
        /// A set base flag wins. Otherwise the fields are compared with the snapshot from the last
        /// MarkUnchanged, and before any snapshot exists a non-empty list counts as a change. For
        /// example, growing a loaded list from one Field to two changes its serialisation, so this
        /// returns true even though no setter ran.
        /// </summary>
        public override bool IsChanged
        {
            get
            {
                bool result = base.IsChanged;

                if (!result)
                {
                    if(this.mBaseSerialisedFields != null)
                    {
                        var serialisedFields = SerialiseFields();
                        result = !string.Equals(this.mBaseSerialisedFields, serialisedFields, StringComparison.Ordinal);
                    }
                    else if(this.mFields != null)
                    {
                        result = this.mFields.Count > 0;
                    }
                }

                return result;
            }

            [DebuggerStepThrough]
            protected set
            {
                base.IsChanged = value;
            }
        }

        #endregion
    }
}
