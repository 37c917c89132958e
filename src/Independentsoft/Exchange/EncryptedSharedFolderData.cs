/*
 * Carries the Token and Data strings of an EncryptedSharedFolderData element exactly as their text
 * was read, with no decoding.
 */
using System.Xml;

namespace Independentsoft.Exchange
{
    public class EncryptedSharedFolderData
    {
        private string token;
        private string data;

        /// <summary>
        /// Both constructors are internal, so code outside the assembly gets instances only through
        /// parsing or other library code.
        /// </summary>
        internal EncryptedSharedFolderData()
        {

        }

        internal EncryptedSharedFolderData(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "Token" && reader.NamespaceURI == Namespace.Types)
                {
                    token = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "Data" && reader.NamespaceURI == Namespace.Types)
                {
                    data = reader.ReadString();
                }

                // A null field means that child element was absent; an empty child gives the empty
                // string.
                if (reader.LocalName == "EncryptedSharedFolderData" && reader.NamespaceURI == Namespace.Types && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        public string Token
        {
            get
            {
                return token;
            }
        }

        public string Data
        {
            get
            {
                return data;
            }
        }
    }
}
