/*
 * Holds a user's display name and user id, read from an EmailUser element; both stay read-only
 * once parsed.
 */
using System.Xml;

namespace Independentsoft.Exchange
{
    public class EmailUser
    {
        private string name;
        private string userId;

        public EmailUser()
        {

        }

        internal EmailUser(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "Name" && reader.NamespaceURI == Namespace.Types)
                {
                    name = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "UserId" && reader.NamespaceURI == Namespace.Types)
                {
                    userId = reader.ReadString();
                }

                // The loop exits on the EmailUser end tag, or on the element itself when it has no
                // content.
                if (reader.LocalName == "EmailUser" && reader.NamespaceURI == Namespace.Types && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        /// <summary>
        /// Prefers the name, then the user id, then the type name. An empty Name element yields an
        /// empty string here, because only null triggers the fallback.
        /// </summary>
        public override string ToString()
        {
            if (name != null)
            {
                return name;
            }

            if (userId != null)
            {
                return userId;
            }
            return base.ToString();
        }

        public string Name
        {
            get
            {
                return name;
            }
        }

        public string UserId
        {
            get
            {
                return userId;
            }
        }
    }
}
