/*
 * Reads one protection rule from a server response: the Name, UserOverridable and Priority
 * attributes, then the nested Action element. The reader must be positioned on the Rule start
 * element when this is constructed. Parsing advances it to the Rule end tag, or leaves it on the
 * Rule element if that element is empty, so the caller's loop continues from there. All members
 * are read-only after parsing.
 */
using System;
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents protection rule.
    /// </summary>
    public class ProtectionRule
    {
        private string name;
        private  bool isUserOverridable;
        private  int priority;
        private  ProtectionRuleAction action;

        /// <summary>
        /// Private, so outside this assembly a rule can only come from parsed XML.
        /// </summary>
        private ProtectionRule()
        {
        }

        internal ProtectionRule(XmlTextReader reader)
        {
            Parse(reader);
        }
        
        private void Parse(XmlTextReader reader)
        {
            // Attributes are read before the loop moves the reader off the Rule element, because
            // GetAttribute works on the current node only.
            name = reader.GetAttribute("Name");
            string userOverridable = reader.GetAttribute("UserOverridable");
            string priorityValue = reader.GetAttribute("Priority");

            if (userOverridable != null && userOverridable.Length > 0)
            {
                // bool.Parse accepts "true" or "false" in any letter case and throws
                // FormatException on anything else. A missing or empty attribute leaves false.
                isUserOverridable = bool.Parse(userOverridable);
            }

            if (priorityValue != null && priorityValue.Length > 0)
            {
                // Parsed with the current culture. A missing or empty attribute leaves 0, and
                // non-numeric text throws FormatException.
                priority = int.Parse(priorityValue);
            }

            while (true)
            {
                // ProtectionRuleAction consumes the Action subtree and leaves the reader on its
                // end. If several Action elements appear, the last one parsed is kept.
                if (reader.IsStartElement() && reader.LocalName == "Action" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    action = new ProtectionRuleAction(reader);
                }

                // Stops on the Rule end tag, or at once when the Rule element is self-closing. In
                // that case no action is parsed and Action stays null.
                if (reader.LocalName == "Rule" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        /// <summary>
        /// The name of the rule.
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
        }

        /// <summary>
        /// Indicates whether the rule can be overridden by custom user rules.
        /// </summary>
        public bool IsUserOverridable
        {
            get
            {
                return isUserOverridable;
            }
        }

        /// <summary>
        /// Gets the priority for the protection rule. Lower-numbered rules have higher priority.
        /// </summary>
        public int Priority
        {
            get
            {
                return priority;
            }
        }

        /// <summary>
        /// Gets the action to take for a list of internal and external recipients.
        /// </summary>
        public ProtectionRuleAction Action
        {
            get
            {
                return action;
            }
        }
    }
}
