/*
 * Holds the actions part of an Exchange Web Services inbox rule and converts between that XML and
 * typed fields. The internal constructor passes an XmlTextReader at an Actions element to Parse.
 * Parse walks the stream node by node, filling the field for each recognised child in the types
 * namespace, and stops at the Actions end tag. ToXml goes the other way: it writes only the
 * actions that are set, with t: prefixes, inside a t:Actions element. The public properties expose
 * the same fields. The category and recipient lists are returned as the live lists that both
 * directions read and write.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Independentsoft.Exchange
{
    public class RuleActions
    {
        /// <summary>
        /// The list fields start empty rather than null, so Parse can append to them without a null
        /// check and ToXml can read Count directly. They have no property setters, so callers
        /// change their contents through the IList members.
        /// </summary>
        private IList<string> assignCategories = new List<string>();
        private FolderId copyToFolder;
        private bool delete;
        private IList<Mailbox> forwardAsAttachmentToRecipients = new List<Mailbox>();
        private IList<Mailbox> forwardToRecipients = new List<Mailbox>();
        /// <summary>
        /// Importance.None means there is no MarkImportance action. ToXml omits the element for
        /// this value, and Parse only replaces it when the element has non-empty text.
        /// </summary>
        private Importance markImportance = Importance.None;
        private bool markAsRead;
        private FolderId moveToFolder;
        private bool permanentDelete;
        private IList<Mailbox> redirectToRecipients = new List<Mailbox>();
        private IList<Mailbox> sendSMSAlertToRecipients = new List<Mailbox>();
        private ItemId serverReplyWithMessage;
        private bool stopProcessingRules;
        
        public RuleActions()
        {
        }

        /// <summary>
        /// Reads from the current reader position up to the Actions end tag. If Actions is an empty
        /// element, it returns at once and every field keeps its default.
        /// </summary>
        internal RuleActions(XmlTextReader reader)
        {
            Parse(reader);
        }
               
        /// <summary>
        /// Each pass of the outer loop tests the current node against the known child names. Simple
        /// values are read with ReadString. Container elements get an inner loop that runs to their
        /// own end tag, or stops at once if the container is an empty element. The reader then
        /// advances one node. Unknown elements match no branch, so they are skipped node by node
        /// until the Actions end tag.
        /// </summary>
        private void Parse(XmlTextReader reader)
        {         
            while (true)
            {
                // IsStartElement first moves the reader to content, skipping whitespace and
                // comments, so the name checks after it see the element rather than a whitespace
                // node.
                if (reader.IsStartElement() && reader.LocalName == "AssignCategories" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        // Each String child adds one category in document order, and duplicates
                        // are kept.
                        if (reader.IsStartElement() && reader.LocalName == "String" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            String stringValue = reader.ReadString();
                            assignCategories.Add(stringValue);
                        }

                        // The IsEmptyElement test covers <t:AssignCategories/>, which has no
                        // separate end tag. Without it, the inner loop would keep reading past the
                        // container in search of an end tag that never comes.
                        if (reader.LocalName == "AssignCategories" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "CopyToFolder" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "FolderId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // The FolderId constructor is given the reader and the element name to
                            // read. A later FolderId inside the same CopyToFolder would replace an
                            // earlier one.
                            copyToFolder = new FolderId(reader, "FolderId");
                        }

                        if (reader.LocalName == "CopyToFolder" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Delete" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Empty text leaves the flag at false. Otherwise Boolean.Parse accepts "true"
                    // or "false" in any letter case, and throws FormatException for other text
                    // such as "1".
                    String stringValue = reader.ReadString();

                    if (stringValue != null && stringValue.Length > 0)
                    {
                        delete = Boolean.Parse(stringValue);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ForwardAsAttachmentToRecipients" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Address" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // Each Address becomes one Mailbox, appended in document order. The
                            // other three recipient lists below use the same loop shape.
                            Mailbox recipient = new Mailbox(reader, "Address");
                            forwardAsAttachmentToRecipients.Add(recipient);
                        }

                        if (reader.LocalName == "ForwardAsAttachmentToRecipients" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ForwardToRecipients" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Address" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            Mailbox recipient = new Mailbox(reader, "Address");
                            forwardToRecipients.Add(recipient);
                        }

                        if (reader.LocalName == "ForwardToRecipients" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "MarkImportance" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    String stringValue = reader.ReadString();

                    if (stringValue != null && stringValue.Length > 0)
                    {
                        // EnumUtil.ParseImportance maps the text to the enum. ToXml calls an
                        // overload of the same name for the reverse mapping.
                        markImportance = EnumUtil.ParseImportance(stringValue);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "MarkAsRead" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    String stringValue = reader.ReadString();

                    if (stringValue != null && stringValue.Length > 0)
                    {
                        markAsRead = Boolean.Parse(stringValue);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "MoveToFolder" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "FolderId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // Same pattern as CopyToFolder: the last FolderId inside MoveToFolder
                            // wins.
                            moveToFolder = new FolderId(reader, "FolderId");
                        }

                        if (reader.LocalName == "MoveToFolder" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "PermanentDelete" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    String stringValue = reader.ReadString();

                    if (stringValue != null && stringValue.Length > 0)
                    {
                        permanentDelete = Boolean.Parse(stringValue);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "RedirectToRecipients" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Address" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            Mailbox recipient = new Mailbox(reader, "Address");
                            redirectToRecipients.Add(recipient);
                        }

                        if (reader.LocalName == "RedirectToRecipients" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "SendSMSAlertToRecipients" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Address" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            Mailbox recipient = new Mailbox(reader, "Address");
                            sendSMSAlertToRecipients.Add(recipient);
                        }

                        if (reader.LocalName == "SendSMSAlertToRecipients" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ServerReplyWithMessage" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Unlike the folder actions, this element has no wrapper loop. The ItemId is
                    // built straight from the ServerReplyWithMessage element, using that element's
                    // own name.
                    serverReplyWithMessage = new ItemId(reader, "ServerReplyWithMessage");
                }
                else if (reader.IsStartElement() && reader.LocalName == "StopProcessingRules" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    String stringValue = reader.ReadString();

                    if (stringValue != null && stringValue.Length > 0)
                    {
                        stopProcessingRules = Boolean.Parse(stringValue);
                    }
                }

                // The loop ends when the reader reaches the Actions end tag, or an Actions start
                // tag that is empty. This test runs after the child branches, so any child
                // handling on this pass finishes first.
                if (reader.LocalName == "Actions" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                // Advances one node per pass. After a container branch the reader sits on that
                // container's end tag, and this step moves past it.
                reader.Read();
            }    
        }

        /// <summary>
        /// Builds the XML by string concatenation in a fixed element order. Unset actions produce
        /// no element: false flags, Importance.None, null folder or item ids and empty lists are
        /// all left out. A fresh instance therefore yields "&lt;t:Actions&gt;&lt;/t:Actions&gt;".
        /// </summary>
        internal string ToXml()
        {
            String xml = "<t:Actions>";

            if (assignCategories != null && assignCategories.Count > 0)
            {
                xml += "<t:AssignCategories>";

                for (int i = 0; i < assignCategories.Count; i++)
                {
                    // Null categories are skipped, so ["Red", null, "Blue"] produces two t:String
                    // elements. Each value passes through Util.EncodeEscapeCharacters before it is
                    // inserted.
                    if (assignCategories[i] != null)
                    {
                        xml += "<t:String>" + Util.EncodeEscapeCharacters(assignCategories[i].ToString()) + "</t:String>";
                    }
                }

                xml += "</t:AssignCategories>";
            }

            if (copyToFolder != null)
            {
                xml += "<t:CopyToFolder>";
                xml += copyToFolder.ToXml();
                xml += "</t:CopyToFolder>";
            }

            // Flags are written only when true; false is expressed by leaving the element out.
            // This matches Parse, which leaves an absent flag at false.
            if (delete)
            {
                xml += "<t:Delete>true</t:Delete>";
            }

            if (forwardAsAttachmentToRecipients.Count > 0)
            {
                xml += "<t:ForwardAsAttachmentToRecipients>";

                for (int i = 0; i < forwardAsAttachmentToRecipients.Count; i++)
                {
                    // Each recipient writes itself through Mailbox.ToXml with "t:Address" as the
                    // element name. This mirrors the Address children that Parse reads.
                    xml += forwardAsAttachmentToRecipients[i].ToXml("t:Address");
                }

                xml += "</t:ForwardAsAttachmentToRecipients>";
            }

            if (forwardToRecipients.Count > 0)
            {
                xml += "<t:ForwardToRecipients>";

                for (int i = 0; i < forwardToRecipients.Count; i++)
                {
                    xml += forwardToRecipients[i].ToXml("t:Address");
                }

                xml += "</t:ForwardToRecipients>";
            }

            if (markImportance != Importance.None)
            {
                // Uses the enum-to-text overload of ParseImportance, the reverse of the mapping
                // Parse uses.
                xml += "<t:MarkImportance>" + EnumUtil.ParseImportance(markImportance) + "</t:MarkImportance>";
            }

            if (markAsRead)
            {
                xml += "<t:MarkAsRead>true</t:MarkAsRead>";
            }

            if (moveToFolder != null)
            {
                xml += "<t:MoveToFolder>";
                xml += moveToFolder.ToXml();
                xml += "</t:MoveToFolder>";
            }

            if (permanentDelete)
            {
                xml += "<t:PermanentDelete>true</t:PermanentDelete>";
            }

            if (redirectToRecipients.Count > 0)
            {
                xml += "<t:RedirectToRecipients>";

                for (int i = 0; i < redirectToRecipients.Count; i++)
                {
                    xml += redirectToRecipients[i].ToXml("t:Address");
                }

                xml += "</t:RedirectToRecipients>";
            }

            if (sendSMSAlertToRecipients.Count > 0)
            {
                xml += "<t:SendSMSAlertToRecipients>";

                for (int i = 0; i < sendSMSAlertToRecipients.Count; i++)
                {
                    xml += sendSMSAlertToRecipients[i].ToXml("t:Address");
                }

                xml += "</t:SendSMSAlertToRecipients>";
            }

            if (serverReplyWithMessage != null)
            {
                // The ItemId's own XML is placed between explicit wrapper tags here, while Parse
                // reads the ItemId from the ServerReplyWithMessage element itself.
                xml += "<t:ServerReplyWithMessage>";
                xml += serverReplyWithMessage.ToXml();
                xml += "</t:ServerReplyWithMessage>";
            }

            if (stopProcessingRules)
            {
                xml += "<t:StopProcessingRules>true</t:StopProcessingRules>";
            }

            xml += "</t:Actions>";

            return xml;
        }

        /// <summary>
        /// Getter only. It returns the live list, so categories added or removed on it appear in
        /// the next ToXml call.
        /// </summary>
        public IList<string> AssignCategories
        {
            get
            {
                return assignCategories;
            }
        }

        /// <summary>
        /// Setting null removes the copy action from the XML that ToXml produces.
        /// </summary>
        public FolderId CopyToFolder
        {
            get
            {
                return copyToFolder;
            }
            set
            {
                copyToFolder = value;
            }
        }

        public bool Delete
        {
            get
            {
                return delete;
            }
            set
            {
                delete = value;
            }
        }

        public IList<Mailbox> ForwardAsAttachmentToRecipients
        {
            get
            {
                return forwardAsAttachmentToRecipients;
            }
        }

        public IList<Mailbox> ForwardToRecipients
        {
            get
            {
                return forwardToRecipients;
            }
        }

        /// <summary>
        /// Setting Importance.None drops the MarkImportance element from the output.
        /// </summary>
        public Importance MarkImportance
        {
            get
            {
                return markImportance;
            }
            set
            {
                markImportance = value;
            }
        }

        public bool MarkAsRead
        {
            get
            {
                return markAsRead;
            }
            set
            {
                markAsRead = value;
            }
        }

        /// <summary>
        /// Setting null removes the move action from the XML.
        /// </summary>
        public FolderId MoveToFolder
        {
            get
            {
                return moveToFolder;
            }
            set
            {
                moveToFolder = value;
            }
        }

        public bool PermanentDelete
        {
            get
            {
                return permanentDelete;
            }
            set
            {
                permanentDelete = value;
            }
        }

        public IList<Mailbox> RedirectToRecipients
        {
            get
            {
                return redirectToRecipients;
            }
        }

        public IList<Mailbox> SendSMSAlertToRecipients
        {
            get
            {
                return sendSMSAlertToRecipients;
            }
        }

        /// <summary>
        /// Setting null leaves ServerReplyWithMessage out of the XML.
        /// </summary>
        public ItemId ServerReplyWithMessage
        {
            get
            {
                return serverReplyWithMessage;
            }
            set
            {
                serverReplyWithMessage = value;
            }
        }

        public bool StopProcessingRules
        {
            get
            {
                return stopProcessingRules;
            }
            set
            {
                stopProcessingRules = value;
            }
        }
    }
}
