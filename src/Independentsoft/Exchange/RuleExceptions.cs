/*
 * Holds the exception conditions of a mail rule and converts them from and to Exchange Web
 * Services XML in the types namespace. The internal constructor passes an XmlTextReader to Parse,
 * which walks nodes until the closing Exceptions element and fills a field from each recognised
 * child. ToXml goes the other way and builds a t:Exceptions string from the fields that differ
 * from their defaults. The public properties expose the same fields, so a caller can fill a new
 * instance or read one produced by Parse. List fields start empty and are only appended to, while
 * scalar fields keep their defaults until a matching element or a setter changes them.
 */
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Each field is one condition, and its default value (false, None, null or an empty list)
    /// means the condition is absent, so ToXml leaves it out.
    /// </summary>
    public class RuleExceptions
    {
        /// <summary>
        /// Boolean conditions default to false, and ToXml writes one only when it is true, so a
        /// false value parsed from XML produces the same output as a missing element.
        /// </summary>
        private bool hasAttachments;
        private bool isApprovalRequest;
        private bool isAutomaticForward;
        private bool isAutomaticReply;
        private bool isEncrypted;
        private bool isMeetingRequest;
        private bool isMeetingResponse;
        private bool isNDR;
        private bool isPermissionControlled;
        private bool isReadReceipt;
        private bool isSigned;
        private bool isVoiceMail;
        private bool notSentToMe;
        private bool sentCcMe;
        private bool sentOnlyToMe;
        private bool sentToMe;
        private bool sentToOrCcMe;
        /// <summary>
        /// The two range conditions stay null unless they are set or parsed, and null means ToXml
        /// writes nothing for them.
        /// </summary>
        private RulePredicateDateRange withinDateRange;
        private RulePredicateSizeRange withinSizeRange;

        /// <summary>
        /// Each list is created once here and never replaced, because the matching properties have
        /// only getters. Parse appends to these lists, and callers add items through the
        /// properties.
        /// </summary>
        private System.Collections.Generic.IList<string> categories = new System.Collections.Generic.List<string>();
        private System.Collections.Generic.IList<string> containsBodyStrings = new System.Collections.Generic.List<string>();
        private System.Collections.Generic.IList<string> containsHeaderStrings = new System.Collections.Generic.List<string>();
        private System.Collections.Generic.IList<string> containsRecipientStrings = new System.Collections.Generic.List<string>();
        private System.Collections.Generic.IList<string> containsSenderStrings = new System.Collections.Generic.List<string>();
        private System.Collections.Generic.IList<string> containsSubjectOrBodyStrings = new System.Collections.Generic.List<string>();
        private System.Collections.Generic.IList<string> containsSubjectStrings = new System.Collections.Generic.List<string>();
        /// <summary>
        /// None marks the three enum fields as unset, and ToXml skips any of them left at None.
        /// </summary>
        private FlaggedForAction flaggedForAction = Independentsoft.Exchange.FlaggedForAction.None;
        /// <summary>
        /// The address lists hold Mailbox objects rather than strings. They are read through
        /// Mailbox's reader constructor and written through its ToXml, with Address as the element
        /// name.
        /// </summary>
        private System.Collections.Generic.IList<Mailbox> fromAddresses = new System.Collections.Generic.List<Mailbox>();
        private System.Collections.Generic.IList<string> fromConnectedAccounts = new System.Collections.Generic.List<string>();
        private Importance importance = Importance.None;
        private System.Collections.Generic.IList<string> itemClasses = new System.Collections.Generic.List<string>();
        private System.Collections.Generic.IList<string> messageClassifications = new System.Collections.Generic.List<string>();
        private System.Collections.Generic.IList<Mailbox> sentToAddresses = new System.Collections.Generic.List<Mailbox>();
        private Sensitivity sensitivity = Sensitivity.None;

        /// <summary>
        /// Creates an instance with no conditions. Calling ToXml on it gives just
        /// &lt;t:Exceptions&gt;&lt;/t:Exceptions&gt;.
        /// </summary>
        public RuleExceptions()
        {
        }

        /// <summary>
        /// Builds an instance from a reader positioned at the Exceptions element. On return the
        /// reader is on that element's end tag, or on its start tag if the element was
        /// self-closing, and the caller continues reading from there.
        /// </summary>
        internal RuleExceptions(XmlTextReader reader)
        {
            // Parse runs on a fresh instance, so its lists start empty and contain only what this
            // Exceptions element supplies.
            Parse(reader);
        }

        /// <summary>
        /// Scans node by node, dispatching on the local name and the types namespace of each start
        /// element, and stops at the end of Exceptions. An unrecognised element is not skipped as a
        /// unit. The loop reads into it node by node, so a descendant whose name and namespace
        /// match a branch would still be handled. All name comparisons are ordinal and
        /// case-sensitive.
        /// </summary>
        private void Parse(XmlTextReader reader)
        {         
            // The only exit is the break on the end of Exceptions, so the input must contain that
            // closing tag or a self-closing Exceptions element for Parse to return.
            while (true)
            {
                // Each list container uses the same inner loop. It collects String children until
                // the container's end tag, or stops at once when the container is self-closing,
                // such as <t:Categories/>.
                if (reader.IsStartElement() && (reader.LocalName == "Categories" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    while (true)
                    {
                        // Only String children in the types namespace are taken. Any other child
                        // element is stepped over by the Read at the bottom of the loop.
                        if (reader.IsStartElement() && (reader.LocalName == "String" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                        {
                            // ReadString returns the text of the String element. An empty String
                            // element adds an empty string to the list instead of being skipped.
                            string value = reader.ReadString();
                            categories.Add(value);
                        }

                        // This test runs after any ReadString, so the container's own end tag,
                        // which only Read reaches, ends the inner loop. The IsEmptyElement part
                        // covers a container start tag that has no children.
                        if (reader.LocalName == "Categories" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement)) { break; }

                        // After the break the outer loop resumes on the container's end tag. The
                        // outer branches ignore that node because they match only start elements,
                        // and the outer Read then moves past it.
                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "ContainsBodyStrings" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && (reader.LocalName == "String" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                        {
                            string value = reader.ReadString();
                            // If ContainsBodyStrings appears twice in one Exceptions block, both
                            // append to this list and no earlier entry is removed.
                            containsBodyStrings.Add(value);
                        }

                        if (reader.LocalName == "ContainsBodyStrings" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement)) { break; }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "ContainsHeaderStrings" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && (reader.LocalName == "String" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                        {
                            string value = reader.ReadString();
                            // Header strings are kept in the order they appear in the XML, and
                            // ToXml writes them back in the same order.
                            containsHeaderStrings.Add(value);
                        }

                        if (reader.LocalName == "ContainsHeaderStrings" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement)) { break; }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "ContainsRecipientStrings" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && (reader.LocalName == "String" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                        {
                            string value = reader.ReadString();
                            // Recipient match strings are stored exactly as read, with no trimming
                            // or case change.
                            containsRecipientStrings.Add(value);
                        }

                        if (reader.LocalName == "ContainsRecipientStrings" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement)) { break; }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "ContainsSenderStrings" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && (reader.LocalName == "String" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                        {
                            string value = reader.ReadString();
                            // Sender match strings follow the same String-list pattern as the
                            // other text lists.
                            containsSenderStrings.Add(value);
                        }

                        if (reader.LocalName == "ContainsSenderStrings" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement)) { break; }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "ContainsSubjectOrBodyStrings" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && (reader.LocalName == "String" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                        {
                            string value = reader.ReadString();
                            // Subject-or-body strings are kept apart from the subject-only and
                            // body-only lists, and each list is written back under its own element
                            // name.
                            containsSubjectOrBodyStrings.Add(value);
                        }

                        if (reader.LocalName == "ContainsSubjectOrBodyStrings" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement)) { break; }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "ContainsSubjectStrings" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && (reader.LocalName == "String" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                        {
                            string value = reader.ReadString();
                            // Subject strings use the same loop and the same end test against
                            // their own container name.
                            containsSubjectStrings.Add(value);
                        }

                        if (reader.LocalName == "ContainsSubjectStrings" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement)) { break; }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "FlaggedForAction" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    // Unlike the other single-value elements, this text is passed to EnumUtil
                    // without a length check, so a self-closing FlaggedForAction element reaches
                    // it as an empty string.
                    string value = reader.ReadString();

                    // EnumUtil maps the element text to the enum. ToXml uses the overload of the
                    // same name that takes the enum to map it back to text.
                    flaggedForAction = EnumUtil.ParseFlaggedForAction(value);
                }
                else if (reader.IsStartElement() && (reader.LocalName == "FromAddresses" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    while (true)
                    {
                        // Each Address child becomes a Mailbox through the reader constructor,
                        // which is given the local name the reader is on. The container end test
                        // then sees whatever node that constructor left the reader on.
                        if (reader.IsStartElement() && (reader.LocalName == "Address" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                        {
                            Mailbox value = new Mailbox(reader, "Address");
                            fromAddresses.Add(value);                           
                        }

                        // A self-closing FromAddresses element ends this loop on its start tag and
                        // leaves the list empty.
                        if (reader.LocalName == "FromAddresses" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement)) { break; }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "FromConnectedAccounts" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && (reader.LocalName == "String" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                        {
                            string value = reader.ReadString();
                            // Connected-account entries are plain strings, handled exactly like
                            // the other String lists.
                            fromConnectedAccounts.Add(value);
                        }

                        if (reader.LocalName == "FromConnectedAccounts" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement)) { break; }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "HasAttachments" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    // ReadString gives an empty string for a self-closing <t:HasAttachments/>. The
                    // length check then keeps the default false instead of passing empty text to
                    // bool.Parse.
                    string value = reader.ReadString();
                    if ((value != null) && (value.Length > 0))
                    {
                        // bool.Parse accepts True or False in any letter case, with surrounding
                        // white space, and throws FormatException for anything else, such as 1 or
                        // 0.
                        hasAttachments = bool.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "Importance" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    string value = reader.ReadString();
                    if ((value != null) && (value.Length > 0))
                    {
                        // Importance goes through EnumUtil only when text is present, so an empty
                        // element leaves it at None.
                        importance = EnumUtil.ParseImportance(value);
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "IsApprovalRequest" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    string value = reader.ReadString();
                    if ((value != null) && (value.Length > 0))
                    {
                        // A boolean element that appears more than once is overwritten each time,
                        // so the last value read is the one kept.
                        isApprovalRequest = bool.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "IsAutomaticForward" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    string value = reader.ReadString();
                    if ((value != null) && (value.Length > 0))
                    {
                        // Parsed the same way as the other flags, so an explicit false here only
                        // confirms the default.
                        isAutomaticForward = bool.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "IsAutomaticReply" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    string value = reader.ReadString();
                    if ((value != null) && (value.Length > 0))
                    {
                        // Same empty-text guard as HasAttachments, with the same FormatException
                        // for text that is not a boolean.
                        isAutomaticReply = bool.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "IsEncrypted" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    string value = reader.ReadString();
                    if ((value != null) && (value.Length > 0))
                    {
                        // Parsed as a plain flag, like the other boolean conditions.
                        isEncrypted = bool.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "IsMeetingRequest" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    string value = reader.ReadString();
                    if ((value != null) && (value.Length > 0))
                    {
                        // Parsed as a plain flag. The meeting request and meeting response
                        // conditions are independent fields.
                        isMeetingRequest = bool.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "IsMeetingResponse" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    string value = reader.ReadString();
                    if ((value != null) && (value.Length > 0))
                    {
                        // Parsed as a plain flag, separate from IsMeetingRequest.
                        isMeetingResponse = bool.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "IsNDR" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    string value = reader.ReadString();
                    if ((value != null) && (value.Length > 0))
                    {
                        // The element name IsNDR is matched exactly, in upper case, and the
                        // property keeps the same spelling.
                        isNDR = bool.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "IsPermissionControlled" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    string value = reader.ReadString();
                    if ((value != null) && (value.Length > 0))
                    {
                        // Parsed as a plain flag, with the same empty-text guard.
                        isPermissionControlled = bool.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "IsReadReceipt" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    string value = reader.ReadString();
                    if ((value != null) && (value.Length > 0))
                    {
                        // Parsed as a plain flag, with the same empty-text guard.
                        isReadReceipt = bool.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "IsSigned" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    string value = reader.ReadString();
                    if ((value != null) && (value.Length > 0))
                    {
                        // Parsed as a plain flag, with the same empty-text guard.
                        isSigned = bool.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "IsVoicemail" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    // The XML name here is IsVoicemail with a lower-case m, while the field and
                    // property use IsVoiceMail. Matching is exact, so this string must keep its
                    // spelling.
                    string value = reader.ReadString();
                    if ((value != null) && (value.Length > 0))
                    {
                        isVoiceMail = bool.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "ItemClasses" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && (reader.LocalName == "String" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                        {
                            string value = reader.ReadString();
                            // Item class names are stored as given, and nothing checks their
                            // format.
                            itemClasses.Add(value);
                        }

                        if (reader.LocalName == "ItemClasses" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement)) { break; }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "MessageClassifications" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && (reader.LocalName == "String" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                        {
                            string value = reader.ReadString();
                            // Classification strings use the same String-list pattern, including
                            // the empty-container case.
                            messageClassifications.Add(value);
                        }

                        if (reader.LocalName == "MessageClassifications" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement)) { break; }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "NotSentToMe" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    string value = reader.ReadString();
                    if ((value != null) && (value.Length > 0))
                    {
                        // Read like the other flags. Because ToXml writes NotSentToMe only when
                        // true, parsing false and serializing again drops the element.
                        notSentToMe = bool.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "SentCcMe" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    string value = reader.ReadString();
                    if ((value != null) && (value.Length > 0))
                    {
                        // Parsed as a plain flag. The SentCcMe, SentToMe, SentOnlyToMe and
                        // SentToOrCcMe fields are independent of one another.
                        sentCcMe = bool.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "SentOnlyToMe" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    string value = reader.ReadString();
                    if ((value != null) && (value.Length > 0))
                    {
                        // Parsed as a plain flag, with the same empty-text guard.
                        sentOnlyToMe = bool.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "SentToAddresses" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && (reader.LocalName == "Address" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                        {
                            // Recipients for SentToAddresses are parsed into Mailbox objects the
                            // same way as FromAddresses.
                            Mailbox value = new Mailbox(reader, "Address");
                            sentToAddresses.Add(value);
                        }

                        if (reader.LocalName == "SentToAddresses" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement)) { break; }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "SentToMe" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    string value = reader.ReadString();
                    if ((value != null) && (value.Length > 0))
                    {
                        // Parsed as a plain flag, with the same empty-text guard.
                        sentToMe = bool.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "SentToOrCcMe" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    string value = reader.ReadString();
                    if ((value != null) && (value.Length > 0))
                    {
                        // Parsed as a plain flag, with the same empty-text guard.
                        sentToOrCcMe = bool.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "Sensitivity" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    string value = reader.ReadString();
                    if ((value != null) && (value.Length > 0))
                    {
                        // Sensitivity follows the Importance pattern: EnumUtil runs only for
                        // non-empty text, and otherwise None stays.
                        sensitivity = EnumUtil.ParseSensitivity(value);
                    }
                }
                else if (reader.IsStartElement() && (reader.LocalName == "WithinDateRange" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    // The date range is read by its own constructor from the current reader
                    // position. The end test below then sees whatever node that constructor left
                    // the reader on.
                    withinDateRange = new RulePredicateDateRange(reader);
                }
                else if (reader.IsStartElement() && (reader.LocalName == "WithinSizeRange" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    // A second WithinSizeRange element replaces the first object instead of
                    // merging with it.
                    withinSizeRange = new RulePredicateSizeRange(reader);
                }

                // The IsEmptyElement check lets a self-closing <t:Exceptions/> end parsing on its
                // start tag, leaving every field at its default.
                if (reader.LocalName == "Exceptions" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement)) { break; }

                // Read moves past the node just handled, because the branches above consume only
                // the nodes of the element they matched.
                reader.Read();
            }
        }

        /// <summary>
        /// Builds the XML by string concatenation in a fixed order, emitting only conditions that
        /// differ from their defaults. Element names carry the t: prefix without declaring it, so
        /// the enclosing request must bind t to the types namespace that Parse matches on. For
        /// example, with only HasAttachments and SentToMe true, the result is
        /// &lt;t:Exceptions&gt;&lt;t:HasAttachments&gt;true&lt;/t:HasAttachments&gt;&lt;t:SentToMe&gt;true&lt;/t:SentToMe&gt;&lt;/t:Exceptions&gt;.
        /// </summary>
        internal string ToXml()
        {
            string xml = "<t:Exceptions>";

            // The container is written whenever the list has entries, even if every entry is null.
            // A list holding one null gives <t:Categories></t:Categories>.
            if (categories.Count > 0)
            {               
                xml += "<t:Categories>";

                for(int i=0; i<categories.Count; i++)
                {
                    // Null entries are skipped instead of being written as empty String elements.
                    if (categories[i] != null)
                    {
                        // List text goes through Util.EncodeEscapeCharacters before it is placed
                        // between tags. The boolean literals and enum texts elsewhere in this
                        // method are written without it.
                        xml += "<t:String>" + Util.EncodeEscapeCharacters(categories[i]) + "</t:String>";
                    }
                }

                xml += "</t:Categories>";
            }

            if (containsBodyStrings.Count > 0)
            {
                xml += "<t:ContainsBodyStrings>";

                for (int i = 0; i < containsBodyStrings.Count; i++)
                {
                    if (containsBodyStrings[i] != null)
                    {
                        // Same null skipping and encoding as Categories, under the
                        // ContainsBodyStrings element name.
                        xml += "<t:String>" + Util.EncodeEscapeCharacters(containsBodyStrings[i]) + "</t:String>";
                    }
                }

                xml += "</t:ContainsBodyStrings>";
            }

            if (containsHeaderStrings.Count > 0)
            {
                xml += "<t:ContainsHeaderStrings>";

                for (int i = 0; i < containsHeaderStrings.Count; i++)
                {
                    if (containsHeaderStrings[i] != null)
                    {
                        // Same null skipping and encoding, under the ContainsHeaderStrings element
                        // name.
                        xml += "<t:String>" + Util.EncodeEscapeCharacters(containsHeaderStrings[i]) + "</t:String>";
                    }
                }

                xml += "</t:ContainsHeaderStrings>";
            }

            if (containsRecipientStrings.Count > 0)
            {
                xml += "<t:ContainsRecipientStrings>";

                for (int i = 0; i < containsRecipientStrings.Count; i++)
                {
                    if (containsRecipientStrings[i] != null)
                    {
                        // Same null skipping and encoding, under the ContainsRecipientStrings
                        // element name.
                        xml += "<t:String>" + Util.EncodeEscapeCharacters(containsRecipientStrings[i]) + "</t:String>";
                    }
                }

                xml += "</t:ContainsRecipientStrings>";
            }

            if (containsSenderStrings.Count > 0)
            {
                xml += "<t:ContainsSenderStrings>";

                for (int i = 0; i < containsSenderStrings.Count; i++)
                {
                    if (containsSenderStrings[i] != null)
                    {
                        // Same null skipping and encoding, under the ContainsSenderStrings element
                        // name.
                        xml += "<t:String>" + Util.EncodeEscapeCharacters(containsSenderStrings[i]) + "</t:String>";
                    }
                }

                xml += "</t:ContainsSenderStrings>";
            }

            if (containsSubjectOrBodyStrings.Count > 0)
            {
                xml += "<t:ContainsSubjectOrBodyStrings>";

                for (int i = 0; i < containsSubjectOrBodyStrings.Count; i++)
                {
                    if (containsSubjectOrBodyStrings[i] != null)
                    {
                        // Same null skipping and encoding, under the ContainsSubjectOrBodyStrings
                        // element name.
                        xml += "<t:String>" + Util.EncodeEscapeCharacters(containsSubjectOrBodyStrings[i]) + "</t:String>";
                    }
                }

                xml += "</t:ContainsSubjectOrBodyStrings>";
            }

            if (containsSubjectStrings.Count > 0)
            {
                xml += "<t:ContainsSubjectStrings>";

                for (int i = 0; i < containsSubjectStrings.Count; i++)
                {
                    if (containsSubjectStrings[i] != null)
                    {
                        // Same null skipping and encoding, under the ContainsSubjectStrings
                        // element name.
                        xml += "<t:String>" + Util.EncodeEscapeCharacters(containsSubjectStrings[i]) + "</t:String>";
                    }
                }

                xml += "</t:ContainsSubjectStrings>";
            }

            // Enum values are turned back into text by the EnumUtil overload that takes the enum,
            // and None is never passed to it.
            if (flaggedForAction != FlaggedForAction.None)
            {
                xml += "<t:FlaggedForAction>" + EnumUtil.ParseFlaggedForAction(flaggedForAction) + "</t:FlaggedForAction>";
            }

            if (fromAddresses.Count > 0)
            {
                xml += "<t:FromAddresses>";

                for (int i = 0; i < fromAddresses.Count; i++)
                {
                    // Mailbox entries get no null check. Each entry writes its own element under
                    // the t:Address name, so every item in the list must be a Mailbox instance.
                    xml += fromAddresses[i].ToXml("t:Address");
                }

                xml += "</t:FromAddresses>";
            }

            if (fromConnectedAccounts.Count > 0)
            {
                xml += "<t:FromConnectedAccounts>";

                for (int i = 0; i < fromConnectedAccounts.Count; i++)
                {
                    if (fromConnectedAccounts[i] != null)
                    {
                        // Connected-account strings use the same null skipping and encoding as the
                        // other String lists.
                        xml += "<t:String>" + Util.EncodeEscapeCharacters(fromConnectedAccounts[i]) + "</t:String>";
                    }
                }

                xml += "</t:FromConnectedAccounts>";
            }

            if (hasAttachments)
            {
                // Booleans are written only as the literal true, and no path in this method emits
                // false.
                xml += "<t:HasAttachments>true</t:HasAttachments>";
            }

            if (importance != Importance.None)
            {
                // Importance is written only when it is not None, as text from EnumUtil.
                xml += "<t:Importance>" + EnumUtil.ParseImportance(importance) + "</t:Importance>";
            }

            if (isApprovalRequest)
            {
                xml += "<t:IsApprovalRequest>true</t:IsApprovalRequest>";
            }

            if (isAutomaticForward)
            {
                xml += "<t:IsAutomaticForward>true</t:IsAutomaticForward>";
            }

            if (isAutomaticReply)
            {
                xml += "<t:IsAutomaticReply>true</t:IsAutomaticReply>";
            }

            if (isEncrypted)
            {
                xml += "<t:IsEncrypted>true</t:IsEncrypted>";
            }

            if (isMeetingRequest)
            {
                xml += "<t:IsMeetingRequest>true</t:IsMeetingRequest>";
            }

            if (isMeetingResponse)
            {
                xml += "<t:IsMeetingResponse>true</t:IsMeetingResponse>";
            }

            if (isNDR)
            {
                // Written as IsNDR, the same name Parse matches.
                xml += "<t:IsNDR>true</t:IsNDR>";
            }

            if (isPermissionControlled)
            {
                xml += "<t:IsPermissionControlled>true</t:IsPermissionControlled>";
            }

            if (isReadReceipt)
            {
                xml += "<t:IsReadReceipt>true</t:IsReadReceipt>";
            }

            if (isSigned)
            {
                xml += "<t:IsSigned>true</t:IsSigned>";
            }

            if (isVoiceMail)
            {
                // Written as IsVoicemail to match the name Parse expects, so a serialized instance
                // parses back with isVoiceMail set.
                xml += "<t:IsVoicemail>true</t:IsVoicemail>";
            }

            if (itemClasses.Count > 0)
            {
                xml += "<t:ItemClasses>";

                for (int i = 0; i < itemClasses.Count; i++)
                {
                    if (itemClasses[i] != null)
                    {
                        // Item class strings use the same null skipping and encoding as the other
                        // String lists.
                        xml += "<t:String>" + Util.EncodeEscapeCharacters(itemClasses[i]) + "</t:String>";
                    }
                }

                xml += "</t:ItemClasses>";
            }

            if (messageClassifications.Count > 0)
            {
                xml += "<t:MessageClassifications>";

                for (int i = 0; i < messageClassifications.Count; i++)
                {
                    if (messageClassifications[i] != null)
                    {
                        // Classification strings use the same null skipping and encoding as the
                        // other String lists.
                        xml += "<t:String>" + Util.EncodeEscapeCharacters(messageClassifications[i]) + "</t:String>";
                    }
                }

                xml += "</t:MessageClassifications>";
            }

            if (notSentToMe)
            {
                xml += "<t:NotSentToMe>true</t:NotSentToMe>";
            }

            if (sentCcMe)
            {
                xml += "<t:SentCcMe>true</t:SentCcMe>";
            }

            if (sentOnlyToMe)
            {
                xml += "<t:SentOnlyToMe>true</t:SentOnlyToMe>";
            }

            if (sentToAddresses.Count > 0)
            {
                xml += "<t:SentToAddresses>";

                for (int i = 0; i < sentToAddresses.Count; i++)
                {
                    // Recipient mailboxes are written the same way as FromAddresses, one t:Address
                    // element each.
                    xml += sentToAddresses[i].ToXml("t:Address");
                }

                xml += "</t:SentToAddresses>";
            }

            if (sentToMe)
            {
                xml += "<t:SentToMe>true</t:SentToMe>";
            }

            if (sentToOrCcMe)
            {
                xml += "<t:SentToOrCcMe>true</t:SentToOrCcMe>";
            }

            if (sensitivity != Sensitivity.None)
            {
                // Sensitivity is written only when it is not None, as text from EnumUtil.
                xml += "<t:Sensitivity>" + EnumUtil.ParseSensitivity(sensitivity) + "</t:Sensitivity>";
            }

            if (withinDateRange != null)
            {
                // The range objects produce their own complete elements, tag names included,
                // through their ToXml methods.
                xml += withinDateRange.ToXml();
            }

            if (withinSizeRange != null)
            {
                xml += withinSizeRange.ToXml();
            }

            // The closing tag is always appended, so the result is one Exceptions element even
            // when no condition is set.
            xml += "</t:Exceptions>";

            return xml;
        }

        /// <summary>
        /// The list properties have no setter. Callers change a condition by adding to or clearing
        /// the returned list, which is the same instance that ToXml reads.
        /// </summary>
        public System.Collections.Generic.IList<string> Categories
        {
            get
            {
                return categories;
            }
        }

        /// <summary>
        /// Returns the live list, so changes made through it appear in the next ToXml call.
        /// </summary>
        public System.Collections.Generic.IList<string> ContainsBodyStrings
        {
            get
            {
                return containsBodyStrings;
            }
        }

        public System.Collections.Generic.IList<string> ContainsHeaderStrings
        {
            get
            {
                return containsHeaderStrings;
            }
        }

        public System.Collections.Generic.IList<string> ContainsRecipientStrings
        {
            get
            {
                return containsRecipientStrings;
            }
        }

        public System.Collections.Generic.IList<string> ContainsSenderStrings
        {
            get
            {
                return containsSenderStrings;
            }
        }

        public System.Collections.Generic.IList<string> ContainsSubjectOrBodyStrings
        {
            get
            {
                return containsSubjectOrBodyStrings;
            }
        }

        public System.Collections.Generic.IList<string> ContainsSubjectStrings
        {
            get
            {
                return containsSubjectStrings;
            }
        }

        /// <summary>
        /// Set to FlaggedForAction.None to remove this condition from the output.
        /// </summary>
        public FlaggedForAction FlaggedForAction
        {
            get
            {
                return flaggedForAction;
            }
            set
            {
                flaggedForAction = value;
            }
        }

        /// <summary>
        /// Add Mailbox objects here to match senders. ToXml calls each entry's ToXml directly, so
        /// entries must not be null.
        /// </summary>
        public System.Collections.Generic.IList<Mailbox> FromAddresses
        {
            get
            {
                return fromAddresses;
            }
        }

        public System.Collections.Generic.IList<string> FromConnectedAccounts
        {
            get
            {
                return fromConnectedAccounts;
            }
        }

        /// <summary>
        /// Setting false removes HasAttachments from the output, because ToXml has no way to send
        /// an explicit false.
        /// </summary>
        public bool HasAttachments
        {
            get
            {
                return hasAttachments;
            }
            set
            {
                hasAttachments = value;
            }
        }

        /// <summary>
        /// Importance.None means no condition, and any other value is written through EnumUtil.
        /// </summary>
        public Importance Importance
        {
            get
            {
                return importance;
            }
            set
            {
                importance = value;
            }
        }

        public bool IsApprovalRequest
        {
            get
            {
                return isApprovalRequest;
            }
            set
            {
                isApprovalRequest = value;
            }
        }

        public bool IsAutomaticForward
        {
            get
            {
                return isAutomaticForward;
            }
            set
            {
                isAutomaticForward = value;
            }
        }

        public bool IsAutomaticReply
        {
            get
            {
                return isAutomaticReply;
            }
            set
            {
                isAutomaticReply = value;
            }
        }

        public bool IsEncrypted
        {
            get
            {
                return isEncrypted;
            }
            set
            {
                isEncrypted = value;
            }
        }

        public bool IsMeetingRequest
        {
            get
            {
                return isMeetingRequest;
            }
            set
            {
                isMeetingRequest = value;
            }
        }

        public bool IsMeetingResponse
        {
            get
            {
                return isMeetingResponse;
            }
            set
            {
                isMeetingResponse = value;
            }
        }

        /// <summary>
        /// Backs the IsNDR element in both Parse and ToXml.
        /// </summary>
        public bool IsNDR
        {
            get
            {
                return isNDR;
            }
            set
            {
                isNDR = value;
            }
        }

        public bool IsPermissionControlled
        {
            get
            {
                return isPermissionControlled;
            }
            set
            {
                isPermissionControlled = value;
            }
        }

        public bool IsReadReceipt
        {
            get
            {
                return isReadReceipt;
            }
            set
            {
                isReadReceipt = value;
            }
        }

        public bool IsSigned
        {
            get
            {
                return isSigned;
            }
            set
            {
                isSigned = value;
            }
        }

        /// <summary>
        /// Backs the element spelled IsVoicemail in both Parse and ToXml.
        /// </summary>
        public bool IsVoiceMail
        {
            get
            {
                return isVoiceMail;
            }
            set
            {
                isVoiceMail = value;
            }
        }

        /// <summary>
        /// Returns the live list of item class strings that ToXml writes under ItemClasses.
        /// </summary>
        public System.Collections.Generic.IList<string> ItemClasses
        {
            get
            {
                return itemClasses;
            }
        }

        public System.Collections.Generic.IList<string> MessageClassifications
        {
            get
            {
                return messageClassifications;
            }
        }

        /// <summary>
        /// Written only when true, like every boolean condition here.
        /// </summary>
        public bool NotSentToMe
        {
            get
            {
                return notSentToMe;
            }
            set
            {
                notSentToMe = value;
            }
        }

        public bool SentCcMe
        {
            get
            {
                return sentCcMe;
            }
            set
            {
                sentCcMe = value;
            }
        }

        public bool SentOnlyToMe
        {
            get
            {
                return sentOnlyToMe;
            }
            set
            {
                sentOnlyToMe = value;
            }
        }

        /// <summary>
        /// Add Mailbox objects here to match recipients. As with FromAddresses, entries must not be
        /// null.
        /// </summary>
        public System.Collections.Generic.IList<Mailbox> SentToAddresses
        {
            get
            {
                return sentToAddresses;
            }
        }

        public bool SentToMe
        {
            get
            {
                return sentToMe;
            }
            set
            {
                sentToMe = value;
            }
        }

        public bool SentToOrCcMe
        {
            get
            {
                return sentToOrCcMe;
            }
            set
            {
                sentToOrCcMe = value;
            }
        }

        /// <summary>
        /// Sensitivity.None means no condition, and any other value is written through EnumUtil.
        /// </summary>
        public Sensitivity Sensitivity
        {
            get
            {
                return sensitivity;
            }
            set
            {
                sensitivity = value;
            }
        }

        /// <summary>
        /// Assigning null removes the date range from the output. Any other value is written by its
        /// own ToXml at the end of the Exceptions element.
        /// </summary>
        public RulePredicateDateRange WithinDateRange
        {
            get
            {
                return withinDateRange;
            }
            set
            {
                withinDateRange = value;
            }
        }

        /// <summary>
        /// Assigning null removes the size range from the output. It is the last condition ToXml
        /// writes.
        /// </summary>
        public RulePredicateSizeRange WithinSizeRange
        {
            get
            {
                return withinSizeRange;
            }
            set
            {
                withinSizeRange = value;
            }
        }
    }
}
