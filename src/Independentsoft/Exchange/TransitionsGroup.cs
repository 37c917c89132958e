/*
 * Reads and writes a group of time zone transitions that share one Id. Parse takes Id from the
 * current element, then hands each Transition, AbsoluteDateTransition, RecurringDateTransition or
 * RecurringDayTransition start element to that type's reader constructor. Every result is stored
 * in one list of Transition, so all four kinds keep their document order together. ToString writes
 * the Id attribute and each entry's own ToString between TransitionsGroup tags.
 */
using System.Xml;
using System.Collections.Generic;

namespace Independentsoft.Exchange
{
    public class TransitionsGroup
    {
        private string id;
        private IList<Transition> transitions = new List<Transition>();


        /// <summary>
        /// Leaves id null and the list empty, so ToString gives an opening and closing
        /// TransitionsGroup tag with nothing between.
        /// </summary>
        internal TransitionsGroup()
        {
        }

        /// <summary>
        /// The reader must be on the group's start element, because Id is read from the current
        /// node.
        /// </summary>
        internal TransitionsGroup(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            id = reader.GetAttribute("Id");

            while (true)
            {
                // The else-if chain handles at most one child per pass, after which the end check
                // and Read move on.
                if ((reader.IsStartElement()) 
                && (reader.LocalName == "Transition") 
                && (reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    Transition transition = new Transition(reader);
                    transitions.Add(transition);
                }
                else if ((reader.IsStartElement()) 
                && (reader.LocalName == "AbsoluteDateTransition") 
                && (reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    AbsoluteDateTransition transition = new AbsoluteDateTransition(reader);
                    transitions.Add(transition);
                }
                else if ((reader.IsStartElement()) 
                && (reader.LocalName == "RecurringDateTransition") 
                && (reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    RecurringDateTransition transition = new RecurringDateTransition(reader);
                    transitions.Add(transition);
                }
                else if ((reader.IsStartElement()) 
                && (reader.LocalName == "RecurringDayTransition") 
                && (reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    RecurringDayTransition transition = new RecurringDayTransition(reader);
                    transitions.Add(transition);
                }

                // Stops on the closing TransitionsGroup tag, or at once on an empty
                // TransitionsGroup element.
                if ((reader.LocalName == "TransitionsGroup") 
                && (reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types") 
                && ((reader.NodeType == XmlNodeType.EndElement) || (reader.IsEmptyElement)))
                {
                    break;
                }

                reader.Read();
            }
        }

        /// <summary>
        /// Returns the TransitionsGroup in string format
        /// </summary>
        public override string ToString()
        {
            string attributes = "";

            if (id != null)
            {
                attributes += " Id=\"" + Util.EncodeEscapeCharacters(id) + "\"";
            }

            // The attribute text begins with its own space, so an Id of g1 yields
            // <t:TransitionsGroup Id="g1">.
            string xml = "<t:TransitionsGroup" + attributes + ">";

            if (transitions.Count > 0)
            {
                for (int i = 0; i < transitions.Count; i++)
                {
                    // ToString is virtual, so a derived transition in the list writes its own
                    // override if it has one.
                    xml += transitions[i].ToString();
                }
            }

            xml += "</t:TransitionsGroup>";

            return xml;
        }

        /// <summary>
        /// Gets the Id attribute of the TransitionsGroup complex type
        /// </summary>
        public string Id
        {
            get
            {
                return id;
            }
        }

        /// <summary>
        /// Gets the Transition collection of the TransitionsGroup complex type
        /// </summary>
        public IList<Transition> Transitions
        {
            // Returns the live list; changes to it show up in the next ToString.
            get
            {
                return transitions;
            }
        }
    }
}
