using System;
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// A class that represents a calendar event on a calendar.
    /// </summary>   
    public class CalendarEvent
    {
        private DateTime startTime;
        private DateTime endTime;
        /// <summary>
        /// Stays None when BusyType is missing or empty.
        /// </summary>
        private LegacyFreeBusy legacyFreeBusyStatus = LegacyFreeBusy.None;
        private string id;
        private string subject;
        private string location;
        private bool isMeeting;
        private bool isRecurring;
        private bool isException;
        private bool reminderIsSet;
        private bool isPrivate;


        /// <summary>
        /// Initializes a new instance of the CalendarEvent class.
        /// </summary>
        public CalendarEvent()
        {
        }

        /// <summary>
        /// Expects the reader on the CalendarEvent start tag and leaves it on the matching end tag,
        /// or on the element itself if empty.
        /// </summary>
        internal CalendarEvent(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "StartTime" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string startTimeString = reader.ReadString();
                    // StartTime and EndTime stay DateTime default when their elements are absent.
                    startTime = Util.ParseDateTime(startTimeString);
                }
                else if (reader.IsStartElement() && reader.LocalName == "EndTime" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string endTimeString = reader.ReadString();
                    endTime = Util.ParseDateTime(endTimeString);
                }
                else if (reader.IsStartElement() && reader.LocalName == "BusyType" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string legacyFreeBusyStatusString = reader.ReadString();

                    // An empty BusyType keeps the default None instead of passing an empty string
                    // to the enum parser.
                    if (legacyFreeBusyStatusString != null && legacyFreeBusyStatusString.Length > 0)
                    {
                        legacyFreeBusyStatus = EnumUtil.ParseLegacyFreeBusy(legacyFreeBusyStatusString);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "CalendarEventDetails" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The details block is read in its own loop up to its closing tag, so its
                    // children never reach the outer checks.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "ID" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            id = reader.ReadString();
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "Subject" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            subject = reader.ReadString();
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "Location" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            location = reader.ReadString();
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "IsMeeting" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            string isMeetingString = reader.ReadString();

                            // Empty flags leave false; a non-empty value other than true or false,
                            // in any case, throws FormatException from Boolean.Parse.
                            if (isMeetingString != null && isMeetingString.Length > 0)
                            {
                                isMeeting = Boolean.Parse(isMeetingString);
                            }
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "IsRecurring" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            string isRecurringString = reader.ReadString();

                            if (isRecurringString != null && isRecurringString.Length > 0)
                            {
                                isRecurring = Boolean.Parse(isRecurringString);
                            }
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "IsException" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            string isExceptionString = reader.ReadString();

                            if (isExceptionString != null && isExceptionString.Length > 0)
                            {
                                isException = Boolean.Parse(isExceptionString);
                            }
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "IsReminderSet" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            string reminderIsSetString = reader.ReadString();

                            if (reminderIsSetString != null && reminderIsSetString.Length > 0)
                            {
                                reminderIsSet = Boolean.Parse(reminderIsSetString);
                            }
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "IsPrivate" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            string isPrivateString = reader.ReadString();

                            if (isPrivateString != null && isPrivateString.Length > 0)
                            {
                                isPrivate = Boolean.Parse(isPrivateString);
                            }
                        }

                        // Both end tag and self-closing form end the details loop, since an empty
                        // element has no end tag.
                        if (reader.LocalName == "CalendarEventDetails" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }

                // Only a CalendarEvent in the types namespace ends parsing; any other element is
                // skipped by the Read below.
                if (reader.LocalName == "CalendarEvent" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                // Read runs after the end check so that the closing tag of an element parsed above
                // is still seen by that check.
                reader.Read();
            }
        }

        /// <summary>
        /// Gets the start time of the calendar event.
        /// </summary>  
        public DateTime StartTime
        {
            get
            {
                return startTime;
            }
        }

        /// <summary>
        /// Gets the end time of the calendar event.
        /// </summary>  
        public DateTime EndTime
        {
            get
            {
                return endTime;
            }
        }

        /// <summary>
        /// Gets the free or busy status of the attendee during this event.
        /// </summary>  
        public LegacyFreeBusy LegacyFreeBusyStatus
        {
            get
            {
                return legacyFreeBusyStatus;
            }
        }

        /// <summary>
        /// Gets the unique identifier of the calendar item.
        /// </summary>  
        public string Id
        {
            get
            {
                return id;
            }
        }

        /// <summary>
        /// Gets the subject of the item.
        /// </summary>  
        public string Subject
        {
            get
            {
                return subject;
            }
        }

        /// <summary>
        /// Gets the location of the calendar item.
        /// </summary>  
        public string Location
        {
            get
            {
                return location;
            }
        }

        /// <summary>
        /// Gets the IsMeeting value, which indicates whether the calendar item is a meeting.
        /// If the value of this property is true, the calendar item is a meeting. In addition to appearing on the organizer's calendar, a meeting appears in the calendar of each attendee
        /// and includes response management controls.
        /// </summary>  
        public bool IsMeeting
        {
            get
            {
                return isMeeting;
            }
        }

        /// <summary>
        /// Gets the IsRecurring value, which indicates whether the calendar item is a recurring series.
        /// </summary>  
        public bool IsRecurring
        {
            get
            {
                return isRecurring;
            }
        }

        /// <summary>
        /// Gets the IsException value, which indicates whether this item is a recurring series exception.
        /// </summary>  
        public bool IsException
        {
            get
            {
                return isException;
            }
        }

        /// <summary>
        /// Gets the ReminderIsSet value, which indicates whether a reminder has been set on this calendar event.
        /// </summary>  
        public bool ReminderIsSet
        {
            get
            {
                return reminderIsSet;
            }
        }

        /// <summary>
        /// Gets the private value, which indicates whether an item has been marked private.
        /// </summary>  
        public bool IsPrivate
        {
            get
            {
                return isPrivate;
            }
        }
    }
}
