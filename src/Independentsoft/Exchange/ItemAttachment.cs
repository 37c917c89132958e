using System;
using System.IO;
using System.Xml;
using System.Threading.Tasks;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// An ItemAttachment represents an embedded Item attachment on an Item, where Item is a generic term for either a Message or Post.
    /// </summary>
    /// <example>
    /// This sample shows how to create an item attachment on a message.
    /// <code>
    /// Message message = new Message{ItemClass = ItemClass.Message, Subject = "I'd like to borrow a book", Body = new Body("Do you have the book \"Building Microservices\" by Sam Newman") };
    /// </code>
    /// <code lang="VB">
    /// Dim message As Message = New Message With {.ItemClass = ItemClass.Message, .Subject = "I'd like to borrow a book", .Body = New Body("Do you have the book ""Building Microservices"" by Sam Newman")}
    /// </code>
    /// this sample shows how to add an item attachment to a message and save the message to drafts folder.
    /// <code>
    /// Contact contact = new Contact();
    ///
    /// ExtendedProperty extendedProperty = new ExtendedProperty();
    /// extendedProperty.PropertySetId = new Guid("00020329-0000-0000-C000-000000000046");
    /// extendedProperty.PropertyId = 32860;
    /// extendedProperty.Value = "IPM.Contact";
    /// contact.ExtendedProperties.Add(extendedProperty);
    ///
    /// Attachment[] itemAttachment = new ItemAttachment[]{new ItemAttachment("Contact", contact)};
    ///
    /// message.Attachments.Add(itemAttachment);
    ///
    /// ExchangeService service = new ExchangeService(ExchangeVersion.Exchange2010, "username", "password");
    ///
    /// FolderId drafts = new FolderId(WellKnownFolderName.Drafts);
    /// service.Create(drafts, message);
    /// </code>
    /// <code lang="VB">
    /// Dim contact As Contact = New Contact()
    ///
    /// Dim extendedProperty As ExtendedProperty = New ExtendedProperty()
    /// extendedProperty.PropertySetId = new Guid("00020329-0000-0000-C000-000000000046")
    /// extendedProperty.PropertyId = 32860
    /// extendedProperty.Value = "IPM.Contact"
    /// contact.ExtendedProperties.Add(extendedProperty)
    ///
    /// Dim itemAttachment As Attachment() = New Attachment(0){new ItemAttachment("Contact", contact)}
    ///
    /// message.Attachments.Add(itemAttachment)
    ///
    /// Dim service As ExchangeService = New ExchangeService(ExchangeVersion.Exchange2010, "user_name", "password")
    ///
    /// Dim drafts As FolderId = New FolderId(WellKnownFolderName.Drafts)
    /// service.Create(drafts, message)
    /// </code>
    /// </example>
    [Serializable]
    public class ItemAttachment : Attachment
    {
        /// <summary>
        /// Null until set by a constructor, the Item setter, or Parse; ToXml writes no inner item
        /// while it stays null.
        /// </summary>
        private Item item;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ItemAttachment()
        {
        }

        /// <summary>
        /// Constructs a new ItemAttachment instance with name.
        /// </summary>
        /// <param name="name">The name of attachment.</param>
        public ItemAttachment(string name)
        {
            // The item stays null, so ToXml emits only the attachment header fields until Item is
            // assigned.
            this.name = name;
        }

        /// <summary>
        /// Constructs a new ItemAttachment instance with Item.
        /// </summary>
        /// <param name="item">An Item that contains the properties you want to associate with the item attachment.</param>
        /// <exception cref="System.ArgumentNullException">Thrown when item is null.</exception>
        public ItemAttachment(Item item)
        {
            // Only this overload rejects a null item; the (name, item) overload accepts null
            // without complaint.
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            // The attachment name is taken from the item's Subject, so a null Subject leaves the
            // name null and ToString falls back to the type name.
            name = item.Subject;
            this.item = item;
        }

        /// <summary>
        /// Constructs a new ItemAttachment instance with name and Item.
        /// </summary>
        /// <param name="name">The name of attachment.</param>
        /// <param name="item">An Item that contains the properties you want to associate with the item attachment.</param>
        public ItemAttachment(string name, Item item)
        {
            this.name = name;
            this.item = item;
        }

        /// <summary>
        /// Expects the reader positioned at or inside the ItemAttachment element; Parse consumes it
        /// up to the matching end tag.
        /// </summary>
        internal ItemAttachment(XmlTextReader reader)
        {
            Parse(reader);
        }

        /// <summary>
        /// Walks the reader node by node, picking up known child elements in the types namespace,
        /// until the closing or self-closing ItemAttachment tag is reached.
        /// </summary>
        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                // Every match requires the types namespace, so identically named elements from
                // another namespace are skipped.
                if (reader.IsStartElement() && reader.LocalName == "AttachmentId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    attachmentId = new AttachmentId(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Name" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // ReadString advances past the element's text, so the next loop pass sees the
                    // following node after reader.Read.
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
                else if (reader.IsStartElement() && reader.LocalName == "Size" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string sizeString = reader.ReadString();

                    // An empty Size element leaves size at its previous value instead of failing;
                    // a non-numeric or out-of-range value still throws from int.Parse.
                    if (sizeString != null && sizeString.Length > 0)
                    {
                        size = int.Parse(sizeString);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "LastModifiedTime" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string lastModifiedTimeString = reader.ReadString();
                    // Parsing and empty-value handling are left entirely to Util.ParseDateTime.
                    lastModifiedTime = Util.ParseDateTime(lastModifiedTimeString);
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsInline" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string isInlineString = reader.ReadString();

                    // An empty IsInline element keeps the previous value; anything other than true
                    // or false in any letter case makes bool.Parse throw.
                    if (isInlineString != null && isInlineString.Length > 0)
                    {
                        isInline = bool.Parse(isInlineString);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Item" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // A generic Item element is read first, then rewrapped by its ItemClass so
                    // journal and sticky-note items surface as their own types.
                    item = new Item(reader);

                    // The comparison is exact and case-sensitive, so an item class differing only
                    // in case stays a plain Item.
                    if (item.ItemClass == ItemClass.Journal)
                    {
                        item = new Journal(item);
                    }
                    else if (item.ItemClass == ItemClass.Note)
                    {
                        item = new Note(item);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Message" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Message elements get the same journal and note rewrapping as generic Item
                    // elements.
                    item = new Message(reader);

                    if (item.ItemClass == ItemClass.Journal)
                    {
                        item = new Journal(item);
                    }
                    else if (item.ItemClass == ItemClass.Note)
                    {
                        item = new Note(item);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "CalendarItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    item = new Appointment(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Contact" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    item = new Contact(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "MeetingMessage" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    item = new MeetingMessage(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "MeetingRequest" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    item = new MeetingRequest(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "MeetingResponse" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    item = new MeetingResponse(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "MeetingCancellation" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    item = new MeetingCancellation(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Task" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    item = new Task(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "PostItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    item = new Post(reader);
                }

                // Checked after each element handler so an empty ItemAttachment element ends the
                // loop at once; without the EndElement test the loop would run to the end of the
                // document.
                if (reader.LocalName == "ItemAttachment" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                // There is no end-of-stream check, so a truncated reply without the closing tag
                // keeps reading past the attachment.
                reader.Read();
            }
        }

        /// <summary>
        /// Builds the request fragment by string concatenation; text fields go through
        /// Util.EncodeEscapeCharacters so markup characters in a name cannot break the XML.
        /// </summary>
        protected internal override string ToXml()
        {
            // Only name, content fields and the item are written; attachment id, size,
            // last-modified time and inline flag are read-only here and never sent.
            string itemXml = "<t:ItemAttachment>";

            if (name != null)
            {
                itemXml += "<t:Name>" + Util.EncodeEscapeCharacters(name) + "</t:Name>";
            }

            if (contentType != null)
            {
                itemXml += "<t:ContentType>" + Util.EncodeEscapeCharacters(contentType) + "</t:ContentType>";
            }

            if (contentId != null)
            {
                itemXml += "<t:ContentId>" + Util.EncodeEscapeCharacters(contentId) + "</t:ContentId>";
            }

            if (contentLocation != null)
            {
                itemXml += "<t:ContentLocation>" + Util.EncodeEscapeCharacters(contentLocation) + "</t:ContentLocation>";
            }

            if (item != null)
            {
                // The embedded item is written in its create form, so it is sent as a new item
                // inside the attachment.
                itemXml += item.ToCreateXml();
            }

            itemXml += "</t:ItemAttachment>";

            return itemXml;
        }

        /// <summary>
        /// Returns the name of attachment. If the name is not set it returns the base ToString() method.
        /// </summary>
        /// <returns>
        /// A string that contains name of attachment. If the name is not set it returns the base ToString() method.
        /// </returns>
        public override string ToString()
        {
            if (name != null)
            {
                return name;
            }

            return base.ToString();
        }

        /// <summary>
        /// An Item that contains the properties you want to associate with the item attachment.
        /// </summary>
        public Item Item
        {
            get
            {
                return item;
            }
            set
            {
                item = value;
            }
        }
    }
}
