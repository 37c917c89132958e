using System;
using System.Xml;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents a DeletedEvent object.
	/// </summary>
    public class DeletedEvent : Event
	{
		private DateTime timeStamp;
        private Id id;
        private FolderId parentFolderId;
        
		public DeletedEvent()
		{
		}

        internal DeletedEvent(XmlTextReader reader)
        {    
            Parse(reader);
        }

        /// <summary>
        /// Same loop shape as the other event parsers: take known children until the closing
        /// DeletedEvent tag or an empty DeletedEvent element.
        /// </summary>
        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "Watermark" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    watermark = reader.ReadString();
                }          
                else if (reader.IsStartElement() && reader.LocalName == "TimeStamp" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                	string timeStampString = reader.ReadString();
                	
                	timeStamp  = Util.ParseDateTime(timeStampString);
                }
                else if (reader.IsStartElement() && reader.LocalName == "FolderId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // A FolderId or an ItemId both go into id; if both appear, the later one
                    // replaces the earlier.
                    id = new FolderId(reader,"FolderId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "ItemId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    id = new ItemId(reader,"ItemId");
                }                    
                else if (reader.IsStartElement() && reader.LocalName == "ParentFolderId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    parentFolderId = new FolderId(reader,"ParentFolderId");
                }

                // Checked after the element branches so an empty DeletedEvent element ends parsing
                // with every field left at its default.
                if (reader.LocalName == "DeletedEvent" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        /// <summary>
        /// The date and time stamp of the event.
        /// </summary>
		public DateTime TimeStamp 
		{
			get
			{
				return this.timeStamp;
			}
		}
		
		 /// <summary>
        /// The identifier of the item that is associated with the event.
        /// </summary>
        public Id Id 
        {
            get
            {
                return this.id;
            }
        }
        
        /// <summary>
        /// The identifier of the folder that holds the item, subfolder, or folder on which the event is triggered.
        /// </summary>
        public FolderId ParentFolderId 
        {
            get
            {
                return this.parentFolderId;
            }
        }
	}
}
