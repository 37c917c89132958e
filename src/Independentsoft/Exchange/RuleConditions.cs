/*
 * Holds the conditions part of a mail rule and converts it between the Exchange types namespace
 * XML and plain fields. Parse walks an XmlTextReader through a Conditions element and matches each
 * child by local name and namespace. String lists, Mailbox lists, boolean flags, three enums and
 * two range objects are filled from those children. ToXml writes the same data back in a fixed
 * order, leaving out every value still at its default. The public properties expose the field
 * lists themselves, so items that callers add or remove are the ones ToXml writes.
 */
namespace Independentsoft.Exchange
{
/// <summary>
/// One rule's full set of conditions, readable from a reader positioned on a Conditions element,
/// writable as a t:Conditions fragment, and editable through properties.
/// </summary>
public class RuleConditions
{
    /// <summary>
    /// Every list is created at field initialisation and has no setter, so it is never null; an
    /// empty list means that condition is absent and ToXml omits it.
    /// </summary>
    System.Collections.Generic.IList<string> categories = new System.Collections.Generic.List<string>();
    System.Collections.Generic.IList<string> containsBodyStrings = new System.Collections.Generic.List<string>();
    System.Collections.Generic.IList<string> containsHeaderStrings = new System.Collections.Generic.List<string>();
    System.Collections.Generic.IList<string> containsRecipientStrings = new System.Collections.Generic.List<string>();
    System.Collections.Generic.IList<string> containsSenderStrings = new System.Collections.Generic.List<string>();
    System.Collections.Generic.IList<string> containsSubjectOrBodyStrings = new System.Collections.Generic.List<string>();
    System.Collections.Generic.IList<string> containsSubjectStrings = new System.Collections.Generic.List<string>();
    /// <summary>
    /// None is the "not set" value; ToXml writes FlaggedForAction only when it differs from None.
    /// </summary>
    FlaggedForAction flaggedForAction = Independentsoft.Exchange.FlaggedForAction.None;
    /// <summary>
    /// Holds Mailbox objects instead of strings; ToXml serialises each one through
    /// Mailbox.ToXml("t:Address").
    /// </summary>
    System.Collections.Generic.IList<Mailbox> fromAddresses = new System.Collections.Generic.List<Mailbox>();
    System.Collections.Generic.IList<string> fromConnectedAccounts = new System.Collections.Generic.List<string>();
    /// <summary>
    /// Each boolean condition defaults to false and is written only when true, so false and absent
    /// give the same XML.
    /// </summary>
    bool hasAttachments;
    /// <summary>
    /// Importance.None means no importance condition; Parse keeps None when the element text is
    /// empty.
    /// </summary>
    Importance importance = Independentsoft.Exchange.Importance.None;
    bool isApprovalRequest;
    bool isAutomaticForward;
    bool isAutomaticReply;
    bool isEncrypted;
    bool isMeetingRequest;
    bool isMeetingResponse;
    bool isNDR;
    bool isPermissionControlled;
    bool isReadReceipt;
    bool isSigned;
    /// <summary>
    /// The field and property say VoiceMail, but the XML element read and written is IsVoicemail
    /// with a lower-case m.
    /// </summary>
    bool isVoiceMail;
    System.Collections.Generic.IList<string> itemClasses = new System.Collections.Generic.List<string>();
    System.Collections.Generic.IList<string> messageClassifications = new System.Collections.Generic.List<string>();
    bool notSentToMe;
    bool sentCcMe;
    bool sentOnlyToMe;
    System.Collections.Generic.IList<Mailbox> sentToAddresses = new System.Collections.Generic.List<Mailbox>();
    bool sentToMe;
    bool sentToOrCcMe;
    /// <summary>
    /// Sensitivity.None means no sensitivity condition, and ToXml skips it.
    /// </summary>
    Sensitivity sensitivity = Independentsoft.Exchange.Sensitivity.None;
    /// <summary>
    /// The two range conditions stay null until parsed or assigned, and ToXml omits a null range.
    /// </summary>
    RulePredicateDateRange withinDateRange;
    RulePredicateSizeRange withinSizeRange;

    /// <summary>
    /// Leaves every condition at its default, so ToXml on a fresh instance yields only the opening
    /// and closing Conditions tags.
    /// </summary>
    public RuleConditions()
    {
    }

    /// <summary>
    /// Expects the reader on the Conditions element (start tag or self-closing). It returns with
    /// the reader on that element's end tag, or still on the empty element.
    /// </summary>
    internal RuleConditions(System.Xml.XmlTextReader reader)
    {
        // All filling happens here. The instance is complete once Parse reaches the closing
        // Conditions tag.
        Parse(reader);
    }

    /// <summary>
    /// Each outer pass looks at the current node, runs at most one branch for a known child, checks
    /// for the end of Conditions, then advances one node. Children may come in any order. Nodes
    /// with unknown names, or in another namespace, are passed over one node at a time. Their
    /// descendants are visited too, but only a name in this dispatch is acted on. A list or scalar
    /// that appears twice adds to the list or overwrites the scalar.
    /// </summary>
    void Parse(System.Xml.XmlTextReader reader)
    {
    // The loop leaves only through the Conditions end test below, so the reader must start inside
    // a Conditions element.
    while (true)
    {
        // The namespace test matters: a Categories element in any other namespace falls through
        // and is skipped.
        if (reader.IsStartElement() && reader.LocalName == "Categories" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
        {
        // Inner loop for one list. It collects String children and stops on the list's own end tag
        // or self-closing tag. The outer loop's Read then moves past it.
        while (true)
        {
            // ReadString returns the String element's text. An empty String element adds an empty
            // string, which ToXml later writes back as an empty String element.
            if (reader.IsStartElement() && reader.LocalName == "String" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
            {
                string value = reader.ReadString();
                this.categories.Add(value);
            }

            // IsEmptyElement handles a self-closing Categories. The reader is still on that start
            // tag, so this test breaks on the first pass with nothing added.
            if (reader.LocalName == "Categories" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
            {
                break;
            }

            // Steps to the next node inside the list. Whitespace, comments and non-String children
            // are passed over this way.
            reader.Read();
        }
    }
    else if (reader.IsStartElement() && reader.LocalName == "ContainsBodyStrings" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
    {
        // Same collection pattern as Categories, this time filling containsBodyStrings until its
        // closing or self-closing tag.
        while (true)
        {
            if (reader.IsStartElement() && reader.LocalName == "String" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
            {
                string value = reader.ReadString();
                this.containsBodyStrings.Add(value);
            }

            // Stops this inner loop only on ContainsBodyStrings itself; a nested element of
            // another name does not end it.
            if (reader.LocalName == "ContainsBodyStrings" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
            {
                break;
            }

            reader.Read();
        }
    }
    else if (reader.IsStartElement() && reader.LocalName == "ContainsHeaderStrings" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
    {
        // Same collection pattern, filling containsHeaderStrings.
        while (true)
        {
            if (reader.IsStartElement() && reader.LocalName == "String" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
            {
                string value = reader.ReadString();
                this.containsHeaderStrings.Add(value);
            }

            if (reader.LocalName == "ContainsHeaderStrings" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
            {
                break;
            }

            reader.Read();
        }
    }
    else if (reader.IsStartElement() && reader.LocalName == "ContainsRecipientStrings" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
    {
        // Same collection pattern, filling containsRecipientStrings.
        while (true)
        {
            if (reader.IsStartElement() && reader.LocalName == "String" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
            {
                string value = reader.ReadString();
                this.containsRecipientStrings.Add(value);
            }

            if (reader.LocalName == "ContainsRecipientStrings" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
            {
                break;
            }

            reader.Read();
        }
    }
    else if (reader.IsStartElement() && reader.LocalName == "ContainsSenderStrings" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
    {
        // Same collection pattern, filling containsSenderStrings.
        while (true)
        {
            if (reader.IsStartElement() && reader.LocalName == "String" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
            {
                string value = reader.ReadString();
                this.containsSenderStrings.Add(value);
            }

            if (reader.LocalName == "ContainsSenderStrings" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
            {
                break;
            }

            reader.Read();
        }
    }
    else if (reader.IsStartElement() && reader.LocalName == "ContainsSubjectOrBodyStrings" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
    {
        // Same collection pattern, filling containsSubjectOrBodyStrings. Its name shares a prefix
        // with ContainsSubjectStrings, but the names are compared exactly, so the two never mix.
        while (true)
        {
            if (reader.IsStartElement() && reader.LocalName == "String" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
            {
                string value = reader.ReadString();
                this.containsSubjectOrBodyStrings.Add(value);
            }

            if (reader.LocalName == "ContainsSubjectOrBodyStrings" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
            {
                break;
            }

            reader.Read();
        }
    }
    else if (reader.IsStartElement() && reader.LocalName == "ContainsSubjectStrings" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
    {
        // Same collection pattern, filling containsSubjectStrings.
        while (true)
        {
            if (reader.IsStartElement() && reader.LocalName == "String" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
            {
                string value = reader.ReadString();
                this.containsSubjectStrings.Add(value);
            }

            if (reader.LocalName == "ContainsSubjectStrings" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
            {
                break;
            }

            reader.Read();
        }
    }
    else if (reader.IsStartElement() && reader.LocalName == "FlaggedForAction" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
    {
        // Unlike the other scalar branches, this text goes to EnumUtil with no empty-text check
        // first. The result for unexpected text depends on that helper.
        string value = reader.ReadString();
        this.flaggedForAction = EnumUtil.ParseFlaggedForAction(value);
    }
    else if (reader.IsStartElement() && reader.LocalName == "FromAddresses" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
    {
        // Collects Address children into fromAddresses. Each Address is read by Mailbox rather
        // than by ReadString.
        while (true)
        {
            if (reader.IsStartElement() && reader.LocalName == "Address" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
            {
                // The reader and the element name are handed to the Mailbox constructor, which
                // reads the Address entry. The break test below then examines wherever that leaves
                // the reader.
                Mailbox item = new Mailbox(reader, "Address");
                this.fromAddresses.Add(item);
            }

            // A self-closing FromAddresses breaks at once with an empty list.
            if (reader.LocalName == "FromAddresses" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
            {
                break;
            }

            reader.Read();
        }
    }
    else if (reader.IsStartElement() && reader.LocalName == "FromConnectedAccounts" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
    {
        // Same String collection pattern, filling fromConnectedAccounts.
        while (true)
        {
            if (reader.IsStartElement() && reader.LocalName == "String" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
            {
                string value = reader.ReadString();
                this.fromConnectedAccounts.Add(value);
            }

            if (reader.LocalName == "FromConnectedAccounts" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
            {
                break;
            }

            reader.Read();
        }
    }
    else if (reader.IsStartElement() && reader.LocalName == "HasAttachments" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
    {
        // ReadString returns the element text, such as "true" for a HasAttachments element holding
        // true.
        string value = reader.ReadString();

        // Empty text leaves the field at its default of false rather than passing "" to
        // bool.Parse, which would throw.
        if (value != null && value.Length > 0)
        {
            // bool.Parse ignores case and surrounding whitespace, so " True " gives true. Other
            // text, such as "1", throws FormatException, and parsing stops there.
            this.hasAttachments = bool.Parse(value);
        }
    }
    else if (reader.IsStartElement() && reader.LocalName == "Importance" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
    {
        string value = reader.ReadString();

        if (value != null && value.Length > 0)
        {
            // Mapped through EnumUtil only when text is present; empty text keeps Importance.None.
            this.importance = EnumUtil.ParseImportance(value);
        }
    }
    else if (reader.IsStartElement() && reader.LocalName == "IsApprovalRequest" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
    {
        string value = reader.ReadString();

        if (value != null && value.Length > 0)
        {
            // Same guarded bool.Parse pattern as HasAttachments.
            this.isApprovalRequest = bool.Parse(value);
        }
    }
    else if (reader.IsStartElement() && reader.LocalName == "IsAutomaticForward" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
    {
        string value = reader.ReadString();

        if (value != null && value.Length > 0)
        {
            this.isAutomaticForward = bool.Parse(value);
        }
    }
    else if (reader.IsStartElement() && reader.LocalName == "IsAutomaticReply" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
    {
        string value = reader.ReadString();

        if (value != null && value.Length > 0)
        {
            this.isAutomaticReply = bool.Parse(value);
        }
    }
    else if (reader.IsStartElement() && reader.LocalName == "IsEncrypted" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
    {
        string value = reader.ReadString();

        if (value != null && value.Length > 0)
        {
            this.isEncrypted = bool.Parse(value);
        }
    }
    else if (reader.IsStartElement() && reader.LocalName == "IsMeetingRequest" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
    {
        string value = reader.ReadString();

        if (value != null && value.Length > 0)
        {
            this.isMeetingRequest = bool.Parse(value);
        }
    }
    else if (reader.IsStartElement() && reader.LocalName == "IsMeetingResponse" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
    {
        string value = reader.ReadString();

        if (value != null && value.Length > 0)
        {
            this.isMeetingResponse = bool.Parse(value);
        }
    }
    else if (reader.IsStartElement() && reader.LocalName == "IsNDR" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
    {
        string value = reader.ReadString();

        if (value != null && value.Length > 0)
        {
            this.isNDR = bool.Parse(value);
        }
    }
    else if (reader.IsStartElement() && reader.LocalName == "IsPermissionControlled" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
    {
        string value = reader.ReadString();

        if (value != null && value.Length > 0)
        {
            this.isPermissionControlled = bool.Parse(value);
        }
    }
    else if (reader.IsStartElement() && reader.LocalName == "IsReadReceipt" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
    {
        string value = reader.ReadString();

        if (value != null && value.Length > 0)
        {
            this.isReadReceipt = bool.Parse(value);
        }
    }
    else if (reader.IsStartElement() && reader.LocalName == "IsSigned" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
    {
        string value = reader.ReadString();

        if (value != null && value.Length > 0)
        {
            this.isSigned = bool.Parse(value);
        }
    }
    else if (reader.IsStartElement() && reader.LocalName == "IsVoicemail" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
    {
        // The element matched is IsVoicemail, while the field is isVoiceMail. ToXml writes the
        // same IsVoicemail spelling back.
        string value = reader.ReadString();

        if (value != null && value.Length > 0)
        {
            this.isVoiceMail = bool.Parse(value);
        }
    }
    else if (reader.IsStartElement() && reader.LocalName == "ItemClasses" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
    {
        // Same String collection pattern, filling itemClasses.
        while (true)
        {
            if (reader.IsStartElement() && reader.LocalName == "String" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
            {
                string value = reader.ReadString();
                this.itemClasses.Add(value);
            }

            if (reader.LocalName == "ItemClasses" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
            {
                break;
            }

            reader.Read();
        }
    }
    else if (reader.IsStartElement() && reader.LocalName == "MessageClassifications" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
    {
        // Same String collection pattern, filling messageClassifications.
        while (true)
        {
            if (reader.IsStartElement() && reader.LocalName == "String" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
            {
                string value = reader.ReadString();
                this.messageClassifications.Add(value);
            }

            if (reader.LocalName == "MessageClassifications" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
            {
                break;
            }

            reader.Read();
        }
    }
    else if (reader.IsStartElement() && reader.LocalName == "NotSentToMe" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
    {
        string value = reader.ReadString();

        if (value != null && value.Length > 0)
        {
            // Guarded bool.Parse. A self-closing NotSentToMe gives empty text and leaves false.
            this.notSentToMe = bool.Parse(value);
        }
    }
    else if (reader.IsStartElement() && reader.LocalName == "SentCcMe" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
    {
        string value = reader.ReadString();

        if (value != null && value.Length > 0)
        {
            this.sentCcMe = bool.Parse(value);
        }
    }
    else if (reader.IsStartElement() && reader.LocalName == "SentOnlyToMe" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
    {
        string value = reader.ReadString();

        if (value != null && value.Length > 0)
        {
            this.sentOnlyToMe = bool.Parse(value);
        }
    }
    else if (reader.IsStartElement() && reader.LocalName == "SentToAddresses" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
    {
        // Same Address collection pattern as FromAddresses, filling sentToAddresses through the
        // Mailbox constructor.
        while (true)
        {
            if (reader.IsStartElement() && reader.LocalName == "Address" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
            {
                Mailbox item = new Mailbox(reader, "Address");
                this.sentToAddresses.Add(item);
            }

            if (reader.LocalName == "SentToAddresses" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
            {
                break;
            }

            reader.Read();
        }
    }
    else if (reader.IsStartElement() && reader.LocalName == "SentToMe" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
    {
        string value = reader.ReadString();

        if (value != null && value.Length > 0)
        {
            this.sentToMe = bool.Parse(value);
        }
    }
    else if (reader.IsStartElement() && reader.LocalName == "SentToOrCcMe" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
    {
        string value = reader.ReadString();

        if (value != null && value.Length > 0)
        {
            this.sentToOrCcMe = bool.Parse(value);
        }
    }
    else if (reader.IsStartElement() && reader.LocalName == "Sensitivity" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
    {
        string value = reader.ReadString();

        if (value != null && value.Length > 0)
        {
            // Empty text keeps Sensitivity.None; otherwise EnumUtil maps the text to the enum.
            this.sensitivity = EnumUtil.ParseSensitivity(value);
        }
    }
    else if (reader.IsStartElement() && reader.LocalName == "WithinDateRange" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
    {
        // RulePredicateDateRange reads its own element from the reader. A second WithinDateRange
        // replaces the first.
        this.withinDateRange = new RulePredicateDateRange(reader);
    }
    else if (reader.IsStartElement() && reader.LocalName == "WithinSizeRange" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
    {
        // Same pattern as WithinDateRange. A second WithinSizeRange replaces the first.
        this.withinSizeRange = new RulePredicateSizeRange(reader);
    }

    // This test runs after the branches and before Read. For a self-closing Conditions, the first
    // pass matches no branch and stops here without moving the reader. Branches end on their own
    // end tags, so they cannot trigger this test.
    if (reader.LocalName == "Conditions" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
    {
        break;
    }

    // Advances one node. After a list branch this moves past the list's end tag; after a scalar
    // ReadString it moves on from where ReadString stopped.
    reader.Read();
}
    }

    /// <summary>
    /// Builds the fragment by string concatenation. The t: prefix carries no namespace declaration
    /// here, so the result is well-formed only inside markup that binds t.
    /// </summary>
    internal string ToXml()
    {
        // The wrapper is always written, so an instance with no conditions still yields an empty
        // Conditions element.
        string xml = "<t:Conditions>";

        // An empty list is left out entirely. A list holding only nulls still writes an empty
        // Categories wrapper, because nulls are dropped inside the loop.
        if (this.categories.Count>0)
        {
            xml = xml + "<t:Categories>";
            // Example: categories ["Red", null, "Blue"] gives two String elements, Red then Blue;
            // the null entry is skipped.
            for (int i = 0; i < this.categories.Count; i++)
            {
                if (this.categories[i] != null)
                {
                    // Each value goes through Util.EncodeEscapeCharacters before being placed
                    // between the String tags.
                    xml = xml + "<t:String>" + Util.EncodeEscapeCharacters(this.categories[i]) + "</t:String>";
                }
            }
            xml = xml + "</t:Categories>";
        }   

        // Same output pattern as Categories: omitted when empty, null entries skipped, values
        // escaped.
        if (this.containsBodyStrings.Count>0)
        {
            xml = xml + "<t:ContainsBodyStrings>";
            for (int i = 0; i < this.containsBodyStrings.Count; i++)
            {
                if (this.containsBodyStrings[i] != null)
                {
                    xml = xml + "<t:String>" + Util.EncodeEscapeCharacters(this.containsBodyStrings[i]) + "</t:String>";
                }
            }
            xml = xml + "</t:ContainsBodyStrings>";
        }  
        
        // Same output pattern for header strings.
        if (this.containsHeaderStrings.Count>0)
        {
            xml = xml + "<t:ContainsHeaderStrings>";
            for (int i = 0; i < this.containsHeaderStrings.Count; i++)
            {
                if (this.containsHeaderStrings[i] != null)
                {
                    xml = xml + "<t:String>" + Util.EncodeEscapeCharacters(this.containsHeaderStrings[i]) + "</t:String>";
                }
            }
            xml = xml + "</t:ContainsHeaderStrings>";
        } 
        
        // Same output pattern for recipient strings.
        if (this.containsRecipientStrings.Count>0)
        {
            xml = xml + "<t:ContainsRecipientStrings>";
            for (int i = 0; i < this.containsRecipientStrings.Count; i++)
            {
                if (this.containsRecipientStrings[i] != null)
                {
                    xml = xml + "<t:String>" + Util.EncodeEscapeCharacters(this.containsRecipientStrings[i]) + "</t:String>";
                }
            }
            xml = xml + "</t:ContainsRecipientStrings>";
        } 
        
        // Same output pattern for sender strings.
        if (this.containsSenderStrings.Count>0)
        {
            xml = xml + "<t:ContainsSenderStrings>";
            for (int i = 0; i < this.containsSenderStrings.Count; i++)
            {
                if (this.containsSenderStrings[i] != null)
                {
                    xml = xml + "<t:String>" + Util.EncodeEscapeCharacters(this.containsSenderStrings[i]) + "</t:String>";
                }
            }
            xml = xml + "</t:ContainsSenderStrings>";
        } 
        
        // Same output pattern for subject-or-body strings.
        if (this.containsSubjectOrBodyStrings.Count>0)
        {
            xml = xml + "<t:ContainsSubjectOrBodyStrings>";
            for (int i = 0; i < this.containsSubjectOrBodyStrings.Count; i++)
            {
                if (this.containsSubjectOrBodyStrings[i] != null)
                {
                    xml = xml + "<t:String>" + Util.EncodeEscapeCharacters(this.containsSubjectOrBodyStrings[i]) + "</t:String>";
                }
            }
            xml = xml + "</t:ContainsSubjectOrBodyStrings>";
        }
        
        // Same output pattern for subject strings.
        if (this.containsSubjectStrings.Count>0)
        {
            xml = xml + "<t:ContainsSubjectStrings>";
            for (int i = 0; i < this.containsSubjectStrings.Count; i++)
            {
                if (this.containsSubjectStrings[i] != null)
                {
                    xml = xml + "<t:String>" + Util.EncodeEscapeCharacters(this.containsSubjectStrings[i]) + "</t:String>";
                }
            }
            xml = xml + "</t:ContainsSubjectStrings>";
        }
        
        // Converts the enum back to its text through EnumUtil; None writes nothing.
        if (this.flaggedForAction != Independentsoft.Exchange.FlaggedForAction.None)
        {
            xml = xml + "<t:FlaggedForAction>" + EnumUtil.ParseFlaggedForAction(this.flaggedForAction) + "</t:FlaggedForAction>";
        }
        
        // Entries here are not null-checked, so every item in fromAddresses must be a Mailbox; a
        // null entry throws NullReferenceException.
        if (this.fromAddresses.Count>0)
        {
            xml = xml + "<t:FromAddresses>";
            for (int i = 0; i < this.fromAddresses.Count; i++)
            {
                // Each Mailbox writes its own t:Address element, including its start and end tags.
                xml = xml + this.fromAddresses[i].ToXml("t:Address");
            }
            xml = xml + "</t:FromAddresses>";
        }
        
        // Same String output pattern for connected accounts.
        if (this.fromConnectedAccounts.Count>0)
        {
            xml = xml + "<t:FromConnectedAccounts>";
            for (int i = 0; i < this.fromConnectedAccounts.Count; i++)
            {
                if (this.fromConnectedAccounts[i] != null)
                {
                    xml = xml + "<t:String>" + Util.EncodeEscapeCharacters(this.fromConnectedAccounts[i]) + "</t:String>";
                }
            }
            xml = xml + "</t:FromConnectedAccounts>";
        }  
        
        // Writes the literal true. A false value produces no element.
        if (this.hasAttachments)
        {
            xml = xml + "<t:HasAttachments>true</t:HasAttachments>";
        }
        
        // Importance.None is skipped; any other value is written as text from EnumUtil.
        if (this.importance != Importance.None)
        {
            xml = xml + "<t:Importance>" + EnumUtil.ParseImportance(this.importance) + "</t:Importance>";
        }
        
        // Flags from here through IsVoicemail follow the same rule: written as true when set,
        // omitted otherwise.
        if (this.isApprovalRequest)
        {
            xml = xml + "<t:IsApprovalRequest>true</t:IsApprovalRequest>";
        }
        
        if (this.isAutomaticForward)
        {
            xml = xml + "<t:IsAutomaticForward>true</t:IsAutomaticForward>";
        }
        
        if (this.isAutomaticReply)
        {
            xml = xml + "<t:IsAutomaticReply>true</t:IsAutomaticReply>";
        }
        
        if (this.isEncrypted)
        {
            xml = xml + "<t:IsEncrypted>true</t:IsEncrypted>";
        }
        
        if (this.isMeetingRequest)
        {
            xml = xml + "<t:IsMeetingRequest>true</t:IsMeetingRequest>";
        }
        
        if (this.isMeetingResponse)
        {
            xml = xml + "<t:IsMeetingResponse>true</t:IsMeetingResponse>";
        }
        
        if (this.isNDR)
        {
            xml = xml + "<t:IsNDR>true</t:IsNDR>";
        }
        
        if (this.isPermissionControlled)
        {
            xml = xml + "<t:IsPermissionControlled>true</t:IsPermissionControlled>";
        }
        
        if (this.isReadReceipt)
        {
            xml = xml + "<t:IsReadReceipt>true</t:IsReadReceipt>";
        }
        
        if (this.isSigned)
        {
            xml = xml + "<t:IsSigned>true</t:IsSigned>";
        }
        
        if (this.isVoiceMail)
        {
            // Written with the IsVoicemail spelling, matching what Parse reads.
            xml = xml + "<t:IsVoicemail>true</t:IsVoicemail>";
        }

        // Same String output pattern for item classes.
        if (this.itemClasses.Count>0)
        {
            xml = xml + "<t:ItemClasses>";
            for (int i = 0; i < this.itemClasses.Count; i++)
            {
                if (this.itemClasses[i] != null)
                {
                    xml = xml + "<t:String>" + Util.EncodeEscapeCharacters(this.itemClasses[i]) + "</t:String>";
                }
            }
            xml = xml + "</t:ItemClasses>";
        }

        // Same String output pattern for message classifications.
        if (this.messageClassifications.Count>0)
        {
            xml = xml + "<t:MessageClassifications>";
            for (int i = 0; i < this.messageClassifications.Count; i++)
            {
                if (this.messageClassifications[i] != null)
                {
                    xml = xml + "<t:String>" + Util.EncodeEscapeCharacters(this.messageClassifications[i]) + "</t:String>";
                }
            }
            xml = xml + "</t:MessageClassifications>";
        }

        // Each of the recipient flags that follow is written only when true.
        if (this.notSentToMe)
        {
            xml = xml + "<t:NotSentToMe>true</t:NotSentToMe>";
        }

        if (this.sentCcMe)
        {
            xml = xml + "<t:SentCcMe>true</t:SentCcMe>";
        }

        if (this.sentOnlyToMe)
        {
            xml = xml + "<t:SentOnlyToMe>true</t:SentOnlyToMe>";
        }        
        
        // Same Mailbox output pattern as FromAddresses; null entries throw here too.
        if (this.sentToAddresses.Count>0)
        {
            xml = xml + "<t:SentToAddresses>";
            for (int i = 0; i < this.sentToAddresses.Count; i++)
            {
                xml = xml + this.sentToAddresses[i].ToXml("t:Address");
            }
            xml = xml + "</t:SentToAddresses>";
        }
        
        if (this.sentToMe)
        {
            xml = xml + "<t:SentToMe>true</t:SentToMe>";
        }

        if (this.sentToOrCcMe)
        {
            xml = xml + "<t:SentToOrCcMe>true</t:SentToOrCcMe>";
        }

        // Sensitivity.None is skipped; any other value is written as text from EnumUtil.
        if (this.sensitivity != Sensitivity.None)
        {
            xml = xml + "<t:Sensitivity>" + EnumUtil.ParseSensitivity(this.sensitivity) + "</t:Sensitivity>";
        }

        // A non-null range writes its own element through RulePredicateDateRange.ToXml, including
        // the start and end tags.
        if (this.withinDateRange != null)
        {
            xml = xml + this.withinDateRange.ToXml();
        }

        // Same as the date range, using RulePredicateSizeRange.ToXml.
        if (this.withinSizeRange != null)
        {
            xml = xml + this.withinSizeRange.ToXml();
        }

       xml = xml + "</t:Conditions>";
        
       return xml;
    }

    /// <summary>
    /// Returns the live list. Adding or removing items changes what ToXml writes, and there is no
    /// setter to replace the list.
    /// </summary>
    public System.Collections.Generic.IList<string> Categories 
    { 
        get 
        {
            return categories;
        } 
    }  
    
    /// <summary>
    /// Live list of body strings; changes to it appear in the next ToXml.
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
    /// Setting None removes the flag condition from the XML.
    /// </summary>
    public FlaggedForAction FlaggedForAction 
    { 
        get 
        {
            return flaggedForAction;
        } 
        set 
        {
            this.flaggedForAction = value;
        } 
    } 
    
    /// <summary>
    /// Live list of Mailbox senders. Items added must not be null, because ToXml calls ToXml on
    /// each one.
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
    /// Setting false removes the HasAttachments element from the output, since only true is
    /// written.
    /// </summary>
    public bool HasAttachments 
    { 
        get 
        {
            return hasAttachments;
        } 
        set 
        {
            this.hasAttachments = value;
        } 
    }

    /// <summary>
    /// Setting Importance.None removes the importance condition.
    /// </summary>
    public Importance Importance 
    { 
        get 
        {
            return importance;
        } 
        set 
        {
            this.importance = value;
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
            this.isApprovalRequest = value;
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
            this.isAutomaticForward = value;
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
            this.isAutomaticReply = value;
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
            this.isEncrypted = value;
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
            this.isMeetingRequest = value;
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
            this.isMeetingResponse = value;
        } 
    } 
    
    public bool IsNDR 
    { 
        get 
        {
            return isNDR;
        } 
        set 
        {
            this.isNDR = value;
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
            this.isPermissionControlled = value;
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
            this.isReadReceipt = value;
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
            this.isSigned = value;
        } 
    } 
    
    /// <summary>
    /// Maps to the IsVoicemail element in both directions.
    /// </summary>
    public bool IsVoiceMail 
    { 
        get 
        {
            return isVoiceMail;
        } 
        set 
        {
            this.isVoiceMail = value;
        } 
    } 
    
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
    
    public bool NotSentToMe 
    { 
        get 
        {
            return notSentToMe;
        } 
        set 
        {
            this.notSentToMe = value;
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
            this.sentCcMe = value;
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
            this.sentOnlyToMe = value;
        } 
    }
    
    /// <summary>
    /// Live list of Mailbox recipients; the same non-null rule as FromAddresses applies.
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
            this.sentToMe = value;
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
            this.sentToOrCcMe = value;
        } 
    } 
    
    /// <summary>
    /// Setting Sensitivity.None removes the sensitivity condition.
    /// </summary>
    public Sensitivity Sensitivity 
    { 
        get 
        {
            return sensitivity;
        } 
        set 
        {
            this.sensitivity = value;
        } 
    } 
    
    /// <summary>
    /// Assigning null clears the date range, and ToXml then omits it.
    /// </summary>
    public RulePredicateDateRange WithinDateRange 
    { 
        get 
        {
            return withinDateRange;
        } 
         set 
        {
            this.withinDateRange = value;
        } 
    } 
    
    /// <summary>
    /// Assigning null clears the size range, and ToXml then omits it.
    /// </summary>
    public RulePredicateSizeRange WithinSizeRange 
    { 
        get 
        {
            return withinSizeRange;
        } 
        set 
        {
            this.withinSizeRange = value;
        } 
    }  
}
}
