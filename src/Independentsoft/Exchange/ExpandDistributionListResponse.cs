/*
 * Reads a distribution-list expansion reply from a stream into one response object. It captures
 * the server version, the response status fields, the paging attributes of the expansion, and each
 * member mailbox. The stream is consumed in the constructor, so the object is complete once built
 * and afterwards exposes only read-only properties. A single reader walks the whole document,
 * descending into the response message and then into the expansion element through nested loops,
 * each of which stops at its own closing tag.
 */
using System.IO;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Independentsoft.Exchange
{
	public class ExpandDistributionListResponse : Response
	{
		private int indexedPagingOffset;
		private int numeratorOffset;
		private int absoluteDenominator;
		private bool includesLastItemInRange;
		private int totalItemsInView;
		/// <summary>
		/// Parse fills this in document order. It stays empty, never null, when the reply lists no
		/// members.
		/// </summary>
		private IList<Mailbox> mailboxes = new List<Mailbox>();

		/// <summary>
		/// Private, so instances come only from the internal stream constructor.
		/// </summary>
		private ExpandDistributionListResponse()
		{

		}

		internal ExpandDistributionListResponse(Stream stream)
		{
			Parse(stream);
		}

		private void Parse(Stream stream)
		{
			XmlTextReader reader = new XmlTextReader(stream);
			// Refuses any DTD in the reply, so a document type declaration makes the reader throw
			// instead of being processed.
			reader.DtdProcessing = DtdProcessing.Prohibit;

			// The outer loop runs to the end of the stream. The inner loops advance the same
			// reader, so the nodes they consume are not seen here again.
			while (reader.Read())
			{
				if (reader.IsStartElement("ServerVersionInfo", "http://schemas.microsoft.com/exchange/services/2006/types"))
				{
					this.serverVersionInfo = new ServerVersionInfo(reader);
				}
                else if (reader.IsStartElement("ExpandDLResponseMessage", "http://schemas.microsoft.com/exchange/services/2006/messages"))
                {
                    // A missing or empty ResponseClass attribute leaves the inherited
                    // responseClass value unchanged.
                    string responseClassValue = reader.GetAttribute("ResponseClass");

                    if (responseClassValue != null && responseClassValue.Length > 0)
                    {
                        responseClass = EnumUtil.ParseResponseClass(responseClassValue);
                    }

                    // Each pass tests the current node against the known child elements, then
                    // checks for the message's end, then advances one node. The end check must
                    // come after the reads because ReadString and ReadInnerXml already move the
                    // reader, and the check has to see the node they land on.
                    while (true)
                    {
                        if (reader.IsStartElement("MessageText", "http://schemas.microsoft.com/exchange/services/2006/messages"))
                        {
                            message = reader.ReadString();
                        }
                        else if (reader.IsStartElement("ResponseCode", "http://schemas.microsoft.com/exchange/services/2006/messages"))
                        {
                            string code = reader.ReadString();
                            responseCode = EnumUtil.ParseResponseCode(code);
                        }
                        else if (reader.IsStartElement("DescriptiveLinkKey", "http://schemas.microsoft.com/exchange/services/2006/messages"))
                        {
                            descriptiveLinkKey = reader.ReadString();
                        }
                        else if (reader.IsStartElement("MessageXml", "http://schemas.microsoft.com/exchange/services/2006/messages"))
                        {
                            // ReadInnerXml keeps the MessageXml content as raw markup text.
                            xmlMessage = reader.ReadInnerXml();
                        }
                        else if (reader.IsStartElement("DLExpansion", "http://schemas.microsoft.com/exchange/services/2006/messages"))
                        {
                            // All five paging attributes are optional; an absent or empty one
                            // keeps its default of zero or false.
                            string indexedPagingOffsetValue = reader.GetAttribute("IndexedPagingOffset");
                            string numeratorOffsetValue = reader.GetAttribute("NumeratorOffset");
                            string absoluteDenominatorValue = reader.GetAttribute("AbsoluteDenominator");
                            string includesLastItemInRangeValue = reader.GetAttribute("IncludesLastItemInRange");
                            string totalItemsInViewValue = reader.GetAttribute("TotalItemsInView");

                            if (indexedPagingOffsetValue != null && indexedPagingOffsetValue.Length > 0)
                            {
                                // For example, IndexedPagingOffset="100" gives 100. A non-numeric
                                // value makes int.Parse throw FormatException, which aborts the
                                // whole parse.
                                indexedPagingOffset = int.Parse(indexedPagingOffsetValue);
                            }

                            if (numeratorOffsetValue != null && numeratorOffsetValue.Length > 0)
                            {
                                numeratorOffset = int.Parse(numeratorOffsetValue);
                            }

                            if (absoluteDenominatorValue != null && absoluteDenominatorValue.Length > 0)
                            {
                                absoluteDenominator = int.Parse(absoluteDenominatorValue);
                            }

                            if (includesLastItemInRangeValue != null && includesLastItemInRangeValue.Length > 0)
                            {
                                // bool.Parse accepts only true or false, in any letter case, so a
                                // value of 1 would throw.
                                includesLastItemInRange = bool.Parse(includesLastItemInRangeValue);
                            }

                            if (totalItemsInViewValue != null && totalItemsInViewValue.Length > 0)
                            {
                                totalItemsInView = int.Parse(totalItemsInViewValue);
                            }

                            // Scans the expansion's children for Mailbox elements until the
                            // expansion's end tag. For an empty <DLExpansion/> the end check
                            // matches on the first pass, so no mailbox is read.
                            while (true)
                            {
                                if (reader.IsStartElement("Mailbox", "http://schemas.microsoft.com/exchange/services/2006/types"))
                                {
                                    // Mailbox parses from the shared reader, so the node it leaves
                                    // the reader on is the one the following end check sees.
                                    Mailbox mailbox = new Mailbox(reader);
                                    mailboxes.Add(mailbox);
                                }

                                if (reader.LocalName == "DLExpansion" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                                {
                                    break;
                                }

                                reader.Read();
                            }
                        }

                        // Also matches a self-closing response message, which ends this loop as
                        // soon as its attributes have been read.
                        if (reader.LocalName == "ExpandDLResponseMessage" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
            }
		}

		/// <summary>
		/// Gets zero-based offset within the indexed view at which the first mailbox returned in this response is located. 
		/// </summary>
		public int IndexedPagingOffset
		{
			get{return indexedPagingOffset;}
		}

		/// <summary>
		/// Gets zero-based offset within the current paged expansion of this distribution list at which the first mailbox in this response is located. 
		/// </summary>
		public int NumeratorOffset
		{
			get{return numeratorOffset;}
		}

		/// <summary>
		/// Gets total number of objects in the fully expanded non-paged view of current distribution list.
		/// </summary>
		public int AbsoluteDenominator
		{
			get{return absoluteDenominator;}
		}

		/// <summary>
		/// Gets a value indicating whether the XML element containing this response contains the last mail member in the fully expanded distribution list.
		/// </summary>
		public bool IncludesLastItemInRange
		{
			get{return includesLastItemInRange;}
		}

		/// <summary>
		/// Gets total number of members in the paged expansion of this distribution list. 
		/// </summary>
		public int TotalItemsInView
		{
			get{return totalItemsInView;}
		}

		/// <summary>
		/// Gets collection of mailboxes.
		/// </summary>
		public IList<Mailbox> Mailboxes
		{
			get{return mailboxes;}
		}
	}
}
