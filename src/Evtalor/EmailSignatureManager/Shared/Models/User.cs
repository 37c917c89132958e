/*
 * Represents a stored user record with a string id, kept in step with an Active Directory account.
 * Each setter marks the object changed only when the value differs. Populate fills it from a data
 * reader and then marks it unchanged, and Save writes the fields into a row from a
 * DataChangeManager, stamping creation and modification details. Validate looks the account up in
 * the directory, first by object id within its domain and then by distinguished name, refreshes
 * the directory fields and records a TripleState validity. A changed directory identifier waits in
 * mUpdatedId until Save, which finds the row under the old id or else the new one, then switches
 * Id over.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Text;
using Evtalor.Common;
using Evtalor.DataAccessShared;
using Evtalor.DataAccessShared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Operations;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory;
using Evtalor.RuntimeSupport.Enumerations;

namespace Evtalor.EmailSignatureManager.Shared.Models
{
    public class User : DataObjectBase
    {
        #region Private data

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mId;

        /// <summary>
        /// Holds a directory-derived id that differs from mId. It is set only by the refresh from a
        /// directory account, then moved into mId and cleared by Save without going through the Id
        /// setter.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mUpdatedId;
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mDistinguishedName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mPGID;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mDescription;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mComments;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mTemplates;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mSettings;

        /// <summary>
        /// Stays MinValue until Populate, a save or a copy sets it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime mCreatedDateTime = DateTime.MinValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mCreatedBy;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mModifiedBy;

        #endregion

        #region Properties

        /// <summary>
        /// The setter uses ordinary string inequality, so a change in letter case alone marks the
        /// object changed. The refresh from a directory account compares ids without regard to
        /// case.
        /// </summary>
        public string Id
        {
            [DebuggerStepThrough]
            get
            {
                return mId;
            }

            set
            {
                if (value != mId)
                {
                    mId = value;
                    IsChanged = true;
                }
            }
        }

        public string Name
        {
            [DebuggerStepThrough]
            get
            {
                return mName;
            }

            set
            {
                if (value != mName)
                {
                    mName = value;
                    IsChanged = true;
                }
            }
        }

        public string DistinguishedName
        {
            [DebuggerStepThrough]
            get
            {
                return mDistinguishedName;
            }

            set
            {
                if (value != mDistinguishedName)
                {
                    mDistinguishedName = value;
                    IsChanged = true;
                }
            }
        }

        public string PGID
        {
            [DebuggerStepThrough]
            get
            {
                return mPGID;
            }

            set
            {
                if (value != mPGID)
                {
                    mPGID = value;
                    IsChanged = true;
                }
            }
        }

        public string Description
        {
            [DebuggerStepThrough]
            get
            {
                return mDescription;
            }

            set
            {
                if (value != mDescription)
                {
                    mDescription = value;
                    IsChanged = true;
                }
            }
        }

        public string Comments
        {
            [DebuggerStepThrough]
            get
            {
                return mComments;
            }

            set
            {
                if (value != mComments)
                {
                    mComments = value;
                    IsChanged = true;
                }
            }
        }

        /// <summary>
        /// The internal setter is used by Populate and by UserCollection.Import, which rewrites the
        /// list against imported templates.
        /// </summary>
        public string Templates
        {
            [DebuggerStepThrough]
            get
            {
                return mTemplates;
            }

            internal set
            {
                if (value != mTemplates)
                {
                    mTemplates = value;
                    IsChanged = true;
                }
            }
        }

        /// <summary>
        /// The internal setter is used by Populate and by UserCollection.Import, which rewrites the
        /// settings against imported templates.
        /// </summary>
        public string Settings
        {
            [DebuggerStepThrough]
            get
            {
                return mSettings;
            }

            internal set
            {
                if (value != mSettings)
                {
                    mSettings = value;
                    IsChanged = true;
                }
            }
        }

        public DateTime CreatedDateTime
        {
            [DebuggerStepThrough]
            get
            {
                return mCreatedDateTime;
            }

            internal set
            {
                if (value != mCreatedDateTime)
                {
                    mCreatedDateTime = value;
                    IsChanged = true;
                }
            }
        }

        public string CreatedBy
        {
            [DebuggerStepThrough]
            get
            {
                return mCreatedBy;
            }

            internal set
            {
                if (value != mCreatedBy)
                {
                    mCreatedBy = value;
                    IsChanged = true;
                }
            }
        }

        public string ModifiedBy
        {
            [DebuggerStepThrough]
            get
            {
                return mModifiedBy;
            }

            internal set
            {
                if (value != mModifiedBy)
                {
                    mModifiedBy = value;
                    IsChanged = true;
                }
            }
        }

        /// <summary>
        /// Starts as Unknown and is set to True or False only by a directory refresh or by
        /// Validate. Neither Populate nor Save touches it.
        /// </summary>
        public TripleState IsValid
        {
            get;
            private set;
        }

        /// <summary>
        /// Tells the base class that the key is the string Id, which StringId exposes.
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
                return Id;
            }

            [DebuggerStepThrough]
            set
            {
                Id = value;
            }
        }

        #endregion

        #region Construction

        public User()
        {
            IsValid = TripleState.Unknown;
        }

        /// <summary>
        /// Populate ends with MarkUnchanged, so a freshly loaded user reports no changes even
        /// though every setter ran.
        /// </summary>
        internal User(IDataReader reader) : this()
        {
            Populate(reader);
        }

        #endregion
        #region Hydration

        internal override void Populate(IDataReader reader)
        {
            Guard.NotNull("reader", reader);

            Id = reader.GetFieldValue<string>("ID");
            Name = reader.GetFieldValue<string>("Name");
            DistinguishedName = reader.GetFieldValue<string>("DN");
            PGID = reader.GetFieldValue<string>("PGID");
            Description = reader.GetFieldValue<string>("Description");
            Comments = reader.GetFieldValue<string>("Comments");
            Templates = reader.GetFieldValue<string>("Templates");
            Settings = reader.GetFieldValue<string>("Settings");
            CreatedDateTime = reader.GetDateTimeFieldValue("Created_Time");
            CreatedBy = reader.GetFieldValue<string>("Created_By");
            ModifiedDateTime = reader.GetDateTimeFieldValue("Modified_Time");
            ModifiedBy = reader.GetFieldValue<string>("Modified_By");

            // This must stay last, because every assignment above can set IsChanged.
            MarkUnchanged();
        }

        #endregion
        #region Persist changes

        /// <summary>
        /// Finds or creates the row for this user, stamps the audit fields and copies each property
        /// into its column. With commit true it commits through the manager and marks the object
        /// unchanged on success. With commit false it returns true and leaves the change pending in
        /// the manager.
        /// </summary>
        internal override bool Save(DataChangeManager manager, SaveObjectMode mode, bool commit = true, bool isDuringImport = false)
        {
            Guard.NotNull("manager", manager);
            Guard.EnumDefined("mode", mode);
            Guard.EnumIsNot("mode", mode, SaveObjectMode.Unknown);

            bool saved = false;

            DateTime time = DateTime.Now;
            string user = SignUtilities.GetCurrentUserName();

            DataRow row;
            bool rowIsNew;

            manager.GetRowForObject(Id, "ID", mode, out row, out rowIsNew);

            // If no row exists under the current Id while a new directory id is pending, the
            // lookup is repeated under that id. This lets an existing row already stored under the
            // new id be reused.
            if (rowIsNew == true && mUpdatedId != null)
                manager.GetRowForObject(mUpdatedId, "ID", mode, out row, out rowIsNew);
            
            // Creation details are stamped for a new row, and for an existing row whose CreatedBy
            // is blank. Otherwise the values already held are kept.
            if (rowIsNew == true || string.IsNullOrWhiteSpace(CreatedBy))
            {
                CreatedBy = user;
                CreatedDateTime = time;
            }
            
            // Modification details are stamped on every call, even when no other field differs.
            ModifiedBy = user;
            ModifiedDateTime = time;

            // Update any changed details

            StringBuilder builder = null;
            bool isUpdated = false;

            isUpdated |= row.UpdateFieldValue("Name", Name);
            isUpdated |= row.UpdateFieldValue("DN", DistinguishedName);
            isUpdated |= row.UpdateFieldValue("PGID", PGID);
            isUpdated |= row.UpdateFieldValue("Description", Description);
            isUpdated |= row.UpdateFieldValue("Comments", Comments);
            isUpdated |= row.UpdateFieldValue("Templates", Templates);
            isUpdated |= row.UpdateFieldValue("Settings", Settings);
            isUpdated |= row.UpdateFieldValue("Data", builder);
            isUpdated |= row.UpdateFieldValue("Created_Time", CreatedDateTime);
            isUpdated |= row.UpdateFieldValue("Created_By", CreatedBy);
            isUpdated |= row.UpdateFieldValue("Modified_Time", ModifiedDateTime);
            isUpdated |= row.UpdateFieldValue("Modified_By", ModifiedBy);

            // The pending id becomes Id only after the other columns are copied. It reaches the
            // row below: as the key of a new row, or through UpdateFieldValue on an existing one.
            if (mUpdatedId != null)
            {
                mId = mUpdatedId;
                mUpdatedId = null;
            }

            if (rowIsNew == true)
            {
                row["ID"] = Id;
                manager.AddNewRowToTable(row);
            }
            else
            {
                isUpdated |= row.UpdateFieldValue("ID", Id);
            }

            if (commit == true)
            {
                // isDuringImport is passed inverted as the second argument of CommitChanges.
                saved = manager.CommitChanges(false, isDuringImport == false);
                if (saved == true)
                    MarkUnchanged();
            }
            else
            {
                // Without a commit, success is reported at once and the object stays marked as
                // changed.
                saved = true;
            }

            return saved;
        }

        #endregion
        #region Update from AD user

        /// <summary>
        /// Copies only the fields held in storage (comments, templates, settings and the audit
        /// stamps) from another record. Id, name, DN, PGID, description and IsValid are left as
        /// they are.
        /// </summary>
        public void UpdateFromUser(User basisUser)
        {
            Comments = basisUser.Comments;
            Templates = basisUser.Templates;
            Settings = basisUser.Settings;
            CreatedBy = basisUser.CreatedBy;
            CreatedDateTime = basisUser.CreatedDateTime;
            ModifiedBy = basisUser.ModifiedBy;
            ModifiedDateTime = basisUser.ModifiedDateTime;
        }

        /// <summary>
        /// Builds an unsaved user from a directory account and stamps creation and modification
        /// with the current user and time. Id is set from the same GUID before the private overload
        /// runs, so that overload finds no id change and mUpdatedId stays null.
        /// </summary>
        public static User BuildUser(ADUser basisUser)
        {
            User user = new User()
            {
                Id = Utilities.ConvertGuidToId(basisUser.Identifier)
            };

            user.UpdateFromUser(basisUser);

            user.CreatedBy = SignUtilities.GetCurrentUserName();
            user.CreatedDateTime = DateTime.Now;

            user.ModifiedBy = user.CreatedBy;
            user.ModifiedDateTime = user.CreatedDateTime;
            
            return user;
        }

        /// <summary>
        /// Compares ids without regard to case, so a GUID string that differs only in letter case
        /// is not treated as a new id. A differing id is held in mUpdatedId instead of replacing
        /// Id.
        /// </summary>
        private void UpdateFromUser(ADUser basisUser)
        {
            string id = Utilities.ConvertGuidToId(basisUser.Identifier);

            if (string.Equals(Id, id, StringComparison.OrdinalIgnoreCase) == false)
            {
                mUpdatedId = id;
                IsChanged = true;
            }

            Name = basisUser.DisplayOrCommonName;
            DistinguishedName = basisUser.DistinguishedName;
            // The primary group id is kept as text to match the string PGID column.
            PGID = Convert.ToString(basisUser.PrimaryGroupId);
            Description = basisUser.Description;
            IsValid = TripleState.True;
        }

        #endregion
        #region Users

        /// <summary>
        /// Tries the object-id lookup first, in the domain taken from the DN, and then falls back
        /// to a lookup by DN. Exceptions from either attempt are logged and swallowed, so null
        /// means neither attempt returned an account.
        /// </summary>
        public ADUser LoadFromActiveDirectory()
        {
            ADUser adUser = null;
            SignSharedOperation operation = new SignSharedOperation("User.LoadFromActiveDirectory");

            using (AuditedBlock logBlock = new AuditedBlock(operation))
            {
                logBlock.WriteLine("Loading the domain object for user '{0}'...", Name);

                if (adUser == null)
                {
                    try
                    {
                        // A failure while converting the id or extracting the domain also falls
                        // through to the DN lookup.
                        Guid identity = Utilities.ConvertIdToGuid(Id);
                        string domain = ActiveDirectoryUtilities.GetDomainNameFromDistinguishedName(DistinguishedName);

                        adUser = ADUser.GetUserFromObjectId(identity, null, domain);
                    }
                    catch (Exception ex)
                    {
                        ApplicationLog.WriteFrameworkException(ex, operation);
                    }
                }

                if (adUser == null)
                {
                    try
                    {
                        adUser = ADUser.GetUserFromDistinguishedName(DistinguishedName);
                    }
                    catch (Exception ex)
                    {
                        ApplicationLog.WriteFrameworkException(ex, operation);
                    }
                }
            }

            return adUser;
        }

        public ValidateObjectResult Validate()
        {
            ValidateObjectResult result = ValidateObjectResult.Valid;

            SignSharedOperation operation = new SignSharedOperation("User.Validate");

            using (AuditedBlock logBlock = new AuditedBlock(operation))
            {
                logBlock.WriteLine("Validating user '{0}' ({1})...", Name, DistinguishedName);

                // IsChanged is cleared before the refresh, so that afterwards it shows only
                // whether the directory data differed.
                bool isChanged = IsChanged;

                IsChanged = false;

                try
                {
                    // Get the user first

                    ADUser u = LoadFromActiveDirectory();

                    if (u != null)
                    {
                        UpdateFromUser(u);

                        // Example: if only the description differs in the directory, its setter
                        // raises IsChanged and the result is UpdatedFromActiveDirectory. If
                        // nothing differs, the result is Valid. A pending id change also counts as
                        // a difference.
                        result = IsChanged == true ? ValidateObjectResult.UpdatedFromActiveDirectory : ValidateObjectResult.Valid;
                    }
                    else
                    {
                        result = ValidateObjectResult.Invalid;
                    }
                }
                catch (Exception ex)
                {
                    ApplicationLog.WriteFrameworkException(ex, operation);
                    result = ValidateObjectResult.Invalid;
                }
                finally
                {
                    // Every result except Invalid counts as valid. A flag that was true beforehand
                    // is restored. A flag that was false is not forced back, so changes picked up
                    // from the directory stay flagged.
                    IsValid = result != ValidateObjectResult.Invalid ? TripleState.True : TripleState.False;
                    if (isChanged == true)
                        IsChanged = isChanged;
                }

                // Records the result's English name as the audited return value.
                logBlock.SetReturnValue(Evtalor.EmailSignatureManager.Shared.Enumerations.EnumFormat.ToEnglishName(result));
            }

            return result;
        }

        #endregion
    }
}
