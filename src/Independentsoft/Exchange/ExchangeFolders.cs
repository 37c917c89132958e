/*
 * Declares the folder, property-set, time-zone, view-filter, task, sync and user-configuration
 * values for the mail-server namespace. Every member has an explicit number, so reordering members
 * leaves the values unchanged. Most enums count up from zero and put None last, so default(T) is
 * the first member and not None. Code that means "unset" must assign None explicitly.
 */
namespace Independentsoft.Exchange
{
/// <summary>
/// Values run without gaps from Calendar at 0 to None at 40, so an uninitialised field reads as
/// Calendar.
/// </summary>
public enum StandardFolder
{
Calendar = 0,
Contacts = 1,
DeletedItems = 2,
Drafts = 3,
Inbox = 4,
Journal = 5,
Notes = 6,
Outbox = 7,
SentItems = 8,
Tasks = 9,
MailboxRoot = 10,
PublicFoldersRoot = 11,
Root = 12,
JunkEmail = 13,
SearchFolders = 14,
VoiceMail = 15,
ArchiveDeletedItems = 16,
ArchiveMessageFolderRoot = 17,
ArchiveMailboxRoot = ArchiveMessageFolderRoot,
ArchiveRecoverableItemsDeletions = 18,
ArchiveRecoverableItemsPurges = 19,
ArchiveRecoverableItemsRoot = 20,
ArchiveRecoverableItemsVersions = 21,
ArchiveRoot = 22,
RecoverableItemsDeletions = 23,
RecoverableItemsPurges = 24,
RecoverableItemsRoot = 25,
RecoverableItemsVersions = 26,
SyncIssues = 27,
Conflicts = 28,
LocalFailures = 29,
ServerFailures = 30,
RecipientCache = 31,
QuickContacts = 32,
ConversationHistory = 33,
AdminAuditLogs = 34,
ToDoSearch = 35,
MyContacts = 36,
Directory = 37,
IMContactList = 38,
PeopleConnect = 39,
None = 40
}

public enum StandardGroupByPropertyPath
{
ConversationTopic = 0
}

public enum StandardPropertySet
{
Meeting = 0,
Appointment = 1,
Common = 2,
PublicStrings = 3,
Address = 4,
InternetHeaders = 5,
CalendarAssistant = 6,
UnifiedMessaging = 7,
Task = 8,
Sharing = 9
}

/// <summary>
/// There is no None member here, so zero always means Utc; members run from 0 to 74 with no gaps.
/// </summary>
public enum StandardTimeZone
{
Utc = 0,
Gmt = 1,
Lisbon = 2,
Paris = 3,
Berlin = 4,
EasternEurope = 5,
Prague = 6,
Athens = 7,
Brasilia = 8,
AtlanticCanada = 9,
Eastern = 10,
Central = 11,
Mountain = 12,
Pacific = 13,
Alaska = 14,
Hawaii = 15,
MidwayIsland = 16,
Wellington = 17,
Brisbane = 18,
Adelaide = 19,
Tokyo = 20,
HongKong = 21,
Bangkok = 22,
Bombay = 23,
AbuDhabi = 24,
Tehran = 25,
Baghdad = 26,
Israel = 27,
Newfoundland = 28,
Azores = 29,
MidAtlantic = 30,
Monrovia = 31,
BuenosAires = 32,
Caracas = 33,
Indiana = 34,
Bogota = 35,
Saskatchewan = 36,
MexicoCity = 37,
Arizona = 38,
Eniwetok = 39,
Fiji = 40,
Magadan = 41,
Hobart = 42,
Guam = 43,
Darwin = 44,
Beijing = 45,
Almaty = 46,
Islamabad = 47,
Kabul = 48,
Cairo = 49,
Harare = 50,
Moscow = 51,
CapeVerde = 52,
Caucasus = 53,
CentralAmerica = 54,
EastAfrica = 55,
Ekaterinburg = 56,
Helsinki = 57,
Greenland = 58,
Rangoon = 59,
Nepal = 60,
Irkutsk = 61,
Krasnoyarsk = 62,
Santiago = 63,
SriLanka = 64,
Tonga = 65,
Vladivostok = 66,
WestCentralAfrica = 67,
Yakutsk = 68,
Dhaka = 69,
Seoul = 70,
Perth = 71,
Arab = 72,
Taipei = 73,
Sydney = 74
}

public enum StandardUser
{
Default = 0,
Anonymous = 1,
None = 2,
Notset = None,
Other = None,
Unassigned = None
}

public enum SubscriptionStatus
{
OK = 0,
Unsubscribe = 1
}

/// <summary>
/// Numbers rise as quality falls, so Excellent (0) is less than Good (1); None (4) sorts after Poor
/// and must be excluded before comparing.
/// </summary>
public enum SuggestionQuality
{
Excellent = 0,
Good = 1,
Fair = 2,
Poor = 3,
None = 4
}

public enum SyncItemsScope
{
NormalItems = 0,
NormalAndAssociatedItems = 1,
None = 2
}

public enum TaskDelegateState
{
NoMatch = 0,
OwnNew = 1,
Owned = 2,
Accepted = 3,
Declined = 4,
None = 5
}

/// <summary>
/// A second TaskStatus with identical members exists in the message namespace, so a file importing
/// both namespaces must qualify the name.
/// </summary>
public enum TaskStatus
{
NotStarted = 0,
InProgress = 1,
Completed = 2,
WaitingOnOthers = 3,
Deferred = 4,
None = 5
}

public enum TransitionTarget
{
Period = 0,
Group = 1
}

public enum UserConfigurationDictionaryObjectType
{
DateTime = 0,
Boolean = 1,
Byte = 2,
String = 3,
Integer32 = 4,
UnsignedInteger32 = 5,
Integer64 = 6,
UnsignedInteger64 = 7,
StringArray = 8,
ByteArray = 9
}

/// <summary>
/// All is a value of its own and not a union; Id|Dictionary|XmlData|BinaryData is 3, not 4.
/// </summary>
public enum UserConfigurationProperty
{
Id = 0,
Dictionary = 1,
XmlData = 2,
BinaryData = 3,
All = 4
}

/// <summary>
/// Members are ordered by pixel size, so numeric comparison follows size: HR96x96 (2) is below
/// HR120x120 (3).
/// </summary>
public enum UserPhotoSizeType
{
HR48x48 = 0,
HR64x64 = 1,
HR96x96 = 2,
HR120x120 = 3,
HR240x240 = 4,
HR360x360 = 5,
HR432x432 = 6,
HR504x504 = 7,
HR648x648 = 8
}

public enum ViewFilter
{
All = 0,
Flagged = 1,
HasAttachment = 2,
ToOrCcMe = 3,
Unread = 4,
TaskActive = 5,
TaskOverdue = 6,
TaskCompleted = 7,
Suggestions = 8,
SuggestionsRespond = 9,
SuggestionsDelete = 10,
None = 11
}
}
