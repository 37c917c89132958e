/*
 * Reads a copy notice from an event feed: the watermark inherited from Event, the time of the
 * copy, the new and old identifiers, and the new and old parent folders. The internal constructor
 * hands Parse a reader positioned on the CopiedEvent element, and Parse matches child elements in
 * the types namespace until the CopiedEvent end tag. A copied folder and a copied item share the
 * same Id and OldId fields. FolderId or ItemId fills Id, OldFolderId or OldItemId fills OldId, and
 * the concrete type of the stored object shows which kind was copied.
 */
using System;
using System.Xml;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Occurs when a message is copied.
	/// </summary>
	public class CopiedEvent : Event
	{
        /// <summary>
        /// Stays at DateTime.MinValue when no TimeStamp element is read.
        /// </summary>
        private DateTime timeStamp;
		/// <summary>
		/// Typed as the shared base Id, so it can hold either a FolderId or an ItemId. Null when
		/// neither element appears.
		/// </summary>
		private Id id;
        private FolderId parentFolderId;
		/// <summary>
		/// Follows the same rule as id, filled from either OldFolderId or OldItemId.
		/// </summary>
		private Id oldId;
		private FolderId oldParentFolderId;

        /// <summary>
        /// Initializes a new instance of the CopiedEvent class.
        /// </summary>
        public CopiedEvent()
        {
           
        }

        internal CopiedEvent(XmlTextReader reader)	
		{
			Parse(reader);
		}

		private void Parse(XmlTextReader reader)
		{
		    while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "Watermark" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    this.watermark = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "TimeStamp" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();
                    // The element text is converted by Util.ParseDateTime. When the element is
                    // missing, TimeStamp keeps its default.
                    this.timeStamp = Util.ParseDateTime(value);
                }
				else if (reader.IsStartElement() && reader.LocalName == "FolderId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					// A folder copy fills id from the FolderId element. If both FolderId and
					// ItemId were present, whichever comes later in the document wins.
					this.id = new FolderId(reader, "FolderId");
				}
				else if (reader.IsStartElement() && reader.LocalName == "ItemId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					this.id = new ItemId(reader, "ItemId");
				}
				else if (reader.IsStartElement() && reader.LocalName == "ParentFolderId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    this.parentFolderId = new FolderId(reader, "ParentFolderId");
                }
				else if (reader.IsStartElement() && reader.LocalName == "OldFolderId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					// The old identifier works the same way: OldFolderId and OldItemId both land
					// in oldId, and the later one wins.
					this.oldId = new FolderId(reader, "OldFolderId");
				}
				else if (reader.IsStartElement() && reader.LocalName == "OldItemId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					this.oldId = new ItemId(reader, "OldItemId");
				}
				else if (reader.IsStartElement() && reader.LocalName == "OldParentFolderId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    this.oldParentFolderId = new FolderId(reader, "OldParentFolderId");
                }

				// An empty CopiedEvent element ends parsing at once, with every field at its
				// default.
				if (reader.LocalName == "CopiedEvent" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

				reader.Read();
            }
		}

        /// <summary>
		/// Gets the date and time for the event.
		/// </summary>
		public DateTime TimeStamp
        {
            get
            {
                return timeStamp;
            }
        }

		/// <summary>
		/// The new unique identifier for a copied item.
		/// </summary>
		public Id Id
        {
            get
            {
                // Test whether the value is a FolderId or an ItemId to tell a folder copy from an
                // item copy.
                return id;
            }
        }

		/// <summary>
		/// The new folder for a copied item.
		/// </summary>
		public FolderId ParentFolderId
		{
			get
			{
				// Null when the notice has no ParentFolderId element.
				return parentFolderId;
			}
		}

		/// <summary>
		/// Old unique identifier for a copied item.
		/// </summary>
		public Id OldId
        {
            get
            {
				return oldId;
            }
        }

		/// <summary>
		/// Parent folder of old item.
		/// </summary>
		public FolderId OldParentFolderId
		{
			get
			{
				// Null when the notice has no OldParentFolderId element.
				return oldParentFolderId;
			}
		}
    }
}
