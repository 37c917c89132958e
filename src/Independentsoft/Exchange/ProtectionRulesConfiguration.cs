/*
 * Builds the organisation's protection-rule settings from response XML: the RefreshInterval
 * attribute, the rules under Rules and the domains under InternalDomains. The reader must start on
 * the configuration element, whose attribute is read first. The loop then walks forward, handing
 * each Rule start element to ProtectionRule and each Domain to SmtpDomain, which read from the
 * current node. Parsing stops at the configuration end tag, which sits in the messages namespace
 * while its children use the types namespace.
 */
using System.Collections.Generic;
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents rights management rules configuration for the organization.
    /// </summary>
    public class ProtectionRulesConfiguration
    {
        /// <summary>
        /// Stays 0 when the attribute is absent or empty.
        /// </summary>
        private int refreshInterval;
        /// <summary>
        /// Both lists start empty and keep document order, so a response without Rules or
        /// InternalDomains leaves Count 0.
        /// </summary>
        private IList<ProtectionRule> rules = new List<ProtectionRule>();
        private IList<SmtpDomain> internalDomains = new List<SmtpDomain>();

        private ProtectionRulesConfiguration()
        {
        }

        internal ProtectionRulesConfiguration(XmlTextReader reader)
        {
            Parse(reader);
        }
        
        private void Parse(XmlTextReader reader)
        {
            string refreshIntervalValue = reader.GetAttribute("RefreshInterval");

            if (refreshIntervalValue != null && refreshIntervalValue.Length > 0)
            {
                // Uses int.Parse with the current culture, so non-numeric text throws
                // FormatException.
                refreshInterval = int.Parse(refreshIntervalValue);
            }
            
            while (true)
            {
                // The inner loop consumes the whole Rules block. When it breaks, the reader sits
                // on the Rules end tag (or on an empty Rules element), and the outer Read moves
                // past it.
                if (reader.IsStartElement() && reader.LocalName == "Rules" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Rule" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // ProtectionRule leaves the reader on that rule's end tag, so the Read
                            // below moves on to the next sibling.
                            ProtectionRule rule = new ProtectionRule(reader);
                            rules.Add(rule);
                        }

                        // An empty Rules element breaks out at once with no rules added.
                        if (reader.LocalName == "Rules" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "InternalDomains" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Domain" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // Constructed from the current Domain node. How far it advances the
                            // reader is decided inside SmtpDomain.
                            SmtpDomain domain = new SmtpDomain(reader);
                            internalDomains.Add(domain);
                        }

                        // Same exit rule as Rules: the InternalDomains end tag, or a self-closing
                        // InternalDomains element.
                        if (reader.LocalName == "InternalDomains" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }

                // Tested on the messages namespace, unlike the children. A self-closing
                // configuration element stops here on the first pass with both lists empty.
                if (reader.LocalName == "ProtectionRulesConfiguration" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        /// <summary>
        /// Indicates how often the client should rebuild the DRM protection menu in the case of a long-running process.
        /// </summary>
        public int RefreshInterval
        {
            get
            {
                return refreshInterval;
            }
        }

        /// <summary>
        /// List of protection rules.
        /// </summary>
        public System.Collections.Generic.IList<ProtectionRule> Rules
        {
            get
            {
                // Returns the live list in document order, so changes made by callers show through
                // this property.
                return rules;
            }
        }

        /// <summary>
        /// List of internal domains.
        /// </summary>
        public System.Collections.Generic.IList<SmtpDomain> InternalDomains
        {
            get
            {
                return internalDomains;
            }
        }
    }
}
