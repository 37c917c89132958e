/*
 * Couples one user mailbox with its keyword statistics. The reader constructor reads both from a
 * MailboxStatisticsSearchResult element, delegating each child to the reader constructor of its
 * type.
 */
using System.Xml;
using Independentsoft.Exchange;

namespace Independentsoft.Exchange
{
    public class MailboxStatisticsSearchResult
	{
        private UserMailbox userMailbox;
        private KeywordStatisticsSearchResult keywordStatisticsSearchResult;

        public MailboxStatisticsSearchResult()
        {

        }

        internal MailboxStatisticsSearchResult(XmlTextReader reader)
		{
			Parse(reader);			
		}

		private void Parse(XmlTextReader reader)
		{
			while (true)
			{
                // Each child constructor advances the shared reader through its element, and this
                // loop continues from wherever it stops. A repeated child element replaces the
                // object read earlier.
                if (reader.IsStartElement() && reader.LocalName == "UserMailbox" && reader.NamespaceURI == WebServiceNamespace.Types)
                {
                    this.userMailbox = new UserMailbox(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "KeywordStatisticsSearchResult" && reader.NamespaceURI == WebServiceNamespace.Types)
                {
                    this.keywordStatisticsSearchResult = new KeywordStatisticsSearchResult(reader);
                }

                // Stops on the closing tag or on an empty start tag. A field whose child element
                // never appears stays null.
                if (reader.LocalName == "MailboxStatisticsSearchResult" && reader.NamespaceURI == WebServiceNamespace.Types && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
			}
		}

        /// <summary>
        /// Gets the user mailbox.
        /// </summary>
        public UserMailbox UserMailbox
        {
            get { return userMailbox; }
        }

        /// <summary>
        /// Gets a KeywordStatisticsSearchResult object for the user mailbox.
        /// </summary>
        public KeywordStatisticsSearchResult KeywordStatisticsSearchResult
        {
            get { return keywordStatisticsSearchResult; }
        }
    }
}
