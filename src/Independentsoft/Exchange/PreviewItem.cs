/*
 * Models the results of a mailbox search preview and the shape of the request that asks for them.
 * PreviewItem parses one SearchPreviewItem element from an XmlTextReader into read-only fields. It
 * hands its nested Mailbox element to PreviewItemMailbox, which reads until its own end tag and
 * gives control back to the outer loop. PreviewItemShape runs the other way and serialises a base
 * shape plus optional extra property paths into request XML.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Has no setters, so a value appears only through the internal reader constructor; the
    /// parameterless constructor leaves every field at its default.
    /// </summary>
    public class PreviewItem
    {
        private ItemId itemId;
        private PreviewItemMailbox mailbox;
        private ItemId parentItemId;
        private string itemClass;
        private string uniqueHash;
        private string sortValue;
        private string owaLink;
        private string sender;
        /// <summary>
        /// The lists start empty rather than null, so callers can enumerate them even when no
        /// recipients were returned.
        /// </summary>
        private IList<string> toRecipients  = new List<string>();
        private IList<string> ccRecipients = new List<string>();
        private IList<string> bccRecipients = new List<string>();
        private DateTime createdTime;
        private DateTime receivedTime;
        private DateTime sentTime;
        private string subject;
        private int size;
        private string preview;
        /// <summary>
        /// Starts as None, so an absent or empty Importance element leaves the value
        /// distinguishable from a real level.
        /// </summary>
        private Importance importance = Importance.None;
        private bool isRead;
        private bool hasAttachment;
        /// <summary>
        /// Receives every ExtendedProperty child in document order, with no special handling of
        /// known tags.
        /// </summary>
        private ExtendedPropertyList extendedProperties = new ExtendedPropertyList();

        public PreviewItem()
        {
        }

        /// <summary>
        /// Expects the reader at or before a SearchPreviewItem start tag; it returns with the
        /// reader on that element's end tag.
        /// </summary>
        internal PreviewItem(XmlTextReader reader)
        {
            Parse(reader);
        }

        /// <summary>
        /// Same single-pass pattern as the other readers: match a known child, consume it, test for
        /// the closing SearchPreviewItem tag, then advance one node. Unrecognised elements are
        /// skipped node by node.
        /// </summary>
        private void Parse(XmlTextReader reader)
        {               
            while (true)
            {                                                   
                // The item id is read from an element named Id, and the parent id from ParentId,
                // not ItemId or ParentFolderId.
                if (reader.IsStartElement() && reader.LocalName == "Id" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {    
                    itemId = new ItemId(reader, "Id");                  
                }      
                else if (reader.IsStartElement() && reader.LocalName == "Mailbox" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {    
                    // PreviewItemMailbox reads up to the Mailbox end tag; the Read at the bottom
                    // of this loop then moves past it.
                    mailbox = new PreviewItemMailbox(reader);                  
                }   
                else if (reader.IsStartElement() && reader.LocalName == "ParentId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {    
                    parentItemId = new ItemId(reader, "ParentId");                  
                }    
                else if (reader.IsStartElement() && reader.LocalName == "ItemClass" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    itemClass = reader.ReadString();
                }      
                else if (reader.IsStartElement() && reader.LocalName == "UniqueHash" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    uniqueHash = reader.ReadString();
                } 
                else if (reader.IsStartElement() && reader.LocalName == "SortValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    sortValue = reader.ReadString();
                }                                
                else if (reader.IsStartElement() && reader.LocalName == "OwaLink" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    owaLink = reader.ReadString();
                }            
                else if (reader.IsStartElement() && reader.LocalName == "Sender" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    sender = reader.ReadString();
                }   
                else if (reader.IsStartElement() && reader.LocalName == "ToRecipients" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {                   
                    // Adds each SmtpAddress text until the ToRecipients end tag; a self-closing
                    // ToRecipients exits on the first pass with nothing added.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "SmtpAddress" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            string recipient = reader.ReadString();
                            toRecipients.Add(recipient);
                        }

                        // Checked after the address test, so the loop ends on the ToRecipients end
                        // tag; Cc and Bcc below repeat the pattern with their own names.
                        if (reader.LocalName == "ToRecipients" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }      
                else if (reader.IsStartElement() && reader.LocalName == "CcRecipients" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {                    
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "SmtpAddress" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            string recipient = reader.ReadString();
                            ccRecipients.Add(recipient);
                        }

                        if (reader.LocalName == "CcRecipients" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }      
                else if (reader.IsStartElement() && reader.LocalName == "BccRecipients" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {                   
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "SmtpAddress" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            string recipient = reader.ReadString();
                            bccRecipients.Add(recipient);
                        }

                        if (reader.LocalName == "BccRecipients" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "CreatedTime" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string createdTimeString = reader.ReadString();
                    // Called without an empty check; what empty text produces is up to
                    // Util.ParseDateTime.
                    createdTime = Util.ParseDateTime(createdTimeString);
                }                
                else if (reader.IsStartElement() && reader.LocalName == "ReceivedTime" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string receivedTimeString = reader.ReadString();
                    receivedTime = Util.ParseDateTime(receivedTimeString);
                }          
                else if (reader.IsStartElement() && reader.LocalName == "SentTime" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string sentTimeString = reader.ReadString();
                    sentTime = Util.ParseDateTime(sentTimeString);
                }       
                else if (reader.IsStartElement() && reader.LocalName == "Subject" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {                    
                   subject = reader.ReadString();
                } 
                else if (reader.IsStartElement() && reader.LocalName == "Size" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string sizeString = reader.ReadString();

                    if (sizeString != null && sizeString.Length > 0)
                    {
                        // Parsed only when non-empty; "512" gives 512, and non-numeric text throws
                        // out of the parse.
                        size = int.Parse(sizeString);
                    }
                }      
                else if (reader.IsStartElement() && reader.LocalName == "Preview" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    preview = reader.ReadString();
                }  
                else if (reader.IsStartElement() && reader.LocalName == "Importance" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Like the other optional values, an empty element leaves the default, here
                    // Importance.None.
                    string importanceString = reader.ReadString();

                    if (importanceString != null && importanceString.Length > 0)
                    {
                        importance = EnumUtil.ParseImportance(importanceString);
                    }
                } 
                else if (reader.IsStartElement() && reader.LocalName == "HasAttachment" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string hasAttachmentString = reader.ReadString();

                    if (hasAttachmentString != null && hasAttachmentString.Length > 0)
                    {
                        // bool.Parse accepts only "True" or "False", ignoring case; anything else
                        // throws.
                        hasAttachment = bool.Parse(hasAttachmentString);
                    }
                } 
                else if (reader.IsStartElement() && reader.LocalName == "Read" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string isReadString = reader.ReadString();

                    if (isReadString != null && isReadString.Length > 0)
                    {
                        // The Read element feeds the IsRead flag.
                        isRead = bool.Parse(isReadString);
                    }
                }      
                else if (reader.IsStartElement() && reader.LocalName == "ExtendedProperty" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    ExtendedProperty property = new ExtendedProperty(reader);
                    extendedProperties.Add(property);
                }

                // Loop exits on the SearchPreviewItem end tag, or on its start tag when
                // self-closing.
                if (reader.LocalName == "SearchPreviewItem" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }                

        /// <summary>
        /// Returns the subject when present, else the base implementation.
        /// </summary>
        public override string ToString()
        {
            if (subject != null)
            {
                return subject;
            }

            return base.ToString();
        }
                                                    
        public ItemId ItemId
        {
            get { return itemId; }            
        }

        public PreviewItemMailbox Mailbox
        {
            get { return mailbox; }            
        }

        public ItemId ParentItemId
        {
            get { return parentItemId; }            
        }

        public string ItemClass
        {
            get { return itemClass; }            
        }

        public string UniqueHash
        {
            get { return uniqueHash; }            
        }

        public string SortValue
        {
            get { return sortValue; }            
        }

        public string OwaLink
        {
            get { return owaLink; }            
        }
        
        public string Sender
        {
            get { return sender; }            
        }
        
        /// <summary>
        /// Returns the live list, so changes made by a caller show up in this object.
        /// </summary>
        public IList<string> ToRecipients
        {
            get { return toRecipients; }            
        }
        
        public IList<string> CcRecipients
        {
            get { return ccRecipients; }            
        }
        
        public IList<string> BccRecipients
        {
            get { return bccRecipients; }            
        }
        
        public DateTime CreatedTime
        {
            get { return createdTime; }            
        }
        
        public DateTime ReceivedTime
        {
            get { return receivedTime; }            
        }
        
        public DateTime SentTime
        {
            get { return sentTime; }            
        }
        
        public string Subject
        {
            get { return subject; }            
        }
        
        public int Size
        {
            get { return size; }            
        }
        
        public string Preview
        {
            get { return preview; }            
        }

        public Importance Importance
        {
            get { return importance; }            
        }

        public bool IsRead
        {
            get { return isRead; }            
        }
        
        public bool HasAttachment
        {
            get { return hasAttachment; }            
        }

        public ExtendedPropertyList ExtendedProperties
        {
            get { return extendedProperties; }            
        }                                
    }
    
    /// <summary>
    /// Identifies the mailbox a preview result came from; filled only by the internal reader
    /// constructor.
    /// </summary>
    public class PreviewItemMailbox
    {
        private string mailboxId;
        private string primarySmtpAddress;

        public PreviewItemMailbox()
        {
        }

        internal PreviewItemMailbox(XmlTextReader reader)
        {
            Parse(reader);
        }

        /// <summary>
        /// Reads MailboxId and PrimarySmtpAddress texts until the Mailbox end tag, skipping any
        /// other child node by node.
        /// </summary>
        private void Parse(XmlTextReader reader)
        {               
            while (true)
            {                         
                if (reader.IsStartElement() && reader.LocalName == "MailboxId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    mailboxId = reader.ReadString();
                }      
                else if (reader.IsStartElement() && reader.LocalName == "PrimarySmtpAddress" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    primarySmtpAddress = reader.ReadString();
                }                      

                // Matches the name Mailbox, so this reader must be started on the Mailbox element
                // that PreviewItem detected.
                if (reader.LocalName == "Mailbox" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }                

        /// <summary>
        /// Shows the primary SMTP address when set, else falls back to the base implementation.
        /// </summary>
        public override string ToString()
        {
            if (primarySmtpAddress != null)
            {
                return primarySmtpAddress;
            }

            return base.ToString();
        }

        public string MailboxId
        {
            get { return mailboxId; }            
        }
        
        public string PrimarySmtpAddress
        {
            get { return primarySmtpAddress; }            
        }                                     
    }

    /// <summary>
    /// Describes which properties a preview search should return: one base shape plus optional
    /// extra property paths.
    /// </summary>
    public class PreviewItemShape
    {
        private ShapeType type;        
        private IList<PropertyPath> propertyPaths = new List<PropertyPath>();

        public PreviewItemShape() 
        {
        }
      
        /// <summary>
        /// Keeps the default empty list of property paths, so only BaseShape is written.
        /// </summary>
        public PreviewItemShape(ShapeType type) 
        {
            this.type = type;
        }

        /// <summary>
        /// Stores the caller's list reference, so later changes to that list change the output; the
        /// type stays at the enum's default value.
        /// </summary>
        public PreviewItemShape(IList<PropertyPath> propertyPaths) 
        {
            this.propertyPaths = propertyPaths;
        }
        
        /// <summary>
        /// Same reference handling as above; passing null is tolerated by ToString, which then
        /// omits AdditionalProperties.
        /// </summary>
        public PreviewItemShape(ShapeType type, IList<PropertyPath> propertyPaths) 
        {
            this.type = type;
            this.propertyPaths = propertyPaths;
        }

        /// <summary>
        /// BaseShape is always written, even when the type was never set. AdditionalProperties
        /// appears only for a non-null, non-empty list, each path in list order via its own
        /// ToString. Two paths, for example, give BaseShape followed by one AdditionalProperties
        /// element holding both.
        /// </summary>
        public override string ToString()
        {
            string xml = "<t:BaseShape>" + EnumUtil.ParseShapeType(type) + "</t:BaseShape>";

            if (propertyPaths != null && propertyPaths.Count > 0)
            {
                xml += "<t:AdditionalProperties>";

                for (int i = 0; i < propertyPaths.Count; i++)
                {
                    xml += propertyPaths[i].ToString();
                }

                xml += "</t:AdditionalProperties>";
            }

            return xml;
        }

        public ShapeType Type
        {
            get { return type; }
            set { type = value; }
        }
               
        /// <summary>
        /// Read-only reference to the stored list; callers add paths through it, or get null if
        /// null was passed to a constructor.
        /// </summary>
        public IList<PropertyPath> PropertyPaths
        {
            get { return propertyPaths; }            
        }                
    }
}
