/*
 * Parses a GetFederationInformation reply stream in the 2010 discovery namespace into an error
 * code, an error message, an application URI and a list of domain strings. One pass over the
 * stream fills the fields. The Domains section has its own inner loop that collects the text of
 * each Domain child.
 */
using System.Collections.Generic;
using Independentsoft.Exchange;
using System.Xml;
using System.IO;

namespace Independentsoft.Exchange.Autodiscover
{
    public class GetFederationInformationResponse
    {
        private ErrorCode errorCode;
        private string errorMessage;
        private string applicationUri;
        /// <summary>
        /// Begins empty and is returned as is, so callers see an empty list when the reply has no
        /// Domains.
        /// </summary>
        private IList<string> domains = new List<string>();

        public GetFederationInformationResponse()
        {
           
        }

        internal GetFederationInformationResponse(Stream stream)
        {
            Parse(stream);
        }

        private void Parse(Stream stream)
        {
            XmlTextReader reader = new XmlTextReader(stream);
            // No resolver is set, so DTDs or entities referenced by the reply are not fetched.
            reader.XmlResolver = null;

            while (reader.Read())
            {
                if (reader.IsStartElement() && reader.LocalName == "ErrorCode" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover")
                {
                    string errorCodeString = reader.ReadString();

                    // Only non-empty text is converted; otherwise errorCode keeps the enum's
                    // default value.
                    if (errorCodeString != null && errorCodeString.Length > 0)
                    {
                        errorCode = EnumUtil.ParseErrorCode(errorCodeString);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ErrorMessage" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover")
                {
                    this.errorMessage = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ApplicationUri" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover")
                {
                    // Kept as raw text; if several ApplicationUri elements occur, the last one
                    // wins.
                    this.applicationUri = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "Domains" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover")
                {
                    // Starts on the Domains start tag and stops at its end tag, or at once for
                    // <Domains/>.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Domain" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover")
                        {
                            // Every Domain is added, including duplicates and the empty string
                            // from an empty <Domain/>. For example, two Domain elements with the
                            // same text give two equal entries.
                            string domain = reader.ReadString();
                            domains.Add(domain);
                        }

                        if (reader.LocalName == "Domains" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
            }
        }

        public ErrorCode ErrorCode
        {
            get { return errorCode; }
        }

        public string ErrorMessage
        {
            get { return errorMessage; }
        }

        public string ApplicationUri
        {
            get { return applicationUri; }
        }

        public IList<string> Domains
        {
            get { return domains; }
        }
    }
}
