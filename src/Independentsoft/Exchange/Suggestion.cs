/*
 * Reads one t:Suggestion element of a meeting-time suggestion: the time, whether it falls within
 * work time, its quality and the attendee conflicts. Parse walks the element forward and sends
 * IndividualAttendeeConflictData and GroupAttendeeConflictData to their own parsing constructors.
 * The other two conflict kinds are added as objects built without reading the element. Callers
 * tell the conflicts apart by the runtime type of each AttendeeConflict in the list.
 */
using System;
using System.Xml;
using System.Collections.Generic;

namespace Independentsoft.Exchange
{
    public class Suggestion
    {
        private DateTime meetingTime;
        private bool isWorkTime;
        /// <summary>
        /// Stays None unless a non-empty SuggestionQuality element is read.
        /// </summary>
        private SuggestionQuality quality = SuggestionQuality.None;
        private IList<AttendeeConflict> attendeeConflicts = new List<AttendeeConflict>();

        public Suggestion()
        {
            
        }

        /// <summary>
        /// This constructor is public and parses at once, starting from the reader's current
        /// position, which must be at or before the Suggestion start tag.
        /// </summary>
        public Suggestion(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "MeetingTime" && reader.NamespaceURI == Namespace.XMLNS_T)
                {
                    string value = reader.ReadString();
                    // A repeated MeetingTime element replaces the earlier value.
                    meetingTime = Util.ParseDateTime(value);
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsWorkTime" && reader.NamespaceURI == Namespace.XMLNS_T)
                {
                    string value = reader.ReadString();

                    // Empty text keeps false; bool.Parse accepts True or False in any case and
                    // throws FormatException on other text, such as 1.
                    if (value != null && value.Length > 0)
                    {
                        isWorkTime = bool.Parse(value);
                    }                    
                }
                else if (reader.IsStartElement() && reader.LocalName == "SuggestionQuality" && reader.NamespaceURI == Namespace.XMLNS_T)
                {
                    string value = reader.ReadString();
                    
                    if (value != null && value.Length > 0)
                    {
                        quality = EnumUtil.ParseSuggestionQuality(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "AttendeeConflictDataArray" && reader.NamespaceURI == Namespace.XMLNS_T)
                {
                    while (true)
                    {
                        // Conflicts are added in document order whatever their kind, so list
                        // indexes follow the response.
                        if (reader.IsStartElement() && reader.LocalName == "IndividualAttendeeConflictData" && reader.NamespaceURI == Namespace.XMLNS_T)
                        {
                            IndividualAttendeeConflict item = new IndividualAttendeeConflict(reader);
                            attendeeConflicts.Add(item);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "GroupAttendeeConflictData" && reader.NamespaceURI == Namespace.XMLNS_T)
                        {
                            GroupAttendeeConflict item = new GroupAttendeeConflict(reader);
                            attendeeConflicts.Add(item);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "TooBigGroupAttendeeConflictData" && reader.NamespaceURI == Namespace.XMLNS_T)
                        {
                            // Built without the reader, so no data is taken from this element; the
                            // loop then reads through its contents node by node.
                            TooBigGroupAttendeeConflict item = new TooBigGroupAttendeeConflict();
                            attendeeConflicts.Add(item);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "UnknownAttendeeConflictData" && reader.NamespaceURI == Namespace.XMLNS_T)
                        {
                            UnknownAttendeeConflict item = new UnknownAttendeeConflict();
                            attendeeConflicts.Add(item);
                        }
                                              
                        // Stops at the array's end tag or on an empty array element; the outer
                        // loop then reads on to the Suggestion end tag.
                        if (reader.LocalName == "AttendeeConflictDataArray" && reader.NamespaceURI == Namespace.XMLNS_T && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
     
                // Leaves the reader on the Suggestion end tag, or on the element itself if it is
                // empty. SuggestionDay's loop then checks that node for the SuggestionArray end
                // and reads on.
                if (reader.LocalName == "Suggestion" && reader.NamespaceURI == Namespace.XMLNS_T && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        /// <summary>
        /// Gets the suggested meeting time.
        /// </summary>
        public DateTime MeetingTime
        {
            get
            {
                return meetingTime;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the suggested meeting time is within each attendee's configured working time.
        /// </summary>
        public bool IsWorkTime
        {
            get
            {
                return isWorkTime;
            }
        }

        public SuggestionQuality Quality
        {
            get
            {
                return quality;
            }
        }

        /// <summary>
        /// Gets a collection of attendee conflict information.
        /// </summary>
        public IList<AttendeeConflict> AttendeeConflicts
        {
            get
            {
                return attendeeConflicts;
            }
        }
    }
}
