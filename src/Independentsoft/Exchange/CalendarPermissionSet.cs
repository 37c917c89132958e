/*
 * Holds a folder's calendar permission set, made of parsed CalendarPermission objects plus raw
 * unknown-entry strings. It converts both lists to and from a t:PermissionSet XML fragment. Parse
 * walks the reader through the PermissionSet element, handing each CalendarPermission start tag to
 * that class's own parser and collecting the UnknownEntry texts. ToString writes both lists back.
 */
using System.Collections.Generic;
using System.Xml;

namespace Independentsoft.Exchange
{
	public class CalendarPermissionSet
	{
		private IList<CalendarPermission> permissions = new List<CalendarPermission>();
		private IList<string> entries = new List<string>();

		public CalendarPermissionSet()
		{
		}

		internal CalendarPermissionSet(XmlTextReader reader)
		{
			// The reader must be inside a PermissionSet element; parsing stops on its end tag, or
			// on the element itself when it is empty.
			Parse(reader);
		}

		private void Parse(XmlTextReader reader)
		{
			while(true)
			{
				if(reader.IsStartElement() && reader.LocalName == "CalendarPermissions" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					while(true)
					{
						if(reader.IsStartElement() && reader.LocalName == "CalendarPermission" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
						{
							// The nested parser leaves the reader on that permission's end tag, so
							// the Read below moves on to the next sibling.
							CalendarPermission folderPermission = new CalendarPermission(reader);
							permissions.Add(folderPermission);
						}

						if(reader.LocalName == "CalendarPermissions" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
						{
							break;
						}
						reader.Read();
					} 
				}
				else if(reader.IsStartElement() && reader.LocalName == "UnknownEntries" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					// A fresh list replaces any earlier unknown entries, whereas permissions are
					// appended to whatever the list already holds.
					entries = new List<string>(); 
					while(true)
					{
						if(reader.IsStartElement() && reader.LocalName == "UnknownEntry" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
						{
							string value = reader.ReadString();
							entries.Add(value);
						}

						if(reader.LocalName == "UnknownEntries" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
						{
							break;
						}
						reader.Read();
					} 
				}

				// This test is checked after each branch and stops on the PermissionSet end tag; a
				// self-closing PermissionSet yields two empty lists.
				if(reader.LocalName == "PermissionSet" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
				{
					break;
				}
				reader.Read();
			}
		}

		public override string ToString()
		{
			string xml = "<t:PermissionSet>";

			// Empty lists and null items are skipped, so an empty set serializes as just the
			// PermissionSet start and end tags.
			if(permissions != null && permissions.Count > 0)
			{
				xml += "<t:CalendarPermissions>";
				for(int i = 0; i < permissions.Count; i++)
				{
					if(permissions[i] != null)
					{
						xml += permissions[i].ToString();
					}
				}
				xml += "</t:CalendarPermissions>";
			}

			if(entries.Count > 0)
			{
            	xml += "<t:UnknownEntries>";
				for(int i = 0;i < entries.Count;i++)
				{
					if(entries[i] != null)
					{
						// Unknown entries are free text, so they are escaped before insertion,
						// while permission XML is inserted exactly as CalendarPermission produces
						// it.
						xml += "<t:UnknownEntry>" + Util.EncodeEscapeCharacters(entries[i]) + "</t:UnknownEntry>";
					}
				}
                xml += "</t:UnknownEntries>";
            }

			xml += "</t:PermissionSet>";

			return xml;
		}
		
		/// <summary>
		/// Returns the live list, so callers add or remove permissions directly, and the next
		/// ToString reflects those changes.
		/// </summary>
		public IList<CalendarPermission> Permissions
		{
			get
			{
				return permissions;
			}
		}

		public IList<string> Entries
		{
			get
			{
				return entries;
			}
		}
	}
}
