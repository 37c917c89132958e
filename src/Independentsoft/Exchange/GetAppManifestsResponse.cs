/*
 * Reads the reply of GetAppManifests from a stream: the status fields and each app manifest (base64 text).
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Parses the whole reply in its constructor. The status fields it fills are inherited from
    /// Response.
    /// </summary>
    public class GetAppManifestsResponse : Response
    {
        /// <summary>
        /// Starts empty, so a reply without Manifest elements gives an empty list, not null.
        /// Entries keep document order, and duplicates are kept.
        /// </summary>
        private IList<string> manifests = new List<string>();

        /// <summary>
        /// Reads the stream to its end in a single pass. A status element that appears more than
        /// once leaves the last value it held.
        /// </summary>
        internal GetAppManifestsResponse(Stream stream)
        {
            XmlTextReader reader = new XmlTextReader(stream);
            // Prohibit makes the reader throw on a DOCTYPE instead of processing it.
            reader.DtdProcessing = DtdProcessing.Prohibit;

            while (reader.Read())
            {
                // The ResponseClass attribute sits on the response message element.
                if (reader.IsStartElement() && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && reader.GetAttribute("ResponseClass") != null)
                {
                    // This check is kept apart from the else-if chain below, so an element
                    // carrying ResponseClass can still match one of those branches.
                    responseClass = EnumUtil.ParseResponseClass(reader.GetAttribute("ResponseClass"));
                }

                if (reader.IsStartElement("ServerVersionInfo", "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    // ServerVersionInfo is looked for in the types namespace, while the other
                    // status elements are in the messages namespace.
                    serverVersionInfo = new ServerVersionInfo(reader);
                }
                else if (reader.IsStartElement("MessageText", "http://schemas.microsoft.com/exchange/services/2006/messages"))
                {
                    message = reader.ReadString();
                }
                else if (reader.IsStartElement("ResponseCode", "http://schemas.microsoft.com/exchange/services/2006/messages"))
                {
                    responseCode = EnumUtil.ParseResponseCode(reader.ReadString());
                }
                else if (reader.IsStartElement("MessageXml", "http://schemas.microsoft.com/exchange/services/2006/messages"))
                {
                    // ReadInnerXml keeps the raw markup of the detail and moves past the element,
                    // so its children are never matched by the branches below.
                    xmlMessage = reader.ReadInnerXml();
                }
                else if (reader.IsStartElement("Manifest", "http://schemas.microsoft.com/exchange/services/2006/messages"))
                {
                    // Each manifest is stored as the element's text, unchanged.
                    manifests.Add(reader.ReadString());
                }
            }
        }

        public IList<string> Manifests
        {
            get { return manifests; }
        }
    }
}
