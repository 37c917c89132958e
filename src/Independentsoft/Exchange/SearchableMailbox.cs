/*
 * Reads one SearchableMailbox element from a shared reader into a read-only description of a
 * mailbox that can be searched. The constructor must start on the SearchableMailbox start tag and
 * leaves the reader on its end tag, so a caller can parse a list of them in sequence. Text fields
 * are kept exactly as sent, and the two flags are parsed as booleans.
 */
using System;
using System.Xml;


namespace Independentsoft.Exchange
{
    /// <summary>		
    /// Represents a mailbox that is searchable in a discovery search or eDiscovery search.
    /// </summary>    
    public class SearchableMailbox
    {
        /// <summary>
        /// Kept as text, not parsed into System.Guid, so a malformed value is never rejected here.
        /// </summary>
        private string guid;
        private string primarySmtpAddress;        
        /// <summary>
        /// False unless the element carries a parsable true value, so absence and false look the
        /// same.
        /// </summary>
        private bool isExternalMailbox;
        private string externalEmailAddress;
        private string displayName;
        private bool isMembershipGroup;
        private string referenceId;

        /// <summary>
        /// All strings stay null and both flags false, with no setters to change them.
        /// </summary>
        public SearchableMailbox()
        {
            
        }

        internal SearchableMailbox(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                if (reader.IsStartElement())
                {
                    // Children are matched by local name in Message.Namespace; unmatched nodes are
                    // stepped over one by one.
                    if (reader.LocalName == "Guid" && reader.NamespaceURI == Message.Namespace)
                    {
                        guid = reader.ReadString();
                    }
                    else if (reader.LocalName == "PrimarySmtpAddress" && reader.NamespaceURI == Message.Namespace)
                    {
                        primarySmtpAddress = reader.ReadString();
                    }
                    else if (reader.LocalName == "IsExternalMailbox" && reader.NamespaceURI == Message.Namespace)
                    {
                        string value = reader.ReadString();

                        if (value != null && value.Length > 0)
                        {
                            // Boolean.Parse accepts True or False in any case, with surrounding
                            // whitespace; text such as 1 or 0 throws FormatException and stops the
                            // parse.
                            isExternalMailbox = Boolean.Parse(value);
                        }
                    }
                    else if (reader.LocalName == "ExternalEmailAddress" && reader.NamespaceURI == Message.Namespace)
                    {
                        externalEmailAddress = reader.ReadString();
                    }
                    else if (reader.LocalName == "DisplayName" && reader.NamespaceURI == Message.Namespace)
                    {
                        displayName = reader.ReadString();
                    }
                    else if (reader.LocalName == "IsMembershipGroup" && reader.NamespaceURI == Message.Namespace)
                    {
                        string value = reader.ReadString();

                        if (value != null && value.Length > 0)
                        {
                            isMembershipGroup = Boolean.Parse(value);
                        }
                    }
                    else if (reader.LocalName == "ReferenceId" && reader.NamespaceURI == Message.Namespace)
                    {
                        referenceId = reader.ReadString();
                    }
                }

                // Stops on the SearchableMailbox end tag, or at once for an empty element, without
                // reading past it.
                if (reader.LocalName == "SearchableMailbox" && reader.NamespaceURI == Message.Namespace)
                {
                    if (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement)
                    {
                        break;
                    }
                }

                reader.Read();
            }
        }

        /// <summary>
        /// Gets identifier of the mailbox.
        /// </summary>
        public string Guid
        {
            // Returned exactly as parsed; null when the element was absent.
            get { return guid; }
        }

        /// <summary>
        /// Gets primary SMTP address of the mailbox.
        /// </summary>
        public string PrimarySmtpAddress
        {
            get { return primarySmtpAddress; }
        }

        /// <summary>
        /// Determinte if mailbox is a mailbox on an on-premises Exchange server.
        /// </summary>
        public bool IsExternalMailbox
        {
            get { return isExternalMailbox; }
        }

        /// <summary>
        /// Gets the SMTP address of a mailailbox on an on-premises Exchange server.
        /// </summary>
        public string ExternalEmailAddress
        {
            get { return externalEmailAddress; }
        }

        /// <summary>
        /// Gets the display name of a mailbox.
        /// </summary>
        public string DisplayName
        {
            get { return displayName; }
        }

        /// <summary>
        /// Determinte if mailbox is a static distribution group.
        /// </summary>
        public bool IsMembershipGroup
        {
            get { return isMembershipGroup; }
        }

        /// <summary>
        /// Gets the primary SMTP address of a distribution list or mail user.
        /// </summary>
        public string ReferenceId
        {
            get { return referenceId; }
        }
    }
}
