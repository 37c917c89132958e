/*
 * Holds one user's permissions on a calendar folder and converts them between the web services XML
 * form and an object. The internal constructor passes an XmlTextReader positioned on a
 * CalendarPermission element to Parse. Parse walks forward one node at a time, filling fields from
 * child elements in the types namespace until it reaches the element's end. ToString writes the
 * fields back as a t:CalendarPermission fragment, leaving out flags that are false and actions
 * that are None.
 */
using System.Xml;

namespace Independentsoft.Exchange
{
	public class CalendarPermission
	{
        public CalendarPermission()
        {
        }

        /// <summary>
        /// The reader must already be on or inside the CalendarPermission start element; on return
        /// it rests on that element's end tag, or on the element itself when it is empty, so the
        /// caller's next Read moves past it.
        /// </summary>
        internal CalendarPermission(XmlTextReader reader)
        {
            Parse(reader);
        }

		private void Parse(XmlTextReader reader)
		{
			while(true)
			{
				// Elements are matched on local name and namespace, so the prefix used in the
				// response does not matter; children with other names or namespaces are stepped
				// over.
				if(reader.IsStartElement() && reader.LocalName == "UserId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					userId = new UserId(reader);
				}
				else if(reader.IsStartElement() && reader.LocalName == "CanCreateItems" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
                    // ReadString returns the element's text and leaves the reader on its end tag,
                    // which the Read at the bottom of the loop steps past; an empty element yields
                    // an empty string, so the field keeps its default.
                    string value = reader.ReadString();
                    if (value != null && value.Length > 0)
                    {
                        // bool.Parse accepts "true" or "false" in any letter case, with
                        // surrounding white space, and throws FormatException for anything else,
                        // such as "1".
                        canCreateItems = bool.Parse(value);
                    }
				}
                else if (reader.IsStartElement() && reader.LocalName == "CanCreateSubFolders" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();
                    if (value != null && value.Length > 0)
                    {
                        canCreateSubFolders = bool.Parse(value);
                    }
				}
                else if (reader.IsStartElement() && reader.LocalName == "IsFolderOwner" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();
                    if (value != null && value.Length > 0)
                    {
                        isFolderOwner = bool.Parse(value);
                    }
				}
                else if (reader.IsStartElement() && reader.LocalName == "IsFolderVisible" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();
                    if (value != null && value.Length > 0)
                    {
                        isFolderVisible = bool.Parse(value);
                    }
				}
				else if(reader.IsStartElement() && reader.LocalName == "IsFolderContact" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					string value = reader.ReadString();
					if(value != null && value.Length > 0)
					{
						isFolderContact = bool.Parse(value);
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "EditItems" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					string value = reader.ReadString();
					if(value != null && value.Length > 0)
					{
						// EnumUtil turns the text into an enum value here, and ToString uses the
						// same helper name for the reverse direction.
						editItems = EnumUtil.ParsePermissionAction(value);
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "DeleteItems" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					string value = reader.ReadString();
					if(value != null && value.Length > 0)
					{
						deleteItems = EnumUtil.ParsePermissionAction(value);
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "ReadItems" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					string value = reader.ReadString();
					if(value != null && value.Length > 0)
					{
						readItems = EnumUtil.ParseCalendarPermissionReadAccess(value);
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "CalendarPermissionLevel" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					string value = reader.ReadString();
					if(value != null && value.Length > 0)
					{
						level = EnumUtil.ParseCalendarPermissionLevel(value);
					}
				}

				// The end test runs after the child checks on every node, including the starting
				// one, so a self-closing CalendarPermission stops at once with every field at its
				// default.
				if(reader.LocalName == "CalendarPermission" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
				{
					break;
				}
				reader.Read();
			}
		}

		/// <summary>
		/// Builds the fragment by string concatenation with the t prefix, which is not declared
		/// here, so the result is well-formed only inside a document that binds t. Child order is
		/// fixed: UserId, the five flags, EditItems, DeleteItems, ReadItems, then
		/// CalendarPermissionLevel.
		/// </summary>
		public override string ToString()
		{
            string xml = "<t:CalendarPermission>";
			if(userId != null)
			{
                xml += userId.ToXml();
			}
			if(canCreateItems)
			{
				xml += "<t:CanCreateItems>true</t:CanCreateItems>";
			}
            if (canCreateSubFolders)
            {
                xml += "<t:CanCreateSubFolders>true</t:CanCreateSubFolders>";
            }
			if(isFolderOwner)
			{
                xml += "<t:IsFolderOwner>true</t:IsFolderOwner>";
			}
            if (isFolderVisible)
            {
                xml += "<t:IsFolderVisible>true</t:IsFolderVisible>";
            }
			if(isFolderContact)
			{
                xml += "<t:IsFolderContact>true</t:IsFolderContact>";
			}
			// None means not set, so an action of None is omitted; a permission with only a user
			// and a level, for example, yields just UserId and CalendarPermissionLevel.
			if(editItems != PermissionAction.None)
			{
				xml += "<t:EditItems>" + EnumUtil.ParsePermissionAction(editItems) + "</t:EditItems>";
			}
			if(deleteItems != PermissionAction.None)
			{
				xml += "<t:DeleteItems>" + EnumUtil.ParsePermissionAction(deleteItems) + "</t:DeleteItems>";
			}
			if(readItems != CalendarPermissionReadAccess.None)
			{
				xml += "<t:ReadItems>" + EnumUtil.ParseCalendarPermissionReadAccess(readItems) + "</t:ReadItems>";
			}
			// Unlike the optional elements above, the level is always written, even when it is
			// None.
			xml += "<t:CalendarPermissionLevel>" + EnumUtil.ParseCalendarPermissionLevel(level) + "</t:CalendarPermissionLevel>";

            xml += "</t:CalendarPermission>";

			return xml;
		}

		/// <summary>
		/// Stays null until set or parsed, and ToString then omits the UserId element.
		/// </summary>
		private UserId userId;
		private bool canCreateItems = false;
		private bool canCreateSubFolders = false;
		private bool isFolderOwner = false;
		private bool isFolderVisible = false;
		private bool isFolderContact = false;
		private PermissionAction editItems = PermissionAction.None;
		private PermissionAction deleteItems = PermissionAction.None;
		private CalendarPermissionReadAccess readItems = CalendarPermissionReadAccess.None; 
		private CalendarPermissionLevel level = CalendarPermissionLevel.None;

		public UserId UserId
		{
			get
			{
				return userId;
			}
			set
			{
				userId = value;
			}
		}

		public bool CanCreateItems
		{
			get
			{
				return canCreateItems;
			}
			set
			{
				canCreateItems = value;
			}
		}

		public bool CanCreateSubFolders
		{
			get
			{
				return canCreateSubFolders;
			}
			set
			{
				canCreateSubFolders = value;
			}
		}

		public bool IsFolderOwner
		{
			get
			{
				return isFolderOwner;
			}
			set
			{
				isFolderOwner = value;
			}
		}

		public bool IsFolderVisible
		{
			get
			{
				return isFolderVisible;
			}
			set
			{
				isFolderVisible = value;
			}
		}

		public bool IsFolderContact
		{
			get
			{
				return isFolderContact;
			}
			set
			{
				isFolderContact = value;
			}
		}

		public PermissionAction EditItems
		{
			get
			{
				return editItems;
			}
			set
			{
				editItems = value;
			}
		}

		public PermissionAction DeleteItems
		{
			get
			{
				return deleteItems;
			}
			set
			{
				deleteItems = value;
			}
		}

		public CalendarPermissionReadAccess ReadItems
		{
			get
			{
				return readItems;
			}
			set
			{
				readItems = value;
			}
		}

		public CalendarPermissionLevel Level
		{
			get
			{
				return level;
			}
			set
			{
				level = value;
			}
		}
    }
}
