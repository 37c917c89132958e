/*
 * Holds one time zone transition, a target kind plus a text description, read from a Transition
 * element and written back as XML by ToString. Parse scans forward from the current node and takes
 * the Kind attribute and the text of any To element. It stops on the closing or empty Transition
 * element in the types namespace.
 */
using System.Xml;

namespace Independentsoft.Exchange
{
    public class Transition
    {
        internal TransitionTarget target;
        internal string targetDescription;


        public Transition()
        {
        }

        internal Transition(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                if ((reader.IsStartElement())
                && (reader.LocalName == "To")
                && (reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    string attribute = reader.GetAttribute("Kind");

                    // A missing or empty Kind leaves target at its enum default, which ToString
                    // still writes.
                    if ((attribute != null) && (attribute.Length > 0))
                    {
                        target = EnumUtil.ParseTransitionTarget(attribute);
                    }

                    // ReadString takes the text inside To as the description.
                    targetDescription = reader.ReadString();
                }


                // An empty Transition element ends the loop at once, leaving both fields at their
                // defaults.
                if ((reader.LocalName == "Transition")
                    && (reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                    && ((reader.NodeType == XmlNodeType.EndElement) || (reader.IsEmptyElement)))
                {
                    break;
                }

                reader.Read();
            }
        }

        /// <summary>
        /// Returns the Transition in string format
        /// </summary>
        public override string ToString()
        {
            string xml = "<t:Transition>";

            // Kind is written on every call, whether or not Target was ever set.
            xml += "<t:To Kind=\"" + EnumUtil.ParseTransitionTarget(target) + "\">";

            // A null description gives an empty To element.
            if (targetDescription != null)
            {
                xml += Util.EncodeEscapeCharacters(targetDescription);
            }

            xml += "</t:To>";

            xml += "</t:Transition>";

            return xml;
        }

        /// <summary>
        /// Gets or sets the To element of the Transition complex type
        /// </summary>
        public TransitionTarget Target
        {
            get
            {
                return target;
            }
            set
            {
                target = value;
            }
        }

        /// <summary>
        /// Gets or sets the TargetDescription element of the Transition complex type
        /// </summary>
        public string TargetDescription
        {
            get
            {
                return targetDescription;
            }
            set
            {
                targetDescription = value;
            }
        }
    }
}
