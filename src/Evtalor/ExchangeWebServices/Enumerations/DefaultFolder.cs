/*
 * Lists the well-known mailbox folders the code can address. Each member carries a
 * SerialisableEnum key used when the value is serialised, and the type is marked DoNotPruneType.
 */
using SmartAssembly.Attributes;


using Evtalor.Common;


namespace Evtalor.ExchangeWebServices.Enumerations
{
	[DoNotPruneType]
	public enum DefaultFolder
	{
		/// <summary>
		/// Calendar is fixed at 0, and the rest number upward from it in declaration order.
		/// </summary>
		[SerialisableEnum("DF_CALENDAR")]	 Calendar = 0,
		[SerialisableEnum("DF_CONFLICTS")]	 Conflicts,
		[SerialisableEnum("DF_CONTACTS")]	 Contacts,
		[SerialisableEnum("DF_CONVERSATION_ACTION_SETTINGS")] ConversationActionSettings,
		[SerialisableEnum("DF_DELETED_ITEMS")]DeletedItems,
		[SerialisableEnum("DF_DRAFTS")]		 Drafts,
		[SerialisableEnum("DF_INBOX")]		 Inbox,
		[SerialisableEnum("DF_JOURNAL")]	 Journal,
		[SerialisableEnum("DF_JUNK_EMAIL")]	 JunkEmail,
		[SerialisableEnum("DF_LOCAL_FAILURES")]	 LocalFailures,
		[SerialisableEnum("DF_MANAGED_EMAIL")]	 ManagedEmail,
		[SerialisableEnum("DF_IPM_ROOT_FOLDER")] MailboxRoot,
		[SerialisableEnum("DF_NOTES")]		 Notes,
		[SerialisableEnum("DF_OUTBOX")]		 Outbox,
		[SerialisableEnum("DF_RSS_FEEDS")]	 RSSFeeds,
		[SerialisableEnum("DF_SENT_ITEMS")]	 SentItems,
		[SerialisableEnum("DF_SERVER_FAILURES")] ServerFailures,
		[SerialisableEnum("DF_SUGGESTED_CONTACTS")] SuggestedContacts,
		[SerialisableEnum("DF_SYNC_ISSUES")]	 SyncIssues,
		[SerialisableEnum("DF_TASKS")]		 Tasks,
		[SerialisableEnum("DF_TODO")]		 ToDoSearch,
		[SerialisableEnum("DF_ARCHIVE_MAILBOX_ROOT")] ArchiveMailboxRoot,
		[SerialisableEnum("DF_ARCHIVE_DELETED_ITEMS")] ArchiveDeletedItems,
		/// <summary>
		/// None is the only member with no SerialisableEnum key.
		/// </summary>
		None
	};
}
