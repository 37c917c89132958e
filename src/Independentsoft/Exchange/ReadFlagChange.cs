using System;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Defines the PR_READ flag within a ReadFlagChange, and specifies the item to change.
    /// </summary>
    public class ReadFlagChange
    {
        private ItemId itemId;

        private bool isRead;

        /// <summary>
        /// Initializes a new instance of the ReadFlagChange class.
        /// </summary>
        public ReadFlagChange()
        {
        }

        /// <summary>
        /// Expects the reader to be positioned at the ReadFlagChange element; on return the reader
        /// is left on that element's end tag, or on the element itself if it is empty.
        /// </summary>
        internal ReadFlagChange(System.Xml.XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(System.Xml.XmlTextReader reader)
        {
            // Walks forward node by node until the closing ReadFlagChange tag. Child elements it
            // does not recognise are skipped.
            while(true)
            {
                if(reader.IsStartElement() && reader.LocalName=="ItemId" && reader.NamespaceURI=="http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    itemId=new ItemId(reader, "ItemId");
                }
                else if(reader.IsStartElement() && reader.LocalName=="IsRead" && reader.NamespaceURI=="http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // An empty IsRead leaves isRead false. A value other than true or false, in
                    // any casing, makes Boolean.Parse throw.
                    string readStatusString=reader.ReadString();

                    if(readStatusString!=null && readStatusString.Length>0)
                    {
                        isRead=Boolean.Parse(readStatusString);
                    }
                }

                // The IsEmptyElement check stops the loop at a self-closing ReadFlagChange, which
                // has no end tag to wait for.
                if(reader.LocalName=="ReadFlagChange" && reader.NamespaceURI=="http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType==System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }		
        }

        /// <summary>
        /// Gets the item ID of the item to change.
        /// </summary>
        public ItemId ItemId
        {
            get { return itemId; } 
        }

        /// <summary>
        /// Gets whether the item has been marked as read.
        /// </summary>
        public bool IsRead
        {
            get { return isRead; } 
        }
    }
}
