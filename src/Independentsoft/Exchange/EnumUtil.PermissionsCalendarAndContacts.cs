/*
 * Converts between enumeration values and fixed string forms for location sources, item index
 * errors, holds, searches, delegate, calendar and folder permissions, contact and calendar
 * settings, call states, request versions and body types. Most concepts have a pair of overloads
 * with the same name: a reader that takes the string and returns the enum, and a writer that takes
 * the enum and returns the string, so the argument type picks the direction. Every method except
 * the group-by pair starts from a fallback value and replaces it only on an exact, case-sensitive
 * match. Null, empty or unknown input therefore never throws and just yields that fallback. The
 * methods share no state and can be called in any order.
 */
#region Imports

using System;

#endregion

namespace Independentsoft.Exchange
{
    public partial class EnumUtil
    {
        /// <summary>
        /// Reads a location source name; only the five listed names are recognised, and anything
        /// else, including null or a differently cased name such as "contact", stays
        /// LocationSource.None. No writer for the opposite direction sits beside it.
        /// </summary>
        static internal LocationSource ParseLocationSource(string source)
        {
            // Fallback for unmatched input; the switch has no default branch, so whatever is not
            // listed below returns this initial value.
            LocationSource result = LocationSource.None;

            // A switch on a null string matches no case, and with no default branch it leaves
            // result unchanged, so null input returns the fallback rather than throwing.
            switch (source)
            {
                case "Contact":
                    result = LocationSource.Contact;
                    break;
                case "Device":
                    result = LocationSource.Device;
                    break;
                case "LocationServices":
                    result = LocationSource.LocationServices;
                    break;
                case "PhonebookServices":
                    result = LocationSource.PhonebookServices;
                    break;
                case "Resource":
                    result = LocationSource.Resource;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Writes a DateTimePrecision as text. Only Seconds and Milliseconds get their own strings;
        /// every other value, including one cast from an unlisted integer, comes out as "None". No
        /// reader for the opposite direction sits beside it.
        /// </summary>
        static internal string ParseDateTimePrecision(DateTimePrecision precision)
        {
            string result = "None";

            switch (precision)
            {
                case DateTimePrecision.Seconds:
                    result = "Seconds";
                    break;
                case DateTimePrecision.Milliseconds:
                    result = "Milliseconds";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Reads a create action. The fallback and the explicit "UpdateOrCreate" case give the same
        /// result, so unknown or null text behaves exactly like "UpdateOrCreate"; for example
        /// "createnew" in lower case yields UpdateOrCreate, not CreateNew.
        /// </summary>
        static internal CreateAction ParseCreateAction(string action)
        {
            CreateAction result = CreateAction.UpdateOrCreate;

            switch (action)
            {
                case "CreateNew":
                    result = CreateAction.CreateNew;
                    break;
                case "Update":
                    result = CreateAction.Update;
                    break;
                case "UpdateOrCreate":
                    result = CreateAction.UpdateOrCreate;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Writer for the same three members, which round-trip exactly with the reader; a value
        /// outside them is written as "UpdateOrCreate", the same value the reader falls back to.
        /// </summary>
        static internal string ParseCreateAction(CreateAction action)
        {
            string result = "UpdateOrCreate";

            switch (action)
            {
                case CreateAction.CreateNew:
                    result = "CreateNew";
                    break;
                case CreateAction.Update:
                    result = "Update";
                    break;
                case CreateAction.UpdateOrCreate:
                    result = "UpdateOrCreate";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Recognises seven error names by exact match; any other text, such as an error name the
        /// switch does not list, is reported as ItemIndexError.None rather than raising an error,
        /// so an unknown error looks the same as no error.
        /// </summary>
        static internal ItemIndexError ParseItemIndexError(string type)
        {
            ItemIndexError result = ItemIndexError.None;

            switch (type)
            {
                case "GenericError":
                    result = ItemIndexError.GenericError;
                    break;
                case "Timeout":
                    result = ItemIndexError.Timeout;
                    break;
                case "StaleEvent":
                    result = ItemIndexError.StaleEvent;
                    break;
                case "MailboxOffline":
                    result = ItemIndexError.MailboxOffline;
                    break;
                case "AttachmentLimitReached":
                    result = ItemIndexError.AttachmentLimitReached;
                    break;
                case "MarsWriterTruncation":
                    result = ItemIndexError.MarsWriterTruncation;
                    break;
                case "DocumentParserFailure":
                    result = ItemIndexError.DocumentParserFailure;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Writes the seven named errors under the names the reader expects, so each round-trips.
        /// None and any unlisted value become "None", which the reader has no case for and so also
        /// turns back into ItemIndexError.None.
        /// </summary>
        static internal string ParseItemIndexError(ItemIndexError type)
        {
            string result = "None";

            switch (type)
            {
                case ItemIndexError.GenericError:
                    result = "GenericError";
                    break;
                case ItemIndexError.Timeout:
                    result = "Timeout";
                    break;
                case ItemIndexError.StaleEvent:
                    result = "StaleEvent";
                    break;
                case ItemIndexError.MailboxOffline:
                    result = "MailboxOffline";
                    break;
                case ItemIndexError.AttachmentLimitReached:
                    result = "AttachmentLimitReached";
                    break;
                case ItemIndexError.MarsWriterTruncation:
                    result = "MarsWriterTruncation";
                    break;
                case ItemIndexError.DocumentParserFailure:
                    result = "DocumentParserFailure";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Only "Next" and "Previous" are recognised; null, empty or any other text gives
        /// SearchPageDirection.None.
        /// </summary>
        static internal SearchPageDirection ParseSearchPageDirection(string direction)
        {
            SearchPageDirection result = SearchPageDirection.None;

            switch (direction)
            {
                case "Next":
                    result = SearchPageDirection.Next;
                    break;
                case "Previous":
                    result = SearchPageDirection.Previous;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Writes "Next" or "Previous"; every other value, including SearchPageDirection.None,
        /// becomes "None", which the reader maps back to None through its fallback.
        /// </summary>
        static internal string ParseSearchPageDirection(SearchPageDirection direction)
        {
            string result = "None";

            switch (direction)
            {
                case SearchPageDirection.Next:
                    result = "Next";
                    break;
                case SearchPageDirection.Previous:
                    result = "Previous";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Here the fallback is a real status: unknown or null text is read as
        /// HoldStatusType.Failed, the same as the explicit "Failed" case, so an unrecognised status
        /// cannot be told apart from a reported failure.
        /// </summary>
        static internal HoldStatusType ParseHoldStatusType(string type)
        {
            HoldStatusType result = HoldStatusType.Failed;

            switch (type)
            {
                case "NotOnHold":
                    result = HoldStatusType.NotOnHold;
                    break;
                case "Pending":
                    result = HoldStatusType.Pending;
                    break;
                case "OnHold":
                    result = HoldStatusType.OnHold;
                    break;
                case "PartialHold":
                    result = HoldStatusType.PartialHold;
                    break;
                case "Failed":
                    result = HoldStatusType.Failed;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Each of the five statuses is written under the name the reader expects; the "Failed"
        /// fallback only applies to values outside those listed members.
        /// </summary>
        static internal string ParseHoldStatusType(HoldStatusType type)
        {
            string result = "Failed";

            switch (type)
            {
                case HoldStatusType.NotOnHold:
                    result = "NotOnHold";
                    break;
                case HoldStatusType.Pending:
                    result = "Pending";
                    break;
                case HoldStatusType.OnHold:
                    result = "OnHold";
                    break;
                case HoldStatusType.PartialHold:
                    result = "PartialHold";
                    break;
                case HoldStatusType.Failed:
                    result = "Failed";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Defaults to Update, so a missing or misspelled action such as "create" in lower case, or
        /// "Create " with a trailing space, is read as Update rather than Create.
        /// </summary>
        static internal HoldActionType ParseHoldActionType(string type)
        {
            HoldActionType result = HoldActionType.Update;

            switch (type)
            {
                case "Create":
                    result = HoldActionType.Create;
                    break;
                case "Remove":
                    result = HoldActionType.Remove;
                    break;
                case "Update":
                    result = HoldActionType.Update;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Writes Create, Remove or Update; any other value falls back to "Update", the same
        /// default the reader uses, so the pair stays consistent.
        /// </summary>
        static internal string ParseHoldActionType(HoldActionType type)
        {
            string result = "Update";

            switch (type)
            {
                case HoldActionType.Create:
                    result = "Create";
                    break;
                case HoldActionType.Remove:
                    result = "Remove";
                    break;
                case HoldActionType.Update:
                    result = "Update";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Only "StatisticsOnly" moves away from the PreviewOnly default; every other string,
        /// including null, is read as PreviewOnly.
        /// </summary>
        static internal SearchResultType ParseSearchResultType(string type)
        {
            SearchResultType result = SearchResultType.PreviewOnly;

            switch (type)
            {
                case "StatisticsOnly":
                    result = SearchResultType.StatisticsOnly;
                    break;
                case "PreviewOnly":
                    result = SearchResultType.PreviewOnly;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Writes StatisticsOnly as "StatisticsOnly" and everything else as "PreviewOnly", which
        /// matches the reader's fallback.
        /// </summary>
        static internal string ParseSearchResultType(SearchResultType type)
        {
            string result = "PreviewOnly";

            switch (type)
            {
                case SearchResultType.StatisticsOnly:
                    result = "StatisticsOnly";
                    break;
                case SearchResultType.PreviewOnly:
                    result = "PreviewOnly";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Public reader with two distinct empty results: the text "None" gives
        /// DelegateFolderPermissionLevel.None, while unknown or null text gives NotDefined. For
        /// example "Reviewer" gives Reviewer, "None" gives None, and "" gives NotDefined.
        /// </summary>
        static public DelegateFolderPermissionLevel ParseDelegateFolderPermissionLevel(string level)
        {
            DelegateFolderPermissionLevel result = DelegateFolderPermissionLevel.NotDefined;

            switch (level)
            {
                case "Author":
                    result = DelegateFolderPermissionLevel.Author;
                    break;
                case "Custom":
                    result = DelegateFolderPermissionLevel.Custom;
                    break;
                case "Editor":
                    result = DelegateFolderPermissionLevel.Editor;
                    break;
                case "Reviewer":
                    result = DelegateFolderPermissionLevel.Reviewer;
                    break;
                case "None":
                    result = DelegateFolderPermissionLevel.None;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Writes the five named levels. NotDefined and any unlisted value become "NotDefined"; the
        /// reader has no case for that text, so it maps back to NotDefined through its fallback and
        /// that value round-trips as well.
        /// </summary>
        static public string ParseDelegateFolderPermissionLevel(DelegateFolderPermissionLevel level)
        {
            string result = "NotDefined";

            switch (level)
            {
                case DelegateFolderPermissionLevel.Author:
                    result = "Author";
                    break;
                case DelegateFolderPermissionLevel.Custom:
                    result = "Custom";
                    break;
                case DelegateFolderPermissionLevel.Editor:
                    result = "Editor";
                    break;
                case DelegateFolderPermissionLevel.Reviewer:
                    result = "Reviewer";
                    break;
                case DelegateFolderPermissionLevel.None:
                    result = "None";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Matches eleven level names. The default branch assigns None again, so the initial value
        /// and the default agree, and unknown text, null or the literal "None" all give
        /// CalendarPermissionLevel.None.
        /// </summary>
        static internal CalendarPermissionLevel ParseCalendarPermissionLevel(string level)
        {
            CalendarPermissionLevel result = CalendarPermissionLevel.None;

            switch (level)
            {
                case "Author":
                    result = CalendarPermissionLevel.Author;
                    break;
                case "Contributor":
                    result = CalendarPermissionLevel.Contributor;
                    break;
                case "Custom":
                    result = CalendarPermissionLevel.Custom;
                    break;
                case "Editor":
                    result = CalendarPermissionLevel.Editor;
                    break;
                case "FreeBusyTimeAndSubjectAndLocation":
                    result = CalendarPermissionLevel.FreeBusyTimeAndSubjectAndLocation;
                    break;
                case "FreeBusyTimeOnly":
                    result = CalendarPermissionLevel.FreeBusyTimeOnly;
                    break;
                case "NoneditingAuthor":
                    result = CalendarPermissionLevel.NoneditingAuthor;
                    break;
                case "Owner":
                    result = CalendarPermissionLevel.Owner;
                    break;
                case "PublishingAuthor":
                    result = CalendarPermissionLevel.PublishingAuthor;
                    break;
                case "PublishingEditor":
                    result = CalendarPermissionLevel.PublishingEditor;
                    break;
                case "Reviewer":
                    result = CalendarPermissionLevel.Reviewer;
                    break;
                // Explicit default; with the initial assignment above it, this only restates the
                // fallback, so removing either one leaves the result unchanged.
                default:
                    result = CalendarPermissionLevel.None;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Public writer; each of the eleven listed levels maps to its own name, and the default
        /// branch writes "None" for CalendarPermissionLevel.None or any unlisted value.
        /// </summary>
        static public string ParseCalendarPermissionLevel(CalendarPermissionLevel level)
        {
            string result = "None";

            switch (level)
            {
                case CalendarPermissionLevel.Author:
                    result = "Author";
                    break;
                case CalendarPermissionLevel.Contributor:
                    result = "Contributor";
                    break;
                case CalendarPermissionLevel.Custom:
                    result = "Custom";
                    break;
                case CalendarPermissionLevel.Editor:
                    result = "Editor";
                    break;
                case CalendarPermissionLevel.FreeBusyTimeAndSubjectAndLocation:
                    result = "FreeBusyTimeAndSubjectAndLocation";
                    break;
                case CalendarPermissionLevel.FreeBusyTimeOnly:
                    result = "FreeBusyTimeOnly";
                    break;
                case CalendarPermissionLevel.NoneditingAuthor:
                    result = "NoneditingAuthor";
                    break;
                case CalendarPermissionLevel.Owner:
                    result = "Owner";
                    break;
                case CalendarPermissionLevel.PublishingAuthor:
                    result = "PublishingAuthor";
                    break;
                case CalendarPermissionLevel.PublishingEditor:
                    result = "PublishingEditor";
                    break;
                case CalendarPermissionLevel.Reviewer:
                    result = "Reviewer";
                    break;
                default:
                    result = "None";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Reads folder permission levels. Unlike the calendar reader it has no free/busy names, so
        /// "FreeBusyTimeOnly" passed here gives PermissionLevel.None, as do null and unknown text.
        /// </summary>
        static internal PermissionLevel ParsePermissionLevel(string level)
        {
            PermissionLevel result = PermissionLevel.None;

            switch (level)
            {
                case "Author":
                    result = PermissionLevel.Author;
                    break;
                case "Contributor":
                    result = PermissionLevel.Contributor;
                    break;
                case "Custom":
                    result = PermissionLevel.Custom;
                    break;
                case "Editor":
                    result = PermissionLevel.Editor;
                    break;
                case "NoneditingAuthor":
                    result = PermissionLevel.NoneditingAuthor;
                    break;
                case "Owner":
                    result = PermissionLevel.Owner;
                    break;
                case "PublishingAuthor":
                    result = PermissionLevel.PublishingAuthor;
                    break;
                case "PublishingEditor":
                    result = PermissionLevel.PublishingEditor;
                    break;
                case "Reviewer":
                    result = PermissionLevel.Reviewer;
                    break;
            }

            return result;
        }

        /// <summary>
        /// The fallback here is "Custom", not "None". PermissionLevel.None and any other unlisted
        /// value are written as "Custom", and reading that back gives PermissionLevel.Custom, so
        /// None does not survive a write followed by a read.
        /// </summary>
        static public string ParsePermissionLevel(PermissionLevel level)
        {
            string result = "Custom";

            switch (level)
            {
                case PermissionLevel.Author:
                    result = "Author";
                    break;
                case PermissionLevel.Contributor:
                    result = "Contributor";
                    break;
                case PermissionLevel.Custom:
                    result = "Custom";
                    break;
                case PermissionLevel.Editor:
                    result = "Editor";
                    break;
                case PermissionLevel.NoneditingAuthor:
                    result = "NoneditingAuthor";
                    break;
                case PermissionLevel.Owner:
                    result = "Owner";
                    break;
                case PermissionLevel.PublishingAuthor:
                    result = "PublishingAuthor";
                    break;
                case PermissionLevel.PublishingEditor:
                    result = "PublishingEditor";
                    break;
                case PermissionLevel.Reviewer:
                    result = "Reviewer";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Recognises twelve file-as names by exact, case-sensitive match; null, unknown text or
        /// the literal "None" all give FileAsMapping.None.
        /// </summary>
        static internal FileAsMapping ParseFileAsMapping(string mapping)
        {
            FileAsMapping result = FileAsMapping.None;

            switch (mapping)
            {
                case "Company":
                    result = FileAsMapping.Company;
                    break;
                case "CompanyLastCommaFirst":
                    result = FileAsMapping.CompanyLastCommaFirst;
                    break;
                case "CompanyLastFirst":
                    result = FileAsMapping.CompanyLastFirst;
                    break;
                case "CompanyLastSpaceFirst":
                    result = FileAsMapping.CompanyLastSpaceFirst;
                    break;
                case "FirstSpaceLast":
                    result = FileAsMapping.FirstSpaceLast;
                    break;
                case "LastCommaFirst":
                    result = FileAsMapping.LastCommaFirst;
                    break;
                case "LastCommaFirstCompany":
                    result = FileAsMapping.LastCommaFirstCompany;
                    break;
                case "LastFirst":
                    result = FileAsMapping.LastFirst;
                    break;
                case "LastFirstCompany":
                    result = FileAsMapping.LastFirstCompany;
                    break;
                case "LastFirstSuffix":
                    result = FileAsMapping.LastFirstSuffix;
                    break;
                case "LastSpaceFirst":
                    result = FileAsMapping.LastSpaceFirst;
                    break;
                case "LastSpaceFirstCompany":
                    result = FileAsMapping.LastSpaceFirstCompany;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Writes the twelve names and has an explicit None case; that case produces the same
        /// string as the fallback, so it changes nothing for FileAsMapping.None, and every listed
        /// member round-trips with the reader.
        /// </summary>
        static internal string ParseFileAsMapping(FileAsMapping mapping)
        {
            string result = "None";

            switch (mapping)
            {
                case FileAsMapping.Company:
                    result = "Company";
                    break;
                case FileAsMapping.CompanyLastCommaFirst:
                    result = "CompanyLastCommaFirst";
                    break;
                case FileAsMapping.CompanyLastFirst:
                    result = "CompanyLastFirst";
                    break;
                case FileAsMapping.CompanyLastSpaceFirst:
                    result = "CompanyLastSpaceFirst";
                    break;
                case FileAsMapping.FirstSpaceLast:
                    result = "FirstSpaceLast";
                    break;
                case FileAsMapping.LastCommaFirst:
                    result = "LastCommaFirst";
                    break;
                case FileAsMapping.LastCommaFirstCompany:
                    result = "LastCommaFirstCompany";
                    break;
                case FileAsMapping.LastFirst:
                    result = "LastFirst";
                    break;
                case FileAsMapping.LastFirstCompany:
                    result = "LastFirstCompany";
                    break;
                case FileAsMapping.LastFirstSuffix:
                    result = "LastFirstSuffix";
                    break;
                case FileAsMapping.LastSpaceFirst:
                    result = "LastSpaceFirst";
                    break;
                case FileAsMapping.LastSpaceFirstCompany:
                    result = "LastSpaceFirstCompany";
                    break;
                case FileAsMapping.None:
                    result = "None";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Ignores its argument: any string, including null or empty text, yields
        /// ConversationTopic.
        /// </summary>
        static internal StandardGroupByPropertyPath ParseStandardGroupByPropertyPath(string path)
        {
            //currently the only standard path is conversation topic
            return StandardGroupByPropertyPath.ConversationTopic;
        }

        /// <summary>
        /// Likewise never reads path, so every enum value, whatever it is, is written as
        /// "ConversationTopic".
        /// </summary>
        static internal string ParseStandardGroupByPropertyPath(StandardGroupByPropertyPath path)
        {
            //currently the only standard path is conversation topic
            return "ConversationTopic";
        }

        /// <summary>
        /// Only "Default" and "Anonymous" are recognised; other text gives StandardUser.None.
        /// </summary>
        static internal StandardUser ParseStandardUser(string user)
        {
            StandardUser result = StandardUser.None;

            switch (user)
            {
                case "Default":
                    result = StandardUser.Default;
                    break;
                case "Anonymous":
                    result = StandardUser.Anonymous;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Writes Default and Anonymous by name; None and unlisted values become "None", which
        /// reads back as StandardUser.None.
        /// </summary>
        static internal string ParseStandardUser(StandardUser user)
        {
            string result = "None";

            switch (user)
            {
                case StandardUser.Default:
                    result = "Default";
                    break;
                case StandardUser.Anonymous:
                    result = "Anonymous";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Writes the status as numeric text rather than the member name. None and any other
        /// unlisted value are written as the word "None", not a digit; the reader matches only "0",
        /// "1", "3", "5" and "7", so "None" reads back as MeetingStatus.None.
        /// </summary>
        static internal string ParseMeetingStatus(MeetingStatus status)
        {
            string result = "None";

            switch (status)
            {
                case MeetingStatus.NonMeeting:
                    result = "0";
                    break;
                case MeetingStatus.Meeting:
                    result = "1";
                    break;
                case MeetingStatus.Received:
                    result = "3";
                    break;
                case MeetingStatus.CanceledOrganizer:
                    result = "5";
                    break;
                case MeetingStatus.Canceled:
                    result = "7";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Compares the numeric text exactly, so "01", " 1" or "1.0" are not recognised and give
        /// MeetingStatus.None. For example "5" gives CanceledOrganizer and "2" gives None.
        /// </summary>
        static internal MeetingStatus ParseMeetingStatus(string status)
        {
            MeetingStatus result = MeetingStatus.None;

            // String == compares ordinally and is false when status is null, so null skips every
            // branch and reaches the final else.
            if (status == "0")
            {
                result = MeetingStatus.NonMeeting;
            }
            else if (status == "1")
            {
                result = MeetingStatus.Meeting;
            }
            else if (status == "3")
            {
                result = MeetingStatus.Received;
            }
            else if (status == "5")
            {
                result = MeetingStatus.CanceledOrganizer;
            }
            else if (status == "7")
            {
                result = MeetingStatus.Canceled;
            }
            else
            {
                result = MeetingStatus.None;
            }

            return result;
        }

        /// <summary>
        /// The digits "1" to "5" map to Organized, Tentative, Accepted, Declined and NotResponded.
        /// "0", which the writer produces for None, and any other text reach the final else and
        /// give ResponseStatus.None.
        /// </summary>
        static internal ResponseStatus ParseResponseStatus(string status)
        {
            ResponseStatus result = ResponseStatus.None;

            if (status == "1")
            {
                result = ResponseStatus.Organized;
            }
            else if (status == "2")
            {
                result = ResponseStatus.Tentative;
            }
            else if (status == "3")
            {
                result = ResponseStatus.Accepted;
            }
            else if (status == "4")
            {
                result = ResponseStatus.Declined;
            }
            else if (status == "5")
            {
                result = ResponseStatus.NotResponded;
            }
            else
            {
                result = ResponseStatus.None;
            }

            return result;
        }

        /// <summary>
        /// Writer for the same codes. ResponseStatus.None and unlisted values become "0", so None
        /// round-trips through "0" even though the reader has no explicit case for that digit.
        /// </summary>
        static internal string ParseResponseStatus(ResponseStatus status)
        {
            string result = "0";

            switch (status)
            {
                case ResponseStatus.Organized:
                    result = "1";
                    break;
                case ResponseStatus.Tentative:
                    result = "2";
                    break;
                case ResponseStatus.Accepted:
                    result = "3";
                    break;
                case ResponseStatus.Declined:
                    result = "4";
                    break;
                case ResponseStatus.NotResponded:
                    result = "5";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Writes BusyStatus members by name, except OutOfOffice, which is written in the short
        /// form "OOF". None and unlisted values give "None".
        /// </summary>
        static internal string ParseBusyStatus(BusyStatus busyStatus)
        {
            string result = "None";

            switch (busyStatus)
            {
                case BusyStatus.Free:
                    result = "Free";
                    break;
                case BusyStatus.Tentative:
                    result = "Tentative";
                    break;
                case BusyStatus.Busy:
                    result = "Busy";
                    break;
                case BusyStatus.OutOfOffice:
                    result = "OOF";
                    break;
                case BusyStatus.WorkingElsewhere:
                    result = "WorkingElsewhere";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Reads "OOF" as OutOfOffice; the full member name "OutOfOffice" is not one of the cases
        /// and would give BusyStatus.None.
        /// </summary>
        static internal BusyStatus ParseBusyStatus(string busyStatus)
        {
            BusyStatus result = BusyStatus.None;

            switch (busyStatus)
            {
                case "Free":
                    result = BusyStatus.Free;
                    break;
                case "Tentative":
                    result = BusyStatus.Tentative;
                    break;
                case "Busy":
                    result = BusyStatus.Busy;
                    break;
                case "OOF":
                    result = BusyStatus.OutOfOffice;
                    break;
                case "WorkingElsewhere":
                    result = BusyStatus.WorkingElsewhere;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Uses the same naming as the busy-status reader, with "OOF" mapped to OutOfOffice, and
        /// adds "NoData"; anything else gives LegacyFreeBusy.None.
        /// </summary>
        static internal LegacyFreeBusy ParseLegacyFreeBusy(string freeBusy)
        {
            LegacyFreeBusy result = LegacyFreeBusy.None;

            switch (freeBusy)
            {
                case "Busy":
                    result = LegacyFreeBusy.Busy;
                    break;
                case "Free":
                    result = LegacyFreeBusy.Free;
                    break;
                case "NoData":
                    result = LegacyFreeBusy.NoData;
                    break;
                case "OOF":
                    result = LegacyFreeBusy.OutOfOffice;
                    break;
                case "Tentative":
                    result = LegacyFreeBusy.Tentative;
                    break;
                case "WorkingElsewhere":
                    result = LegacyFreeBusy.WorkingElsewhere;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Writes OutOfOffice as "OOF" so the reader maps it back; the other five members use their
        /// own names, and None or unlisted values become "None".
        /// </summary>
        static internal string ParseLegacyFreeBusy(LegacyFreeBusy freeBusy)
        {
            string result = "None";

            switch (freeBusy)
            {
                case LegacyFreeBusy.Busy:
                    result = "Busy";
                    break;
                case LegacyFreeBusy.Free:
                    result = "Free";
                    break;
                case LegacyFreeBusy.NoData:
                    result = "NoData";
                    break;
                case LegacyFreeBusy.OutOfOffice:
                    result = "OOF";
                    break;
                case LegacyFreeBusy.Tentative:
                    result = "Tentative";
                    break;
                case LegacyFreeBusy.WorkingElsewhere:
                    result = "WorkingElsewhere";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Four quality names are matched. "None" has no case of its own, so it and any unknown
        /// text fall back to SuggestionQuality.None.
        /// </summary>
        static internal SuggestionQuality ParseSuggestionQuality(string quality)
        {
            SuggestionQuality result = SuggestionQuality.None;

            switch (quality)
            {
                case "Excellent":
                    result = SuggestionQuality.Excellent;
                    break;
                case "Fair":
                    result = SuggestionQuality.Fair;
                    break;
                case "Good":
                    result = SuggestionQuality.Good;
                    break;
                case "Poor":
                    result = SuggestionQuality.Poor;
                    break;
            }

            return result;
        }

        /// <summary>
        /// The explicit None case gives the same text as the fallback, and each listed member
        /// round-trips with the reader.
        /// </summary>
        static internal string ParseSuggestionQuality(SuggestionQuality quality)
        {
            string result = "None";

            switch (quality)
            {
                case SuggestionQuality.Excellent:
                    result = "Excellent";
                    break;
                case SuggestionQuality.Fair:
                    result = "Fair";
                    break;
                case SuggestionQuality.Good:
                    result = "Good";
                    break;
                case SuggestionQuality.Poor:
                    result = "Poor";
                    break;
                case SuggestionQuality.None:
                    result = "None";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Only "Period" changes the result; "Group", null and any other text all give
        /// TransitionTarget.Group.
        /// </summary>
        static internal TransitionTarget ParseTransitionTarget(string target)
        {
            TransitionTarget result = TransitionTarget.Group;

            switch (target)
            {
                case "Group":
                    result = TransitionTarget.Group;
                    break;
                case "Period":
                    result = TransitionTarget.Period;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Writes "Group" or "Period"; "Group" is also used for any unlisted value, in line with
        /// the reader's fallback.
        /// </summary>
        static internal string ParseTransitionTarget(TransitionTarget target)
        {
            string result = "Group";

            switch (target)
            {
                case TransitionTarget.Group:
                    result = "Group";
                    break;
                case TransitionTarget.Period:
                    result = "Period";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Five view names by exact match; any other text, including null, gives
        /// FreeBusyViewType.None.
        /// </summary>
        static internal FreeBusyViewType ParseFreeBusyViewType(string type)
        {
            FreeBusyViewType result = FreeBusyViewType.None;

            switch (type)
            {
                case "Detailed":
                    result = FreeBusyViewType.Detailed;
                    break;
                case "DetailedMerged":
                    result = FreeBusyViewType.DetailedMerged;
                    break;
                case "FreeBusy":
                    result = FreeBusyViewType.FreeBusy;
                    break;
                case "FreeBusyMerged":
                    result = FreeBusyViewType.FreeBusyMerged;
                    break;
                case "MergedOnly":
                    result = FreeBusyViewType.MergedOnly;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Writes the five view names. None and unlisted values become "None", which the reader
        /// does not list and so reads back as None.
        /// </summary>
        static internal string ParseFreeBusyViewType(FreeBusyViewType type)
        {
            string result = "None";

            switch (type)
            {
                case FreeBusyViewType.Detailed:
                    result = "Detailed";
                    break;
                case FreeBusyViewType.DetailedMerged:
                    result = "DetailedMerged";
                    break;
                case FreeBusyViewType.FreeBusy:
                    result = "FreeBusy";
                    break;
                case FreeBusyViewType.FreeBusyMerged:
                    result = "FreeBusyMerged";
                    break;
                case FreeBusyViewType.MergedOnly:
                    result = "MergedOnly";
                    break;
            }

            return result;
        }

        /// <summary>
        /// The fallback is Position.Other. The text "Other" has no case of its own but reaches
        /// Other through that fallback, as do null and unknown text.
        /// </summary>
        static internal Position ParsePosition(string position)
        {
            Position result = Position.Other;

            switch (position)
            {
                case "LatestReply":
                    result = Position.LatestReply;
                    break;
                case "Subject":
                    result = Position.Subject;
                    break;
                case "Signature":
                    result = Position.Signature;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Writes each of the four positions by name; unlisted values also become "Other", which
        /// the reader maps to Other.
        /// </summary>
        static internal string ParsePosition(Position position)
        {
            string result = "Other";

            switch (position)
            {
                case Position.LatestReply:
                    result = "LatestReply";
                    break;
                case Position.Subject:
                    result = "Subject";
                    break;
                case Position.Signature:
                    result = "Signature";
                    break;
                case Position.Other:
                    result = "Other";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Business, Home and Other are matched by exact name; "None", null and anything else give
        /// SelectedMailingAddress.None.
        /// </summary>
        static internal SelectedMailingAddress ParseSelectedMailingAddress(string address)
        {
            SelectedMailingAddress result = SelectedMailingAddress.None;

            switch (address)
            {
                case "Business":
                    result = SelectedMailingAddress.Business;
                    break;
                case "Home":
                    result = SelectedMailingAddress.Home;
                    break;
                case "Other":
                    result = SelectedMailingAddress.Other;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Each member, None included, is written under its own name; "None" reads back through the
        /// reader's fallback.
        /// </summary>
        static internal string ParseSelectedMailingAddress(SelectedMailingAddress address)
        {
            string result = "None";

            switch (address)
            {
                case SelectedMailingAddress.Business:
                    result = "Business";
                    break;
                case SelectedMailingAddress.Home:
                    result = "Home";
                    break;
                case SelectedMailingAddress.Other:
                    result = "Other";
                    break;
                case SelectedMailingAddress.None:
                    result = "None";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Defaults to End, so only the exact text "Beginning" selects the start; "beginning" in
        /// lower case, null or empty text is read as End.
        /// </summary>
        static internal IndexBasePoint ParseIndexBasePoint(string point)
        {
            IndexBasePoint result = IndexBasePoint.End;

            switch (point)
            {
                case "Beginning":
                    result = IndexBasePoint.Beginning;
                    break;
                case "End":
                    result = IndexBasePoint.End;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Writes "Beginning" or "End"; any other value falls back to "End", matching the reader.
        /// </summary>
        static internal string ParseIndexBasePoint(IndexBasePoint point)
        {
            string result = "End";

            switch (point)
            {
                case IndexBasePoint.Beginning:
                    result = "Beginning";
                    break;
                case IndexBasePoint.End:
                    result = "End";
                    break;
            }

            return result;
        }

        /// <summary>
        /// The numeric text "102", "103" and "104" selects the three verbs. The checks are separate
        /// ifs rather than else-if, but one string can equal at most one literal, so the result is
        /// the same. Anything else, including the "0" the writer emits, gives
        /// LastVerbExecuted.None.
        /// </summary>
        static internal LastVerbExecuted ParseLastVerbExecuted(string verb)
        {
            LastVerbExecuted result = LastVerbExecuted.None;

            if (verb == "102")
            {
                result = LastVerbExecuted.ReplyToSender;
            }
            if (verb == "103")
            {
                result = LastVerbExecuted.ReplyToAll;
            }
            if (verb == "104")
            {
                result = LastVerbExecuted.Forward;
            }

            return result;
        }

        /// <summary>
        /// Writes the numeric codes the reader expects; None and any unlisted value become "0",
        /// which reads back as None.
        /// </summary>
        static internal string ParseLastVerbExecuted(LastVerbExecuted verb)
        {
            string result = "0";

            switch (verb)
            {
                case LastVerbExecuted.ReplyToSender:
                    result = "102";
                    break;
                case LastVerbExecuted.ReplyToAll:
                    result = "103";
                    break;
                case LastVerbExecuted.Forward:
                    result = "104";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Public reader; "All" and "Known" are recognised, and the default branch turns every
        /// other string, null included, into ExternalAudience.None.
        /// </summary>
        static public ExternalAudience ParseExternalAudience(string audience)
        {
            ExternalAudience result = ExternalAudience.None;

            switch (audience)
            {
                case "All":
                    result = ExternalAudience.All;
                    break;
                case "Known":
                    result = ExternalAudience.Known;
                    break;
                default:
                    result = ExternalAudience.None;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Writes each of the three members under its own name; a value outside them keeps the
        /// initial "None".
        /// </summary>
        static public string ParseExternalAudience(ExternalAudience audience)
        {
            string result = "None";

            switch (audience)
            {
                case ExternalAudience.All:
                    result = "All";
                    break;
                case ExternalAudience.Known:
                    result = "Known";
                    break;
                case ExternalAudience.None:
                    result = "None";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Public reader whose fallback is Scheduled, so "Scheduled", unknown text and null all
        /// give OutOfOfficeState.Scheduled; only "Disabled" and "Enabled" are matched explicitly.
        /// </summary>
        static public OutOfOfficeState ParseOutOfOfficeState(string state)
        {
            OutOfOfficeState result = OutOfOfficeState.Scheduled;

            switch (state)
            {
                case "Disabled":
                    result = OutOfOfficeState.Disabled;
                    break;
                case "Enabled":
                    result = OutOfOfficeState.Enabled;
                    break;
                default:
                    result = OutOfOfficeState.Scheduled;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Writes Disabled and Enabled by name and everything else, Scheduled included, as
        /// "Scheduled" through the default branch.
        /// </summary>
        static public string ParseOutOfOfficeState(OutOfOfficeState state)
        {
            string result = "Scheduled";

            switch (state)
            {
                case OutOfOfficeState.Disabled:
                    result = "Disabled";
                    break;
                case OutOfOfficeState.Enabled:
                    result = "Enabled";
                    break;

                default:
                    result = "Scheduled";
                    break;
            }

            return result;
        }

        /// <summary>
        /// "ActiveDirectory" and "Store" are compared exactly with ==; null, empty or any other
        /// text gives ContactSource.None.
        /// </summary>
        static internal ContactSource ParseContactSource(string source)
        {
            ContactSource result = ContactSource.None;

            if (source == "ActiveDirectory")
            {
                result = ContactSource.ActiveDirectory;
            }
            else if (source == "Store")
            {
                result = ContactSource.Store;
            }

            return result;
        }

        /// <summary>
        /// The fallback string here is lowercase "none". The reader does not match it, so
        /// ContactSource.None still reads back as None through the reader's own fallback.
        /// </summary>
        static internal string ParseContactSource(ContactSource source)
        {
            string result = "none";

            switch (source)
            {
                case ContactSource.ActiveDirectory:
                    result = "ActiveDirectory";
                    break;
                case ContactSource.Store:
                    result = "Store";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Only the exact text "Maximum" gives Maximum; every other input, including null,
        /// "Minimum" and "maximum", gives Aggregate.Minimum.
        /// </summary>
        static internal Aggregate ParseAggregate(string aggregate)
        {
            Aggregate result = Aggregate.Minimum;

            if (aggregate == "Maximum")
            {
                result = Aggregate.Maximum;
            }

            return result;
        }

        /// <summary>
        /// Writes "Minimum" or "Maximum"; unlisted values use "Minimum", matching the reader's
        /// fallback.
        /// </summary>
        static internal string ParseAggregate(Aggregate aggregate)
        {
            string result = "Minimum";

            switch (aggregate)
            {
                case Aggregate.Minimum:
                    result = "Minimum";
                    break;
                case Aggregate.Maximum:
                    result = "Maximum";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Internal reader for "All" and "Owned"; anything else, including "None" and null, gives
        /// PermissionAction.None.
        /// </summary>
        static internal PermissionAction ParsePermissionAction(string action)
        {
            PermissionAction result = PermissionAction.None;

            switch (action)
            {
                case "All":
                    result = PermissionAction.All;
                    break;
                case "Owned":
                    result = PermissionAction.Owned;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Public writer; the explicit None case and the fallback both give "None", and each member
        /// round-trips with the reader.
        /// </summary>
        static public string ParsePermissionAction(PermissionAction action)
        {
            string result = "None";

            switch (action)
            {
                case PermissionAction.All:
                    result = "All";
                    break;
                case PermissionAction.Owned:
                    result = "Owned";
                    break;
                case PermissionAction.None:
                    result = "None";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Three read-access names are matched; "None", null and unknown text give
        /// CalendarPermissionReadAccess.None.
        /// </summary>
        static internal CalendarPermissionReadAccess ParseCalendarPermissionReadAccess(string access)
        {
            CalendarPermissionReadAccess result = CalendarPermissionReadAccess.None;

            switch (access)
            {
                case "FullDetails":
                    result = CalendarPermissionReadAccess.FullDetails;
                    break;
                case "TimeAndSubjectAndLocation":
                    result = CalendarPermissionReadAccess.TimeAndSubjectAndLocation;
                    break;
                case "TimeOnly":
                    result = CalendarPermissionReadAccess.TimeOnly;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Writes each listed access name; None and unlisted values both become "None", which reads
        /// back as None.
        /// </summary>
        static public string ParseCalendarPermissionReadAccess(CalendarPermissionReadAccess access)
        {
            string result = "None";

            switch (access)
            {
                case CalendarPermissionReadAccess.FullDetails:
                    result = "FullDetails";
                    break;
                case CalendarPermissionReadAccess.TimeAndSubjectAndLocation:
                    result = "TimeAndSubjectAndLocation";
                    break;
                case CalendarPermissionReadAccess.TimeOnly:
                    result = "TimeOnly";
                    break;
                case CalendarPermissionReadAccess.None:
                    result = "None";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Only "FullDetails" is recognised. Every other string, including "TimeOnly", which the
        /// calendar variant above accepts, gives PermissionReadAccess.None.
        /// </summary>
        static internal PermissionReadAccess ParsePermissionReadAccess(string access)
        {
            PermissionReadAccess result = PermissionReadAccess.None;

            switch (access)
            {
                case "FullDetails":
                    result = PermissionReadAccess.FullDetails;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Writes "FullDetails" for FullDetails and "None" for None or any unlisted value; both
        /// round-trip with the reader.
        /// </summary>
        static internal string ParsePermissionReadAccess(PermissionReadAccess access)
        {
            string result = "None";

            switch (access)
            {
                case PermissionReadAccess.FullDetails:
                    result = "FullDetails";
                    break;
                case PermissionReadAccess.None:
                    result = "None";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Reads call states with an if-else chain. "Transferring" has no branch of its own and is
        /// reached only through the fallback, so unknown or null text is also reported as
        /// CallState.Transferring.
        /// </summary>
        static internal UnifiedMessaging.CallState ParseCallState(string state)
        {
            UnifiedMessaging.CallState result = UnifiedMessaging.CallState.Transferring;

            if (state == "Alerted")
            {
                result = UnifiedMessaging.CallState.Alerted;
            }
            else if (state == "Connected")
            {
                result = UnifiedMessaging.CallState.Connected;
            }
            else if (state == "Connecting")
            {
                result = UnifiedMessaging.CallState.Connecting;
            }
            else if (state == "Disconnected")
            {
                result = UnifiedMessaging.CallState.Disconnected;
            }
            else if (state == "Forwarding")
            {
                result = UnifiedMessaging.CallState.Forwarding;
            }
            else if (state == "Idle")
            {
                result = UnifiedMessaging.CallState.Idle;
            }
            else if (state == "Incoming")
            {
                result = UnifiedMessaging.CallState.Incoming;
            }

            return result;
        }

        /// <summary>
        /// Writes each of the eight states by name. The explicit Transferring branch repeats the
        /// initial value, so unlisted values also come out as "Transferring" and read back as
        /// Transferring.
        /// </summary>
        static internal string ParseCallState(UnifiedMessaging.CallState state)
        {
            string result = "Transferring";

            // Each branch tests a single member for equality, so the order of the branches does
            // not affect the result.
            if (state == UnifiedMessaging.CallState.Alerted)
            {
                result = "Alerted";
            }
            else if (state == UnifiedMessaging.CallState.Connected)
            {
                result = "Connected";
            }
            else if (state == UnifiedMessaging.CallState.Connecting)
            {
                result = "Connecting";
            }
            else if (state == UnifiedMessaging.CallState.Disconnected)
            {
                result = "Disconnected";
            }
            else if (state == UnifiedMessaging.CallState.Forwarding)
            {
                result = "Forwarding";
            }
            else if (state == UnifiedMessaging.CallState.Idle)
            {
                result = "Idle";
            }
            else if (state == UnifiedMessaging.CallState.Incoming)
            {
                result = "Incoming";
            }
            else if (state == UnifiedMessaging.CallState.Transferring)
            {
                result = "Transferring";
            }

            return result;
        }

        /// <summary>
        /// "NoAnswer", "Other" and "UserBusy" are matched; "None", null and any other text give
        /// EventCause.None.
        /// </summary>
        static internal UnifiedMessaging.EventCause ParseEventCause(string cause)
        {
            UnifiedMessaging.EventCause result = UnifiedMessaging.EventCause.None;

            if (cause == "NoAnswer")
            {
                result = UnifiedMessaging.EventCause.NoAnswer;
            }
            else if (cause == "Other")
            {
                result = UnifiedMessaging.EventCause.Other;
            }
            else if (cause == "UserBusy")
            {
                result = UnifiedMessaging.EventCause.UserBusy;
            }

            return result;
        }

        /// <summary>
        /// Writes the four causes by name; the None branch returns the same text as the fallback
        /// used for unlisted values.
        /// </summary>
        static internal string ParseEventCause(UnifiedMessaging.EventCause cause)
        {
            string result = "None";

            if (cause == UnifiedMessaging.EventCause.NoAnswer)
            {
                result = "NoAnswer";
            }
            else if (cause == UnifiedMessaging.EventCause.Other)
            {
                result = "Other";
            }
            else if (cause == UnifiedMessaging.EventCause.None)
            {
                result = "None";
            }
            else if (cause == UnifiedMessaging.EventCause.UserBusy)
            {
                result = "UserBusy";
            }

            return result;
        }

        /// <summary>
        /// The gender arrives as numeric text: "1" gives Female and "2" gives Male. "0", which the
        /// writer emits for None, and any other text give Gender.None.
        /// </summary>
        static internal Gender ParseGender(string gender)
        {
            Gender result = Gender.None;

            if (gender == "1")
            {
                result = Gender.Female;
            }
            else if (gender == "2")
            {
                result = Gender.Male;
            }

            return result;
        }

        /// <summary>
        /// Writes "1" for Female, "2" for Male and "0" for None or any other value, so every member
        /// round-trips with the reader.
        /// </summary>
        static internal string ParseGender(Gender gender)
        {
            string result = "0";

            if (gender == Gender.Female)
            {
                result = "1";
            }
            else if (gender == Gender.Male)
            {
                result = "2";
            }

            return result;
        }

        /// <summary>
        /// The text is a greeting name rather than the enum name: "NormalCustom" maps to Default
        /// and "OofCustom" to OutOfOffice. The fallback is also Default, so unknown or null text
        /// cannot be told apart from "NormalCustom".
        /// </summary>
        static internal UnifiedMessaging.GreetingType ParseGreetingType(string type)
        {
            UnifiedMessaging.GreetingType result = UnifiedMessaging.GreetingType.Default;

            if (type == "NormalCustom")
            {
                result = UnifiedMessaging.GreetingType.Default;
            }
            else if (type == "OofCustom")
            {
                result = UnifiedMessaging.GreetingType.OutOfOffice;
            }

            return result;
        }

        /// <summary>
        /// Writes "OofCustom" for OutOfOffice and "NormalCustom" for Default or any other value.
        /// </summary>
        static internal string ParseGreetingType(UnifiedMessaging.GreetingType type)
        {
            string result = "NormalCustom";

            if (type == UnifiedMessaging.GreetingType.Default)
            {
                result = "NormalCustom";
            }
            else if (type == UnifiedMessaging.GreetingType.OutOfOffice)
            {
                result = "OofCustom";
            }

            return result;
        }

        /// <summary>
        /// Public reader for request versions. The text has an underscore before a service-pack
        /// suffix ("Exchange2010_SP1") while the enum members do not (Exchange2010SP1), so
        /// "Exchange2010SP1" as text is not matched. Unknown or null text falls back to
        /// Exchange2007SP1, the same result as the explicit "Exchange2007_SP1" case.
        /// </summary>
        static public RequestServerVersion ParseRequestServerVersion(string version)
        {
            RequestServerVersion result = RequestServerVersion.Exchange2007SP1;

            switch (version)
            {
                case "Exchange2016":
                    result = RequestServerVersion.Exchange2016;
                    break;
                case "Exchange2013_SP1":
                    result = RequestServerVersion.Exchange2013SP1;
                    break;
                case "Exchange2013":
                    result = RequestServerVersion.Exchange2013;
                    break;
                case "Exchange2010":
                    result = RequestServerVersion.Exchange2010;
                    break;
                case "Exchange2010_SP1":
                    result = RequestServerVersion.Exchange2010SP1;
                    break;
                case "Exchange2010_SP2":
                    result = RequestServerVersion.Exchange2010SP2;
                    break;
                case "Exchange2007":
                    result = RequestServerVersion.Exchange2007;
                    break;
                case "Exchange2007_SP1":
                    result = RequestServerVersion.Exchange2007SP1;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Writes the underscore form the reader expects, so each listed member round-trips;
        /// unlisted values are written as "Exchange2007_SP1".
        /// </summary>
        static public string ParseRequestServerVersion(RequestServerVersion version)
        {
            string result = "Exchange2007_SP1";

            switch (version)
            {
                case RequestServerVersion.Exchange2016:
                    result = "Exchange2016";
                    break;
                case RequestServerVersion.Exchange2013SP1:
                    result = "Exchange2013_SP1";
                    break;
                case RequestServerVersion.Exchange2013:
                    result = "Exchange2013";
                    break;
                case RequestServerVersion.Exchange2010:
                    result = "Exchange2010";
                    break;
                case RequestServerVersion.Exchange2010SP1:
                    result = "Exchange2010_SP1";
                    break;
                case RequestServerVersion.Exchange2010SP2:
                    result = "Exchange2010_SP2";
                    break;
                case RequestServerVersion.Exchange2007:
                    result = "Exchange2007";
                    break;
                case RequestServerVersion.Exchange2007SP1:
                    result = "Exchange2007_SP1";
                    break;
            }

            return result;
        }
        
        /// <summary>
        /// The body type is matched case-sensitively, and HTML must be upper case: "HTML" gives
        /// BodyType.Html, while "Html" or "html" give BodyType.None. "Text" and "Best" match their
        /// member names.
        /// </summary>
        static internal BodyType ParseBodyType(string type)
        {
            BodyType result = BodyType.None;

            switch (type)
            {
                case "HTML":
                    result = BodyType.Html;
                    break;
                case "Text":
                    result = BodyType.Text;
                    break;
                case "Best":
                    result = BodyType.Best;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Writes Html as "HTML" so it reads back. BodyType.None and any unlisted value are written
        /// as "Text", so None becomes Text after a write followed by a read.
        /// </summary>
        static internal string ParseBodyType(BodyType type)
        {
            string result = "Text";

            switch (type)
            {
                case BodyType.Html:
                    result = "HTML";
                    break;
                case BodyType.Text:
                    result = "Text";
                    break;
                case BodyType.Best:
                    result = "Best";
                    break;
            }

            return result;
        }
    }
}
