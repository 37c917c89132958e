/*
 * Fills one folder-search result from a reader already placed on its response message element,
 * whose end tag stops the parse. It takes the response class from that element's attribute. Then
 * it walks the child nodes for error text, code and XML, and for the root folder. That folder's
 * attributes give the paging figures, and its Folders element holds the found folders, each built
 * as its matching folder type and kept in one list in document order.
 */
using System.Collections.Generic;
using System.Xml;

namespace Independentsoft.Exchange
{
	public class FindFolderResponse : Response
	{		
		/// <summary>
		/// Each paging figure stays 0 or false when its RootFolder attribute is missing or empty.
		/// </summary>
		int indexedPagingOffset;
		int numeratorOffset;
		int absoluteDenominator;
		bool includesLastItemInRange;
		int totalItemsInView;

		IList<Folder> folders = new List<Folder>();

		FindFolderResponse()
		{
		}

		/// <summary>
		/// The caller must place the reader on the response message element first, because the
		/// parse begins by reading an attribute of the current node.
		/// </summary>
		internal FindFolderResponse(XmlTextReader reader)  
		{
			Parse(reader);
		}

		void Parse(XmlTextReader reader)
		{			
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
					this.xmlMessage = reader.ReadInnerXml();
				}
				else if(reader.IsStartElement() && reader.LocalName == "RootFolder" && reader.NamespaceURI == Name.MESSAGE_NAMESPACE)
				{

					// All five attributes are read while the reader still sits on the RootFolder
					// start tag. For example, IndexedPagingOffset="10" TotalItemsInView="25"
					// IncludesLastItemInRange="false" gives 10, 25 and false, and a missing
					// NumeratorOffset leaves 0.
					string tempIndexedPagingOffset = reader.GetAttribute("IndexedPagingOffset");
					string tempNumeratorOffset = reader.GetAttribute("NumeratorOffset");
					string tempAbsoluteDenominator = reader.GetAttribute("AbsoluteDenominator");
					string tempIncludesLastItemInRange = reader.GetAttribute("IncludesLastItemInRange");
					string tempTotalItemsInView = reader.GetAttribute("TotalItemsInView");
					
					if(tempIndexedPagingOffset != null && tempIndexedPagingOffset.Length > 0)
					{
						indexedPagingOffset = int.Parse(tempIndexedPagingOffset);
					}

					if(tempNumeratorOffset != null && tempNumeratorOffset.Length > 0)
					{
						numeratorOffset = int.Parse(tempNumeratorOffset);
					}

					if(tempAbsoluteDenominator != null && tempAbsoluteDenominator.Length > 0)
					{
						absoluteDenominator = int.Parse(tempAbsoluteDenominator);
					}

					if(tempIncludesLastItemInRange != null && tempIncludesLastItemInRange.Length > 0)
					{
						// bool.Parse accepts True or False in any letter case and throws on other
						// text such as 1.
						includesLastItemInRange = bool.Parse(tempIncludesLastItemInRange);
					}

					if(tempTotalItemsInView != null && tempTotalItemsInView.Length > 0)
					{
						totalItemsInView = int.Parse(tempTotalItemsInView);
					}

					while (true) 
					{
						// Folders is matched in the types namespace, while RootFolder and the
						// message element use the messages namespace.
						if(reader.IsStartElement() && reader.LocalName == "Folders" && reader.NamespaceURI == Name.TYPE_NAMESPACE)
						{
							while (true) 
							{
								// Every folder kind goes into the same list of the base type.
								// Element names not tested here are passed over.
								if(reader.IsStartElement() && reader.LocalName == "Folder" && reader.NamespaceURI == Name.TYPE_NAMESPACE)
								{
									Folder tempFolder = new Folder(reader);
									folders.Add(tempFolder);
								}
								else if(reader.IsStartElement() && reader.LocalName == "CalendarFolder" && reader.NamespaceURI == Name.TYPE_NAMESPACE)
								{
									CalendarFolder tempFolder = new CalendarFolder(reader);
									folders.Add(tempFolder);
								}
								else if(reader.IsStartElement() && reader.LocalName == "ContactsFolder" && reader.NamespaceURI == Name.TYPE_NAMESPACE)
								{
									ContactsFolder tempFolder = new ContactsFolder(reader);
									folders.Add(tempFolder);
								}
								else if(reader.IsStartElement() && reader.LocalName == "TasksFolder" && reader.NamespaceURI == Name.TYPE_NAMESPACE)
								{
									TasksFolder tempFolder = new TasksFolder(reader);
									folders.Add(tempFolder);
								}
								else if(reader.IsStartElement() && reader.LocalName == "SearchFolder" && reader.NamespaceURI == Name.TYPE_NAMESPACE)
								{
									SearchFolder tempFolder = new SearchFolder(reader);
									folders.Add(tempFolder);
								}

								// An empty Folders element ends this loop on its first pass and
								// leaves the list empty.
								if(reader.LocalName == "Folders" && reader.NamespaceURI == Name.TYPE_NAMESPACE && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
								{
									break;
								}

								reader.Read();
							}
						}
						
						// Breaking on an empty RootFolder as well keeps the loop from reading past
						// that element.
						if(reader.LocalName == "RootFolder" && reader.NamespaceURI == Name.MESSAGE_NAMESPACE && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
						{
							break;
						}

						reader.Read();
					}
				}

				// The parse stops on the message's end tag and leaves the reader there for the
				// caller.
				if(reader.LocalName == "FindFolderResponseMessage" && reader.NamespaceURI == Name.MESSAGE_NAMESPACE && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
				{
					break;
				}

				reader.Read();
			}
		}	

		#region Members

		public int IndexedPagingOffset
		{
			get{ return indexedPagingOffset;}
		}

		public int NumeratorOffset
		{
			get{ return numeratorOffset;}
		}

		public int AbsoluteDenominator
		{
			get{ return absoluteDenominator;}
		}

		public bool IncludesLastItemInRange
		{
			get{ return includesLastItemInRange;}
		}

		public int TotalItemsInView
		{
			get{ return totalItemsInView;}
		}

		/// <summary>
		/// Returns the filled list itself, so changes the caller makes show in this response.
		/// </summary>
		public IList<Folder> Folders
		{
			get{ return folders;}
		}
	

		#endregion
	}
}
