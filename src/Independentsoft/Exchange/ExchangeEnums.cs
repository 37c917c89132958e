/*
 * Declares the remaining value sets of the mail-server namespace: the values the EnumUtil
 * converters turn to and from their EWS strings, plus the names callers use. As in
 * ExchangeFolders.cs every member has an explicit number, counting up from zero with None last;
 * a second name a caller uses for a value is declared as an alias of the converter's name.
 */
namespace Independentsoft.Exchange
{
public enum AffectedTaskOccurrences
{
SpecifiedOccurrenceOnly = 0,
AllOccurrences = 1
}

public enum Aggregate
{
Maximum = 0,
Minimum = 1
}

/// <summary>
/// BodyType has Best between Text and None, so None is 3 here. default(BodyType) is Html, because 0
/// is the first member. A field that was never assigned therefore asks for HTML and cannot be told
/// apart from an explicit Html choice.
/// </summary>
public enum BodyType
{
Html = 0,
Text = 1,
Best = 2,
None = 3,
/// <summary>
/// HTML is a second name for 0, so it compares equal to Html, and a switch cannot carry case labels
/// for both. Which of the two names Enum.ToString or Enum.GetName gives back for 0 is not fixed.
/// Code that turns values into strings, or compares names as strings, must accept either spelling.
/// </summary>
HTML = Html
}

/// <summary>
/// BusyStatus and LegacyFreeBusy use the same names with different numbers, so casting between them
/// through int changes the meaning. For example, BusyStatus.Free is 0, and (LegacyFreeBusy)0 is
/// Busy. Map these by name or with a switch, never by number.
/// </summary>
public enum BusyStatus
{
Free = 0,
Tentative = 1,
Busy = 2,
OutOfOffice = 3,
WorkingElsewhere = 4,
None = 5
}

/// <summary>
/// The numbers here differ from PermissionLevel even where the names match. Casting
/// CalendarPermissionLevel.Owner (7) to PermissionLevel gives PublishingEditor, because Owner is 5
/// there. Convert between the two sets by name only.
/// </summary>
public enum CalendarPermissionLevel
{
Author = 0,
Contributor = 1,
Custom = 2,
Editor = 3,
FreeBusyTimeAndSubjectAndLocation = 4,
FreeBusyTimeOnly = 5,
NoneditingAuthor = 6,
Owner = 7,
PublishingAuthor = 8,
PublishingEditor = 9,
Reviewer = 10,
None = 11,
/// <summary>
/// Five aliases follow, covering three values: NoneditingAuthor (6),
/// FreeBusyTimeAndSubjectAndLocation (4) and FreeBusyTimeOnly (5). Enum.GetNames therefore lists 17
/// names for 12 distinct values. Each alias is a plain equal value, so a switch over this type may
/// use only one name per number.
/// </summary>
NonEditingAuthor = NoneditingAuthor,
FreeBusyTimeWithSubjectAndLocation = FreeBusyTimeAndSubjectAndLocation,
FreeBusyTimeSubjectLocation = FreeBusyTimeAndSubjectAndLocation,
FreeBusyTime = FreeBusyTimeOnly,
AvailabilityOnly = FreeBusyTimeOnly
}

/// <summary>
/// The CalendarPermissionReadAccess and PermissionReadAccess sets give None different numbers, 3
/// here and 1 there. Casting PermissionReadAccess.None (1) into this type gives
/// TimeAndSubjectAndLocation, which grants reads rather than refusing them.
/// </summary>
public enum CalendarPermissionReadAccess
{
FullDetails = 0,
TimeAndSubjectAndLocation = 1,
TimeOnly = 2,
None = 3,
/// <summary>
/// Both aliases point at 1, so TimeSubjectAndLocation, TimeSubjectLocation and
/// TimeAndSubjectAndLocation all compare equal.
/// </summary>
TimeSubjectAndLocation = TimeAndSubjectAndLocation,
TimeSubjectLocation = TimeAndSubjectAndLocation
}

/// <summary>
/// Each of the first ten colours at n has its dark form at n + 15. For example, Red 0 pairs with
/// DarkRed 15 and Maroon 9 with DarkMaroon 24. That offset does not hold for Steel and Gray, whose
/// dark forms sit right after them at 11 and 13. So darkening by arithmetic is only correct for
/// values 0 to 9.
/// </summary>
public enum CategoryColor
{
Red = 0,
Orange = 1,
Peach = 2,
Yellow = 3,
Green = 4,
Teal = 5,
Olive = 6,
Blue = 7,
Purple = 8,
Maroon = 9,
Steel = 10,
DarkSteel = 11,
Gray = 12,
DarkGray = 13,
Black = 14,
DarkRed = 15,
DarkOrange = 16,
DarkPeach = 17,
DarkYellow = 18,
DarkGreen = 19,
DarkTeal = 20,
DarkOlive = 21,
DarkBlue = 22,
DarkPurple = 23,
DarkMaroon = 24,
None = 25
}

public enum ClientAccessTokenType
{
CallerIdentity = 0,
ExtensionCallback = 1
}

/// <summary>
/// This set has no None member, so default(ConflictResolution) is AlwaysOverwrite. An unassigned
/// field of this type therefore reads as the overwriting choice, not as an absence of choice.
/// </summary>
public enum ConflictResolution
{
AlwaysOverwrite = 0,
NeverOverwrite = 1,
AutoResolve = 2
}

/// <summary>
/// default(ConnectionStatus) is OK, so a value never set reads as an open connection.
/// </summary>
public enum ConnectionStatus
{
OK = 0,
Closed = 1
}

/// <summary>
/// The first three numbers match ShapeType (Id 0, Default 1, AllProperties 2). This set also has
/// None at 3, which ShapeType lacks. Casting None into ShapeType gives an undefined value, one that
/// Enum.IsDefined rejects.
/// </summary>
public enum ContactDataShapeType
{
Id = 0,
Default = 1,
AllProperties = 2,
None = 3
}

public enum ContactSource
{
ActiveDirectory = 0,
Store = 1,
None = 2
}

/// <summary>
/// These are plain sequential numbers, not bit flags, so the combined names are separate members
/// and not unions. For example, IgnoreCase | IgnoreNonSpacingCharacters is 1 | 3 = 3, which is
/// IgnoreNonSpacingCharacters, not IgnoreCaseAndNonSpacingCharacters (2).
/// </summary>
public enum ContainmentComparison
{
Exact = 0,
IgnoreCase = 1,
IgnoreCaseAndNonSpacingCharacters = 2,
IgnoreNonSpacingCharacters = 3,
Loose = 4,
LooseAndIgnoreCase = 5,
LooseAndIgnoreCaseAndIgnoreNonSpace = 6,
LooseAndIgnoreNonSpace = 7,
None = 8
}

public enum ContainmentMode
{
ExactPhrase = 0,
FullString = 1,
Prefixed = 2,
PrefixOnWords = 3,
Substring = 4,
None = 5
}

/// <summary>
/// This set has no None, so default(ConversationActionType) is AlwaysCategorize. An unset field
/// names a real action.
/// </summary>
public enum ConversationActionType
{
AlwaysCategorize = 0,
AlwaysDelete = 1,
AlwaysMove = 2,
Delete = 3,
Move = 4,
Copy = 5,
SetReadState = 6
}

public enum ConversationNodeSortOrder
{
DateOrderAscending = 0,
DateOrderDescending = 1,
TreeOrderAscending = 2,
TreeOrderDescending = 3,
None = 4
}

/// <summary>
/// Deep is 0 here, but FolderQueryTraversal puts SoftDeleted and Shallow at other numbers. Values
/// of these traversal sets must not be cast into one another.
/// </summary>
public enum ConversationQueryTraversal
{
Deep = 0,
Shallow = 1
}

public enum CreateAction
{
CreateNew = 0,
Update = 1,
UpdateOrCreate = 2
}

/// <summary>
/// default(DateTimePrecision) is Seconds, and None is 2.
/// </summary>
public enum DateTimePrecision
{
Seconds = 0,
Milliseconds = 1,
None = 2
}

/// <summary>
/// Inside Independentsoft.Exchange this name hides System.DayOfWeek, and the numbering differs:
/// Monday is 0 here, while System.DayOfWeek has Sunday 0 and Monday 1. Casting
/// System.DayOfWeek.Monday (1) to this type gives Tuesday, so convert by name.
/// </summary>
public enum DayOfWeek
{
Monday = 0,
Tuesday = 1,
Wednesday = 2,
Thursday = 3,
Friday = 4,
Saturday = 5,
Sunday = 6,
/// <summary>
/// Day, Weekday and WeekendDay come after Sunday. A range test of 0 to 6 therefore selects exactly
/// the seven single days, and 7 to 9 the group values.
/// </summary>
Day = 7,
Weekday = 8,
WeekendDay = 9,
None = 10
}

/// <summary>
/// The first five numbers match DayOrder one for one. This set adds None at 5, which has no
/// DayOrder counterpart.
/// </summary>
public enum DayOfWeekIndex
{
First = 0,
Second = 1,
Third = 2,
Fourth = 3,
Last = 4,
None = 5
}

/// <summary>
/// This set has no None, so default(DayOrder) is First.
/// </summary>
public enum DayOrder
{
First = 0,
Second = 1,
Third = 2,
Fourth = 3,
Last = 4
}

public enum DelegateFolderPermissionLevel
{
Author = 0,
Custom = 1,
Editor = 2,
Reviewer = 3,
NotDefined = 4,
None = 5
}

/// <summary>
/// default(DeleteType) is SoftDelete, not None (3). An unset field therefore asks for a soft
/// delete.
/// </summary>
public enum DeleteType
{
SoftDelete = 0,
MoveToDeletedItems = 1,
HardDelete = 2,
None = 3
}

/// <summary>
/// default(DeliverMeetingRequests) is DelegatesAndMe. None is 4.
/// </summary>
public enum DeliverMeetingRequests
{
DelegatesAndMe = 0,
DelegatesAndSendInformationToMe = 1,
DelegatesOnly = 2,
NoForward = 3,
None = 4
}

public enum DisableReason
{
MobileClientPerformance = 0,
OutlookClientPerformance = 1,
OWAClientPerformance = 2,
None = 3
}

public enum DistributionListMemberStatus
{
Demoted = 0,
Normal = 1,
Unrecognized = 2,
None = 3
}

/// <summary>
/// All takes the last place at 18, where other sets put None. There is no None here, so
/// default(ElcFolderType) is Calendar.
/// </summary>
public enum ElcFolderType
{
Calendar = 0,
Contacts = 1,
ConversationHistory = 2,
DeletedItems = 3,
Drafts = 4,
Inbox = 5,
Journal = 6,
JunkEmail = 7,
ManagedCustomFolder = 8,
NonIpmRoot = 9,
Notes = 10,
Outbox = 11,
Personal = 12,
RecoverableItems = 13,
RssSubscriptions = 14,
SentItems = 15,
SyncIssues = 16,
Tasks = 17,
All = 18
}

/// <summary>
/// This set has no None, so default(EventType) is Copied. Code reading an unset field sees a real
/// event kind.
/// </summary>
public enum EventType
{
Copied = 0,
Created = 1,
Deleted = 2,
Modified = 3,
Moved = 4,
NewMail = 5,
FreeBusyChanged = 6
}

public enum ExternalAudience
{
All = 0,
Known = 1,
None = 2
}

public enum FileAsMapping
{
Company = 0,
CompanyLastCommaFirst = 1,
CompanyLastFirst = 2,
CompanyLastSpaceFirst = 3,
FirstSpaceLast = 4,
LastCommaFirst = 5,
LastCommaFirstCompany = 6,
LastFirst = 7,
LastFirstCompany = 8,
LastFirstSuffix = 9,
LastSpaceFirst = 10,
LastSpaceFirstCompany = 11,
None = 12
}

/// <summary>
/// Purple is 0 here but 8 in CategoryColor, and Red is 5 here but 0 there. A flag colour cast to a
/// category colour therefore lands on a different colour.
/// </summary>
public enum FlagIcon
{
Purple = 0,
Orange = 1,
Green = 2,
Yellow = 3,
Blue = 4,
Red = 5,
None = 6
}

/// <summary>
/// default(FlagStatus) is Complete, so an unset field reads as a finished flag rather than None
/// (2).
/// </summary>
public enum FlagStatus
{
Complete = 0,
Marked = 1,
None = 2
}

public enum FlaggedForAction
{
Any = 0,
Call = 1,
DoNotForward = 2,
FollowUp = 3,
FYI = 4,
Forward = 5,
NoResponseNecessary = 6,
Read = 7,
Reply = 8,
ReplyToAll = 9,
Review = 10,
None = 11
}

/// <summary>
/// Shallow is 2 here, but 1 in ConversationQueryTraversal, SearchFolderTraversal and
/// ItemQueryTraversal. Casting FolderQueryTraversal.SoftDeleted (1) to SearchFolderTraversal gives
/// Shallow.
/// </summary>
public enum FolderQueryTraversal
{
Deep = 0,
SoftDeleted = 1,
Shallow = 2
}

public enum FreeBusyViewType
{
Detailed = 0,
DetailedMerged = 1,
FreeBusy = 2,
FreeBusyMerged = 3,
MergedOnly = 4,
None = 5
}

public enum Gender
{
Female = 0,
Male = 1,
None = 2
}

public enum HoldActionType
{
Create = 0,
Remove = 1,
Update = 2
}

public enum HoldStatusType
{
NotOnHold = 0,
Pending = 1,
OnHold = 2,
PartialHold = 3,
Failed = 4
}

/// <summary>
/// None is 36, after all 36 named icons numbered 0 to 35. A value of 36 or more is either None or
/// undefined.
/// </summary>
public enum IconIndex
{
AppointmentItem = 0,
AppointmentMeet = 1,
AppointmentMeetCancel = 2,
AppointmentMeetInfo = 3,
AppointmentMeetMaybe = 4,
AppointmentMeetNo = 5,
AppointmentMeetNY = 6,
AppointmentMeetRecur = 7,
AppointmentMeetYes = 8,
AppointmentRecur = 9,
Default = 10,
MailEncrypted = 11,
MailEncryptedForwarded = 12,
MailEncryptedRead = 13,
MailEncryptedReplied = 14,
MailForwarded = 15,
MailIrm = 16,
MailIrmForwarded = 17,
MailIrmReplied = 18,
MailRead = 19,
MailReplied = 20,
MailSmimeSigned = 21,
MailSmimeSignedForwarded = 22,
MailSmimeSignedRead = 23,
MailSmimeSignedReplied = 24,
MailUnread = 25,
OutlookDefaultForContacts = 26,
PostItem = 27,
SmsDelivered = 28,
SmsRoutedToDeliveryPoint = 29,
SmsRoutedToExternalMessagingSystem = 30,
SmsSubmitted = 31,
TaskDelegated = 32,
TaskItem = 33,
TaskOwned = 34,
TaskRecur = 35,
None = 36
}

/// <summary>
/// This set has no None, so default(IdFormat) is EntryId.
/// </summary>
public enum IdFormat
{
EntryId = 0,
EwsId = 1,
EwsLegacyId = 2,
HexEntryId = 3,
OwaId = 4,
StoreId = 5
}

/// <summary>
/// The numeric order does not follow rank: Normal is 0, High 1 and Low 2. A comparison such as a
/// &lt; b does not sort by importance. The default value is Normal.
/// </summary>
public enum Importance
{
Normal = 0,
High = 1,
Low = 2,
None = 3
}

public enum IndexBasePoint
{
Beginning = 0,
End = 1
}

public enum IndexedPropertyPathUri
{
City = 0,
Country = 1,
EmailAddress = 2,
InstantMessengerAddress = 3,
InternetMessageHeader = 4,
PhoneNumber = 5,
PostalCode = 6,
State = 7,
Street = 8
}

/// <summary>
/// The member Exception is only ever written as InstanceType.Exception, so it does not clash with
/// System.Exception. default(InstanceType) is that Exception value, not Single.
/// </summary>
public enum InstanceType
{
Exception = 0,
Occurrence = 1,
RecurringMaster = 2,
Single = 3,
None = 4
}

public enum InvalidRecipientResponseCode
{
CannotObtainTokenFromSTS = 0,
RecipientOrganizationNotFederated = 1,
SystemPolicyBlocksSharingWithThisRecipient = 2
}

public enum ItemIndexError
{
GenericError = 0,
Timeout = 1,
StaleEvent = 2,
MailboxOffline = 3,
AttachmentLimitReached = 4,
MarsWriterTruncation = 5,
DocumentParserFailure = 6,
None = 7
}

/// <summary>
/// SoftDeleted is 0, so default(ItemQueryTraversal) is SoftDeleted rather than Shallow. A traversal
/// field left unset reads as the soft-deleted choice.
/// </summary>
public enum ItemQueryTraversal
{
SoftDeleted = 0,
Shallow = 1,
Associated = 2
}

/// <summary>
/// CtrlF2 is 0, so the value n names Ctrl with function key n + 2. For example, 8 is CtrlF10, and
/// the last key, CtrlF12, is 10. None follows at 11.
/// </summary>
public enum KeyboardShortcut
{
CtrlF2 = 0,
CtrlF3 = 1,
CtrlF4 = 2,
CtrlF5 = 3,
CtrlF6 = 4,
CtrlF7 = 5,
CtrlF8 = 6,
CtrlF9 = 7,
CtrlF10 = 8,
CtrlF11 = 9,
CtrlF12 = 10,
None = 11
}

public enum LastVerbExecuted
{
ReplyToSender = 0,
ReplyToAll = 1,
Forward = 2,
None = 3
}

/// <summary>
/// Busy is 0 here, while Free is 0 in BusyStatus, and NoData has no BusyStatus counterpart. Casting
/// LegacyFreeBusy.Tentative (4) to BusyStatus gives WorkingElsewhere.
/// </summary>
public enum LegacyFreeBusy
{
Busy = 0,
Free = 1,
NoData = 2,
OutOfOffice = 3,
Tentative = 4,
WorkingElsewhere = 5,
None = 6
}

public enum LobbyBypass
{
Disabled = 0,
EnabledForGatewayParticipants = 1,
None = 2
}

public enum LocationSource
{
Contact = 0,
Device = 1,
LocationServices = 2,
PhonebookServices = 3,
Resource = 4,
None = 5
}

/// <summary>
/// All is an ordinary member at 0, not a bitwise union of the others. Because it is 0,
/// default(MailTipType) is All. The numbers are sequential, so OR-ing two members yields a third
/// member: for example, CustomMailTip | DeliveryRestriction is 1 | 2 = 3, which is
/// ExternalMemberCount.
/// </summary>
public enum MailTipType
{
All = 0,
CustomMailTip = 1,
DeliveryRestriction = 2,
ExternalMemberCount = 3,
InvalidRecipient = 4,
MailboxFullStatus = 5,
MaxMessageSize = 6,
ModerationStatus = 7,
OutOfOfficeMessage = 8,
TotalMemberCount = 9
}

/// <summary>
/// default(MailboxSearchLocation) is PrimaryOnly, and All is 2.
/// </summary>
public enum MailboxSearchLocation
{
PrimaryOnly = 0,
ArchiveOnly = 1,
All = 2,
None = 3
}

/// <summary>
/// default(MailboxType) is Contact. None is 6.
/// </summary>
public enum MailboxType
{
Contact = 0,
Mailbox = 1,
PrivateDistributionList = 2,
PublicDistributionList = 3,
PublicFolder = 4,
OneOff = 5,
None = 6
}

/// <summary>
/// Most scalar kinds have their array kind at the next number, for example Binary 2 and BinaryArray
/// 3, or String 23 and StringArray 24. Boolean 4, Error 11 and Null 18 have no array kind, so no
/// fixed offset maps a scalar to its array. Use the names.
/// </summary>
public enum MapiPropertyType
{
ApplicationTime = 0,
ApplicationTimeArray = 1,
Binary = 2,
BinaryArray = 3,
Boolean = 4,
Clsid = 5,
ClsidArray = 6,
Currency = 7,
CurrencyArray = 8,
Double = 9,
DoubleArray = 10,
Error = 11,
Float = 12,
FloatArray = 13,
Integer = 14,
IntegerArray = 15,
Long = 16,
LongArray = 17,
Null = 18,
Object = 19,
ObjectArray = 20,
Short = 21,
ShortArray = 22,
String = 23,
StringArray = 24,
SystemTime = 25,
SystemTimeArray = 26,
/// <summary>
/// MultipleBinary is a second name for BinaryArray (3). It compares equal to BinaryArray, and which
/// of the two names ToString returns is not fixed.
/// </summary>
MultipleBinary = BinaryArray
}

public enum MeetingAttendeeType
{
Optional = 0,
Organizer = 1,
Required = 2,
Resource = 3,
Room = 4
}

/// <summary>
/// default(MeetingRequestType) is FullUpdate, and None is 6.
/// </summary>
public enum MeetingRequestType
{
FullUpdate = 0,
InformationalUpdate = 1,
NewMeetingRequest = 2,
Outdated = 3,
PrincipalWantsCopy = 4,
SilentUpdate = 5,
None = 6
}

/// <summary>
/// default(MeetingStatus) is NonMeeting. CanceledOrganizer (3) and Canceled (4) are separate
/// values.
/// </summary>
public enum MeetingStatus
{
NonMeeting = 0,
Meeting = 1,
Received = 2,
CanceledOrganizer = 3,
Canceled = 4,
None = 5
}

/// <summary>
/// This set has no None, so default(MessageDisposition) is SendAndSaveCopy. An unset field sends
/// the message and keeps a copy.
/// </summary>
public enum MessageDisposition
{
SendAndSaveCopy = 0,
SendOnly = 1,
SaveOnly = 2
}

public enum MessageTrackingDeliveryStatus
{
Unsuccessful = 0,
Pending = 1,
Delivered = 2,
Transferred = 3,
Read = 4
}

public enum MessageTrackingEventDescription
{
DelayedAfterTransferToPartnerOrg = 0,
Delivered = 1,
Expanded = 2,
FailedGeneral = 3,
FailedModeration = 4,
FailedTransportRules = 5,
Forwarded = 6,
MessageDefer = 7,
MovedToFolderByInboxRule = 8,
NotRead = 9,
Pending = 10,
PendingModeration = 11,
QueueRetry = 12,
QueueRetryNoRetryTime = 13,
Read = 14,
Resolved = 15,
RulesCc = 16,
SmtpReceive = 17,
SmtpSend = 18,
SmtpSendCrossForest = 19,
SmtpSendCrossSite = 20,
Submitted = 21,
TransferredToForeignOrg = 22,
TransferredToLegacyExchangeServer = 23,
TransferredToPartnerOrg = 24
}

public enum MessageTrackingReportTemplate
{
Summary = 0,
RecipientPath = 1
}

public enum MessageTrackingScope
{
Organization = 0,
Forest = 1,
Site = 2
}

/// <summary>
/// January is 0, so DateTime.Month, which runs from 1 to 12, cannot be cast directly. For example,
/// month 3 would become April. Subtract 1 first. None sits at 12.
/// </summary>
public enum Month
{
January = 0,
February = 1,
March = 2,
April = 3,
May = 4,
June = 5,
July = 6,
August = 7,
September = 8,
October = 9,
November = 10,
December = 11,
None = 12
}

public enum NoteColor
{
Blue = 0,
Green = 1,
Pink = 2,
Yellow = 3,
White = 4,
None = 5
}

public enum OnlineMeetingAccessLevel
{
Everyone = 0,
Internal = 1,
Invited = 2,
Locked = 3,
None = 4
}

public enum OutOfOfficeState
{
Disabled = 0,
Enabled = 1,
Scheduled = 2
}

public enum PermissionAction
{
All = 0,
Owned = 1,
None = 2
}

/// <summary>
/// This set numbers the shared names differently from CalendarPermissionLevel, for example Owner is
/// 5 here and 7 there. It has no free/busy levels.
/// </summary>
public enum PermissionLevel
{
Author = 0,
Contributor = 1,
Custom = 2,
Editor = 3,
NoneditingAuthor = 4,
Owner = 5,
PublishingAuthor = 6,
PublishingEditor = 7,
Reviewer = 8,
None = 9,
/// <summary>
/// NonEditingAuthor is an alias of 4, so Enum.GetNames gives 11 names for 10 values.
/// </summary>
NonEditingAuthor = NoneditingAuthor
}

/// <summary>
/// None is 1 here but 3 in CalendarPermissionReadAccess, so values of these two sets cannot be cast
/// into one another.
/// </summary>
public enum PermissionReadAccess
{
FullDetails = 0,
None = 1
}

public enum Position
{
LatestReply = 0,
Subject = 1,
Signature = 2,
Other = 3
}

public enum PredictedMessageAction
{
Response = 0,
FollowUp = 1,
MoveToFolder = 2,
Delete = 3,
Read = 4,
Ignore = 5,
None = 6
}

public enum Presenters
{
Disabled = 0,
Internal = 1,
Everyone = 2,
None = 3
}

/// <summary>
/// The numeric order does not follow rank: Low 0, High 1, Normal 2. default(Priority) is Low. This
/// differs from Importance, whose default is Normal, although the two sets share names.
/// </summary>
public enum Priority
{
Low = 0,
High = 1,
Normal = 2,
CompareTo = 3,
None = 4
}

public enum ReminderActionType
{
Dismiss = 0,
Snooze = 1
}

public enum ReminderGroup
{
Calendar = 0,
Task = 1,
None = 2
}

public enum ReminderType
{
All = 0,
Current = 1,
Old = 2,
None = 3
}

/// <summary>
/// The numbers are not in release order. They fall from 0 for Exchange2016 to 2 for Exchange2013,
/// but rise within 2010 (Exchange2010 3, SP1 4, SP2 5) and within 2007 (6 and 7). A numeric &lt; or
/// &gt; does not tell which version is newer. The default value is Exchange2016.
/// </summary>
public enum RequestServerVersion
{
Exchange2016 = 0,
Exchange2013SP1 = 1,
Exchange2013 = 2,
Exchange2010 = 3,
Exchange2010SP1 = 4,
Exchange2010SP2 = 5,
Exchange2007 = 6,
Exchange2007SP1 = 7,
/// <summary>
/// The underscore names are aliases that equal the service-pack members, so Exchange2007_SP1 ==
/// Exchange2007SP1 holds. Which spelling ToString returns for those values is not fixed.
/// </summary>
Exchange2007_SP1 = Exchange2007SP1,
Exchange2010_SP1 = Exchange2010SP1,
Exchange2010_SP2 = Exchange2010SP2
}

public enum ResolveNamesSearchScope
{
ActiveDirectory = 0,
ActiveDirectoryContacts = 1,
Contacts = 2,
ContactsActiveDirectory = 3,
None = 4
}

/// <summary>
/// default(ResponseClass) is Success. A result object whose class was never set therefore reads as
/// successful.
/// </summary>
public enum ResponseClass
{
Success = 0,
Warning = 1,
Error = 2
}

/// <summary>
/// NoError is 0 and is the default, so an unset code reads as success. The distinct numbers run
/// from 0 to 439 with one alias added at the end. A new code needs the next free number, 440,
/// because reusing a number would make two codes equal.
/// </summary>
public enum ResponseCode
{
NoError = 0,
ErrorAccessDenied = 1,
ErrorAccessModeSpecified = 2,
ErrorAccountDisabled = 3,
ErrorAddDelegatesFailed = 4,
ErrorAddressSpaceNotFound = 5,
ErrorADOperation = 6,
ErrorADSessionFilter = 7,
ErrorADUnavailable = 8,
ErrorAffectedTaskOccurrencesRequired = 9,
ErrorAttachmentNestLevelLimitExceeded = 10,
ErrorAttachmentSizeLimitExceeded = 11,
ErrorAutoDiscoverFailed = 12,
ErrorAvailabilityConfigNotFound = 13,
ErrorBatchProcessingStopped = 14,
ErrorCalendarCannotMoveOrCopyOccurrence = 15,
ErrorCalendarCannotUpdateDeletedItem = 16,
ErrorCalendarCannotUseIdForOccurrenceId = 17,
ErrorCalendarCannotUseIdForRecurringMasterId = 18,
ErrorCalendarDurationIsTooLong = 19,
ErrorCalendarEndDateIsEarlierThanStartDate = 20,
ErrorCalendarFolderIsInvalidForCalendarView = 21,
ErrorCalendarInvalidAttributeValue = 22,
ErrorCalendarInvalidDayForTimeChangePattern = 23,
ErrorCalendarInvalidDayForWeeklyRecurrence = 24,
ErrorCalendarInvalidPropertyState = 25,
ErrorCalendarInvalidPropertyValue = 26,
ErrorCalendarInvalidRecurrence = 27,
ErrorCalendarInvalidTimeZone = 28,
ErrorCalendarIsDelegatedForAccept = 29,
ErrorCalendarIsDelegatedForDecline = 30,
ErrorCalendarIsDelegatedForRemove = 31,
ErrorCalendarIsDelegatedForTentative = 32,
ErrorCalendarIsNotOrganizer = 33,
ErrorCalendarIsOrganizerForAccept = 34,
ErrorCalendarIsOrganizerForDecline = 35,
ErrorCalendarIsOrganizerForRemove = 36,
ErrorCalendarIsOrganizerForTentative = 37,
ErrorCalendarMeetingRequestIsOutOfDate = 38,
ErrorCalendarOccurrenceIndexIsOutOfRecurrenceRange = 39,
ErrorCalendarOccurrenceIsDeletedFromRecurrence = 40,
ErrorCalendarOutOfRange = 41,
ErrorCalendarViewRangeTooBig = 42,
ErrorCannotCreateCalendarItemInNonCalendarFolder = 43,
ErrorCannotCreateContactInNonContactFolder = 44,
ErrorCannotCreatePostItemInNonMailFolder = 45,
ErrorCannotCreateTaskInNonTaskFolder = 46,
ErrorCannotDeleteObject = 47,
ErrorCannotDeleteTaskOccurrence = 48,
ErrorCannotOpenFileAttachment = 49,
ErrorCannotSetCalendarPermissionOnNonCalendarFolder = 50,
ErrorCannotSetNonCalendarPermissionOnCalendarFolder = 51,
ErrorCannotSetPermissionUnknownEntries = 52,
ErrorCannotUseFolderIdForItemId = 53,
ErrorCannotUseItemIdForFolderId = 54,
ErrorChangeKeyRequired = 55,
ErrorChangeKeyRequiredForWriteOperations = 56,
ErrorConnectionFailed = 57,
ErrorContentConversionFailed = 58,
ErrorCorruptData = 59,
ErrorCreateItemAccessDenied = 60,
ErrorCreateManagedFolderPartialCompletion = 61,
ErrorCreateSubfolderAccessDenied = 62,
ErrorCrossMailboxMoveCopy = 63,
ErrorDataSizeLimitExceeded = 64,
ErrorDataSourceOperation = 65,
ErrorDelegateAlreadyExists = 66,
ErrorDelegateCannotAddOwner = 67,
ErrorDelegateMissingConfiguration = 68,
ErrorDelegateNoUser = 69,
ErrorDelegateValidationFailed = 70,
ErrorDeleteDistinguishedFolder = 71,
ErrorDeleteItemsFailed = 72,
ErrorDistinguishedUserNotSupported = 73,
ErrorDuplicateInputFolderNames = 74,
ErrorDuplicateUserIdsSpecified = 75,
ErrorEmailAddressMismatch = 76,
ErrorEventNotFound = 77,
ErrorExpiredSubscription = 78,
ErrorFolderCorrupt = 79,
ErrorFolderExists = 80,
ErrorFolderNotFound = 81,
ErrorFolderPropertRequestFailed = 82,
ErrorFolderSave = 83,
ErrorFolderSaveFailed = 84,
ErrorFolderSavePropertyError = 85,
ErrorFreeBusyGenerationFailed = 86,
ErrorGetServerSecurityDescriptorFailed = 87,
ErrorImpersonateUserDenied = 88,
ErrorImpersonationDenied = 89,
ErrorImpersonationFailed = 90,
ErrorIncorrectSchemaVersion = 91,
ErrorIncorrectUpdatePropertyCount = 92,
ErrorIndividualMailboxLimitReached = 93,
ErrorInsufficientResources = 94,
ErrorInternalServerError = 95,
ErrorInternalServerTransientError = 96,
ErrorInvalidAccessLevel = 97,
ErrorInvalidAttachmentId = 98,
ErrorInvalidAttachmentSubfilter = 99,
ErrorInvalidAttachmentSubfilterTextFilter = 100,
ErrorInvalidAuthorizationContext = 101,
ErrorInvalidChangeKey = 102,
ErrorInvalidClientSecurityContext = 103,
ErrorInvalidCompleteDate = 104,
ErrorInvalidCrossForestCredentials = 105,
ErrorInvalidDelegatePermission = 106,
ErrorInvalidDelegateUserId = 107,
ErrorInvalidExchangeImpersonationHeaderData = 108,
ErrorInvalidExcludesRestriction = 109,
ErrorInvalidExpressionTypeForSubFilter = 110,
ErrorInvalidExtendedProperty = 111,
ErrorInvalidExtendedPropertyValue = 112,
ErrorInvalidFolderId = 113,
ErrorInvalidFolderTypeForOperation = 114,
ErrorInvalidFractionalPagingParameters = 115,
ErrorInvalidFreeBusyViewType = 116,
ErrorInvalidId = 117,
ErrorInvalidIdEmpty = 118,
ErrorInvalidIdMalformed = 119,
ErrorInvalidIdMalformedEwsLegacyIdFormat = 120,
ErrorInvalidIdMonikerTooLong = 121,
ErrorInvalidIdNotAnItemAttachmentId = 122,
ErrorInvalidIdReturnedByResolveNames = 123,
ErrorInvalidIdStoreObjectIdTooLong = 124,
ErrorInvalidIdTooManyAttachmentLevels = 125,
ErrorInvalidIdXml = 126,
ErrorInvalidIndexedPagingParameters = 127,
ErrorInvalidInternetHeaderChildNodes = 128,
ErrorInvalidItemForOperationAcceptItem = 129,
ErrorInvalidItemForOperationCancelItem = 130,
ErrorInvalidItemForOperationCreateItem = 131,
ErrorInvalidItemForOperationCreateItemAttachment = 132,
ErrorInvalidItemForOperationDeclineItem = 133,
ErrorInvalidItemForOperationExpandDL = 134,
ErrorInvalidItemForOperationRemoveItem = 135,
ErrorInvalidItemForOperationSendItem = 136,
ErrorInvalidItemForOperationTentative = 137,
ErrorInvalidManagedFolderProperty = 138,
ErrorInvalidManagedFolderQuota = 139,
ErrorInvalidManagedFolderSize = 140,
ErrorInvalidMergedFreeBusyInterval = 141,
ErrorInvalidNameForNameResolution = 142,
ErrorInvalidNetworkServiceContext = 143,
ErrorInvalidOofParameter = 144,
ErrorInvalidOperation = 145,
ErrorInvalidPagingMaxRows = 146,
ErrorInvalidParentFolder = 147,
ErrorInvalidPercentCompleteValue = 148,
ErrorInvalidPermissionSettings = 149,
ErrorInvalidPropertyAppend = 150,
ErrorInvalidPropertyDelete = 151,
ErrorInvalidPropertyForExists = 152,
ErrorInvalidPropertyForOperation = 153,
ErrorInvalidPropertyRequest = 154,
ErrorInvalidPropertySet = 155,
ErrorInvalidPropertyUpdateSentMessage = 156,
ErrorInvalidProxySecurityContext = 157,
ErrorInvalidPullSubscriptionId = 158,
ErrorInvalidPushSubscriptionUrl = 159,
ErrorInvalidRecipients = 160,
ErrorInvalidRecipientSubfilter = 161,
ErrorInvalidRecipientSubfilterComparison = 162,
ErrorInvalidRecipientSubfilterOrder = 163,
ErrorInvalidRecipientSubfilterTextFilter = 164,
ErrorInvalidReferenceItem = 165,
ErrorInvalidRequest = 166,
ErrorInvalidRestriction = 167,
ErrorInvalidRoutingType = 168,
ErrorInvalidScheduledOofDuration = 169,
ErrorInvalidSecurityDescriptor = 170,
ErrorInvalidSendItemSaveSettings = 171,
ErrorInvalidSerializedAccessToken = 172,
ErrorInvalidServerVersion = 173,
ErrorInvalidSid = 174,
ErrorInvalidSmtpAddress = 175,
ErrorInvalidSubfilterType = 176,
ErrorInvalidSubfilterTypeNotAttendeeType = 177,
ErrorInvalidSubfilterTypeNotRecipientType = 178,
ErrorInvalidSubscription = 179,
ErrorInvalidSubscriptionRequest = 180,
ErrorInvalidSyncStateData = 181,
ErrorInvalidTimeInterval = 182,
ErrorInvalidUserInfo = 183,
ErrorInvalidUserOofSettings = 184,
ErrorInvalidUserPrincipalName = 185,
ErrorInvalidUserSid = 186,
ErrorInvalidUserSidMissingUPN = 187,
ErrorInvalidValueForProperty = 188,
ErrorInvalidWatermark = 189,
ErrorIrresolvableConflict = 190,
ErrorItemCorrupt = 191,
ErrorItemNotFound = 192,
ErrorItemPropertyRequestFailed = 193,
ErrorItemSave = 194,
ErrorItemSavePropertyError = 195,
ErrorLegacyMailboxFreeBusyViewTypeNotMerged = 196,
ErrorLocalServerObjectNotFound = 197,
ErrorLogonAsNetworkServiceFailed = 198,
ErrorMailboxConfiguration = 199,
ErrorMailboxDataArrayEmpty = 200,
ErrorMailboxDataArrayTooBig = 201,
ErrorMailboxLogonFailed = 202,
ErrorMailboxMoveInProgress = 203,
ErrorMailboxStoreUnavailable = 204,
ErrorMailRecipientNotFound = 205,
ErrorManagedFolderAlreadyExists = 206,
ErrorManagedFolderNotFound = 207,
ErrorManagedFoldersRootFailure = 208,
ErrorMeetingSuggestionGenerationFailed = 209,
ErrorMessageDispositionRequired = 210,
ErrorMessageSizeExceeded = 211,
ErrorMimeContentConversionFailed = 212,
ErrorMimeContentInvalid = 213,
ErrorMimeContentInvalidBase64String = 214,
ErrorMissingArgument = 215,
ErrorMissingEmailAddress = 216,
ErrorMissingEmailAddressForManagedFolder = 217,
ErrorMissingInformationEmailAddress = 218,
ErrorMissingInformationReferenceItemId = 219,
ErrorMissingItemForCreateItemAttachment = 220,
ErrorMissingManagedFolderId = 221,
ErrorMissingRecipients = 222,
ErrorMissingUserIdInformation = 223,
ErrorMoreThanOneAccessModeSpecified = 224,
ErrorMoveCopyFailed = 225,
ErrorMoveDistinguishedFolder = 226,
ErrorNameResolutionMultipleResults = 227,
ErrorNameResolutionNoMailbox = 228,
ErrorNameResolutionNoResults = 229,
ErrorNoCalendar = 230,
ErrorNoDestinationCASDueToKerberosRequirements = 231,
ErrorNoDestinationCASDueToSSLRequirements = 232,
ErrorNoDestinationCASDueToVersionMismatch = 233,
ErrorNoFolderClassOverride = 234,
ErrorNoFreeBusyAccess = 235,
ErrorNonExistentMailbox = 236,
ErrorNonPrimarySmtpAddress = 237,
ErrorNoPropertyTagForCustomProperties = 238,
ErrorNoPublicFolderReplicaAvailable = 239,
ErrorNoRespondingCASInDestinationSite = 240,
ErrorNotDelegate = 241,
ErrorNotEnoughMemory = 242,
ErrorObjectTypeChanged = 243,
ErrorOccurrenceCrossingBoundary = 244,
ErrorOccurrenceTimeSpanTooBig = 245,
ErrorOperationNotAllowedWithPublicFolderRoot = 246,
ErrorParentFolderIdRequired = 247,
ErrorParentFolderNotFound = 248,
ErrorPasswordChangeRequired = 249,
ErrorPasswordExpired = 250,
ErrorPropertyUpdate = 251,
ErrorPropertyValidationFailure = 252,
ErrorProxiedSubscriptionCallFailure = 253,
ErrorProxyCallFailed = 254,
ErrorProxyGroupSidLimitExceeded = 255,
ErrorProxyRequestNotAllowed = 256,
ErrorProxyRequestProcessingFailed = 257,
ErrorProxyTokenExpired = 258,
ErrorPublicFolderRequestProcessingFailed = 259,
ErrorPublicFolderServerNotFound = 260,
ErrorQueryFilterTooLong = 261,
ErrorQuotaExceeded = 262,
ErrorReadEventsFailed = 263,
ErrorReadReceiptNotPending = 264,
ErrorRecurrenceEndDateTooBig = 265,
ErrorRecurrenceHasNoOccurrence = 266,
ErrorRemoveDelegatesFailed = 267,
ErrorRequestAborted = 268,
ErrorRequestStreamTooBig = 269,
ErrorRequiredPropertyMissing = 270,
ErrorResolveNamesInvalidFolderType = 271,
ErrorResolveNamesOnlyOneContactsFolderAllowed = 272,
ErrorResponseSchemaValidation = 273,
ErrorRestrictionTooComplex = 274,
ErrorRestrictionTooLong = 275,
ErrorResultSetTooBig = 276,
ErrorSavedItemFolderNotFound = 277,
ErrorSchemaValidation = 278,
ErrorSearchFolderNotInitialized = 279,
ErrorSendAsDenied = 280,
ErrorSendMeetingCancellationsRequired = 281,
ErrorSendMeetingInvitationsOrCancellationsRequired = 282,
ErrorSendMeetingInvitationsRequired = 283,
ErrorSentMeetingRequestUpdate = 284,
ErrorSentTaskRequestUpdate = 285,
ErrorServerBusy = 286,
ErrorServiceDiscoveryFailed = 287,
ErrorStaleObject = 288,
ErrorSubscriptionAccessDenied = 289,
ErrorSubscriptionDelegateAccessNotSupported = 290,
ErrorSubscriptionNotFound = 291,
ErrorSyncFolderNotFound = 292,
ErrorTimeIntervalTooBig = 293,
ErrorTimeoutExpired = 294,
ErrorToFolderNotFound = 295,
ErrorTokenSerializationDenied = 296,
ErrorUnableToGetUserOofSettings = 297,
ErrorUnsupportedCulture = 298,
ErrorUnsupportedMapiPropertyType = 299,
ErrorUnsupportedMimeConversion = 300,
ErrorUnsupportedPathForQuery = 301,
ErrorUnsupportedPathForSortGroup = 302,
ErrorUnsupportedPropertyDefinition = 303,
ErrorUnsupportedQueryFilter = 304,
ErrorUnsupportedRecurrence = 305,
ErrorUnsupportedSubFilter = 306,
ErrorUnsupportedTypeForConversion = 307,
ErrorUpdateDelegatesFailed = 308,
ErrorUpdatePropertyMismatch = 309,
ErrorVirusDetected = 310,
ErrorVirusMessageDeleted = 311,
ErrorVoiceMailNotImplemented = 312,
ErrorWebRequestInInvalidState = 313,
ErrorWin32InteropError = 314,
ErrorWorkingHoursSaveFailed = 315,
ErrorWorkingHoursXmlMalformed = 316,
ErrorArchiveFolderPathCreation = 317,
ErrorArchiveMailboxNotEnabled = 318,
ErrorArchiveMailboxServiceDiscoveryFailed = 319,
ErrorCalendarIsCancelledForAccept = 320,
ErrorCalendarIsCancelledForDecline = 321,
ErrorCalendarIsCancelledForRemove = 322,
ErrorCalendarIsCancelledForTentative = 323,
ErrorCallerIsInvalidADAccount = 324,
ErrorCannotArchiveCalendarContactTaskFolderException = 325,
ErrorCannotArchiveItemsInPublicFolders = 326,
ErrorCannotArchiveItemsInArchiveMailbox = 327,
ErrorCannotDisableMandatoryExtension = 328,
ErrorCannotGetSourceFolderPath = 329,
ErrorCannotGetExternalEcpUrl = 330,
ErrorCannotEmptyFolder = 331,
ErrorCannotSpecifySearchFolderAsSourceFolder = 332,
ErrorClientDisconnected = 333,
ErrorClientIntentInvalidStateDefinition = 334,
ErrorClientIntentNotFound = 335,
ErrorContainsFilterWrongType = 336,
ErrorContentIndexingNotEnabled = 337,
ErrorCrossSiteRequest = 338,
ErrorDeleteUnifiedMessagingPromptFailed = 339,
ErrorDistributionListMemberNotExist = 340,
ErrorExceededConnectionCount = 341,
ErrorExceededSubscriptionCount = 342,
ErrorExceededFindCountLimit = 343,
ErrorExtensionNotFound = 344,
ErrorImContactLimitReached = 345,
ErrorImGroupDisplayNameAlreadyExists = 346,
ErrorImGroupLimitReached = 347,
ErrorInvalidArgument = 348,
ErrorInvalidContactEmailAddress = 349,
ErrorInvalidContactEmailIndex = 350,
ErrorInvalidImContactId = 351,
ErrorInvalidImDistributionGroupSmtpAddress = 352,
ErrorInvalidImGroupId = 353,
ErrorInvalidItemForOperationArchiveItem = 354,
ErrorInvalidLogonType = 355,
ErrorInvalidMailbox = 356,
ErrorInvalidPhoneCallId = 357,
ErrorInvalidPhoneNumber = 358,
ErrorInvalidRetentionTagTypeMismatch = 359,
ErrorInvalidRetentionTagInvisible = 360,
ErrorInvalidRetentionTagInheritance = 361,
ErrorInvalidRetentionTagIdGuid = 362,
ErrorInvalidSIPUri = 363,
ErrorIPGatewayNotFound = 364,
ErrorMailboxHoldNotFound = 365,
ErrorMailTipsDisabled = 366,
ErrorMultiLegacyMailboxAccess = 367,
ErrorNoPublicFolderServerAvailable = 368,
ErrorPhoneNumberNotDialable = 369,
ErrorPromptPublishingOperationFailed = 370,
ErrorPublicFolderMailboxDiscoveryFailed = 371,
ErrorPublicFolderOperationFailed = 372,
ErrorPublicFolderSyncException = 373,
ErrorSubmissionQuotaExceeded = 374,
ErrorSubscriptionUnsubscribed = 375,
ErrorTeamMailboxNotFound = 376,
ErrorTeamMailboxNotLinkedToSharePoint = 377,
ErrorTeamMailboxUrlValidationFailed = 378,
ErrorTeamMailboxNotAuthorizedOwner = 379,
ErrorTeamMailboxActiveToPendingDelete = 380,
ErrorTeamMailboxFailedSendingNotifications = 381,
ErrorTeamMailboxErrorUnknown = 382,
ErrorUnifiedMessagingDialPlanNotFound = 383,
ErrorUnifiedMessagingReportDataNotFound = 384,
ErrorUnifiedMessagingPromptNotFound = 385,
ErrorUnifiedMessagingRequestFailed = 386,
ErrorUnifiedMessagingServerNotFound = 387,
ErrorUnableToRemoveImContactFromGroup = 388,
ErrorUserNotUnifiedMessagingEnabled = 389,
ErrorValueOutOfRange = 390,
ErrorWrongServerVersion = 391,
ErrorWrongServerVersionDelegate = 392,
ErrorMissingInformationSharingFolderId = 393,
ErrorDuplicateSOAPHeader = 394,
ErrorSharingSynchronizationFailed = 395,
ErrorSharingNoExternalEwsAvailable = 396,
ErrorFreeBusyDLLimitReached = 397,
ErrorInvalidGetSharingFolderRequest = 398,
ErrorNotAllowedExternalSharingByPolicy = 399,
ErrorUserNotAllowedByPolicy = 400,
ErrorPermissionNotAllowedByPolicy = 401,
ErrorOrganizationNotFederated = 402,
ErrorMailboxFailover = 403,
ErrorInvalidExternalSharingInitiator = 404,
ErrorMessageTrackingPermanentError = 405,
ErrorMessageTrackingTransientError = 406,
ErrorMessageTrackingNoSuchDomain = 407,
ErrorUserWithoutFederatedProxyAddress = 408,
ErrorInvalidOrganizationRelationshipForFreeBusy = 409,
ErrorInvalidFederatedOrganizationId = 410,
ErrorInvalidExternalSharingSubscriber = 411,
ErrorInvalidSharingData = 412,
ErrorInvalidSharingMessage = 413,
ErrorNotSupportedSharingMessage = 414,
ErrorApplyConversationActionFailed = 415,
ErrorInboxRulesValidationError = 416,
ErrorOutlookRuleBlobExists = 417,
ErrorRulesOverQuota = 418,
ErrorNewEventStreamConnectionOpened = 419,
ErrorMissedNotificationEvents = 420,
ErrorDuplicateLegacyDistinguishedName = 421,
ErrorInvalidClientAccessTokenRequest = 422,
ErrorNoSpeechDetected = 423,
ErrorUMServerUnavailable = 424,
ErrorRecipientNotFound = 425,
ErrorRecognizerNotInstalled = 426,
ErrorSpeechGrammarError = 427,
ErrorInvalidManagementRoleHeader = 428,
ErrorLocationServicesDisabled = 429,
ErrorLocationServicesRequestTimedOut = 430,
ErrorLocationServicesRequestFailed = 431,
ErrorLocationServicesInvalidRequest = 432,
ErrorMailboxScopeNotAllowedWithoutQueryString = 433,
ErrorArchiveMailboxSearchFailed = 434,
ErrorInvalidPhotoSize = 435,
ErrorSearchQueryHasTooManyKeywords = 436,
ErrorSearchTooManyMailboxes = 437,
ErrorInvalidRetentionTagNone = 438,
ErrorDiscoverySearchesDisabled = 439,
/// <summary>
/// InternalServerError is an alias of ErrorInternalServerError (95), so both names compare equal. A
/// switch can hold only one of them, and either name may come back from ToString.
/// </summary>
InternalServerError = ErrorInternalServerError
}

/// <summary>
/// The same words carry other numbers in ResponseType, for example Tentative is 1 here and 4 there.
/// Casting ResponseStatus.Accepted (2) to ResponseType gives NoResponseReceived. The default value
/// here is Organized.
/// </summary>
public enum ResponseStatus
{
Organized = 0,
Tentative = 1,
Accepted = 2,
Declined = 3,
NotResponded = 4,
None = 5
}

public enum ResponseType
{
Accept = 0,
Decline = 1,
NoResponseReceived = 2,
Organizer = 3,
Tentative = 4,
Unknown = 5,
None = 6
}

/// <summary>
/// default(RetentionAction) is MoveToDeletedItems, and None is 6.
/// </summary>
public enum RetentionAction
{
MoveToDeletedItems = 0,
MoveToFolder = 1,
DeleteAndAllowRecovery = 2,
PermanentlyDelete = 3,
MarkAsPastRetentionLimit = 4,
MoveToArchive = 5,
None = 6
}

/// <summary>
/// The Condition members (5 to 38) and Exception members (39 to 72) are parallel lists of 34 names
/// each. Every Condition member at n has its Exception twin at n + 34. For example, ConditionIsNDR
/// 23 pairs with ExceptionIsNDR 57. Adding to one list without the other breaks that offset for
/// every later member.
/// </summary>
public enum RuleFieldUri
{
RuleId = 0,
DisplayName = 1,
Priority = 2,
IsNotSupported = 3,
Actions = 4,
ConditionCategories = 5,
ConditionContainsBodyStrings = 6,
ConditionContainsHeaderStrings = 7,
ConditionContainsRecipientStrings = 8,
ConditionContainsSenderStrings = 9,
ConditionContainsSubjectOrBodyStrings = 10,
ConditionContainsSubjectStrings = 11,
ConditionFlaggedForAction = 12,
ConditionFromAddresses = 13,
ConditionFromConnectedAccounts = 14,
ConditionHasAttachments = 15,
ConditionImportance = 16,
ConditionIsApprovalRequest = 17,
ConditionIsAutomaticForward = 18,
ConditionIsAutomaticReply = 19,
ConditionIsEncrypted = 20,
ConditionIsMeetingRequest = 21,
ConditionIsMeetingResponse = 22,
ConditionIsNDR = 23,
ConditionIsPermissionControlled = 24,
ConditionIsReadReceipt = 25,
ConditionIsSigned = 26,
ConditionIsVoiceMail = 27,
ConditionItemClasses = 28,
ConditionMessageClassifications = 29,
ConditionNotSentToMe = 30,
ConditionSentCcMe = 31,
ConditionSentOnlyToMe = 32,
ConditionSentToAddresses = 33,
ConditionSentToMe = 34,
ConditionSentToOrCcMe = 35,
ConditionSensitivity = 36,
ConditionWithinDateRange = 37,
ConditionWithinSizeRange = 38,
ExceptionCategories = 39,
ExceptionContainsBodyStrings = 40,
ExceptionContainsHeaderStrings = 41,
ExceptionContainsRecipientStrings = 42,
ExceptionContainsSenderStrings = 43,
ExceptionContainsSubjectOrBodyStrings = 44,
ExceptionContainsSubjectStrings = 45,
ExceptionFlaggedForAction = 46,
ExceptionFromAddresses = 47,
ExceptionFromConnectedAccounts = 48,
ExceptionHasAttachments = 49,
ExceptionImportance = 50,
ExceptionIsApprovalRequest = 51,
ExceptionIsAutomaticForward = 52,
ExceptionIsAutomaticReply = 53,
ExceptionIsEncrypted = 54,
ExceptionIsMeetingRequest = 55,
ExceptionIsMeetingResponse = 56,
ExceptionIsNDR = 57,
ExceptionIsPermissionControlled = 58,
ExceptionIsReadReceipt = 59,
ExceptionIsSigned = 60,
ExceptionIsVoiceMail = 61,
ExceptionItemClasses = 62,
ExceptionMessageClassifications = 63,
ExceptionNotSentToMe = 64,
ExceptionSentCcMe = 65,
ExceptionSentOnlyToMe = 66,
ExceptionSentToAddresses = 67,
ExceptionSentToMe = 68,
ExceptionSentToOrCcMe = 69,
ExceptionSensitivity = 70,
ExceptionWithinDateRange = 71,
ExceptionWithinSizeRange = 72,
/// <summary>
/// The action members run from 73 to 85. IsEnabled and IsInError follow at 86 and 87.
/// </summary>
ActionAssignCategories = 73,
ActionCopyToFolder = 74,
ActionDelete = 75,
ActionForwardAsAttachmentToRecipients = 76,
ActionForwardToRecipients = 77,
ActionMarkImportance = 78,
ActionMarkAsRead = 79,
ActionMoveToFolder = 80,
ActionPermanentDelete = 81,
ActionRedirectToRecipients = 82,
ActionSendSMSAlertToRecipients = 83,
ActionServerReplyWithMessage = 84,
ActionStopProcessingRules = 85,
IsEnabled = 86,
IsInError = 87,
/// <summary>
/// Conditions and Exceptions, the whole-group paths, come last at 88 and 89, after every single
/// Condition and Exception field.
/// </summary>
Conditions = 88,
Exceptions = 89
}

/// <summary>
/// This set has no None or success value, so default(RuleValidationErrorCode) is
/// ADOperationFailure. An unset field reads as that error.
/// </summary>
public enum RuleValidationErrorCode
{
ADOperationFailure = 0,
ConnectedAccountNotFound = 1,
CreateWithRuleId = 2,
EmptyValueFound = 3,
DuplicatedPriority = 4,
DuplicatedOperationOnTheSameRule = 5,
FolderDoesNotExist = 6,
InvalidAddress = 7,
InvalidDateRange = 8,
InvalidFolderId = 9,
InvalidSizeRange = 10,
InvalidValue = 11,
MessageClassificationNotFound = 12,
MissingAction = 13,
MissingParameter = 14,
MissingRangeValue = 15,
NotSettable = 16,
RecipientDoesNotExist = 17,
RuleNotFound = 18,
SizeLessThanZero = 19,
StringValueTooBig = 20,
UnsupportedAddress = 21,
UnexpectedError = 22,
UnsupportedRule = 23
}

public enum SearchFolderTraversal
{
Deep = 0,
Shallow = 1
}

/// <summary>
/// These are sequential numbers, not bit flags, so kinds cannot be combined with |. For example,
/// Meetings | Tasks is 1 | 2 = 3, which is Notes. Several kinds must be held as a collection.
/// </summary>
public enum SearchItemKind
{
Email = 0,
Meetings = 1,
Tasks = 2,
Notes = 3,
Docs = 4,
Journals = 5,
Contacts = 6,
IM = 7,
VoiceMail = 8,
Faxes = 9,
Posts = 10,
RssFeeds = 11
}

public enum SearchPageDirection
{
Next = 0,
Previous = 1,
None = 2
}

public enum SearchResultType
{
StatisticsOnly = 0,
PreviewOnly = 1
}

public enum SelectedMailingAddress
{
Business = 0,
Home = 1,
Other = 2,
None = 3
}

/// <summary>
/// The numbers differ from SendMeetingOption: SendToNone is 2 here, and 2 in SendMeetingOption is
/// SendToAllAndSaveCopy. Casting would turn "send to none" into sending to everyone, so map by
/// name.
/// </summary>
public enum SendMeetingInvitations
{
SendToAll = 0,
SendToAllAndSaveCopy = 1,
SendToNone = 2
}

/// <summary>
/// default(SendMeetingOption) is SendToAll. This set has two Changed choices that
/// SendMeetingInvitations lacks.
/// </summary>
public enum SendMeetingOption
{
SendToAll = 0,
SendToChanged = 1,
SendToAllAndSaveCopy = 2,
SendToChangedAndSaveCopy = 3,
SendToNone = 4
}

/// <summary>
/// default(Sensitivity) is Normal, and None is 4.
/// </summary>
public enum Sensitivity
{
Normal = 0,
Personal = 1,
Private = 2,
Confidential = 3,
None = 4
}

public enum ServiceConfigurationType
{
MailTips = 0,
UnifiedMessagingConfiguration = 1,
ProtectionRules = 2
}

public enum ShapeType
{
Id = 0,
Default = 1,
AllProperties = 2,
/// <summary>
/// IdOnly is an alias of Id (0), so it is also the default value. It compares equal to Id in every
/// comparison.
/// </summary>
IdOnly = Id
}

public enum SharingDataType
{
Calendar = 0,
Contacts = 1,
None = 2
}

/// <summary>
/// default(SortDirection) is Ascending.
/// </summary>
public enum SortDirection
{
Ascending = 0,
Descending = 1
}

/// <summary>
/// Despite the name, the values are sequential and not bit positions, so flags cannot be combined
/// with |. For example, FromMe | HasAttachment is 1 | 2 = 3, which is NonReadReportPending. The
/// default value is Associated.
/// </summary>
public enum MessageFlag
{
Associated = 0,
FromMe = 1,
HasAttachment = 2,
NonReadReportPending = 3,
OriginInternet = 4,
OriginMiscExternal = 5,
OriginX400 = 6,
Read = 7,
Resend = 8,
ReadReportPending = 9,
Submit = 10,
Unmodified = 11,
Unsent = 12
}

}
