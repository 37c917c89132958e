/*
 * Holds one colour category and converts it between the attributes of a category XML element and a
 * self-closing element string. The internal reader constructor calls Parse, which reads only the
 * current element's attributes and leaves every absent or empty one at its field default. ToXml
 * writes the fields back as attributes on a new element. Some values are always written, including
 * colour, shortcut, usage count and last session. Name and guid are written only when non-null,
 * each date only when it is later than a fixed cutoff, and the rename flag only when it is true.
 * CategoryList creates one instance for each category element it reads and joins their ToXml
 * output.
 */
using System;
using System.Xml;
using System.Globalization;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents an Exchange category.
    /// </summary>
    public class Category
    {
        /// <summary>
        /// Null when unset or when the name attribute is absent, and then ToXml leaves the name
        /// attribute out entirely.
        /// </summary>
        private string name;
        /// <summary>
        /// Starts at None so a category built without a colour still serialises a colour attribute,
        /// because ToXml always writes this field.
        /// </summary>
        private CategoryColor color = CategoryColor.None;
        private KeyboardShortcut keyboardShortcut = KeyboardShortcut.None;
        /// <summary>
        /// Zero by default and always written, so a category that was never read from XML
        /// serialises usageCount as 0 rather than omitting it.
        /// </summary>
        private int usageCount;
        /// <summary>
        /// All seven date fields start at default(DateTime), which falls before the cutoff tested
        /// in ToXml, so an unset date produces no attribute.
        /// </summary>
        private DateTime lastTimeUsedNotes;
        private DateTime lastTimeUsedJournal;
        private DateTime lastTimeUsedContacts;
        private DateTime lastTimeUsedTasks;
        private DateTime lastTimeUsedCalendar;
        private DateTime lastTimeUsedMail;
        private DateTime lastTimeUsed;
        /// <summary>
        /// Always written by ToXml, even when it is 0.
        /// </summary>
        private int lastSessionUsed;
        /// <summary>
        /// Kept as a plain string and never parsed or checked as a GUID; it is written back only
        /// when non-null.
        /// </summary>
        private string guid;
        /// <summary>
        /// Set to true by Parse only for the exact text 1, and ToXml writes it back in that same
        /// form.
        /// </summary>
        private bool renameOnFirstUse;

        /// <summary>
        /// Constructor.
        /// </summary>
        public Category()
        {
                       
        }

        /// <summary>
        /// Constructs a <see cref="Category"/> with the specified name.
        /// </summary>
        /// <param name="name">The category name.</param> 
        public Category(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Constructs a <see cref="Category"/> with the specified name and color.
        /// </summary>
        /// <param name="name">The category name.</param> 
        /// <param name="color">The category color.</param>
        public Category(string name, CategoryColor color)
        {
            this.name = name;
            this.color = color;
        }

        /// <summary>
        /// Constructs a <see cref="Category"/> with the specified name and color and keyboard shortcut key.
        /// </summary>
        /// <param name="name">The category name.</param> 
        /// <param name="color">The category color.</param>
        /// <param name="keyboardShortcut">The category keyboard shortcut key.</param>
        public Category(string name, CategoryColor color,KeyboardShortcut keyboardShortcut)
        {
            this.name = name;
            this.color = color;
            this.keyboardShortcut = keyboardShortcut;
        }

        /// <summary>
        /// The reader must already be on a category element, because Parse reads attributes from
        /// the current node and never moves the reader. CategoryList relies on that and keeps
        /// reading from where it left off.
        /// </summary>
        internal Category(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            // GetAttribute returns null for a missing attribute, so name and guid stay null and
            // are later omitted by ToXml.
            name = reader.GetAttribute("name");
            guid = reader.GetAttribute("guid");
            string categoryColor = reader.GetAttribute("color");
            string categoryKeyboardShortcut = reader.GetAttribute("keyboardShortcut");
            string usageCountString = reader.GetAttribute("usageCount");
            string lastTimeUsedNotesString = reader.GetAttribute("lastTimeUsedNotes");
            string lastTimeUsedJournalString = reader.GetAttribute("lastTimeUsedJournal");
            string lastTimeUsedContactsString = reader.GetAttribute("lastTimeUsedContacts");
            string lastTimeUsedTasksString = reader.GetAttribute("lastTimeUsedTasks");
            string lastTimeUsedCalendarString = reader.GetAttribute("lastTimeUsedCalendar");
            string lastTimeUsedMailString = reader.GetAttribute("lastTimeUsedMail");
            string lastTimeUsedString = reader.GetAttribute("lastTimeUsed");
            string lastSessionUsedString = reader.GetAttribute("lastSessionUsed");
            string renameOnFirstUseString = reader.GetAttribute("renameOnFirstUse");

            // A missing or empty colour attribute leaves the field at None instead of passing an
            // empty string to EnumUtil.
            if (categoryColor != null && categoryColor.Length > 0)
            {
                color = EnumUtil.ParseCategoryColor(categoryColor);
            }

            if (categoryKeyboardShortcut != null && categoryKeyboardShortcut.Length > 0)
            {
                keyboardShortcut = EnumUtil.ParseKeyboardShortcut(categoryKeyboardShortcut);
            }    
 
            // int.Parse throws on non-numeric or out-of-range text. For example, a usageCount of
            // 1.5 makes the constructor throw instead of returning a partly filled category.
            if (usageCountString != null && usageCountString.Length > 0)
            {
                usageCount = int.Parse(usageCountString);
            }

            // Each date attribute is converted only when present and non-empty, so a missing
            // attribute keeps default(DateTime) and is then skipped by ToXml.
            if (lastTimeUsedNotesString != null && lastTimeUsedNotesString.Length > 0)
            {
                lastTimeUsedNotes = Util.ParseDateTime(lastTimeUsedNotesString);
            }

            if (lastTimeUsedJournalString != null && lastTimeUsedJournalString.Length > 0)
            {
                lastTimeUsedJournal = Util.ParseDateTime(lastTimeUsedJournalString);
            }

            if (lastTimeUsedContactsString != null && lastTimeUsedContactsString.Length > 0)
            {
                lastTimeUsedContacts = Util.ParseDateTime(lastTimeUsedContactsString);
            }

            if (lastTimeUsedTasksString != null && lastTimeUsedTasksString.Length > 0)
            {
                lastTimeUsedTasks = Util.ParseDateTime(lastTimeUsedTasksString);
            }
            
            if (lastTimeUsedCalendarString != null && lastTimeUsedCalendarString.Length > 0)
            {
                lastTimeUsedCalendar = Util.ParseDateTime(lastTimeUsedCalendarString);
            }

            if (lastTimeUsedMailString != null && lastTimeUsedMailString.Length > 0)
            {
                lastTimeUsedMail = Util.ParseDateTime(lastTimeUsedMailString);
            }

            if (lastTimeUsedString != null && lastTimeUsedString.Length > 0)
            {
                lastTimeUsed = Util.ParseDateTime(lastTimeUsedString);
            }

            if (lastSessionUsedString != null && lastSessionUsedString.Length > 0)
            {
                lastSessionUsed = int.Parse(lastSessionUsedString);
            } 
     
            // Only the exact string 1 sets the flag. A value of true or True leaves it false,
            // because the comparison is ordinal.
            if (renameOnFirstUseString != null && renameOnFirstUseString.Length > 0 && renameOnFirstUseString == "1")
            {
                renameOnFirstUse = true;
            }
        }

        /// <summary>
        /// Builds the element by string concatenation in a fixed order: name, color,
        /// keyboardShortcut, usageCount, the seven dates, lastSessionUsed, guid, then
        /// renameOnFirstUse. Each attribute is preceded by a space.
        /// </summary>
        internal string ToXml()
        {
            string xml = "<category ";            

            if (name != null)
            {
                xml += " name=\"" + Util.EncodeEscapeCharacters(name) + "\"";
            }

            // Colour and shortcut are converted back to text through EnumUtil and are written on
            // every call, whatever their value.
            xml += " color=\"" + EnumUtil.ParseCategoryColor(color) + "\"";

            xml += " keyboardShortcut=\"" + EnumUtil.ParseKeyboardShortcut(keyboardShortcut) + "\"";
           
            xml += " usageCount=\"" + usageCount.ToString() + "\"";

            // CompareTo greater than zero means strictly later than the cutoff. A value equal to
            // the cutoff, or any earlier one such as default(DateTime), is left out.
            if (lastTimeUsedNotes.CompareTo(new DateTime(1601, 1, 2)) > 0)
            {
                // The value is converted to UTC and formatted in the invariant culture with
                // millisecond precision and a Z suffix. A time of 30.1234567 seconds is written as
                // 30.123, so finer ticks do not survive a round trip.
                xml += " lastTimeUsedNotes=\"" + lastTimeUsedNotes.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture) + "\"";
            }

            if (lastTimeUsedJournal.CompareTo(new DateTime(1601, 1, 2)) > 0)
            {
                xml += " lastTimeUsedJournal=\"" + lastTimeUsedJournal.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture) + "\"";
            }

            if (lastTimeUsedContacts.CompareTo(new DateTime(1601, 1, 2)) > 0)
            {
                xml += " lastTimeUsedContacts=\"" + lastTimeUsedContacts.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture) + "\"";
            }

            if (lastTimeUsedTasks.CompareTo(new DateTime(1601, 1, 2)) > 0)
            {
                xml += " lastTimeUsedTasks=\"" + lastTimeUsedTasks.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture) + "\"";
            }

            if (lastTimeUsedCalendar.CompareTo(new DateTime(1601, 1, 2)) > 0)
            {
                xml += " lastTimeUsedCalendar=\"" + lastTimeUsedCalendar.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture) + "\"";
            }

            if (lastTimeUsedMail.CompareTo(new DateTime(1601, 1, 2)) > 0)
            {
                xml += " lastTimeUsedMail=\"" + lastTimeUsedMail.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture) + "\"";
            }

            if (lastTimeUsed.CompareTo(new DateTime(1601, 1, 2)) > 0)
            {
                xml += " lastTimeUsed=\"" + lastTimeUsed.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture) + "\"";
            }

            // Written even when zero, as usageCount is.
            xml += " lastSessionUsed=\"" + lastSessionUsed.ToString() + "\"";

            if (guid != null)
            {
                xml += " guid=\"" + Util.EncodeEscapeCharacters(guid) + "\"";
            }                    

            // False is expressed by leaving the attribute out, which Parse reads back as false.
            if (renameOnFirstUse)
            {
                xml += " renameOnFirstUse=\"1\"";
            }

            // The element carries no namespace of its own, so it inherits the default namespace
            // that CategoryList.ToXml declares on the enclosing categories element. That is the
            // namespace Parse looks for.
            xml += " />";

            return xml;
        }
      
        /// <summary>
        /// Gets or sets the category's name.
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Gets or sets the category's color.
        /// </summary>
        public CategoryColor Color
        {
            get { return color; }
            set { color = value; }
        }

        /// <summary>
        /// Gets or sets the category's keyboard shortcut.
        /// </summary>
        public KeyboardShortcut KeyboardShortcut
        {
            get { return keyboardShortcut; }
            set { keyboardShortcut = value; }
        }       

        /// <summary>
        /// Gets or sets the category's usage count.
        /// </summary>
        public int UsageCount
        {
            get { return usageCount; }
            set { usageCount = value; }
        }

        /// <summary>
        /// Gets or sets the date and time of last usage of this category's notes.
        /// </summary>
        public DateTime LastTimeUsedNotes
        {
            get { return lastTimeUsedNotes; }
            set { lastTimeUsedNotes = value; }
        }

        /// <summary>
        /// Gets or sets the date and time of last usage of this category's journal.
        /// </summary>
        public DateTime LastTimeUsedJournal
        {
            get { return lastTimeUsedJournal; }
            set { lastTimeUsedJournal = value; }
        }

        /// <summary>
        /// Gets or sets the date and time of last usage of this category's contact.
        /// </summary>
        public DateTime LastTimeUsedContacts
        {
            get { return lastTimeUsedContacts; }
            set { lastTimeUsedContacts = value; }
        }

        /// <summary>
        /// Gets or sets the date and time of last usage of this category's tasks.
        /// </summary>
        public DateTime LastTimeUsedTasks
        {
            get { return lastTimeUsedTasks; }
            set { lastTimeUsedTasks = value; }
        }

        /// <summary>
        /// Gets or sets the date and time of last usage of this category's calendar.
        /// </summary>
        public DateTime LastTimeUsedCalendar
        {
            get { return lastTimeUsedCalendar; }
            set { lastTimeUsedCalendar = value; }
        }

        /// <summary>
        /// Gets or sets the date and time of last usage of this category's mail.
        /// </summary>
        public DateTime LastTimeUsedMail
        {
            get { return lastTimeUsedMail; }
            set { lastTimeUsedMail = value; }
        }

        /// <summary>
        /// Gets or sets the date and time of last usage of this category.
        /// </summary>
        public DateTime LastTimeUsed
        {
            get { return lastTimeUsed; }
            set { lastTimeUsed = value; }
        }      

        /// <summary>
        /// Gets or sets the number of the session in which this category was last used.
        /// </summary>
        public int LastSessionUsed
        {
            get { return lastSessionUsed; }
            set { lastSessionUsed = value; }
        } 

        /// <summary>
        /// Gets or sets the category's globally unique identifier. It links the category to others of the same category on other computers.
        /// </summary>
        public string Guid
        {
            get { return guid; }
            set { guid = value; }
        } 

        /// <summary>
        /// Gets or sets whether the category is being renamed for the first time.
        /// </summary>
        public bool RenameOnFirstUse
        {
            get { return renameOnFirstUse; }
            set { renameOnFirstUse = value; }
        } 
    }  
}
