/*
 * Turns one MeetingRequest element of the types namespace into a read-only object. The reader
 * constructor hands the reader to Parse, which loops node by node and sends each recognised child
 * to one of four handlers. These are a plain text read, a text read followed by a bool, int, enum
 * or date conversion, a nested loop over a container's children, or the reader constructor of a
 * child type. Results go into fields declared here and into fields of the base classes.
 * ExtendedProperty children are also matched against known tags and ids to fill typed fields, and
 * the getters then return every field as Parse left it.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a meeting request.
    /// </summary>
    public class MeetingRequest : MeetingMessage
    {
        /// <summary>
        /// Written only by the MeetingRequestType branch of Parse and read back unchanged through
        /// the Type getter, which has no setter beside it.
        /// </summary>
        private MeetingRequestType type;
        /// <summary>
        /// Enum fields start at None so that an element missing from the response is
        /// distinguishable from a parsed value.
        /// </summary>
        private LegacyFreeBusy intendedFreeBusyStatus = LegacyFreeBusy.None;
        /// <summary>
        /// Built by the ChangeHighlights reader constructor when that child appears, and otherwise
        /// left null, so callers of the ChangeHighlights getter have to test for null.
        /// </summary>
        private ChangeHighlights changeHighlights;
        /// <summary>
        /// Every DateTime field here has no initializer, so it holds default(DateTime), which is
        /// DateTime.MinValue, when its element or property never appears, because Parse is the only
        /// code that assigns it.
        /// </summary>
        private DateTime reminderNextTime;
        /// <summary>
        /// StartWallClock and EndWallClock are read from their own elements, independently of Start
        /// and End, and no relation between these four values is computed or checked anywhere in
        /// the class.
        /// </summary>
        private DateTime startWallClock;
        private DateTime endWallClock;
        /// <summary>
        /// Filled from the child named Start, and endTime from the child named End, so the element
        /// names are shorter than the field and property names.
        /// </summary>
        private DateTime startTime;
        private DateTime endTime;
        /// <summary>
        /// Filled from the OriginalStart element and kept exactly as Util.ParseDateTime returns it.
        /// </summary>
        private DateTime originalStartTime;
        /// <summary>
        /// The bool fields start as false, so an absent or empty element cannot be told apart from
        /// one that held false, because the empty-text guard skips the assignment.
        /// </summary>
        private bool isAllDayEvent;
        /// <summary>
        /// Written only by the LegacyFreeBusyStatus child. It keeps LegacyFreeBusy.None when that
        /// child is missing or its text is empty.
        /// </summary>
        private LegacyFreeBusy legacyFreeBusyStatus = LegacyFreeBusy.None;
        /// <summary>
        /// String fields like this one take ReadString output directly. An absent element leaves
        /// null, while an element present but empty stores an empty string, so null and empty mean
        /// different things.
        /// </summary>
        private string location;
        /// <summary>
        /// Free text from the When element. It is stored as is and is not turned into a date.
        /// </summary>
        private string when;
        /// <summary>
        /// isMeeting, isCancelled, isRecurring and meetingRequestWasSent each come from an element
        /// of the same name and go through bool.Parse after the empty-text guard.
        /// </summary>
        private bool isMeeting;
        private bool isCancelled;
        private bool isRecurring;
        private bool meetingRequestWasSent;
        private InstanceType instanceType = InstanceType.None;
        /// <summary>
        /// Set from the MyResponseType child with the same enum parser that fills the inherited
        /// responseType from the ResponseType child. The two fields are written by different
        /// elements and can hold different values.
        /// </summary>
        private ResponseType myResponse = ResponseType.None;
        /// <summary>
        /// Null until an Organizer child is read by the Mailbox reader constructor.
        /// </summary>
        private Mailbox organizer;
        /// <summary>
        /// The collections are created up front, so their getters never return null even when the
        /// response has no such element.
        /// </summary>
        private IList<Attendee> requiredAttendees = new List<Attendee>();
        /// <summary>
        /// Like requiredAttendees, this list is only appended to, so a second OptionalAttendees
        /// container in the same stream would add its attendees after those of the first.
        /// </summary>
        private IList<Attendee> optionalAttendees = new List<Attendee>();
        /// <summary>
        /// Resources are held as Attendee objects too, one for each Attendee child of the Resources
        /// container.
        /// </summary>
        private IList<Attendee> resources = new List<Attendee>();
        /// <summary>
        /// Parsed from ConflictingMeetingCount text with int.Parse. It stays 0 when that element is
        /// absent, even if conflictingMeetings has entries.
        /// </summary>
        private int conflictingMeetingCount;
        private int adjacentMeetingCount;
        private IList<Item> conflictingMeetings = new List<Item>();
        private IList<Item> adjacentMeetings = new List<Item>();
        /// <summary>
        /// Duration text is kept as the string that was sent. No TimeSpan conversion takes place in
        /// this class.
        /// </summary>
        private string duration;
        /// <summary>
        /// Plain string from the TimeZone element, separate from the structured meetingTimeZone,
        /// startTimeZone and endTimeZone fields, which come from other elements.
        /// </summary>
        private string timeZone;
        /// <summary>
        /// Filled from the AppointmentReplyTime element.
        /// </summary>
        private DateTime replyTime;
        /// <summary>
        /// Filled from AppointmentSequenceNumber with int.Parse. It is 0 when the element is absent
        /// or empty.
        /// </summary>
        private int sequenceNumber;
        private int state;
        /// <summary>
        /// Null unless a Recurrence child is present. The Recurrence reader constructor consumes
        /// that whole element, pattern and range included.
        /// </summary>
        private Recurrence recurrence;
        /// <summary>
        /// firstOccurrence and lastOccurrence stay null until their elements are read. They are not
        /// derived from modifiedOccurrences or from recurrence.
        /// </summary>
        private Occurrence firstOccurrence;
        private Occurrence lastOccurrence;
        /// <summary>
        /// Filled from Occurrence children of ModifiedOccurrences. Entries are only ever appended.
        /// </summary>
        private IList<Occurrence> modifiedOccurrences = new List<Occurrence>();
        /// <summary>
        /// Filled from DeletedOccurrence children of DeletedOccurrences, in the order they appear.
        /// </summary>
        private IList<DeletedOccurrence> deletedOccurrences = new List<DeletedOccurrence>();
        /// <summary>
        /// Structured time zone read from MeetingTimeZone. The string property named TimeZone
        /// returns the separate timeZone field, not this one.
        /// </summary>
        private TimeZone meetingTimeZone;
        /// <summary>
        /// Start and end zones are read by TimeZoneDefinition, which is given the element name, so
        /// the same type can stop at StartTimeZone or at EndTimeZone.
        /// </summary>
        private TimeZoneDefinition startTimeZone;
        private TimeZoneDefinition endTimeZone;
        /// <summary>
        /// Parsed with int.Parse after the empty-text guard. It is 0 when absent, which matches a
        /// parsed "0".
        /// </summary>
        private int conferenceType;
        /// <summary>
        /// allowNewTimeProposal and isOnlineMeeting come from bool elements of the same names and
        /// are false when absent.
        /// </summary>
        private bool allowNewTimeProposal;
        private bool isOnlineMeeting;
        /// <summary>
        /// meetingWorkspaceUrl, netShowUrl and joinOnlineMeetingUrl are stored as read. Nothing
        /// here checks them or builds a Uri from them.
        /// </summary>
        private string meetingWorkspaceUrl;
        private string netShowUrl;
        /// <summary>
        /// Null unless an EnhancedLocation child appears. It is independent of the plain location
        /// string.
        /// </summary>
        private EnhancedLocation enhancedLocation;
        private string joinOnlineMeetingUrl;
        /// <summary>
        /// Null unless an OnlineMeetingSettings child appears.
        /// </summary>
        private OnlineMeetingSettings onlineMeetingSettings;
        /// <summary>
        /// busyStatus, meetingStatus and responseStatus are never filled from ordinary child
        /// elements. They come only from extended properties with an integer MAPI type in the
        /// Appointment property set.
        /// </summary>
        private BusyStatus busyStatus = BusyStatus.None;
        private MeetingStatus meetingStatus = MeetingStatus.None;
        /// <summary>
        /// Unlike busyStatus and meetingStatus this field has no None initializer, so it starts at
        /// the enum's zero value when no matching property is read.
        /// </summary>
        private ResponseStatus responseStatus;
        /// <summary>
        /// isPrivate and the fields declared after it, down to priority, are written only in the
        /// ExtendedProperty branch of Parse.
        /// </summary>
        private bool isPrivate;
        /// <summary>
        /// commonStartTime and commonEndTime come from SystemTime extended properties in the Common
        /// set, not from the Start and End elements.
        /// </summary>
        private DateTime commonStartTime;
        private DateTime commonEndTime;
        /// <summary>
        /// The three reminder fields below come from Common-set extended properties: two Boolean
        /// ones and one String one.
        /// </summary>
        private bool reminderOverrideDefault;
        private bool reminderPlaySound;
        private string reminderSoundFile;
        /// <summary>
        /// -1 marks a label that was never read, because a parsed label may be 0.
        /// </summary>
        private int label = -1;
        /// <summary>
        /// Raw string from a String extended property. It is independent of the structured
        /// recurrence field and is not parsed further.
        /// </summary>
        private string recurrencePattern;
        /// <summary>
        /// recurrenceStart and recurrenceEnd come from SystemTime extended properties in the
        /// Appointment set.
        /// </summary>
        private DateTime recurrenceStart;
        private DateTime recurrenceEnd;
        /// <summary>
        /// Filled from a MAPI priority tag, not from a child element. It stays Priority.None when
        /// that tag is absent or has an empty value.
        /// </summary>
        private Priority priority = Priority.None;

        /// <summary>
        /// Construction from outside goes through the reader overload only.
        /// </summary>
        private MeetingRequest()
        {
        }

        /// <summary>
        /// The reader has to be positioned on the MeetingRequest start tag. When the constructor
        /// returns, it is left on the matching end tag, or on the self-closing start tag.
        /// </summary>
        internal MeetingRequest(XmlTextReader reader)
        {
            // Parse does all the work. Nothing resets the fields first, so each field keeps its
            // initializer value unless its element or property is met.
            Parse(reader);
        }

        /// <summary>
        /// Reads one MeetingRequest element from a reader positioned on its start tag and fills the
        /// fields inherited from the base classes as well as the ones declared here. Each loop pass
        /// looks only at the node under the cursor, so sibling elements may come in any order. The
        /// loop stops on the MeetingRequest end tag, or on its start tag when it is self-closing. A
        /// malformed number or boolean throws from int.Parse, uint.Parse or bool.Parse and leaves
        /// the object half filled.
        /// </summary>
        private void Parse(XmlTextReader reader)
        {
            // Every branch leaves the reader on the last node it consumed, either the child's end
            // tag or an empty child, and the Read at the bottom then moves past it. A new branch
            // has to end the same way, or the next sibling is skipped or read twice.
            while (true)
            {
                // The namespace test matters as much as the local name, because an element with
                // the same local name in another namespace has to fall through without matching.
                if (reader.IsStartElement() && reader.LocalName == "ItemId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // IsStartElement calls MoveToContent first, so whitespace, comments and
                    // processing instructions before a child are skipped by the test itself.
                    // itemId is inherited, and the element name passed in lets ItemId stop at this
                    // element's end tag.
                    itemId = new ItemId(reader, "ItemId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "ParentFolderId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // FolderId is given the element name as well, so it reads up to the
                    // ParentFolderId end tag.
                    parentId = new FolderId(reader, "ParentFolderId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "ItemClass" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // ItemClass, like the other plain-text branches, stores whatever ReadString
                    // returns, without trimming or any other check.
                    itemClass = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "Subject" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Each scalar branch overwrites its field, so when an element is repeated the
                    // last occurrence in the stream wins. An empty Subject element stores an empty
                    // string rather than leaving null.
                    subject = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "MimeContent" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // MimeContent's reader constructor consumes the whole element, text included.
                    mimeContent = new MimeContent(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Sensitivity" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The Sensitivity text goes to EnumUtil, and how an unrecognised value is
                    // mapped is decided there.
                    string strSensitivity = reader.ReadString();

                    // Empty text keeps the field's default value instead of passing "" to the
                    // parser. The same guard is used for every enum, int and bool value below.
                    if (strSensitivity != null && strSensitivity.Length > 0)
                    {
                        sensitivity = EnumUtil.ParseSensitivity(strSensitivity);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Body" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Body without a name argument handles the plain Body element. The PR_HTML
                    // branch further down reads this field, so where Body sits relative to the
                    // extended properties in the stream affects bodyHtmlText.
                    body = new Body(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Attachments" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Collects file and item attachments in document order until the Attachments
                    // end tag is reached. A self-closing Attachments element ends the loop on the
                    // first pass and leaves the list unchanged. Child elements with any other name
                    // are stepped over.
                    while (true)
                    {
                        // Each attachment constructor reads its own child element, so control
                        // comes back here with the reader on that child's last node before the
                        // exit test runs.
                        if (reader.IsStartElement() && reader.LocalName == "FileAttachment" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            FileAttachmentInfo fileAttachment = new FileAttachmentInfo(reader);
                            // attachments is an inherited list that is only appended to, so a
                            // second Attachments element would add to the same list.
                            attachments.Add(fileAttachment);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "ItemAttachment" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // Item attachments go into the same list as file attachments, mixed in
                            // document order, so callers tell them apart by runtime type.
                            ItemAttachmentInfo itemAttachment = new ItemAttachmentInfo(reader);
                            attachments.Add(itemAttachment);
                        }

                        // IsEmptyElement covers a self-closing container, which never produces a
                        // separate end tag. Without it the loop would read on into the following
                        // siblings.
                        if (reader.LocalName == "Attachments" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        // Reaching here means the current node has been handled or ignored, so the
                        // cursor moves on one node.
                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Size" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Size arrives as decimal text. For example, "2048" gives 2048, while "2048.0"
                    // throws FormatException and a value above int.MaxValue throws
                    // OverflowException.
                    string strSize = reader.ReadString();

                    if (strSize != null && strSize.Length > 0)
                    {
                        // int.Parse uses the current culture and throws on text that is not a
                        // whole number. Empty text leaves size at its previous value.
                        size = int.Parse(strSize);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Categories" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Each String child adds one category. Duplicates are kept as they appear, and
                    // an empty String element adds whatever ReadString returns for it.
                    while (true)
                    {
                        // Only String children in the types namespace count. Any other child is
                        // passed over by the Read at the end of this inner loop.
                        if (reader.IsStartElement() && reader.LocalName == "String" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            string category = reader.ReadString();
                            // categories is inherited and only appended to.
                            categories.Add(category);
                        }

                        if (reader.LocalName == "Categories" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Importance" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The Importance text is mapped by EnumUtil, and an empty element keeps the
                    // inherited field's earlier value.
                    string strImportance = reader.ReadString();

                    if (strImportance != null && strImportance.Length > 0)
                    {
                        importance = EnumUtil.ParseImportance(strImportance);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "DateTimeCreated" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Date text goes straight to Util.ParseDateTime, and its format and time-zone
                    // handling are decided there.
                    string strCreatedTime = reader.ReadString();
                    createdTime = Util.ParseDateTime(strCreatedTime);
                }
                else if (reader.IsStartElement() && reader.LocalName == "HasAttachments" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // hasAttachments comes from this element alone. It is never compared with the
                    // number of entries read into attachments.
                    string strHasAttachments = reader.ReadString();

                    if (strHasAttachments != null && strHasAttachments.Length > 0)
                    {
                        hasAttachments = bool.Parse(strHasAttachments);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Culture" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Culture is kept as text. No CultureInfo is built from it, and the int.Parse
                    // calls elsewhere do not use it.
                    culture = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReminderDueBy" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string strReminderDueBy = reader.ReadString();
                    // reminderDueBy is stored independently of reminderIsSet and
                    // reminderMinutesBeforeStart, and no value is derived from the other two.
                    reminderDueBy = Util.ParseDateTime(strReminderDueBy);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReminderIsSet" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string strReminderIsSet = reader.ReadString();

                    if (strReminderIsSet != null && strReminderIsSet.Length > 0)
                    {
                        // bool.Parse accepts "true" or "false" in any letter case, with
                        // surrounding white space allowed, so "1" or "0" throws FormatException
                        // even though XML Schema booleans allow them.
                        reminderIsSet = bool.Parse(strReminderIsSet);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReminderMinutesBeforeStart" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // For example, "15" gives 15, and "-5" also parses, because int.Parse allows a
                    // leading sign. No range check follows.
                    string strReminderMinutesBeforeStart = reader.ReadString();

                    if (strReminderMinutesBeforeStart != null && strReminderMinutesBeforeStart.Length > 0)
                    {
                        reminderMinutesBeforeStart = int.Parse(strReminderMinutesBeforeStart);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "DateTimeReceived" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string strReceivedTime = reader.ReadString();
                    // receivedTime and sentTime are separate fields filled from DateTimeReceived
                    // and DateTimeSent.
                    receivedTime = Util.ParseDateTime(strReceivedTime);
                }
                else if (reader.IsStartElement() && reader.LocalName == "InReplyTo" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // InReplyTo is stored as text. The PR_IN_REPLY_TO_ID extended property fills a
                    // different field, inReplyToId.
                    inReplyTo = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsSubmitted" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The bool branches from here through IsUnmodified all follow the same
                    // pattern: read the text, skip it if empty, otherwise bool.Parse.
                    string strIsSubmitted = reader.ReadString();

                    if (strIsSubmitted != null && strIsSubmitted.Length > 0)
                    {
                        isSubmitted = bool.Parse(strIsSubmitted);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsDraft" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // isDraft is read independently of isSubmitted, and no combination of the two
                    // is checked.
                    string strIsDraft = reader.ReadString();

                    if (strIsDraft != null && strIsDraft.Length > 0)
                    {
                        isDraft = bool.Parse(strIsDraft);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsFromMe" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string strIsFromMe = reader.ReadString();

                    if (strIsFromMe != null && strIsFromMe.Length > 0)
                    {
                        // isFromMe is taken from the element only. It is not derived from
                        // comparing sender with receivedBy.
                        isFromMe = bool.Parse(strIsFromMe);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsResend" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string strIsResend = reader.ReadString();

                    if (strIsResend != null && strIsResend.Length > 0)
                    {
                        isResend = bool.Parse(strIsResend);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsUnmodified" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string strIsUnmodified = reader.ReadString();

                    if (strIsUnmodified != null && strIsUnmodified.Length > 0)
                    {
                        isUnmodified = bool.Parse(strIsUnmodified);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "InternetMessageHeaders" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        // Each InternetMessageHeader child becomes one name/value pair. Repeated
                        // header names produce separate entries in document order, with no
                        // merging.
                        if (reader.IsStartElement() && reader.LocalName == "InternetMessageHeader" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            InternetMessageHeader internetMessageHeader = new InternetMessageHeader();
                            // The header name has to be read before ReadString, because ReadString
                            // moves the reader off the start tag, where the attribute is no longer
                            // available.
                            internetMessageHeader.Name = reader.GetAttribute("HeaderName");
                            // GetAttribute above yields null when the header has no HeaderName
                            // attribute, so Name may be null while Value still holds the text.
                            internetMessageHeader.Value = reader.ReadString();
                            internetMessageHeaders.Add(internetMessageHeader);
                        }

                        if (reader.LocalName == "InternetMessageHeaders" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "DateTimeSent" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // sentTime is stored as parsed and is not compared with receivedTime or
                    // createdTime.
                    string strSentTime = reader.ReadString();
                    sentTime = Util.ParseDateTime(strSentTime);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ResponseObjects" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Each known response element adds the matching response-object type in
                    // document order. Unknown names are ignored. The element names and the class
                    // names do not always match: ReplyToItem becomes ReplyItem and
                    // CancelCalendarItem becomes CancelItem.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "AcceptItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // Every response object is read by its own constructor and goes into
                            // the inherited responseItems list. Callers distinguish them by
                            // runtime type.
                            AcceptItem item = new AcceptItem(reader);
                            responseItems.Add(item);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "TentativelyAcceptItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            TentativelyAcceptItem item = new TentativelyAcceptItem(reader);
                            // Each branch declares its own local named item inside its own block,
                            // so the repeated name does not clash.
                            responseItems.Add(item);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "DeclineItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            DeclineItem item = new DeclineItem(reader);
                            responseItems.Add(item);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "ReplyToItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            ReplyItem item = new ReplyItem(reader);
                            responseItems.Add(item);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "ForwardItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            ForwardItem item = new ForwardItem(reader);
                            responseItems.Add(item);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "ReplyAllToItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            ReplyAllItem item = new ReplyAllItem(reader);
                            responseItems.Add(item);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "CancelCalendarItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            CancelItem item = new CancelItem(reader);
                            responseItems.Add(item);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "RemoveItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            RemoveItem item = new RemoveItem(reader);
                            responseItems.Add(item);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "SuppressReadReceipt" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // SuppressReadReceipt is kept in the same list as the accept, decline
                            // and reply objects.
                            SuppressReadReceipt item = new SuppressReadReceipt(reader);
                            responseItems.Add(item);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "PostReplyItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            PostReplyItem item = new PostReplyItem(reader);
                            responseItems.Add(item);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "AcceptSharingInvitation" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // AcceptSharingInvitation is the last name this loop recognises. Any
                            // later unknown response element is stepped over.
                            AcceptSharingInvitation item = new AcceptSharingInvitation(reader);
                            responseItems.Add(item);
                        }

                        if (reader.LocalName == "ResponseObjects" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "DisplayCc" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // DisplayCc and DisplayTo are display strings kept as sent. They are not split
                    // into mailboxes and are not built from ccRecipients or toRecipients.
                    displayCc = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "DisplayTo" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    displayTo = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "Sender" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // sender, from, receivedBy and receivedRepresenting are separate inherited
                    // Mailbox fields, each read by Mailbox's own constructor.
                    sender = new Mailbox(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ToRecipients" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The three recipient lists and ReplyTo are read the same way: one Mailbox for
                    // each Mailbox child, added to the list tied to the container name.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Mailbox" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            Mailbox mailbox = new Mailbox(reader);
                            // The list is only appended to and never cleared, so two ToRecipients
                            // containers in one stream merge their mailboxes.
                            toRecipients.Add(mailbox);
                        }

                        if (reader.LocalName == "ToRecipients" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "CcRecipients" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Mailbox" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            Mailbox mailbox = new Mailbox(reader);
                            // Same loop shape as ToRecipients, writing into the inherited
                            // ccRecipients list.
                            ccRecipients.Add(mailbox);
                        }

                        if (reader.LocalName == "CcRecipients" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "BccRecipients" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Mailbox" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            Mailbox mailbox = new Mailbox(reader);
                            // Same loop shape, writing into the inherited bccRecipients list.
                            bccRecipients.Add(mailbox);
                        }

                        if (reader.LocalName == "BccRecipients" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsReadReceiptRequested" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string strIsReadReceiptRequested = reader.ReadString();

                    if (strIsReadReceiptRequested != null && strIsReadReceiptRequested.Length > 0)
                    {
                        // isReadReceiptRequested and isDeliveryReceiptRequested are independent
                        // flags, and each is false when its element is absent.
                        isReadReceiptRequested = bool.Parse(strIsReadReceiptRequested);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsDeliveryReceiptRequested" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string strIsDeliveryReceiptRequested = reader.ReadString();

                    if (strIsDeliveryReceiptRequested != null && strIsDeliveryReceiptRequested.Length > 0)
                    {
                        isDeliveryReceiptRequested = bool.Parse(strIsDeliveryReceiptRequested);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ConversationIndex" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // ConversationIndex is kept as the raw text of the element. It is not decoded
                    // into bytes.
                    conversationIndex = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ConversationTopic" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // ConversationTopic is stored as text, separately from subject.
                    conversationTopic = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "From" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // from is read by the same Mailbox constructor as sender, but into its own
                    // field.
                    from = new Mailbox(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "InternetMessageId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // InternetMessageId text is kept as is.
                    internetMessageId = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsRead" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string strIsRead = reader.ReadString();

                    if (strIsRead != null && strIsRead.Length > 0)
                    {
                        isRead = bool.Parse(strIsRead);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsResponseRequested" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string strIsResponseRequested = reader.ReadString();

                    if (strIsResponseRequested != null && strIsResponseRequested.Length > 0)
                    {
                        // This branch handles every IsResponseRequested child, because it appears
                        // earlier in the else-if chain than any other branch with that name.
                        isResponseRequested = bool.Parse(strIsResponseRequested);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "References" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // References is kept as a single string and is not split into message ids.
                    references = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReplyTo" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Mailbox" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            Mailbox mailbox = new Mailbox(reader);
                            // ReplyTo has the same layout as the recipient lists and fills the
                            // inherited replyTo list.
                            replyTo.Add(mailbox);
                        }

                        if (reader.LocalName == "ReplyTo" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReceivedBy" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // receivedBy and receivedRepresenting are read with the same Mailbox
                    // constructor into separate fields.
                    receivedBy = new Mailbox(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReceivedRepresenting" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    receivedRepresenting = new Mailbox(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "AssociatedCalendarItemId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The associated calendar item id is stored in appointmentId. The element name
                    // is passed so that ItemId reads to the right end tag.
                    appointmentId = new ItemId(reader, "AssociatedCalendarItemId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsDelegated" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string strIsDelegated = reader.ReadString();

                    if (strIsDelegated != null && strIsDelegated.Length > 0)
                    {
                        // isDelegated, isOutOfDate and hasBeenProcessed follow the guarded
                        // bool.Parse pattern, and each stays false when absent.
                        isDelegated = bool.Parse(strIsDelegated);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsOutOfDate" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string strIsOutOfDate = reader.ReadString();

                    if (strIsOutOfDate != null && strIsOutOfDate.Length > 0)
                    {
                        isOutOfDate = bool.Parse(strIsOutOfDate);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "HasBeenProcessed" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string strHasBeenProcessed = reader.ReadString();

                    if (strHasBeenProcessed != null && strHasBeenProcessed.Length > 0)
                    {
                        hasBeenProcessed = bool.Parse(strHasBeenProcessed);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ResponseType" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string strResponseType = reader.ReadString();

                    if (strResponseType != null && strResponseType.Length > 0)
                    {
                        // The inherited responseType is filled here. myResponse, filled from
                        // MyResponseType, is a separate field.
                        responseType = EnumUtil.ParseResponseType(strResponseType);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "MeetingRequestType" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string strMeetingRequestType = reader.ReadString();

                    if (strMeetingRequestType != null && strMeetingRequestType.Length > 0)
                    {
                        // A missing or empty MeetingRequestType leaves type at the enum's default
                        // value, because this field has no explicit initializer.
                        type = EnumUtil.ParseMeetingRequestType(strMeetingRequestType);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IntendedFreeBusyStatus" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string strIntendedFreeBusyStatus = reader.ReadString();

                    if (strIntendedFreeBusyStatus != null && strIntendedFreeBusyStatus.Length > 0)
                    {
                        // IntendedFreeBusyStatus and LegacyFreeBusyStatus share one parser but are
                        // stored in separate fields. Both start as LegacyFreeBusy.None.
                        intendedFreeBusyStatus = EnumUtil.ParseLegacyFreeBusy(strIntendedFreeBusyStatus);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ChangeHighlights" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The ChangeHighlights reader constructor reads the whole element, so its
                    // children are not seen by this loop.
                    changeHighlights = new ChangeHighlights(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReminderNextTime" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string strReminderNextTime = reader.ReadString();
                    // reminderNextTime is stored without any link to reminderDueBy.
                    reminderNextTime = Util.ParseDateTime(strReminderNextTime);
                }
                else if (reader.IsStartElement() && reader.LocalName == "StartWallClock" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string strStartWallClock = reader.ReadString();
                    // The wall-clock start is parsed with the same Util.ParseDateTime as Start,
                    // with no conversion between the two.
                    startWallClock = Util.ParseDateTime(strStartWallClock);
                }
                else if (reader.IsStartElement() && reader.LocalName == "EndWallClock" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string strEndWallClock = reader.ReadString();
                    // endWallClock is not compared with startWallClock.
                    endWallClock = Util.ParseDateTime(strEndWallClock);
                }
                else if (reader.IsStartElement() && reader.LocalName == "UID" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // UID is kept as text, as the element gives it.
                    uid = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "RecurrenceId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string strRecurrenceId = reader.ReadString();
                    // recurrenceId is an inherited DateTime field filled from the RecurrenceId
                    // element.
                    recurrenceId = Util.ParseDateTime(strRecurrenceId);
                }
                else if (reader.IsStartElement() && reader.LocalName == "DateTimeStamp" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string strDateTimeStamp = reader.ReadString();
                    // dateTimeStamp is inherited and filled from DateTimeStamp.
                    dateTimeStamp = Util.ParseDateTime(strDateTimeStamp);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Start" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string strStartTime = reader.ReadString();
                    // Each DateTime here is stored exactly as Util.ParseDateTime returns it. This
                    // class does no conversion to local time or UTC.
                    startTime = Util.ParseDateTime(strStartTime);
                }
                else if (reader.IsStartElement() && reader.LocalName == "End" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string strEndTime = reader.ReadString();
                    // endTime is not checked against startTime, so an End earlier than Start is
                    // stored as given.
                    endTime = Util.ParseDateTime(strEndTime);
                }
                else if (reader.IsStartElement() && reader.LocalName == "OriginalStart" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string strOriginalStart = reader.ReadString();
                    // originalStartTime is read independently of startTime and of recurrenceId.
                    originalStartTime = Util.ParseDateTime(strOriginalStart);
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsAllDayEvent" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string strIsAllDayEvent = reader.ReadString();

                    if (strIsAllDayEvent != null && strIsAllDayEvent.Length > 0)
                    {
                        // isAllDayEvent does not change how startTime or endTime are read or
                        // stored.
                        isAllDayEvent = bool.Parse(strIsAllDayEvent);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "LegacyFreeBusyStatus" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string strLegacyFreeBusyStatus = reader.ReadString();

                    if (strLegacyFreeBusyStatus != null && strLegacyFreeBusyStatus.Length > 0)
                    {
                        // For LegacyFreeBusyStatus the empty-text guard keeps LegacyFreeBusy.None,
                        // which shows that the element was absent or blank.
                        legacyFreeBusyStatus = EnumUtil.ParseLegacyFreeBusy(strLegacyFreeBusyStatus);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Location" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Location is the plain string. The structured EnhancedLocation element fills
                    // enhancedLocation on its own.
                    location = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "When" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // When text is kept as sent and is not parsed into dates.
                    when = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsMeeting" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string strIsMeeting = reader.ReadString();

                    if (strIsMeeting != null && strIsMeeting.Length > 0)
                    {
                        // isMeeting is taken from its element and is not inferred from the
                        // attendee lists.
                        isMeeting = bool.Parse(strIsMeeting);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsCancelled" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string strIsCancelled = reader.ReadString();

                    if (strIsCancelled != null && strIsCancelled.Length > 0)
                    {
                        // isCancelled is read as sent and has no effect on meetingStatus.
                        isCancelled = bool.Parse(strIsCancelled);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsRecurring" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string strIsRecurring = reader.ReadString();

                    if (strIsRecurring != null && strIsRecurring.Length > 0)
                    {
                        // isRecurring is read from its own element and is not inferred from
                        // whether recurrence is null.
                        isRecurring = bool.Parse(strIsRecurring);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "MeetingRequestWasSent" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string strMeetingRequestWasSent = reader.ReadString();

                    if (strMeetingRequestWasSent != null && strMeetingRequestWasSent.Length > 0)
                    {
                        // meetingRequestWasSent follows the same guarded bool.Parse pattern.
                        meetingRequestWasSent = bool.Parse(strMeetingRequestWasSent);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsResponseRequested" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string strIsResponseRequested = reader.ReadString();

                    if (strIsResponseRequested != null && strIsResponseRequested.Length > 0)
                    {
                        isResponseRequested = bool.Parse(strIsResponseRequested);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "CalendarItemType" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string strInstanceType = reader.ReadString();

                    if (strInstanceType != null && strInstanceType.Length > 0)
                    {
                        // The CalendarItemType element fills instanceType. If the element is
                        // absent, the field stays InstanceType.None.
                        instanceType = EnumUtil.ParseInstanceType(strInstanceType);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "MyResponseType" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string strMyResponse = reader.ReadString();

                    if (strMyResponse != null && strMyResponse.Length > 0)
                    {
                        // MyResponseType text goes through ParseResponseType, the same parser used
                        // for the ResponseType element.
                        myResponse = EnumUtil.ParseResponseType(strMyResponse);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Organizer" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The organizer Mailbox is independent of sender and from.
                    organizer = new Mailbox(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "RequiredAttendees" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Required attendees, optional attendees and resources share one layout: one
                    // Attendee per Attendee child, in document order.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Attendee" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            Attendee attendee = new Attendee(reader);
                            // Attendees are appended one by one as each Attendee constructor
                            // returns, with no de-duplication.
                            requiredAttendees.Add(attendee);
                        }

                        if (reader.LocalName == "RequiredAttendees" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        // Any child of RequiredAttendees that is not an Attendee is stepped over
                        // here and is not added.
                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "OptionalAttendees" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Attendee" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            Attendee attendee = new Attendee(reader);
                            // Same loop shape as RequiredAttendees, writing into
                            // optionalAttendees.
                            optionalAttendees.Add(attendee);
                        }

                        if (reader.LocalName == "OptionalAttendees" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Resources" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Attendee" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            Attendee attendee = new Attendee(reader);
                            // Same loop shape, writing into resources.
                            resources.Add(attendee);
                        }

                        if (reader.LocalName == "Resources" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ConflictingMeetings" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Each CalendarItem child is built as an Appointment and stored in a list of
                    // Item. The count fields are read from their own elements and are never
                    // derived from these lists, so a count and its list can differ.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "CalendarItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // A full Appointment is parsed for every CalendarItem child, so each
                            // conflicting meeting becomes a complete object in the list.
                            Appointment item = new Appointment(reader);
                            conflictingMeetings.Add(item);
                        }

                        if (reader.LocalName == "ConflictingMeetings" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "AdjacentMeetings" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "CalendarItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // Adjacent meetings are parsed the same way as conflicting meetings,
                            // into their own list.
                            Appointment item = new Appointment(reader);
                            adjacentMeetings.Add(item);
                        }

                        if (reader.LocalName == "AdjacentMeetings" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ConflictingMeetingCount" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string strConflictingMeetingCount = reader.ReadString();

                    if (strConflictingMeetingCount != null && strConflictingMeetingCount.Length > 0)
                    {
                        // For example, "3" gives 3. A negative value parses too, since int.Parse
                        // accepts a sign.
                        conflictingMeetingCount = int.Parse(strConflictingMeetingCount);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "AdjacentMeetingCount" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string strAdjacentMeetingCount = reader.ReadString();

                    if (strAdjacentMeetingCount != null && strAdjacentMeetingCount.Length > 0)
                    {
                        // adjacentMeetingCount stays 0 when the element is absent, whatever
                        // adjacentMeetings holds.
                        adjacentMeetingCount = int.Parse(strAdjacentMeetingCount);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Duration" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The duration is stored as the element's text and is not checked against
                    // startTime and endTime.
                    duration = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "TimeZone" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The string timeZone is filled here. The structured zones come from
                    // MeetingTimeZone, StartTimeZone and EndTimeZone.
                    timeZone = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "AppointmentReplyTime" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string strReplyTime = reader.ReadString();
                    // Filled from AppointmentReplyTime, with no empty-text guard.
                    replyTime = Util.ParseDateTime(strReplyTime);
                }
                else if (reader.IsStartElement() && reader.LocalName == "AppointmentSequenceNumber" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string strSequenceNumber = reader.ReadString();

                    if (strSequenceNumber != null && strSequenceNumber.Length > 0)
                    {
                        // For example, "2" gives sequenceNumber 2. No ordering against earlier
                        // requests is checked here.
                        sequenceNumber = int.Parse(strSequenceNumber);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "AppointmentState" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string strState = reader.ReadString();

                    if (strState != null && strState.Length > 0)
                    {
                        // AppointmentState is kept as a raw integer without mapping it to an enum.
                        state = int.Parse(strState);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Recurrence" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The Recurrence reader constructor reads the whole element, so the pattern
                    // and range children are not seen by this loop.
                    recurrence = new Recurrence(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "FirstOccurrence" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The element name is passed so that each Occurrence stops at its own end tag.
                    // First, last and modified occurrences share the same type.
                    firstOccurrence = new Occurrence(reader, "FirstOccurrence");
                }
                else if (reader.IsStartElement() && reader.LocalName == "LastOccurrence" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // LastOccurrence uses the same Occurrence type as FirstOccurrence, with its
                    // own element name.
                    lastOccurrence = new Occurrence(reader, "LastOccurrence");
                }
                else if (reader.IsStartElement() && reader.LocalName == "ModifiedOccurrences" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Modified occurrences keep their document order. An empty container leaves
                    // the list empty, not null.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Occurrence" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // Each modified occurrence is read with the child name Occurrence,
                            // whereas first and last pass their own element names.
                            Occurrence occurrence = new Occurrence(reader, "Occurrence");
                            modifiedOccurrences.Add(occurrence);
                        }

                        if (reader.LocalName == "ModifiedOccurrences" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "DeletedOccurrences" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "DeletedOccurrence" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // DeletedOccurrence is read by its own constructor without a name
                            // argument.
                            DeletedOccurrence deletedOccurrence = new DeletedOccurrence(reader);
                            deletedOccurrences.Add(deletedOccurrence);
                        }

                        if (reader.LocalName == "DeletedOccurrences" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "MeetingTimeZone" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // MeetingTimeZone, StartTimeZone and EndTimeZone are independent. Any of them
                    // can stay null when the response leaves it out.
                    meetingTimeZone = new TimeZone(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "StartTimeZone" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The element name StartTimeZone is passed so that TimeZoneDefinition stops at
                    // the right end tag.
                    startTimeZone = new TimeZoneDefinition(reader, "StartTimeZone");
                }
                else if (reader.IsStartElement() && reader.LocalName == "EndTimeZone" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // EndTimeZone is read the same way and may stay null even when StartTimeZone
                    // is set.
                    endTimeZone = new TimeZoneDefinition(reader, "EndTimeZone");
                }
                else if (reader.IsStartElement() && reader.LocalName == "ConferenceType" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string strConferenceType = reader.ReadString();

                    if (strConferenceType != null && strConferenceType.Length > 0)
                    {
                        // The conference type is kept as a raw integer.
                        conferenceType = int.Parse(strConferenceType);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "AllowNewTimeProposal" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string strAllowNewTimeProposal = reader.ReadString();

                    if (strAllowNewTimeProposal != null && strAllowNewTimeProposal.Length > 0)
                    {
                        // allowNewTimeProposal follows the guarded bool.Parse pattern.
                        allowNewTimeProposal = bool.Parse(strAllowNewTimeProposal);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsOnlineMeeting" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string strIsOnlineMeeting = reader.ReadString();

                    if (strIsOnlineMeeting != null && strIsOnlineMeeting.Length > 0)
                    {
                        // isOnlineMeeting is independent of joinOnlineMeetingUrl and
                        // onlineMeetingSettings, and no relation between them is checked.
                        isOnlineMeeting = bool.Parse(strIsOnlineMeeting);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "MeetingWorkspaceUrl" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Stored as text with no URL parsing.
                    meetingWorkspaceUrl = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "NetShowUrl" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Stored as text with no URL parsing.
                    netShowUrl = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "EnhancedLocation" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // EnhancedLocation reads its own children, so none of them reach this loop's
                    // branches.
                    enhancedLocation = new EnhancedLocation(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "JoinOnlineMeetingUrl" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The join URL is kept as text.
                    joinOnlineMeetingUrl = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "OnlineMeetingSettings" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // OnlineMeetingSettings reads its own subtree.
                    onlineMeetingSettings = new OnlineMeetingSettings(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsAssociated" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string strIsAssociated = reader.ReadString();

                    if (strIsAssociated != null && strIsAssociated.Length > 0)
                    {
                        // isAssociated is inherited and follows the guarded bool.Parse pattern.
                        isAssociated = bool.Parse(strIsAssociated);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "WebClientEditFormQueryString" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The two web client query strings are stored as text in inherited fields.
                    webClientEditFormQueryString = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "WebClientReadFormQueryString" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    webClientReadFormQueryString = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ConversationId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // ConversationId reuses ItemId with its own element name.
                    conversationId = new ItemId(reader, "ConversationId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "StoreEntryId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // StoreEntryId text is kept as is and not decoded.
                    storeEntryId = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "UniqueBody" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // UniqueBody and TextBody reuse Body with an explicit element name. The plain
                    // Body element uses the constructor without a name.
                    uniqueBody = new Body(reader, "UniqueBody");
                }
                else if (reader.IsStartElement() && reader.LocalName == "EffectiveRights" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // EffectiveRights reads its own children.
                    effectiveRights = new EffectiveRights(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "LastModifiedName" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The element LastModifiedName is stored in lastModifierName, a field whose
                    // name differs slightly.
                    lastModifierName = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "LastModifiedTime" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string strLastModifiedTime = reader.ReadString();
                    // lastModifiedTime is inherited and filled through Util.ParseDateTime.
                    lastModifiedTime = Util.ParseDateTime(strLastModifiedTime);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Flag" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Flag reads the whole Flag element. The PR_FLAG_* extended properties further
                    // down fill separate fields.
                    flag = new Flag(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "InstanceKey" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // InstanceKey is stored as raw text.
                    instanceKey = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "PolicyTag" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // PolicyTag is stored in retentionTag. ArchiveTag uses the same type but goes
                    // into its own field.
                    retentionTag = new RetentionTag(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ArchiveTag" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // ArchiveTag gets its own RetentionTag instance.
                    archiveTag = new RetentionTag(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "RetentionDate" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string strRetentionDate = reader.ReadString();
                    // retentionDate is parsed with the same date helper as the other dates.
                    retentionDate = Util.ParseDateTime(strRetentionDate);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Preview" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Preview text is stored as is.
                    preview = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "NextPredictedAction" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string strNextPredictedAction = reader.ReadString();

                    if (strNextPredictedAction != null && strNextPredictedAction.Length > 0)
                    {
                        // NextPredictedAction and GroupingAction use the same parser but write
                        // separate fields.
                        nextPredictedAction = EnumUtil.ParsePredictedMessageAction(strNextPredictedAction);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "GroupingAction" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string strGroupingAction = reader.ReadString();

                    if (strGroupingAction != null && strGroupingAction.Length > 0)
                    {
                        groupingAction = EnumUtil.ParsePredictedMessageAction(strGroupingAction);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "BlockStatus" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string strBlockStatus = reader.ReadString();

                    if (strBlockStatus != null && strBlockStatus.Length > 0)
                    {
                        // blockStatus and hasBlockedImages follow the guarded bool.Parse pattern.
                        blockStatus = bool.Parse(strBlockStatus);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "HasBlockedImages" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string strHasBlockedImages = reader.ReadString();

                    if (strHasBlockedImages != null && strHasBlockedImages.Length > 0)
                    {
                        hasBlockedImages = bool.Parse(strHasBlockedImages);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "TextBody" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // TextBody goes to textBody, a field separate from body and uniqueBody.
                    textBody = new Body(reader, "TextBody");
                }
                else if (reader.IsStartElement() && reader.LocalName == "IconIndex" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string strIconIndex = reader.ReadString();

                    if (strIconIndex != null && strIconIndex.Length > 0)
                    {
                        // IconIndex text is mapped by EnumUtil after the empty-text guard.
                        iconIndex = EnumUtil.ParseIconIndex(strIconIndex);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ExtendedProperty" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The ExtendedProperty constructor reads the whole element. Known property
                    // tags and ids are then copied into typed fields. Every property, recognised
                    // or not, is still added to extendedProperties afterwards.
                    ExtendedProperty extendedProperty = new ExtendedProperty(reader);

                    // The path is tested by type. A PropertyTag path is matched by tag and type,
                    // and a PropertyId path by id, set and type. Any other path type skips both
                    // blocks and is only stored in extendedProperties.
                    if (extendedProperty.PropertyPath is PropertyTag)
                    {
                        // The cast cannot fail, because the is test above has just passed.
                        PropertyTag tag = (PropertyTag)extendedProperty.PropertyPath;

                        // Both Tag and Type must equal the known tag's values, so the same tag
                        // number with a different type falls through every branch.
                        if (tag.Tag == MapiPropertyTag.PR_DISPLAY_NAME.Tag && tag.Type == MapiPropertyTag.PR_DISPLAY_NAME.Type)
                        {
                            // displayName is set only from this tag, and the value is stored as
                            // the property's text.
                            displayName = extendedProperty.Value;
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_ENTRYID.Tag && tag.Type == MapiPropertyTag.PR_ENTRYID.Type)
                        {
                            // entryId keeps the property's text form, and it is not decoded.
                            entryId = extendedProperty.Value;
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_SEARCH_KEY.Tag && tag.Type == MapiPropertyTag.PR_SEARCH_KEY.Type)
                        {
                            // searchKey keeps the text value, which is not decoded.
                            searchKey = extendedProperty.Value;
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_HTML.Tag && tag.Type == MapiPropertyTag.PR_HTML.Type)
                        {
                            // This choice depends on the order of the elements in the stream. If
                            // an HTML Body element has already been parsed, its text is used and
                            // this property's value is ignored. Otherwise the value is read as
                            // Base64 of UTF-8 bytes. For example, "PHA+" decodes to the bytes of
                            // "<p>". Invalid Base64 throws FormatException.
                            if (body != null && body.Type == BodyType.HTML)
                            {
                                // This branch needs body to have been set by an earlier Body
                                // element. A Body that comes after this property does not change
                                // bodyHtmlText.
                                bodyHtmlText = body.Text;
                            }
                            else
                            {
                                string value = extendedProperty.Value;

                                // An empty or null value leaves bodyHtmlText untouched, so it
                                // keeps any earlier value.
                                if (value != null && value.Length > 0)
                                {
                                    byte[] data = Convert.FromBase64String(value);
                                    // Encoding.UTF8 uses replacement fallback, so invalid byte
                                    // sequences turn into replacement characters instead of
                                    // throwing.
                                    bodyHtmlText = System.Text.Encoding.UTF8.GetString(data, 0, data.Length);
                                }
                            }
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_BODY.Tag && tag.Type == MapiPropertyTag.PR_BODY.Type)
                        {
                            // bodyPlainText takes the property text directly, without the Base64
                            // step used for PR_HTML.
                            bodyPlainText = extendedProperty.Value;
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_COMMENT.Tag && tag.Type == MapiPropertyTag.PR_COMMENT.Type)
                        {
                            // comment is stored as the property's text.
                            comment = extendedProperty.Value;
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_LAST_VERB_EXECUTED.Tag && tag.Type == MapiPropertyTag.PR_LAST_VERB_EXECUTED.Type)
                        {
                            string strLastVerbExecuted = extendedProperty.Value;

                            if (strLastVerbExecuted != null && strLastVerbExecuted.Length > 0)
                            {
                                // The text is mapped by EnumUtil, and an empty value keeps the
                                // field's earlier value.
                                lastVerbExecuted = EnumUtil.ParseLastVerbExecuted(strLastVerbExecuted);
                            }
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_MESSAGE_FLAGS.Tag && tag.Type == MapiPropertyTag.PR_MESSAGE_FLAGS.Type)
                        {
                            string strMessageFlags = extendedProperty.Value;

                            if (strMessageFlags != null && strMessageFlags.Length > 0)
                            {
                                // The flags arrive as unsigned decimal text, so values at or above
                                // 2^31 (such as 2147483648) still parse. A negative or non-numeric
                                // value throws.
                                uint intMessageFlags = uint.Parse(strMessageFlags);
                                // ParseMessageFlag turns the parsed unsigned mask into the
                                // messageFlags value.
                                messageFlags = EnumUtil.ParseMessageFlag(intMessageFlags);
                            }
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_IN_REPLY_TO_ID.Tag && tag.Type == MapiPropertyTag.PR_IN_REPLY_TO_ID.Type)
                        {
                            // inReplyToId is separate from the inReplyTo field filled from the
                            // InReplyTo element.
                            inReplyToId = extendedProperty.Value;
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_FLAG_STATUS.Tag && tag.Type == MapiPropertyTag.PR_FLAG_STATUS.Type)
                        {
                            string strFlagStatus = extendedProperty.Value;

                            if (strFlagStatus != null && strFlagStatus.Length > 0)
                            {
                                // flagStatus comes from this tag alone and is separate from the
                                // flag object read from the Flag element.
                                flagStatus = EnumUtil.ParseFlagStatus(strFlagStatus);
                            }
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_FLAG_ICON.Tag && tag.Type == MapiPropertyTag.PR_FLAG_ICON.Type)
                        {
                            string strFlagIcon = extendedProperty.Value;

                            if (strFlagIcon != null && strFlagIcon.Length > 0)
                            {
                                // flagIcon follows the same guarded enum parse.
                                flagIcon = EnumUtil.ParseFlagIcon(strFlagIcon);
                            }
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_FLAG_COMPLETE.Tag && tag.Type == MapiPropertyTag.PR_FLAG_COMPLETE.Type)
                        {
                            string strDateTimeFlagCompletedtime = extendedProperty.Value;
                            // flagCompleteTime, deferredDeliveryTime and deferredSendTime go
                            // through Util.ParseDateTime, just like element dates.
                            flagCompleteTime = Util.ParseDateTime(strDateTimeFlagCompletedtime);
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_DEFERRED_DELIVERY_TIME.Tag && tag.Type == MapiPropertyTag.PR_DEFERRED_DELIVERY_TIME.Type)
                        {
                            string strDeferredDeliveryTime = extendedProperty.Value;
                            // deferredDeliveryTime is stored as parsed.
                            deferredDeliveryTime = Util.ParseDateTime(strDeferredDeliveryTime);
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_DEFERRED_SEND_TIME.Tag && tag.Type == MapiPropertyTag.PR_DEFERRED_SEND_TIME.Type)
                        {
                            string strDeferredSendTime = extendedProperty.Value;
                            // deferredSendTime is stored as parsed.
                            deferredSendTime = Util.ParseDateTime(strDeferredSendTime);
                        }
                        else if (tag.Tag == MapiPropertyTag.PR_PRIORITY.Tag && tag.Type == MapiPropertyTag.PR_PRIORITY.Type)
                        {
                            if (extendedProperty.Value != null && extendedProperty.Value.Length > 0)
                            {
                                // This is the only place priority is assigned, so Priority.None
                                // means that no non-empty priority tag was read.
                                priority = EnumUtil.ParsePriority(extendedProperty.Value);
                            }
                        }
                    }
                    else if (extendedProperty.PropertyPath is PropertyId)
                    {
                        // The cast cannot fail, because the is test above has just passed.
                        PropertyId propertyId = (PropertyId)extendedProperty.PropertyPath;

                        // Named properties match only when the id, the property set and the MAPI
                        // type all agree. The same id under another set or type is skipped here,
                        // though it is still kept in extendedProperties.
                        if (propertyId.Id == 34054 && propertyId.Set == StandardPropertySet.Common && propertyId.Type == MapiPropertyType.Boolean)
                        {
                            if (extendedProperty.Value != null && extendedProperty.Value.Length > 0)
                            {
                                // isPrivate is set only here. A Boolean property with an empty
                                // value leaves it false.
                                isPrivate = bool.Parse(extendedProperty.Value);
                            }
                        }
                        else if (propertyId.Id == 33285 && propertyId.Set == StandardPropertySet.Appointment && propertyId.Type == MapiPropertyType.Integer)
                        {
                            if (extendedProperty.Value != null && extendedProperty.Value.Length > 0)
                            {
                                // The integer text is mapped by ParseBusyStatus. busyStatus keeps
                                // BusyStatus.None when the property is absent or empty.
                                busyStatus = EnumUtil.ParseBusyStatus(extendedProperty.Value);
                            }
                        }
                        else if (propertyId.Id == 33304 && propertyId.Set == StandardPropertySet.Appointment && propertyId.Type == MapiPropertyType.Integer)
                        {
                            if (extendedProperty.Value != null && extendedProperty.Value.Length > 0)
                            {
                                // responseStatus is set only here, and it is separate from
                                // responseType and myResponse.
                                responseStatus = EnumUtil.ParseResponseStatus(extendedProperty.Value);
                            }
                        }
                        else if (propertyId.Id == 33303 && propertyId.Set == StandardPropertySet.Appointment && propertyId.Type == MapiPropertyType.Integer)
                        {
                            if (extendedProperty.Value != null && extendedProperty.Value.Length > 0)
                            {
                                // meetingStatus keeps MeetingStatus.None unless this property has
                                // a non-empty value.
                                meetingStatus = EnumUtil.ParseMeetingStatus(extendedProperty.Value);
                            }
                        }
                        else if (propertyId.Id == 34070 && propertyId.Set == StandardPropertySet.Common && propertyId.Type == MapiPropertyType.SystemTime)
                        {
                            // No empty check is done before date values are parsed, here or in the
                            // other ParseDateTime calls. What an empty or missing value produces
                            // depends on Util.ParseDateTime.
                            commonStartTime = Util.ParseDateTime(extendedProperty.Value);
                        }
                        else if (propertyId.Id == 34071 && propertyId.Set == StandardPropertySet.Common && propertyId.Type == MapiPropertyType.SystemTime)
                        {
                            // commonEndTime is not checked against commonStartTime.
                            commonEndTime = Util.ParseDateTime(extendedProperty.Value);
                        }
                        else if (propertyId.Id == 34076 && propertyId.Set == StandardPropertySet.Common && propertyId.Type == MapiPropertyType.Boolean)
                        {
                            if (extendedProperty.Value != null && extendedProperty.Value.Length > 0)
                            {
                                // reminderOverrideDefault follows the guarded bool.Parse pattern.
                                reminderOverrideDefault = bool.Parse(extendedProperty.Value);
                            }
                        }
                        else if (propertyId.Id == 34078 && propertyId.Set == StandardPropertySet.Common && propertyId.Type == MapiPropertyType.Boolean)
                        {
                            if (extendedProperty.Value != null && extendedProperty.Value.Length > 0)
                            {
                                // reminderPlaySound follows the guarded bool.Parse pattern.
                                reminderPlaySound = bool.Parse(extendedProperty.Value);
                            }
                        }
                        else if (propertyId.Id == 34079 && propertyId.Set == StandardPropertySet.Common && propertyId.Type == MapiPropertyType.String)
                        {
                            // reminderSoundFile is kept as text, and an empty value stores an
                            // empty string.
                            reminderSoundFile = extendedProperty.Value;
                        }
                        else if (propertyId.Id == 33300 && propertyId.Set == StandardPropertySet.Appointment && propertyId.Type == MapiPropertyType.Integer)
                        {
                            if (extendedProperty.Value != null && extendedProperty.Value.Length > 0)
                            {
                                // label starts at -1, so -1 means this property was absent or had
                                // an empty value.
                                label = int.Parse(extendedProperty.Value);
                            }
                        }
                        else if (propertyId.Id == 33330 && propertyId.Set == StandardPropertySet.Appointment && propertyId.Type == MapiPropertyType.String)
                        {
                            // The recurrence pattern text is stored without parsing.
                            recurrencePattern = extendedProperty.Value;
                        }
                        else if (propertyId.Id == 33333 && propertyId.Set == StandardPropertySet.Appointment && propertyId.Type == MapiPropertyType.SystemTime)
                        {
                            // recurrenceStart is parsed with the shared date helper.
                            recurrenceStart = Util.ParseDateTime(extendedProperty.Value);
                        }
                        else if (propertyId.Id == 33334 && propertyId.Set == StandardPropertySet.Appointment && propertyId.Type == MapiPropertyType.SystemTime)
                        {
                            // recurrenceEnd is not checked against recurrenceStart.
                            recurrenceEnd = Util.ParseDateTime(extendedProperty.Value);
                        }
                        else if (propertyId.Id == 34096 && propertyId.Set == StandardPropertySet.Common && propertyId.Type == MapiPropertyType.String)
                        {
                            // flagRequest is kept as text.
                            flagRequest = extendedProperty.Value;
                        }
                        else if (propertyId.Id == 34068 && propertyId.Set == StandardPropertySet.Common && propertyId.Type == MapiPropertyType.Boolean && extendedProperty.Value != null && extendedProperty.Value.Length > 0)
                        {
                            // Here the empty check is part of the branch condition. An empty value
                            // fails the test and, as no branch follows, leaves hideAttachments
                            // untouched, with the same result as the guarded branches above.
                            hideAttachments = bool.Parse(extendedProperty.Value);
                        }
                    }

                    // The property is added only after the typed matching. If a value parse above
                    // throws, the property is never added to extendedProperties.
                    extendedProperties.Add(extendedProperty);
                }

                // This test runs after every branch, including the ones that consumed children.
                // When the reader sits on the closing MeetingRequest tag, or on a self-closing
                // MeetingRequest, the loop ends without reading past it.
                if (reader.LocalName == "MeetingRequest" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    // The break leaves the reader on the MeetingRequest end tag, or on the
                    // self-closing start tag, and the caller resumes from there.
                    break;
                }

                // A node that no branch matched is stepped over one node at a time. An unknown
                // element that has children is walked into, and its children are then tested
                // against the same branches as direct children.
                reader.Read();
            }
        }

        /// <summary>
        /// Gets the meeting request type.
        /// </summary>
        public MeetingRequestType Type
        {
            get
            {
                // There is no setter, so the value comes only from Parse. It is the enum's default
                // when no usable MeetingRequestType was read.
                return type;
            }
        }

        /// <summary>
        /// Gets the intended free busy status.
        /// </summary>
        public LegacyFreeBusy IntendedFreeBusyStatus
        {
            get
            {
                // LegacyFreeBusy.None when the IntendedFreeBusyStatus child was missing or empty.
                return intendedFreeBusyStatus;
            }
        }

        /// <summary>
        /// Gets the change highlights.
        /// </summary>
        public ChangeHighlights ChangeHighlights
        {
            get
            {
                // Null when no ChangeHighlights child was read.
                return changeHighlights;
            }
        }

        /// <summary>
        /// Gets the reminder next time.
        /// </summary>
        public DateTime ReminderNextTime
        {
            get
            {
                // DateTime.MinValue when no ReminderNextTime element was read.
                return reminderNextTime;
            }
        }

        /// <summary>
        /// Gets the wall clock.
        /// </summary>
        public DateTime StartWallClock
        {
            get
            {
                // DateTime.MinValue when StartWallClock was absent.
                return startWallClock;
            }
        }

        /// <summary>
        /// Gets the wall clock.
        /// </summary>
        public DateTime EndWallClock
        {
            get
            {
                // DateTime.MinValue when EndWallClock was absent.
                return endWallClock;
            }
        }

        /// <summary>
        /// Gets the start time.
        /// </summary>
        public DateTime StartTime
        {
            get
            {
                // Value taken from the Start element, or DateTime.MinValue when it was absent.
                return startTime;
            }
        }

        /// <summary>
        /// Gets the end time.
        /// </summary>
        public DateTime EndTime
        {
            get
            {
                // Value taken from the End element, or DateTime.MinValue when it was absent.
                return endTime;
            }
        }

        /// <summary>
        /// Gets the original start time.
        /// </summary>
        public DateTime OriginalStartTime
        {
            get
            {
                // Value taken from the OriginalStart element.
                return originalStartTime;
            }
        }

        /// <summary>
        /// Gets the value indicating whether is all day event.
        /// </summary>
        public bool IsAllDayEvent
        {
            get
            {
                // False both when the element said false and when it was absent or empty.
                return isAllDayEvent;
            }
        }

        /// <summary>
        /// Gets the legacy free busy status.
        /// </summary>
        public LegacyFreeBusy LegacyFreeBusyStatus
        {
            get
            {
                // LegacyFreeBusy.None when LegacyFreeBusyStatus was absent or empty.
                return legacyFreeBusyStatus;
            }
        }

        /// <summary>
        /// Gets the location.
        /// </summary>
        public string Location
        {
            get
            {
                // Null when the Location element was absent, and empty when it was present but
                // blank.
                return location;
            }
        }

        /// <summary>
        /// Gets the when.
        /// </summary>
        public string When
        {
            get
            {
                // Null when no When element was read.
                return when;
            }
        }

        /// <summary>
        /// Gets the value indicating whether is meeting.
        /// </summary>
        public bool IsMeeting
        {
            get
            {
                // False when IsMeeting was absent or empty.
                return isMeeting;
            }
        }

        /// <summary>
        /// Gets the value indicating whether is cancelled.
        /// </summary>
        public bool IsCancelled
        {
            get
            {
                // False when IsCancelled was absent or empty.
                return isCancelled;
            }
        }

        /// <summary>
        /// Gets the value indicating whether is recurring.
        /// </summary>
        public bool IsRecurring
        {
            get
            {
                // False when IsRecurring was absent or empty, whatever the Recurrence getter
                // returns.
                return isRecurring;
            }
        }

        /// <summary>
        /// Gets the value indicating whether meeting request was sent.
        /// </summary>
        public bool MeetingRequestWasSent
        {
            get
            {
                // False when MeetingRequestWasSent was absent or empty.
                return meetingRequestWasSent;
            }
        }

        /// <summary>
        /// Gets the instance type.
        /// </summary>
        public InstanceType InstanceType
        {
            get
            {
                // InstanceType.None when no CalendarItemType child was read or its text was empty.
                return instanceType;
            }
        }

        /// <summary>
        /// Gets the my response.
        /// </summary>
        public ResponseType MyResponse
        {
            get
            {
                // ResponseType.None when MyResponseType was absent. The responseType field filled
                // from the ResponseType element is separate.
                return myResponse;
            }
        }

        /// <summary>
        /// Gets the organizer.
        /// </summary>
        public Mailbox Organizer
        {
            get
            {
                // Null when no Organizer child was read.
                return organizer;
            }
        }

        /// <summary>
        /// Gets the required attendees.
        /// </summary>
        public IList<Attendee> RequiredAttendees
        {
            // The live list is returned, so changes made by callers are visible through this
            // object.
            get
            {
                return requiredAttendees;
            }
        }

        /// <summary>
        /// Gets the optional attendees.
        /// </summary>
        public IList<Attendee> OptionalAttendees
        {
            get
            {
                // Returns the same list instance that Parse filled, never a copy.
                return optionalAttendees;
            }
        }

        /// <summary>
        /// Gets the resources.
        /// </summary>
        public IList<Attendee> Resources
        {
            get
            {
                // Returns the same list instance that Parse filled, empty when there was no
                // Resources element.
                return resources;
            }
        }

        /// <summary>
        /// Gets the conflicting meeting count.
        /// </summary>
        public int ConflictingMeetingCount
        {
            get
            {
                // 0 when ConflictingMeetingCount was absent or empty.
                return conflictingMeetingCount;
            }
        }

        /// <summary>
        /// Gets the adjacent meeting count.
        /// </summary>
        public int AdjacentMeetingCount
        {
            get
            {
                // 0 when AdjacentMeetingCount was absent or empty.
                return adjacentMeetingCount;
            }
        }

        /// <summary>
        /// Gets the conflicting meetings.
        /// </summary>
        public IList<Item> ConflictingMeetings
        {
            // Items here are Appointment instances built from CalendarItem elements.
            get
            {
                return conflictingMeetings;
            }
        }

        /// <summary>
        /// Gets the adjacent meetings.
        /// </summary>
        public IList<Item> AdjacentMeetings
        {
            get
            {
                // Entries are Appointment objects built from CalendarItem children of
                // AdjacentMeetings, and the list is returned without copying.
                return adjacentMeetings;
            }
        }

        /// <summary>
        /// Gets the duration.
        /// </summary>
        public string Duration
        {
            get
            {
                // Null when no Duration element was read.
                return duration;
            }
        }
 
        /// <summary>
        /// Gets the time zone.
        /// </summary>
        public string TimeZone
        {
            get
            {
                // Returns the string field timeZone, not the structured meetingTimeZone.
                return timeZone;
            }
        }

        /// <summary>
        /// Gets the reply time.
        /// </summary>
        public DateTime ReplyTime
        {
            get
            {
                // DateTime.MinValue when AppointmentReplyTime was absent.
                return replyTime;
            }
        }

        /// <summary>
        /// Gets the sequence number.
        /// </summary>
        public int SequenceNumber
        {
            get
            {
                // 0 when AppointmentSequenceNumber was absent or empty.
                return sequenceNumber;
            }
        }

        /// <summary>
        /// Gets the state.
        /// </summary>
        public int State
        {
            // Raw AppointmentState value, as sent.
            get
            {
                return state;
            }
        }

        /// <summary>
        /// Gets the recurrence.
        /// </summary>
        public Recurrence Recurrence
        {
            get
            {
                // Null when no Recurrence child was read.
                return recurrence;
            }
        }

        /// <summary>
        /// Gets the first occurrence.
        /// </summary>
        public Occurrence FirstOccurrence
        {
            get
            {
                // Null when no FirstOccurrence child was read.
                return firstOccurrence;
            }
        }

        /// <summary>
        /// Gets the last occurrence.
        /// </summary>
        public Occurrence LastOccurrence
        {
            get
            {
                // Null when no LastOccurrence child was read.
                return lastOccurrence;
            }
        }

        /// <summary>
        /// Gets the modified occurrences.
        /// </summary>
        public IList<Occurrence> ModifiedOccurrences
        {
            get
            {
                // Returns the same list instance that Parse filled, empty when there was no
                // ModifiedOccurrences element.
                return modifiedOccurrences;
            }
        }

        /// <summary>
        /// Gets the deleted occurrences.
        /// </summary>
        public IList<DeletedOccurrence> DeletedOccurrences
        {
            get
            {
                // Returns the same list instance that Parse filled.
                return deletedOccurrences;
            }
        }

        /// <summary>
        /// Gets the meeting time zone.
        /// </summary>
        public TimeZone MeetingTimeZone
        {
            get
            {
                // Null when no MeetingTimeZone child was read.
                return meetingTimeZone;
            }
        }

        /// <summary>
        /// Gets the time zone definition start time.
        /// </summary>
        public TimeZoneDefinition StartTimeZone
        {
            get
            {
                // Null when no StartTimeZone child was read.
                return startTimeZone;
            }
        }

        /// <summary>
        /// Gets the time zone definition end time.
        /// </summary>
        public TimeZoneDefinition EndTimeZone
        {
            get
            {
                // Null when no EndTimeZone child was read.
                return endTimeZone;
            }
        }

        /// <summary>
        /// Gets the conference type.
        /// </summary>
        public int ConferenceType
        {
            get
            {
                // Raw integer, 0 when ConferenceType was absent or empty.
                return conferenceType;
            }
        }

        /// <summary>
        /// Gets the value indicating whether a new time is allowed to be proposed.
        /// </summary>
        public bool AllowNewTimeProposal
        {
            get
            {
                // False when AllowNewTimeProposal was absent or empty.
                return allowNewTimeProposal;
            }
        }

        /// <summary>
        /// Gets the value indicating whether the calendar item is an online meeting.
        /// </summary>
        public bool IsOnlineMeeting
        {
            get
            {
                // False when IsOnlineMeeting was absent or empty.
                return isOnlineMeeting;
            }
        }

        /// <summary>
        /// Gets the meeting workspace url.
        /// </summary>
        public string MeetingWorkspaceUrl
        {
            get
            {
                // Null when no MeetingWorkspaceUrl element was read.
                return meetingWorkspaceUrl;
            }
        }

        /// <summary>
        /// Gets the NetShow url.
        /// </summary>
        public string NetShowUrl
        {
            get
            {
                // Null when no NetShowUrl element was read.
                return netShowUrl;
            }
        }

        /// <summary>
        /// Gets the enhanced location.
        /// </summary>
        public EnhancedLocation EnhancedLocation
        {
            get
            {
                // Null when no EnhancedLocation child was read.
                return enhancedLocation;
            }
        }

        /// <summary>
        /// Gets the join online meeting url.
        /// </summary>
        public string JoinOnlineMeetingUrl
        {
            get
            {
                // Null when no JoinOnlineMeetingUrl element was read.
                return joinOnlineMeetingUrl;
            }
        }

        /// <summary>
        /// Gets the online meeting settings.
        /// </summary>
        public OnlineMeetingSettings OnlineMeetingSettings
        {
            get
            {
                // Null when no OnlineMeetingSettings child was read.
                return onlineMeetingSettings;
            }
        }

        /// <summary>
        /// Gets the busy status.
        /// </summary>
        public BusyStatus BusyStatus
        {
            get
            {
                // BusyStatus.None unless a non-empty integer extended property with the matching
                // id in the Appointment set was read.
                return busyStatus;
            }
        }

        /// <summary>
        /// Gets the meeting status.
        /// </summary>
        public MeetingStatus MeetingStatus
        {
            get
            {
                // MeetingStatus.None unless the matching integer extended property had a non-empty
                // value.
                return meetingStatus;
            }
        }

        /// <summary>
        /// Gets the response status.
        /// </summary>
        public ResponseStatus ResponseStatus
        {
            get
            {
                // The enum's zero value when no matching property was read, since the field has no
                // initializer.
                return responseStatus;
            }
        }

        /// <summary>
        /// Gets the value indicating whether is the meeting is private.
        /// </summary>
        public bool IsPrivate
        {
            get
            {
                // False when the matching Boolean extended property was absent or empty.
                return isPrivate;
            }
        }

        /// <summary>
        /// Gets the common start time.
        /// </summary>
        public DateTime CommonStartTime
        {
            get
            {
                // DateTime.MinValue when the matching SystemTime property was absent.
                return commonStartTime;
            }
        }

        /// <summary>
        /// Gets the common end time.
        /// </summary>
        public DateTime CommonEndTime
        {
            get
            {
                // DateTime.MinValue when the matching SystemTime property was absent.
                return commonEndTime;
            }
        }

        /// <summary>
        /// Gets teh reminder override default.
        /// </summary>
        public bool ReminderOverrideDefault
        {
            get
            {
                // False when the matching Boolean property was absent or empty.
                return reminderOverrideDefault;
            }
        }

        /// <summary>
        /// Gets the value indicating whether reminder play sound.
        /// </summary>
        public bool ReminderPlaySound
        {
            get
            {
                // False when the matching Boolean property was absent or empty.
                return reminderPlaySound;
            }
        }

        /// <summary>
        /// Gets the reminder sound file.
        /// </summary>
        public string ReminderSoundFile
        {
            get
            {
                // Null when the matching String property was absent.
                return reminderSoundFile;
            }
        }

        /// <summary>
        /// Gets the label.
        /// </summary>
        public int Label
        {
            // -1 when no label property was read.
            get
            {
                return label;
            }
        }

        /// <summary>
        /// Gets the recurrence pattern.
        /// </summary>
        public string RecurrencePattern
        {
            get
            {
                // Null when the matching String property was absent.
                return recurrencePattern;
            }
        }

        /// <summary>
        /// Gets the recurrence start.
        /// </summary>
        public DateTime RecurrenceStart
        {
            get
            {
                // DateTime.MinValue when the matching SystemTime property was absent.
                return recurrenceStart;
            }
        }

        /// <summary>
        /// Gets the recurrence end.
        /// </summary>
        public DateTime RecurrenceEnd
        {
            get
            {
                // DateTime.MinValue when the matching SystemTime property was absent.
                return recurrenceEnd;
            }
        }

        /// <summary>
        /// Gets the priority.
        /// </summary>
        public Priority Priority
        {
            get
            {
                // Priority.None when no non-empty priority tag was read.
                return priority;
            }
        }
    }
}
