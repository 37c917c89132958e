/*
 * Reads a t:StatusEvent element, keeping only the text of its Watermark child, which goes in the
 * inherited watermark field.
 */
using System.Xml;

namespace Independentsoft.Exchange
{
    public class StatusEvent : Event
    {
        public StatusEvent()
        {

        }

        internal StatusEvent(XmlTextReader reader)
        {
            Parse(reader);
        }

        /// <summary>
        /// Stops on the StatusEvent end tag, or at once when the element is empty, leaving the
        /// reader there for the caller; any other content inside is skipped.
        /// </summary>
        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "Watermark" && reader.NamespaceURI == Namespace.XMLNS_T)
                {
                    watermark = reader.ReadString();
                }
                
                if(reader.LocalName == "StatusEvent" && reader.NamespaceURI == Namespace.XMLNS_T && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }    

                reader.Read();
            }
        }
    }
}
