/*
 * Parses a whole GetDomainSettings reply stream from the 2010 discovery namespace into a top-level
 * error code, an error message and a list of DomainResponse objects, all exposed read-only. Parse
 * reads the stream to its end. Each DomainResponse element inside DomainResponses is handed, with
 * the reader, to the DomainResponse constructor.
 */
using System.Collections.Generic;
using Independentsoft.Exchange;
using System.Xml;
using System.IO;

namespace Independentsoft.Exchange.Autodiscover
{
    public class GetDomainSettingsResponse
    {
        private ErrorCode errorCode;
        private string errorMessage;
        /// <summary>
        /// Starts empty, so a reply without DomainResponses gives an empty list rather than null;
        /// the getter returns this same list.
        /// </summary>
        private IList<DomainResponse> domainResponses = new List<DomainResponse>();

        public GetDomainSettingsResponse()
        {
           
        }

        internal GetDomainSettingsResponse(Stream stream)
        {
            Parse(stream);
        }

        private void Parse(Stream stream)
        {
            XmlTextReader reader = new XmlTextReader(stream);
            // With no resolver, the reader does not fetch external DTDs or entities named in the
            // reply.
            reader.XmlResolver = null;

            // Runs until the stream ends. ErrorCode and ErrorMessage are matched outside the
            // DomainResponses section, and a later one overwrites an earlier one.
            while (reader.Read())
            {
                if (reader.IsStartElement() && reader.LocalName == "ErrorCode" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover")
                {
                    string errorCodeString = reader.ReadString();

                    if (errorCodeString != null && errorCodeString.Length > 0)
                    {
                        errorCode = EnumUtil.ParseErrorCode(errorCodeString);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ErrorMessage" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover")
                {
                    this.errorMessage = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "DomainResponses" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover")
                {
                    // Walks the DomainResponses children until their end tag; an empty
                    // <DomainResponses/> breaks on the first pass with no entries added.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "DomainResponse" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover")
                        {
                            // The constructor gets the reader on the DomainResponse start tag, and
                            // the loop carries on from wherever it leaves the reader.
                            DomainResponse domainResponse = new DomainResponse(reader);
                            domainResponses.Add(domainResponse);
                        }

                        if (reader.LocalName == "DomainResponses" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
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

        public IList<DomainResponse> DomainResponses
        {
            get { return domainResponses; }
        }
    }
}
