/*
 * Reads one GetSuggestions response element from an XmlTextReader and keeps what it finds: the
 * ResponseClass attribute, message text, response code, descriptive link key, raw message XML, and
 * one SuggestionDay per SuggestionDayResult. The internal constructor is the only path that fills
 * these values. Parse walks the reader node by node, matching each start element by local name and
 * namespace, until it reaches the SuggestionsResponse end element or finds that element empty.
 */
using System.Collections.Generic;
using System.Xml;


namespace Independentsoft.Exchange
{
    /// <summary>
    /// Defines the result of GetSuggestions operation.
    /// </summary>
    public class SuggestionsResponse : Response
    {
        /// <summary>
        /// Set at construction, so SuggestionDays is an empty list rather than null when the
        /// response has no day results.
        /// </summary>
        private IList<SuggestionDay> suggestionDays = new List<SuggestionDay>();

        private SuggestionsResponse()
        {
        }

        internal SuggestionsResponse(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            // GetAttribute reads from the current node, so the reader must be on the
            // SuggestionsResponse start element when Parse begins.
            string value = reader.GetAttribute("ResponseClass");

            // A missing or empty attribute leaves responseClass at its inherited default.
            if (value != null && value.Length > 0)
            {
                this.responseClass = EnumUtil.ParseResponseClass(value);
            }
            
            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "MessageText" && reader.NamespaceURI == Constants.MessagesNamespace)
                {
                    this.message = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ResponseCode" && reader.NamespaceURI == Constants.MessagesNamespace)
                {
                    string responseCodeString = (reader.ReadString());
                    this.responseCode = EnumUtil.ParseResponseCode(responseCodeString);
                }
                else if (reader.IsStartElement() && reader.LocalName == "DescriptiveLinkKey" && reader.NamespaceURI == Constants.MessagesNamespace)
                {
                    this.descriptiveLinkKey = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "MessageXml" && reader.NamespaceURI == Constants.MessagesNamespace)
                {
                    this.xmlMessage = reader.ReadInnerXml();
                }
                else if (reader.IsStartElement() && reader.LocalName == "SuggestionDayResultArray" && reader.NamespaceURI == Constants.MessagesNamespace)
                {
                    // The array element sits in the messages namespace, but each
                    // SuggestionDayResult child is matched in the types namespace. Each match
                    // becomes one list entry, in document order.
                    while (true)
                    {                        
                        if (reader.IsStartElement() && reader.LocalName == "SuggestionDayResult" && reader.NamespaceURI == Constants.TypesNamespace)
                        {
                            SuggestionDay value0 = new SuggestionDay(reader);
                            suggestionDays.Add(value0);
                        }
             
                        // A self-closing SuggestionDayResultArray ends this loop on its first pass
                        // and adds no days.
                        if (reader.LocalName == "SuggestionDayResultArray" && reader.NamespaceURI == Constants.MessagesNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }

                // This check runs after every branch, so a self-closing SuggestionsResponse stops
                // the loop before any further Read.
                if (reader.LocalName == "SuggestionsResponse" && reader.NamespaceURI == Constants.MessagesNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        /// <summary>
        /// Gets the collection of suggestion days.
        /// </summary>
        public IList<SuggestionDay> SuggestionDays
        {
            get
            {
                return suggestionDays;
            }
        }
    }
}
