/*
 * Converts calendar folder permissions between the permission model and several stored forms: a
 * current XML schema, a CSV export, and legacy XML or CSV entries that carry a member id and a
 * rights bitmask. Current-format data maps one element to each permission property. Legacy data is
 * first gathered into the private Member* properties. SetPropertiesFromLegacyProperties then
 * resolves the user: -1 is anonymous, 0 is default, and any other id is looked up in the directory
 * by member address. SetPermissionPropertiesFromLegacyProperty then expands the bitmask into the
 * individual flags. The public constructors and every read path end by calling CalculateLevel, so
 * Level agrees with the flags, and a legacy read that fails is logged and yields null.
 */
namespace Evtalor.ExchangeWebServices.Folders
{
	using Enumerations;
	using Independentsoft;
	using Independentsoft.Exchange;
	using LumenWorks.Framework.IO.Csv;
	using Rebex.Net;
	using RuntimeSupport.ActiveDirectory;
	using System;
	using System.Linq;
	using System.Xml;
	using Evtalor.ThirdParty.ClassLibraries.Csv;
	using Common;
	using RuntimeSupport;
	using RuntimeSupport.Enumerations;

	/// <summary>
	/// Serialisable representation of a permission
	/// </summary>
	public class SerialisablePermission : CalendarPermission
	{
		// XML schema representations
		internal const string XML_ELEMENT_NAME_ROOT = "Permission";

		// attributes
		internal const string XML_ATTRIBUTE_NAME_STANDARD_USER = "StandardUser";
		/// <summary>
		/// Values of the StandardUser attribute; a Permission element for an ordinary user carries
		/// no such attribute and is identified by its child elements instead.
		/// </summary>
		internal const string XML_ATTRIBUTE_VALUE_DEFAULT_USER = "Default";
		internal const string XML_ATTRIBUTE_VALUE_ANONYMOUS_USER = "Anonymous";

		// elements
		private const string XML_ELEMENT_NAME_CAN_CREATE_ITEMS = "CanCreateItems";
		private const string XML_ELEMENT_NAME_CAN_CREATE_SUB_FOLDERS = "CanCreateSubFolders";
		private const string XML_ELEMENT_NAME_DELETE_ITEMS = "DeleteItems";
		private const string XML_ELEMENT_NAME_EDIT_ITEMS = "EditItems";
		private const string XML_ELEMENT_NAME_IS_FOLDER_CONTACT = "IsFolderContact";
		private const string XML_ELEMENT_NAME_IS_FOLDER_OWNER = "IsFolderOwner";
		private const string XML_ELEMENT_NAME_IS_FOLDER_VISIBLE = "IsFolderVisible";
		private const string XML_ELEMENT_NAME_READ_ITEMS = "ReadItems";
		private const string XML_ELEMENT_NAME_ROLE = "Role";

		// values
		private const string XML_ELEMENT_VALUE_PERMISSION_ACTION_ALL = "All";
		private const string XML_ELEMENT_VALUE_PERMISSION_ACTION_OWNED = "Owned";
		private const string XML_ELEMENT_VALUE_PERMISSION_ACTION_NONE = "None";

		/// <summary>
		/// Text forms of the read-access levels; Serialise and Deserialise compare against these
		/// exactly, so any change breaks reading previously written files.
		/// </summary>
		private const string XML_ELEMENT_VALUE_READ_ACCESS_FULL_DETAILS = "FullDetails";
		private const string XML_ELEMENT_VALUE_READ_ACCESS_TIME_SUBJECT_LOCATION = "TimeSubjectLocation";
		private const string XML_ELEMENT_VALUE_READ_ACCESS_TIME_ONLY = "TimeOnly";
		private const string XML_ELEMENT_VALUE_READ_ACCESS_NONE = "None";

		// Legacy schema representations
		// N.B. we must keep the capitalisation and element structure exactly as in the import/export CSV/XML files
		internal const string LEGACY_XML_ELEMENT_NAME_ACL_ENTRY = "ACLEntry";
		internal const string LEGACY_XML_ELEMENT_NAME_MEMBER_ID = "MemberID";
		internal const string LEGACY_XML_ELEMENT_NAME_MEMBER_HOME_SERVER = "MemberHomeServer";
		internal const string LEGACY_XML_ELEMENT_NAME_MEMBER_ADDRESS = "MemberAddress";
		internal const string LEGACY_XML_ELEMENT_NAME_MEMBER_RIGHTS = "RightsValue";
		/// <summary>
		/// Legacy member ids with special meaning; SetPropertiesFromLegacyProperties compares
		/// against the literals 0 and -1, which equal these two constants.
		/// </summary>
		private const long DEFAULT_MEMBER_ID = 0;
		private const long ANONYMOUS_MEMBER_ID = -1;

		// and XML element names
		//	... at root node
		public const string LEGACY_XML_ELEMENT_NAME_ENTRY = "Entry";

		//	... in legacy short forms
		private const string LEGACY_XML_ELEMENT_NAME_MEMBER_ENTRY_ID_SHORT = "MEID";
		/// <summary>
		/// DeserialiseLegacy accepts each short name alongside its long equivalent, so either
		/// spelling fills the same member property.
		/// </summary>
		private const string LEGACY_XML_ELEMENT_NAME_MEMBER_NAME_SHORT = "N";
		private const string LEGACY_XML_ELEMENT_NAME_HOME_SERVER_SHORT = "HS";
		private const string LEGACY_XML_ELEMENT_NAME_MEMBER_ADDRESS_SHORT = "A";
		private const string LEGACY_XML_ELEMENT_NAME_MEMBER_ID_SHORT = "MID";
		private const string LEGACY_XML_ELEMENT_NAME_MEMBER_RIGHTS_SHORT = "R";

		//	... and a long form elements with schema mis-matches; the 'short forms' are preferred
		internal const string LEGACY_XML_ELEMENT_NAME_DISPLAY_NAME = "DisplayName";
		/// <summary>
		/// EntryID is read as an alias of MEID, and DisplayName as an alias of N.
		/// </summary>
		internal const string LEGACY_XML_ELEMENT_NAME_ENTRY_ID = "EntryID";

		#region Construction
		/// <summary>
		/// MemberId starts at DEFAULT_MEMBER_ID, so a legacy entry with no usable member id element
		/// resolves to the Default user; this constructor sets neither UserId nor the permission
		/// flags.
		/// </summary>
		internal SerialisablePermission()
		{
			this.IsLegacy = false;
			this.MemberEntryId = null;
			this.MemberName = null;
			this.MemberHomeServer = null;
			this.MemberAddress = null;
			this.MemberId = DEFAULT_MEMBER_ID;
			this.MemberRights = AccessRights.None;
		}

		/// <summary>
		/// Exists only to set IsLegacy; every other construction path chains through it.
		/// </summary>
		private SerialisablePermission(bool isLegacy)
			: this()
		{
			this.IsLegacy = isLegacy;
		}

		/// <summary>
		/// Builds from a user and a legacy rights bitmask; the flags and Level are derived from the
		/// bitmask straight away.
		/// </summary>
		public SerialisablePermission(UserId userId, AccessRights rights)
			: this(isLegacy: true)
		{
			this.UserId = userId;
			this.MemberRights = rights;
			this.SetPermissionPropertiesFromLegacyProperty();
		}

		/// <summary>
		/// Same as the UserId overload, but wraps a standard user such as Default or Anonymous in a
		/// new UserId.
		/// </summary>
		public SerialisablePermission(StandardUser standardUser, AccessRights rights)
			: this(isLegacy: true)
		{
			this.UserId = new UserId { StandardUser = standardUser };
			this.MemberRights = rights;
			this.SetPermissionPropertiesFromLegacyProperty();
		}
		#endregion

		#region Properties
		/// <summary>
		/// True when built from a rights bitmask or read by DeserialiseLegacy or ImportLegacy;
		/// false when read from the current schema by Deserialise.
		/// </summary>
		public bool IsLegacy
		{
			get;
			private set;
		}

		private string MemberEntryId
		{
			get;
			set;
		}

		private string MemberName
		{
			get;
			set;
		}

		private string MemberHomeServer
		{
			get;
			set;
		}

		private string MemberAddress
		{
			get;
			set;
		}

		/// <summary>
		/// Legacy member id; 0 and -1 pick the Default and Anonymous users, and any other value
		/// means the member address must resolve the user.
		/// </summary>
		private long MemberId
		{
			get;
			set;
		}

		/// <summary>
		/// Legacy rights bitmask, expanded into CanCreateItems, DeleteItems, ReadItems and the
		/// other flags by SetPermissionPropertiesFromLegacyProperty.
		/// </summary>
		private AccessRights MemberRights
		{
			get;
			set;
		}
		#endregion

		#region Serialisation
		/// <summary>
		/// Writes one Permission element: an optional StandardUser attribute, four identity
		/// elements, eight permission elements and, on request, a Role. UserId is dereferenced
		/// without a check, so it must be set beforehand.
		/// </summary>
		internal void Serialise(XmlWriter writer, bool includeLevelAsRole)
		{
			writer.WriteStartElement(XML_ELEMENT_NAME_ROOT);
			if(UserId.StandardUser == StandardUser.Anonymous)
			{
				writer.WriteAttributeString(XML_ATTRIBUTE_NAME_STANDARD_USER, XML_ATTRIBUTE_VALUE_ANONYMOUS_USER);
			}
			else if(UserId.StandardUser == StandardUser.Default)
			{
				writer.WriteAttributeString(XML_ATTRIBUTE_NAME_STANDARD_USER, XML_ATTRIBUTE_VALUE_DEFAULT_USER);
			}

			// properties used when we have populated a UserId from AD, i.e. the same schema as in Bulk Import/EbA Import
			writer.WriteElementString(LEGACY_XML_ELEMENT_NAME_DISPLAY_NAME, UserId.DisplayName, true);
			writer.WriteElementString("PrimarySmtpAddress", UserId.PrimarySmtpAddress, true);
			writer.WriteElementString("Sid", UserId.Sid, true);
			writer.WriteElementString("ExternalIdentifier", UserId.ExternalUserIdentity, true);

			// standard CalendarPermission properties
			writer.WriteElementString(XML_ELEMENT_NAME_CAN_CREATE_ITEMS, this.CanCreateItems);
			writer.WriteElementString(XML_ELEMENT_NAME_CAN_CREATE_SUB_FOLDERS, this.CanCreateSubFolders);
			writer.WriteElementString(XML_ELEMENT_NAME_DELETE_ITEMS, SerialisePermissionAction(this.DeleteItems));
			writer.WriteElementString(XML_ELEMENT_NAME_EDIT_ITEMS, SerialisePermissionAction(this.EditItems));
			writer.WriteElementString(XML_ELEMENT_NAME_IS_FOLDER_CONTACT, this.IsFolderContact);
			writer.WriteElementString(XML_ELEMENT_NAME_IS_FOLDER_OWNER, this.IsFolderOwner);
			writer.WriteElementString(XML_ELEMENT_NAME_IS_FOLDER_VISIBLE, this.IsFolderVisible);
			writer.WriteElementString(XML_ELEMENT_NAME_READ_ITEMS, SerialiseReadAccess(this.ReadItems));

			// CalculateLevel runs again here so that the Role reflects the current flags, even if
			// they were changed after construction.
			if(includeLevelAsRole)
			{
				// some consumers read a 'Role' rather than ReadItems/DeleteItems/EditItems/FolderOwner/FolderContact
				// so write out our calculated level as a role
				this.CalculateLevel(ignoreFolderVisibleForFreeBusy: false);

				string levelName = this.Level.ToEnglishName();
				writer.WriteElementString(XML_ELEMENT_NAME_ROLE, levelName);
			}
			writer.WriteEndElement();
		}

		/// <summary>
		/// Anything other than All or Owned is written as None; DeserialisePermissionAction
		/// reverses this mapping, so the two must change together.
		/// </summary>
		private static string SerialisePermissionAction(PermissionAction action)
		{
			if(action == PermissionAction.All)
			{
				return XML_ELEMENT_VALUE_PERMISSION_ACTION_ALL;
			}

			if(action == PermissionAction.Owned)
			{
				return XML_ELEMENT_VALUE_PERMISSION_ACTION_OWNED;
			}

			return XML_ELEMENT_VALUE_PERMISSION_ACTION_NONE;
		}

		/// <summary>
		/// Read access levels other than the three named ones are written as None, matching
		/// DeserialiseReadAccess.
		/// </summary>
		private static string SerialiseReadAccess(CalendarPermissionReadAccess access)
		{
			if(access == CalendarPermissionReadAccess.FullDetails)
			{
				return XML_ELEMENT_VALUE_READ_ACCESS_FULL_DETAILS;
			}

			if(access == CalendarPermissionReadAccess.TimeSubjectLocation)
			{
				return XML_ELEMENT_VALUE_READ_ACCESS_TIME_SUBJECT_LOCATION;
			}

			if(access == CalendarPermissionReadAccess.TimeOnly)
			{
				return XML_ELEMENT_VALUE_READ_ACCESS_TIME_ONLY;
			}

			return XML_ELEMENT_VALUE_READ_ACCESS_NONE;
		}

		/// <summary>
		/// Fills the fields of one CSV record. UserId writes its own columns first, and the level
		/// is recalculated before the PermissionLevel column so that it matches the flag columns.
		/// </summary>
		internal void Export(CsvWriter writer)
		{
			this.UserId.Write(writer);

			writer.SetFieldValue("PermissionCanCreateItems", this.CanCreateItems);
			writer.SetFieldValue("PermissionCanCreateSubFolders", this.CanCreateSubFolders);
			writer.SetFieldValue("PermissionDeleteItems", SerialisePermissionAction(this.DeleteItems));
			writer.SetFieldValue("PermissionEditItems", SerialisePermissionAction(this.EditItems));
			writer.SetFieldValue("PermissionIsFolderContact", this.IsFolderContact);
			writer.SetFieldValue("PermissionIsFolderOwner", this.IsFolderOwner);
			writer.SetFieldValue("PermissionIsFolderVisible", this.IsFolderVisible);
			writer.SetFieldValue("PermissionReadItems", SerialiseReadAccess(this.ReadItems));

			this.CalculateLevel(ignoreFolderVisibleForFreeBusy: false);
			string levelName = this.Level.ToEnglishName();
			writer.SetFieldValue("PermissionLevel", levelName);
		}
		#endregion

		#region Deserialisation
		/// <summary>
		/// Expects the reader to be on the Permission start element, because the StandardUser
		/// attribute is read from the current node. If the attribute is absent, neither comparison
		/// matches and StandardUser keeps its UserId default.
		/// </summary>
		internal static SerialisablePermission Deserialise(XmlReader reader)
		{
			SerialisablePermission item = new SerialisablePermission(isLegacy: false);

			// XML root '<Permission>'
			item.UserId = new UserId();
			string standardUser = reader.GetAttribute(XML_ATTRIBUTE_NAME_STANDARD_USER);
			if(String.Equals(standardUser, XML_ATTRIBUTE_VALUE_ANONYMOUS_USER))
			{
				item.UserId.StandardUser = StandardUser.Anonymous;
			}
			else if(String.Equals(standardUser, XML_ATTRIBUTE_VALUE_DEFAULT_USER))
			{
				item.UserId.StandardUser = StandardUser.Default;
			}

			// XML elements
			bool doContinue = reader.Read();
			int originalDepth = reader.Depth;
			while(doContinue && (reader.Depth >= originalDepth))
			{
				// ReadElementContentAsString already advances past a handled element, so Read is
				// called only for unhandled nodes; calling it in both cases would skip the sibling
				// that follows each handled element.
				bool isHandled = false;
				if(reader.NodeType == XmlNodeType.Element)
				{
					isHandled = true;
					string name = reader.Name;
					switch(name)
					{
						// properties used when we have populated a UserId from AD, i.e. the same schema as in Bulk Import/EbA Import
						case LEGACY_XML_ELEMENT_NAME_DISPLAY_NAME:
							item.UserId.DisplayName = reader.ReadElementContentAsString();
							break;
						case "PrimarySmtpAddress":
							item.UserId.PrimarySmtpAddress = reader.ReadElementContentAsString();
							break;
						case "Sid":
							item.UserId.Sid = reader.ReadElementContentAsString();
							break;
						case "ExternalIdentifier":
							item.UserId.ExternalUserIdentity = reader.ReadElementContentAsString();
							break;

						// standard CalendarPermission properties
						case XML_ELEMENT_NAME_CAN_CREATE_ITEMS:
							string canCreateItemsAsText = reader.ReadElementContentAsString();
							item.CanCreateItems = canCreateItemsAsText.DeserialiseToBoolean();
							break;
						case XML_ELEMENT_NAME_CAN_CREATE_SUB_FOLDERS:
							string canCreateSubFoldersAsText = reader.ReadElementContentAsString();
							item.CanCreateSubFolders = canCreateSubFoldersAsText.DeserialiseToBoolean();
							break;
						case XML_ELEMENT_NAME_DELETE_ITEMS:
							string deleteItemsAsText = reader.ReadElementContentAsString();
							item.DeleteItems = DeserialisePermissionAction(deleteItemsAsText);
							break;
						case XML_ELEMENT_NAME_EDIT_ITEMS:
							string editItemsAsText = reader.ReadElementContentAsString();
							item.EditItems = DeserialisePermissionAction(editItemsAsText);
							break;
						case XML_ELEMENT_NAME_IS_FOLDER_CONTACT:
							string isFolderContactAsText = reader.ReadElementContentAsString();
							item.IsFolderContact = isFolderContactAsText.DeserialiseToBoolean();
							break;
						case XML_ELEMENT_NAME_IS_FOLDER_OWNER:
							string isFolderOwnerAsText = reader.ReadElementContentAsString();
							item.IsFolderOwner = isFolderOwnerAsText.DeserialiseToBoolean();
							break;
						case XML_ELEMENT_NAME_IS_FOLDER_VISIBLE:
							string isFolderVisibleAsText = reader.ReadElementContentAsString();
							item.IsFolderVisible = isFolderVisibleAsText.DeserialiseToBoolean();
							break;
						case XML_ELEMENT_NAME_READ_ITEMS:
							string readItemsAsText = reader.ReadElementContentAsString();
							item.ReadItems = DeserialiseReadAccess(readItemsAsText);
							break;
						default:
							isHandled = false;
							break;
					}
				}

				if(!isHandled)
				{
					doContinue = reader.Read();
				}
			}

			// The flags were assigned one at a time, so Level is recomputed once after all of them
			// are known.
			item.CalculateLevel(ignoreFolderVisibleForFreeBusy: false);
			return item;
		}

		/// <summary>
		/// The comparison is exact and case-sensitive, so "All" gives All, while "all", an empty
		/// string or null all give None.
		/// </summary>
		internal static PermissionAction DeserialisePermissionAction(string value)
		{
			if(value == XML_ELEMENT_VALUE_PERMISSION_ACTION_ALL)
			{
				return PermissionAction.All;
			}

			if(value == XML_ELEMENT_VALUE_PERMISSION_ACTION_OWNED)
			{
				return PermissionAction.Owned;
			}

			return PermissionAction.None;
		}

		/// <summary>
		/// Unknown text, including null or a different case, falls back to None rather than
		/// failing.
		/// </summary>
		internal static CalendarPermissionReadAccess DeserialiseReadAccess(string value)
		{
			if(value == XML_ELEMENT_VALUE_READ_ACCESS_FULL_DETAILS)
			{
				return CalendarPermissionReadAccess.FullDetails;
			}

			if(value == XML_ELEMENT_VALUE_READ_ACCESS_TIME_SUBJECT_LOCATION)
			{
				return CalendarPermissionReadAccess.TimeSubjectLocation;
			}

			if(value == XML_ELEMENT_VALUE_READ_ACCESS_TIME_ONLY)
			{
				return CalendarPermissionReadAccess.TimeOnly;
			}

			return CalendarPermissionReadAccess.None;
		}

		/// <summary>
		/// Expects the reader on an Entry or ACLEntry element. If a field appears twice, the later
		/// value overwrites the earlier one. Any exception, including the missing-address error
		/// from SetPropertiesFromLegacyProperties, is logged and null is returned.
		/// </summary>
		internal static SerialisablePermission DeserialiseLegacy(XmlReader reader, ADSearchConfiguration configuration)
		{
			SerialisablePermission item = new SerialisablePermission(isLegacy: true);
			try
			{
				bool doContinue = reader.Read();
				int originalDepth = reader.Depth;
				while(doContinue && (reader.Depth >= originalDepth))
				{
					bool isHandled = false;
					if(reader.NodeType == XmlNodeType.Element)
					{
						isHandled = true;
						string name = reader.Name;
						switch(name)
						{
							case LEGACY_XML_ELEMENT_NAME_MEMBER_ENTRY_ID_SHORT:
							case LEGACY_XML_ELEMENT_NAME_ENTRY_ID:
								item.MemberEntryId = reader.ReadElementContentAsString();
								break;
							case LEGACY_XML_ELEMENT_NAME_DISPLAY_NAME:
							case LEGACY_XML_ELEMENT_NAME_MEMBER_NAME_SHORT:
								item.MemberName = reader.ReadElementContentAsString();
								break;
							case LEGACY_XML_ELEMENT_NAME_HOME_SERVER_SHORT:
							case LEGACY_XML_ELEMENT_NAME_MEMBER_HOME_SERVER:
								item.MemberHomeServer = reader.ReadElementContentAsString();
								break;
							case LEGACY_XML_ELEMENT_NAME_MEMBER_ADDRESS_SHORT:
							case LEGACY_XML_ELEMENT_NAME_MEMBER_ADDRESS:
								item.MemberAddress = reader.ReadElementContentAsString();
								break;
							case LEGACY_XML_ELEMENT_NAME_MEMBER_ID_SHORT:
							case LEGACY_XML_ELEMENT_NAME_MEMBER_ID:
								string memberIdAsText = reader.ReadElementContentAsString();
								long memberId;
								// A non-numeric id is ignored rather than treated as an error. For
								// example, <MID>abc</MID> leaves MemberId at 0, which then
								// resolves to the Default user.
								if(!Int64.TryParse(memberIdAsText, out memberId))
								{
									break;
								}

								item.MemberId = memberId;
								break;
							case LEGACY_XML_ELEMENT_NAME_MEMBER_RIGHTS_SHORT:
							case LEGACY_XML_ELEMENT_NAME_MEMBER_RIGHTS:
								string memberRightsAsText = reader.ReadElementContentAsString();
								int rightsAsInt;
								// If the rights text does not parse, MemberRights stays None, so
								// every derived flag is false or None.
								if(!Int32.TryParse(memberRightsAsText, out rightsAsInt))
								{
									break;
								}

								// The integer is cast without checking, so unknown bits pass into
								// MemberRights unchanged.
								item.MemberRights = (AccessRights)rightsAsInt;
								break;
							default:
								isHandled = false;
								break;
						}
					}

					if(!isHandled)
					{
						doContinue = reader.Read();
					}
				}

				item.SetPropertiesFromLegacyProperties(configuration);
			}
			catch(Exception ex)
			{
				ApplicationLog.WriteFrameworkException(ex);
				item = null;
			}
			return item;
		}

		/// <summary>
		/// Reads one CSV row of legacy fields; no home server column is read. Unlike the XML path,
		/// a non-numeric MemberId or Rights makes the Convert call throw, so the row is logged and
		/// null is returned.
		/// </summary>
		internal static SerialisablePermission ImportLegacy(CsvReader reader, CsvWriter referenceWriter, ADSearchConfiguration configuration)
		{
			SerialisablePermission item = new SerialisablePermission(isLegacy: true);
			try
			{
				item.MemberEntryId = Convert.ToString(reader.GetCsvField(referenceWriter, "MemberEntryId"));
				item.MemberName = Convert.ToString(reader.GetCsvField(referenceWriter, "MemberName"));
				item.MemberAddress = Convert.ToString(reader.GetCsvField(referenceWriter, LEGACY_XML_ELEMENT_NAME_MEMBER_ADDRESS));
				item.MemberId = Convert.ToInt64(reader.GetCsvField(referenceWriter, "MemberId"));
				item.MemberRights = (AccessRights)Convert.ToInt32(reader.GetCsvField(referenceWriter, "Rights"));

				item.SetPropertiesFromLegacyProperties(configuration);
			}
			catch(Exception ex)
			{
				ApplicationLog.WriteFrameworkException(ex);
				item = null;
			}
			return item;
		}

		/// <summary>
		/// Order matters. The address is filled in from the entry id first, then the user is
		/// resolved, and the flags are derived last. For example, MemberId 5 with a blank address
		/// but an entry id gets its address from the entry id; if the address is still blank, an
		/// exception is thrown.
		/// </summary>
		private void SetPropertiesFromLegacyProperties(ADSearchConfiguration configuration)
		{
			// N.B. this is deliberately not done at ADAdminCalendarPermissionEntry construction because
			// (at least) long-crawls need to gather the entire tree of permissions and read the MemberAddress
			// (which is defaulted to unassigned before deserialising the XML files)
			if(String.IsNullOrWhiteSpace(this.MemberAddress) && !String.IsNullOrWhiteSpace(this.MemberEntryId))
			{
				this.MemberAddress = FolderUtilities.GetAddressFromAddressBookEntryId(this.MemberEntryId);
			}

			// The special ids take precedence: they need neither an address nor a directory
			// lookup.
			if(this.MemberId == -1)
			{
				this.UserId = new UserId { StandardUser = StandardUser.Anonymous };
			}
			else if(this.MemberId == 0)
			{
				this.UserId = new UserId { StandardUser = StandardUser.Default };
			}
			else
			{
				if(String.IsNullOrWhiteSpace(this.MemberAddress))
				{
					throw new ApplicationException("Failed to deserialise the legacy permission; the member address was not stored in the import file");
				}

				// With no configuration, no directory lookup is made, and the user becomes
				// Unassigned with only the member name. With a configuration, a lookup that finds
				// nothing produces an InvalidUserId that keeps the name and address, and a lookup
				// that throws is wrapped with the address in the message.
				if(configuration != null)
				{
					try
					{
						ADDomainObjectBase adObject = ActiveDirectoryUtilities.GetObjectFromLegacyDN(this.MemberAddress, configuration);
						if(adObject != null)
						{
							this.UserId = adObject.MakeUserId();
						}
						else
						{
							this.UserId = new InvalidUserId(this.MemberName, this.MemberAddress);
						}
					}
					catch(Exception ex)
					{
						throw new ApplicationException(String.Format("Failed to deserialise the legacy permission; member address '{0}' was not valid", this.MemberAddress), ex);
					}
				}
				else
				{
					this.UserId = new UserId { StandardUser = StandardUser.Unassigned, DisplayName = this.MemberName };
				}
			}
			this.SetPermissionPropertiesFromLegacyProperty();
		}

		/// <summary>
		/// Each group is tested from the broadest right down, so the first right found wins. For
		/// example, a bitmask holding both EditAll and EditOwn gives EditItems All, and ReadItems
		/// outranks FreeBusyDetailed, which outranks FreeBusySimple.
		/// </summary>
		private void SetPermissionPropertiesFromLegacyProperty()
		{
			this.CanCreateItems = this.MemberRights.IsRightSet(AccessRights.CreateItems);
			this.CanCreateSubFolders = this.MemberRights.IsRightSet(AccessRights.CreateSubFolders);
			this.IsFolderContact = this.MemberRights.IsRightSet(AccessRights.FolderContact);
			this.IsFolderOwner = this.MemberRights.IsRightSet(AccessRights.FolderOwner);
			this.IsFolderVisible = this.MemberRights.IsRightSet(AccessRights.FolderVisible);
			if(this.MemberRights.IsRightSet(AccessRights.DeleteAll))
			{
				this.DeleteItems = PermissionAction.All;
			}
			else if(this.MemberRights.IsRightSet(AccessRights.DeleteOwn))
			{
				this.DeleteItems = PermissionAction.Owned;
			}
			else
			{
				this.DeleteItems = PermissionAction.None;
			}

			if(this.MemberRights.IsRightSet(AccessRights.EditAll))
			{
				this.EditItems = PermissionAction.All;
			}
			else if(this.MemberRights.IsRightSet(AccessRights.EditOwn))
			{
				this.EditItems = PermissionAction.Owned;
			}
			else
			{
				this.EditItems = PermissionAction.None;
			}

			if(this.MemberRights.IsRightSet(AccessRights.ReadItems))
			{
				this.ReadItems = CalendarPermissionReadAccess.FullDetails;
			}
			else if(this.MemberRights.IsRightSet(AccessRights.FreeBusyDetailed))
			{
				this.ReadItems = CalendarPermissionReadAccess.TimeSubjectLocation;
			}
			else if(this.MemberRights.IsRightSet(AccessRights.FreeBusySimple))
			{
				this.ReadItems = CalendarPermissionReadAccess.TimeOnly;
			}
			else
			{
				this.ReadItems = CalendarPermissionReadAccess.None;
			}

			this.CalculateLevel(ignoreFolderVisibleForFreeBusy: false);
		}
		#endregion

		#region Helper class for users who can't be retrieved
		/// <summary>
		/// Marks a legacy member whose address did not resolve to a directory object; it keeps the
		/// raw name and address, and StandardUser is Unassigned.
		/// </summary>
		public class InvalidUserId : UserId
		{
			internal InvalidUserId(string displayName, string address)
			{
				this.DisplayName = displayName;
				this.StandardUser = StandardUser.Unassigned;
				this.Address = address;
			}

			/// <summary>
			/// Getter-only, so it is fixed at construction to the legacy member address that failed
			/// to resolve.
			/// </summary>
			public string Address
			{
				get;
			}
		}
		#endregion
	}
}
