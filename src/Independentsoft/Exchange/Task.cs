/*
 * Converts an Exchange task item between its EWS XML form and a set of fields. The internal reader
 * constructor hands the XmlTextReader to Parse, which walks the nodes up to the end of the Task
 * element and stores each recognised element in a field, either its own or one inherited from
 * Item. Some values come from MAPI extended properties, matched by tag or by property set and id,
 * instead of from ordinary task elements. ToCreateXml builds the t:Task fragment used to create an
 * item, writing only the fields that differ from their defaults. The public properties expose the
 * same fields; the ones with only a getter are filled only by Parse.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Independentsoft.Exchange
{ 
    /// <summary>
    /// Represents an Exchange task which is the Outlook item used to track tasks.
    /// </summary>
    public class Task : Item
    {
        /// <summary>
        /// Task-specific backing fields. Value-type fields left at their defaults (0, false,
        /// DateTime.MinValue) count as unset, and ToCreateXml leaves them out of the XML.
        /// </summary>
        private int actualWork;
        private DateTime assignedTime;
        private string billingInformation;
        private int changeCount;
        /// <summary>
        /// Created empty so that Parse can add to it and ToCreateXml can check Count without a null
        /// check. The Companies getter returns this same instance, so callers add entries to the
        /// list directly.
        /// </summary>
        private IList<string> companies = new List<string>();
        private DateTime completeDate;
        private IList<string> contacts = new List<string>();
        /// <summary>
        /// Starts as None and stays None unless Parse reads a non-empty DelegationState element.
        /// </summary>
        private TaskDelegateState delegationState = TaskDelegateState.None;
        private string delegator;
        private DateTime dueDate;
        private bool isAssignmentEditable;
        private bool isComplete;
        private bool isRecurring;
        private bool isTeamTask;
        private string mileage;
        private string owner;
        /// <summary>
        /// The 0 to 100 range is checked only by the PercentComplete setter. Parse assigns this
        /// field directly, so a parsed value is never range-checked.
        /// </summary>
        private double percentComplete;
        private TaskRecurrence recurrence;
        private DateTime startDate;
        /// <summary>
        /// None means no Status element is written by ToCreateXml, and an empty Status element read
        /// by Parse leaves it None.
        /// </summary>
        private TaskStatus status = TaskStatus.None;
        private string statusDescription;
        private int totalWork;

        /// <summary>
        /// The fields from here on have no task element of their own. Parse fills them from
        /// extended properties, and ToCreateXml writes most of them back as ExtendedProperty
        /// entries.
        /// </summary>
        private bool isPrivate;
        private DateTime commonStartDate;
        private DateTime commonEndDate;
        private bool reminderOverrideDefault;
        private bool reminderPlaySound;
        private string reminderSoundFile;
        private DateTime reminderTime;
        /// <summary>
        /// Set in Parse only from the PR_PRIORITY extended property, and only when that property
        /// carries a non-empty value.
        /// </summary>
        private Priority priority = Priority.None;

        /// <summary>
        /// Initializes a new instance of the Task class.
        /// </summary>
        public Task()
        {

        }

        /// <summary>
        /// Initializes a new instance of the Task class with specified message subject.
        /// </summary>
        /// <param name="subject">Task subject.</param>
        public Task(string subject)
        {
            // Sets only the subject inherited from Item. Every other field keeps its default, so
            // ToCreateXml writes little beyond Subject and ReminderIsSet.
            this.subject = subject;
        }

        /// <summary>
        /// Initialiezs a new instance of the Task class.
        /// </summary>
        /// <param name="mimeContent">MimeContent object containing Base64 encoded MIME content.</param>
        public Task(MimeContent mimeContent)
        {
            // The MIME content is the first thing ToCreateXml appends inside t:Task.
            this.mimeContent = mimeContent;
        }

        /// <summary>
        /// Builds a Task straight from a server response. The reader must be positioned on or
        /// before the Task start element in the EWS types namespace, because Parse stops only at
        /// that element's end.
        /// </summary>
        internal Task(XmlTextReader reader)
        {
            Parse(reader);
        }

        /// <summary>
        /// Reads node by node. Each iteration checks whether the current node is the start of a
        /// known element, copies its value, and then checks whether the Task element has ended
        /// before advancing. Values that appear twice overwrite each other, so the last occurrence
        /// wins.
        /// </summary>
        private void Parse(XmlTextReader reader)
        {
            // Nodes that match no branch are skipped by the Read at the bottom of the loop. This
            // also means the loop steps into their child nodes rather than skipping whole
            // subtrees.
            while (true)
            {
                // Each branch checks the local name and the EWS types namespace URI, so an element
                // with the same name in a different namespace is ignored.
                if (reader.IsStartElement() && reader.LocalName == "ItemId" && reader.NamespaceURI == Namespace.Types)
                {
                    // The element name is passed in because the ItemId type is reused for
                    // differently named elements, such as ConversationId further down.
                    itemId = new ItemId(reader, "ItemId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "ParentFolderId" && reader.NamespaceURI == Namespace.Types)
                {
                    parentId = new FolderId(reader, "ParentFolderId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "ItemClass" && reader.NamespaceURI == Namespace.Types)
                {
                    // ReadString returns the concatenated text content of the current element.
                    itemClass = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "Subject" && reader.NamespaceURI == Namespace.Types)
                {
                    subject = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "MimeContent" && reader.NamespaceURI == Namespace.Types)
                {
                    mimeContent = new MimeContent(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Sensitivity" && reader.NamespaceURI == Namespace.Types)
                {
                    // An empty or missing value leaves the sensitivity at its previous value
                    // rather than passing an empty string to the enum parser. The same guard is
                    // repeated for the other enum, number and bool elements.
                    string stringValue = reader.ReadString();
                    if (stringValue != null && stringValue.Length > 0)
                    {
                        sensitivity = EnumUtil.ParseSensitivity(stringValue);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Body" && reader.NamespaceURI == Namespace.Types)
                {
                    body = new Body(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Attachments" && reader.NamespaceURI == Namespace.Types)
                {
                    // Inner loop over the attachment list, using the same scan-then-advance
                    // pattern as the outer loop. File and item attachments are wrapped in their
                    // own info types and collected in order into the inherited attachments list.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "FileAttachment" && reader.NamespaceURI == Namespace.Types)
                        {
                            FileAttachmentInfo fileAttachment = new FileAttachmentInfo(reader);
                            attachments.Add(fileAttachment);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "ItemAttachment" && reader.NamespaceURI == Namespace.Types)
                        {
                            ItemAttachmentInfo itemAttachment = new ItemAttachmentInfo(reader);
                            attachments.Add(itemAttachment);
                        }

                        // The end condition covers both the closing Attachments tag and a
                        // self-closing one. For <t:Attachments/>, the first pass matches no child,
                        // this test is true because IsEmptyElement is set on the start tag, and
                        // the loop exits without reading further.
                        if (reader.LocalName == "Attachments" && reader.NamespaceURI == Namespace.Types && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        // Advances only when the loop did not break, so the outer loop's end check
                        // sees the Attachments end node and the outer Read then moves past it.
                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Size" && reader.NamespaceURI == Namespace.Types)
                {
                    string stringValue = reader.ReadString();
                    if (stringValue != null && stringValue.Length > 0)
                    {
                        // int.Parse uses the current culture and throws FormatException on
                        // non-numeric text. Only the empty string is guarded against.
                        size = int.Parse(stringValue);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Categories" && reader.NamespaceURI == Namespace.Types)
                {
                    // Each t:String child becomes one category, in document order, appended to the
                    // inherited categories list.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "String" && reader.NamespaceURI == Namespace.Types)
                        {
                            string categoryName = reader.ReadString();
                            categories.Add(categoryName);
                        }

                        if (reader.LocalName == "Categories" && reader.NamespaceURI == Namespace.Types && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Importance" && reader.NamespaceURI == Namespace.Types)
                {
                    string stringValue = reader.ReadString();
                    if (stringValue != null && stringValue.Length > 0)
                    {
                        importance = EnumUtil.ParseImportance(stringValue);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "DateTimeCreated" && reader.NamespaceURI == Namespace.Types)
                {
                    string stringValue = reader.ReadString();
                    // The raw text goes straight to Util.ParseDateTime with no empty check, so the
                    // handling of empty text is left to that helper. The other date elements are
                    // read the same way.
                    createdTime = Util.ParseDateTime(stringValue);
                }
                else if (reader.IsStartElement() && reader.LocalName == "HasAttachments" && reader.NamespaceURI == Namespace.Types)
                {
                    string stringValue = reader.ReadString();
                    if (stringValue != null && stringValue.Length > 0)
                    {
                        // bool.Parse accepts "true" or "false" in any letter case and throws on
                        // any other non-empty text, such as "1".
                        hasAttachments = bool.Parse(stringValue);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Culture" && reader.NamespaceURI == Namespace.Types)
                {
                    culture = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReminderDueBy" && reader.NamespaceURI == Namespace.Types)
                {
                    string stringValue = reader.ReadString();
                    reminderDueBy = Util.ParseDateTime(stringValue);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReminderIsSet" && reader.NamespaceURI == Namespace.Types)
                {
                    string stringValue = reader.ReadString();
                    if (stringValue != null && stringValue.Length > 0)
                    {
                        reminderIsSet = bool.Parse(stringValue);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ReminderMinutesBeforeStart" && reader.NamespaceURI == Namespace.Types)
                {
                    string stringValue = reader.ReadString();
                    if (stringValue != null && stringValue.Length > 0)
                    {
                        reminderMinutesBeforeStart = int.Parse(stringValue);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ActualWork" && reader.NamespaceURI == Namespace.Types)
                {
                    string stringValue = reader.ReadString();
                    if (stringValue != null && stringValue.Length > 0)
                    {
                        // Stored as read. The property documentation describes the value as
                        // minutes.
                        actualWork = int.Parse(stringValue);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "AssignedTime" && reader.NamespaceURI == Namespace.Types)
                {
                    string stringValue = reader.ReadString();
                    assignedTime = Util.ParseDateTime(stringValue);
                }
                else if (reader.IsStartElement() && reader.LocalName == "BillingInformation" && reader.NamespaceURI == Namespace.Types)
                {
                    billingInformation = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ChangeCount" && reader.NamespaceURI == Namespace.Types)
                {
                    string stringValue = reader.ReadString();
                    if (stringValue != null && stringValue.Length > 0)
                    {
                        changeCount = int.Parse(stringValue);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Companies" && reader.NamespaceURI == Namespace.Types)
                {
                    // Same list pattern as Categories. Each t:String child is appended to
                    // companies, and an empty <t:Companies/> ends the loop on its first pass.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "String" && reader.NamespaceURI == Namespace.Types)
                        {
                            string category = reader.ReadString();
                            companies.Add(category);
                        }

                        if (reader.LocalName == "Companies" && reader.NamespaceURI == Namespace.Types && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "CompleteDate" && reader.NamespaceURI == Namespace.Types)
                {
                    string stringValue = reader.ReadString();
                    completeDate = Util.ParseDateTime(stringValue);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Contacts" && reader.NamespaceURI == Namespace.Types)
                {
                    // Same list pattern again, this time filling contacts.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "String" && reader.NamespaceURI == Namespace.Types)
                        {
                            string contact = reader.ReadString();
                            contacts.Add(contact);
                        }

                        if (reader.LocalName == "Contacts" && reader.NamespaceURI == Namespace.Types && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "DelegationState" && reader.NamespaceURI == Namespace.Types)
                {
                    string stringValue = reader.ReadString();
                    if (stringValue != null && stringValue.Length > 0)
                    {
                        delegationState = EnumUtil.ParseTaskDelegateState(stringValue);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Delegator" && reader.NamespaceURI == Namespace.Types)
                {
                    delegator = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "DueDate" && reader.NamespaceURI == Namespace.Types)
                {
                    string stringValue = reader.ReadString();
                    dueDate = Util.ParseDateTime(stringValue);
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsAssignmentEditable" && reader.NamespaceURI == Namespace.Types)
                {
                    string stringValue = reader.ReadString();
                    // Only the exact text "0" leaves the flag untouched. Any other text, including
                    // an empty string, sets it to true, and nothing here ever resets it to false.
                    if (stringValue != "0")
                    {
                        isAssignmentEditable = true;
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsComplete" && reader.NamespaceURI == Namespace.Types)
                {
                    string stringValue = reader.ReadString();
                    if (stringValue != null && stringValue.Length > 0)
                    {
                        isComplete = bool.Parse(stringValue);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsRecurring" && reader.NamespaceURI == Namespace.Types)
                {
                    string stringValue = reader.ReadString();
                    if (stringValue != null && stringValue.Length > 0)
                    {
                        isRecurring = bool.Parse(stringValue);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsTeamTask" && reader.NamespaceURI == Namespace.Types)
                {
                    string stringValue = reader.ReadString();
                    if (stringValue != null && stringValue.Length > 0)
                    {
                        isTeamTask = bool.Parse(stringValue);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Mileage" && reader.NamespaceURI == Namespace.Types)
                {
                    mileage = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "Owner" && reader.NamespaceURI == Namespace.Types)
                {
                    owner = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "PercentComplete" && reader.NamespaceURI == Namespace.Types)
                {
                    string stringValue = reader.ReadString();
                    if (stringValue != null && stringValue.Length > 0)
                    {
                        // Parsed with the invariant culture, so "42.5" reads as 42.5 even when the
                        // thread culture uses a comma decimal separator, unlike the int.Parse
                        // calls above.
                        percentComplete = double.Parse(stringValue, CultureInfo.InvariantCulture);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Recurrence" && reader.NamespaceURI == Namespace.Types)
                {
                    // The recurrence constructor is given the reader at the Recurrence start
                    // element, and ToCreateXml later writes the result back through its ToString.
                    recurrence = new TaskRecurrence(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "StartDate" && reader.NamespaceURI == Namespace.Types)
                {
                    string stringValue = reader.ReadString();
                    startDate = Util.ParseDateTime(stringValue);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Status" && reader.NamespaceURI == Namespace.Types)
                {
                    string stringValue = reader.ReadString();
                    if (stringValue != null && stringValue.Length > 0)
                    {
                        status = EnumUtil.ParseTaskStatus(stringValue);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "StatusDescription" && reader.NamespaceURI == Namespace.Types)
                {
                    statusDescription = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "TotalWork" && reader.NamespaceURI == Namespace.Types)
                {
                    string stringValue = reader.ReadString();
                    if (stringValue != null && stringValue.Length > 0)
                    {
                        totalWork = int.Parse(stringValue);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsAssociated" && reader.NamespaceURI == Namespace.Types)
                {
                    string stringValue = reader.ReadString();
                    if (stringValue != null && stringValue.Length > 0)
                    {
                        isAssociated = bool.Parse(stringValue);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "WebClientEditFormQueryString" && reader.NamespaceURI == Namespace.Types)
                {
                    webClientEditFormQueryString = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "WebClientReadFormQueryString" && reader.NamespaceURI == Namespace.Types)
                {
                    webClientReadFormQueryString = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ConversationId" && reader.NamespaceURI == Namespace.Types)
                {
                    conversationId = new ItemId(reader, "ConversationId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "StoreEntryId" && reader.NamespaceURI == Namespace.Types)
                {
                    storeEntryId = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "UniqueBody" && reader.NamespaceURI == Namespace.Types)
                {
                    // UniqueBody and TextBody reuse the Body type with an explicit element name,
                    // while the plain Body element uses the default constructor.
                    uniqueBody = new Body(reader, "UniqueBody");
                }
                else if (reader.IsStartElement() && reader.LocalName == "EffectiveRights" && reader.NamespaceURI == Namespace.Types)
                {
                    effectiveRights = new EffectiveRights(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "LastModifiedName" && reader.NamespaceURI == Namespace.Types)
                {
                    // The LastModifiedName element is stored in the inherited lastModifierName
                    // field.
                    lastModifierName = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "LastModifiedTime" && reader.NamespaceURI == Namespace.Types)
                {
                    string stringValue = reader.ReadString();
                    lastModifiedTime = Util.ParseDateTime(stringValue);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Flag" && reader.NamespaceURI == Namespace.Types)
                {
                    flag = new Flag(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "InstanceKey" && reader.NamespaceURI == Namespace.Types)
                {
                    instanceKey = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "PolicyTag" && reader.NamespaceURI == Namespace.Types)
                {
                    // The PolicyTag element fills retentionTag, and ToCreateXml writes it back
                    // under the same PolicyTag name.
                    retentionTag = new RetentionTag(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ArchiveTag" && reader.NamespaceURI == Namespace.Types)
                {
                    archiveTag = new RetentionTag(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName == "RetentionDate" && reader.NamespaceURI == Namespace.Types)
                {
                    string stringValue = reader.ReadString();
                    retentionDate = Util.ParseDateTime(stringValue);
                }
                else if (reader.IsStartElement() && reader.LocalName == "Preview" && reader.NamespaceURI == Namespace.Types)
                {
                    preview = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "NextPredictedAction" && reader.NamespaceURI == Namespace.Types)
                {
                    string stringValue = reader.ReadString();
                    if (stringValue != null && stringValue.Length > 0)
                    {
                        // NextPredictedAction and GroupingAction share the same enum parser.
                        nextPredictedAction = EnumUtil.ParsePredictedMessageAction(stringValue);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "GroupingAction" && reader.NamespaceURI == Namespace.Types)
                {
                    string stringValue = reader.ReadString();
                    if (stringValue != null && stringValue.Length > 0)
                    {
                        groupingAction = EnumUtil.ParsePredictedMessageAction(stringValue);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "BlockStatus" && reader.NamespaceURI == Namespace.Types)
                {
                    string stringValue = reader.ReadString();
                    if (stringValue != null && stringValue.Length > 0)
                    {
                        blockStatus = bool.Parse(stringValue);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "HasBlockedImages" && reader.NamespaceURI == Namespace.Types)
                {
                    string stringValue = reader.ReadString();
                    if (stringValue != null && stringValue.Length > 0)
                    {
                        hasBlockedImages = bool.Parse(stringValue);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "TextBody" && reader.NamespaceURI == Namespace.Types)
                {
                    textBody = new Body(reader, "TextBody");
                }
                else if (reader.IsStartElement() && reader.LocalName == "IconIndex" && reader.NamespaceURI == Namespace.Types)
                {
                    string stringValue = reader.ReadString();
                    if (stringValue != null && stringValue.Length > 0)
                    {
                        iconIndex = EnumUtil.ParseIconIndex(stringValue);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ExtendedProperty" && reader.NamespaceURI == Namespace.Types)
                {
                    // Each extended property is parsed in full first. Its path type then decides
                    // between tag-based matching (PropertyTag) and set-plus-id matching
                    // (PropertyId).
                    ExtendedProperty extendedProperty = new ExtendedProperty(reader);

                    if (extendedProperty.PropertyPath is PropertyTag)
                    {
                        PropertyTag propertyUri = (PropertyTag)extendedProperty.PropertyPath;

                        // A property counts as a match only if both the tag and the MAPI type
                        // equal those of the known constant. A property with the right tag but a
                        // different type falls through all branches and is only kept in the list.
                        if (propertyUri.Tag == MapiPropertyTag.PR_DISPLAY_NAME.Tag && propertyUri.Type == MapiPropertyTag.PR_DISPLAY_NAME.Type)
                        {
                            displayName = extendedProperty.Value;
                        }
                        else if (propertyUri.Tag == MapiPropertyTag.PR_ENTRYID.Tag && propertyUri.Type == MapiPropertyTag.PR_ENTRYID.Type)
                        {
                            entryId = extendedProperty.Value;
                        }
                        else if (propertyUri.Tag == MapiPropertyTag.PR_SEARCH_KEY.Tag && propertyUri.Type == MapiPropertyTag.PR_SEARCH_KEY.Type)
                        {
                            searchKey = extendedProperty.Value;
                        }
                        else if (propertyUri.Tag == MapiPropertyTag.PR_HTML.Tag && propertyUri.Type == MapiPropertyTag.PR_HTML.Type)
                        {
                            // The result depends on element order. If a Body element in HTML form
                            // was read before this property, its text is used and the property
                            // value is ignored; otherwise the property value is decoded.
                            if (body != null && body.Type == BodyType.Html)
                            {
                                bodyHtmlText = body.Text;
                            }
                            else
                            {
                                string textBody = extendedProperty.Value;
                                if (textBody != null && textBody.Length > 0)
                                {
                                    // The value is treated as Base64 text of UTF-8 bytes.
                                    // Convert.FromBase64String throws FormatException if the text
                                    // is not valid Base64.
                                    byte[] bytes = Convert.FromBase64String(textBody);
                                    bodyHtmlText = Encoding.UTF8.GetString(bytes, 0, bytes.Length);
                                }
                            }
                        }
                        else if (propertyUri.Tag == MapiPropertyTag.PR_BODY.Tag && propertyUri.Type == MapiPropertyTag.PR_BODY.Type)
                        {
                            bodyPlainText = extendedProperty.Value;
                        }
                        else if (propertyUri.Tag == MapiPropertyTag.PR_COMMENT.Tag && propertyUri.Type == MapiPropertyTag.PR_COMMENT.Type)
                        {
                            comment = extendedProperty.Value;
                        }
                        else if (propertyUri.Tag == MapiPropertyTag.PR_PRIORITY.Tag && propertyUri.Type == MapiPropertyTag.PR_PRIORITY.Type && extendedProperty.Value != null && extendedProperty.Value.Length > 0)
                        {
                            priority = EnumUtil.ParsePriority(extendedProperty.Value);
                        }
                    }
                    else if (extendedProperty.PropertyPath is PropertyId)
                    {
                        PropertyId propertyId = (PropertyId)extendedProperty.PropertyPath;

                        // The numeric id, the property set and the MAPI type must all match. An id
                        // that matches with another set or type is not recognised here, but it is
                        // still added to extendedProperties below.
                        if (propertyId.Id == 34054 && propertyId.Set == StandardPropertySet.Common && propertyId.Type == MapiPropertyType.Boolean)
                        {
                            if (extendedProperty.Value != null && extendedProperty.Value.Length > 0)
                            {
                                isPrivate = bool.Parse(extendedProperty.Value);
                            }
                        }
                        else if (propertyId.Id == 34070 && propertyId.Set == StandardPropertySet.Common && propertyId.Type == MapiPropertyType.SystemTime)
                        {
                            // The same date parsing as the ordinary date elements, applied to the
                            // extended property's string value.
                            commonStartDate = Util.ParseDateTime(extendedProperty.Value);
                        }
                        else if (propertyId.Id == 34071 && propertyId.Set == StandardPropertySet.Common && propertyId.Type == MapiPropertyType.SystemTime)
                        {
                            commonEndDate = Util.ParseDateTime(extendedProperty.Value);
                        }
                        else if (propertyId.Id == 34076 && propertyId.Set == StandardPropertySet.Common && propertyId.Type == MapiPropertyType.Boolean)
                        {
                            if (extendedProperty.Value != null && extendedProperty.Value.Length > 0)
                            {
                                reminderOverrideDefault = bool.Parse(extendedProperty.Value);
                            }
                        }
                        else if (propertyId.Id == 34078 && propertyId.Set == StandardPropertySet.Common && propertyId.Type == MapiPropertyType.Boolean)
                        {
                            if (extendedProperty.Value != null && extendedProperty.Value.Length > 0)
                            {
                                reminderPlaySound = bool.Parse(extendedProperty.Value);
                            }
                        }
                        else if (propertyId.Id == 34079 && propertyId.Set == StandardPropertySet.Common && propertyId.Type == MapiPropertyType.String)
                        {
                            // Stored as received. ToCreateXml escapes this value before wrapping
                            // it in a new ExtendedProperty.
                            reminderSoundFile = extendedProperty.Value;
                        }
                        else if (propertyId.Id == 34050 && propertyId.Set == StandardPropertySet.Common && propertyId.Type == MapiPropertyType.SystemTime)
                        {
                            reminderTime = Util.ParseDateTime(extendedProperty.Value);
                        }
                        else if (propertyId.Id == 33055 && propertyId.Set == StandardPropertySet.Task && propertyId.Type == MapiPropertyType.String)
                        {
                            // Owner can also come from the Owner element. Whichever of the two the
                            // reader meets later is the one that stays. isTeamTask, isComplete and
                            // isRecurring below behave the same way against their own elements.
                            owner = extendedProperty.Value;
                        }
                        else if (propertyId.Id == 33027 && propertyId.Set == StandardPropertySet.Task && propertyId.Type == MapiPropertyType.Boolean)
                        {
                            if (extendedProperty.Value != null && extendedProperty.Value.Length > 0)
                            {
                                isTeamTask = bool.Parse(extendedProperty.Value);
                            }
                        }
                        else if (propertyId.Id == 33052 && propertyId.Set == StandardPropertySet.Task && propertyId.Type == MapiPropertyType.Boolean)
                        {
                            if (extendedProperty.Value != null && extendedProperty.Value.Length > 0)
                            {
                                isComplete = bool.Parse(extendedProperty.Value);
                            }
                        }
                        else if (propertyId.Id == 33062 && propertyId.Set == StandardPropertySet.Task && propertyId.Type == MapiPropertyType.Boolean)
                        {
                            if (extendedProperty.Value != null && extendedProperty.Value.Length > 0)
                            {
                                isRecurring = bool.Parse(extendedProperty.Value);
                            }
                        }
                    }

                    // Every extended property is kept in the inherited list, whether or not one of
                    // the branches above recognised it.
                    extendedProperties.Add(extendedProperty);
                }

                // Parsing ends on the closing Task tag or on a self-closing <t:Task/>. In the
                // latter case the loop exits on its first pass, leaving every field at its
                // default.
                if (reader.LocalName == "Task" && reader.NamespaceURI == Namespace.Types && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                // Without this Read the loop would test the same node forever. It runs only after
                // the end test, so the reader is left on the Task end node when Parse returns.
                reader.Read();
            }
        }

        /// <summary>
        /// Builds the create payload by string concatenation in a fixed order: item-level elements
        /// first, then extended properties, then task-specific elements. The EWS types schema
        /// defines item children as an ordered sequence, so reordering these appends can make the
        /// request invalid.
        /// </summary>
        internal override string ToCreateXml()
        {
            string xml = "<t:Task>";

            if (mimeContent != null)
            {
                xml += mimeContent.ToXml();
            }
            // String elements are written only when they are non-null, and their text is passed
            // through Util.EncodeEscapeCharacters so that characters with special meaning in XML
            // do not break the markup.
            if (itemClass != null)
            {
                xml += "<t:ItemClass>" + Util.EncodeEscapeCharacters(itemClass) + "</t:ItemClass>";
            }
            if (subject != null)
            {
                xml += "<t:Subject>" + Util.EncodeEscapeCharacters(subject) + "</t:Subject>";
            }
            // None acts as "not set" and is left out. The same overload name,
            // EnumUtil.ParseSensitivity, converts the enum back to its text form here.
            if (sensitivity != Sensitivity.None)
            {
                xml += "<t:Sensitivity>" + EnumUtil.ParseSensitivity(sensitivity) + "</t:Sensitivity>";
            }
            if (body != null)
            {
                xml += body.ToXml();
            }
            // An empty list writes nothing. Null entries are skipped, so a list holding only nulls
            // still writes an empty <t:Categories></t:Categories> pair.
            if (categories.Count > 0)
            {
                xml += "<t:Categories>";

                for (int i = 0; i < categories.Count; i++)
                {
                    if (categories[i] != null)
                    {
                        xml += "<t:String>" + Util.EncodeEscapeCharacters(categories[i]) + "</t:String>";
                    }
                }

                xml += "</t:Categories>";
            }
            if (importance != Importance.None)
            {
                xml += "<t:Importance>" + EnumUtil.ParseImportance(importance) + "</t:Importance>";
            }
            // An unset DateTime equals DateTime.MinValue, so CompareTo returns 0 and the element
            // is skipped. Any later value is written.
            if (reminderDueBy.CompareTo(DateTime.MinValue) > 0)
            {
                // The value is converted to UTC and formatted with milliseconds and a Z suffix. A
                // Local value of 10:00 on a machine at UTC+2 is written with an hour of 08. A
                // value of kind Unspecified is treated as local time by ToUniversalTime.
                xml += "<t:ReminderDueBy>" + reminderDueBy.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture) + "</t:ReminderDueBy>";
            }
            // ReminderIsSet is written in every case, so a new Task explicitly sends false unless
            // the reminder flag was set.
            if (reminderIsSet)
            {
                xml += "<t:ReminderIsSet>true</t:ReminderIsSet>";
            }
            else
            {
                xml += "<t:ReminderIsSet>false</t:ReminderIsSet>";
            }
            if (displayName != null)
            {
                // Display name and comment are sent as MAPI tag properties rather than as EWS
                // elements, mirroring the tag branches in Parse.
                ExtendedProperty displayNameProperty = new ExtendedProperty(MapiPropertyTag.PR_DISPLAY_NAME, displayName);
                xml += displayNameProperty.ToString();
            }
            if (comment != null)
            {
                ExtendedProperty commentProperty = new ExtendedProperty(MapiPropertyTag.PR_COMMENT, comment);
                xml += commentProperty.ToString();
            }
            // Boolean extended properties are emitted only when true. A false value sends nothing,
            // so the server keeps its own default rather than receiving an explicit false.
            if (isPrivate)
            {
                ExtendedProperty isPrivateProperty = new ExtendedProperty(TaskPropertyPath.IsPrivate, "true");
                xml += isPrivateProperty.ToString();
            }
            if (commonStartDate.CompareTo(DateTime.MinValue) > 0)
            {
                // The DateTime overload of ExtendedProperty is used for the date values, so their
                // formatting is done by that class.
                ExtendedProperty commonStartDateProperty = new ExtendedProperty(TaskPropertyPath.CommonStartDate, commonStartDate);
                xml += commonStartDateProperty.ToString();
            }
            if (commonEndDate.CompareTo(DateTime.MinValue) > 0)
            {
                ExtendedProperty commonEndDateProperty = new ExtendedProperty(TaskPropertyPath.CommonEndDate, commonEndDate);
                xml += commonEndDateProperty.ToString();
            }
            if (reminderOverrideDefault)
            {
                ExtendedProperty reminderOverrideDefaultProperty = new ExtendedProperty(TaskPropertyPath.ReminderOverrideDefault, "true");
                xml += reminderOverrideDefaultProperty.ToString();
            }
            if (reminderPlaySound)
            {
                ExtendedProperty reminderPlaySoundProperty = new ExtendedProperty(TaskPropertyPath.ReminderPlaySound, "true");
                xml += reminderPlaySoundProperty.ToString();
            }
            if (reminderSoundFile != null)
            {
                // The file name is escaped before it is passed into the ExtendedProperty, and
                // owner below is handled the same way.
                ExtendedProperty reminderSoundFileProperty = new ExtendedProperty(TaskPropertyPath.ReminderSoundFile, Util.EncodeEscapeCharacters(reminderSoundFile));
                xml += reminderSoundFileProperty.ToString();
            }
            if (reminderTime.CompareTo(DateTime.MinValue) > 0)
            {
                ExtendedProperty reminderTimeProperty = new ExtendedProperty(TaskPropertyPath.ReminderTime, reminderTime);
                xml += reminderTimeProperty.ToString();
            }
            if (owner != null)
            {
                ExtendedProperty ownerProperty = new ExtendedProperty(TaskPropertyPath.Owner, Util.EncodeEscapeCharacters(owner));
                xml += ownerProperty.ToString();
            }
            if (isTeamTask)
            {
                ExtendedProperty isTeamTaskProperty = new ExtendedProperty(TaskPropertyPath.IsTeamTask, "true");
                xml += isTeamTaskProperty.ToString();
            }
            if (isComplete)
            {
                ExtendedProperty isCompleteProperty = new ExtendedProperty(TaskPropertyPath.IsComplete, "true");
                xml += isCompleteProperty.ToString();
            }
            if (isRecurring)
            {
                ExtendedProperty isRecurringProperty = new ExtendedProperty(TaskPropertyPath.IsRecurring, "true");
                xml += isRecurringProperty.ToString();
            }

            // Appends every stored extended property, in list order. This includes any that Parse
            // collected from a server response.
            for (int i = 0; i < extendedProperties.Count; i++)
            {
                xml += extendedProperties[i].ToString();
            }

            if (flag != null)
            {
                xml += flag.ToXml();
            }

            if (retentionTag != null)
            {
                // The same RetentionTag type is written under two element names, matching the two
                // elements Parse reads into retentionTag and archiveTag.
                xml += retentionTag.ToXml("PolicyTag");
            }

            if (archiveTag != null)
            {
                xml += archiveTag.ToXml("ArchiveTag");
            }

            if (retentionDate.CompareTo(DateTime.MinValue) > 0)
            {
                xml += "<t:RetentionDate>" + retentionDate.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture) + "</t:RetentionDate>";
            }

            // Zero and negative values are both left out, so a task cannot be created with
            // ActualWork explicitly set to 0 through this path.
            if (actualWork > 0)
            {
                xml += "<t:ActualWork>" + actualWork.ToString() + "</t:ActualWork>";
            }

            if (billingInformation != null)
            {
                xml += "<t:BillingInformation>" + Util.EncodeEscapeCharacters(billingInformation) + "</t:BillingInformation>";
            }

            // Same null-skipping list output as Categories. For example, companies holding "A",
            // null and "B" produce two t:String children.
            if (companies.Count > 0)
            {
                xml += "<t:Companies>";

                for (int i = 0; i < companies.Count; i++)
                {
                    if (companies[i] != null)
                    {
                        xml += "<t:String>" + Util.EncodeEscapeCharacters(companies[i]) + "</t:String>";
                    }
                }

                xml += "</t:Companies>";
            }

            if (completeDate.CompareTo(DateTime.MinValue) > 0)
            {
                xml += "<t:CompleteDate>" + completeDate.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture) + "</t:CompleteDate>";
            }

            if (contacts.Count > 0)
            {
                xml += "<t:Contacts>";

                for (int i = 0; i < contacts.Count; i++)
                {
                    if (contacts[i] != null)
                    {
                        xml += "<t:String>" + Util.EncodeEscapeCharacters(contacts[i]) + "</t:String>";
                    }
                }

                xml += "</t:Contacts>";
            }

            if (dueDate.CompareTo(DateTime.MinValue) > 0)
            {
                xml += "<t:DueDate>" + dueDate.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture) + "</t:DueDate>";
            }

            if (mileage != null)
            {
                xml += "<t:Mileage>" + Util.EncodeEscapeCharacters(mileage) + "</t:Mileage>";
            }

            // Written with the invariant culture, so 42.5 becomes "42.5" on any machine. A value
            // of 0 is left out entirely.
            if (percentComplete > 0)
            {
                xml += "<t:PercentComplete>" + percentComplete.ToString(CultureInfo.InvariantCulture) + "</t:PercentComplete>";
            }

            if (recurrence != null)
            {
                // The recurrence supplies its own markup through ToString, which is appended
                // between PercentComplete and StartDate.
                xml = xml + recurrence.ToString();
            }

            if (startDate.CompareTo(DateTime.MinValue) > 0)
            {
                xml += "<t:StartDate>" + startDate.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture) + "</t:StartDate>";
            }

            // Converted back to text by the EnumUtil.ParseTaskStatus overload that takes the enum.
            // None leaves the element out.
            if (status != TaskStatus.None)
            {
                xml += "<t:Status>" + EnumUtil.ParseTaskStatus(status) + "</t:Status>";
            }

            if (totalWork > 0)
            {
                // Like ActualWork, only a positive total is sent.
                xml += "<t:TotalWork>" + totalWork.ToString() + "</t:TotalWork>";
            }

            xml += "</t:Task>";

            // The returned fragment is not wrapped in a namespace declaration. It relies on the t
            // prefix being declared by the enclosing request.
            return xml;
        }

        /// <summary>
        /// Gives the subject as the display text. When the subject is null it falls back to the
        /// base implementation.
        /// </summary>
        public override string ToString()
        {
            if (subject != null)
            {
                return subject;
            }

            return base.ToString();
        }

        /// <summary>
        /// Gets or sets the actual effort (in minutes) of a Task item.
        /// </summary>
        public int ActualWork
        {
            // No range check is applied here. Values of 0 or less are held but never written by
            // ToCreateXml.
            get { return actualWork; }
            set { actualWork = value; }
        }

        /// <summary>
        /// Gets the date and time that a Task item was assigned.
        /// </summary>
        public DateTime AssignedTime
        {
            // Read-only because it is filled only from an AssignedTime element during Parse. It
            // stays DateTime.MinValue for a Task built locally.
            get { return assignedTime; }
        }

        /// <summary>
        /// Gets or sets the information in a Task item needed to bill a customer.
        /// </summary>
        public string BillingInformation
        {
            get { return billingInformation; }
            set { billingInformation = value; }
        }

        /// <summary>
        /// Gets the number of changes made to an item.
        /// </summary>
        public int ChangeCount
        {
            // Set only by Parse from ChangeCount. It is 0 for a locally built Task.
            get { return changeCount; }
        }

        /// <summary>
        /// Gets the companies associated with a Task item.
        /// </summary>
        public IList<string> Companies
        {
            // Returns the live list rather than a copy, so additions made through this property
            // appear in the next ToCreateXml call.
            get { return companies; }
        }

        /// <summary>
        /// Gets or sets the date and time that a Task item is completed.
        /// </summary>
        public DateTime CompleteDate
        {
            get { return completeDate; }
            set { completeDate = value; }
        }

        /// <summary>
        /// Gets the contacts associated with a Task item.
        /// </summary>
        public IList<string> Contacts
        {
            // Also the live list. Entries added here are written as t:String children of
            // t:Contacts.
            get { return contacts; }
        }

        /// <summary>
        /// Gets the delegation state of a Task item.
        /// </summary>
        public TaskDelegateState DelegationState
        {
            // Filled only by Parse. It stays None when the server sent no value or an empty one.
            get { return delegationState; }
        }

        /// <summary>
        /// Gets the delegator of a Task item.
        /// </summary>
        public string Delegator
        {
            get { return delegator; }
        }

        /// <summary>
        /// Gets or sets the due date for a Task item.
        /// </summary>
        public DateTime DueDate
        {
            get { return dueDate; }
            set { dueDate = value; }
        }

        /// <summary>
        /// Indicates whether an assignment can be changed.
        /// </summary>
        public bool IsAssignmentEditable
        {
            // Reflects Parse's rule that any text other than "0" means true. Otherwise it is
            // false.
            get { return isAssignmentEditable; }
        }

        /// <summary>
        /// Gets or sets a value that indicates the status of a Task item.
        /// </summary>
        public bool IsComplete
        {
            get { return isComplete; }
            // When true, ToCreateXml sends this value as a task extended property rather than as
            // an IsComplete element.
            set { isComplete = value; }
        }

        /// <summary>
        /// Indicates whether a Task item is recurring.
        /// </summary>
        public bool IsRecurring
        {
            get { return isRecurring; }
            // Setting this flag does not create a recurrence pattern. ToCreateXml writes the flag
            // and the Recurrence object independently.
            set { isRecurring = value; }
        }

        /// <summary>
        /// Indicates whether multiple users can work on a Task item.
        /// </summary>
        public bool IsTeamTask
        {
            get { return isTeamTask; }
            set { isTeamTask = value; }
        }

        /// <summary>
        /// Gets or sets the amount of distance traveled for a Task item.
        /// </summary>
        public string Mileage
        {
            get { return mileage; }
            set { mileage = value; }
        }

        /// <summary>
        /// Gets or sets the entity that owns a Task item.
        /// </summary>
        public string Owner
        {
            get { return owner; }
            // ToCreateXml sends a non-null owner as a task extended property, with its text
            // escaped first.
            set { owner = value; }
        }

        /// <summary>
        /// Gets or sets the estimated percentage of completion, expressed as a decimal, for a Task item. 
        /// Valid values range from 0 through 100.
        /// </summary>
        public double PercentComplete
        {
            get { return percentComplete; }
            set
            {
                // Both ends are inclusive, so 0 and 100 are accepted. For example, 100.5 or -1
                // throws ArgumentException and leaves the stored value unchanged.
                if (value < 0 || value > 100)
                {
                    throw new ArgumentException("PercentComplete must be a number between 0 and 100.");
                }

                percentComplete = value;
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates the recurrence pattern for a Task item.
        /// </summary>
        public TaskRecurrence Recurrence
        {
            get { return recurrence; }
            // Null means no recurrence markup is written. Parse replaces this value whenever it
            // reads a Recurrence element.
            set { recurrence = value; }
        }

        /// <summary>
        /// Gets or sets the start date of a Task item.
        /// </summary>
        public DateTime StartDate
        {
            get { return startDate; }
            // DateTime.MinValue means unset. Any later value is written as UTC in StartDate.
            set { startDate = value; }
        }

        /// <summary>
        /// Gets or sets a value that indicates the status of a Task item.
        /// </summary>
        public TaskStatus Status
        {
            get { return status; }
            // None means the Status element is left out of the create XML.
            set { status = value; }
        }

        /// <summary>
        /// Gets the status of a Task item.
        /// </summary>
        public string StatusDescription
        {
            get { return statusDescription; }
        }

        /// <summary>
        /// Gets or sets the total effort (in minutes) for a Task item.
        /// </summary>
        public int TotalWork
        {
            get { return totalWork; }
            // Only positive totals are written by ToCreateXml.
            set { totalWork = value; }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the items is private.
        /// </summary>
        public bool IsPrivate
        {
            get { return isPrivate; }
            // Round-trips through the common-set Boolean extended property. Only true is ever
            // written.
            set { isPrivate = value; }
        }

        /// <summary>
        /// Gets or sets the start date of an item.
        /// </summary>
        public DateTime CommonStartDate
        {
            get { return commonStartDate; }
            // Stored in the common property set, separately from StartDate. ToCreateXml writes
            // both when both are set.
            set { commonStartDate = value; }
        }

        /// <summary>
        /// Gets or sets the end date of an item.
        /// </summary>
        public DateTime CommonEndDate
        {
            get { return commonEndDate; }
            // Written only when later than DateTime.MinValue.
            set { commonEndDate = value; }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the recipient has enabled the reminder for an item.
        /// </summary>
        public bool ReminderOverrideDefault
        {
            get { return reminderOverrideDefault; }
            // Like the other boolean extended properties, only a true value reaches the create
            // XML.
            set { reminderOverrideDefault = value; }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the recipient has enabled the sound for an item's reminder.
        /// </summary>
        public bool ReminderPlaySound
        {
            get { return reminderPlaySound; }
            // Only true is written. A false value sends nothing.
            set { reminderPlaySound = value; }
        }

        /// <summary>
        /// Gets or sets a value that indicates the reminder sound file for a calendar item or a task item.
        /// </summary>
        public string ReminderSoundFile
        {
            get { return reminderSoundFile; }
            // Null means no sound file property is sent.
            set { reminderSoundFile = value; }
        }

        /// <summary>
        /// Gets or sets a value that indicates the reminder time for a calendar item or a task item.
        /// </summary>
        public DateTime ReminderTime
        {
            get { return reminderTime; }
            // Independent of the inherited reminderDueBy. Each date is written on its own when
            // set.
            set { reminderTime = value; }
        }

        /// <summary>
        /// Gets or sets the task item's priority.
        /// </summary>
        public Priority Priority
        {
            get { return priority; }
            // Filled by Parse from PR_PRIORITY, or set by the caller here. It starts as None.
            set { priority = value; }
        }
    }
}
