/*
 * Builds a read-only meeting suggestion from an XML reader that sits inside a MeetingSuggestion
 * element in the Exchange types namespace. The internal constructor passes the reader to Parse.
 * Parse walks the nodes forward, copies the text of known child elements into fields and collects
 * EmailUser entries from Attendees. It stops at the end of the MeetingSuggestion element. The
 * properties then expose those fields, and ToString picks the best available label.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents a meeting suggestion.
	/// </summary>
	public class MeetingSuggestion
	{
        /// <summary>
        /// Keeps Other when the Position element is absent or has empty text.
        /// </summary>
        private Position position = Position.Other;
        private string location;
        private string meeting;
        private string subject;
        private DateTime startTime;
        private DateTime endTime;
        /// <summary>
        /// Starts empty and only grows during parsing; the Attendees getter returns this same list,
        /// so changes made by callers show up in this object.
        /// </summary>
        private IList<EmailUser> attendees = new List<EmailUser>();

        /// <summary>
        /// Leaves every field at its default, so Subject and Meeting are null and both times are
        /// DateTime.MinValue.
        /// </summary>
        public MeetingSuggestion()
        {
        }

		internal MeetingSuggestion(XmlTextReader reader)
		{
			Parse(reader);			
		}

        /// <summary>
        /// Expects the reader to be at or inside the MeetingSuggestion element, and leaves it on
        /// that element's closing tag, or on the element itself if it is empty, so the caller can
        /// continue from there.
        /// </summary>
        private void Parse(XmlTextReader reader)
		{
			while(true)
			{
                if (reader.IsStartElement() && reader.LocalName == "Position" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // ReadString returns the element's text content, and an empty result is
                    // ignored so the default position stays.
                    string valueString = reader.ReadString();
                    if (valueString != null && valueString.Length > 0)
                    {
                        position = EnumUtil.ParsePosition(valueString);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Location" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    location = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "MeetingString" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    meeting = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "Subject" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    subject = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "StartTime" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string valueString = reader.ReadString();
                    // The text goes to Util.ParseDateTime without the empty check used for
                    // Position.
                    startTime = Util.ParseDateTime(valueString);
                }
                else if (reader.IsStartElement() && reader.LocalName == "EndTime" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string valueString = reader.ReadString();
                    endTime = Util.ParseDateTime(valueString);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Attendees" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The inner loop consumes the whole Attendees subtree, so the outer loop
                    // resumes after it.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "EmailUser" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // The EmailUser constructor reads from the same reader and advances
                            // it.
                            EmailUser emailUser = new EmailUser(reader);
                            attendees.Add(emailUser);
                        }

                        // Stops on </Attendees> or on an empty <Attendees/>; an empty element adds
                        // no attendees.
                        if (reader.LocalName == "Attendees" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }

                // Checked after every branch, so an empty <MeetingSuggestion/> or its closing tag
                // ends parsing before another Read would move past the element.
                if (reader.LocalName == "MeetingSuggestion" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
			}
		}

        /// <summary>
        /// Gets string representation of the object.
        /// </summary>
        /// <returns>String representation.</returns>
        public override string ToString()
        {
            // For example, with a null subject and a meeting string "Review", this returns
            // "Review"; if both are null, the base type name is returned.
            if (subject != null)
            {
                return subject;
            }
            else if (meeting != null)
            {
                return meeting;
            }

            return base.ToString();
        }

        /// <summary>
        /// Gets Free/Busy information for that attendee.
        /// </summary>
        public Position Position
        {
            get { return position; }
        }

        /// <summary>
        /// Gets location of the suggestion.
        /// </summary>
        public string Location
        {
            get { return location; }
        }

        /// <summary>
        /// Gets meeting represented by the suggestion.
        /// </summary>
        public string Meeting
        {
            get { return meeting; }
        }

        /// <summary>
        /// Gets subject of the suggestion.
        /// </summary>
        public string Subject
        {
            get { return subject; }
        }

        /// <summary>
        /// Gets start date/time of the suggestion.
        /// </summary>
        public DateTime StartTime
        {
            get { return startTime; }
        }

        /// <summary>
        /// Gets end date/time of the suggestion.
        /// </summary>
        public DateTime EndTime
        {
            get { return endTime; }
        }

        /// <summary>
        /// Gets a collection of email user objects.
        /// </summary>
        public IList<EmailUser> Attendees
        {
            get { return attendees; }
        }
    }
}
