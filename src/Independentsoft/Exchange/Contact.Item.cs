/*
 * A contact item. Only the fields every item has, plus the contact's names, company, job title and
 * e-mail addresses, are read and written here; other contact fields in a reply are stepped over.
 */
using System.Collections.Generic;
using System.Xml;

namespace Independentsoft.Exchange
{
    public class Contact : Item
    {
        /// <summary>
        /// Each of these fields stays null until a setter or Parse assigns it. ToCreateXml writes
        /// an element only for a non-null field, so an unset name or title is left out of the
        /// request rather than sent empty.
        /// </summary>
        private string givenName;
        private string surname;
        private string companyName;
        private string jobTitle;
        /// <summary>
        /// Starts as an empty list and is never replaced, so it is never null. Parse appends one
        /// string per email Entry in reply order, and ToCreateXml sends no more than the first
        /// three.
        /// </summary>
        private IList<string> emailAddresses = new List<string>();

        public Contact()
        {
            // Only new contacts get this class. The reader constructor leaves itemClass to
            // whatever ItemClass element the reply holds, or null if it has none.
            itemClass = "IPM.Contact";
        }

        internal Contact(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            // Expects the reader on the Contact start element. Each pass tests the current node
            // against the known children. ReadString leaves the reader on a child's end tag, and
            // the final Read steps to the next node, so unknown elements are walked over node by
            // node.
            while (true)
            {
                if (reader.IsStartElement("ItemId", Namespace.Types))
                {
                    itemId = new ItemId(reader, "ItemId");
                }
                else if (reader.IsStartElement("ParentFolderId", Namespace.Types))
                {
                    parentId = new FolderId(reader, "ParentFolderId");
                }
                else if (reader.IsStartElement("ItemClass", Namespace.Types))
                {
                    itemClass = reader.ReadString();
                }
                else if (reader.IsStartElement("Subject", Namespace.Types))
                {
                    subject = reader.ReadString();
                }
                else if (reader.IsStartElement("DisplayName", Namespace.Types))
                {
                    displayName = reader.ReadString();
                }
                else if (reader.IsStartElement("GivenName", Namespace.Types))
                {
                    givenName = reader.ReadString();
                }
                else if (reader.IsStartElement("Surname", Namespace.Types))
                {
                    surname = reader.ReadString();
                }
                else if (reader.IsStartElement("CompanyName", Namespace.Types))
                {
                    companyName = reader.ReadString();
                }
                else if (reader.IsStartElement("JobTitle", Namespace.Types))
                {
                    jobTitle = reader.ReadString();
                }
                else if (reader.IsStartElement("Entry", Namespace.Types) && reader.GetAttribute("Key") != null && reader.GetAttribute("Key").StartsWith("EmailAddress"))
                {
                    emailAddresses.Add(reader.ReadString());
                }

                // Tested after the branches so that an empty Contact element ends the loop on its
                // first pass.
                if (reader.LocalName == "Contact" && reader.NamespaceURI == Namespace.Types && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        internal override string ToCreateXml()
        {
            // The fragment is built by string concatenation, with each value passed through
            // Util.EncodeEscapeCharacters. Keep the element order when adding fields, because the
            // EWS schema checks Contact children in sequence.
            string xml = "<t:Contact>";

            if (itemClass != null)
            {
                xml += "<t:ItemClass>" + Util.EncodeEscapeCharacters(itemClass) + "</t:ItemClass>";
            }

            if (subject != null)
            {
                xml += "<t:Subject>" + Util.EncodeEscapeCharacters(subject) + "</t:Subject>";
            }

            if (displayName != null)
            {
                xml += "<t:DisplayName>" + Util.EncodeEscapeCharacters(displayName) + "</t:DisplayName>";
            }

            if (givenName != null)
            {
                xml += "<t:GivenName>" + Util.EncodeEscapeCharacters(givenName) + "</t:GivenName>";
            }

            if (companyName != null)
            {
                xml += "<t:CompanyName>" + Util.EncodeEscapeCharacters(companyName) + "</t:CompanyName>";
            }

            // EWS allows three addresses, keyed EmailAddress1 to EmailAddress3.
            if (emailAddresses.Count > 0)
            {
                xml += "<t:EmailAddresses>";

                // With four addresses the loop writes keys EmailAddress1 to EmailAddress3 from
                // indexes 0 to 2 and drops the fourth.
                for (int i = 0; i < emailAddresses.Count && i < 3; i++)
                {
                    xml += "<t:Entry Key=\"EmailAddress" + (i + 1) + "\">" + Util.EncodeEscapeCharacters(emailAddresses[i]) + "</t:Entry>";
                }

                xml += "</t:EmailAddresses>";
            }

            if (jobTitle != null)
            {
                xml += "<t:JobTitle>" + Util.EncodeEscapeCharacters(jobTitle) + "</t:JobTitle>";
            }

            if (surname != null)
            {
                xml += "<t:Surname>" + Util.EncodeEscapeCharacters(surname) + "</t:Surname>";
            }

            xml += "</t:Contact>";

            return xml;
        }

        public string GivenName
        {
            get { return givenName; }
            set { givenName = value; }
        }

        public string Surname
        {
            get { return surname; }
            set { surname = value; }
        }

        public string CompanyName
        {
            get { return companyName; }
            set { companyName = value; }
        }

        public string JobTitle
        {
            get { return jobTitle; }
            set { jobTitle = value; }
        }

        /// <summary>
        /// There is no setter: callers add to or clear the returned list, which is the same list
        /// ToCreateXml reads.
        /// </summary>
        public IList<string> EmailAddresses
        {
            get { return emailAddresses; }
        }
    }
}
