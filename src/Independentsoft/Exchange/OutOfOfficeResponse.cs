/*
 * Reads the reply to a get-out-of-office-settings request from a response stream. It fills the
 * status fields inherited from Response together with the user's out-of-office settings and the
 * external audience value. The internal stream constructor parses everything at once, so an
 * instance is complete when constructed, and its two properties are read-only.
 */
using System.IO;
using System.Xml;


namespace Independentsoft.Exchange
{
    /// <summary>
    /// A class for get out of office information operation reponse.
    /// </summary>
    public class OutOfOfficeResponse : Response
    {
        private OutOfOffice outOfOffice;
        private ExternalAudience externalAudience;

        /// <summary>
        /// Keeps instances from being created without a stream to parse.
        /// </summary>
        private OutOfOfficeResponse()
        {
        }

        internal OutOfOfficeResponse(Stream stream)
        {
            Parse(stream);
        }

        private void Parse(Stream stream)
        {
            XmlTextReader reader = new XmlTextReader(stream);
            // With no resolver, DTDs and external entities referenced in the stream are not
            // fetched.
            reader.XmlResolver = null;

            // Reads to the end of the stream; ServerVersionInfo is matched at this outer level,
            // wherever it occurs in the document.
            while (reader.Read())
            {
                if (reader.IsStartElement() && reader.LocalName == "ServerVersionInfo" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    serverVersionInfo = new ServerVersionInfo(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "GetUserOofSettingsResponse" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    string value = reader.GetAttribute("ResponseClass");

                    if (value != null && value.Length > 0)
                    {
                        responseClass = EnumUtil.ParseResponseClass(value);
                    }

                    // Scans the children of GetUserOofSettingsResponse. The status elements and
                    // AllowExternalOof are in the messages namespace, while OofSettings is in the
                    // types namespace.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "MessageText" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                        {
                            message = reader.ReadString();
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "ResponseCode" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                        {
                            string val = reader.ReadString();
                            // Unlike the other values here, the response code is parsed even when
                            // its text is empty.
                            responseCode = EnumUtil.ParseResponseCode(val);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "DescriptiveLinkKey" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                        {
                            descriptiveLinkKey = reader.ReadString();
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "MessageXml" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                        {
                            xmlMessage = reader.ReadInnerXml();
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "OofSettings" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // The OutOfOffice parser reads up to the closing OofSettings tag, and
                            // this loop resumes from there.
                            outOfOffice = new OutOfOffice(reader);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "AllowExternalOof" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                        {
                            string st = reader.ReadString();

                            if (st != null && st.Length > 0)
                            {
                                // If AllowExternalOof is missing or empty, the field keeps the
                                // enum type's default value, not the All value that OutOfOffice
                                // starts with.
                                externalAudience = EnumUtil.ParseExternalAudience(st);
                            }
                        }

                        // Leaves on the closing or self-closing GetUserOofSettingsResponse and
                        // returns to the outer loop, which goes on to the end of the stream.
                        if (reader.LocalName == "GetUserOofSettingsResponse" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement == true))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
            }
        }

        /// <summary>
        /// Gets out of office settings.
        /// </summary>
        public OutOfOffice OutOfOffice
        {
            get { return outOfOffice; }
        }

        /// <summary>
        /// Get a value that specifies whether OOF messages should be sent to senders outside the organization.
        /// </summary>
        public ExternalAudience ExternalAudience
        {
            get { return externalAudience; }
        }
    }
}
