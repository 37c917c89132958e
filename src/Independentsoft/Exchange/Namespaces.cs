/*
 * The EWS namespace URIs and SOAP element names, under each of the spellings the readers and
 * writers of this library use.
 */
namespace Independentsoft.Exchange
{
    /// <summary>
    /// Each URI is spelled out only once, here. The alias fields below and the other classes refer
    /// back to these constants, so editing a URI here changes every spelling of it.
    /// </summary>
    internal static class Namespace
    {
        internal const string Types = "http://schemas.microsoft.com/exchange/services/2006/types";
        /// <summary>
        /// TYPE and XMLNS_T are only other names for Types. All three compare equal, so a name test
        /// against any of them gives the same answer.
        /// </summary>
        internal const string TYPE = Types;
        internal const string XMLNS_T = Types;
        internal const string Messages = "http://schemas.microsoft.com/exchange/services/2006/messages";
        internal const string MESSAGE = Messages;
        internal const string XMLNS_M = Messages;
        /// <summary>
        /// Errors has no alias in Constants, WebServiceNamespace or Name, so it is reached only
        /// through this class.
        /// </summary>
        internal const string Errors = "http://schemas.microsoft.com/exchange/services/2006/errors";
        /// <summary>
        /// This is the SOAP 1.1 envelope namespace. It has no alias in the other classes.
        /// </summary>
        internal const string XMLNS_SOAP = "http://schemas.xmlsoap.org/soap/envelope/";
    }

    /// <summary>
    /// Constants, WebServiceNamespace and Name each expose only the types and messages URIs. They
    /// copy them from Namespace rather than holding their own strings.
    /// </summary>
    internal static class Constants
    {
        internal const string TypesNamespace = Namespace.Types;
        internal const string MessagesNamespace = Namespace.Messages;
    }

    internal static class WebServiceNamespace
    {
        internal const string Types = Namespace.Types;
        internal const string Messages = Namespace.Messages;
    }

    internal static class Name
    {
        internal const string TYPE_NAMESPACE = Namespace.Types;
        internal const string MESSAGE_NAMESPACE = Namespace.Messages;
    }

    /// <summary>
    /// Local names of SOAP elements and attributes, as the server writes them. A *_RESPONSE_ELEMENT
    /// names the element that carries ResponseClass: the response message inside ResponseMessages
    /// where EWS wraps one (GetUserConfiguration, GetServerTimeZones), else the response itself.
    /// </summary>
    internal static class Soap
    {
        /// <summary>
        /// An _ATTRIBUTE suffix marks a name that is read as an attribute on an element. An
        /// _ELEMENT suffix marks a child element.
        /// </summary>
        internal const string CHANGE_KEY_ATTRIBUTE = "ChangeKey";
        internal const string DESCRIPTIVE_LINK_KEY_ELEMENT = "DescriptiveLinkKey";
        internal const string ENCRYPTED_SHARED_FOLDER_DATA_COLLECTION_ELEMENT = "EncryptedSharedFolderDataCollection";
        internal const string ENCRYPTED_SHARED_FOLDER_DATA_ELEMENT = "EncryptedSharedFolderData";
        internal const string GET_SEARCHABLE_MAILBOXES_RESPONSE_ELEMENT = "GetSearchableMailboxesResponse";
        internal const string GET_SERVER_TIME_ZONES_RESPONSE_ELEMENT = "GetServerTimeZonesResponseMessage";
        internal const string GET_SHARING_FOLDER_RESPONSE_ELEMENT = "GetSharingFolderResponse";
        internal const string GET_SHARING_METADATA_RESPONSE_ELEMENT = "GetSharingMetadataResponse";
        internal const string GET_USER_CONFIGURATION_RESPONSE_ELEMENT = "GetUserConfigurationResponseMessage";
        internal const string GET_USER_PHOTO_RESPONSE_ELEMENT = "GetUserPhotoResponse";
        internal const string GET_USER_RETENTION_POLICY_TAGS_RESPONSE_ELEMENT = "GetUserRetentionPolicyTagsResponse";
        internal const string HAS_CHANGED_ELEMENT = "HasChanged";
        internal const string ID_ATTRIBUTE = "Id";
        internal const string INBOX_RULES_ELEMENT = "InboxRules";
        internal const string INVALID_RECIPIENTS_ELEMENT = "InvalidRecipients";
        internal const string INVALID_RECIPIENT_ELEMENT = "InvalidRecipient";
        internal const string MESSAGE_TEXT_ELEMENT = "MessageText";
        internal const string MESSAGE_XML_ELEMENT = "MessageXml";
        internal const string OUTLOOK_RULE_BLOB_EXISTS_ELEMENT = "OutlookRuleBlobExists";
        internal const string PICTURE_DATA_ELEMENT = "PictureData";
        /// <summary>
        /// ResponseClass is an attribute, while ResponseCode just below is a child element, so the
        /// two are read in different ways.
        /// </summary>
        internal const string RESPONSE_CLASS_ATTRIBUTE = "ResponseClass";
        internal const string RESPONSE_CODE_ELEMENT = "ResponseCode";
        internal const string RETENTION_POLICY_TAGS_ELEMENT = "RetentionPolicyTags";
        internal const string RETENTION_POLICY_TAG_ELEMENT = "RetentionPolicyTag";
        internal const string RULE_ELEMENT = "Rule";
        internal const string SEARCHABLE_MAILBOXES_ELEMENT = "SearchableMailboxes";
        internal const string SEARCHABLE_MAILBOX_ELEMENT = "SearchableMailbox";
        internal const string SERVER_VERSION_INFO_ELEMENT = "ServerVersionInfo";
        internal const string SHARING_FOLDER_ID_ELEMENT = "SharingFolderId";
        internal const string TIME_ZONE_DEFINITIONS_ELEMENT = "TimeZoneDefinitions";
        internal const string TIME_ZONE_DEFINITION_ELEMENT = "TimeZoneDefinition";
        internal const string USER_CONFIGURATION_ELEMENT = "UserConfiguration";
    }
}
