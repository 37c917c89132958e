/*
 * Reads a rule action's Name attribute, then collects the Value attribute of each Argument element
 * in document order until the matching Action end. The reader must start on the Action element.
 * Parsing leaves the reader on the Action end tag, or on the Action element itself if it is empty,
 * and ProtectionRule continues from there.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents protection rule action.
    /// </summary>
    public class ProtectionRuleAction
    {
        private string name;
        /// <summary>
        /// Starts empty, so an action without Argument children reports Count 0. An Argument that
        /// lacks a Value attribute adds a null entry.
        /// </summary>
        private System.Collections.Generic.IList<string> arguments = new System.Collections.Generic.List<string>();

        private ProtectionRuleAction()
        {
        }

        internal ProtectionRuleAction(XmlTextReader reader)
        {
            Parse(reader);
        }
        
        private void Parse(XmlTextReader reader)
        {
            // Read before the loop, while the reader is still on the Action element that carries
            // this attribute.
            name = reader.GetAttribute("Name");

            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "Argument" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string argValue = reader.GetAttribute("Value");
                    arguments.Add(argValue);
                }

                // An empty Action element ends parsing on the first pass, leaving arguments empty.
                if (reader.LocalName == "Action" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        /// <summary>
        /// The name of the rule action.
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
        }

        /// <summary>
        /// List of arguments for the rule action serialized as strings including type, id, description and optionally expirationDate.
        /// </summary>
        public System.Collections.Generic.IList<string> Arguments
        {
            get
            {
                return arguments;
            }
        }
    }
}
