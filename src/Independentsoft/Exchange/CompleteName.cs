/*
 * Holds the parts of a person's name and converts them between the child elements of a
 * CompleteName XML element and a t:-prefixed element string. The reader constructor steps through
 * the nodes and stores the text of each recognised child in the types namespace. It stops at the
 * end tag of CompleteName, or at once if that element is empty. ToXml writes a child element only
 * for each part that is not null, and the element's name is the same one Parse matches, so a value
 * read from the server is written back under the same element. ToString returns the first name
 * when there is one.
 */
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents an Exchange complete name.
    /// </summary>
    public class CompleteName 
    {       
        /// <summary>
        /// Every part is null until it is set or read, and ToXml treats null as meaning the element
        /// should be left out.
        /// </summary>
        private string title;
        private string firstName;
        private string middleName;
        private string lastName;
        private string suffix;
        private string initials;
        private string fullName;
        private string nickname;
        private string yomiFirstName;
        private string yomiLastName;

        /// <summary>
        /// Constructor.
        /// </summary>
        public CompleteName()
        {
                       
        }

        /// <summary>
        /// The reader must be on or inside a CompleteName element whose end tag follows, because
        /// the loop in Parse has no other exit.
        /// </summary>
        internal CompleteName(XmlTextReader reader)
		{
            Parse(reader);
		}

        private void Parse(XmlTextReader reader)
        {                   
            // Children are matched by name in any order. A repeated element overwrites the earlier
            // value, and unrecognised nodes are passed over by the Read at the end of each pass.
            while (true)
            { 
                if (reader.IsStartElement() && reader.LocalName == "Title" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // ReadString returns an empty string for an empty element, so the field
                    // becomes empty rather than null, and ToXml will write that element back
                    // empty.
                    title = reader.ReadString();                                                
                }
                else if (reader.IsStartElement() && reader.LocalName == "FirstName" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    firstName = reader.ReadString();                                             
                }
                else if (reader.IsStartElement() && reader.LocalName == "MiddleName" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    middleName = reader.ReadString();                                                
                }
                else if (reader.IsStartElement() && reader.LocalName == "LastName" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    lastName =  reader.ReadString();                                                
                }
                else if (reader.IsStartElement() && reader.LocalName == "Suffix" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    suffix =  reader.ReadString();                                                
                }
                else if (reader.IsStartElement() && reader.LocalName == "Initials" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    initials =  reader.ReadString();                                                
                }
                else if (reader.IsStartElement() && reader.LocalName == "FullName" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    fullName =  reader.ReadString();                                                
                }
                else if (reader.IsStartElement() && reader.LocalName == "Nickname" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    nickname =  reader.ReadString();                                                
                }
                else if (reader.IsStartElement() && reader.LocalName == "YomiFirstName" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    yomiFirstName =  reader.ReadString();                                                
                }
                else if (reader.IsStartElement() && reader.LocalName == "YomiLastName" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    yomiLastName =  reader.ReadString();
                } 

                // Checked after each node, so a self-closing CompleteName leaves all ten parts
                // null, and a normal element ends the loop on its closing tag.
                if (reader.LocalName == "CompleteName" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }
                else
                {
                    reader.Read();
                }
            }
        }

        internal string ToXml()
        {
            // The wrapper is always written. A name with every part null serialises as an empty
            // t:CompleteName element, and the t prefix must be bound by the enclosing document.
            string xml = "<t:CompleteName>";

            // Only null suppresses an element. An empty string still produces an empty element,
            // for example an empty t:Title element when the title is blank.
            if (title != null)
            {
                xml += "<t:Title>" + Util.EncodeEscapeCharacters(title) + "</t:Title>";
            }

            if (firstName != null)
            {
                xml += "<t:FirstName>" + Util.EncodeEscapeCharacters(firstName) + "</t:FirstName>";
            }

            if (middleName != null)
            {
                xml += "<t:MiddleName>" + Util.EncodeEscapeCharacters(middleName) + "</t:MiddleName>";
            }

            if (lastName != null)
            {
                xml += "<t:LastName>" + Util.EncodeEscapeCharacters(lastName) + "</t:LastName>";
            }

            if (suffix != null)
            {
                xml += "<t:Suffix>" + Util.EncodeEscapeCharacters(suffix) + "</t:Suffix>";
            }

            if (initials != null)
            {
                xml += "<t:Initials>" + Util.EncodeEscapeCharacters(initials) + "</t:Initials>";
            }

            if (fullName != null)
            {
                xml += "<t:FullName>" + Util.EncodeEscapeCharacters(fullName) + "</t:FullName>";
            }

            if (nickname != null)
            {
                xml += "<t:Nickname>" + Util.EncodeEscapeCharacters(nickname) + "</t:Nickname>";
            }

            if (yomiFirstName != null)
            {
                xml += "<t:YomiFirstName>" + Util.EncodeEscapeCharacters(yomiFirstName) + "</t:YomiFirstName>";
            }

            if (yomiLastName != null)
            {
                xml += "<t:YomiLastName>" + Util.EncodeEscapeCharacters(yomiLastName) + "</t:YomiLastName>";
            }

            // Parts are emitted in a fixed order, from Title through YomiLastName, whatever order
            // they were read in.
            xml += "</t:CompleteName>";

            return xml;
        }

        /// <summary>
        /// Returns a string that represents the current first name.
        /// </summary>
        /// <returns>A string that represents the current first name.</returns>
        public override string ToString()
        {
            // Only null falls through to the base method. An empty first name returns an empty
            // string rather than the type name.
            if (firstName != null)
            {
                return firstName;
            }
            else
            {
                // The base implementation from object returns the type's full name.
                return base.ToString();
            }
        }

        /// <summary>
        /// Gets or sets the title of the person.
        /// </summary>
        public string Title
        {
            get { return title; }
            set { title = value; }
        }
        
        /// <summary>
        /// Gets or sets the first name of the person.
        /// </summary>
        public string FirstName
        {
            get { return firstName; }
            set { firstName = value; }
        }

        /// <summary>
        /// Gets or sets the middle name of the person.
        /// </summary>
        public string MiddleName
        {
            get { return middleName; }
            set { middleName = value; }
        }

        /// <summary>
        /// Gets or sets the last name of the person.
        /// </summary>
        public string LastName
        {
            get { return lastName; }
            set { lastName = value; }
        }
        
        /// <summary>
        /// Gets or sets the suffix of the person.
        /// </summary>
        public string Suffix
        {
            get { return suffix; }
            set { suffix = value; }
        }

        /// <summary>
        /// Gets or sets the initials of the person.
        /// </summary>
        public string Initials
        {
            get { return initials; }
            set { initials = value; }
        }
        
        /// <summary>
        /// Gets or sets the full name of the person.
        /// </summary>
        public string FullName
        {
            get { return fullName; }
            set { fullName = value; }
        }
        
        /// <summary>
        /// Gets or sets the nickname of the person.
        /// </summary>
        public string Nickname
        {
            get { return nickname; }
            set { nickname = value; }
        }

        /// <summary>
        /// Gets or sets the first name of the person's yomi.
        /// </summary>
        public string YomiFirstName
        {
            get { return yomiFirstName; }
            set { yomiFirstName = value; }
        }
        
        /// <summary>
        /// Gets or sets the last name of the person's yomi.
        /// </summary>
        public string YomiLastName
        {
            get { return yomiLastName; }
            set { yomiLastName = value; }
        }
    }
}
