/*
 * Models a calendar item in two directions. Parse fills the fields from a CalendarItem element in
 * a server reply, and ToCreateXml turns the fields back into the CalendarItem XML of a create
 * request. Parse steps one shared XmlTextReader through the element's children and matches each
 * child by local name and the types namespace. For nested conflicting and adjacent meetings it
 * builds new Appointment instances that read from the same reader. ToCreateXml reads these fields
 * and the ones inherited from Item, skips any field that still holds its unset marker, and appends
 * elements in a fixed order. Extended properties travel both ways: Parse copies the known ones
 * into typed fields and keeps all of them in the inherited list, and ToCreateXml writes typed
 * fields as new extended properties and then appends that whole list.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Adds the calendar fields to the common item state (ids, subject, body, categories,
    /// attachments, extended properties and more), which is used here unqualified and comes from
    /// Item.
    /// </summary>
    public class Appointment : Item
    {
        /// <summary>
        /// DateTime.MinValue marks a date as unset. ToCreateXml writes a date only when it compares
        /// greater than MinValue.
        /// </summary>
        DateTime reminderNextTime = DateTime.MinValue;
        /// <summary>
        /// The two wall-clock fields are assigned only by Parse and are never written by
        /// ToCreateXml, so they only carry information out of a reply.
        /// </summary>
        private DateTime startWallClock = DateTime.MinValue;
        private DateTime endWallClock = DateTime.MinValue;
        /// <summary>
        /// Null leaves UID out of the create XML. Any other value is escaped and written between
        /// the UID tags.
        /// </summary>
        private string uid = null;
        /// <summary>
        /// Filled from RecurrenceId in a reply. No setter and no branch in ToCreateXml touch it, so
        /// it stays DateTime.MinValue on items built in code.
        /// </summary>
        private DateTime recurrenceId = DateTime.MinValue;
        /// <summary>
        /// Same as recurrenceId: read from DateTimeStamp by Parse and never sent back.
        /// </summary>
        private DateTime dateTimeStamp = DateTime.MinValue;
        /// <summary>
        /// Written as Start. Whether it is sent as UTC with a Z suffix or as an offset-free
        /// wall-clock value depends on whether meetingTimeZone is null when ToCreateXml runs.
        /// </summary>
        private DateTime startTime = DateTime.MinValue;
        /// <summary>
        /// Written as End under the same format rule as startTime. Nothing here checks that it is
        /// later than startTime.
        /// </summary>
        private DateTime endTime = DateTime.MinValue;
        /// <summary>
        /// Filled from OriginalStart by Parse. It is exposed read-only and not written back.
        /// </summary>
        private DateTime originalStartTime = DateTime.MinValue;
        /// <summary>
        /// Only true is written. False leaves IsAllDayEvent out of the request instead of sending
        /// false.
        /// </summary>
        private bool isAllDayEvent = false;
        /// <summary>
        /// None is the unset marker. Any other value is turned into text by EnumUtil and written as
        /// LegacyFreeBusyStatus.
        /// </summary>
        private LegacyFreeBusy legacyFreeBusyStatus = LegacyFreeBusy.None;
        private string location = null;
        /// <summary>
        /// A free-text description kept as a plain string. It is escaped and written as When when
        /// it is not null.
        /// </summary>
        private string when = null;
        /// <summary>
        /// The four flags from here down are filled only by Parse and have getters only.
        /// ToCreateXml never writes them.
        /// </summary>
        private bool isMeeting = false;
        private bool isCancelled = false;
        private bool isRecurring = false;
        private bool meetingRequestWasSent = false;
        /// <summary>
        /// Unlike the flags above, this one is settable and is always written, as true or false.
        /// </summary>
        private bool isResponseRequested = false;
        /// <summary>
        /// InstanceType and MyResponse are read from CalendarItemType and MyResponseType. None
        /// remains when the reply has no such element or the element is empty.
        /// </summary>
        private InstanceType instanceType = InstanceType.None;
        private ResponseType myResponse = ResponseType.None;
        /// <summary>
        /// Built from the Organizer element by Mailbox's own reader. It is exposed read-only and
        /// not included in create XML.
        /// </summary>
        private Mailbox organizer = null;
        /// <summary>
        /// The attendee lists are created here and never replaced. The getters hand out these live
        /// lists, so callers add attendees by modifying them directly.
        /// </summary>
        private IList<Attendee> requiredAttendees = new List<Attendee>();
        private IList<Attendee> optionalAttendees = new List<Attendee>();
        private IList<Attendee> resources = new List<Attendee>();
        /// <summary>
        /// Both counts come straight from the reply's count elements. They are not derived from the
        /// conflictingMeetings and adjacentMeetings lists, so nothing in this class keeps a count
        /// equal to its list's Count.
        /// </summary>
        private int conflictingMeetingCount = 0;
        private int adjacentMeetingCount = 0;
        /// <summary>
        /// Declared as Item but filled only with Appointment instances by Parse.
        /// </summary>
        private IList<Item> conflictingMeetings = new List<Item>();
        private IList<Item> adjacentMeetings = new List<Item>();
        /// <summary>
        /// Duration and timeZone are kept as the raw text of their elements, with no parsing, and
        /// are read-only.
        /// </summary>
        private string duration = null;
        private string timeZone = null;
        /// <summary>
        /// Filled from AppointmentReplyTime, and sequenceNumber from AppointmentSequenceNumber.
        /// Neither is written back.
        /// </summary>
        private DateTime replyTime = DateTime.MinValue;
        private int sequenceNumber = 0;
        /// <summary>
        /// Filled only from the AppointmentState element of a server reply. It is never written
        /// back.
        /// </summary>
        private int state = 0;
        /// <summary>
        /// Settable and written through its ToString when not null. Parse replaces it whole from a
        /// Recurrence element.
        /// </summary>
        private Recurrence recurrence = null;
        /// <summary>
        /// First, last, modified and deleted occurrences are only read from a reply. The two lists
        /// start empty and grow as Parse meets matching children.
        /// </summary>
        private Occurrence firstOccurrence = null;
        private Occurrence lastOccurrence = null;
        private IList<Occurrence> modifiedOccurrences = new List<Occurrence>();
        private IList<DeletedOccurrence> deletedOccurrences = new List<DeletedOccurrence>();
        /// <summary>
        /// Besides being written itself, a non-null value switches Start, End and ReminderDueBy in
        /// ToCreateXml from UTC to offset-free local text.
        /// </summary>
        private TimeZone meetingTimeZone = null;
        /// <summary>
        /// The two time zone definitions are independent of meetingTimeZone and are written under
        /// the element names StartTimeZone and EndTimeZone.
        /// </summary>
        private TimeZoneDefinition startTimeZone = null;
        private TimeZoneDefinition endTimeZone = null;
        /// <summary>
        /// Only values above zero are sent, so zero doubles as the unset marker.
        /// </summary>
        private int conferenceType = 0;
        private bool allowNewTimeProposal = false;
        private bool isOnlineMeeting = false;
        private string meetingWorkspaceUrl = null;
        private string netShowUrl = null;
        /// <summary>
        /// Enhanced location and online meeting settings are complex members. Each writes its own
        /// XML through ToXml when it is not null.
        /// </summary>
        private EnhancedLocation enhancedLocation = null;
        private string joinOnlineMeetingUrl = null;
        private OnlineMeetingSettings onlineMeetingSettings = null;
        /// <summary>
        /// These three enums use None as unset. When set, they are sent as extended properties
        /// rather than plain elements, and Parse fills them back from the matching named
        /// properties.
        /// </summary>
        private BusyStatus busyStatus = BusyStatus.None;
        private MeetingStatus meetingStatus = MeetingStatus.None;
        private ResponseStatus responseStatus = ResponseStatus.None;
        /// <summary>
        /// Sent only when true, as an extended property with the literal value true.
        /// </summary>
        private bool isPrivate = false;
        /// <summary>
        /// Sent as extended properties whenever they are later than DateTime.MinValue, with the
        /// DateTime passed to ExtendedProperty as is.
        /// </summary>
        private DateTime commonStartTime = DateTime.MinValue;
        private DateTime commonEndTime = DateTime.MinValue;
        /// <summary>
        /// Both reminder flags follow the rule of isPrivate: only true is written.
        /// </summary>
        private bool reminderOverrideDefault = false;
        private bool reminderPlaySound = false;
        /// <summary>
        /// Null leaves the property out. Otherwise the text is escaped and then wrapped in an
        /// extended property.
        /// </summary>
        private string reminderSoundFile = null;
        /// <summary>
        /// -1 means no label. Zero is a real value and is written out.
        /// </summary>
        private int label = -1;
        /// <summary>
        /// The recurrence pattern text and its start and end dates are kept here as named-property
        /// values. They are separate from the recurrence object above.
        /// </summary>
        private string recurrencePattern = null;
        private DateTime recurrenceStart = DateTime.MinValue;
        private DateTime recurrenceEnd = DateTime.MinValue;
        /// <summary>
        /// Parse fills this from the PR_PRIORITY tagged property. ToCreateXml has no typed branch
        /// for priority, so on a parsed item the value goes back out only inside the
        /// extendedProperties list.
        /// </summary>
        private Priority priority = Priority.None;

        /// <summary>
        /// All fields keep their unset markers. A fresh item still produces ReminderIsSet and
        /// IsResponseRequested, because those two are written whatever their value.
        /// </summary>
        public Appointment()
        {

        }

        /// <summary>
        /// Only the subject is set. A null subject leaves Subject out of the XML, and ToString then
        /// falls back to the base text.
        /// </summary>
        public Appointment(string subject)
        {
            this.subject = subject;
        }

        /// <summary>
        /// The MIME content is written first in ToCreateXml, before ItemClass and Subject.
        /// </summary>
        public Appointment(MimeContent mimeContent)
        {
            this.mimeContent = mimeContent;
        }

        /// <summary>
        /// Used for server replies. The reader must be positioned at a CalendarItem element, as
        /// Parse expects.
        /// </summary>
        internal Appointment(System.Xml.XmlTextReader reader)
        {
            // Parse fills this instance in place. The same constructor reads each nested
            // CalendarItem inside ConflictingMeetings and AdjacentMeetings.
            Parse(reader);
        }

        /// <summary>
        /// Walks the reader forward one node at a time until the closing CalendarItem tag, or until
        /// a self-closing CalendarItem, and fills whichever field matches each child element.
        /// Elements it does not recognise are stepped over without error. The reader must already
        /// be positioned on or inside a CalendarItem element. Otherwise the loop only ends when the
        /// reader reaches a matching end tag, or when Read throws at the end of the stream.
        /// </summary>
        private void Parse(System.Xml.XmlTextReader reader)
        {
            // Each pass inspects the reader's current node. At most one branch matches, and the
            // end test at the bottom runs after every branch before the next Read.
            do
            {
                // IsStartElement calls MoveToContent, which steps past whitespace, comments and
                // processing instructions. By the time the end test below reads LocalName, the
                // reader therefore sits on a content node.
                if (reader.IsStartElement() && reader.LocalName == "ItemId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Complex children are handed to their own constructors with the shared
                    // reader. This loop resumes from wherever that constructor stops reading.
                    itemId = new ItemId(reader, "ItemId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "ParentFolderId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    parentId = new FolderId(reader, "ParentFolderId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "ItemClass" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // String values are stored exactly as ReadString returns them, with no
                    // trimming or empty check. An empty element therefore gives an empty string,
                    // not null.
                    itemClass = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "Subject" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Replaces any subject set earlier through the constructor, because Parse only
                    // runs after field initialisers and has no merge logic.
                    subject = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "MimeContent" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // MIME content is read by its own type. ToCreateXml later writes it first,
                    // ahead of ItemClass.
                    mimeContent = new MimeContent(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Sensitivity" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Enum, boolean and integer values are only parsed when the text is non-empty.
                    // An empty element leaves the field at its declared default instead of
                    // throwing from Parse.
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        sensitivity = EnumUtil.ParseSensitivity(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Body" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The body parsed here is what the PR_HTML branch below checks. If the Body
                    // element comes after that extended property in the reply, the branch sees
                    // whatever body was set before.
                    body = new Body(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Attachments" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The inner loop starts on the Attachments start tag itself. The first pass
                    // therefore tests the container, not a child, and the exit check can fire at
                    // once for a self-closing element.
                    do
                    {
                        if (reader.IsStartElement() && reader.LocalName == "FileAttachment" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // File and item attachments share the inherited attachments list in
                            // document order. Any other child element is passed over by the Read
                            // at the bottom.
                            FileAttachmentInfo attachment = new FileAttachmentInfo(reader);
                            attachments.Add(attachment);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "ItemAttachment" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            ItemAttachmentInfo attachment = new ItemAttachmentInfo(reader);
                            attachments.Add(attachment);
                        }

                        // The container check also accepts IsEmptyElement. An empty Attachments
                        // element is therefore left at once instead of reading past it into
                        // sibling elements.
                        if (reader.LocalName == "Attachments" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement == true))
                        {
                            break;
                        }

                        // Steps one node inside the container. Text and whitespace nodes match
                        // neither branch nor the exit test and are skipped here.
                        reader.Read();
                    } while (true);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Size" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        // Int32.Parse uses the current culture and throws on non-numeric text.
                        // That includes values above Int32.MaxValue, so a malformed reply stops
                        // the whole parse.
                        size = Int32.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Categories" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Categories are appended to the inherited list without clearing it first, so
                    // parsing into an item that already has categories keeps both sets.
                    do
                    {
                        if (reader.IsStartElement() && reader.LocalName == "String" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // Each String child's text is taken whole. A category containing
                            // markup arrives already unescaped by the reader.
                            string value = reader.ReadString();

                            categories.Add(value);
                        }

                        // Same container exit rule as for attachments. Each String child is added
                        // as read, so duplicate and empty category names are kept.
                        if (reader.LocalName == "Categories" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement == true))
                        {
                            break;
                        }

                        reader.Read();
                    } while (true);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Importance" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        importance = EnumUtil.ParseImportance(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "DateTimeCreated" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();
                    // Date elements are passed to Util.ParseDateTime without the empty-text guard
                    // used for the other value types.
                    createdTime = Util.ParseDateTime(value);
                }
                else if (reader.IsStartElement() && reader.LocalName == "HasAttachments" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        // Boolean.Parse accepts only "true" or "false", ignoring case and
                        // surrounding white space. Any other text throws.
                        hasAttachments = Boolean.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Culture" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Kept as the raw culture name. ToCreateXml does not write culture back.
                    culture = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReminderDueBy" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();
                    // ReminderDueBy is later written as UTC or as offset-free text, depending on
                    // meetingTimeZone, like Start and End.
                    reminderDueBy = Util.ParseDateTime(value);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReminderIsSet" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        reminderIsSet = Boolean.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReminderMinutesBeforeStart" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        // A negative value read here would be dropped by ToCreateXml, which writes
                        // ReminderMinutesBeforeStart only when it is zero or more.
                        reminderMinutesBeforeStart = Int32.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReminderNextTime" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();
                    // Stored for the ReminderNextTime property. ToCreateXml always sends it
                    // converted to UTC.
                    reminderNextTime = Util.ParseDateTime(value);
                }
                else if (reader.IsStartElement() && reader.LocalName == "StartWallClock" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();
                    startWallClock = Util.ParseDateTime(value);
                }
                else if (reader.IsStartElement() && reader.LocalName == "EndWallClock" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();
                    endWallClock = Util.ParseDateTime(value);
                }
                else if (reader.IsStartElement() && reader.LocalName == "UID" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // UID is stored unescaped. ToCreateXml escapes it again when writing, so the
                    // round trip keeps the text the same.
                    uid = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "RecurrenceId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();
                    recurrenceId = Util.ParseDateTime(value);
                }
                else if (reader.IsStartElement() && reader.LocalName == "DateTimeStamp" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();
                    dateTimeStamp = Util.ParseDateTime(value);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Start" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();
                    // Kept as returned by Util.ParseDateTime. ToCreateXml calls ToUniversalTime on
                    // it when no meeting time zone is set, so the value's DateTimeKind decides
                    // whether any shift happens.
                    startTime = Util.ParseDateTime(value);
                }
                else if (reader.IsStartElement() && reader.LocalName == "End" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();
                    endTime = Util.ParseDateTime(value);
                }
                else if (reader.IsStartElement() && reader.LocalName == "OriginalStart" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();
                    originalStartTime = Util.ParseDateTime(value);
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsAllDayEvent" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        // Throws FormatException for text other than true or false. For example,
                        // "1" would stop the whole parse.
                        isAllDayEvent = Boolean.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "LegacyFreeBusyStatus" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        // Empty text keeps None, which means ToCreateXml will not send
                        // LegacyFreeBusyStatus for this item.
                        legacyFreeBusyStatus = EnumUtil.ParseLegacyFreeBusy(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Location" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Location text is stored unescaped. ToCreateXml escapes it again on output.
                    location = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "When" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    when = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsMeeting" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        // IsMeeting and the flags that follow have no setter, so this branch is
                        // the only way they become true.
                        isMeeting = Boolean.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsCancelled" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        isCancelled = Boolean.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsRecurring" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        isRecurring = Boolean.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "MeetingRequestWasSent" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        meetingRequestWasSent = Boolean.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsResponseRequested" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        isResponseRequested = Boolean.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "CalendarItemType" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        // Empty text keeps InstanceType.None. Other text goes through EnumUtil,
                        // whose handling of unknown values lives there.
                        instanceType = EnumUtil.ParseInstanceType(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "MyResponseType" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        myResponse = EnumUtil.ParseResponseType(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Organizer" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Organizer is read by Mailbox from the shared reader and is never serialised
                    // by ToCreateXml.
                    organizer = new Mailbox(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "RequiredAttendees" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Attendee containers use the same loop shape as Attachments, starting on the
                    // container's own start tag.
                    do
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Attendee" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // Attendee reads its own subtree. The loop continues from where that
                            // constructor leaves the reader, still inside RequiredAttendees.
                            Attendee attendee = new Attendee(reader);
                            requiredAttendees.Add(attendee);
                        }

                        // Leaves the attendee loop at the container's end tag, or at once when the
                        // container is self-closing. Attendees are appended in document order, so
                        // repeated parsing into the same instance would accumulate entries.
                        if (reader.LocalName == "RequiredAttendees" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement == true))
                        {
                            break;
                        }

                        reader.Read();
                    } while (true);
                }
                else if (reader.IsStartElement() && reader.LocalName == "OptionalAttendees" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    do
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Attendee" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // Attendees under OptionalAttendees go only to optionalAttendees, even
                            // though the child element name is the same Attendee.
                            Attendee attendee = new Attendee(reader);
                            optionalAttendees.Add(attendee);
                        }

                        // Same exit rule as RequiredAttendees. Optional attendees go to their own
                        // list.
                        if (reader.LocalName == "OptionalAttendees" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement == true))
                        {
                            break;
                        }

                        reader.Read();
                    } while (true);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Resources" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    do
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Attendee" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // Resources are Attendee objects too, told apart from people only by
                            // the list they land in.
                            Attendee attendee = new Attendee(reader);
                            resources.Add(attendee);
                        }

                        // Same exit rule. Resource attendees are kept separate from required and
                        // optional ones.
                        if (reader.LocalName == "Resources" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement == true))
                        {
                            break;
                        }

                        reader.Read();
                    } while (true);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ConflictingMeetings" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // ConflictingMeetings holds full CalendarItem children. Each one is read by a
                    // new Appointment running this same Parse.
                    do
                    {
                        if (reader.IsStartElement() && reader.LocalName == "CalendarItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // A nested CalendarItem is parsed recursively by a second Appointment.
                            // That inner Parse stops on the nested item's closing tag, so this
                            // outer loop resumes just past it. The break test then still finds the
                            // ConflictingMeetings boundary.
                            Appointment appointment = new Appointment(reader);
                            // The nested Appointment is complete when added, with its own
                            // attendees, extended properties and any deeper nested meetings.
                            conflictingMeetings.Add(appointment);
                        }

                        if (reader.LocalName == "ConflictingMeetings" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement == true))
                        {
                            break;
                        }

                        reader.Read();
                    } while (true);
                }
                else if (reader.IsStartElement() && reader.LocalName == "AdjacentMeetings" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    do
                    {
                        if (reader.IsStartElement() && reader.LocalName == "CalendarItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // Same recursive parse as for conflicting meetings. Each adjacent
                            // meeting is stored as a full Appointment, although the list is typed
                            // as Item.
                            Appointment appointment = new Appointment(reader);
                            // Adjacent meetings are read exactly like conflicting ones and kept in
                            // document order.
                            adjacentMeetings.Add(appointment);
                        }

                        if (reader.LocalName == "AdjacentMeetings" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement == true))
                        {
                            break;
                        }

                        reader.Read();
                    } while (true);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ConflictingMeetingCount" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        // Throws on non-numeric text. The count is stored as given and is not
                        // checked against the ConflictingMeetings list.
                        conflictingMeetingCount = Int32.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "AdjacentMeetingCount" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        adjacentMeetingCount = Int32.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Duration" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Duration is kept as raw text and not converted to a TimeSpan.
                    duration = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "TimeZone" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // This string is unrelated to meetingTimeZone. Reading it does not change how
                    // ToCreateXml formats dates.
                    timeZone = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "AppointmentReplyTime" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();
                    // Reply time is exposed read-only and never written back.
                    replyTime = Util.ParseDateTime(value);
                }
                else if (reader.IsStartElement() && reader.LocalName == "AppointmentSequenceNumber" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        // The sequence number is read-only here and never sent in create XML.
                        sequenceNumber = Int32.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "AppointmentState" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        state = Int32.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Recurrence" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Recurrence reads its own element. ToCreateXml later writes it back through
                    // Recurrence.ToString.
                    recurrence = new Recurrence(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "FirstOccurrence" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The element name is passed along because Occurrence is used here under three
                    // different names: FirstOccurrence, LastOccurrence and Occurrence.
                    firstOccurrence = new Occurrence(reader, "FirstOccurrence");
                }
                else if (reader.IsStartElement() && reader.LocalName == "LastOccurrence" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Same Occurrence type as the first occurrence. Only the element name passed
                    // to it differs.
                    lastOccurrence = new Occurrence(reader, "LastOccurrence");
                }
                else if (reader.IsStartElement() && reader.LocalName == "ModifiedOccurrences" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    do
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Occurrence" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // Each modified occurrence is read by the shared Occurrence reader and
                            // appended in document order.
                            Occurrence occurrence = new Occurrence(reader, "Occurrence");
                            modifiedOccurrences.Add(occurrence);
                        }

                        // Same exit rule. Only Occurrence children are collected, and each reads
                        // its own element name.
                        if (reader.LocalName == "ModifiedOccurrences" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement == true))
                        {
                            break;
                        }

                        reader.Read();
                    } while (true);
                }
                else if (reader.IsStartElement() && reader.LocalName == "DeletedOccurrences" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    do
                    {
                        if (reader.IsStartElement() && reader.LocalName == "DeletedOccurrence" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // Deleted occurrences use their own type, which takes no element name.
                            DeletedOccurrence occurrence = new DeletedOccurrence(reader);
                            deletedOccurrences.Add(occurrence);
                        }

                        // Same exit rule for deleted occurrences.
                        if (reader.LocalName == "DeletedOccurrences" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement == true))
                        {
                            break;
                        }

                        reader.Read();
                    } while (true);
                }
                else if (reader.IsStartElement() && reader.LocalName == "MeetingTimeZone" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Parsing a MeetingTimeZone also switches a later ToCreateXml on this instance
                    // to offset-free Start, End and ReminderDueBy values.
                    meetingTimeZone = new TimeZone(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "StartTimeZone" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // StartTimeZone and EndTimeZone share TimeZoneDefinition and are told apart
                    // only by the name passed in.
                    startTimeZone = new TimeZoneDefinition(reader, "StartTimeZone");
                }
                else if (reader.IsStartElement() && reader.LocalName == "EndTimeZone" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    endTimeZone = new TimeZoneDefinition(reader, "EndTimeZone");
                }
                else if (reader.IsStartElement() && reader.LocalName == "ConferenceType" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        // Parsed as Int32. A value of zero or less is read but not sent again by
                        // ToCreateXml.
                        conferenceType = Int32.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "AllowNewTimeProposal" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        // AllowNewTimeProposal and IsOnlineMeeting are settable, and only a true
                        // value is written back.
                        allowNewTimeProposal = Boolean.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsOnlineMeeting" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        isOnlineMeeting = Boolean.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "MeetingWorkspaceUrl" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    meetingWorkspaceUrl = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "NetShowUrl" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    netShowUrl = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "EnhancedLocation" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // EnhancedLocation reads its own subtree. ToCreateXml writes it back through
                    // its ToXml.
                    enhancedLocation = new EnhancedLocation(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "JoinOnlineMeetingUrl" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    joinOnlineMeetingUrl = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "OnlineMeetingSettings" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    onlineMeetingSettings = new OnlineMeetingSettings(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsAssociated" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        // IsAssociated is an inherited flag that is read here. ToCreateXml does
                        // not write it.
                        isAssociated = Boolean.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "WebClientEditFormQueryString" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    webClientEditFormQueryString = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "WebClientReadFormQueryString" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    webClientReadFormQueryString = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ConversationId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // ConversationId reuses the ItemId type under a different element name.
                    conversationId = new ItemId(reader, "ConversationId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "StoreEntryId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    storeEntryId = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "UniqueBody" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // UniqueBody and TextBody reuse Body with an element name, while the main Body
                    // element uses the constructor without one.
                    uniqueBody = new Body(reader, "UniqueBody");
                }
                else if (reader.IsStartElement() && reader.LocalName == "EffectiveRights" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Effective rights are read-only state from the reply and are never serialised
                    // by this class.
                    effectiveRights = new EffectiveRights(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "LastModifiedName" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    lastModifierName = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "LastModifiedTime" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();
                    // Last modified time is taken from the reply only.
                    lastModifiedTime = Util.ParseDateTime(value);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Flag" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    flag = new Flag(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "InstanceKey" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    instanceKey = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "PolicyTag" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The PolicyTag element fills retentionTag, and ToCreateXml writes it back
                    // under the name PolicyTag.
                    retentionTag = new RetentionTag(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ArchiveTag" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // ArchiveTag uses the same RetentionTag type, written back under the name
                    // ArchiveTag.
                    archiveTag = new RetentionTag(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "RetentionDate" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();
                    // Written again by ToCreateXml, always in UTC.
                    retentionDate = Util.ParseDateTime(value);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Preview" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    preview = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "NextPredictedAction" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        // NextPredictedAction and GroupingAction are both parsed by the same
                        // EnumUtil method into the same enum type.
                        nextPredictedAction = EnumUtil.ParsePredictedMessageAction(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "GroupingAction" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        groupingAction = EnumUtil.ParsePredictedMessageAction(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "BlockStatus" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        // BlockStatus and HasBlockedImages are read-only flags from the reply.
                        blockStatus = Boolean.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "HasBlockedImages" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        hasBlockedImages = Boolean.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "TextBody" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    textBody = new Body(reader, "TextBody");
                }
                else if (reader.IsStartElement() && reader.LocalName == "IconIndex" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        // Icon index is read through EnumUtil. Empty text keeps the inherited
                        // default.
                        iconIndex = EnumUtil.ParseIconIndex(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "EntityExtractionResult" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Entity extraction results are read by their own type and never written back.
                    entityExtractionResult = new EntityExtractionResult(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ExtendedProperty" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Every extended property is parsed in full first, and is kept in
                    // extendedProperties even when one of the branches below also copies its value
                    // into a typed field.
                    ExtendedProperty property = new ExtendedProperty(reader);

                    // Tagged properties are recognised by both tag and type. A property with a
                    // matching tag but a different type is only kept in the generic list.
                    if (property.PropertyPath is PropertyTag)
                    {
                        // Each tagged branch below compares both Tag and Type against the
                        // MapiPropertyTag constant.
                        PropertyTag propertyTag = (PropertyTag)property.PropertyPath;

                        if (propertyTag.Tag == MapiPropertyTag.PR_DISPLAY_NAME.Tag && propertyTag.Type == MapiPropertyTag.PR_DISPLAY_NAME.Type)
                        {
                            // Display name, entry id and search key keep the raw property text.
                            // Only displayName is written back as a typed property.
                            displayName = property.Value;
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_ENTRYID.Tag && propertyTag.Type == MapiPropertyTag.PR_ENTRYID.Type)
                        {
                            entryId = property.Value;
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_SEARCH_KEY.Tag && propertyTag.Type == MapiPropertyTag.PR_SEARCH_KEY.Type)
                        {
                            // searchKey is stored as text and is not decoded.
                            searchKey = property.Value;
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_HTML.Tag && propertyTag.Type == MapiPropertyTag.PR_HTML.Type)
                        {
                            // When the body already arrived as HTML, its text is reused and the
                            // property value is not decoded. Otherwise the value is treated as
                            // base64 and decoded as UTF-8. Example: a 12-character base64 value
                            // decodes to 9 bytes before the UTF-8 conversion.
                            if (body != null && body.Type == BodyType.HTML)
                            {
                                bodyHtmlText = body.Text;
                            }
                            else
                            {
                                string html = property.Value;

                                // An empty or missing value leaves bodyHtmlText untouched.
                                // Convert.FromBase64String throws FormatException on text that is
                                // not valid base64.
                                if (html != null && html.Length > 0)
                                {
                                    byte[] buffer = Convert.FromBase64String(html);
                                    bodyHtmlText = Encoding.UTF8.GetString(buffer, 0, buffer.Length);
                                }
                            }
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_BODY.Tag && propertyTag.Type == MapiPropertyTag.PR_BODY.Type)
                        {
                            // The plain-text body is taken as given, with no decoding, unlike the
                            // PR_HTML value above.
                            bodyPlainText = property.Value;
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_COMMENT.Tag && propertyTag.Type == MapiPropertyTag.PR_COMMENT.Type)
                        {
                            comment = property.Value;
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_PRIORITY.Tag && propertyTag.Type == MapiPropertyTag.PR_PRIORITY.Type)
                        {
                            if (property.Value != null && property.Value.Length > 0)
                            {
                                // An empty value leaves Priority at None. Non-empty text goes
                                // through EnumUtil.ParsePriority.
                                priority = EnumUtil.ParsePriority(property.Value);
                            }
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_RTF_COMPRESSED.Tag && propertyTag.Type == MapiPropertyTag.PR_RTF_COMPRESSED.Type)
                        {
                            // The variable name html here simply holds the base64 text of the
                            // compressed RTF property.
                            string html = property.Value;

                            if (html != null && html.Length > 0)
                            {
                                // The decoded bytes are stored as given. ToCreateXml re-encodes
                                // them to base64 when writing.
                                rtfCompressed = Convert.FromBase64String(html);
                            }
                        }
                    }
                    else if (property.PropertyPath is PropertyId)
                    {
                        // Named properties are matched on id, property set and type together. The
                        // same id in another set, or with another type, falls through and is only
                        // kept in the generic list.
                        PropertyId propertyId = (PropertyId)property.PropertyPath;

                        // Id 34054 in the Common set with Boolean type fills isPrivate.
                        // ToCreateXml writes isPrivate back through
                        // AppointmentPropertyPath.IsPrivate.
                        if (propertyId.Id == 34054 && propertyId.Set == StandardPropertySet.Common && propertyId.Type == MapiPropertyType.Boolean)
                        {
                            if (property.Value != null && property.Value.Length > 0)
                            {
                                isPrivate = Boolean.Parse(property.Value);
                            }
                        }
                        else if (propertyId.Id == 33285 && propertyId.Set == StandardPropertySet.Appointment && propertyId.Type == MapiPropertyType.Integer)
                        {
                            if (property.Value != null && property.Value.Length > 0)
                            {
                                // Id 33285 in the Appointment set with Integer type fills
                                // busyStatus through EnumUtil. The value is the property's text,
                                // not an element.
                                busyStatus = EnumUtil.ParseBusyStatus(property.Value);
                            }
                        }
                        else if (propertyId.Id == 33304 && propertyId.Set == StandardPropertySet.Appointment && propertyId.Type == MapiPropertyType.Integer)
                        {
                            if (property.Value != null && property.Value.Length > 0)
                            {
                                // Ids 33304 and 33303 in the Appointment set fill responseStatus
                                // and meetingStatus. Each needs the Integer type to match.
                                responseStatus = EnumUtil.ParseResponseStatus(property.Value);
                            }
                        }
                        else if (propertyId.Id == 33303 && propertyId.Set == StandardPropertySet.Appointment && propertyId.Type == MapiPropertyType.Integer)
                        {
                            if (property.Value != null && property.Value.Length > 0)
                            {
                                meetingStatus = EnumUtil.ParseMeetingStatus(property.Value);
                            }
                        }
                        else if (propertyId.Id == 34070 && propertyId.Set == StandardPropertySet.Common && propertyId.Type == MapiPropertyType.SystemTime)
                        {
                            // Date-valued named properties are parsed the same way as the date
                            // elements above, with no empty-text guard.
                            commonStartTime = Util.ParseDateTime(property.Value);
                        }
                        else if (propertyId.Id == 34071 && propertyId.Set == StandardPropertySet.Common && propertyId.Type == MapiPropertyType.SystemTime)
                        {
                            // Same parse as commonStartTime, with no empty-text guard before
                            // Util.ParseDateTime.
                            commonEndTime = Util.ParseDateTime(property.Value);
                        }
                        else if (propertyId.Id == 34076 && propertyId.Set == StandardPropertySet.Common && propertyId.Type == MapiPropertyType.Boolean)
                        {
                            if (property.Value != null && property.Value.Length > 0)
                            {
                                // The two reminder flags come from ids 34076 and 34078 in the
                                // Common set and must be typed Boolean.
                                reminderOverrideDefault = Boolean.Parse(property.Value);
                            }
                        }
                        else if (propertyId.Id == 34078 && propertyId.Set == StandardPropertySet.Common && propertyId.Type == MapiPropertyType.Boolean)
                        {
                            if (property.Value != null && property.Value.Length > 0)
                            {
                                reminderPlaySound = Boolean.Parse(property.Value);
                            }
                        }
                        else if (propertyId.Id == 34079 && propertyId.Set == StandardPropertySet.Common && propertyId.Type == MapiPropertyType.String)
                        {
                            // Taken as raw text. ToCreateXml escapes it before wrapping it back
                            // into an extended property.
                            reminderSoundFile = property.Value;
                        }
                        else if (propertyId.Id == 33300 && propertyId.Set == StandardPropertySet.Appointment && propertyId.Type == MapiPropertyType.Integer)
                        {
                            if (property.Value != null && property.Value.Length > 0)
                            {
                                // Label is parsed to an int. A parsed value of -1 looks the same
                                // as never set, because ToCreateXml writes the label only when it
                                // is above -1.
                                label = Int32.Parse(property.Value);
                            }
                        }
                        else if (propertyId.Id == 33330 && propertyId.Set == StandardPropertySet.Appointment && propertyId.Type == MapiPropertyType.String)
                        {
                            // Recurrence pattern, start and end come from ids 33330, 33333 and
                            // 33334 in the Appointment set. The text is stored as is and the dates
                            // go through Util.ParseDateTime.
                            recurrencePattern = property.Value;
                        }
                        else if (propertyId.Id == 33333 && propertyId.Set == StandardPropertySet.Appointment && propertyId.Type == MapiPropertyType.SystemTime)
                        {
                            recurrenceStart = Util.ParseDateTime(property.Value);
                        }
                        else if (propertyId.Id == 33334 && propertyId.Set == StandardPropertySet.Appointment && propertyId.Type == MapiPropertyType.SystemTime)
                        {
                            recurrenceEnd = Util.ParseDateTime(property.Value);
                        }
                    }

                    // Added whether or not a branch above matched, so extendedProperties ends up
                    // holding every ExtendedProperty in reply order.
                    extendedProperties.Add(property);
                }

                // This end test runs after every branch, not only when no branch matched. A child
                // element that was fully read above leaves the reader on its own end tag, so the
                // loop still ends only at the CalendarItem boundary. IsEmptyElement covers a
                // self-closing CalendarItem, which never produces a separate EndElement node.
                if (reader.LocalName == "CalendarItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement == true))
                {
                    break;
                }

                // Advances one node. The next pass then calls MoveToContent through IsStartElement
                // before any test.
                reader.Read();
            } while (true);
        }

        /// <summary>
        /// Builds the body of a create request as one string. A field is left out when it still
        /// holds its unset marker: null, None, MinValue, -1, or an empty collection. The elements
        /// are appended in a fixed sequence, so keep new elements in the position the server's
        /// schema expects.
        /// </summary>
        internal override string ToCreateXml()
        {
            // Element names carry the t: prefix with no namespace declaration in this string, so
            // the request that embeds it has to bind t: to the types namespace.
            string xml = "<t:CalendarItem>";

            if (mimeContent != null)
            {
                // MIME content goes first, before ItemClass and Subject, as the comment on the
                // MimeContent constructor describes.
                xml += mimeContent.ToXml();
            }

            if (itemClass != null)
            {
                // Text values go through Util.EncodeEscapeCharacters before being placed between
                // tags. Enum text and numbers are inserted without it.
                xml += "<t:ItemClass>" + Util.EncodeEscapeCharacters(itemClass) + "</t:ItemClass>";
            }
            if (subject != null)
            {
                xml += "<t:Subject>" + Util.EncodeEscapeCharacters(subject) + "</t:Subject>";
            }
            if (sensitivity != Sensitivity.None)
            {
                // Here EnumUtil.ParseSensitivity receives the enum value, so the overload that
                // turns the value back into element text is used.
                xml += "<t:Sensitivity>" + EnumUtil.ParseSensitivity(sensitivity) + "</t:Sensitivity>";
            }
            if (body != null)
            {
                xml += body.ToXml();
            }
            // Null entries are skipped, but the container is still written when the list holds
            // only nulls. For example, a list of one null gives an empty Categories element.
            if (categories.Count > 0)
            {
                xml += "<t:Categories>";

                for (int i = 0; i < categories.Count; i++)
                {
                    if (categories[i] != null)
                    {
                        xml += "<t:String>" + Util.EncodeEscapeCharacters(categories[i]) + "</t:String>";
                    }
                }

                xml += "</t:Categories>";
            }
            if (importance != Importance.None)
            {
                xml += "<t:Importance>" + EnumUtil.ParseImportance(importance) + "</t:Importance>";
            }

            // Without a meeting time zone, dates are converted to UTC and written with
            // milliseconds and a Z suffix. Example: 09:30 local time in a UTC+2 zone becomes
            // 07:30:00.000Z. With a meeting time zone, the wall-clock value is written with no
            // offset, so it is read in that zone. The same rule applies to Start and End below.
            if (reminderDueBy.CompareTo(DateTime.MinValue) > 0 && meetingTimeZone == null)
            {
                // InvariantCulture keeps the digits and separators fixed whatever the machine's
                // culture is. The fff part always writes three millisecond digits.
                xml += "<t:ReminderDueBy>" + reminderDueBy.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture) + "</t:ReminderDueBy>";
            }
            else if (reminderDueBy.CompareTo(DateTime.MinValue) > 0)
            {
                // This branch writes no milliseconds and no offset. For example, 09:30:15.500
                // becomes 09:30:15.
                xml += "<t:ReminderDueBy>" + reminderDueBy.ToString("yyyy-MM-ddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + "</t:ReminderDueBy>";
            }
            // ReminderIsSet is always written, even when it is false. A new item therefore never
            // inherits the server's own reminder default.
            if (reminderIsSet == true)
            {
                xml += "<t:ReminderIsSet>true</t:ReminderIsSet>";
            }
            else
            {
                xml += "<t:ReminderIsSet>false</t:ReminderIsSet>";
            }
            // Zero minutes is written. Only negative values are left out.
            if (reminderMinutesBeforeStart > -1)
            {
                // Example: 15 is written as 15. Zero is written as 0, while -1 or any lower value
                // omits the element.
                xml += "<t:ReminderMinutesBeforeStart>" + reminderMinutesBeforeStart.ToString() + "</t:ReminderMinutesBeforeStart>";
            }

            // Boolean named properties are written only when true. Setting one back to false
            // therefore leaves it out of the request instead of sending false.
            if (isPrivate == true)
            {
                // Typed extended properties are written here, after Importance and the reminder
                // elements, and before the generic extendedProperties list.
                ExtendedProperty property = new ExtendedProperty(AppointmentPropertyPath.IsPrivate, "true");
                xml += property.ToString();
            }
            if (busyStatus != BusyStatus.None)
            {
                // EnumUtil turns the enum into the property's text. None is never converted
                // because of the check above.
                ExtendedProperty property = new ExtendedProperty(AppointmentPropertyPath.BusyStatus, EnumUtil.ParseBusyStatus(busyStatus));
                xml += property.ToString();
            }
            if (meetingStatus != MeetingStatus.None)
            {
                ExtendedProperty property = new ExtendedProperty(AppointmentPropertyPath.MeetingStatus, EnumUtil.ParseMeetingStatus(meetingStatus));
                xml += property.ToString();
            }
            if (responseStatus != ResponseStatus.None)
            {
                ExtendedProperty property = new ExtendedProperty(AppointmentPropertyPath.ResponseStatus, EnumUtil.ParseResponseStatus(responseStatus));
                xml += property.ToString();
            }
            if (commonStartTime.CompareTo(DateTime.MinValue) > 0)
            {
                // The date is passed to ExtendedProperty as a DateTime, not as preformatted text.
                // Its wire format is decided there, not by the meetingTimeZone rule used for Start
                // and End.
                ExtendedProperty property = new ExtendedProperty(AppointmentPropertyPath.CommonStartTime, commonStartTime);
                xml += property.ToString();
            }
            if (commonEndTime.CompareTo(DateTime.MinValue) > 0)
            {
                ExtendedProperty property = new ExtendedProperty(AppointmentPropertyPath.CommonEndTime, commonEndTime);
                xml += property.ToString();
            }
            if (reminderOverrideDefault == true)
            {
                ExtendedProperty property = new ExtendedProperty(AppointmentPropertyPath.ReminderOverrideDefault, "true");
                xml += property.ToString();
            }
            if (reminderPlaySound == true)
            {
                ExtendedProperty property = new ExtendedProperty(AppointmentPropertyPath.ReminderPlaySound, "true");
                xml += property.ToString();
            }
            if (reminderSoundFile != null)
            {
                // The text is escaped here before it is wrapped in the extended property.
                ExtendedProperty property = new ExtendedProperty(AppointmentPropertyPath.ReminderSoundFile, Util.EncodeEscapeCharacters(reminderSoundFile));
                xml += property.ToString();
            }
            if (label > -1)
            {
                // Zero is written. For example, label 0 produces the property and label -1 does
                // not.
                ExtendedProperty property = new ExtendedProperty(AppointmentPropertyPath.Label, label);
                xml += property.ToString();
            }
            if (recurrencePattern != null)
            {
                // The pattern text is escaped before wrapping, the same as reminderSoundFile.
                ExtendedProperty property = new ExtendedProperty(AppointmentPropertyPath.RecurrencePattern, Util.EncodeEscapeCharacters(recurrencePattern));
                xml += property.ToString();
            }
            if (recurrenceStart.CompareTo(DateTime.MinValue) > 0)
            {
                // Recurrence start and end follow the same MinValue rule as the common start and
                // end times.
                ExtendedProperty property = new ExtendedProperty(AppointmentPropertyPath.RecurrenceStart, recurrenceStart);
                xml += property.ToString();
            }
            if (recurrenceEnd.CompareTo(DateTime.MinValue) > 0)
            {
                ExtendedProperty property = new ExtendedProperty(AppointmentPropertyPath.RecurrenceEnd, recurrenceEnd);
                xml += property.ToString();
            }
            if (displayName != null)
            {
                // Display name and comment are written as tagged MAPI properties, not as named
                // properties.
                ExtendedProperty property = new ExtendedProperty(MapiPropertyTag.PR_DISPLAY_NAME, displayName);
                xml += property.ToString();
            }
            if (comment != null)
            {
                ExtendedProperty property = new ExtendedProperty(MapiPropertyTag.PR_COMMENT, comment);
                xml += property.ToString();
            }
            // A null or zero-length byte array is left out. Otherwise the bytes are sent as
            // base64.
            if (rtfCompressed != null && rtfCompressed.Length > 0)
            {
                // The whole array is encoded. For example, 9 bytes become 12 base64 characters.
                string value = System.Convert.ToBase64String(rtfCompressed, 0, rtfCompressed.Length);
                ExtendedProperty property = new ExtendedProperty(MapiPropertyTag.PR_RTF_COMPRESSED, value);
                xml += property.ToString();
            }

            // Every property collected in extendedProperties is appended after the typed ones
            // above. That includes properties that were parsed from a reply.
            for (int i = 0; i < extendedProperties.Count; i++)
            {
                xml += extendedProperties[i].ToString();
            }

            if (flag != null)
            {
                // Flag, retention and archive tags follow the extended properties in this fixed
                // order.
                xml += flag.ToXml();
            }

            if (retentionTag != null)
            {
                // The element name is chosen here. Both tags use the same RetentionTag type and
                // differ only by this argument.
                xml += retentionTag.ToXml("PolicyTag");
            }

            if (archiveTag != null)
            {
                xml += archiveTag.ToXml("ArchiveTag");
            }

            // Retention date and reminder next time are always sent in UTC, whatever the meeting
            // time zone.
            if (retentionDate.CompareTo(DateTime.MinValue) > 0)
            {
                xml += "<t:RetentionDate>" + retentionDate.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture) + "</t:RetentionDate>";
            }
            if (uid != null)
            {
                // Written after RetentionDate and before ReminderNextTime, keeping the fixed
                // element order.
                xml += "<t:UID>" + Util.EncodeEscapeCharacters(uid) + "</t:UID>";
            }
            if (reminderNextTime.CompareTo(DateTime.MinValue) > 0)
            {
                xml += "<t:ReminderNextTime>" + reminderNextTime.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture) + "</t:ReminderNextTime>";
            }

            // Checking for a missing time zone first decides the format. The else branch runs only
            // when the date is set and a meeting time zone exists.
            if (startTime.CompareTo(DateTime.MinValue) > 0 && meetingTimeZone == null)
            {
                // ToUniversalTime leaves a value of Kind Utc unchanged and treats Local and
                // Unspecified values as local time. A time that is already UTC is written without
                // a shift.
                xml += "<t:Start>" + startTime.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture) + "</t:Start>";
            }
            else if (startTime.CompareTo(DateTime.MinValue) > 0)
            {
                // The value's own digits are written as they stand, with no conversion. For
                // example, 14:00 stays 14:00 whatever the value's Kind.
                xml += "<t:Start>" + startTime.ToString("yyyy-MM-ddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + "</t:Start>";
            }
            if (endTime.CompareTo(DateTime.MinValue) > 0 && meetingTimeZone == null)
            {
                xml += "<t:End>" + endTime.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture) + "</t:End>";
            }
            else if (endTime.CompareTo(DateTime.MinValue) > 0)
            {
                // End uses exactly the same two formats as Start, chosen by the same
                // meetingTimeZone check.
                xml += "<t:End>" + endTime.ToString("yyyy-MM-ddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + "</t:End>";
            }
            if (isAllDayEvent == true)
            {
                xml += "<t:IsAllDayEvent>true</t:IsAllDayEvent>";
            }
            if (legacyFreeBusyStatus != LegacyFreeBusy.None)
            {
                // Written after Start and End, with None left out, as the field comment describes.
                xml += "<t:LegacyFreeBusyStatus>" + EnumUtil.ParseLegacyFreeBusy(legacyFreeBusyStatus) + "</t:LegacyFreeBusyStatus>";
            }
            if (location != null)
            {
                xml += "<t:Location>" + Util.EncodeEscapeCharacters(location) + "</t:Location>";
            }
            if (when != null)
            {
                // When text is escaped like Location.
                xml += "<t:When>" + Util.EncodeEscapeCharacters(when) + "</t:When>";
            }

            // IsResponseRequested is always sent, with false as the default.
            if (isResponseRequested == true)
            {
                xml += "<t:IsResponseRequested>true</t:IsResponseRequested>";
            }
            else
            {
                xml += "<t:IsResponseRequested>false</t:IsResponseRequested>";
            }

            // An empty attendee list writes no container element at all, not an empty one.
            if (requiredAttendees.Count > 0)
            {
                xml += "<t:RequiredAttendees>";

                for (int i = 0; i < requiredAttendees.Count; i++)
                {
                    // Each attendee writes its own markup, in list order. A null entry in the list
                    // would fail here, because no null check is made.
                    xml += requiredAttendees[i].ToXml();
                }

                xml += "</t:RequiredAttendees>";
            }
            if (optionalAttendees.Count > 0)
            {
                xml += "<t:OptionalAttendees>";

                for (int i = 0; i < optionalAttendees.Count; i++)
                {
                    xml += optionalAttendees[i].ToXml();
                }

                xml += "</t:OptionalAttendees>";
            }
            if (resources.Count > 0)
            {
                xml += "<t:Resources>";

                for (int i = 0; i < resources.Count; i++)
                {
                    xml += resources[i].ToXml();
                }

                xml += "</t:Resources>";
            }

            if (recurrence != null)
            {
                // Recurrence is serialised through ToString, not through a ToXml method like most
                // other complex members.
                xml += recurrence.ToString();
            }

            // The legacy MeetingTimeZone and the Start and End time zone definitions are written
            // independently. Setting both kinds sends both.
            if (meetingTimeZone != null)
            {
                // The legacy time zone is also serialised through ToString.
                xml += meetingTimeZone.ToString();
            }
            if (startTimeZone != null)
            {
                xml += startTimeZone.ToXml("StartTimeZone");
            }
            if (endTimeZone != null)
            {
                xml += endTimeZone.ToXml("EndTimeZone");
            }
            // Zero and negative conference types are left out.
            if (conferenceType > 0)
            {
                // Parentheses around the field do not change anything. The int is turned into text
                // with ToString.
                xml += "<t:ConferenceType>" + (conferenceType).ToString() + "</t:ConferenceType>";
            }
            if (allowNewTimeProposal == true)
            {
                xml += "<t:AllowNewTimeProposal>true</t:AllowNewTimeProposal>";
            }
            if (isOnlineMeeting == true)
            {
                xml += "<t:IsOnlineMeeting>true</t:IsOnlineMeeting>";
            }
            if (meetingWorkspaceUrl != null)
            {
                xml += "<t:MeetingWorkspaceUrl>" + Util.EncodeEscapeCharacters(meetingWorkspaceUrl) + "</t:MeetingWorkspaceUrl>";
            }
            if (netShowUrl != null)
            {
                xml += "<t:NetShowUrl>" + Util.EncodeEscapeCharacters(netShowUrl) + "</t:NetShowUrl>";
            }
            if (enhancedLocation != null)
            {
                // Enhanced location and online meeting settings come last, after the URL elements.
                xml += enhancedLocation.ToXml();
            }
            if (joinOnlineMeetingUrl != null)
            {
                xml += "<t:JoinOnlineMeetingUrl>" + Util.EncodeEscapeCharacters(joinOnlineMeetingUrl) + "</t:JoinOnlineMeetingUrl>";
            }
            if (onlineMeetingSettings != null)
            {
                xml += onlineMeetingSettings.ToXml();
            }

            // Closes the element opened at the start. The result is one fragment with no XML
            // declaration.
            xml += "</t:CalendarItem>";

            return xml;
        }

        /// <summary>
        /// Shows the subject when there is one. Otherwise the base class text is used.
        /// </summary>
        public override string ToString()
        {
            // An empty subject is returned as it is, because only null falls through to the base
            // text.
            if (subject != null)
            {
                return subject;
            }

            return base.ToString();
        }

        /// <summary>
        /// Setting DateTime.MinValue removes ReminderNextTime from the create XML. Any later value
        /// is sent in UTC.
        /// </summary>
        public DateTime ReminderNextTime
        {
            get { return reminderNextTime; }
            set { this.reminderNextTime = value; }
        }

        /// <summary>
        /// Wall-clock times, recurrence id, timestamp, original start and the meeting flags below
        /// have no setter. They are filled only by Parse.
        /// </summary>
        public DateTime StartWallClock
        {
            get { return this.startWallClock; }
        }

        public DateTime EndWallClock
        {
            get { return this.endWallClock; }
        }

        /// <summary>
        /// Setting null removes UID from the create XML.
        /// </summary>
        public string Uid
        {
            get { return this.uid; }
            set { this.uid = value; }
        }

        public DateTime RecurrenceId
        {
            get { return this.recurrenceId; }
        }

        public DateTime DateTimeStamp
        {
            get { return this.dateTimeStamp; }
        }

        /// <summary>
        /// Leaving this at DateTime.MinValue omits Start from the create XML.
        /// </summary>
        public DateTime StartTime
        {
            get { return this.startTime; }
            set { this.startTime = value; }
        }

        /// <summary>
        /// Same rules as StartTime: MinValue omits End, and meetingTimeZone decides the format.
        /// </summary>
        public DateTime EndTime
        {
            get { return this.endTime; }
            set { this.endTime = value; }
        }

        public DateTime OriginalStartTime
        {
            get { return this.originalStartTime; }
        }

        /// <summary>
        /// Setting false leaves IsAllDayEvent out of the request instead of sending false.
        /// </summary>
        public bool IsAllDayEvent
        {
            get { return this.isAllDayEvent; }
            set { this.isAllDayEvent = value; }
        }

        public LegacyFreeBusy LegacyFreeBusyStatus
        {
            get { return this.legacyFreeBusyStatus; }
            set { this.legacyFreeBusyStatus = value; }
        }

        public string Location
        {
            get { return this.location; }
            set { this.location = value; }
        }

        /// <summary>
        /// Free text that is sent escaped. Null omits it.
        /// </summary>
        public string When
        {
            get { return this.when; }
            set { this.when = value; }
        }

        public bool IsMeeting
        {
            get { return this.isMeeting; }
        }

        public bool IsCancelled
        {
            get { return this.isCancelled; }
        }

        public bool IsRecurring
        {
            get { return this.isRecurring; }
        }

        public bool MeetingRequestWasSent
        {
            get { return this.meetingRequestWasSent; }
        }

        public bool IsResponseRequested
        {
            // Both values are sent, because ToCreateXml always writes IsResponseRequested.
            get { return this.isResponseRequested; }
            set { this.isResponseRequested = value; }
        }

        public InstanceType InstanceType
        {
            get { return this.instanceType; }
        }

        public ResponseType MyResponse
        {
            get { return this.myResponse; }
        }

        public Mailbox Organizer
        {
            get { return this.organizer; }
        }

        /// <summary>
        /// Adding an Attendee here is enough to make ToCreateXml emit the RequiredAttendees
        /// container, since there is no setter and the list is never replaced.
        /// </summary>
        public IList<Attendee> RequiredAttendees
        {
            get { return this.requiredAttendees; }
        }

        public IList<Attendee> OptionalAttendees
        {
            get { return this.optionalAttendees; }
        }

        public IList<Attendee> Resources
        {
            get { return this.resources; }
        }

        /// <summary>
        /// Reported by the server. It is not recounted from ConflictingMeetings.
        /// </summary>
        public int ConflictingMeetingCount
        {
            get { return this.conflictingMeetingCount; }
        }

        public int AdjacentMeetingCount
        {
            get { return this.adjacentMeetingCount; }
        }

        public IList<Item> ConflictingMeetings
        {
            get { return this.conflictingMeetings; }
        }

        public IList<Item> AdjacentMeetings
        {
            get { return this.adjacentMeetings; }
        }

        public string Duration
        {
            get { return this.duration; }
        }

        /// <summary>
        /// Raw time zone text from the reply. It does not affect date formatting, which depends
        /// only on MeetingTimeZone.
        /// </summary>
        public string TimeZone
        {
            get { return this.timeZone; }
        }

        public DateTime ReplyTime
        {
            get { return this.replyTime; }
        }

        public int SequenceNumber
        {
            get { return this.sequenceNumber; }
        }

        /// <summary>
        /// An integer from AppointmentState. It is 0 when the reply has no such element.
        /// </summary>
        public int State
        {
            get { return this.state; }
        }

        /// <summary>
        /// Setting null omits recurrence from the create XML. Parse replaces it when a reply has a
        /// Recurrence element.
        /// </summary>
        public Recurrence Recurrence
        {
            get { return this.recurrence; }
            set { this.recurrence = value; }
        }

        public Occurrence FirstOccurrence
        {
            get { return this.firstOccurrence; }
        }

        public Occurrence LastOccurrence
        {
            get { return this.lastOccurrence; }
        }

        public IList<Occurrence> ModifiedOccurrences
        {
            get { return this.modifiedOccurrences; }
        }

        public IList<DeletedOccurrence> DeletedOccurrences
        {
            get { return this.deletedOccurrences; }
        }

        /// <summary>
        /// When this is set, ToCreateXml writes Start, End and ReminderDueBy as offset-free
        /// wall-clock times instead of UTC.
        /// </summary>
        public TimeZone MeetingTimeZone
        {
            get { return this.meetingTimeZone; }
            set { this.meetingTimeZone = value; }
        }

        /// <summary>
        /// Written as StartTimeZone when not null, independently of MeetingTimeZone.
        /// </summary>
        public TimeZoneDefinition StartTimeZone
        {
            get { return this.startTimeZone; }
            set { this.startTimeZone = value; }
        }

        public TimeZoneDefinition EndTimeZone
        {
            get { return this.endTimeZone; }
            set { this.endTimeZone = value; }
        }

        /// <summary>
        /// Values of zero or less are not sent.
        /// </summary>
        public int ConferenceType
        {
            get { return this.conferenceType; }
            set { this.conferenceType = value; }
        }

        public bool AllowNewTimeProposal
        {
            get { return this.allowNewTimeProposal; }
            set { this.allowNewTimeProposal = value; }
        }

        public bool IsOnlineMeeting
        {
            get { return this.isOnlineMeeting; }
            set { this.isOnlineMeeting = value; }
        }

        public string MeetingWorkspaceUrl
        {
            get { return this.meetingWorkspaceUrl; }
            set { this.meetingWorkspaceUrl = value; }
        }

        public string NetShowUrl
        {
            get { return this.netShowUrl; }
            set { this.netShowUrl = value; }
        }

        public EnhancedLocation EnhancedLocation
        {
            get { return this.enhancedLocation; }
            set { this.enhancedLocation = value; }
        }

        public string JoinOnlineMeetingUrl
        {
            get { return this.joinOnlineMeetingUrl; }
            set { this.joinOnlineMeetingUrl = value; }
        }

        public OnlineMeetingSettings OnlineMeetingSettings
        {
            get { return this.onlineMeetingSettings; }
            set { this.onlineMeetingSettings = value; }
        }

        /// <summary>
        /// Sent as an extended property unless it is None.
        /// </summary>
        public BusyStatus BusyStatus
        {
            get { return this.busyStatus; }
            set { this.busyStatus = value; }
        }

        public MeetingStatus MeetingStatus
        {
            get { return this.meetingStatus; }
            set { this.meetingStatus = value; }
        }

        public ResponseStatus ResponseStatus
        {
            get { return this.responseStatus; }
            set { this.responseStatus = value; }
        }

        public bool IsPrivate
        {
            get { return this.isPrivate; }
            set { this.isPrivate = value; }
        }

        /// <summary>
        /// DateTime.MinValue omits the property. Other values are passed to ExtendedProperty as
        /// DateTime.
        /// </summary>
        public DateTime CommonStartTime
        {
            get { return this.commonStartTime; }
            set { this.commonStartTime = value; }
        }

        public DateTime CommonEndTime
        {
            get { return this.commonEndTime; }
            set { this.commonEndTime = value; }
        }

        public bool ReminderOverrideDefault
        {
            get { return this.reminderOverrideDefault; }
            set { this.reminderOverrideDefault = value; }
        }

        public bool ReminderPlaySound
        {
            get { return this.reminderPlaySound; }
            set { this.reminderPlaySound = value; }
        }

        /// <summary>
        /// Null omits the property. Other text is escaped when written.
        /// </summary>
        public string ReminderSoundFile
        {
            get { return this.reminderSoundFile; }
            set { this.reminderSoundFile = value; }
        }

        /// <summary>
        /// Use -1 to leave the label out of a create request.
        /// </summary>
        public int Label
        {
            get { return this.label; }
            set { this.label = value; }
        }

        /// <summary>
        /// Null omits the property. It is set from the named property in Parse and written back
        /// escaped.
        /// </summary>
        public string RecurrencePattern
        {
            get { return this.recurrencePattern; }
            set { this.recurrencePattern = value; }
        }

        /// <summary>
        /// DateTime.MinValue omits the property. Parse fills it without checking for empty text.
        /// </summary>
        public DateTime RecurrenceStart
        {
            get { return this.recurrenceStart; }
            set { this.recurrenceStart = value; }
        }

        public DateTime RecurrenceEnd
        {
            get { return this.recurrenceEnd; }
            set { this.recurrenceEnd = value; }
        }

        /// <summary>
        /// Parse fills this from PR_PRIORITY. ToCreateXml writes no property from this field.
        /// </summary>
        public Priority Priority
        {
            get { return this.priority; }
            set { this.priority = value; }
        }
    }
}
