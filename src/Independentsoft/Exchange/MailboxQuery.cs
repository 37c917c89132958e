/*
 * Holds a search query text and a list of per-mailbox scopes. The object is either built by the
 * caller and written out by ToXml as a t:MailboxQuery fragment, or filled by Parse from a reader.
 * ToXml delegates each scope to MailboxSearchScope.ToXml, and Parse hands each scope element to
 * the MailboxSearchScope reader constructor.
 */
using System.Collections.Generic;
using System.Xml;
using Independentsoft.Exchange;

namespace Independentsoft.Exchange
{
	public class MailboxQuery
	{
        private string query;
        /// <summary>
        /// Starts as an empty list, so the parameterless and reader constructors, and the
        /// MailboxSearchScopes getter, never see null.
        /// </summary>
        private IList<MailboxSearchScope> mailboxSearchScopes = new List<MailboxSearchScope>();

		public MailboxQuery()
		{
            
		}

		public MailboxQuery(string query, MailboxSearchScope mailboxSearchScope)
		{
            this.query = query;
            mailboxSearchScopes.Add(mailboxSearchScope);
		}

        public MailboxQuery(string query, IList<MailboxSearchScope> mailboxSearchScopes)
		{
            this.query = query;
            // Stores the caller's list itself, so later changes to that list change this query.
            // ToXml enumerates the list, so a null argument makes ToXml throw.
            this.mailboxSearchScopes = mailboxSearchScopes;
		}

		internal MailboxQuery(XmlTextReader reader)
		{
			Parse(reader);			
		}

		private void Parse(XmlTextReader reader)
		{
			while (true)
			{
                if (reader.IsStartElement() && reader.LocalName == "Query" && reader.NamespaceURI == WebServiceNamespace.Types)
                {
                    this.query = reader.ReadString();
                }
                else if(reader.IsStartElement() && reader.LocalName == "MailboxSearchScopes" && reader.NamespaceURI == WebServiceNamespace.Types)
                {
                    while (true)
                    {
                        // The scope's reader constructor consumes input through its own closing
                        // element, so each MailboxSearchScope child yields exactly one appended
                        // scope.
                        if (reader.IsStartElement() && reader.LocalName == "MailboxSearchScope" && reader.NamespaceURI == WebServiceNamespace.Types)
                        {
                            MailboxSearchScope scope = new MailboxSearchScope(reader);
                            mailboxSearchScopes.Add(scope);
                        }

                        // Also matches an empty MailboxSearchScopes start tag, so an empty element
                        // ends the inner loop at once and leaves the list unchanged.
                        if (reader.LocalName == "MailboxSearchScopes" && reader.NamespaceURI == WebServiceNamespace.Types && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }

                if (reader.LocalName == "MailboxQuery" && reader.NamespaceURI == WebServiceNamespace.Types && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
			}
		}      

		internal string ToXml()
		{
			string request = "<t:MailboxQuery>";

            // A null query omits the Query element. The text goes through
            // Util.EncodeEscapeCharacters before it is placed between the tags.
            if (query != null)
            {
                request = request + "<t:Query>" + Util.EncodeEscapeCharacters(this.query) + "</t:Query>";
            }

            // The scopes wrapper is written even when the list is empty, which gives an empty
            // MailboxSearchScopes element.
            request += "<t:MailboxSearchScopes>";

            foreach (MailboxSearchScope item in this.mailboxSearchScopes)
            {
                request += item.ToXml();
            }

            request += "</t:MailboxSearchScopes>";

			request += "</t:MailboxQuery>";

			return request;
		}

        /// <summary>
        /// Gets or sets a string value that represents a query text. The maximum number of characters that is supported in the Query property value is 1,538.
        /// </summary>
        public string Query
        {
            get { return query; }
            set { query = value; }
        }

        /// <summary>
        /// Gets scope of search per mailbox. By default returns empty list.
        /// </summary>
        public IList<MailboxSearchScope> MailboxSearchScopes
        {
            get { return mailboxSearchScopes; }
        }
    }
}
