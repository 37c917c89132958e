/*
 * Reads the mail-tips configuration element from a response into read-only values. The reader
 * constructor hands the reader to Parse. Parse walks forward one node at a time and fills a field
 * from each matching child element in WebServiceNamespace.Types, stopping on the closing or empty
 * MailTipsConfiguration element. The properties then return what Parse stored. Elements that are
 * absent or empty leave their field at its default (false or zero), and leave the domain list
 * empty.
 */
using System.Collections.Generic;
using System.Xml;

namespace Independentsoft.Exchange
{
    public class MailTipsConfiguration
    {
        private bool isMailTipsEnabled;
        private int maxRecipients;
        private int maxMessageSize;
        private int largeAudienceThreshold;
        private bool showExternalRecipientCount;
        /// <summary>
        /// Created at construction, so InternalDomains is never null. Parse appends to this list
        /// and the getter hands out the same list, so changes a caller makes through the property
        /// show up here.
        /// </summary>
        private IList<SmtpDomain> internalDomains = new List<SmtpDomain>();

        /// <summary>
        /// Private, so instances come only from the reader constructor.
        /// </summary>
        private MailTipsConfiguration()
        {
           
        }

        internal MailTipsConfiguration(XmlTextReader reader)
		{
            Parse(reader);			
		}

        private void Parse(XmlTextReader reader)
		{
			// Each pass tests the current node once and then advances with Read. ReadString leaves
			// the reader on a child's end tag, which the next Read steps past. The loop ends only
			// through the closing-element test below.
			while (true)
			{
                if (reader.IsStartElement() && reader.LocalName == "MailTipsEnabled" && reader.NamespaceURI == WebServiceNamespace.Types)
                {
                    string value = reader.ReadString();

                    // An empty element yields an empty string, so the field keeps its default and
                    // bool.Parse is never reached. bool.Parse accepts only true or false, in any
                    // letter case, and throws FormatException on any other text.
                    if (value != null && value.Length > 0)
                    {
                        this.isMailTipsEnabled = bool.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "MaxRecipientsPerGetMailTipsRequest" && reader.NamespaceURI == WebServiceNamespace.Types)
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        // For example, text 50 gives maxRecipients 50. Text outside the int range
                        // throws OverflowException and non-numeric text throws FormatException;
                        // the same holds for the other int fields below.
                        this.maxRecipients = int.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "MaxMessageSize" && reader.NamespaceURI == WebServiceNamespace.Types)
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        this.maxMessageSize = int.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "LargeAudienceThreshold" && reader.NamespaceURI == WebServiceNamespace.Types)
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        this.largeAudienceThreshold = int.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ShowExternalRecipientCount" && reader.NamespaceURI == WebServiceNamespace.Types)
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        this.showExternalRecipientCount = bool.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "InternalDomains" && reader.NamespaceURI == WebServiceNamespace.Types)
                {
                    // This inner loop consumes the whole InternalDomains subtree, adding one
                    // SmtpDomain per Domain child in document order; duplicates are kept. An empty
                    // InternalDomains element ends it at once, because IsEmptyElement is true on
                    // its start node.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Domain" && reader.NamespaceURI == WebServiceNamespace.Types)
                        {
                            // The SmtpDomain constructor reads from the shared reader, so this
                            // loop carries on from wherever that constructor left it.
                            this.internalDomains.Add(new SmtpDomain(reader));
                        }

                        // After this break the reader sits on the InternalDomains end tag. That
                        // node fails the outer closing test, so the outer Read moves past it.
                        if (reader.LocalName == "InternalDomains" && reader.NamespaceURI == WebServiceNamespace.Types && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }

                // Unlike the child tests, this one matches the element name in the namespace given
                // by the literal rather than WebServiceNamespace.Types. The IsEmptyElement test
                // lets an empty MailTipsConfiguration element end parsing on its start node.
                if (reader.LocalName == "MailTipsConfiguration" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
			}
		}

        /// <summary>
        /// Gets a boolean value that specifies whether mail tips are enabled.
        /// </summary>
        public bool IsMailTipsEnabled
        {
            get { return isMailTipsEnabled; }
        }

        /// <summary>
        /// Gets the maximum number of recipients per get mail tips request.
        /// </summary>
        public int MaxRecipients
        {
            get { return maxRecipients; }
        }

        /// <summary>
        /// Gets the maximum size of a message (in KB) that a client application can compose.
        /// </summary>
        public int MaxMessageSize
        {
            get { return maxMessageSize; }
        }

        /// <summary>
        /// Gets the threshold between a large and a small audience.
        /// </summary>
        public int LargeAudienceThreshold
        {
            get { return largeAudienceThreshold; }
        }

        /// <summary>
        /// Gets a boolean value that indicates whether the recipient's organization shows the total number of recipients of a distribution list when the distribution list contains external recipients.
        /// </summary>
        public bool ShowExternalRecipientCount
        {
            get { return showExternalRecipientCount; }
        }

        /// <summary>
        /// Gets a list that contains the SMTP domains of the organization.
        /// </summary>
        public IList<SmtpDomain> InternalDomains
        {
            get { return internalDomains; }
        }
    }
}
