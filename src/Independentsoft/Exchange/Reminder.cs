/*
 * Holds one reminder as read from Exchange XML: subject, location, reminder, start and end times,
 * the item ids, group and UID. Only the internal reader constructor fills it. Parse matches child
 * elements by local name and namespace and stops at the end of the Reminder element. Every
 * property is read-only and there is no XML writer, so an instance built with the public
 * constructor keeps its default values.
 */
using System;
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a reminder object.
    /// </summary>
    public class Reminder
    {
        private string subject;
        private string location;
        /// <summary>
        /// The DateTime fields stay at DateTime.MinValue, their default, when their element is
        /// absent.
        /// </summary>
        private DateTime time;
        private DateTime startTime;
        private DateTime endTime;
        /// <summary>
        /// Null until an ItemId element is read.
        /// </summary>
        private ItemId itemId;
        private ItemId recurringMasterItemId;
        /// <summary>
        /// None marks a missing or empty ReminderGroup element.
        /// </summary>
        private ReminderGroup group = ReminderGroup.None;
        private string uid;

        /// <summary>
        /// Initializes a new instance of the Reminder class.
        /// </summary>
        public Reminder()
        {

        }

        /// <summary>
        /// Expects the reader at the Reminder start tag and leaves it on that element's end tag.
        /// </summary>
        internal Reminder(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "Subject" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    subject = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "Location" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    location = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReminderTime" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string timeText = reader.ReadString();
                    // The text goes to Util.ParseDateTime whether or not it is empty, whereas the
                    // group field checks for empty text first.
                    time = Util.ParseDateTime(timeText);
                }
                else if (reader.IsStartElement() && reader.LocalName == "StartDate" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string timeText = reader.ReadString();
                    startTime = Util.ParseDateTime(timeText);
                }
                else if (reader.IsStartElement() && reader.LocalName == "EndDate" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string timeText = reader.ReadString();
                    endTime = Util.ParseDateTime(timeText);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ItemId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // ItemId receives the reader at this start tag together with the element name
                    // to look for.
                    itemId = new ItemId(reader, "ItemId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "RecurringMasterItemId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Built the same way as ItemId, but passes the RecurringMasterItemId name
                    // instead.
                    recurringMasterItemId = new ItemId(reader, "RecurringMasterItemId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReminderGroup" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string groupText = reader.ReadString();

                    if (groupText != null && groupText.Length > 0)
                    {
                        group = EnumUtil.ParseReminderGroup(groupText);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "UID" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    uid = reader.ReadString();
                }

                // Matches Reminder exactly: ReminderTime and ReminderGroup share the prefix but
                // not the local name, so their end tags don't end the loop.
                if (reader.LocalName == "Reminder" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                // Advances one node; the loop looks only at the current node, so elements are
                // visited in document order.
                reader.Read();
            }
        }

        public string Subject
        {
            get { return subject; }
        }

        public string Location
        {
            get { return location; }
        }

        public DateTime Time
        {
            get { return time; }
        }

        public DateTime StartTime
        {
            get { return startTime; }
        }

        public DateTime EndTime
        {
            get { return endTime; }
        }

        public ItemId ItemId
        {
            get { return itemId; }
        }

        public ItemId RecurringMasterItemId
        {
            get { return recurringMasterItemId; }
        }

        public ReminderGroup Group
        {
            get { return group; }
        }

        /// <summary>
        /// Holds the text of the UID element, or null if that element was absent.
        /// </summary>
        public string Uid
        {
            get { return uid; }
        }
    }
}
