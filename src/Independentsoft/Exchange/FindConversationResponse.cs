/*
 * Reads a whole conversation-search reply from a stream into one object: server version, response
 * class and code, error text and XML, highlight terms, the total and offset counts, and the
 * conversations. One pass over the stream fills everything. Each nested loop runs until the end
 * tag of its container, then hands control back to the loop around it. Anything the reply leaves
 * out keeps its default: zero for the counts and an empty list, never null.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Independentsoft.Exchange
{
	public class FindConversationResponse : Response
	{
		int totalConversationsInView;
		int indexedOffset;		

		/// <summary>
		/// Both lists start empty. The parser appends to them, and the getters hand out these same
		/// lists, not copies.
		/// </summary>
		IList<Conversation> conversations = new List<Conversation>();
		IList<HighlightTerm> highlightTerms = new List<HighlightTerm>();

		FindConversationResponse()
		{
		}

		internal FindConversationResponse(Stream stream)  
		{
			Parse(stream);
		}

		void Parse(Stream stream)
		{			
			XmlTextReader reader = new XmlTextReader(stream);
			// With no resolver, the reader does not fetch external DTDs or entities named in the
			// reply.
			reader.XmlResolver = null;

			// The loop runs to the end of the stream; once the response element is done it only
			// reads past the remaining nodes.
			while (reader.Read()) 
			{
				if(reader.IsStartElement() && reader.LocalName == "ServerVersionInfo" && reader.NamespaceURI == Name.TYPE_NAMESPACE)
				{
					serverVersionInfo = new ServerVersionInfo(reader);
				}
				else if(reader.IsStartElement() && reader.LocalName == "FindConversationResponse" && reader.NamespaceURI == Name.MESSAGE_NAMESPACE)
				{
					// The attribute must be read here, while the reader still sits on the start
					// tag. An absent or empty attribute leaves responseClass unchanged.
					string tempResponseClass = reader.GetAttribute("ResponseClass");

					if(tempResponseClass != null && tempResponseClass.Length > 0)
					{
						responseClass = EnumUtil.ParseResponseClass(tempResponseClass);
					}

					while (true) 
					{
						if(reader.IsStartElement() && reader.LocalName == "MessageText" && reader.NamespaceURI == Name.MESSAGE_NAMESPACE)
						{
							this.message = reader.ReadString();
						}
						else if(reader.IsStartElement() && reader.LocalName == "ResponseCode" && reader.NamespaceURI == Name.MESSAGE_NAMESPACE)
						{
							string tempCode = reader.ReadString();

							responseCode = EnumUtil.ParseResponseCode(tempCode);
						}
						else if(reader.IsStartElement() && reader.LocalName == "DescriptiveLinkKey" && reader.NamespaceURI == Name.MESSAGE_NAMESPACE)
						{
							this.descriptiveLinkKey = reader.ReadString();
						}
						else if(reader.IsStartElement() && reader.LocalName == "MessageXml" && reader.NamespaceURI == Name.MESSAGE_NAMESPACE)
						{
							// ReadInnerXml keeps the children's markup as a string, not just their
							// text.
							this.xmlMessage = reader.ReadInnerXml();
						}
						else if(reader.IsStartElement() && reader.LocalName == "HighlightTerms" && reader.NamespaceURI == Name.MESSAGE_NAMESPACE)
						{
							while (true) 
							{
								if(reader.IsStartElement() && reader.LocalName == "Term" && reader.NamespaceURI == Name.TYPE_NAMESPACE)
								{
									HighlightTerm temp = new HighlightTerm(reader);
									highlightTerms.Add(temp);
								}
										
								// The end test runs after the same node was handled, so an empty
								// <HighlightTerms/> ends the loop on its first pass with no terms
								// added.
								if(reader.LocalName == "HighlightTerms" && reader.NamespaceURI == Name.MESSAGE_NAMESPACE && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
								{
									break;
								}

								reader.Read();
							}
						}
						else if(reader.IsStartElement() && reader.LocalName == "TotalConversationsInView" && reader.NamespaceURI == Name.MESSAGE_NAMESPACE)
						{
							string tempTotal = reader.ReadString();

							if(tempTotal != null && tempTotal.Length > 0)
							{
								// Only non-empty text is parsed: "12" gives 12, while non-numeric
								// text makes int.Parse throw FormatException.
								totalConversationsInView = int.Parse(tempTotal);
							}
						}
						else if(reader.IsStartElement() && reader.LocalName == "IndexedOffset" && reader.NamespaceURI == Name.MESSAGE_NAMESPACE)
						{
							string tempOffset = reader.ReadString();

							if(tempOffset != null && tempOffset.Length > 0)
							{
								indexedOffset = int.Parse(tempOffset);
							}
						}
						else if(reader.IsStartElement() && reader.LocalName == "Conversations" && reader.NamespaceURI == Name.MESSAGE_NAMESPACE)
						{
							while (true) 
							{
								if(reader.IsStartElement() && reader.LocalName == "Conversation" && reader.NamespaceURI == Name.TYPE_NAMESPACE)
								{
									Conversation temp = new Conversation(reader);
									conversations.Add(temp);
								}
										
								if(reader.LocalName == "Conversations" && reader.NamespaceURI == Name.MESSAGE_NAMESPACE && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
								{
									break;
								}

								reader.Read();
							}
						}
						
						// Testing IsEmptyElement too means a self-closing response element ends
						// the loop at once instead of reading past it.
						if(reader.LocalName == "FindConversationResponse" && reader.NamespaceURI == Name.MESSAGE_NAMESPACE && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
						{
							break;
						}

						reader.Read();
					}
				}	
			}
		}	

		#region Members

		public IList<Conversation> Conversations
		{
			get{ return conversations;}
		}

		public IList<HighlightTerm> HighlightTerms
		{
			get{ return highlightTerms;}
		}

		public int TotalConversationsInView
		{
			get{ return totalConversationsInView;}
		}

		public int IndexedOffset
		{
			get{ return indexedOffset;}
		}
	

		#endregion
	}
}
