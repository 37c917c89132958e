/*
 * Represents a group parsed from an ImGroup element: its store id, display name, group type, SMTP
 * address and member correlation keys. The caller passes the namespace of the enclosing ImGroup
 * element, which decides where parsing stops; child elements are always matched in the types
 * namespace. The public constructors set at most the display name, and all properties are getters,
 * so other values come only from parsing.
 */
using System.Xml;
using System.Collections.Generic;

namespace Independentsoft.Exchange
{
    public class ImGroup
    {
		/// <summary>
		/// Parsed from the ExchangeStoreId element, not from an element named GroupId.
		/// </summary>
		private ItemId groupId;
        private string displayName;
        private string groupType;
        /// <summary>
        /// Keys in document order. It starts empty, so a group without MemberCorrelationKey gives
        /// an empty list.
        /// </summary>
        private IList<ItemId> memberCorrelationKey = new List<ItemId>();
        private string smtpAddress;
        /// <summary>
        /// Created at construction, so ExtendedProperties never returns null.
        /// </summary>
        private ExtendedPropertyList extendedProperties = new ExtendedPropertyList();

		public ImGroup()
		{

		}

		public ImGroup(string displayName)
		{
			this.displayName = displayName;
		}

        /// <summary>
        /// The reader must be at or inside the ImGroup element in startNamespace. Parse returns at
        /// its end tag, or at once if the element is empty.
        /// </summary>
        internal ImGroup(XmlTextReader reader, string startNamespace)
        {
            Parse(reader, startNamespace);
        }

        private void Parse(XmlTextReader reader, string startNamespace)
        {
            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "ExchangeStoreId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // ItemId is given the local name of the element it reads.
                    groupId = new ItemId(reader, "ExchangeStoreId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "DisplayName" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    displayName = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "GroupType" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    groupType = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "SmtpAddress" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    smtpAddress = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "MemberCorrelationKey" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // A nested loop over the key list: each ItemId child becomes an entry and
                    // other nodes are stepped over. It ends at the MemberCorrelationKey end tag or
                    // at an empty <MemberCorrelationKey/>.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "ItemId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            ItemId itemId = new ItemId(reader, "ItemId");
                            memberCorrelationKey.Add(itemId);
                        }

                        if (reader.LocalName == "MemberCorrelationKey" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ExtendedProperty" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                }

                // Only an ImGroup end tag in startNamespace stops the loop; one in any other
                // namespace is stepped over.
                if (reader.LocalName == "ImGroup" && reader.NamespaceURI == startNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        public override string ToString()
        {
            // Returns the display name if present, otherwise the full type name from
            // object.ToString.
            if (displayName != null)
            {
                return displayName;
            }

            return base.ToString();
        }

        public ItemId GroupId
        {
            get { return groupId; }
        }

        public string DisplayName
        {
            get { return displayName; }
        }

        public string GroupType
        {
            get { return groupType; }
        }

        /// <summary>
        /// Returns the live list, so changes made by the caller affect this object.
        /// </summary>
        public IList<ItemId> MemberCorrelationKey
        {
            get { return memberCorrelationKey; }
        }

        public string SmtpAddress
        {
            get { return smtpAddress; }
        }

        public ExtendedPropertyList ExtendedProperties
        {
            get { return extendedProperties; }
        }
    }
}
