using System;
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// This class provides information about an item attachment.
    /// </summary>
    /// <example>
    /// This sample shows how to find items with an item attachment.
    /// <code>
    /// ExchangeService service = new ExchangeService(ExchangeVersion.Exchange2010, "user_name", "password");
    ///
    /// ItemView view = new ItemView { Traversal = ItemTraversal.Shallow };
    /// view.BasePointMethod = BasePointType.Beginning;
    /// view.Offset = 0;
    /// view.PageSize = 30;
    /// view.PropertySet = new PropertySet(BasePropertySet.FirstClassProperties);
    /// view.PropertySet.Add(new PropertyDefinition(PropertyTag.HasAttachments));
    /// view.PropertySet.Add(new PropertyDefinition(PropertyTag.AttachmentId));
    /// view.PropertySet.Add(new PropertyDefinition(PropertyTag.AttachmentName));
    /// view.PropertySet.Add(new PropertyDefinition(PropertyTag.AttachmentType));
    /// view.PropertySet.Add(new PropertyDefinition(PropertyTag.AttachmentSize));
    /// view.PropertySet.Add(new PropertyDefinition(PropertyTag.AttachmentContentId));
    /// view.PropertySet.Add(new PropertyDefinition(PropertyTag.AttachmentContentLocation));
    /// view.PropertySet.Add(new PropertyDefinition(PropertyTag.AttachmentContentType));
    /// view.PropertySet.Add(new PropertyDefinition(PropertyTag.AttachmentFlags));
    /// view.PropertySet.Add(new PropertyDefinition(PropertyTag.AttachmentHidden));
    /// view.PropertySet.Add(new PropertyDefinition(PropertyTag.AttachmentLinkId));
    /// view.PropertySet.Add(new PropertyDefinition(PropertyTag.AttachmentMethod));
    /// view.PropertySet.Add(new PropertyDefinition(PropertyTag.AttachmentNumber));
    /// view.PropertySet.Add(new PropertyDefinition(PropertyTag.RenderingPosition));
    ///
    /// SearchFilter filter = new SearchFilter.ContainsExchangeProperty(PropertyTag.HasAttachments, "True", ContainmentMode.ExactPhrase, ContainmentComparison.IgnoreCase);
    ///
    /// FindItemResponse response = service.FindItem(WellKnownFolderName.Inbox, filter, view);
    ///
    /// foreach(Item item in response.Items)
    /// {
    ///     foreach(Attachment attachment in item.Attachments)
    ///     {
    ///         if(attachment is ItemAttachment)
    ///         {
    ///             ItemAttachmentInfo info = (ItemAttachmentInfo)attachment;
    ///         }
    ///     }
    /// }
    /// </code>
    /// <code lang="VB">
    /// Dim service As ExchangeService = New ExchangeService(ExchangeVersion.Exchange2010, "user_name", "password")
    ///
    /// Dim view As ItemView = New ItemView With {.Traversal = ItemTraversal.Shallow}
    /// view.BasePointMethod = BasePointType.Beginning
    /// view.Offset = 0
    /// view.PageSize = 30
    /// view.PropertySet = New PropertySet(BasePropertySet.FirstClassProperties)
    /// view.PropertySet.Add(New PropertyDefinition(PropertyTag.HasAttachments))
    /// view.PropertySet.Add(New PropertyDefinition(PropertyTag.AttachmentId))
    /// view.PropertySet.Add(New PropertyDefinition(PropertyTag.AttachmentName))
    /// view.PropertySet.Add(New PropertyDefinition(PropertyTag.AttachmentType))
    /// view.PropertySet.Add(New PropertyDefinition(PropertyTag.AttachmentSize))
    /// view.PropertySet.Add(New PropertyDefinition(PropertyTag.AttachmentContentId))
    /// view.PropertySet.Add(New PropertyDefinition(PropertyTag.AttachmentContentLocation))
    /// view.PropertySet.Add(New PropertyDefinition(PropertyTag.AttachmentContentType))
    /// view.PropertySet.Add(New PropertyDefinition(PropertyTag.AttachmentFlags))
    /// view.PropertySet.Add(New PropertyDefinition(PropertyTag.AttachmentHidden))
    /// view.PropertySet.Add(New PropertyDefinition(PropertyTag.AttachmentLinkId))
    /// view.PropertySet.Add(New PropertyDefinition(PropertyTag.AttachmentMethod))
    /// view.PropertySet.Add(New PropertyDefinition(PropertyTag.AttachmentNumber))
    /// view.PropertySet.Add(New PropertyDefinition(PropertyTag.RenderingPosition))
    ///
    /// Dim filter As SearchFilter = New SearchFilter.ContainsExchangeProperty(PropertyTag.HasAttachments, "True", ContainmentMode.ExactPhrase, ContainmentComparison.IgnoreCase)
    ///
    /// Dim response As FindItemResponse = service.FindItem(WellKnownFolderName.Inbox, filter, view)
    ///
    /// For Each item As Item In response.Items
    ///     For Each attachment As Attachment In item.Attachments
    ///         If TypeOf attachment Is ItemAttachment Then
    ///             Dim info As ItemAttachmentInfo = CType(attachment, ItemAttachmentInfo)
    ///         End If
    ///     Next
    /// Next
    /// </code>
    /// </example>
    [Serializable]
    public class ItemAttachmentInfo : AttachmentInfo
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public ItemAttachmentInfo()
        {
        }

        /// <summary>
        /// Expects the reader at or inside an ItemAttachment element and reads only the summary
        /// fields, never the embedded item.
        /// </summary>
        internal ItemAttachmentInfo(XmlTextReader reader)
        {
            Parse(reader);
        }

        /// <summary>
        /// Loops node by node until the ItemAttachment end tag or a self-closing ItemAttachment
        /// element; child elements other than the id and content fields are passed over.
        /// </summary>
        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "AttachmentId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Only the Id attribute is kept; any other attributes on AttachmentId are not
                    // read.
                    id = reader.GetAttribute("Id");
                }
                else if (reader.IsStartElement() && reader.LocalName == "Name" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // ReadString moves the reader past the text, so the following Read lands on
                    // the next sibling or parent end tag.
                    name = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ContentType" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    contentType = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ContentId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    contentId = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ContentLocation" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    contentLocation = reader.ReadString();
                }
                
                // The self-closing test lets an empty ItemAttachment element end the loop on the
                // first pass.
                if (reader.LocalName == "ItemAttachment" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                // No end-of-stream check is made, so input without the closing ItemAttachment tag
                // keeps the loop reading.
                reader.Read();
            }
        }

        /// <summary>
        /// Returns the name of attachment. If the name is not set it returns the base ToString() method.
        /// </summary>
        /// <returns>
        /// A string that contains name of attachment. If the name is not set it returns the base ToString() method.
        /// </returns>
        public override string ToString()
        {
            // A null name falls back to the type name; an empty name is still returned as is.
            if (name != null)
            {
                return name;
            }

            return base.ToString();
        }
    }
}
