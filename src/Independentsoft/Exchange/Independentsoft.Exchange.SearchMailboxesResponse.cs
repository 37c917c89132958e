/*
 * Builds a search-mailboxes result from a whole XML response stream in one pass during
 * construction. Parse walks every node with a single reader and matches start elements by local
 * name plus namespace. It stores scalar values in this class or in fields inherited from Response.
 * Each repeated group (queries, keyword stats, preview items, failed mailboxes, refiners, mailbox
 * stats) is read by an inner loop that passes each child element to its type's reader constructor
 * and stops at the group's end tag. The read-only properties then expose the parsed values and the
 * same list instances that Parse filled.
 */
using System.IO;
using System.Xml;
using System.Collections;
using System.Collections.Generic;

namespace Independentsoft.Exchange
{
    public class SearchMailboxesResponse : Response
    {
        /// <summary>
        /// Every list starts empty, so a group that is absent from the response gives an empty
        /// list, never null.
        /// </summary>
        private IList<MailboxQuery> mailboxQueries = new List<MailboxQuery>();
        /// <summary>
        /// Stays PreviewOnly when the response has no ResultType element.
        /// </summary>
        private SearchResultType resultType = SearchResultType.PreviewOnly;
        /// <summary>
        /// The four counters stay 0 when their element is missing or empty.
        /// </summary>
        private int itemCount;
        private long size;
        private int pageItemCount;
        private long pageItemSize;
        private IList<KeywordStatisticsSearchResult> keywordStatisticsSearchResults = new List<KeywordStatisticsSearchResult>();
        private IList<PreviewItem> items = new List<PreviewItem>();
        private IList<FailedMailbox> failedMailboxes = new List<FailedMailbox>();
        private IList<RefinerItem>refiners = new List<RefinerItem>();
        private IList<MailboxStatisticsItem> mailboxStatisticsItems = new List<MailboxStatisticsItem>();


        /// <summary>
        /// Because it is private, other classes can only create an instance through the stream
        /// constructor, which parses at once.
        /// </summary>
        private SearchMailboxesResponse()
        {
        }

        /// <summary>
        /// The object is fully populated when this returns. Any exception from parsing, such as a
        /// FormatException from a non-numeric count, propagates to the caller, and no instance is
        /// produced.
        /// </summary>
        internal SearchMailboxesResponse(Stream stream)
        {
            Parse(stream);
        }

        private void Parse(Stream stream)
        {
            // Setting XmlResolver to null stops the reader from resolving external entities or
            // DTDs while it reads the server's reply.
            XmlTextReader reader = new XmlTextReader(stream);
            reader.XmlResolver = null;

            // Each pass examines the node that Read moved to. Scalar fields are overwritten each
            // time a matching element appears, while the list groups append.
            while (reader.Read())
            {
                // Matching on namespace as well as local name means an element with the same local
                // name in a different namespace is ignored.
                if (reader.IsStartElement() && reader.LocalName == "ServerVersionInfo" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    serverVersionInfo = new ServerVersionInfo(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "SearchMailboxesResponse" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    // Only the attribute is read here. The element's children are reached by later
                    // passes of the outer loop.
                    string responseClassString = reader.GetAttribute("ResponseClass");

                    // A missing or empty attribute leaves responseClass at whatever value it
                    // already holds.
                    if (responseClassString != null && responseClassString.Length > 0)
                    {
                        responseClass = EnumUtil.ParseResponseClass(responseClassString);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "MessageText" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    message = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ResponseCode" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    string responseCodeString = reader.ReadString();
                    responseCode = EnumUtil.ParseResponseCode(responseCodeString);
                }
                else if (reader.IsStartElement() && reader.LocalName == "DescriptiveLinkKey" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    descriptiveLinkKey = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "MessageXml" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    // ReadInnerXml keeps the child markup as a raw string rather than parsing it.
                    xmlMessage = reader.ReadInnerXml();
                }
                else if (reader.IsStartElement() && reader.LocalName == "SearchQueries" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The reader is on the SearchQueries start tag when this loop begins. Each
                    // pass first lets a MailboxQuery element be consumed by its constructor. It
                    // then checks whether the reader is on the group's end tag or on a
                    // self-closing SearchQueries, and otherwise advances one node. The other five
                    // groups below follow the same pattern.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "MailboxQuery" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            MailboxQuery query = new MailboxQuery(reader);
                            mailboxQueries.Add(query);
                        }

                        // The empty-element test is what ends the loop for a self-closing
                        // SearchQueries, which has no end tag. Without it, the loop would find no
                        // closing tag to stop on.
                        if (reader.LocalName == "SearchQueries" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" &&
                            (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement == true))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ResultType" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // EnumUtil.ParseSearchResultType converts the element text, and the value it
                    // returns replaces the PreviewOnly default.
                    string resultTypeString = reader.ReadString();
                    resultType = EnumUtil.ParseSearchResultType(resultTypeString);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ItemCount" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string itemCountString = reader.ReadString();
                    
                    // ReadString returns an empty string for a self-closing ItemCount, so the
                    // length check keeps itemCount at 0 instead of letting int.Parse throw. For
                    // example, text "25" gives 25.
                    if (itemCountString!= null && itemCountString.Length > 0)
                    {
                        // int.Parse uses the current culture. It throws FormatException on
                        // non-numeric text and OverflowException above int.MaxValue.
                        itemCount =  int.Parse(itemCountString);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Size" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Size is held as long, so a total above int.MaxValue bytes (about 2 GB) is
                    // read too.
                    string sizeString = reader.ReadString();

                    if(sizeString!= null && sizeString.Length > 0)
                    {
                        size = long.Parse(sizeString);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "PageItemCount" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string pageItemCountString = reader.ReadString();

                    if (pageItemCountString != null && pageItemCountString.Length > 0)
                    {
                        pageItemCount = int.Parse(pageItemCountString);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "PageItemSize" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string pageItemSizeString = reader.ReadString();

                    if (pageItemSizeString != null && pageItemSizeString.Length > 0)
                    {
                        pageItemSize = long.Parse(pageItemSizeString);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "KeywordStats" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        // KeywordStatisticsSearchResult reads one KeywordStat from the shared
                        // reader. The end-tag check below then sees whatever node that constructor
                        // leaves the reader on.
                        if (reader.IsStartElement() && reader.LocalName == "KeywordStat" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            KeywordStatisticsSearchResult keywordStatisticsSearchResult = new KeywordStatisticsSearchResult(reader);
                            keywordStatisticsSearchResults.Add(keywordStatisticsSearchResult);
                        }

                        if (reader.LocalName == "KeywordStats" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" &&
                            (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement == true))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Items" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "SearchPreviewItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // Each SearchPreviewItem child becomes one PreviewItem, kept in
                            // document order.
                            PreviewItem previewItem = new PreviewItem(reader);
                            items.Add(previewItem);
                        }

                        if (reader.LocalName == "Items" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" &&
                            (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement == true))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "FailedMailboxes" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        // Each FailedMailbox element is appended as one FailedMailbox entry.
                        if (reader.IsStartElement() && reader.LocalName == "FailedMailbox" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            FailedMailbox failedMailbox = new FailedMailbox(reader);
                            failedMailboxes.Add(failedMailbox);
                        }

                        if (reader.LocalName == "FailedMailboxes" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" &&
                            (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement == true))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Refiners" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Refiner" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // Each Refiner element becomes one RefinerItem appended to refiners.
                            RefinerItem failedMailbox = new RefinerItem(reader);
                            refiners.Add(failedMailbox);
                        }

                        if (reader.LocalName == "Refiners" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" &&
                            (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement == true))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "MailboxStats" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "MailboxStat" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // Each MailboxStat element becomes one MailboxStatisticsItem.
                            MailboxStatisticsItem dataItem = new MailboxStatisticsItem(reader);
                            mailboxStatisticsItems.Add(dataItem);
                        }

                        if (reader.LocalName == "MailboxStats" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" &&
                            (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement == true))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the live list filled by Parse, so changes a caller makes are visible through
        /// this property afterwards. The other list properties behave the same way.
        /// </summary>
        public IList<MailboxQuery> MailboxQueries
        {
            get { return mailboxQueries; }
        }

        public SearchResultType ResultType
        {
            get { return resultType; }
        }

        public int ItemCount
        {
            get { return itemCount; }
        }

        /// <summary>
        /// 0 when the Size element was absent or empty.
        /// </summary>
        public long Size
        {
            get { return size; }
        }

        public int PageItemCount
        {
            get { return pageItemCount; }
        }

        public long PageItemSize
        {
            get { return pageItemSize; }
        }

        public IList<KeywordStatisticsSearchResult> KeywordStatisticsSearchResults
        {
            get { return keywordStatisticsSearchResults; }
        }

        public IList<PreviewItem> Items
        {
            get { return items; }
        }

        public IList<FailedMailbox> FailedMailboxes
        {
            get { return failedMailboxes; }
        }

        public IList<RefinerItem> Refiners
        {
            get { return refiners; }
        }

        public IList<MailboxStatisticsItem> MailboxStatisticsItems
        {
            get { return mailboxStatisticsItems; }
        }
    }
}
