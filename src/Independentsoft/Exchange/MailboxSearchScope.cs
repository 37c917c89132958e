/*
 * Pairs a mailbox address with a MailboxSearchLocation. ToXml writes the pair as a
 * t:MailboxSearchScope fragment, and the reader constructor fills it from one such element.
 * EnumUtil.ParseMailboxSearchLocation is used in both directions: text to value in Parse, and
 * value to text in ToXml.
 */
using System.Xml;
using Independentsoft.Exchange;

namespace Independentsoft.Exchange
{
	public class MailboxSearchScope
	{
        private string mailbox;
        /// <summary>
        /// Defaults to All. Constructors that take no location keep All, and so does a parsed
        /// element with no SearchScope text.
        /// </summary>
        private MailboxSearchLocation searchScope = MailboxSearchLocation.All;

		public MailboxSearchScope()
		{
            
		}

		public MailboxSearchScope(string mailbox)
		{
            this.mailbox = mailbox;
		}

		public MailboxSearchScope(string mailbox, MailboxSearchLocation searchScope)
		{
            this.mailbox = mailbox;
            this.searchScope = searchScope;
		}

		internal MailboxSearchScope(XmlTextReader reader)
		{
			Parse(reader);			
		}

		private void Parse(XmlTextReader reader)
		{
			while (true)
			{
                if (reader.IsStartElement() && reader.LocalName == "Mailbox" && reader.NamespaceURI == WebServiceNamespace.Types)
                {
                    this.mailbox = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "SearchScope" && reader.NamespaceURI == WebServiceNamespace.Types)
                {
                    string value = reader.ReadString();

                    // An empty SearchScope element keeps the current value instead of passing an
                    // empty string to the parser.
                    if (value != null && value.Length > 0)
                    {
                        this.searchScope = EnumUtil.ParseMailboxSearchLocation(value);
                    }
                }

                // Ends on the closing tag or on an empty MailboxSearchScope start tag, leaving the
                // reader there for the caller's loop to advance.
                if (reader.LocalName == "MailboxSearchScope" && reader.NamespaceURI == WebServiceNamespace.Types && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
			}
		}

		internal string ToXml()
		{
			string request = "<t:MailboxSearchScope>";

            // Mailbox is omitted when null. SearchScope is always written, because the enum field
            // always holds a value.
            if (mailbox != null)
            {
                request = request + "<t:Mailbox>" + Util.EncodeEscapeCharacters(this.mailbox) + "</t:Mailbox>";
            }

            request = request + "<t:SearchScope>" + EnumUtil.ParseMailboxSearchLocation(this.searchScope) + "</t:SearchScope>";

			request += "</t:MailboxSearchScope>";

			return request;
		}

        /// <summary>
        /// Gets or sets the SMTP address of the mailbox that [MS-OXWSEDISC] will query.
        /// </summary>
        public string Mailbox
        {
            get { return mailbox; }
            set { mailbox = value; }
        }

        /// <summary>
        /// Gets or sets the type of mailbox that [MS-OXWSEDISC] will query. By default returns All.
        /// </summary>
        public MailboxSearchLocation SearchScope
        {
            get { return searchScope; }
            set { searchScope = value; }
        }
    }
}
