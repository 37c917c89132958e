/*
 * Reads a hold result from a response: its hold id, its query and one status per mailbox. Parse
 * walks the elements and hands each MailboxHoldStatus element to that class, which reads up to its
 * own end tag. It stops when the MailboxHoldResult element closes. The public constructor leaves
 * the strings null and the list empty.
 */
using System.Xml;
using System.Collections.Generic;

namespace Independentsoft.Exchange
{
	public class MailboxHoldResult
    {
		private string holdId;
		private string query;
		/// <summary>
		/// Filled only by Parse, and stays empty when the response lists no statuses.
		/// </summary>
		private IList<MailboxHoldStatus> mailboxHoldStatuses = new List<MailboxHoldStatus>();

		public MailboxHoldResult()
        {
        }

		internal MailboxHoldResult(XmlTextReader reader)
        {
            Parse(reader);
        }

		private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "HoldId" && reader.NamespaceURI == Message.TypesNamespace)
                {
                    holdId = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "Query" && reader.NamespaceURI == Message.TypesNamespace)
                {
                    query = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "MailboxHoldStatuses" && reader.NamespaceURI == Message.TypesNamespace)
                {
                    // Runs until MailboxHoldStatuses closes or is empty, adding statuses in
                    // document order.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "MailboxHoldStatus" && reader.NamespaceURI == Message.TypesNamespace)
                        {
							MailboxHoldStatus mailboxHoldStatus = new MailboxHoldStatus(reader);
							mailboxHoldStatuses.Add(mailboxHoldStatus);
                        }

                        if (reader.LocalName == "MailboxHoldStatuses" && reader.NamespaceURI == Message.TypesNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement == true))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }

				// Unlike the child checks, this end test looks in the messages namespace. The
				// result element is therefore expected there, while its children sit in the types
				// namespace.
				if (reader.LocalName == "MailboxHoldResult" && reader.NamespaceURI == Message.MessagesNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement == true))
                {
                    break;
                }

                reader.Read();
            }
        }

        public string HoldId
        {
            get { return holdId; }
        }

        public string Query
        {
            get { return query; }
        }

		/// <summary>
		/// Returns the live list, so changes made by callers show in this result.
		/// </summary>
		public IList<MailboxHoldStatus> MailboxHoldStatuses
        {
            get { return mailboxHoldStatuses; }
        }
    }
}
