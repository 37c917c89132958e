using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Xml;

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
	/// <summary>
	/// Settings to apply to a user when they send email "on behalf of"
	/// </summary>
	public class SendOnBehalfSettings: DataObjectBase
		{
		#region Constants
		private const string ELEMENT_NAME_ROOT = "SendOnBehalfSettings";

		private const string ELEMENT_NAME_APPLIES_TO = "AppliesTo";
		private const string ELEMENT_NAME_ID = "Id";
		private const string ELEMENT_NAME_DISPLAY_NAME = "DisplayName";
		private const string ELEMENT_NAME_DISTINGUISHED_NAME = "DistinguishedName";
		private const string ELEMENT_NAME_ORDINAL = "Ordinal";
		private const string ELEMENT_NAME_DESCRIPTION = "Description";
		private const string ELEMENT_NAME_IS_DYNAMIC_DISTRIBUTION_LIST = "IsDDL";
		private const string ELEMENT_NAME_USE_COMMON_SIGNATURES = "UseCommonSignatures";
		private const string ELEMENT_NAME_COMMON_SIGNATURES = "CommonSignatures";
		#endregion

		#region Fields
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string mId;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string mDisplayName;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string mDistinguishedName;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int mOrdinal;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string mDescription;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private SendOnBehalfObjectType mAppliesTo = SendOnBehalfObjectType.Unknown;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private SendOnBehalfOfCollection mSendOnBehalfOfUsersAndGroups;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool mUseCommonSignatures = true;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string mCommonSignatures;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private DateTime mCreatedDateTime = DateTime.MinValue;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string mCreatedBy;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string mModifiedBy;
		#endregion

		#region Constructors
		/// <summary>
		/// Internal constructor; instances of this class should be created via the static methods or deserialisation
		/// </summary>
		private SendOnBehalfSettings(SendOnBehalfObjectType appliesTo)
			{
			mAppliesTo = appliesTo;			

			// Add an empty collection to ensure newly added entries are chained properly--otherwise the collection will be null 
			// and no event will be raised
			mSendOnBehalfOfUsersAndGroups = new SendOnBehalfOfCollection();

			// Both states start Unknown; only Validate sets IsValid, and only the group
			// constructor sets IsDynamicDistributionList, so a user always reports Unknown for it.
			this.IsValid = TripleState.Unknown;
			this.IsDynamicDistributionList = TripleState.Unknown;
			}

		/// <summary>
		/// Internal constructor; instances of this class should be created via the static methods or deserialisation
		/// </summary>
		private SendOnBehalfSettings(ADUser user) :
			this(SendOnBehalfObjectType.User)
			{
			UpdateFromUser(user);
			}

		/// <summary>
		/// Internal constructor; instances of this class should be created via the static methods or deserialisation
		/// </summary>
		private SendOnBehalfSettings(ADGroup group) :
			this(SendOnBehalfObjectType.Group)
			{
			UpdateFromGroup(group);
			// Set after UpdateFromGroup because that method doesn't touch this property; the
			// group's flag is captured once at build time and isn't refreshed by Validate.
			this.IsDynamicDistributionList = (group.IsDynamicDistributionList ? TripleState.True : TripleState.False);
			}
		#endregion

		#region Internal methods
		/// <summary>
		/// Not supported, as this object is loaded from XML only (i.e. it doesn't reside in the database.)
		/// </summary>
		internal override void Populate(IDataReader reader)
			{
			throw new NotSupportedException("Populating this object from a data reader is not currently supported; deserialise the object instead");
			}

		/// <summary>
		/// Not suported, as this object is loaded from XML only (i.e. it doesn't reside in the database.)
		/// </summary>
		internal override bool Save(DataChangeManager manager, SaveObjectMode mode, bool commit = true, bool isDuringImport = false)
			{
			throw new NotSupportedException("Saving this object to a data manager is not currently supported; serialise the object instead");
			}
		#endregion

		#region Public methods
		/// <summary>
		/// Add the specified sender to the collection of senders
		/// </summary>
		public void AddSendOnBehalfOf(SendOnBehalfOf userOrGroup)
			{
			// Duplicates are ignored and IsChanged is only raised when the collection actually
			// grows, so adding an existing sender leaves the object unchanged.
			if ((SendOnBehalfOfUsersAndGroups != null) && (SendOnBehalfOfUsersAndGroups.Contains(userOrGroup) == false))
				{
				SendOnBehalfOfUsersAndGroups.Add(userOrGroup);
				this.IsChanged = true;
				}
			}

		/// <summary>
		/// Remove the specified sender from the collection
		/// </summary>
		public void RemoveSendOnBehalfOf(SendOnBehalfOf userOrGroup)
			{
			// Removing a sender that isn't present is a no-op and leaves IsChanged untouched.
			if ((SendOnBehalfOfUsersAndGroups != null) && (SendOnBehalfOfUsersAndGroups.Contains(userOrGroup) == true))
				{
				SendOnBehalfOfUsersAndGroups.Remove(userOrGroup);
				this.IsChanged = true;
				}
			}

		/// <summary>
		/// Load the <see cref="ADObjectBase"/>-derived object that represents the object in Active Directory
		/// </summary>
		public ADObjectBase LoadFromActiveDirectory()
			{
			ADObjectBase adObject = null;
			SignSharedOperation operation = new SignSharedOperation("SendOnBehalfSettings.LoadFromActiveDirectory");

			using (AuditedBlock block = new AuditedBlock(operation, true, true, false))
				{
				switch (this.AppliesTo)
					{
					case (SendOnBehalfObjectType.User):
						block.WriteLine("Loading the domain object for user '{0}'...", this.DisplayName);

						// Always true here; kept so both lookups read the same way. The object-id
						// lookup runs first, and the distinguished name is only used to pick the
						// domain.
						if (adObject == null)
							{
							try
								{
								string domain = ActiveDirectoryUtilities.GetDomainNameFromDistinguishedName(this.DistinguishedName);
								adObject = ADUser.GetUserFromObjectId(Identifier, null, domain);
								}
							catch (Exception ex)
								{
								ApplicationLog.WriteFrameworkException(ex, operation);
								}
							}

						// Fallback when the id lookup threw or found nothing, for example when the
						// stored identifier is empty; failures in either lookup are logged, not
						// rethrown, so the caller sees null.
						if (adObject == null)
							{
							try
								{
								adObject = ADUser.GetUserFromDistinguishedName(this.DistinguishedName);
								}
							catch (Exception ex)
								{
								ApplicationLog.WriteFrameworkException(ex, operation);
								}
							}
						break;

					case (SendOnBehalfObjectType.Group):
						block.WriteLine("Loading the domain object for user group '{0}'...", this.DisplayName);

						if (adObject == null)
							{
							try
								{
								string domain = ActiveDirectoryUtilities.GetDomainNameFromDistinguishedName(this.DistinguishedName);
								adObject = ADGroup.GetGroupFromObjectId(Identifier, null, domain);
								}
							catch (Exception ex)
								{
								ApplicationLog.WriteFrameworkException(ex, operation);
								}
							}

						if (adObject == null)
							{
							try
								{
								adObject = ADGroup.GetGroupFromDistinguishedName(this.DistinguishedName);
								}
							catch (Exception ex)
								{
								ApplicationLog.WriteFrameworkException(ex, operation);
								}
							}
						break;

					// Unknown or unset AppliesTo returns null, which Validate treats as an invalid
					// object.
					default:
						block.WriteLine("ERROR: Unknown object type for '{0}'", this.DisplayName);
						break;
					}

				return adObject;
				}
			}

		/// <summary>
		/// Build a new <see cref="SendOnBehalfSettings" /> from the specified <see cref="ADDomainObjectBase" />-derived object
		/// </summary>
		
		public static SendOnBehalfSettings BuildSettings(ADDomainObjectBase obj)
			{
			// Anything other than a user or group (including null) gives null rather than an
			// exception.
			ADUser user = obj as ADUser;
			if (user != null)
				{
				return BuildSettings(user);
				}

			ADGroup group = obj as ADGroup;
			if (group != null)
				{
				return BuildSettings(group);
				}
			return null;
			}

		/// <summary>
		/// Build a new <see cref="SendOnBehalfSettings" /> from the specified <see cref="ADUser" />
		/// </summary>
		public static SendOnBehalfSettings BuildSettings(ADUser basisUser)
			{
			// One timestamp and user name feed both Created and Modified, so a new object has
			// identical created/modified values.
			DateTime now = DateTime.Now;
			string currentUser = SignUtilities.GetCurrentUserName();

			return new SendOnBehalfSettings(basisUser)
				{
				CreatedBy = currentUser,
				CreatedDateTime = now,
				ModifiedBy = currentUser,
				ModifiedDateTime = now
				};
			}

		/// <summary>
		/// Build a new <see cref="SendOnBehalfSettings" /> from the specified <see cref="ADGroup" />
		/// </summary>
		public static SendOnBehalfSettings BuildSettings(ADGroup basisGroup)
			{
			DateTime now = DateTime.Now;
			string currentUser = SignUtilities.GetCurrentUserName();

			return new SendOnBehalfSettings(basisGroup)
				{
				CreatedBy = currentUser,
				CreatedDateTime = now,
				ModifiedBy = currentUser,
				ModifiedDateTime = now
				};
			}

		/// <summary>
		/// Update the current settings object from the source <see cref="ADUser"/>
		/// </summary>
		private void UpdateFromUser(ADUser basisUser)
			{
			// AppliesTo is fixed by the constructor chain; calling the wrong updater throws rather
			// than silently mixing user and group data.
			if (AppliesTo != SendOnBehalfObjectType.User)
				{
				throw new ApplicationException("Unable to update this object as it is not configured to represent a user");
				}

			// An empty directory Guid leaves Id unchanged, because the Identifier setter ignores
			// Guid.Empty.
			this.Identifier = basisUser.Identifier;
			this.DisplayName = basisUser.DisplayOrCommonName;
			this.DistinguishedName = basisUser.DistinguishedName;
			this.Description = basisUser.Description;
			}

		/// <summary>
		/// Update the current settings object from the source <see cref="ADGroup"/>
		/// </summary>
		private void UpdateFromGroup(ADGroup basisGroup)
			{
			if (AppliesTo != SendOnBehalfObjectType.Group)
				{
				throw new ApplicationException("Unable to update this object as it is not configured to represent a group");
				}

			this.Identifier = basisGroup.Identifier;
			this.DisplayName = basisGroup.DisplayOrCommonName;
			this.DistinguishedName = basisGroup.DistinguishedName;
			this.Description = basisGroup.Description;
			}

		/// <summary>
		/// Update the current settings object from the source <see cref="SendOnBehalfSettings"/>
		/// </summary>
		public void UpdateFromSettings(SendOnBehalfSettings basisSettings)
			{
			// Clean out the senders
			this.mSendOnBehalfOfUsersAndGroups.Clear();

			// Add the senders by value, rather than by reference
			foreach (SendOnBehalfOf copyFrom in basisSettings.SendOnBehalfOfUsersAndGroups)
				{
				// The same SendOnBehalfOf instances are added to this collection as in the source;
				// Identifier, DisplayName, DistinguishedName, Description and Ordinal are not
				// copied.
				this.mSendOnBehalfOfUsersAndGroups.Add(copyFrom);
				}

			this.UseCommonSignatures = basisSettings.UseCommonSignatures;
			this.CommonSignatures = basisSettings.CommonSignatures;
			this.CreatedBy = basisSettings.CreatedBy;
			this.CreatedDateTime = basisSettings.CreatedDateTime;
			this.ModifiedBy = basisSettings.ModifiedBy;
			this.ModifiedDateTime = basisSettings.ModifiedDateTime;
			}

		/// <summary>
		/// Validate the current <see cref="SendOnBehalfSettings"/> object
		/// </summary>
		public ValidateObjectResult Validate()
			{
			// Validation runs in three stages: refresh from the directory, validate the senders,
			// then restore IsChanged. The senders can only worsen the result (Valid to
			// UpdatedFromActiveDirectory, or either to Invalid), never improve it.
			ValidateObjectResult result = ValidateObjectResult.Valid;
			SignSharedOperation operation = new SignSharedOperation("SendOnBehalfSettings.Validate");

			using (AuditedBlock block = new AuditedBlock(operation, true, true, false))
				{
				block.WriteLine("Validating send-on-behalf settings for '{0}' ({1})...", this.DisplayName, this.DistinguishedName);

				// Record whether the object has been modified, as validation may lead to a modified object, and
				// delegate object validation may mask this
				bool modified = this.IsChanged;

				// Mark the object as unmodified to allow it to be modified again during validation
				this.IsChanged = false;
				// Cleared here so a throw part-way through leaves False from the catch, never a
				// stale True.
				this.IsValid = TripleState.Unknown;

				try
					{
					// Load the related object from Active Directory - it may have changed
					ADObjectBase adObject = this.LoadFromActiveDirectory();	// This may be heavy going, but necessary
		#region Update the properties of the object
					if (adObject is ADUser)
						{
						ADUser user = (ADUser)adObject;
						this.UpdateFromUser(user);
						this.IsValid = TripleState.True;
						// IsChanged was cleared above, so at this point it reflects only what the
						// directory refresh altered, plus any pending change in the sender
						// collection.
						result = (this.IsChanged ? ValidateObjectResult.UpdatedFromActiveDirectory : ValidateObjectResult.Valid);
						}
					else if (adObject is ADGroup)
						{
						ADGroup group = (ADGroup)adObject;
						this.UpdateFromGroup(group);
						this.IsValid = TripleState.True;
						result = (this.IsChanged ? ValidateObjectResult.UpdatedFromActiveDirectory : ValidateObjectResult.Valid);
						}
					else
						{
						this.IsValid = TripleState.False;
						result = ValidateObjectResult.Invalid;
						}
		#endregion

					// Sender validation runs even when this object is already Invalid; an Invalid
					// sender forces the whole result to Invalid.
					ValidateObjectResult groupsResult = this.mSendOnBehalfOfUsersAndGroups.Validate();
					if (groupsResult == ValidateObjectResult.Invalid)
						{
						this.IsValid = TripleState.False;
						result = ValidateObjectResult.Invalid;
						}
					else if ((groupsResult == ValidateObjectResult.UpdatedFromActiveDirectory) && (result == ValidateObjectResult.Valid))
						{
						result = ValidateObjectResult.UpdatedFromActiveDirectory;
						}
					}
				catch (Exception ex)
					{
					ApplicationLog.WriteFrameworkException(ex, operation);
					this.IsValid = TripleState.False;
					result = ValidateObjectResult.Invalid;
					}
				finally
					{
					// Mark the object as modified if (a) it was modified as part of validation, or (b) it was modified prior
					// to validation
					this.IsChanged = ((this.IsChanged == true) || (modified == true));
					}
				block.SetReturnValue(result.ToEnglishName());
				}

			return result;
			}

		/// <summary>
		/// Reads one settings element written by Serialise; null for a node that is not one.
		/// </summary>
		internal static SendOnBehalfSettings Deserialise(XmlNode node)
			{
			if (node == null || node.NodeType != XmlNodeType.Element || node.Name != ELEMENT_NAME_ROOT)
				{
				return null;
				}

			string Text(string name) => node[name]?.InnerText;

			SendOnBehalfSettings settings = new SendOnBehalfSettings(Text(ELEMENT_NAME_APPLIES_TO).DeserialiseCaseInsensitive(default(SendOnBehalfObjectType)));
			settings.Id = Text(ELEMENT_NAME_ID);
			settings.DisplayName = Text(ELEMENT_NAME_DISPLAY_NAME);
			settings.DistinguishedName = Text(ELEMENT_NAME_DISTINGUISHED_NAME);
			settings.Ordinal = int.TryParse(Text(ELEMENT_NAME_ORDINAL), out int ordinal) ? ordinal : 0;
			settings.Description = Text(ELEMENT_NAME_DESCRIPTION);
			settings.IsDynamicDistributionList = Text(ELEMENT_NAME_IS_DYNAMIC_DISTRIBUTION_LIST).DeserialiseCaseInsensitive(TripleState.Unknown);

			XmlNode senders = node[SendOnBehalfOfCollection.ELEMENT_NAME_ROOT];
			if (senders != null)
				{
				settings.mSendOnBehalfOfUsersAndGroups = SendOnBehalfOfCollection.Deserialise(senders);
				}

			settings.UseCommonSignatures = Text(ELEMENT_NAME_USE_COMMON_SIGNATURES).DeserialiseToBoolean(false);
			settings.CommonSignatures = Text(ELEMENT_NAME_COMMON_SIGNATURES);
			settings.MarkUnchanged();

			return settings;
			}

		/// <summary>
		/// Where objects are stored in the database, serialise this object
		/// </summary>
		internal void Serialise(XmlWriter writer)
			{
			writer.WriteStartElement(ELEMENT_NAME_ROOT);
			// Element order is the stored format: AppliesTo, Id, DisplayName, DistinguishedName,
			// Ordinal, Description, IsDDL, the senders, then UseCommonSignatures and
			// CommonSignatures.
			writer.WriteElementString(ELEMENT_NAME_APPLIES_TO, this.AppliesTo, (Enum)null);
			writer.WriteElementString(ELEMENT_NAME_ID, Id);
			writer.WriteElementString(ELEMENT_NAME_DISPLAY_NAME, DisplayName);
			writer.WriteElementString(ELEMENT_NAME_DISTINGUISHED_NAME, DistinguishedName);
			writer.WriteElementString(ELEMENT_NAME_ORDINAL, Ordinal, false);
			writer.WriteElementString(ELEMENT_NAME_DESCRIPTION, Description, true);
			// Unknown is passed as the default, which users always have here.
			writer.WriteElementString(ELEMENT_NAME_IS_DYNAMIC_DISTRIBUTION_LIST, this.IsDynamicDistributionList, TripleState.Unknown);

			if (mSendOnBehalfOfUsersAndGroups != null)		// Better safe than sorry
				{
				// When common signatures are off, only changed senders are written; when they're
				// on, all senders are written.
				bool onlyWriteIfChanged = (this.UseCommonSignatures == false);
				mSendOnBehalfOfUsersAndGroups.Serialise(writer, onlyWriteIfChanged);
				}

			// This flag is always written, but CommonSignatures is only written when the flag is
			// true, so the common list is dropped from the XML while common signatures are off.
			writer.WriteElementString(ELEMENT_NAME_USE_COMMON_SIGNATURES, this.UseCommonSignatures, BooleanSerialisationMode.Default, OnlyWriteBooleanWhen.Always);
			if (this.UseCommonSignatures == true)
				{
				writer.WriteElementString(ELEMENT_NAME_COMMON_SIGNATURES, this.CommonSignatures);
				}

			writer.WriteEndElement();
			}

		/// <summary>
		/// Mark the current object and any children as unchanged (overridable)
		/// </summary>
		internal override void MarkUnchanged()
			{
			// The parameterless override always resets the sender collection as well.
			this.MarkUnchanged(true);
			}

		/// <summary>
		/// Mark the current object as unchanged (overridable)
		/// </summary>
		internal void MarkUnchanged(bool updateSendOnBehalfOfUsersAndGroups)
			{
			base.MarkUnchanged();

			if ((updateSendOnBehalfOfUsersAndGroups == true) && (mSendOnBehalfOfUsersAndGroups != null))
				{
				mSendOnBehalfOfUsersAndGroups.MarkAllUnchanged();
				}
			}
		#endregion

		#region Public properties
		/// <summary>
		/// Settings ID
		/// </summary>
		public string Id
			{
			[DebuggerStepThrough]
			get
				{
				return this.mId;
				}

			set
				{
				// Every setter only raises IsChanged when the value really differs, so assigning
				// the same value keeps the object unchanged.
				if (value != this.mId)
					{
					this.mId = value;
					this.IsChanged = true;
					}
				}
			}

		/// <summary>
		/// Determines whether the current object refers to a user or a group
		/// </summary>
		public SendOnBehalfObjectType AppliesTo
			{
			[DebuggerStepThrough]
			get
				{
				return this.mAppliesTo;
				}

			internal set
				{
				if (this.mAppliesTo != value)
					{
					this.mAppliesTo = value;
					this.IsChanged = true;
					}
				}
			}

		/// <summary>
		/// Underlying identifier of the object
		/// </summary>
		public Guid Identifier
			{
			get
				{
				Guid identifier = Guid.Empty;

				// A null or empty Id reads back as Guid.Empty instead of going through the
				// conversion.
				if (string.IsNullOrEmpty(this.Id) == false)
					{
					identifier = Utilities.ConvertIdToGuid(this.Id);
					}

				return identifier;
				}

			private set
				{
				if (value != Guid.Empty)
					{
					this.Id = Utilities.ConvertGuidToId(value);
					}
				}
			}

		/// <summary>
		/// Settings title
		/// </summary>
		public string DisplayName
			{
			[DebuggerStepThrough]
			get
				{
				return this.mDisplayName;
				}

			set
				{
				if (this.mDisplayName != value)
					{
					this.mDisplayName = value;
					this.IsChanged = true;
					}
				}
			}

		/// <summary>
		/// Distinguished name as held in the directory
		/// </summary>
		public string DistinguishedName
			{
			[DebuggerStepThrough]
			get
				{
				return this.mDistinguishedName;
				}

			set
				{
				if (this.mDistinguishedName != value)
					{
					this.mDistinguishedName = value;
					this.IsChanged = true;
					}
				}
			}

		/// <summary>
		/// Ordinal (priority) of the settings object
		/// </summary>
		public int Ordinal
			{
			[DebuggerStepThrough]
			get
				{
				return this.mOrdinal;
				}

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
		/// Description of the object
		/// </summary>
		public string Description
			{
			[DebuggerStepThrough]
			get
				{
				return this.mDescription;
				}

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
		/// Determines whether the object is a DDL
		/// </summary>
		public TripleState IsDynamicDistributionList
			{
			get;
			private set;
			}

		/// <summary>
		/// List of send-on-behalf users and groups for the settings object
		/// </summary>
		public SendOnBehalfOfCollection SendOnBehalfOfUsersAndGroups
			{
			get
				{
				return this.mSendOnBehalfOfUsersAndGroups;
				}
			}

		/// <summary>
		/// Determines whether the object should include the common signatures
		/// </summary>
		public bool UseCommonSignatures
			{
			[DebuggerStepThrough]
			get
				{
				return this.mUseCommonSignatures;
				}

			set
				{
				if (value != this.mUseCommonSignatures)
					{
					this.mUseCommonSignatures = value;
					this.IsChanged = true;
					}
				}
			}

		/// <summary>
		/// Common signature files
		/// </summary>
		public string CommonSignatures
			{
			[DebuggerStepThrough]
			get
				{
				return this.mCommonSignatures;
				}

			internal set
				{
				if (value != this.mCommonSignatures)
					{
					this.mCommonSignatures = value;
					this.IsChanged = true;
					}
				}
			}

		/// <summary>
		/// Created date/time
		/// </summary>
		public DateTime CreatedDateTime
			{
			[DebuggerStepThrough]
			get
				{
				return this.mCreatedDateTime;
				}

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
		/// Username of the user that created the class
		/// </summary>
		public string CreatedBy
			{
			[DebuggerStepThrough]
			get
				{
				return this.mCreatedBy;
				}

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
		/// Username of the user that modified the class
		/// </summary>
		public string ModifiedBy
			{
			[DebuggerStepThrough]
			get
				{
				return this.mModifiedBy;
				}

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
		/// Determines whether the current object or any of its children have changed since
		/// reading or saving this object
		/// </summary>
		public override bool IsChanged
			{
			get
				{
				bool isChanged = base.IsChanged;

				if (isChanged == false)
					{
					// The object counts as changed when either its own fields or its sender
					// collection changed, so clearing base.IsChanged alone doesn't make IsChanged
					// false.
					isChanged = this.mSendOnBehalfOfUsersAndGroups.IsChanged;
					}

				return isChanged;
				}

			protected set
				{
				base.IsChanged = value;
				}
			}

		/// <summary>
		/// Determines whether the object is valid
		/// </summary>
		public TripleState IsValid
			{
			get;
			private set;
			}

		/// <summary>
		/// Determines whether the DataObjectBase-derived object uses a string identifier
		/// </summary>
		internal override bool IdIsString
			{
			get
				{
				return true;
				}
			}

		/// <summary>
		/// String ID of the database object; allows objects to be stored using a string identifier (internal)
		/// </summary>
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
		}
	}
