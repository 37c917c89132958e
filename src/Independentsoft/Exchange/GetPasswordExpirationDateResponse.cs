/*
 * Reads a password-expiration response from a stream and keeps one DateTime from it. The outer
 * loop takes ServerVersionInfo. On the GetPasswordExpirationDateResponse start tag, an inner loop
 * reads the status fields and the PasswordExpirationDate text until that element closes. When the
 * date element is missing or empty, the value stays at DateTime.MaxValue.
 */
using System;
using System.IO;
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents the response to a request for a password expiration date.
    /// </summary>
    public class GetPasswordExpirationDateResponse : Response
    {
        /// <summary>
        /// DateTime.MaxValue marks that no date was parsed; only a non-empty PasswordExpirationDate
        /// element replaces it.
        /// </summary>
        private DateTime passwordExpirationDate = DateTime.MaxValue;

        /// <summary>
        /// Private, so instances only come from parsing a stream.
        /// </summary>
        private GetPasswordExpirationDateResponse()
        {
        }
        
        internal GetPasswordExpirationDateResponse(Stream stream)
        {
            Parse(stream);
        }

        private void Parse(Stream stream)
        {
            // Wraps the caller's stream; this method does not close it.
            XmlTextReader reader = new XmlTextReader(stream);
            
            while (reader.Read())
            {
                if (reader.IsStartElement() && reader.LocalName == "ServerVersionInfo" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    serverVersionInfo = new ServerVersionInfo(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "GetPasswordExpirationDateResponse" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    // Read from the start tag before the inner loop moves the reader away.
                    string responseClassAttribute = reader.GetAttribute("ResponseClass");
                    
                    if (responseClassAttribute != null && responseClassAttribute.Length > 0)
                    {
                        responseClass = EnumUtil.ParseResponseClass(responseClassAttribute);
                    }
                    
                    // Bounded by the response element; each pass tests one branch, then the end
                    // condition, then moves one node.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "MessageText" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                        {
                            message = reader.ReadString();
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "ResponseCode" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                        {
                            string value = reader.ReadString();
                            responseCode = EnumUtil.ParseResponseCode(value);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "DescriptiveLinkKey" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                        {
                            descriptiveLinkKey = reader.ReadString();
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "MessageXml" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                        {
                            xmlMessage = reader.ReadInnerXml();
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "PasswordExpirationDate" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                        {
                            // ReadString returns an empty string for an empty element, which the
                            // check below treats like a missing one.
                            string value = reader.ReadString();

                            if (value != null && value.Length > 0)
                            {
                                // Uses the invariant culture, so the result does not depend on
                                // regional settings. Text that DateTime.Parse cannot read raises a
                                // FormatException out of the constructor, and text carrying a
                                // time-zone offset is converted to local time.
                                passwordExpirationDate = DateTime.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
                            }
                        }

                        //End of Response element
                        if (reader.LocalName == "GetPasswordExpirationDateResponse" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
            }
        }

        /// <summary>
        /// Gets password expiration date for a specified user.
        /// </summary>
        public DateTime PasswordExpirationDate
        {
            // DateTime.MaxValue when the response had no usable date.
            get { return passwordExpirationDate; }
        }
    }
}
