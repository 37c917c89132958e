/*
 * Reads a call's state and event cause from a GetCallInfo response. The internal constructor
 * passes an XmlTextReader placed inside the response to Parse. Parse moves forward one node at a
 * time and fills a field whenever it meets the matching element. It stops on the
 * GetCallInfoResponse end tag, or on an empty element with that name. The public constructor
 * leaves both fields at their enum defaults.
 */
using System.Xml;

namespace Independentsoft.Exchange.UnifiedMessaging
{
    /// <summary>
    /// Represents information about a call or a failed call attempt.  
    /// </summary>
    public class CallInfo
    {
        /// <summary>
        /// Initializes a new instance of the CallInfo class.
        /// </summary>
        public CallInfo()
        {
        }

        internal CallInfo(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            // The loop's only exit is the GetCallInfoResponse end or empty element, so the caller
            // must place the reader inside that element.
            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "CallState" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    // ReadString moves the reader past the element's text; empty text leaves the
                    // field at its default and does not overwrite it.
                    string stateString = reader.ReadString();

                    if (stateString != null && stateString.Length > 0)
                    {
                        state = EnumUtil.ParseCallState(stateString);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "EventCause" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    string eventCauseString = reader.ReadString();

                    if (eventCauseString != null && eventCauseString.Length > 0)
                    {
                        eventCause = EnumUtil.ParseEventCause(eventCauseString);
                    }
                }

                // This check runs after the element tests on every pass, so the constructor
                // returns with the reader on the response's end tag.
                if (reader.LocalName == "GetCallInfoResponse" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        CallState state;
        /// <summary>
        /// Represents the current call state.
        /// </summary>
        public CallState State
        {
            get
            {
                return state;
            }
        }

        EventCause eventCause;
        /// <summary>
        /// Represents the event cause for an existing call.
        /// </summary>
        public EventCause EventCause
        {
            get
            {
                return eventCause;
            }
        }
    }
}
