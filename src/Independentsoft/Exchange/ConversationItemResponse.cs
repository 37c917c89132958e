/*
 * Reads one reply message of a conversation-items request from an XML reader into the status
 * fields inherited from Response and into the conversation's id, sync state and node list. The
 * internal constructor hands Parse a reader positioned on the reply message element, and Parse
 * walks forward node by node, matching elements by local name and namespace. Status elements sit
 * in the messages namespace and conversation parts in the types namespace. Nested loops descend
 * into Conversation and ConversationNodes, and each ConversationNode element goes to
 * ConversationNode, which reads up to its own end tag. Parse returns with the reader on the
 * closing tag of the reply message.
 */
using System.Xml;
using System.Collections.Generic;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Information about a response to a batch of GetConversationItems operation.
	/// </summary>
	public class ConversationItemResponse : Response
	{
        /// <summary>
        /// Null unless the reply holds a ConversationId element inside Conversation.
        /// </summary>
        private ItemId conversationId;
		/// <summary>
		/// Null unless a SyncState element appears inside Conversation.
		/// </summary>
		private string syncState;
        /// <summary>
        /// Created up front so Nodes is never null. It stays empty when the reply has no
        /// ConversationNodes element, and nodes are kept in the order they appear.
        /// </summary>
        private IList<ConversationNode> nodes = new List<ConversationNode>();

        /// <summary>
        /// Private, so instances come only from parsing a reply.
        /// </summary>
        private ConversationItemResponse()
        {

        }

        internal ConversationItemResponse(XmlTextReader reader)	
		{
			Parse(reader);
		}

		private void Parse(XmlTextReader reader)
		{
			// ResponseClass is an attribute of the reply message element, so it is read before the
			// reader moves off that element. A missing or empty attribute leaves the inherited
			// value untouched.
			string responseClassString = reader.GetAttribute("ResponseClass");

			if (responseClassString != null && responseClassString.Length > 0)
			{
                this.responseClass = EnumUtil.ParseResponseClass(responseClassString);
			}

            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "MessageText" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    this.message = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ResponseCode" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    string responseCodeString = reader.ReadString();
                    this.responseCode = EnumUtil.ParseResponseCode(responseCodeString);
                }
                else if (reader.IsStartElement() && reader.LocalName == "DescriptiveLinkKey" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    this.descriptiveLinkKey = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "MessageXml" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    // Keeps the raw inner markup of MessageXml as a string instead of parsing it
                    // further.
                    this.xmlMessage = reader.ReadInnerXml();
                }
                else if (reader.IsStartElement() && reader.LocalName == "Conversation" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "ConversationId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            this.conversationId = new ItemId(reader, "ConversationId");
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "SyncState" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            this.syncState = reader.ReadString();
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "ConversationNodes" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            while (true)
                            {
                                if (reader.IsStartElement() && reader.LocalName == "ConversationNode" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                                {
                                    ConversationNode node = new ConversationNode(reader);
                                    this.Nodes.Add(node);
                                }

                                // The end test runs after each child is handled. An empty
                                // ConversationNodes element ends the loop on the first pass with
                                // no nodes added.
                                if (reader.LocalName == "ConversationNodes" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
                                {
                                    break;
                                }

                                reader.Read();
                            }
                        }

                        // The same pattern one level up: the Conversation end tag, or an empty
                        // Conversation element, returns control to the outer loop, which then
                        // tests for the end of the reply message.
                        if (reader.LocalName == "Conversation" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }

                // The loop stops only here, on the reply message's end tag or on an empty reply
                // message element. Every other node, including unknown elements, is passed over by
                // the Read below.
                if (reader.LocalName == "GetConversationItemsResponseMessage" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
		}
		/// <summary>
		/// Gets the Id of the Conversation.
		/// </summary>
		public ItemId ConversationId
		{
			get
			{
                return conversationId;
			}
		}

		/// <summary>
		/// Gets a SyncState value for the current Conversation.
		/// </summary>
		public string SyncState
		{
			get
			{
				return syncState;
			}
		}

        /// <summary>
		/// Gets conversation nodes.
		/// </summary>
        public IList<ConversationNode> Nodes
		{
			get
			{
                return nodes;
			}
        }
    }
}
