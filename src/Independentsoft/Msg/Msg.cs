/*
 * Declares the attachment, recipient, flag, task, recurrence, meeting and store-capability values
 * for stored messages. Numbers are explicit and mostly start at zero with None last. FlagIcon and
 * LastVerbExecuted are the exceptions, because there None is 0.
 */
namespace Independentsoft.Msg
{
public enum AttachmentFlags
{
InvisibleInHtml = 0,
InvisibleInRtf = 1,
None = 2
}

public enum AttachmentMethod
{
NoAttachment = 0,
AttachByValue = 1,
AttachByReference = 2,
AttachByReferenceResolve = 3,
AttachByReferenceOnly = 4,
EmbeddedMessage = 5,
Ole = 6,
None = 7
}

public enum BusyStatus
{
Free = 0,
Tentative = 1,
Busy = 2,
OutOfOffice = 3,
None = 4
}

/// <summary>
/// Shares its name and numbers (Sunday 0 to Saturday 6) with System.DayOfWeek. Importing both
/// namespaces makes the name ambiguous, but a cast through int maps the days one to one.
/// </summary>
public enum DayOfWeek
{
Sunday = 0,
Monday = 1,
Tuesday = 2,
Wednesday = 3,
Thursday = 4,
Friday = 5,
Saturday = 6
}

public enum DayOfWeekIndex
{
First = 0,
Second = 1,
Third = 2,
Fourth = 3,
Last = 4,
None = 5
}

public enum DisplayType
{
Agent = 0,
DistributionList = 1,
Folder = 2,
FolderLink = 3,
FolderSpecial = 4,
Forum = 5,
GlobalAddressBook = 6,
LocalAddressBook = 7,
MailUser = 8,
Modifiable = 9,
Organization = 10,
PrivateDistributionList = 11,
RemoteMailUser = 12,
WideAreaNetworkAddressBook = 13,
NotSpecific = 14,
None = 15
}

/// <summary>
/// None is listed last but is 0, so an unset FlagIcon reads as None; the colours take 1 to 6.
/// </summary>
public enum FlagIcon
{
Purple = 1,
Orange = 2,
Green = 3,
Yellow = 4,
Blue = 5,
Red = 6,
None = 0
}

public enum FlagStatus
{
Complete = 0,
Marked = 1,
None = 2
}

public enum Gender
{
Female = 0,
Male = 1,
None = 2
}

public enum Importance
{
Low = 0,
Normal = 1,
High = 2,
None = 3
}

/// <summary>
/// Numbers are not contiguous: None is 0 and the verbs take 102 to 104.
/// </summary>
public enum LastVerbExecuted
{
ReplyToSender = 102,
ReplyToAll = 103,
Forward = 104,
None = 0
}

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
/// Members are sequential indexes, not bit masks, so combining them with | yields another member:
/// FromMe (1) | HasAttachment (2) is 3, which is NonReadReportPending.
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

internal enum NamedPropertyType
{
Numerical = 0,
String = 1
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

public enum ObjectType
{
AddressBookContainer = 0,
AddressBook = 1,
Attachment = 2,
DistributionList = 3,
Folder = 4,
Form = 5,
MailUser = 6,
Message = 7,
ProfileSelection = 8,
Session = 9,
Status = 10,
MessageStore = 11,
None = 12
}

public enum Priority
{
Low = 0,
Normal = 1,
High = 2,
None = 3
}

public enum RecipientType
{
To = 0,
Cc = 1,
Bcc = 2,
P1 = 3,
None = 4
}

public enum RecurrenceEndType
{
EndAfterDate = 0,
EndAfterNOccurrences = 1,
NeverEnd = 2
}

public enum RecurrencePatternFrequency
{
Daily = 0,
Weekly = 1,
Monthly = 2,
Yearly = 3
}

public enum RecurrencePatternType
{
Day = 0,
Week = 1,
Month = 2,
MonthEnd = 3,
MonthNth = 4,
HijriMonth = 5,
HijriMonthEnd = 6,
HijriMonthNth = 7
}

/// <summary>
/// The numbering differs from RecurrencePatternFrequency, where Yearly is 3 and not 4, so the two
/// enums must be mapped by name.
/// </summary>
public enum RecurrenceType
{
Daily = 0,
Weekly = 1,
Monthly = 2,
MonthNth = 3,
Yearly = 4,
YearNth = 5,
None = 6
}

public enum ResponseStatus
{
Organized = 0,
Tentative = 1,
Accepted = 2,
Declined = 3,
NotResponded = 4,
None = 5
}

public enum SelectedMailingAddress
{
Business = 0,
Home = 1,
Other = 2,
None = 3
}

public enum Sensitivity
{
Personal = 0,
Private = 1,
Confidential = 2,
None = 3
}

public enum StoreSupportMask
{
Ansi = 0,
Attachments = 1,
Categorize = 2,
Create = 3,
EntryIdUnique = 4,
Html = 5,
ItemProc = 6,
LocalStore = 7,
Modify = 8,
MultiValueProperties = 9,
Notify = 10,
Ole = 11,
PublicFolders = 12,
Pusher = 13,
ReadOnly = 14,
Restrictions = 15,
Rtf = 16,
Search = 17,
Sort = 18,
Submit = 19,
UncompressedRtf = 20,
Unicode = 21
}

public enum TaskDelegationState
{
NoMatch = 0,
OwnNew = 1,
Owned = 2,
Accepted = 3,
Declined = 4,
None = 5
}

public enum TaskOwnership
{
New = 0,
Delegated = 1,
Own = 2,
None = 3
}

public enum TaskStatus
{
NotStarted = 0,
InProgress = 1,
Completed = 2,
WaitingOnOthers = 3,
Deferred = 4,
None = 5
}
}
