/*
 * Reads a time zone definition from an XmlTextReader and writes it back as prefixed XML text. The
 * reader constructor runs Parse, which takes the Id and Name attributes from the current element
 * and then walks forward. Each Period, TransitionsGroup and Transition start element goes to that
 * type's reader constructor, and the result is added to one of three lists. Parsing ends on the
 * closing tag, or the empty form, of the element named by the localName argument in the types
 * namespace. ToXml takes the same localName and writes the attributes, then each non-empty list
 * inside its wrapper element, in the order Periods, TransitionsGroups, Transitions.
 */
using System.Xml;
using System.Collections;
using System.Collections.Generic;

namespace Independentsoft.Exchange
{
    public class TimeZoneDefinition
    {
        private string id;
        private string name;
        /// <summary>
        /// The three lists start empty and are never replaced, so ToXml and the getters never see
        /// null; a list stays empty when its wrapper element is absent.
        /// </summary>
        private IList<Period> periods = new List<Period>();
        private IList<TransitionsGroup> transitionsGroups = new List<TransitionsGroup>();
        private IList<Transition> transitions = new List<Transition>();

        /// <summary>
        /// Leaves id and name null and all lists empty, so ToXml writes only the opening and
        /// closing tags.
        /// </summary>
        internal TimeZoneDefinition()
        {
        }

        /// <summary>
        /// The reader must sit on the definition's start element, since Parse reads Id and Name
        /// from the current node before moving on.
        /// </summary>
        internal TimeZoneDefinition(XmlTextReader reader, string localName)
        {
            Parse(reader, localName);
        }

        private void Parse(XmlTextReader reader, string localName)
        {
            id = reader.GetAttribute("Id");
            name = reader.GetAttribute("Name");

            while (true)
            {
                // IsStartElement first moves to content, skipping whitespace and comments, so the
                // name checks below see the next element.
                if ((reader.IsStartElement()) 
                && (reader.LocalName == "Periods") 
                && (reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    while (true)
                    {
                        if ((reader.IsStartElement()) 
                        && (reader.LocalName == "Period") 
                        && (reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                        {
                            Period period = new Period(reader);
                            periods.Add(period);
                        }

                        // The inner loop ends on the closing Periods tag, or at once on an empty
                        // Periods element, which has no closing tag; Period entries are added in
                        // document order.
                        if ((reader.LocalName == "Periods") 
                        && (reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types") 
                        && ((reader.NodeType == XmlNodeType.EndElement) || (reader.IsEmptyElement)))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if ((reader.IsStartElement()) 
                    && (reader.LocalName == "TransitionsGroups") 
                    && (reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    while (true)
                    {
                        if ((reader.IsStartElement()) 
                        && (reader.LocalName == "TransitionsGroup") 
                        && (reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                        {
                            TransitionsGroup transitionsGroup = new TransitionsGroup(reader);
                            transitionsGroups.Add(transitionsGroup);
                        }

                        if ((reader.LocalName == "TransitionsGroups") 
                        && (reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types") 
                        && ((reader.NodeType == XmlNodeType.EndElement) || (reader.IsEmptyElement)))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if ((reader.IsStartElement()) 
                && (reader.LocalName == "Transitions") 
                && (reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    while (true)
                    {
                        if ((reader.IsStartElement()) 
                        && (reader.LocalName == "Transition") 
                        && (reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                        {
                            Transition transition = new Transition(reader);
                            transitions.Add(transition);
                        }

                        if ((reader.LocalName == "Transitions") 
                            && (reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types") 
                            && ((reader.NodeType == XmlNodeType.EndElement) || (reader.IsEmptyElement)))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }

                // This is checked after any wrapper has been consumed, so the outer loop ends at
                // the definition's own closing tag; the same name in another namespace does not
                // stop it.
                if ((reader.LocalName == localName) 
                    && (reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types") 
                    && ((reader.NodeType == XmlNodeType.EndElement) || (reader.IsEmptyElement)))
                {
                    break;
                }

                reader.Read();
            }
        }

        internal string ToXml(string localName)
        {
            // Only non-null attributes are written, each value escaped by
            // Util.EncodeEscapeCharacters; with id A and name B the opening tag carries Id="A"
            // Name="B".
            string attributes = "";

            if (id != null)
            {
                attributes += " Id=\"" + Util.EncodeEscapeCharacters(id) + "\"";
            }

            if (name != null)
            {
                attributes += " Name=\"" + Util.EncodeEscapeCharacters(name) + "\"";
            }

            string xml = "<t:" + localName + " " + attributes + ">";

            // An empty list writes no wrapper at all, rather than an empty Periods element.
            if (periods.Count > 0)
            {
                xml += "<t:Periods>";

                for (int i = 0; i < periods.Count; i++)
                {
                    // Each child writes its own element through ToString.
                    xml += periods[i].ToString();
                }

                xml += "</t:Periods>";
            }

            if (transitionsGroups.Count > 0)
            {
                xml += "<t:TransitionsGroups>";

                for (int i = 0; i < transitionsGroups.Count; i++)
                {
                    xml += transitionsGroups[i].ToString();
                }

                xml += "</t:TransitionsGroups>";
            }

            if (transitions.Count > 0)
            {
                xml += "<t:Transitions>";

                for (int i = 0; i < transitions.Count; i++)
                {
                    xml += transitions[i].ToString();
                }

                xml += "</t:Transitions>";
            }

            // The closing tag reuses localName, so the caller decides the element name on both
            // ends.
            xml = xml + "</t:" + localName + ">";

            return xml;
        }

        /// <summary>
        /// Gets the Id element of the TimeZoneDefinition complex type
        /// </summary>
        public string Id
        {
            get
            {
                return id;
            }
        }

        /// <summary>
        /// Gets the Name element of the TimeZoneDefinition complex type
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
        }

        /// <summary>
        /// Gets the Period collection of the TimeZoneDefinition complex type
        /// </summary>
        public IList<Period> Periods
        {
            // Returns the live list, so entries added here are written by the next ToXml call.
            get
            {
                return periods;
            }
        }

        /// <summary>
        /// Gets the TransitionGroup collection of the TimeZoneDefinition complex type
        /// </summary>
        public IList<TransitionsGroup> TransitionsGroups
        {
            get
            {
                return transitionsGroups;
            }
        }

        /// <summary>
        /// Gets the Transition collection of the TimeZoneDefinition complex type
        /// </summary>
        public IList<Transition> Transitons
        {
            // Returns the same list Parse filled, not a copy.
            get
            {
                return transitions;
            }
        }
    }
}
