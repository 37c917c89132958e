/*
 * Holds one time-zone-style Period entry: a Bias duration plus Name and Id. The internal
 * constructor reads these from the attributes of a t:Period element. ToString writes them back as
 * a self-closing t:Period element. Parse reads the attributes first, then advances the shared
 * reader to the end of the Period element, so the caller resumes after it.
 */
using System.Xml;

namespace Independentsoft.Exchange
{
    public class Period
    {
        /// <summary>
        /// Null unless a non-empty Bias attribute was parsed; ToString leaves the attribute out
        /// while it is null.
        /// </summary>
        private Duration bias;        
        private string name;
        private string id;

        internal Period()
        {
        }

        internal Period(XmlTextReader reader)
        {
            Parse(reader);
        }    
        
        private void Parse(XmlTextReader reader)
        {
            // The attributes must be read before the loop below moves the reader, because
            // GetAttribute only sees the current element.
            string biasString = reader.GetAttribute("Bias");
            name = reader.GetAttribute("Name");
            id = reader.GetAttribute("Id");

            if (biasString != null && biasString.Length > 0)
            {
                bias = Duration.Parse(biasString);
            }

            // Skips any child content. For a self-closed <t:Period .../> the first test matches,
            // so the reader does not move at all.
            while (true)
            {
                if (reader.LocalName == "Period" && reader.NamespaceURI == Namespace.Types && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        /// <summary>
        /// Each non-null field becomes one attribute, and the others are left out. With only Id
        /// set, the result is &lt;t:Period Id="..."/&gt;, with the value passed through
        /// Util.EncodeEscapeCharacters.
        /// </summary>
        public override string ToString()
        {
            string elementString = "";

            if (bias != null)
            {
                elementString += " Bias=\"" + bias.ToString() + "\"";
            }

            if (name != null)
            {
                elementString += " Name=\"" + Util.EncodeEscapeCharacters(name) + "\"";
            }

            if (id != null)
            {
                elementString += " Id=\"" + Util.EncodeEscapeCharacters(id) + "\"";
            }
            
            return "<t:Period" + elementString + "/>";
        }

        public Duration Bias
        {
            get
            {
                return bias;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
        }

        public string Id
        {
            get
            {
                return id;
            }
        }
    }
}
