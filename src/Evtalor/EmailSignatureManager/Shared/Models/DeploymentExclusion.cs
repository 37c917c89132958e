#region ~ Class Description ~

// Represents a deployment exclusion

#endregion

#region ~ Using ~

using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Data;
using Evtalor.Common;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory;
using Evtalor.DataAccessShared;
using Evtalor.DataAccessShared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Operations;
using Evtalor.EmailSignatureManager.Shared.Properties;

#endregion

namespace Evtalor.EmailSignatureManager.Shared.Models
{
    /// <summary>
    /// Represents a deployment exclusion
    /// </summary>
    public class DeploymentExclusion : DataObjectBase
    {
        #region ~ Constructors ~

        /// <summary>
        /// Initialises a new instance of the <see cref="DeploymentExclusion" /> class
        /// </summary>
        public DeploymentExclusion()
        {
            // Validity stays unknown until the exclusion is built from a directory object or
            // checked against the directory. Rows read from the database therefore start out as
            // unknown, not as valid.
            IsValid = RuntimeSupport.Enumerations.TripleState.Unknown;
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="DeploymentExclusion" /> class
        /// </summary>
        /// <param name="reader">The <see cref="IDataReader" /> to initialise from</param>
        internal DeploymentExclusion(IDataReader reader) : this()
        {
            Populate(reader);
        }

        #endregion

        #region ~ Methods ~

        /// <summary>
        /// Loads the exclusion from a Deployment_Exclusions row; the type comes from the TYPE setting packed in Data.
        /// </summary>
        internal override void Populate(IDataReader reader)
        {
            Guard.NotNull(nameof(reader), reader);

            Id = reader.GetFieldValue<string>("ID", null);
            Name = reader.GetFieldValue<string>("Name", null);
            DistinguishedName = reader.GetFieldValue<string>("DN", null);
            Description = reader.GetFieldValue<string>("Description", null);
            Settings = reader.GetFieldValue<string>("Settings", null);
            CreatedDateTime = reader.GetDateTimeFieldValue("Created_Time", DateTime.MinValue, DateTimeKind.Unspecified);
            CreatedBy = reader.GetFieldValue<string>("Created_By", null);
            ModifiedDateTime = reader.GetDateTimeFieldValue("Modified_Time", DateTime.MinValue, DateTimeKind.Unspecified);
            ModifiedBy = reader.GetFieldValue<string>("Modified_By", null);

            var data = SettingCollection.Unpack(reader.GetFieldValue<string>("Data", null) ?? string.Empty);
            Type = GetValueFromSetting<string>(data, SETTING_NAME_TYPE, null).Deserialise(DeploymentExclusionType.Unknown);

            MarkUnchanged();
        }

        /// <summary>
        /// Saves any changes made to the object and/or any child collections
        /// </summary>
        /// <param name="manager">The <see cref="DataChangeManager" /> handling database changes</param>
        /// <param name="mode">The <see cref="SaveObjectMode" /> to use</param>
        /// <param name="commit">Whether to immediately commit the changes</param>
        /// <param name="isDuringImport">Whether the method is executed during an import</param>
        /// <returns><c>true</c> if successful, else <c>false</c></returns>
        internal override bool Save(DataChangeManager manager, SaveObjectMode mode, bool commit = true, bool isDuringImport = false)
        {
            Guard.NotNull(nameof(manager), manager);
            Guard.EnumDefined(nameof(mode), mode);
            Guard.EnumIsNot(nameof(mode), mode, SaveObjectMode.Unknown);

            var saved = false;
            var now = DateTime.Now;
            var auditUser = SignUtilities.GetCurrentUserName();

            // Identify the corresponding row in the table

            manager.GetRowForObject(Id, "ID", mode, out var row, out var isNew);

            // If the directory object's ID has changed since the row was written, the current ID
            // finds no row and would insert a duplicate. Looking the row up again by the pending
            // ID lets the existing record be updated instead.
            if (isNew && mUpdatedId != null)
            {
                manager.GetRowForObject(mUpdatedId, "ID", mode, out row, out isNew);
            }

            // A blank CreatedBy on an existing row is treated as missing audit data and is
            // backfilled. The backfilled creation time is the save time, not the true creation
            // time.
            if (isNew || string.IsNullOrWhiteSpace(CreatedBy))
            {
                CreatedBy = auditUser;
                CreatedDateTime = now;
            }

            ModifiedBy = auditUser;
            ModifiedDateTime = now;

            // The exclusion type is not stored in a column of its own. It is packed into the Data
            // column as a setting under the TYPE key, so loading must unpack the same key.
            var data = new SettingCollection { { SETTING_NAME_TYPE, Type.Serialise(false) } };
            var packedData = data.PackToString();

            // Update the columns as required

            var changed = false;

            // Each field is written only if its value differs. The results are OR-ed so that
            // changed is true if any single column moved.
            changed |= row.UpdateFieldValue("Name", Name);
            changed |= row.UpdateFieldValue("DN", DistinguishedName);
            changed |= row.UpdateFieldValue("Description", Description);
            changed |= row.UpdateFieldValue("Settings", Settings);
            changed |= row.UpdateFieldValue("Data", packedData);
            changed |= row.UpdateFieldValue("Created_Time", CreatedDateTime);
            changed |= row.UpdateFieldValue("Created_By", CreatedBy);
            changed |= row.UpdateFieldValue("Modified_Time", ModifiedDateTime);
            changed |= row.UpdateFieldValue("Modified_By", ModifiedBy);

            // The pending ID is applied only after the columns are written, because the ID was
            // used above to find the row. Clearing it stops the same switch from being applied on
            // the next save.
            if (mUpdatedId != null)
            {
                mId = mUpdatedId;
                mUpdatedId = null;
            }

            if (isNew)
            {
                // The ID cannot be updated in the same way as other columns since it is
                // used for the filtering steps above. To circumvent this, the row is
                // first added to the table by its existing ID, and only then updated

                row["ID"] = Id;
                manager.AddNewRowToTable(row);
            }
            else
            {
                // This runs when the row already existed under an older ID. It rewrites the key
                // column so the row carries the directory object's new ID.
                if (row.UpdateFieldValue("ID", Id))
                {
                    changed = true;
                }
            }

            if (commit)
            {
                // Revision tracking is turned off during imports. An overlap or an empty change
                // set does not throw here; it simply reports false.
                saved = manager.CommitChanges(false, !isDuringImport);
                if (saved)
                {
                    // The object is marked unchanged only after a successful commit. If the commit
                    // fails, the pending edits stay flagged and can be retried.
                    MarkUnchanged();
                }
            }
            else
            {
                // When the commit is deferred, success is reported at once. Any real failure will
                // only show up when the caller commits.
                saved = true;
            }

            return saved;
        }

        /// <summary>
        /// Updates the settings and audit values from the specified exclusion
        /// </summary>
        /// <param name="basisExclusion">The exclusion to base the values on</param>
        public void UpdateFromExclusion(DeploymentExclusion basisExclusion)
        {
            // Note: The ID is not updated here since this is done via a custom call outside this method

            Settings = basisExclusion.Settings;
            // The audit values are copied as they stand, so the basis exclusion's creator and
            // times carry over. They are not reset to the current user.
            CreatedBy = basisExclusion.CreatedBy;
            CreatedDateTime = basisExclusion.CreatedDateTime;
            ModifiedBy = basisExclusion.ModifiedBy;
            ModifiedDateTime = basisExclusion.ModifiedDateTime;
        }

        /// <summary>
        /// Creates a new deployment exclusion
        /// </summary>
        /// <param name="basisUser">The AD user that the exclusion is based on</param>
        /// <returns>The new <see cref="DeploymentExclusion" /> instance</returns>
        public static DeploymentExclusion BuildExclusion(ADUser basisUser)
        {
            // The ID is taken from the directory object's GUID before UpdateFromUser runs. That
            // way the ID comparison inside it matches and no pending ID change is recorded.
            var newExclusion = new DeploymentExclusion
            {
                Id = basisUser.Identifier.ConvertGuidToId()
            };

            newExclusion.UpdateFromUser(basisUser);

            // The modified values are copied from the created values, so a new exclusion starts
            // with the same user and timestamp for both.
            newExclusion.CreatedBy = SignUtilities.GetCurrentUserName();
            newExclusion.CreatedDateTime = DateTime.Now;
            newExclusion.ModifiedBy = newExclusion.CreatedBy;
            newExclusion.ModifiedDateTime = newExclusion.CreatedDateTime;

            return newExclusion;
        }

        /// <summary>
        /// Creates a new deployment exclusion
        /// </summary>
        /// <param name="basisGroup">The AD group that the exclusion is based on</param>
        /// <returns>The new <see cref="DeploymentExclusion" /> instance</returns>
        public static DeploymentExclusion BuildExclusion(ADGroup basisGroup)
        {
            // As with users, the ID is set first, so that UpdateFromGroup sees a matching ID and
            // records no pending change.
            var newExclusion = new DeploymentExclusion
            {
                Id = basisGroup.Identifier.ConvertGuidToId()
            };

            newExclusion.UpdateFromGroup(basisGroup);

            newExclusion.CreatedBy = SignUtilities.GetCurrentUserName();
            newExclusion.CreatedDateTime = DateTime.Now;
            newExclusion.ModifiedBy = newExclusion.CreatedBy;
            newExclusion.ModifiedDateTime = newExclusion.CreatedDateTime;

            return newExclusion;
        }

        /// <summary>
        /// Creates a new deployment exclusion
        /// </summary>
        /// <param name="basisObject">The AD object that the exclusion is based on</param>
        /// <returns>The new <see cref="DeploymentExclusion" /> instance</returns>
        public static DeploymentExclusion BuildExclusion(ADDomainObjectBase basisObject)
        {
            // Only users and groups can be excluded. Any other directory object type is rejected
            // with an ArgumentException.
            if (basisObject is ADUser user)
            {
                return BuildExclusion(user);
            }
            if (basisObject is ADGroup group)
            {
                return BuildExclusion(group);
            }

            throw new ArgumentException("Not a valid object type", nameof(basisObject));
        }

        /// <summary>
        /// Updates all the properties of the deployment exclusion from the specified user object
        /// </summary>
        /// <param name="basisUser">The user object to search for</param>
        private void UpdateFromUser(ADUser basisUser)
        {
            // Check if the user's object ID has changed

            var updatedId = basisUser.Identifier.ConvertGuidToId();
            // The ID is compared case-insensitively, so a change in letter case alone does not
            // count as an ID change. A real difference is held in mUpdatedId rather than written
            // to Id, so that Save can still find the old row.
            if (!string.Equals(Id, updatedId, StringComparison.OrdinalIgnoreCase))
            {
                mUpdatedId = updatedId;
                IsChanged = true;
            }

            // Update the details from the passed user

            Name = basisUser.DisplayOrCommonName;
            DistinguishedName = basisUser.DistinguishedName;
            Type = DeploymentExclusionType.User;
            Description = basisUser.Description;

            IsValid = RuntimeSupport.Enumerations.TripleState.True;
        }

        /// <summary>
        /// Updates all the properties of the deployment exclusion from the specified group object
        /// </summary>
        /// <param name="basisGroup">The group object to search for</param>
        private void UpdateFromGroup(ADGroup basisGroup)
        {
            // Check if the group's object ID has changed

            var updatedId = basisGroup.Identifier.ConvertGuidToId();
            // The same case-insensitive check applies here, deferring a changed group ID to the
            // next save.
            if (!string.Equals(Id, updatedId, StringComparison.OrdinalIgnoreCase))
            {
                mUpdatedId = updatedId;
                IsChanged = true;
            }

            // Update the details from the passed group

            Name = basisGroup.DisplayOrCommonName;
            DistinguishedName = basisGroup.DistinguishedName;
            Type = DeploymentExclusionType.Group;
            Description = basisGroup.Description;

            IsValid = RuntimeSupport.Enumerations.TripleState.True;
        }

        /// <summary>
        /// Updates all the properties of the deployment exclusion from the specified object
        /// </summary>
        /// <param name="basisObject">The object to base the exclusion on</param>
        private void UpdateFromObject(ADDomainObjectBase basisObject)
        {
            if (basisObject is ADUser user)
            {
                UpdateFromUser(user);
            }
            else if (basisObject is ADGroup group)
            {
                UpdateFromGroup(group);
            }
            else
            {
                throw new ArgumentException("Not a valid object type", nameof(basisObject));
            }
        }

        /// <summary>
        /// Loads the Active Directory object corresponding to the deployment exclusion, if any
        /// </summary>
        /// <returns>The corresponding user or group, if found and valid, else <c>null</c></returns>
        public ADDomainObjectBase LoadFromActiveDirectory()
        {
            ADDomainObjectBase signingObject = null;

            // We set up a dummy operation to make the exceptions logs link into the application log properly

            var operation = new SignSharedOperation("DeploymentExclusion.LoadFromActiveDirectory");

            using (var block = new AuditedBlock(operation))
            {
                block.WriteLine("Loading the domain object for exclusion '{0}'...", Name);

                // This test always passes, because signingObject was just set to null.
                if (signingObject == null)
                {
                    try
                    {
                        // The first lookup goes by object GUID within the domain taken from the
                        // stored distinguished name. This finds the object even if it has been
                        // renamed or moved.
                        if (Type == DeploymentExclusionType.User)
                        {
                            // Retrieve the user object

                            var objectId = Id.ConvertIdToGuid();
                            var domainName = ActiveDirectoryUtilities.GetDomainNameFromDistinguishedName(DistinguishedName);
                            signingObject = ADUser.GetUserFromObjectId(objectId, null, domainName);
                        }
                        else if (Type == DeploymentExclusionType.Group)
                        {
                            // Retrieve the group object

                            var objectId = Id.ConvertIdToGuid();
                            var domainName = ActiveDirectoryUtilities.GetDomainNameFromDistinguishedName(DistinguishedName);
                            signingObject = ADGroup.GetGroupFromObjectId(objectId, null, domainName);
                        }
                    }
                    catch (Exception exception)
                    {
                        // Lookup errors are logged and swallowed, so that the distinguished-name
                        // fallback below still gets a chance.
                        ApplicationLog.WriteFrameworkException(exception, operation);
                    }
                }

                // The fallback finds the object by its stored distinguished name. It also covers
                // an exclusion whose Type is neither User nor Group.
                if (signingObject == null)
                {
                    try
                    {
                        // This result may be a directory object other than a user or group.
                        // Callers that pass it on to UpdateFromObject will then get an
                        // ArgumentException.
                        signingObject = ActiveDirectoryUtilities.GetObjectFromDistinguishedName(DistinguishedName);
                    }
                    catch (Exception exception)
                    {
                        ApplicationLog.WriteFrameworkException(exception, operation);
                    }
                }
            }

            return signingObject;
        }

        /// <summary>
        /// Determines the Active Directory users corresponding to the deployment exclusion, if any
        /// </summary>
        /// <param name="recursive">Whether to search nested groups</param>
        /// <returns>The corresponding users, if found and valid, else <c>null</c></returns>
        public ADUserCollection LoadExcludedUsersFromActiveDirectory(bool recursive)
        {
            ADUserCollection excludedUsers = null;

            var operation = new SignSharedOperation("DeploymentExclusion.LoadExcludedUsersFromActiveDirectory");

            using (var block = new AuditedBlock(operation))
            {
                block.WriteLine("Determining the excluded user(s) for exclusion '{0}'...", Name);

                // Retrieve the exclusion object

                var exclusionObject = LoadFromActiveDirectory();

                // If the object is not found, or is neither a user nor a group, the result is null
                // rather than an empty collection.
                if (exclusionObject is ADUser user)
                {
                    // The exclusion object is a user

                    excludedUsers = new ADUserCollection(user);
                }
                else if (exclusionObject is ADGroup group)
                {
                    // The exclusion object is a group

                    excludedUsers = group.GetMembers(recursive, false);
                }
            }

            return excludedUsers;
        }

        /// <summary>
        /// Check whether the deployment exclusion is valid
        /// </summary>
        /// <returns>Returns the <see cref="ValidateObjectResult" /> enumeration indicating the validation result</returns>
        public ValidateObjectResult Validate()
        {
            var result = ValidateObjectResult.Valid;

            var operation = new SignSharedOperation("DeploymentExclusion.Validate");

            using (var block = new AuditedBlock(operation))
            {
                block.WriteLine("Validating exclusion '{0}' ({1})...", Name, DistinguishedName);

                // Stash any existing change state before validating

                var changedBeforeValidation = IsChanged;
                IsChanged = false;

                IsValid = RuntimeSupport.Enumerations.TripleState.Unknown;

                try
                {
                    var signingObject = LoadFromActiveDirectory();
                    if (signingObject != null)
                    {
                        // Refreshing from the directory can change the name, distinguished name,
                        // description and type. It can also queue an ID change for the next save.
                        UpdateFromObject(signingObject);
                        IsValid = RuntimeSupport.Enumerations.TripleState.True;
                        result = IsChanged ? ValidateObjectResult.UpdatedFromActiveDirectory : ValidateObjectResult.Valid;
                    }
                    else
                    {
                        IsValid = RuntimeSupport.Enumerations.TripleState.False;
                        result = ValidateObjectResult.Invalid;
                    }
                }
                catch (Exception exception)
                {
                    ApplicationLog.WriteFrameworkException(exception, operation);

                    IsValid = RuntimeSupport.Enumerations.TripleState.False;
                    result = ValidateObjectResult.Invalid;
                }
                finally
                {
                    // Restore any existing change state when validation is complete

                    IsChanged |= changedBeforeValidation;
                }

                block.SetReturnValue(result.ToEnglishName());
            }

            return result;
        }

        #endregion

        #region ~ Properties ~

        /// <summary>
        /// Gets or sets the ID
        /// </summary>
        public string Id
        {
            get => mId;
            set
            {
                // Setters raise IsChanged only on a real change. Assigning the same value keeps
                // the object unchanged. The string comparison is ordinal and case-sensitive.
                if (value != mId)
                {
                    mId = value;
                    IsChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the type
        /// </summary>
        public DeploymentExclusionType Type
        {
            get => mType;
            set
            {
                if (value != mType)
                {
                    mType = value;
                    IsChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the name
        /// </summary>
        public string Name
        {
            get => mName;
            set
            {
                if (value != mName)
                {
                    mName = value;
                    IsChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the distinguished name
        /// </summary>
        public string DistinguishedName
        {
            get => mDistinguishedName;
            set
            {
                if (value != mDistinguishedName)
                {
                    mDistinguishedName = value;
                    IsChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the description
        /// </summary>
        public string Description
        {
            get => mDescription;
            set
            {
                if (value != mDescription)
                {
                    mDescription = value;
                    IsChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the settings
        /// </summary>
        public string Settings
        {
            get => mSettings;
            internal set
            {
                if (value != mSettings)
                {
                    mSettings = value;
                    IsChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the created date-time
        /// </summary>
        public DateTime CreatedDateTime
        {
            get => mCreatedDateTime;
            internal set
            {
                if (value != mCreatedDateTime)
                {
                    mCreatedDateTime = value;
                    IsChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the created by
        /// </summary>
        public string CreatedBy
        {
            get => mCreatedBy;
            internal set
            {
                if (value != mCreatedBy)
                {
                    mCreatedBy = value;
                    IsChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the modified by
        /// </summary>
        public string ModifiedBy
        {
            get => mModifiedBy;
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
        /// Gets whether the exclusion is known to be valid, invalid or unknown
        /// </summary>
        public RuntimeSupport.Enumerations.TripleState IsValid { get; private set; }

        /// <summary>
        /// The exclusion is keyed by a string ID, derived from the directory object's GUID, rather
        /// than by a number.
        /// </summary>
        internal override bool IdIsString => true;

        internal override string StringId
        {
            get => Id;
            set => Id = value;
        }

        #endregion

        #region ~ Implementation ~

        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private string mId;
        /// <summary>
        /// This holds an ID change found during a directory refresh until Save moves the row to it.
        /// While it is set, Id still returns the old ID.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private string mUpdatedId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private string mName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private string mDistinguishedName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private string mDescription;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private string mSettings;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private string mCreatedBy;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private string mModifiedBy;
        /// <summary>
        /// Until set from the directory or loaded, the type is Unknown. Both directory lookups by
        /// GUID are then skipped, and only the distinguished-name fallback runs.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private DeploymentExclusionType mType = DeploymentExclusionType.Unknown;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private DateTime mCreatedDateTime = DateTime.MinValue;

        private const string SETTING_NAME_TYPE = "TYPE";

        #endregion
    }
}
