/*
 * Holds an optional reply message and language, filled either by the constructors and properties
 * or by parsing an EWS types-namespace element, and turns them back into request XML. Parse and
 * ToXml are inverses over one wrapper element whose local name the caller supplies, so the same
 * class serves any element of this shape. Null fields mean "absent" in both directions.
 */
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents an Exchange Web Services (EWS) reply message body.
    /// </summary>
    public class ReplyBody
    {
        private string message;
        private string language;

        /// <summary>
        /// Creates a new ReplyBody object.
        /// </summary>
        public ReplyBody()
        {
        }

        /// <summary>
        /// Creates a new ReplyBody object.
        /// </summary>
        /// <param name="message">Message.</param>
        public ReplyBody(string message)
        {
            this.message = message;
        }

        /// <summary>
        /// Creates a new ReplyBody object.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="language">Language.</param>
        public ReplyBody(string message, string language)
        {
            this.message = message;
            this.language = language;
        }

        /// <summary>
        /// The reader must already sit on the wrapper element, because Parse reads its xml:lang
        /// attribute before moving.
        /// </summary>
        internal ReplyBody(XmlTextReader reader, string localName)
        {
            Parse(reader, localName);
        }

        private void Parse(XmlTextReader reader, string localName)
        {
            language = reader.GetAttribute("xml:lang");

            // Walks node by node until the wrapper's end tag; if no Message element appears,
            // message stays null.
            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "Message" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    message = reader.ReadString();
                }

                // IsEmptyElement stops the loop at once for a self-closing wrapper, which has no
                // end tag to wait for.
                if (reader.LocalName == localName && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" &&
                    (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        /// <summary>
        /// For language "en" and message "Hi" this yields &lt;t:X
        /// xml:lang="en"&gt;&lt;t:Message&gt;Hi&lt;/t:Message&gt;&lt;/t:X&gt;; with both null it
        /// yields &lt;t:X&gt;&lt;/t:X&gt;.
        /// </summary>
        internal string ToXml(string localName)
        {
            string attributes = "";

            if (language != null)
            {
                attributes = attributes + " xml:lang=\"" + Util.EncodeEscapeCharacters(language) + "\"";
            }

            // Uses the t: prefix, so the enclosing request must bind it to the types namespace.
            string source = "<t:" + localName + attributes + ">";

            if (message != null)
            {
                source = source + "<t:Message>" + Util.EncodeEscapeCharacters(message) + "</t:Message>";
            }

            source = source + "</t:" + localName + ">";
            return source;
        }

        /// <summary>
        /// Gets or sets the message of the message body.
        /// </summary>
        public string Message
        {
            get
            {
                return message;
            }
            set
            {
                message = value;
            }
        }

        /// <summary>
        /// Gets or sets the language of the message body.
        /// </summary>
        public string Language
        {
            get
            {
                return language;
            }
            set
            {
                language = value;
            }
        }
    }
}
