/*
 * Keeps the element, attribute and column names shared by export and import, so that writing and
 * reading agree on spelling. The constants fall into three groups: names for the current XML
 * format, whose root element carries a version attribute; element names for the legacy XML layout;
 * and CSV column keys plus a few fixed cell values for mailbox, folder, permission and delegate
 * rows. Every member is an internal const, so its text is built into each caller in this assembly,
 * and changing one changes what is written to and expected from files.
 */
namespace Evtalor.ExchangeWebServices
{
	public static class ExportImportConstants
	{
		#region ExportXmlV2.0

		/// <summary>
		/// The root element is Export, and its Version attribute holds the format string "2.0"
		/// declared just below.
		/// </summary>
		internal const string XML_ELEMENT_NAME_EXPORT_ROOT = "Export";
		internal const string XML_ATTRIBUTE_NAME_VERSION = "Version";
		internal const string XML_EXPORT_CURRENT_FORMAT_VERSION = "2.0";

		internal const string XML_ELEMENT_NAME_MAILBOXES = "Mailboxes";
		internal const string XML_ELEMENT_NAME_PUBLIC_FOLDERS = "PublicFolders";

		internal const string XML_ELEMENT_NAME_MAILBOX = "Mailbox";
		/// <summary>
		/// Element names are short forms: DN holds a mailbox's distinguished name and Email holds
		/// its email address.
		/// </summary>
		internal const string XML_ELEMENT_NAME_DISTINGUISHED_NAME = "DN";
		internal const string XML_ELEMENT_NAME_ADDRESS = "Address";
		internal const string XML_ELEMENT_NAME_HOME_SERVER = "HomeServer";
		internal const string XML_ELEMENT_NAME_EMAIL_ADDRESS = "Email";

		internal const string XML_ELEMENT_NAME_FOLDERS = "Folders";

		internal const string XML_ELEMENT_NAME_FOLDER = "Folder";
		internal const string XML_ELEMENT_NAME_PUBLIC_FOLDER = "PublicFolder";
		internal const string XML_ATTRIBUTE_NAME_PUBLIC_FOLDER_SOURCE = "Source";
		internal const string XML_ELEMENT_NAME_FOLDER_ID = "Id";
		internal const string XML_ELEMENT_NAME_FOLDER_CLASS = "Class";
		internal const string XML_ELEMENT_NAME_FOLDER_DEFAULT_TYPE = "DefaultFolderType";
		/// <summary>
		/// Path has the same text as LEGACY_XML_ELEMENT_NAME_PATH, so both XML layouts use the same
		/// element name for a folder path.
		/// </summary>
		internal const string XML_ELEMENT_NAME_FOLDER_PATH = "Path";

		internal const string XML_ELEMENT_NAME_PERMISSIONS = "Permissions";
		internal const string XML_ELEMENT_NAME_DELEGATES = "Delegates";

		#endregion

		#region ExportXmlLEGACY

		/// <summary>
		/// Legacy element names, kept apart from the version 2.0 names above.
		/// </summary>
		internal const string LEGACY_XML_ELEMENT_NAME_ADDRESS_ENTRIES = "AddressEntries";
		internal const string LEGACY_XML_ELEMENT_NAME_ADDRESS_ENTRY = "AddressEntry";
		internal const string LEGACY_XML_ELEMENT_NAME_PATH = "Path";
		#endregion

		#region ExportCSV

		// MailboxDelegateRow
		internal const string CSV_FIELD_KEY_MAILBOX_DISPLAY_NAME = "MailboxDisplayName";
		internal const string CSV_FIELD_KEY_MAILBOX_DISTINGUISHED_NAME = "MailboxDistinguishedName";
		internal const string CSV_FIELD_KEY_MAILBOX_PRIMARY_SMTP_ADDRESS = "MailboxPrimarySMTPAddress";
		internal const string CSV_FIELD_KEY_MAILBOX_ADDRESS = "MailboxAddress";
		/// <summary>
		/// HomeServer is spelled the same as the XML element XML_ELEMENT_NAME_HOME_SERVER.
		/// </summary>
		internal const string CSV_FIELD_KEY_HOME_SERVER = "HomeServer";

		// Both FolderRow and PermissionRow.
		internal const string CSV_FIELD_KEY_FOLDER_DISPLAY_NAME = "FolderDisplayName";
		internal const string CSV_FIELD_KEY_FOLDER_ID = "FolderId";
		/// <summary>
		/// Unlike the KEY constants, this is cell text: it is written in the FolderId column in
		/// place of a real folder id, standing for a delegate.
		/// </summary>
		internal const string CSV_FIELD_VALUE_FOLDER_ID_DELEGATE = "<Delegate>";
		internal const string CSV_FIELD_KEY_FOLDER_CLASS = "FolderClass";
		internal const string CSV_FIELD_KEY_FOLDER_DEFAULT_TYPE = "FolderDefaultType";
		internal const string CSV_FIELD_KEY_FOLDER_PATH = "FolderPath";
		internal const string CSV_FIELD_KEY_PUBLIC_FOLDER_SOURCE = "PublicFolderSource";

		// PermissionRow.
		internal const string CSV_FIELD_KEY_MEMBER_DISPLAY_NAME = "MemberDisplayName";
		internal const string CSV_FIELD_KEY_MEMBER_PRIMARY_SMTP_ADDRESS = "MemberPrimarySMTPAddress";
		internal const string CSV_FIELD_KEY_MEMBER_SECURITY_IDENTIFIER = "MemberSID";
		internal const string CSV_FIELD_KEY_MEMBER_EXTERNAL_IDENTIFIER = "ExternalIdentifier";
		/// <summary>
		/// Cell text for the MemberSID column that names the standard Anonymous and Default users
		/// instead of a real security identifier.
		/// </summary>
		internal const string CSV_FIELD_VALUE_ANONYMOUS_USER_SID = "StandardUser.Anonymous";
		internal const string CSV_FIELD_VALUE_DEFAULT_USER_SID = "StandardUser.Default";
		internal const string CSV_FIELD_VALUE_EXTERNAL_USER = "External.User";

		/// <summary>
		/// Separate columns for individual rights, alongside a single PermissionLevel column for
		/// the level as a whole.
		/// </summary>
		internal const string CSV_FIELD_KEY_PERMISSION_CAN_CREATE_ITEMS = "PermissionCanCreateItems";
		internal const string CSV_FIELD_KEY_PERMISSION_CAN_CREATE_SUB_FOLDERS = "PermissionCanCreateSubFolders";
		internal const string CSV_FIELD_KEY_PERMISSION_DELETE_ITEMS = "PermissionDeleteItems";
		internal const string CSV_FIELD_KEY_PERMISSION_EDIT_ITEMS = "PermissionEditItems";
		internal const string CSV_FIELD_KEY_PERMISSION_IS_FOLDER_CONTACT = "PermissionIsFolderContact";
		internal const string CSV_FIELD_KEY_PERMISSION_IS_FOLDER_OWNER = "PermissionIsFolderOwner";
		internal const string CSV_FIELD_KEY_PERMISSION_IS_FOLDER_VISIBLE = "PermissionIsFolderVisible";
		internal const string CSV_FIELD_KEY_PERMISSION_READ_ITEMS = "PermissionReadItems";
		internal const string CSV_FIELD_KEY_PERMISSION_LEVEL = "PermissionLevel";

		// DelegateRow
		internal const string CSV_FIELD_KEY_CALENDAR_FOLDER_PERMISSION_LEVEL = "DelegateCalendarFolderPermissionLevel";
		internal const string CSV_FIELD_KEY_CONTACTS_FOLDER_PERMISSION_LEVEL = "DelegateContactsFolderPermissionLevel";
		internal const string CSV_FIELD_KEY_INBOX_FOLDER_PERMISSION_LEVEL = "DelegateInboxFolderPermissionLevel";
		internal const string CSV_FIELD_KEY_JOURNAL_FOLDER_PERMISSION_LEVEL = "DelegateJournalFolderPermissionLevel";
		internal const string CSV_FIELD_KEY_NOTES_FOLDER_PERMISSION_LEVEL = "DelegateNotesFolderPermissionLevel";
		internal const string CSV_FIELD_KEY_TASKS_FOLDER_PERMISSION_LEVEL = "DelegateTasksFolderPermissionLevel";
		internal const string CSV_FIELD_KEY_VIEW_PRIVATE_ITEMS = "DelegateViewPrivateItems";
		internal const string CSV_FIELD_KEY_RECEIVE_COPIES_OF_MEETING_MESSAGES = "DelegateReceiveCopiesOfMeetingMessages";
		internal const string CSV_FIELD_KEY_DELIVER_MEETING_REQUESTS = "DelegateDeliverMeetingRequests";

		// Both FolderRow and PermissionRow.
		internal const string LEGACY_CSV_FIELD_KEY_FOLDER_PATH = "FolderPath";
		internal const string LEGACY_CSV_FIELD_KEY_FOLDER_ENTRY_ID = "FolderEntryId";

		// PermissionRow.
		internal const string LEGACY_CSV_FIELD_KEY_MEMBER_NAME = "MemberName";
		internal const string LEGACY_CSV_FIELD_KEY_MEMBER_ID = "MemberId";
		internal const string LEGACY_CSV_FIELD_KEY_MEMBER_ENTRY_ID = "MemberEntryId";
		internal const string LEGACY_CSV_FIELD_KEY_MEMBER_ADDRESS = "MemberAddress";
		/// <summary>
		/// A single Rights column, where the current layout uses separate Permission columns.
		/// </summary>
		internal const string LEGACY_CSV_FIELD_KEY_RIGHTS = "Rights";

		// FolderRow
		internal const string CSV_FIELD_VALUE_PUBLIC_FOLDER_SOURCE_ON_PREMISES = "On-Premises";
		internal const string CSV_FIELD_VALUE_PUBLIC_FOLDER_SOURCE_OFFICE_365 = "Office 365";
		internal const string CSV_FIELD_VALUE_PUBLIC_FOLDER_SOURCE_HOSTED_EXCHANGE = "Hosted Exchange";

		#endregion
	}
}
