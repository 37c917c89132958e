/*
 * Reads a GetUserAvailability response stream into a list of free/busy responses, an optional
 * suggestions response and the server version. Parse walks the whole document once with a single
 * XmlTextReader. When it meets the response element, it enters nested loops that pass that same
 * reader to the FreeBusyResponse and SuggestionsResponse constructors, then carries on from
 * wherever the reader stands when they return. Elements are matched by local name and namespace
 * URI together, so same-named elements in another namespace are skipped.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// AvailabilityResponse class represents the response to a GetUserAvailability operation.
    /// </summary>    
    public class AvailabilityResponse
    {
        private SuggestionsResponse suggestionsResponse;
        private ServerVersionInfo serverVersionInfo;
        /// <summary>
        /// Starts as an empty list, so FreeBusyResponses is never null even when the response has
        /// no FreeBusyResponseArray; the other two fields stay null when their elements are absent.
        /// </summary>
        private IList<FreeBusyResponse> freeBusyResponses = new List<FreeBusyResponse>();

        /// <summary>
        /// Initializes a new instance of the AvailabilityResponse class.
        /// </summary>		
        public AvailabilityResponse()
        {
        }

        /// <summary>
        /// All parsing happens in the constructor, so the object is complete once it returns.
        /// </summary>
        internal AvailabilityResponse(Stream stream)
        {
            Parse(stream);
        }

        private void Parse(Stream stream)
        {
            XmlTextReader reader = new XmlTextReader(stream);
            // With DTD processing prohibited, a document carrying a DTD makes Read throw an
            // XmlException, and the null resolver means no external resource is fetched.
            reader.DtdProcessing = DtdProcessing.Prohibit;
            reader.XmlResolver = null;

            while (reader.Read())
            {
                // ServerVersionInfo is picked up wherever it occurs in the document, as long as it
                // is in the types namespace.
                if (reader.IsStartElement() && reader.LocalName == "ServerVersionInfo" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    serverVersionInfo = new ServerVersionInfo(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "GetUserAvailabilityResponse" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    // Runs until the reader stands on the end tag of GetUserAvailabilityResponse
                    // or on an empty one. Each pass either hands a child element to its parser or
                    // reads one node.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "FreeBusyResponseArray" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                        {
                            while (true)
                            {
                                if (reader.IsStartElement() && reader.LocalName == "FreeBusyResponse" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                                {
                                    FreeBusyResponse freeBusyResponse = new FreeBusyResponse(reader);
                                    // Responses are kept in document order.
                                    freeBusyResponses.Add(freeBusyResponse);
                                }

                                // IsEmptyElement covers <FreeBusyResponseArray/>, which has no end
                                // tag for the loop to wait for.
                                if (reader.LocalName == "FreeBusyResponseArray" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                                {
                                    break;
                                }

                                reader.Read();
                            }
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "SuggestionsResponse" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                        {
                            suggestionsResponse = new SuggestionsResponse(reader);
                        }


                        if (reader.LocalName == "GetUserAvailabilityResponse" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        // After the inner loop breaks on the array's end tag, this Read moves past
                        // it before the next check.
                        reader.Read();
                    }
                }
            }
        }

        /// <summary>
        /// Gets a collection of free/busy responses.
        /// </summary>	
        public IList<FreeBusyResponse> FreeBusyResponses
        {
            get
            {
                return freeBusyResponses;
            }
        }

        /// <summary>
        /// Gets a suggestions response, which returns suggestions for meeting times that match the specified constraints.
        /// </summary>	
        public SuggestionsResponse SuggestionsResponse
        {
            get
            {
                return suggestionsResponse;
            }
        }

        /// <summary>
        /// Gets the Exchange server's version number.
        /// </summary>	
        public ServerVersionInfo ServerVersionInfo
        {
            get
            {
                return serverVersionInfo;
            }
        }
    }
}
