/*
 * Holds a mailbox's set of categories together with the list-level attributes, and converts them
 * to and from a complete categories XML document. Parse reads the default, lastSavedSession and
 * lastSavedTime attributes from the current element. It then scans the rest of the reader and
 * builds one Category from each matching category element. ToXml writes the root element with
 * those attributes and a default namespace, then appends each category's own ToXml output in list
 * order.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents an Exchange category list.
    /// </summary>
    public class CategoryList
    {
        /// <summary>
        /// Returned directly by Categories, so callers add and remove entries on this same list,
        /// and ToXml serialises whatever it holds at that moment.
        /// </summary>
        private IList<Category> categories = new List<Category>();
        private string defaultCategory;
        private int lastSavedSession;
        private DateTime lastSavedTime;           

        /// <summary>
        /// Constructor.
        /// </summary>
        public CategoryList()
        {
                       
        }

        internal CategoryList(XmlTextReader reader)
        {
            Parse(reader);
        }

        /// <summary>
        /// The reader must be on the categories root element when this is called, because the three
        /// attributes are read from the current node before the loop moves on.
        /// </summary>
        private void Parse(XmlTextReader reader)
        {
            defaultCategory = reader.GetAttribute("default");
            string lastSavedSessionString = reader.GetAttribute("lastSavedSession");
            string lastSavedTimeString = reader.GetAttribute("lastSavedTime");

            if (lastSavedSessionString != null && lastSavedSessionString.Length > 0)
            {
                lastSavedSession = int.Parse(lastSavedSessionString);
            }

            if (lastSavedTimeString != null && lastSavedTimeString.Length > 0)
            {
                lastSavedTime = Util.ParseDateTime(lastSavedTimeString);
            }

            // Reads until the reader is exhausted, not just to the closing categories tag, so
            // nothing after the list can be read from the same reader.
            while (reader.Read())
            {
                // The namespace must equal the literal CategoryList.xsd. Category elements in any
                // other namespace are skipped silently, which is also the namespace ToXml
                // declares.
                if (reader.IsStartElement() && reader.LocalName == "category" && reader.NamespaceURI == "CategoryList.xsd")
                {
                    Category category = new Category(reader);
                    categories.Add(category);
                }
            }
        }

        internal string ToXml()
        {
            string xml = "";

            if (defaultCategory != null)
            {
                xml += " default=\"" + Util.EncodeEscapeCharacters(defaultCategory) + "\"";
            }

            xml += " lastSavedSession=\"" + lastSavedSession.ToString() + "\"";

            // An unset or pre-cutoff time is omitted, just as the Category dates are, while
            // lastSavedSession is always written.
            if (lastSavedTime.CompareTo(new DateTime(1601, 1, 2)) > 0)
            {
                xml += " lastSavedTime=\"" + lastSavedTime.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture) + "\"";
            }

            string outerXml = "<?xml version=\"1.0\"?>";
            // The attribute string built above already begins with a space, and the default
            // namespace declared here is inherited by every category child.
            outerXml += "<categories " + xml + " xmlns=\"CategoryList.xsd\">";

            foreach (Category category in categories)
            {
                outerXml += category.ToXml();
            }

            outerXml += "</categories>";

            return outerXml;
        }

        /// <summary>
        /// Gets or sets the default category if no category is specified when processing a mail message.
        /// </summary>
        public string Default
        {
            get { return defaultCategory; }
            set { defaultCategory = value; }
        }

        /// <summary>
        /// Gets or sets the number of times the category list has been saved.
        /// </summary>
        public int LastSavedSession
        {
            get { return lastSavedSession; }
            set { lastSavedSession = value; }
        }

        /// <summary>
        /// Gets or sets the date and time of last saved.
        /// </summary>
        public DateTime LastSavedTime
        {
            get { return lastSavedTime; }
            set { lastSavedTime = value; }
        }

        /// <summary>
        /// Gets a list of categories.
        /// </summary>
        public IList<Category> Categories
        {
            get
            {
                return categories;
            }
        }   
    }
}
