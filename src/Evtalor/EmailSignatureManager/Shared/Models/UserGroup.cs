using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Data;
using System.Text;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory;
using Evtalor.RuntimeSupport.Enumerations;
using Evtalor.Common;
using Evtalor.DataAccessShared;
using Evtalor.DataAccessShared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Operations;
using Evtalor.RuntimeSupport.Operations;

namespace Evtalor.EmailSignatureManager.Shared.Models
{
	/// <summary>
	/// 	Represents a user group stored in the current configuration.
	/// </summary>
	public partial class UserGroup : DataObjectBase
	{
		#region Private members

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mUpdatedId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool mIsRuleBasedGroup;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool mIsDynamicDistributionList;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mDistinguishedName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mPGID;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int mOrdinal;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mDescription;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mComments;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mTemplates;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mSettings;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime mCreatedDateTime;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mCreatedBy;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mModifiedBy;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private RuleBasedGroup mParentGroup;

        // Setting name constants
        private const string SETTING_NAME_ORDINAL = "ORDINAL";

        // XML element constants 
        private const string XML_ELEMENT_NAME_DATA_ROOT = "Data";
        private const string XML_ELEMENT_NAME_ORDINAL = "Ordinal";
        private const string XML_ELEMENT_NAME_IS_RULE_BASED_GROUP = "IsRuleBased";
        private const string XML_ELEMENT_NAME_IS_DYNAMIC_DISTRIBUTION_LIST = "IsDDL";

        #endregion

        #region Constructor

        /// <summary>
        /// Initialises a new instance of the UserGroup class
        /// </summary>
        internal UserGroup()
        {
            this.mCreatedDateTime = DateTime.MinValue;
            this.IsDynamicDistributionList = false;
            this.IsRuleBased = false;
            this.IsValid = TripleState.Unknown;
        }

        /// <summary>
        /// Builds the group from a stored record; rule-based records are matched to a parent in the
        /// supplied rule-based groups when they are loaded.
        /// </summary>
        internal UserGroup(IDataReader reader, RuleBasedGroupCollection ruleBasedGroups)
            : this()
        {
            this.Populate(reader, ruleBasedGroups);
        }

        #endregion

        #region Support Methods

        /// <summary>
        /// Populates the current instance using the specified data reader
        /// </summary>
        /// <param name="dataReader">
        /// 	The data reader holding the data for the current instance
        /// </param>
        [Obsolete("Use the Populate(IDataReader, RuleBasedGroupCollection) method instead")]
        internal override void Populate(IDataReader dataReader)
        {
            // Passing null means no rule-based parent can be linked, so a rule-based record loaded
            // this way has no parent group and later fails validation.
            this.Populate(dataReader, null);
        }

        /// <summary>
        /// Writes the group into its table row and, when commit is true, commits it at once. With
        /// commit false the row is staged in the manager and true is returned, so the caller must
        /// commit later.
        /// </summary>
        internal override bool Save(DataChangeManager manager, SaveObjectMode mode, bool commit = true, bool isDuringImport = false)
        {
            Guard.NotNull("manager", manager);
            Guard.EnumDefined("mode", mode);
            Guard.EnumIsNot("mode", mode, SaveObjectMode.Unknown);

            bool success = false;

            DateTime now = DateTime.Now;
            string currentUserName = SignUtilities.GetCurrentUserName();

            DataRow currentRow;
            bool rowNotExists;
            // Looks up the row under the current id first; a pending id change is only held in
            // mUpdatedId until this save completes.
            manager.GetRowForObject(this.Id, "ID", mode, out currentRow, out rowNotExists);

            // After a directory rename queued in UpdateFromGroup, the stored row may already sit
            // under the new id, so a second lookup avoids adding a duplicate record.
            if (rowNotExists
            && this.mUpdatedId != null)
            {
                // The id was updated, so look for the record under the updated id
                manager.GetRowForObject(this.mUpdatedId, "ID", mode, out currentRow, out rowNotExists);
            }

            // Creation stamps are set for new rows and also for loaded rows that never had a
            // creator, so existing creation history is never overwritten.
            if (rowNotExists
            || string.IsNullOrWhiteSpace(this.mCreatedBy))
            {
                this.CreatedBy = currentUserName;
                this.CreatedDateTime = now;
            }

            this.ModifiedBy = currentUserName;
            this.ModifiedDateTime = now;

            // Ordinal and the two flags go into one XML blob in the Data column instead of
            // separate columns. The flags are only written when true, so a missing element reads
            // as false.
            StringBuilder xmlData = new StringBuilder();
            using (System.Xml.XmlWriter xmlWriter = XmlSerialisationUtilities.GetXmlWriter(xmlData, false, Encoding.Unicode, true))
            {
                xmlWriter.WriteStartElement(XML_ELEMENT_NAME_DATA_ROOT);

                xmlWriter.WriteElementString(XML_ELEMENT_NAME_ORDINAL, this.Ordinal, false);
                xmlWriter.WriteElementString(
                    XML_ELEMENT_NAME_IS_RULE_BASED_GROUP,
                    this.IsRuleBased,
                    BooleanSerialisationMode.NumericAsIs,
                    OnlyWriteBooleanWhen.IsNonDefault);
                xmlWriter.WriteElementString(
                    XML_ELEMENT_NAME_IS_DYNAMIC_DISTRIBUTION_LIST,
                    this.IsDynamicDistributionList,
                    BooleanSerialisationMode.NumericAsIs,
                    OnlyWriteBooleanWhen.IsNonDefault);

                xmlWriter.WriteEndElement();
            }

            // Each UpdateFieldValue reports whether it altered the field; OR-ing them keeps
            // rowChanged true once any field differed.
            bool rowChanged = false;
            rowChanged |= currentRow.UpdateFieldValue("Name", this.Name);
            rowChanged |= currentRow.UpdateFieldValue("DN", this.DistinguishedName);
            rowChanged |= currentRow.UpdateFieldValue("PGID", this.PGID);
            rowChanged |= currentRow.UpdateFieldValue("Description", this.Description);
            rowChanged |= currentRow.UpdateFieldValue("Comments", this.Comments);
            rowChanged |= currentRow.UpdateFieldValue("Templates", this.Templates);
            rowChanged |= currentRow.UpdateFieldValue("Settings", this.Settings);
            rowChanged |= currentRow.UpdateFieldValue(XML_ELEMENT_NAME_DATA_ROOT, xmlData);
            rowChanged |= currentRow.UpdateFieldValue("Created_Time", this.CreatedDateTime);
            rowChanged |= currentRow.UpdateFieldValue("Created_By", this.CreatedBy);
            rowChanged |= currentRow.UpdateFieldValue("Modified_Time", this.ModifiedDateTime);
            rowChanged |= currentRow.UpdateFieldValue("Modified_By", this.ModifiedBy);

            // The pending id becomes the real id only after every other field is written, so that
            // the row found above gets the new id below.
            if (this.mUpdatedId != null)
            {
                this.mId = this.mUpdatedId;
                this.mUpdatedId = null;
            }

            // New rows get the id set directly before they are added. Existing rows have it
            // updated in place, which applies a queued rename to the stored record.
            if (rowNotExists)
            {
                // Add a new record
                currentRow["ID"] = this.Id;
                manager.AddNewRowToTable(currentRow);
            }
            else
            {
                rowChanged |= currentRow.UpdateFieldValue("ID", this.Id);
            }

            // Save the data to the appropriate database
            if (commit)
            {
                // The second argument is false during import, so imports commit without whatever
                // that flag enables for normal saves.
                success = manager.CommitChanges(false, !isDuringImport);

                if (success)
                {
                    // The change flag is only cleared on a successful commit, so a failed save
                    // leaves the group marked as changed for a retry.
                    this.MarkUnchanged();
                }
            }
            else
            {
                // Defer saving until another time by completely skipping the changes
                success = true;
            }

            return success;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Builds a user group for the specified rule-based (computed) group
        /// </summary>
        /// <param name="basisGroup">
        /// 	The rule-based group on which to build the user group
        /// </param>
        /// <returns>
        /// 	A user group structure based on the specified rule-based group
        /// </returns>
        public static UserGroup BuildUserGroup(RuleBasedGroup basisGroup)
        {
            // Rule-based user groups take their id, name, DN and description from the parent and
            // are flagged rule-based. The creation and modification stamps share one timestamp.
            UserGroup userGroup = new UserGroup();
            userGroup.SetParentGroup(basisGroup, true);

            userGroup.CreatedBy = SignUtilities.GetCurrentUserName();
            userGroup.CreatedDateTime = DateTime.Now;
            userGroup.ModifiedBy = userGroup.CreatedBy;
            userGroup.ModifiedDateTime = userGroup.CreatedDateTime;

            return userGroup;
        }

        /// <summary>
        /// Updates the current user group instance with properties from the specified user group
        /// </summary>
        /// <param name="basisGroup">
        /// 	The user group from which to obtain properties
        /// </param>
        public void UpdateFromGroup(UserGroup basisGroup)
        {
            // Only templates, settings and the audit stamps are copied; identity fields such as
            // Id, Name and DN stay those of the current group.
            this.Templates = basisGroup.Templates;
            this.Settings = basisGroup.Settings;

            this.CreatedBy = basisGroup.CreatedBy;
            this.CreatedDateTime = basisGroup.CreatedDateTime;
            this.ModifiedBy = basisGroup.ModifiedBy;
            this.ModifiedDateTime = basisGroup.ModifiedDateTime;
        }

        /// <summary>
        /// Sets the parent rule-based group for the current user group instance
        /// </summary>
        /// <param name="parent">
        /// 	The parent rule-based group for the user group instance
        /// </param>
        /// <param name="updateOtherProperties">
        /// 	Flag indicating whether properties from the specified 
        /// 	<paramref name="parent"/> should be copied into the user group instance
        /// </param>
        private void SetParentGroup(RuleBasedGroup parent, bool updateOtherProperties)
        {
            // A rule-based user group without a parent cannot be loaded or validated, so a null
            // parent is refused here.
            if (parent == null)
                throw new NullReferenceException("parent");

            this.mParentGroup = parent;
            // The parent tracks which user groups use it; ClearParentGroup must undo this mark
            // when the link is dropped.
            this.mParentGroup.MarkUsedBy(this);

            if (updateOtherProperties)
            {
                this.Id = this.mParentGroup.Id;
                this.Name = this.mParentGroup.Name;
                this.DistinguishedName = this.mParentGroup.DistinguishedName;
                this.Description = parent.Description;
                this.IsRuleBased = true;
            }
        }

        /// <summary>
        /// Clears the association with the parent group
        /// </summary>
        public void ClearParentGroup()
        {
            // Calling this more than once does nothing; MarkUnusedBy only runs while a parent is
            // still attached.
            if (this.mParentGroup != null)
            {
                this.mParentGroup.MarkUnusedBy(this);
                this.mParentGroup = null;
            }
        }

        /// <summary>
        /// Builds a user group for the specified basis group
        /// </summary>
        /// <param name="basisGroup">
        /// 	The group on which to build the user group
        /// </param>
        /// <returns>
        /// 	A user group structure based on the specified group
        /// </returns>
        public static UserGroup BuildUserGroup(ADGroup basisGroup)
        {
            // Sets the id first so that UpdateFromGroup sees no id difference and does not queue a
            // rename for a brand new group.
            UserGroup userGroup = new UserGroup
                                      {
                                          Id = basisGroup.Identifier.ConvertGuidToId()
                                      };
            userGroup.UpdateFromGroup(basisGroup);

            userGroup.CreatedBy = SignUtilities.GetCurrentUserName();
            userGroup.CreatedDateTime = DateTime.Now;
            userGroup.ModifiedBy = userGroup.CreatedBy;
            userGroup.ModifiedDateTime = userGroup.CreatedDateTime;

            return userGroup;
        }

        /// <summary>
        /// Updates the current user group instance with properties from the specified group
        /// </summary>
        /// <param name="basisGroup">
        /// 	The group from which to obtain properties
        /// </param>
        private void UpdateFromGroup(ADGroup basisGroup)
        {
            // A directory object whose GUID differs from the stored id, for example when it was
            // found by DN after being recreated, is recorded as a pending rename. Save applies it,
            // and the comparison ignores case.
            string newId = basisGroup.Identifier.ConvertGuidToId();
            if (!string.Equals(this.Id, newId, StringComparison.OrdinalIgnoreCase))
            {
                // Queue a rename after saving
                this.mUpdatedId = newId;
                this.IsChanged = true;
            }

            this.IsDynamicDistributionList = basisGroup.IsDynamicDistributionList;
            this.Name = basisGroup.DisplayOrCommonName;
            this.DistinguishedName = basisGroup.DistinguishedName;
            this.PGID = Convert.ToString(basisGroup.PrimaryGroupToken);
            this.Description = basisGroup.Description;
            // Reaching here means the directory returned a group, so the record is marked valid.
            this.IsValid = TripleState.True;
        }

        #region Load/validate from Active Directory

        /// <summary>
        /// 	Loads the properties of the group from Active Directory (AD) based on the current settings
        /// </summary>
        /// <param name="searchConfiguration">
        /// 	The search configuration to use if loading a query-based group
        /// </param>
        public ADGroup LoadFromActiveDirectory(ADSearchConfiguration searchConfiguration)
        {
            ADGroup groupData = null;
            SignSharedOperation operation = new SignSharedOperation("UserGroup.LoadFromActiveDirectory");
            using (AuditedBlock block = new AuditedBlock(operation, true, true, false))
            {
                block.WriteLine("Loading the domain object for user group '{0}'...", this.Name);

                if (this.IsRuleBased)
                {
                    #region Parent group

                    // Rule-based groups are built from their parent definition rather than looked
                    // up in the directory, so the parent is required.
                    if (this.mParentGroup == null)
                        throw new NullReferenceException("The parent rule-based group is not set");

                    // A null or non-query result is only logged, not thrown, and the caller
                    // receives whatever was built, including null.
                    groupData = this.mParentGroup.BuildDomainObject(searchConfiguration);

                    QueryBasedGroup queryGroup = groupData as QueryBasedGroup;
                    if (queryGroup != null)
                    {
                        block.WriteLine("Built query-based group '{0}':", queryGroup.Name);
                        block.WriteLine("  => Query: {0}", queryGroup.Query);
                    }
                    else if (groupData != null)
                    {
                        block.WriteLine("WARNING: The RuleBasedGroup.BuildDomainObject() method returned an unexpected object type");
                    }
                    else
                    {
                        block.WriteLine("ERROR: The RuleBasedGroup.BuildDomainObject() method returned null");
                    }

                    #endregion
                }
                else
                {
                    #region Active Directory 

                    // The GUID lookup is tried first because it survives renames and moves. If it
                    // fails or throws, the distinguished name is tried next. Errors are logged and
                    // swallowed, so the method returns null when both lookups fail.
                    if (groupData == null)
                    {
                        try
                        {
                            Guid targetGuid = this.Id.ConvertIdToGuid();
                            string domainName = ActiveDirectoryUtilities.GetDomainNameFromDistinguishedName(this.DistinguishedName);

                            groupData = ADGroup.GetGroupFromObjectId(targetGuid, null, domainName);
                        }
                        catch (Exception ex)
                        {
                            ApplicationLog.WriteFrameworkException(ex, operation);
                        }
                    }

                    if (groupData == null)
                    {
                        try
                        {
                            groupData = ADGroup.GetGroupFromDistinguishedName(this.DistinguishedName);
                        }
                        catch (Exception ex)
                        {
                            ApplicationLog.WriteFrameworkException(ex, operation);
                        }
                    }

                    #endregion
                }
            }

            return groupData;
        }

        /// <summary>
        /// Validates the group record against Active Directory (AD)
        /// </summary>
        /// <returns>
        /// A <see cref="ValidateObjectResult"/> value indicating the outcome of the 
        /// validation operation
        /// </returns>
        public ValidateObjectResult Validate(ADSearchConfiguration searchConfiguration)
        {
            // Returns Changed when the directory data differed from the stored values, Invalid
            // when the group could not be found or an error occurred, and Valid otherwise. IsValid
            // is always updated to match.
            ValidateObjectResult returnValue = ValidateObjectResult.Valid;
            SignSharedOperation operation = new SignSharedOperation("UserGroup.Validate");
            using (AuditedBlock block = new AuditedBlock(operation, true, true, false))
            {
                if (this.IsRuleBased)
                {
                    #region Rule-based group

                    try
                    {
                        if (this.mParentGroup == null)
                            throw new NullReferenceException("No parent group object for rule-based group '" + this.Name + "'");

                        returnValue = this.mParentGroup.Validate(searchConfiguration);
                    }
                    catch (Exception ex)
                    {
                        ApplicationLog.WriteFrameworkException(ex, operation);
                        returnValue = ValidateObjectResult.Invalid;
                    }
                    finally
                    {
                        // Only Invalid counts as not valid; Changed still counts as a valid group.
                        this.IsValid = (returnValue != ValidateObjectResult.Invalid) ? TripleState.True : TripleState.False;
                    }

                    #endregion
                }
                else
                {
                    #region Built-in group

                    block.WriteLine("Validating user group '{0}' ({1})...", this.Name, this.DistinguishedName);

                    // Clears the change flag before the reload so that IsChanged afterwards shows
                    // only differences found in the directory. The earlier flag is restored in the
                    // finally block so that unsaved edits are not lost.
                    bool hasChange = this.IsChanged;
                    this.IsChanged = false;

                    try
                    {
                        ADGroup groupData = this.LoadFromActiveDirectory(searchConfiguration);
                        if (groupData != null)
                        {
                            this.UpdateFromGroup(groupData);

                            // UpdateFromGroup goes through the property setters, which only set
                            // IsChanged when a value actually differs.
                            returnValue = this.IsChanged
                                ? ValidateObjectResult.UpdatedFromActiveDirectory
                                : ValidateObjectResult.Valid;
                        }
                        else
                        {
                            returnValue = ValidateObjectResult.Invalid;
                        }
                    }
                    catch (Exception ex)
                    {
                        ApplicationLog.WriteFrameworkException(ex, operation);
                        returnValue = ValidateObjectResult.Invalid;
                    }
                    finally
                    {
                        this.IsValid = (returnValue != ValidateObjectResult.Invalid) ? TripleState.True : TripleState.False;

                        // OR-ing in the saved flag keeps earlier pending edits marked as changed
                        // even when the directory data matched.
                        this.IsChanged |= hasChange;
                    }

                    #endregion
                }

                block.SetReturnValue(returnValue.ToEnglishName());
            }

            return returnValue;
        }

        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// Gets and sets the unique identifier of the group as a string
        /// </summary>
        public string Id
        {
            [DebuggerStepThrough]
            get { return this.mId; }
            // Setting the same value leaves IsChanged untouched; every setter below follows this
            // rule.
            set
            {
                if (value != this.mId)
                {
                    this.mId = value;
                    this.IsChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the group is a rule-based group
        /// </summary>
        public bool IsRuleBased
        {
            [DebuggerStepThrough]
            get { return this.mIsRuleBasedGroup; }
            private set
            {
                if (value != this.mIsRuleBasedGroup)
                {
                    this.mIsRuleBasedGroup = value;
                    this.IsChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the group is a dynamic distribution list
        /// </summary>
        public bool IsDynamicDistributionList
        {
            [DebuggerStepThrough]
            get { return this.mIsDynamicDistributionList; }
            private set
            {
                if (value != this.mIsDynamicDistributionList)
                {
                    this.mIsDynamicDistributionList = value;
                    this.IsChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets and sets the display name of the group
        /// </summary>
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
        /// Gets and sets the distinguished name for the group
        /// </summary>
        public string DistinguishedName
        {
            [DebuggerStepThrough]
            get { return this.mDistinguishedName; }
            set
            {
                if (value != this.mDistinguishedName)
                {
                    this.mDistinguishedName = value;
                    this.IsChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets the parent group for the user group instance if it is a rule-based group;
        /// otherwise <c>Nothing</c>
        /// </summary>
        public RuleBasedGroup ParentGroup
        {
            [DebuggerStepThrough]
            get { return this.mParentGroup; }
        }

        /// <summary>
        /// Gets and sets the Primary Group Identifier for the group
        /// </summary>
        public string PGID
        {
            [DebuggerStepThrough]
            get { return this.mPGID; }
            set
            {
                if (value != this.mPGID)
                {
                    this.mPGID = value;
                    this.IsChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets and sets the display ordinal of the group
        /// </summary>
        public int Ordinal
        {
            [DebuggerStepThrough]
            get { return this.mOrdinal; }
            set
            {
                if (value != this.mOrdinal)
                {
                    this.mOrdinal = value;
                    this.IsChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets and sets the description of the group
        /// </summary>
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
        /// Gets and sets related notes for the group
        /// </summary>
        public string Comments
        {
            [DebuggerStepThrough]
            get { return this.mComments; }
            set
            {
                if (value != this.mComments)
                {
                    this.mComments = value;
                    this.IsChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets the IDs of the templates assigned to the group
        /// </summary>
        public string Templates
        {
            [DebuggerStepThrough]
            get { return this.mTemplates; }
            internal set
            {
                if (value != this.mTemplates)
                {
                    this.mTemplates = value;
                    this.IsChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets the group settings
        /// </summary>
        public string Settings
        {
            [DebuggerStepThrough]
            get { return this.mSettings; }
            internal set
            {
                if (value != this.mSettings)
                {
                    this.mSettings = value;
                    this.IsChanged = true;
                }
            }
        }

        /// <summary>
        /// 	Gets and sets the date on which the group was created
        /// </summary>
        public DateTime CreatedDateTime
        {
            [DebuggerStepThrough]
            get { return this.mCreatedDateTime; }
            internal set
            {
                if (value != this.mCreatedDateTime)
                {
                    this.mCreatedDateTime = value;
                    this.IsChanged = true;
                }
            }
        }

        /// <summary>
        /// 	Gets and sets the user name of the account that created the group
        /// </summary>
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

        /// <summary>
        /// 	Gets and sets the user name of the account that last modified the group
        /// </summary>
        public string ModifiedBy
        {
            [DebuggerStepThrough]
            get { return this.mModifiedBy; }
            internal set
            {
                if (value != this.mModifiedBy)
                {
                    this.mModifiedBy = value;
                    this.IsChanged = true;
                }
            }
        }

        /// <summary>
        /// 	Gets a value indicating whether the account record exists in the target data store
        /// </summary>
        public TripleState IsValid
        {
            // Stays Unknown until the group is validated or loaded from directory data.
            get;
            private set;
        }

        #endregion

        internal override bool IdIsString
        {
            [DebuggerStepThrough]
            get { return true; }
        }

        internal override string StringId
        {
            [DebuggerStepThrough]
            get { return this.Id; }
            [DebuggerStepThrough]
            set { this.Id = value; }
        }
    }
}
