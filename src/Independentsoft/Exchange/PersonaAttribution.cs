/*
 * Holds one attribution entry read from an Exchange Web Services types-namespace Attribution
 * element: an id, a source item id, a display name, three flags and a folder id. The internal
 * constructor hands the reader to Parse, which walks forward node by node, fills whichever known
 * child elements it meets, steps over unknown ones and stops on the closing Attribution tag. Every
 * property is get-only, so an instance made with the public constructor keeps its default values.
 */
using System.Xml;

namespace Independentsoft.Exchange
{
	public class PersonaAttribution
	{
		private string id;
		private ItemId sourceId;
		private string displayName;
		private bool isWritable;
		private bool isQuickContact;
		private bool isHidden;
		private FolderId folderId;

		public PersonaAttribution()
		{			
		}

		/// <summary>
		/// The reader must be positioned on the Attribution start element. On return it rests on
		/// the matching end tag, or on the element itself if it was written as a self-closing
		/// Attribution.
		/// </summary>
		internal PersonaAttribution(XmlTextReader reader)
		{
			Parse(reader);
		}

		private void Parse(XmlTextReader reader)
		{
			while(true)
			{				
				// ReadString leaves the reader on this child's end tag, so the exit test below
				// fails for it and the following Read moves on to the next sibling.
				if(reader.IsStartElement() && reader.LocalName == "Id" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					id = reader.ReadString();					
				}
				else if(reader.IsStartElement() && reader.LocalName == "SourceId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					sourceId = new ItemId(reader, "SourceId");					
				}
				else if(reader.IsStartElement() && reader.LocalName == "DisplayName" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					displayName = reader.ReadString();
				}
				else if(reader.IsStartElement() && reader.LocalName == "IsWritable" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					string temp = reader.ReadString();
					// An empty value keeps the flag false instead of reaching bool.Parse.
					// IsQuickContact and IsHidden use the same guard.
					if(temp != null && temp.Length > 0)
					{
						isWritable = bool.Parse(temp);
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "IsQuickContact" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					string temp = reader.ReadString();
					if(temp != null && temp.Length > 0)
					{
						isQuickContact = bool.Parse(temp);
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "IsHidden" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					string temp = reader.ReadString();
					if(temp != null && temp.Length > 0)
					{
						isHidden = bool.Parse(temp);
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "FolderId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					folderId = new FolderId(reader, "FolderId");
				}
				
				// EndElement covers the normal closing tag, and IsEmptyElement covers a
				// self-closing Attribution that has no children.
				if(reader.LocalName == "Attribution" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
				{
					break;
				}
				
				reader.Read();
			}
		}

		public string Id
		{
			get
			{
				return id;
			}
		}

		public ItemId SourceId
		{
			get
			{
				return sourceId;
			}
		}

		public string DisplayName
		{
			get
			{
				return displayName;
			}
		}

		public bool IsWritable
		{
			get
			{
				return isWritable;
			}
		}

		public bool IsQuickContact
		{
			get
			{
				return isQuickContact;
			}
		}

		public bool IsHidden
		{
			get
			{
				return isHidden;
			}
		}

		public FolderId FolderId
		{
			get
			{
				return folderId;
			}
		}
	}
}
