/*
 * Reads one day of meeting suggestions, a t:SuggestionDayResult element, into its date, its day
 * quality and a list of Suggestion objects. Parse moves forward through the element and hands each
 * Suggestion start tag in the SuggestionArray to the Suggestion constructor. That constructor
 * reads to the suggestion's end tag before this loop continues.
 */
using System;
using System.Xml;
using System.Collections.Generic;

namespace Independentsoft.Exchange
{
    public class SuggestionDay
    {
        private DateTime date;
        /// <summary>
        /// Stays None unless a non-empty DayQuality element is read.
        /// </summary>
        private SuggestionQuality quality = SuggestionQuality.None;
        private IList<Suggestion> suggestions = new List<Suggestion>();

        public SuggestionDay()
        {
            
        }

        public SuggestionDay(XmlTextReader reader)
        {
            Parse(reader);
        }

        /// <summary>
        /// The end element checked is SuggestionDayResult, not a name matching this class, so the
        /// reader must be within such an element. It stops on that element's end tag, or on the
        /// element itself when it is empty.
        /// </summary>
        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "Date" && reader.NamespaceURI == Namespace.XMLNS_T)
                {
                    string value = reader.ReadString();
                    date = Util.ParseDateTime(value);
                }
                else if (reader.IsStartElement() && reader.LocalName == "DayQuality" && reader.NamespaceURI == Namespace.XMLNS_T)
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        quality = EnumUtil.ParseSuggestionQuality(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "SuggestionArray" && reader.NamespaceURI == Namespace.XMLNS_T)
                {
                    while (true)
                    {
                        // Suggestions are appended in document order. After each one, the reader
                        // sits on that Suggestion's end tag, which matches neither end check, so
                        // Read moves on.
                        if (reader.IsStartElement() && reader.LocalName == "Suggestion" && reader.NamespaceURI == Namespace.XMLNS_T)
                        {
                            Suggestion suggestion = new Suggestion(reader);
                            suggestions.Add(suggestion);
                        }

                        // An empty SuggestionArray element ends the loop at once and leaves the
                        // list empty.
                        if (reader.LocalName == "SuggestionArray" && reader.NamespaceURI == Namespace.XMLNS_T && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }

                if (reader.LocalName == "SuggestionDayResult" && reader.NamespaceURI == Namespace.XMLNS_T && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        /// <summary>
        /// Gets the month, day and year of the suggested meeting time.
        /// </summary>
        public DateTime Date
        {
            get
            {
                return date;
            }
        }

        /// <summary>
        /// Gets a value indicating whether suggested meeting times are good, fair, or poor options based on the availability of attendees. 
        /// </summary>
        public SuggestionQuality Quality
        {
            get
            {
                return quality;
            }
        }

        /// <summary>
        /// Gets a collection of meeting suggestions returned from the GetSuggestions method.
        /// </summary>
        public IList<Suggestion> Suggestions
        {
            // Returns the live list, so changes made through this property alter the parsed day.
            get
            {
                return suggestions;
            }
        }
    }
}
