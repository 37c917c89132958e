/*
 * Builds a folder-hierarchy sync result by reading an XML response stream once, forward only,
 * while the object is constructed. Parse records the server version and the status fields kept by
 * the base response, then the sync state, the last-in-range flag and three change lists. Nested
 * loops walk the nodes one at a time and pass each recognized start element to the constructor of
 * the matching folder or id type. Each loop leaves its level when it reaches that level's own
 * closing or self-closing tag. The getters then expose what was parsed, and nothing here parses it
 * again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Describes reponse for SyncFolderHierarchy method (EWS operation).
	/// </summary>
	public class SyncFoldersResponse : Response
	{
		/// <summary>
		/// Opaque sync state text copied from the SyncState element; it stays null when the
		/// response has none.
		/// </summary>
		private string state;
		/// <summary>
		/// Stays false unless the response carries a non-empty IncludesLastFolderInRange value that
		/// parses to true.
		/// </summary>
		private bool includesLastFolderInRange;
		/// <summary>
		/// Created and updated folders keep every folder element kind as Folder, in document order;
		/// subclasses such as CalendarFolder keep their runtime type, so callers can test for it.
		/// </summary>
		private IList<Folder> createdFolders = new List<Folder>();
		private IList<Folder> updatedFolders = new List<Folder>();
		/// <summary>
		/// Deleted folders are recorded by id alone, one per FolderId element inside a Delete
		/// block.
		/// </summary>
		private IList<FolderId> deletedFolders = new List<FolderId>();


		/// <summary>
		/// Keeps outside code from creating an instance that has not been parsed.
		/// </summary>
		private SyncFoldersResponse()
		{
		}

		/// <summary>
		/// Parsing finishes before the constructor returns; the stream is read but not closed here,
		/// so the caller keeps ownership of it.
		/// </summary>
		internal SyncFoldersResponse(Stream stream)
		{
			Parse(stream);
		}

		private void Parse(Stream stream)
		{
			XmlTextReader reader = new XmlTextReader(stream);
			// With Prohibit set, a DOCTYPE in the response makes the reader throw XmlException
			// instead of processing it.
			reader.DtdProcessing = DtdProcessing.Prohibit;

			// Scans every node of the stream, but acts on just two start elements; everything
			// else, such as the SOAP envelope, is read past.
			while (reader.Read())
			{
				 if(reader.IsStartElement("ServerVersionInfo", "http://schemas.microsoft.com/exchange/services/2006/types"))
				{
					// serverVersionInfo and the status fields set below (response class, message,
					// code, link key, message XML) are inherited from the base class.
					serverVersionInfo = new ServerVersionInfo(reader);
				}		
				else if(reader.IsStartElement("SyncFolderHierarchyResponseMessage", "http://schemas.microsoft.com/exchange/services/2006/messages"))
				{
					string responseClassString = reader.GetAttribute("ResponseClass");

					// A missing or empty ResponseClass attribute leaves the inherited value as it
					// was.
					if(responseClassString != null && responseClassString.Length > 0)
					{
						responseClass = EnumUtil.ParseResponseClass(responseClassString);
					}
										
					// Walks the message's children one node per pass: dispatch on the current
					// start element, then test for the message's own end, then read on. A
					// self-closing message element therefore ends the loop on its first pass.
					while (true)
					{
						if (reader.IsStartElement("MessageText", "http://schemas.microsoft.com/exchange/services/2006/messages"))
						{
							message = reader.ReadString();
						}
						else if (reader.IsStartElement("ResponseCode", "http://schemas.microsoft.com/exchange/services/2006/messages"))
						{
							string responseCodeString = reader.ReadString();
							responseCode = EnumUtil.ParseResponseCode(responseCodeString);
						}
						else if (reader.IsStartElement("DescriptiveLinkKey", "http://schemas.microsoft.com/exchange/services/2006/messages"))
						{
							descriptiveLinkKey = reader.ReadString();
						}
						else if (reader.IsStartElement("MessageXml", "http://schemas.microsoft.com/exchange/services/2006/messages"))
						{
							// ReadInnerXml keeps the element's markup as a string, not just its
							// text.
							xmlMessage = reader.ReadInnerXml();
						}
						else if (reader.IsStartElement("SyncState", "http://schemas.microsoft.com/exchange/services/2006/messages"))
						{
							state = reader.ReadString();
						}
						else if (reader.IsStartElement("IncludesLastFolderInRange", "http://schemas.microsoft.com/exchange/services/2006/messages"))
						{
							string includesLastFolderInRangeString = reader.ReadString();

							// An empty element gives an empty string and keeps the default false.
							// Boolean.Parse accepts true or false in any casing and throws
							// FormatException on anything else, such as 1.
							if (includesLastFolderInRangeString != null && includesLastFolderInRangeString.Length > 0)
							{
								includesLastFolderInRange = Boolean.Parse(includesLastFolderInRangeString);
							}
						}
						else if (reader.IsStartElement("Changes", "http://schemas.microsoft.com/exchange/services/2006/messages"))
						{
							// Changes may hold Create, Update and Delete blocks in any order and
							// number; each inner loop fills its own list and stops at its block's
							// closing tag, then this loop reads on to the next sibling.
							while (true)
							{
								if (reader.IsStartElement("Create", "http://schemas.microsoft.com/exchange/services/2006/types"))
								{
									while(true)
									{
										if (reader.IsStartElement("Folder", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											Folder item = new Folder(reader);
											createdFolders.Add(item);												
										}
										else if (reader.IsStartElement("CalendarFolder", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											CalendarFolder item = new CalendarFolder(reader);
											// The upcast lets every folder kind share one list.
											createdFolders.Add((Folder)item);
										}
										else if (reader.IsStartElement("ContactsFolder", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											ContactsFolder item = new ContactsFolder(reader);
											createdFolders.Add((Folder)item);
										}
										else if (reader.IsStartElement("TasksFolder", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											TasksFolder item = new TasksFolder(reader);
											createdFolders.Add((Folder)item);
										}
										else if (reader.IsStartElement("SearchFolder", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											SearchFolder item = new SearchFolder(reader);
											createdFolders.Add((Folder)item);
										}

										// The exit test runs after dispatch; for <Create/> the
										// IsEmptyElement branch ends the block on the first pass,
										// because no end tag will follow.
										if (reader.LocalName == "Create" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
										{
											break;
										}

										reader.Read();
									}
								}
								else if (reader.IsStartElement("Update", "http://schemas.microsoft.com/exchange/services/2006/types"))
								{
									while(true)
									{
										if (reader.IsStartElement("Folder", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											Folder item = new Folder(reader);
											updatedFolders.Add(item);												
										}
										else if (reader.IsStartElement("CalendarFolder", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											CalendarFolder item = new CalendarFolder(reader);
											updatedFolders.Add((Folder)item);
										}
										else if (reader.IsStartElement("ContactsFolder", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											ContactsFolder item = new ContactsFolder(reader);
											updatedFolders.Add((Folder)item);
										}
										else if (reader.IsStartElement("TasksFolder", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											TasksFolder item = new TasksFolder(reader);
											updatedFolders.Add((Folder)item);
										}
										else if (reader.IsStartElement("SearchFolder", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											SearchFolder item = new SearchFolder(reader);
											updatedFolders.Add((Folder)item);
										}
										if (reader.LocalName == "Update" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
										{
											break;
										}

										reader.Read();
									}
								}
								else if (reader.IsStartElement("Delete", "http://schemas.microsoft.com/exchange/services/2006/types"))
								{
									while(true)
									{
										// Only FolderId children are recorded; other nodes inside
										// Delete are passed over.
										if (reader.IsStartElement("FolderId", "http://schemas.microsoft.com/exchange/services/2006/types"))
										{
											FolderId item = new FolderId(reader, "FolderId");
											deletedFolders.Add(item);
										}

										if (reader.LocalName == "Delete" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
										{
											break;
										}

										reader.Read();
									}
								}

								// Changes sits in the messages namespace while its children use
								// the types namespace, so each exit test names the namespace of
								// the level it closes.
								if (reader.LocalName == "Changes" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
								{
									break;
								}

								reader.Read();
							}
						}

						// After the message's end the outer loop keeps reading, so a second
						// response message would be parsed into the same fields and lists.
						if (reader.LocalName == "SyncFolderHierarchyResponseMessage" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
						{
							break;
						}

						reader.Read();
					}
				}
			}
		}

		/// <summary>
		/// Gets a synchronization state.
		/// </summary>
		public string State
		{
			get
			{
				return state;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the final change in the range is included in the response.
		/// </summary>
		public bool IncludesLastFolderInRange
		{
			get
			{
				return includesLastFolderInRange;
			}
		}

		/// <summary>
		/// Gets a created folders.
		/// </summary>
		public IList<Folder> CreatedFolders
		{
            get
            {
				// Returns the list itself, not a copy; edits made by a caller are seen by later
				// readers of this response.
				return createdFolders;
			}
		}

		/// <summary>
		/// Gets a updated folders.
		/// </summary>
		public IList<Folder> UpdatedFolders
		{
            get
            {
				return updatedFolders;
			}
		}

		/// <summary>
		/// Gets a deleted folders.
		/// </summary>
		public IList<FolderId> DeletedFolders
		{
            get
            {
				return deletedFolders;
			}
		}
	}
}
