/*
 * The free/busy reply for one mailbox of GetUserAvailability: the status fields of its
 * ResponseMessage, the kind of view returned, the merged free/busy string and the calendar events.
 */
using System.Collections.Generic;
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Builds the reply from an XmlTextReader placed at or inside a FreeBusyResponse element,
    /// reading node by node in one loop. Status elements come from the messages namespace and fill
    /// the fields inherited from Response, while view, merged string and events come from the types
    /// namespace. Unrecognised nodes are stepped over. The loop stops on the closing
    /// FreeBusyResponse node or on an empty FreeBusyResponse element, leaving the reader there.
    /// </summary>
    public class FreeBusyResponse : Response
    {
        /// <summary>
        /// Remains None when the reply carries no FreeBusyViewType element, and mergedFreeBusy
        /// likewise stays null.
        /// </summary>
        private FreeBusyViewType viewType = FreeBusyViewType.None;
        private string mergedFreeBusy;
        /// <summary>
        /// Starts empty, so CalendarEvents is never null. The getter hands out this same list, so
        /// callers can change its contents.
        /// </summary>
        private IList<CalendarEvent> calendarEvents = new List<CalendarEvent>();

        internal FreeBusyResponse(XmlTextReader reader)
        {
            while (true)
            {
                if (reader.IsStartElement("ResponseMessage", "http://schemas.microsoft.com/exchange/services/2006/messages"))
                {
                    // A missing or empty ResponseClass attribute leaves responseClass at its
                    // current value. The element is not consumed here, so the following Read steps
                    // into its children.
                    string responseClassValue = reader.GetAttribute("ResponseClass");

                    if (responseClassValue != null && responseClassValue.Length > 0)
                    {
                        responseClass = EnumUtil.ParseResponseClass(responseClassValue);
                    }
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
                    xmlMessage = reader.ReadInnerXml();
                }
                else if (reader.IsStartElement("FreeBusyViewType", "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    viewType = EnumUtil.ParseFreeBusyViewType(reader.ReadString());
                }
                else if (reader.IsStartElement("MergedFreeBusy", "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    mergedFreeBusy = reader.ReadString();
                }
                else if (reader.IsStartElement("CalendarEvent", "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    // Each CalendarEvent is appended as met, so the list keeps document order.
                    calendarEvents.Add(new CalendarEvent(reader));
                }

                // Tested after the branches, so an empty FreeBusyResponse element ends the loop at
                // once.
                if (reader.LocalName == "FreeBusyResponse" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        public FreeBusyViewType ViewType
        {
            get { return viewType; }
        }

        public string MergedFreeBusy
        {
            get { return mergedFreeBusy; }
        }

        public IList<CalendarEvent> CalendarEvents
        {
            get { return calendarEvents; }
        }
    }
}
