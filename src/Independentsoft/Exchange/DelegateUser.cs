/*
 * A delegate of a mailbox: the user, the permission level on each of the six default folders, and
 * whether the delegate gets copies of meeting messages and may see private items. ToXml writes the
 * DelegateUser element of AddDelegate/UpdateDelegate; the reader constructor reads one from a
 * delegate response. A folder level left at NotDefined is not written, so the server keeps it.
 */
using System.Xml;

namespace Independentsoft.Exchange
{
    public class DelegateUser
    {
        /// <summary>
        /// Null until set or parsed; ToXml then writes no UserId element.
        /// </summary>
        private UserId userId;
        /// <summary>
        /// NotDefined is the only value LevelToXml drops, so each of the six levels starts out left
        /// out of the request.
        /// </summary>
        private DelegateFolderPermissionLevel calendarFolderPermissionLevel = DelegateFolderPermissionLevel.NotDefined;
        private DelegateFolderPermissionLevel tasksFolderPermissionLevel = DelegateFolderPermissionLevel.NotDefined;
        private DelegateFolderPermissionLevel inboxFolderPermissionLevel = DelegateFolderPermissionLevel.NotDefined;
        private DelegateFolderPermissionLevel contactsFolderPermissionLevel = DelegateFolderPermissionLevel.NotDefined;
        private DelegateFolderPermissionLevel notesFolderPermissionLevel = DelegateFolderPermissionLevel.NotDefined;
        private DelegateFolderPermissionLevel journalFolderPermissionLevel = DelegateFolderPermissionLevel.NotDefined;
        /// <summary>
        /// Unlike the levels, both flags are always written by ToXml, so their false default is
        /// sent as an explicit false.
        /// </summary>
        private bool receiveCopiesOfMeetingMessages;
        private bool viewPrivateItems;

        public DelegateUser()
        {
        }

        public DelegateUser(UserId userId)
        {
            this.userId = userId;
        }

        /// <summary>
        /// Expects the reader on the DelegateUser start tag; on return it rests on that element's
        /// end tag, or on the element itself if it was empty.
        /// </summary>
        internal DelegateUser(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            // Stops at the DelegateUser end tag, which the server writes in the messages namespace.
            while (true)
            {
                // Children are matched wherever they appear inside the element, so the level
                // elements are found whether or not they sit inside a DelegatePermissions wrapper,
                // since Read steps into the wrapper like any other node.
                if (reader.IsStartElement("UserId", "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    userId = new UserId(reader);
                }
                else if (reader.IsStartElement("CalendarFolderPermissionLevel", "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    // ReadString leaves the reader on the child's end tag, which the stop test
                    // below does not match, so the following Read moves on to the next child.
                    calendarFolderPermissionLevel = EnumUtil.ParseDelegateFolderPermissionLevel(reader.ReadString());
                }
                else if (reader.IsStartElement("TasksFolderPermissionLevel", "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    tasksFolderPermissionLevel = EnumUtil.ParseDelegateFolderPermissionLevel(reader.ReadString());
                }
                else if (reader.IsStartElement("InboxFolderPermissionLevel", "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    inboxFolderPermissionLevel = EnumUtil.ParseDelegateFolderPermissionLevel(reader.ReadString());
                }
                else if (reader.IsStartElement("ContactsFolderPermissionLevel", "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    contactsFolderPermissionLevel = EnumUtil.ParseDelegateFolderPermissionLevel(reader.ReadString());
                }
                else if (reader.IsStartElement("NotesFolderPermissionLevel", "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    notesFolderPermissionLevel = EnumUtil.ParseDelegateFolderPermissionLevel(reader.ReadString());
                }
                else if (reader.IsStartElement("JournalFolderPermissionLevel", "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    journalFolderPermissionLevel = EnumUtil.ParseDelegateFolderPermissionLevel(reader.ReadString());
                }
                else if (reader.IsStartElement("ReceiveCopiesOfMeetingMessages", "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    // bool.Parse accepts true or false in any letter case and throws on anything
                    // else, including an empty element; the exception propagates out of this
                    // constructor.
                    receiveCopiesOfMeetingMessages = bool.Parse(reader.ReadString());
                }
                else if (reader.IsStartElement("ViewPrivateItems", "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    viewPrivateItems = bool.Parse(reader.ReadString());
                }

                // Only the local name is compared, not the namespace, so any end tag named
                // DelegateUser ends the loop.
                if (reader.LocalName == "DelegateUser" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        /// <summary>
        /// Output order is user, then permissions, then the two flags.
        /// </summary>
        internal string ToXml()
        {
            string xml = "<t:DelegateUser>";

            if (userId != null)
            {
                xml += userId.ToXml();
            }

            // The DelegatePermissions wrapper is written even when every level is NotDefined,
            // which gives an empty wrapper; with only the calendar level set it holds exactly one
            // child.
            xml += "<t:DelegatePermissions>";
            xml += LevelToXml("CalendarFolderPermissionLevel", calendarFolderPermissionLevel);
            xml += LevelToXml("TasksFolderPermissionLevel", tasksFolderPermissionLevel);
            xml += LevelToXml("InboxFolderPermissionLevel", inboxFolderPermissionLevel);
            xml += LevelToXml("ContactsFolderPermissionLevel", contactsFolderPermissionLevel);
            xml += LevelToXml("NotesFolderPermissionLevel", notesFolderPermissionLevel);
            xml += LevelToXml("JournalFolderPermissionLevel", journalFolderPermissionLevel);
            xml += "</t:DelegatePermissions>";

            // Booleans are written as lower-case true or false, the same text bool.Parse reads
            // back in Parse.
            xml += "<t:ReceiveCopiesOfMeetingMessages>" + (receiveCopiesOfMeetingMessages ? "true" : "false") + "</t:ReceiveCopiesOfMeetingMessages>";
            xml += "<t:ViewPrivateItems>" + (viewPrivateItems ? "true" : "false") + "</t:ViewPrivateItems>";
            xml += "</t:DelegateUser>";

            return xml;
        }

        /// <summary>
        /// Returns an empty string for NotDefined so that folder's element is left out; any other
        /// level is turned into its text by the enum-to-string overload of
        /// ParseDelegateFolderPermissionLevel, the counterpart of the string overload used in
        /// Parse.
        /// </summary>
        private static string LevelToXml(string name, DelegateFolderPermissionLevel level)
        {
            if (level == DelegateFolderPermissionLevel.NotDefined)
            {
                return "";
            }

            return "<t:" + name + ">" + EnumUtil.ParseDelegateFolderPermissionLevel(level) + "</t:" + name + ">";
        }

        /// <summary>
        /// The setter does no checks; null is accepted and simply leaves the UserId out of ToXml.
        /// </summary>
        public UserId UserId
        {
            get { return userId; }
            set { userId = value; }
        }

        /// <summary>
        /// Setting a level back to NotDefined removes it from the next ToXml output.
        /// </summary>
        public DelegateFolderPermissionLevel CalendarFolderPermissionLevel
        {
            get { return calendarFolderPermissionLevel; }
            set { calendarFolderPermissionLevel = value; }
        }

        public DelegateFolderPermissionLevel TasksFolderPermissionLevel
        {
            get { return tasksFolderPermissionLevel; }
            set { tasksFolderPermissionLevel = value; }
        }

        public DelegateFolderPermissionLevel InboxFolderPermissionLevel
        {
            get { return inboxFolderPermissionLevel; }
            set { inboxFolderPermissionLevel = value; }
        }

        public DelegateFolderPermissionLevel ContactsFolderPermissionLevel
        {
            get { return contactsFolderPermissionLevel; }
            set { contactsFolderPermissionLevel = value; }
        }

        public DelegateFolderPermissionLevel NotesFolderPermissionLevel
        {
            get { return notesFolderPermissionLevel; }
            set { notesFolderPermissionLevel = value; }
        }

        public DelegateFolderPermissionLevel JournalFolderPermissionLevel
        {
            get { return journalFolderPermissionLevel; }
            set { journalFolderPermissionLevel = value; }
        }

        public bool ReceiveCopiesOfMeetingMessages
        {
            get { return receiveCopiesOfMeetingMessages; }
            set { receiveCopiesOfMeetingMessages = value; }
        }

        public bool ViewPrivateItems
        {
            get { return viewPrivateItems; }
            set { viewPrivateItems = value; }
        }
    }
}
