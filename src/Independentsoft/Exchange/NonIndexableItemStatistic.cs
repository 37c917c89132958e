/*
 * Holds the count of items that could not be indexed in one mailbox, read from a
 * NonIndexableItemStatistic element. Parse fills the mailbox name, item count and optional error
 * message from child elements in the types namespace, and stops at the element's end tag or on an
 * empty element. The values are read-only after parsing.
 */
using System;
using System.Xml;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents a NonIndexableItemStatistic object.
	/// </summary>
    public class NonIndexableItemStatistic
	{
		private string mailbox;
        /// <summary>
        /// A long, so counts beyond the int range are kept. It stays 0 when ItemCount is missing or
        /// empty.
        /// </summary>
        private long itemCount;
        private string errorMessage;
        
		public NonIndexableItemStatistic()
		{
		}

        internal NonIndexableItemStatistic(XmlTextReader reader)
        {    
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "Mailbox" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                     mailbox = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ItemCount" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                	string itemCountString = reader.ReadString();
                	
	                // Empty text is skipped, so itemCount stays 0. Text that is not an integer
	                // makes Int64.Parse throw and ends the parse.
	                if (itemCountString != null && itemCountString.Length > 0)
    	            {
                		itemCount = Int64.Parse(itemCountString);
                	}                	
                }
                else if (reader.IsStartElement() && reader.LocalName == "ErrorMessage" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                     errorMessage = reader.ReadString();
                }                

                // The end test uses the element's own name, so nested elements named Mailbox or
                // ItemCount cannot end the loop early.
                if (reader.LocalName == "NonIndexableItemStatistic" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }
        
        /// <summary>
        /// The mailbox that these statistics apply to.
        /// </summary>
        public string Mailbox
        {
            get
            {
                return this.mailbox;
            }
        }
        
        /// <summary>
        /// How many non-indexable items are in the mailbox.
        /// </summary>
        public long ItemCount
        {
            get
            {
                return this.itemCount;
            }
        }
        
        /// <summary>
        /// An error message if the GetNonIndexableItemStatisticsResponse indicated an error. Only present for cross-premise responses.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return this.errorMessage;
            }
        }
	}
}
