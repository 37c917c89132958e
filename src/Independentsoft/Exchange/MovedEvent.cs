using System;
using System.Xml;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents a MovedEvent object.
	/// </summary>
    public class MovedEvent : Event
	{
		private DateTime timeStamp;
        private Id id;
        private FolderId parentFolderId;
        private Id oldId;
        private FolderId oldParentFolderId;

		public MovedEvent()
		{
		}

        internal MovedEvent(XmlTextReader reader)
        {    
            Parse(reader);
        }

        /// <summary>
        /// Reads forward from the reader's current node until the closing MovedEvent tag (or an
        /// empty MovedEvent element), taking known child elements and skipping everything else.
        /// </summary>
        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                // The watermark field is inherited from Event; it records this event's position in
                // the subscription's stream.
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
                    // FolderId and ItemId share the id field, so whichever element comes last
                    // wins; a moved folder gives a FolderId and a moved item gives an ItemId.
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
                else if (reader.IsStartElement() && reader.LocalName == "OldFolderId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // OldFolderId and OldItemId both fill oldId, as FolderId and ItemId do for id
                    // above.
                    oldId = new FolderId(reader,"OldFolderId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "OldItemId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    oldId = new ItemId(reader,"OldItemId");
                }      
                else if (reader.IsStartElement() && reader.LocalName == "OldParentFolderId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    oldParentFolderId = new FolderId(reader,"OldParentFolderId");
                }
                
                // The end test runs after the element checks, so an empty MovedEvent element stops
                // the loop before any child is read and every field keeps its default.
                if (reader.LocalName == "MovedEvent" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                // Read only advances when no end was found; ReadString has already moved past a
                // text element, so one Read here may step onto the next sibling.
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
        
        /// <summary>
        /// The previous identifier of the item that is associated with the event.
        /// </summary>
        public Id OldId 
        {
            get
            {
                return this.oldId;
            }
        }
        
        /// <summary>
        /// The previous identifier of the folder that holds the item, subfolder, or folder on which the event is triggered.
        /// </summary>
        public FolderId OldParentFolderId 
        {
            get
            {
                return this.oldParentFolderId;
            }
        }
	}
}
