/*
 * Builds a reminders response from a stream using a single loop that reads until the stream ends.
 * The GetRemindersResponse start tag supplies ResponseClass, and the status elements set the
 * inherited fields wherever they appear. Each Reminder element in the types namespace inside the
 * Reminders container becomes one entry of the reminders list.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents the response to a request for reminders.
    /// </summary>
    public class GetRemindersResponse : Response
    {
        /// <summary>
        /// Empty, never null, when the response holds no reminders.
        /// </summary>
        private IList<Reminder> reminders = new List<Reminder>();

        /// <summary>
        /// Private, so every instance is created by parsing.
        /// </summary>
        private GetRemindersResponse()
        {
        }

        internal GetRemindersResponse(Stream stream)
        {
            Parse(stream);
        }

        private void Parse(Stream stream)
        {
            // Wraps the caller's stream; it is left open.
            XmlTextReader reader = new XmlTextReader(stream);

            // Flat loop: elements are matched anywhere in the stream, and parsing ends only at end
            // of input.
            while (reader.Read())
            {
                if (reader.IsStartElement() && reader.LocalName == "ServerVersionInfo" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    serverVersionInfo = new ServerVersionInfo(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "GetRemindersResponse" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    // Only the attribute is read here; the children are handled on later passes.
                    string responseClassAttribute = reader.GetAttribute("ResponseClass");

                    if (responseClassAttribute != null && responseClassAttribute.Length > 0)
                    {
                        responseClass = EnumUtil.ParseResponseClass(responseClassAttribute);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "MessageText" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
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
                else if (reader.IsStartElement() && reader.LocalName == "Reminders" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    // The container is in the messages namespace and each Reminder is in the types
                    // namespace. A self-closing <Reminders/> ends the walk at once.
                    do
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Reminder" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // Reads from the shared reader; the end test then runs on the node it
                            // leaves.
                            Reminder reminder = new Reminder(reader);
                            reminders.Add(reminder);
                        }

                        if (reader.LocalName == "Reminders" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    } while (true);
                }
            }
        }

        /// <summary>
        /// Gets reminders. 
        /// </summary>
        public IList<Reminder> Reminders
        {
            // The filled list itself, not a copy.
            get { return reminders; }
        }
    }
}
