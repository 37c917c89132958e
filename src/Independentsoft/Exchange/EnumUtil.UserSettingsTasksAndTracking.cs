/*
 * Converts between enumeration values for Autodiscover and for Exchange items (tasks, identifier
 * formats, notification events, meeting replies, message tracking, distribution list members) and
 * their exact text names. Each method is a chain of equality tests that returns on the first match
 * and ends in one fixed fallback, so none of them throws and every input, including null or
 * unknown text, yields some result. The string-to-enum methods use the C# string == operator,
 * which is ordinal and case sensitive, so "completed" or " Completed" fall through to the
 * fallback. Most types have a pair of overloads that mirror each other, so text for a listed value
 * read with one and written back with the other comes out unchanged. The methods share no state
 * and can be called in any order.
 */
namespace Independentsoft.Exchange
{
    public partial class EnumUtil
    {
        /// <summary>
        /// Maps an Autodiscover user setting to its text name by walking 97 explicit comparisons in
        /// order and returning at the first match. The cost grows with a value's position:
        /// ActiveDirectoryServer needs one test, MapiHttpEnabled needs all 97, and an unmatched
        /// value runs through every test before reaching the final return. There is only this
        /// enum-to-string direction for user settings.
        /// </summary>
        internal static string ParseUserSettingName(Autodiscover.UserSettingName name)
        {
            // Enum comparisons are plain integer tests, so the order of the branches changes only
            // how many tests run, not which string comes back, as long as each member has a single
            // branch.
            if (name == Autodiscover.UserSettingName.ActiveDirectoryServer)
            {
                return "ActiveDirectoryServer";
            }
            else if (name == Autodiscover.UserSettingName.AlternateMailboxes)
            {
                return "AlternateMailboxes";
            }
            else if (name == Autodiscover.UserSettingName.CasVersion)
            {
                return "CasVersion";
            }
            else if (name == Autodiscover.UserSettingName.CrossOrganizationSharingEnabled)
            {
                return "CrossOrganizationSharingEnabled";
            }
            else if (name == Autodiscover.UserSettingName.EcpDeliveryReportUrlFragment)
            {
                // The Ecp...UrlFragment names and the Internal and External Ecp URL names below
                // are separate members, each with its own branch and its own string; none is
                // derived from another.
                return "EcpDeliveryReportUrlFragment";
            }
            else if (name == Autodiscover.UserSettingName.EcpEmailSubscriptionsUrlFragment)
            {
                return "EcpEmailSubscriptionsUrlFragment";
            }
            else if (name == Autodiscover.UserSettingName.EcpTextMessagingUrlFragment)
            {
                return "EcpTextMessagingUrlFragment";
            }
            else if (name == Autodiscover.UserSettingName.EcpVoicemailUrlFragment)
            {
                return "EcpVoicemailUrlFragment";
            }
            else if (name == Autodiscover.UserSettingName.EwsSupportedSchemas)
            {
                return "EwsSupportedSchemas";
            }
            else if (name == Autodiscover.UserSettingName.ExternalEcpDeliveryReportUrl)
            {
                // Internal and External variants of one setting are distinct members, so a setting
                // added later needs a branch for each variant or that variant falls through to the
                // final return.
                return "ExternalEcpDeliveryReportUrl";
            }
            else if (name == Autodiscover.UserSettingName.ExternalEcpEmailSubscriptionsUrl)
            {
                return "ExternalEcpEmailSubscriptionsUrl";
            }
            else if (name == Autodiscover.UserSettingName.ExternalEcpTextMessagingUrl)
            {
                return "ExternalEcpTextMessagingUrl";
            }
            else if (name == Autodiscover.UserSettingName.ExternalEcpUrl)
            {
                return "ExternalEcpUrl";
            }
            else if (name == Autodiscover.UserSettingName.ExternalEcpVoicemailUrl)
            {
                return "ExternalEcpVoicemailUrl";
            }
            else if (name == Autodiscover.UserSettingName.ExternalEwsUrl)
            {
                return "ExternalEwsUrl";
            }
            else if (name == Autodiscover.UserSettingName.ExternalImap4Connections)
            {
                return "ExternalImap4Connections";
            }
            else if (name == Autodiscover.UserSettingName.ExternalMailboxServer)
            {
                return "ExternalMailboxServer";
            }
            else if (name == Autodiscover.UserSettingName.ExternalMailboxServerAuthenticationMethods)
            {
                return "ExternalMailboxServerAuthenticationMethods";
            }
            else if (name == Autodiscover.UserSettingName.ExternalMailboxServerRequiresSSL)
            {
                return "ExternalMailboxServerRequiresSSL";
            }
            else if (name == Autodiscover.UserSettingName.ExternalOABUrl)
            {
                return "ExternalOABUrl";
            }
            else if (name == Autodiscover.UserSettingName.ExternalPop3Connections)
            {
                return "ExternalPop3Connections";
            }
            else if (name == Autodiscover.UserSettingName.ExternalSmtpConnections)
            {
                return "ExternalSmtpConnections";
            }
            else if (name == Autodiscover.UserSettingName.ExternalUMUrl)
            {
                return "ExternalUMUrl";
            }
            else if (name == Autodiscover.UserSettingName.ExternalWebClientUrls)
            {
                return "ExternalWebClientUrls";
            }
            else if (name == Autodiscover.UserSettingName.InternalEcpDeliveryReportUrl)
            {
                return "InternalEcpDeliveryReportUrl";
            }
            else if (name == Autodiscover.UserSettingName.InternalEcpEmailSubscriptionsUrl)
            {
                return "InternalEcpEmailSubscriptionsUrl";
            }
            else if (name == Autodiscover.UserSettingName.InternalEcpTextMessagingUrl)
            {
                return "InternalEcpTextMessagingUrl";
            }
            else if (name == Autodiscover.UserSettingName.InternalEcpUrl)
            {
                return "InternalEcpUrl";
            }
            else if (name == Autodiscover.UserSettingName.InternalEcpVoicemailUrl)
            {
                return "InternalEcpVoicemailUrl";
            }
            else if (name == Autodiscover.UserSettingName.InternalEwsUrl)
            {
                return "InternalEwsUrl";
            }
            else if (name == Autodiscover.UserSettingName.InternalImap4Connections)
            {
                return "InternalImap4Connections";
            }
            else if (name == Autodiscover.UserSettingName.InternalMailboxServer)
            {
                return "InternalMailboxServer";
            }
            else if (name == Autodiscover.UserSettingName.InternalMailboxServerDN)
            {
                // InternalMailboxServerDN and MailboxDN each have their own branch; neither shares
                // the UserDN text returned at the end.
                return "InternalMailboxServerDN";
            }
            else if (name == Autodiscover.UserSettingName.InternalOABUrl)
            {
                return "InternalOABUrl";
            }
            else if (name == Autodiscover.UserSettingName.InternalPop3Connections)
            {
                return "InternalPop3Connections";
            }
            else if (name == Autodiscover.UserSettingName.InternalRpcClientServer)
            {
                return "InternalRpcClientServer";
            }
            else if (name == Autodiscover.UserSettingName.InternalSmtpConnections)
            {
                return "InternalSmtpConnections";
            }
            else if (name == Autodiscover.UserSettingName.InternalUMUrl)
            {
                return "InternalUMUrl";
            }
            else if (name == Autodiscover.UserSettingName.InternalWebClientUrls)
            {
                return "InternalWebClientUrls";
            }
            else if (name == Autodiscover.UserSettingName.MailboxDN)
            {
                return "MailboxDN";
            }
            else if (name == Autodiscover.UserSettingName.PublicFolderServer)
            {
                return "PublicFolderServer";
            }
            else if (name == Autodiscover.UserSettingName.UserDeploymentId)
            {
                return "UserDeploymentId";
            }
            else if (name == Autodiscover.UserSettingName.UserDisplayName)
            {
                return "UserDisplayName";
            }
            else if (name == Autodiscover.UserSettingName.InternalEcpRetentionPolicyTagsUrl)
            {
                // Up to the branch above, the chain runs in alphabetical order; from here on the
                // members follow no such order, which has no effect on the result because each
                // test is an exact enum comparison.
                return "InternalEcpRetentionPolicyTagsUrl";
            }
            else if (name == Autodiscover.UserSettingName.InternalEcpPublishingUrl)
            {
                return "InternalEcpPublishingUrl";
            }
            else if (name == Autodiscover.UserSettingName.InternalEcpPhotoUrl)
            {
                return "InternalEcpPhotoUrl";
            }
            else if (name == Autodiscover.UserSettingName.InternalEcpConnectUrl)
            {
                return "InternalEcpConnectUrl";
            }
            else if (name == Autodiscover.UserSettingName.InternalEcpTeamMailboxUrl)
            {
                return "InternalEcpTeamMailboxUrl";
            }
            else if (name == Autodiscover.UserSettingName.InternalEcpTeamMailboxCreatingUrl)
            {
                return "InternalEcpTeamMailboxCreatingUrl";
            }
            else if (name == Autodiscover.UserSettingName.InternalEcpTeamMailboxEditingUrl)
            {
                return "InternalEcpTeamMailboxEditingUrl";
            }
            else if (name == Autodiscover.UserSettingName.InternalEcpTeamMailboxHidingUrl)
            {
                return "InternalEcpTeamMailboxHidingUrl";
            }
            else if (name == Autodiscover.UserSettingName.InternalEcpExtensionInstallationUrl)
            {
                return "InternalEcpExtensionInstallationUrl";
            }
            else if (name == Autodiscover.UserSettingName.InternalEmwsUrl)
            {
                return "InternalEmwsUrl";
            }
            else if (name == Autodiscover.UserSettingName.InternalPhotosUrl)
            {
                return "InternalPhotosUrl";
            }
            else if (name == Autodiscover.UserSettingName.EcpRetentionPolicyTagsUrlFragment)
            {
                return "EcpRetentionPolicyTagsUrlFragment";
            }
            else if (name == Autodiscover.UserSettingName.EcpPublishingUrlFragment)
            {
                return "EcpPublishingUrlFragment";
            }
            else if (name == Autodiscover.UserSettingName.EcpPhotoUrlFragment)
            {
                return "EcpPhotoUrlFragment";
            }
            else if (name == Autodiscover.UserSettingName.EcpConnectUrlFragment)
            {
                return "EcpConnectUrlFragment";
            }
            else if (name == Autodiscover.UserSettingName.EcpTeamMailboxUrlFragment)
            {
                return "EcpTeamMailboxUrlFragment";
            }
            else if (name == Autodiscover.UserSettingName.EcpTeamMailboxCreatingUrlFragment)
            {
                return "EcpTeamMailboxCreatingUrlFragment";
            }
            else if (name == Autodiscover.UserSettingName.EcpTeamMailboxEditingUrlFragment)
            {
                return "EcpTeamMailboxEditingUrlFragment";
            }
            else if (name == Autodiscover.UserSettingName.EcpExtensionInstallationUrlFragment)
            {
                return "EcpExtensionInstallationUrlFragment";
            }
            else if (name == Autodiscover.UserSettingName.ExternalEcpRetentionPolicyTagsUrl)
            {
                return "ExternalEcpRetentionPolicyTagsUrl";
            }
            else if (name == Autodiscover.UserSettingName.ExternalEcpPublishingUrl)
            {
                return "ExternalEcpPublishingUrl";
            }
            else if (name == Autodiscover.UserSettingName.ExternalEcpPhotoUrl)
            {
                return "ExternalEcpPhotoUrl";
            }
            else if (name == Autodiscover.UserSettingName.ExternalEcpConnectUrl)
            {
                return "ExternalEcpConnectUrl";
            }
            else if (name == Autodiscover.UserSettingName.ExternalEcpTeamMailboxUrl)
            {
                return "ExternalEcpTeamMailboxUrl";
            }
            else if (name == Autodiscover.UserSettingName.ExternalEcpTeamMailboxCreatingUrl)
            {
                return "ExternalEcpTeamMailboxCreatingUrl";
            }
            else if (name == Autodiscover.UserSettingName.ExternalEcpTeamMailboxEditingUrl)
            {
                return "ExternalEcpTeamMailboxEditingUrl";
            }
            else if (name == Autodiscover.UserSettingName.ExternalEcpTeamMailboxHidingUrl)
            {
                return "ExternalEcpTeamMailboxHidingUrl";
            }
            else if (name == Autodiscover.UserSettingName.ExternalEcpExtensionInstallationUrl)
            {
                return "ExternalEcpExtensionInstallationUrl";
            }
            else if (name == Autodiscover.UserSettingName.ExternalEmwsUrl)
            {
                return "ExternalEmwsUrl";
            }
            else if (name == Autodiscover.UserSettingName.ExternalPhotosUrl)
            {
                return "ExternalPhotosUrl";
            }
            else if (name == Autodiscover.UserSettingName.InternalServerExclusiveConnect)
            {
                // InternalServerExclusiveConnect here and ExternalServerExclusiveConnect further
                // down are separate branches, so a change to one name's text leaves the other
                // untouched.
                return "InternalServerExclusiveConnect";
            }
            else if (name == Autodiscover.UserSettingName.ExternalEwsVersion)
            {
                return "ExternalEwsVersion";
            }
            else if (name == Autodiscover.UserSettingName.MobileMailboxPolicy)
            {
                return "MobileMailboxPolicy";
            }
            else if (name == Autodiscover.UserSettingName.DocumentSharingLocations)
            {
                return "DocumentSharingLocations";
            }
            else if (name == Autodiscover.UserSettingName.UserMSOnline)
            {
                return "UserMSOnline";
            }
            else if (name == Autodiscover.UserSettingName.InternalMailboxServerAuthenticationMethods)
            {
                return "InternalMailboxServerAuthenticationMethods";
            }
            else if (name == Autodiscover.UserSettingName.MailboxVersion)
            {
                return "MailboxVersion";
            }
            else if (name == Autodiscover.UserSettingName.SPMySiteHostUrl)
            {
                // The returned text ends in URL in capitals while the member name ends in Url, so
                // calling ToString() on the enum value would give a different string; keep this
                // exact spelling if the branch is edited.
                return "SPMySiteHostURL";
            }
            else if (name == Autodiscover.UserSettingName.SiteMailboxCreationUrl)
            {
                // Same casing difference as the branch above: the member ends in Url, the returned
                // text in URL.
                return "SiteMailboxCreationURL";
            }
            else if (name == Autodiscover.UserSettingName.InternalRpcHttpServer)
            {
                return "InternalRpcHttpServer";
            }
            else if (name == Autodiscover.UserSettingName.InternalRpcHttpConnectivityRequiresSsl)
            {
                return "InternalRpcHttpConnectivityRequiresSsl";
            }
            else if (name == Autodiscover.UserSettingName.InternalRpcHttpAuthenticationMethod)
            {
                return "InternalRpcHttpAuthenticationMethod";
            }
            else if (name == Autodiscover.UserSettingName.ExternalServerExclusiveConnect)
            {
                return "ExternalServerExclusiveConnect";
            }
            else if (name == Autodiscover.UserSettingName.ExchangeRpcUrl)
            {
                return "ExchangeRpcUrl";
            }
            else if (name == Autodiscover.UserSettingName.ShowGalAsDefaultView)
            {
                return "ShowGalAsDefaultView";
            }
            else if (name == Autodiscover.UserSettingName.AutoDiscoverSMTPAddress)
            {
                return "AutoDiscoverSMTPAddress";
            }
            else if (name == Autodiscover.UserSettingName.InteropExternalEwsUrl)
            {
                // InteropExternalEwsUrl and InteropExternalEwsVersion are separate members from
                // ExternalEwsUrl and ExternalEwsVersion and need their own branches and strings.
                return "InteropExternalEwsUrl";
            }
            else if (name == Autodiscover.UserSettingName.InteropExternalEwsVersion)
            {
                return "InteropExternalEwsVersion";
            }
            else if (name == Autodiscover.UserSettingName.PublicFolderInformation)
            {
                return "PublicFolderInformation";
            }
            else if (name == Autodiscover.UserSettingName.RedirectUrl)
            {
                return "RedirectUrl";
            }
            else if (name == Autodiscover.UserSettingName.EwsPartnerUrl)
            {
                return "EwsPartnerUrl";
            }
            else if (name == Autodiscover.UserSettingName.CertPrincipalName)
            {
                return "CertPrincipalName";
            }
            else if (name == Autodiscover.UserSettingName.GroupingInformation)
            {
                return "GroupingInformation";
            }
            else if (name == Autodiscover.UserSettingName.MapiHttpEnabled)
            {
                return "MapiHttpEnabled";
            }

            // Every value without a branch above ends here and is named UserDN; for instance a
            // value cast from an integer that matches no listed member fails all 97 tests and
            // comes out as UserDN. A setting added to the enum without its own branch would
            // therefore also be reported as UserDN rather than by its own name.
            return "UserDN";
        }

        /// <summary>
        /// Reads an Autodiscover error code from its text form; this method and its overload below
        /// are public, unlike the others here. Matching is exact and case sensitive, and a null
        /// argument simply matches nothing because string == does not throw on null. No two code
        /// texts are equal, so the order of the eleven tests affects only speed.
        /// </summary>
        public static Autodiscover.ErrorCode ParseErrorCode(string code)
        {
            // Matching NoError here gives the same value the fallback would, only without walking
            // the other ten tests.
            if (code == "NoError")
            {
                return Autodiscover.ErrorCode.NoError;
            }
            else if (code == "RedirectAddress")
            {
                // RedirectAddress and RedirectUrl are both recognized as distinct codes; which one
                // is returned depends only on the exact text.
                return Autodiscover.ErrorCode.RedirectAddress;
            }
            else if (code == "RedirectUrl")
            {
                return Autodiscover.ErrorCode.RedirectUrl;
            }
            else if (code == "InvalidUser")
            {
                return Autodiscover.ErrorCode.InvalidUser;
            }
            else if (code == "InvalidRequest")
            {
                return Autodiscover.ErrorCode.InvalidRequest;
            }
            else if (code == "InvalidSetting")
            {
                return Autodiscover.ErrorCode.InvalidSetting;
            }
            else if (code == "SettingIsNotAvailable")
            {
                return Autodiscover.ErrorCode.SettingIsNotAvailable;
            }
            else if (code == "ServerBusy")
            {
                return Autodiscover.ErrorCode.ServerBusy;
            }
            else if (code == "InvalidDomain")
            {
                return Autodiscover.ErrorCode.InvalidDomain;
            }
            else if (code == "NotFederated")
            {
                return Autodiscover.ErrorCode.NotFederated;
            }
            else if (code == "InternalServerError")
            {
                return Autodiscover.ErrorCode.InternalServerError;
            }

            // Unknown, misspelled, empty or null text also yields NoError, so a NoError result
            // does not by itself show that the text was NoError. Example: "ServerBusy " with a
            // trailing space fails every test and returns NoError rather than ServerBusy.
            return Autodiscover.ErrorCode.NoError;
        }

        /// <summary>
        /// Writes an Autodiscover error code as text; the argument type picks this overload over
        /// the string one above. For each of the eleven listed codes, the text produced here is
        /// read back by the method above as the same code.
        /// </summary>
        public static string ParseErrorCode(Autodiscover.ErrorCode code)
        {
            if (code == Autodiscover.ErrorCode.NoError)
            {
                return "NoError";
            }
            else if (code == Autodiscover.ErrorCode.RedirectAddress)
            {
                return "RedirectAddress";
            }
            else if (code == Autodiscover.ErrorCode.RedirectUrl)
            {
                return "RedirectUrl";
            }
            else if (code == Autodiscover.ErrorCode.InvalidUser)
            {
                return "InvalidUser";
            }
            else if (code == Autodiscover.ErrorCode.InvalidRequest)
            {
                return "InvalidRequest";
            }
            else if (code == Autodiscover.ErrorCode.InvalidSetting)
            {
                return "InvalidSetting";
            }
            else if (code == Autodiscover.ErrorCode.SettingIsNotAvailable)
            {
                return "SettingIsNotAvailable";
            }
            else if (code == Autodiscover.ErrorCode.ServerBusy)
            {
                return "ServerBusy";
            }
            else if (code == Autodiscover.ErrorCode.InvalidDomain)
            {
                return "InvalidDomain";
            }
            else if (code == Autodiscover.ErrorCode.NotFederated)
            {
                return "NotFederated";
            }
            else if (code == Autodiscover.ErrorCode.InternalServerError)
            {
                return "InternalServerError";
            }

            // A value that matches none of the eleven branches, such as an integer cast into the
            // enum, is written as NoError, so it reads back as NoError.
            return "NoError";
        }

        /// <summary>
        /// Reads task status text into TaskStatus by exact, case-sensitive comparison against five
        /// names.
        /// </summary>
        internal static TaskStatus ParseTaskStatus(string status)
        {
            if (status == "Completed")
            {
                return TaskStatus.Completed;
            }
            else if (status == "Deferred")
            {
                return TaskStatus.Deferred;
            }
            else if (status == "InProgress")
            {
                return TaskStatus.InProgress;
            }
            else if (status == "NotStarted")
            {
                return TaskStatus.NotStarted;
            }
            else if (status == "WaitingOnOthers")
            {
                return TaskStatus.WaitingOnOthers;
            }

            // None is the result for null, empty or unrecognized text; the text None has no test
            // of its own and reaches None by falling through. Example: "Waiting" fails all five
            // tests and gives None, while "WaitingOnOthers" matches the fifth.
            return TaskStatus.None;
        }

        /// <summary>
        /// Writes a TaskStatus as text; the five listed statuses map to their own names, and None
        /// maps to "None", which the method above reads back as None, so all six round-trip
        /// unchanged.
        /// </summary>
        internal static string ParseTaskStatus(TaskStatus status)
        {
            if (status == TaskStatus.Completed)
            {
                return "Completed";
            }
            else if (status == TaskStatus.Deferred)
            {
                return "Deferred";
            }
            else if (status == TaskStatus.InProgress)
            {
                return "InProgress";
            }
            else if (status == TaskStatus.NotStarted)
            {
                return "NotStarted";
            }
            else if (status == TaskStatus.WaitingOnOthers)
            {
                return "WaitingOnOthers";
            }

            // Any value with no branch above, including one cast from an unrelated integer, is
            // written as "None" and therefore reads back as None rather than as its original
            // value.
            return "None";
        }

        /// <summary>
        /// Reads an item identifier format name into IdFormat. There is no None value here: StoreId
        /// is both the name without an explicit test and the result for anything unrecognized.
        /// </summary>
        internal static IdFormat ParseIdFormat(string format)
        {
            if (format == "EntryId")
            {
                return IdFormat.EntryId;
            }
            else if (format == "EwsId")
            {
                return IdFormat.EwsId;
            }
            else if (format == "EwsLegacyId")
            {
                return IdFormat.EwsLegacyId;
            }
            else if (format == "HexEntryId")
            {
                return IdFormat.HexEntryId;
            }
            else if (format == "OwaId")
            {
                return IdFormat.OwaId;
            }

            // Example: "StoreId" fails all five tests and lands here, as do "storeid", empty text
            // and null, so these all produce the same IdFormat.StoreId.
            return IdFormat.StoreId;
        }

        /// <summary>
        /// Mirror of the method above: each of the five explicit formats is written under its own
        /// name, and StoreId, along with any other value, is written as "StoreId".
        /// </summary>
        internal static string ParseIdFormat(IdFormat format)
        {
            if (format == IdFormat.EntryId)
            {
                return "EntryId";
            }
            else if (format == IdFormat.EwsId)
            {
                return "EwsId";
            }
            else if (format == IdFormat.EwsLegacyId)
            {
                return "EwsLegacyId";
            }
            else if (format == IdFormat.HexEntryId)
            {
                return "HexEntryId";
            }
            else if (format == IdFormat.OwaId)
            {
                return "OwaId";
            }

            // "StoreId" reads back as StoreId through the fallback of the method above, so every
            // format named here round-trips.
            return "StoreId";
        }

        /// <summary>
        /// Reads a task delegation state by exact comparison against five names, falling back to
        /// None.
        /// </summary>
        internal static TaskDelegateState ParseTaskDelegateState(string state)
        {
            if (state == "Accepted")
            {
                return TaskDelegateState.Accepted;
            }
            else if (state == "Declined")
            {
                return TaskDelegateState.Declined;
            }
            else if (state == "NoMatch")
            {
                return TaskDelegateState.NoMatch;
            }
            else if (state == "Owned")
            {
                return TaskDelegateState.Owned;
            }
            else if (state == "OwnNew")
            {
                // Owned and OwnNew are compared as whole strings, so "Owned" can never match this
                // branch nor "OwnNew" the one above, whatever the order of the tests.
                return TaskDelegateState.OwnNew;
            }

            // Null, empty and unrecognized text all give None; the text None has no test and
            // reaches the same value here.
            return TaskDelegateState.None;
        }

        /// <summary>
        /// Writes a TaskDelegateState as text; None and any value without a branch become "None",
        /// which the method above reads back as None.
        /// </summary>
        internal static string ParseTaskDelegateState(TaskDelegateState state)
        {
            if (state == TaskDelegateState.Accepted)
            {
                return "Accepted";
            }
            else if (state == TaskDelegateState.Declined)
            {
                return "Declined";
            }
            else if (state == TaskDelegateState.NoMatch)
            {
                return "NoMatch";
            }
            else if (state == TaskDelegateState.Owned)
            {
                return "Owned";
            }
            else if (state == TaskDelegateState.OwnNew)
            {
                return "OwnNew";
            }

            return "None";
        }

        /// <summary>
        /// Reads a notification event name into EventType. The text carries an Event suffix that
        /// the enum member lacks, so "MovedEvent" gives EventType.Moved while the bare text "Moved"
        /// matches nothing.
        /// </summary>
        internal static EventType ParseEventType(string type)
        {
            if (type == "CopiedEvent")
            {
                // Each branch strips the suffix implicitly by mapping the full text to the shorter
                // member; "CopiedEvent" gives Copied.
                return EventType.Copied;
            }
            else if (type == "CreatedEvent")
            {
                return EventType.Created;
            }
            else if (type == "DeletedEvent")
            {
                return EventType.Deleted;
            }
            else if (type == "ModifiedEvent")
            {
                return EventType.Modified;
            }
            else if (type == "MovedEvent")
            {
                return EventType.Moved;
            }
            else if (type == "NewMailEvent")
            {
                return EventType.NewMail;
            }

            // Anything else, including "FreeBusyChangedEvent", null and unknown event names,
            // becomes FreeBusyChanged; there is no neutral value, so unrecognized text is reported
            // as a free/busy change.
            return EventType.FreeBusyChanged;
        }

        /// <summary>
        /// Writes an EventType with the Event suffix added back, so each of the six listed events
        /// round-trips through the method above.
        /// </summary>
        internal static string ParseEventType(EventType type)
        {
            if (type == EventType.Copied)
            {
                return "CopiedEvent";
            }
            else if (type == EventType.Created)
            {
                return "CreatedEvent";
            }
            else if (type == EventType.Deleted)
            {
                return "DeletedEvent";
            }
            else if (type == EventType.Modified)
            {
                return "ModifiedEvent";
            }
            else if (type == EventType.Moved)
            {
                return "MovedEvent";
            }
            else if (type == EventType.NewMail)
            {
                return "NewMailEvent";
            }

            // FreeBusyChanged and any value without a branch are written as
            // "FreeBusyChangedEvent". Round trip: "FreeBusyChangedEvent" fails all six tests
            // above, becomes FreeBusyChanged, and is written back here as "FreeBusyChangedEvent".
            return "FreeBusyChangedEvent";
        }

        /// <summary>
        /// Reads a meeting request type by exact comparison against six names, falling back to
        /// None.
        /// </summary>
        internal static MeetingRequestType ParseMeetingRequestType(string type)
        {
            if (type == "FullUpdate")
            {
                return MeetingRequestType.FullUpdate;
            }
            else if (type == "InformationalUpdate")
            {
                return MeetingRequestType.InformationalUpdate;
            }
            else if (type == "NewMeetingRequest")
            {
                return MeetingRequestType.NewMeetingRequest;
            }
            else if (type == "Outdated")
            {
                return MeetingRequestType.Outdated;
            }
            else if (type == "PrincipalWantsCopy")
            {
                return MeetingRequestType.PrincipalWantsCopy;
            }
            else if (type == "SilentUpdate")
            {
                return MeetingRequestType.SilentUpdate;
            }

            // Null, empty, differently cased or unknown text all give None; "fullupdate", for
            // example, does not match "FullUpdate".
            return MeetingRequestType.None;
        }

        /// <summary>
        /// Writes a MeetingRequestType as text; None and any unlisted value become "None", which
        /// reads back as None through the fallback above.
        /// </summary>
        internal static string ParseMeetingRequestType(MeetingRequestType type)
        {
            if (type == MeetingRequestType.FullUpdate)
            {
                return "FullUpdate";
            }
            else if (type == MeetingRequestType.InformationalUpdate)
            {
                return "InformationalUpdate";
            }
            else if (type == MeetingRequestType.NewMeetingRequest)
            {
                return "NewMeetingRequest";
            }
            else if (type == MeetingRequestType.Outdated)
            {
                return "Outdated";
            }
            else if (type == MeetingRequestType.PrincipalWantsCopy)
            {
                return "PrincipalWantsCopy";
            }
            else if (type == MeetingRequestType.SilentUpdate)
            {
                return "SilentUpdate";
            }

            return "None";
        }

        /// <summary>
        /// Reads a meeting response type by exact comparison against six names, falling back to
        /// None.
        /// </summary>
        internal static ResponseType ParseResponseType(string type)
        {
            if (type == "Accept")
            {
                return ResponseType.Accept;
            }
            else if (type == "Decline")
            {
                return ResponseType.Decline;
            }
            else if (type == "NoResponseReceived")
            {
                return ResponseType.NoResponseReceived;
            }
            else if (type == "Organizer")
            {
                return ResponseType.Organizer;
            }
            else if (type == "Tentative")
            {
                return ResponseType.Tentative;
            }
            else if (type == "Unknown")
            {
                // The text Unknown maps to ResponseType.Unknown, a different member from the None
                // fallback below: "Unknown" gives Unknown, while "Maybe" or null gives None.
                return ResponseType.Unknown;
            }

            // Only text outside the six names ends here, so None means "not recognized", distinct
            // from an explicit Unknown.
            return ResponseType.None;
        }

        /// <summary>
        /// Writes a ResponseType as text; Unknown is written as "Unknown" and None, or any unlisted
        /// value, as "None", so the two stay distinct after a round trip.
        /// </summary>
        internal static string ParseResponseType(ResponseType type)
        {
            if (type == ResponseType.Accept)
            {
                return "Accept";
            }
            else if (type == ResponseType.Decline)
            {
                return "Decline";
            }
            else if (type == ResponseType.NoResponseReceived)
            {
                return "NoResponseReceived";
            }
            else if (type == ResponseType.Organizer)
            {
                return "Organizer";
            }
            else if (type == ResponseType.Tentative)
            {
                return "Tentative";
            }
            else if (type == ResponseType.Unknown)
            {
                return "Unknown";
            }

            return "None";
        }

        /// <summary>
        /// Has only two outcomes: exactly "Summary" gives Summary, and everything else, including
        /// "RecipientPath", "summary", empty text and null, gives RecipientPath.
        /// </summary>
        internal static MessageTrackingReportTemplate ParseMessageTrackingReportTemplate(string template)
        {
            if (template == "Summary")
            {
                return MessageTrackingReportTemplate.Summary;
            }

            return MessageTrackingReportTemplate.RecipientPath;
        }

        /// <summary>
        /// Anything other than Summary is written as "RecipientPath", which the method above reads
        /// back as RecipientPath.
        /// </summary>
        internal static string ParseMessageTrackingReportTemplate(MessageTrackingReportTemplate template)
        {
            if (template == MessageTrackingReportTemplate.Summary)
            {
                return "Summary";
            }

            return "RecipientPath";
        }

        /// <summary>
        /// Reads a message tracking event description by exact comparison against 24 names, with
        /// TransferredToPartnerOrg as the fallback instead of any neutral value.
        /// </summary>
        internal static MessageTrackingEventDescription ParseMessageTrackingEventDescription(string description)
        {
            if (description == "DelayedAfterTransferToPartnerOrg")
            {
                // DelayedAfterTransferToPartnerOrg is its own name; whole-string matching keeps it
                // apart from TransferredToPartnerOrg, which is reached only through the fallback.
                return MessageTrackingEventDescription.DelayedAfterTransferToPartnerOrg;
            }
            else if (description == "Delivered")
            {
                return MessageTrackingEventDescription.Delivered;
            }
            else if (description == "Expanded")
            {
                return MessageTrackingEventDescription.Expanded;
            }
            else if (description == "FailedGeneral")
            {
                return MessageTrackingEventDescription.FailedGeneral;
            }
            else if (description == "FailedModeration")
            {
                return MessageTrackingEventDescription.FailedModeration;
            }
            else if (description == "FailedTransportRules")
            {
                return MessageTrackingEventDescription.FailedTransportRules;
            }
            else if (description == "Forwarded")
            {
                return MessageTrackingEventDescription.Forwarded;
            }
            else if (description == "MessageDefer")
            {
                return MessageTrackingEventDescription.MessageDefer;
            }
            else if (description == "MovedToFolderByInboxRule")
            {
                return MessageTrackingEventDescription.MovedToFolderByInboxRule;
            }
            else if (description == "NotRead")
            {
                return MessageTrackingEventDescription.NotRead;
            }
            else if (description == "Pending")
            {
                return MessageTrackingEventDescription.Pending;
            }
            else if (description == "PendingModeration")
            {
                return MessageTrackingEventDescription.PendingModeration;
            }
            else if (description == "QueueRetry")
            {
                // Whole-string equality keeps QueueRetry and QueueRetryNoRetryTime apart
                // regardless of order: "QueueRetryNoRetryTime" fails this test and matches the
                // next one.
                return MessageTrackingEventDescription.QueueRetry;
            }
            else if (description == "QueueRetryNoRetryTime")
            {
                return MessageTrackingEventDescription.QueueRetryNoRetryTime;
            }
            else if (description == "Read")
            {
                return MessageTrackingEventDescription.Read;
            }
            else if (description == "Resolved")
            {
                return MessageTrackingEventDescription.Resolved;
            }
            else if (description == "RulesCc")
            {
                return MessageTrackingEventDescription.RulesCc;
            }
            else if (description == "SmtpReceive")
            {
                return MessageTrackingEventDescription.SmtpReceive;
            }
            else if (description == "SmtpSend")
            {
                return MessageTrackingEventDescription.SmtpSend;
            }
            else if (description == "SmtpSendCrossForest")
            {
                // SmtpSend, SmtpSendCrossForest and SmtpSendCrossSite are three separate names;
                // "SmtpSendCrossSite" fails the two tests before this one and matches the next.
                return MessageTrackingEventDescription.SmtpSendCrossForest;
            }
            else if (description == "SmtpSendCrossSite")
            {
                return MessageTrackingEventDescription.SmtpSendCrossSite;
            }
            else if (description == "Submitted")
            {
                return MessageTrackingEventDescription.Submitted;
            }
            else if (description == "TransferredToForeignOrg")
            {
                return MessageTrackingEventDescription.TransferredToForeignOrg;
            }
            else if (description == "TransferredToLegacyExchangeServer")
            {
                return MessageTrackingEventDescription.TransferredToLegacyExchangeServer;
            }

            // "TransferredToPartnerOrg" has no test and lands here, as do null, empty and unknown
            // descriptions, so an unrecognized description reads as a transfer to a partner
            // organization.
            return MessageTrackingEventDescription.TransferredToPartnerOrg;
        }

        /// <summary>
        /// Writes a MessageTrackingEventDescription as text; each of the 24 listed members maps to
        /// the name tested for it in the method above, so those round-trip unchanged.
        /// </summary>
        internal static string ParseMessageTrackingEventDescription(MessageTrackingEventDescription description)
        {
            if (description == MessageTrackingEventDescription.DelayedAfterTransferToPartnerOrg)
            {
                return "DelayedAfterTransferToPartnerOrg";
            }
            else if (description == MessageTrackingEventDescription.Delivered)
            {
                return "Delivered";
            }
            else if (description == MessageTrackingEventDescription.Expanded)
            {
                return "Expanded";
            }
            else if (description == MessageTrackingEventDescription.FailedGeneral)
            {
                return "FailedGeneral";
            }
            else if (description == MessageTrackingEventDescription.FailedModeration)
            {
                return "FailedModeration";
            }
            else if (description == MessageTrackingEventDescription.FailedTransportRules)
            {
                return "FailedTransportRules";
            }
            else if (description == MessageTrackingEventDescription.Forwarded)
            {
                return "Forwarded";
            }
            else if (description == MessageTrackingEventDescription.MessageDefer)
            {
                return "MessageDefer";
            }
            else if (description == MessageTrackingEventDescription.MovedToFolderByInboxRule)
            {
                return "MovedToFolderByInboxRule";
            }
            else if (description == MessageTrackingEventDescription.NotRead)
            {
                return "NotRead";
            }
            else if (description == MessageTrackingEventDescription.Pending)
            {
                return "Pending";
            }
            else if (description == MessageTrackingEventDescription.PendingModeration)
            {
                return "PendingModeration";
            }
            else if (description == MessageTrackingEventDescription.QueueRetry)
            {
                return "QueueRetry";
            }
            else if (description == MessageTrackingEventDescription.QueueRetryNoRetryTime)
            {
                return "QueueRetryNoRetryTime";
            }
            else if (description == MessageTrackingEventDescription.Read)
            {
                return "Read";
            }
            else if (description == MessageTrackingEventDescription.Resolved)
            {
                return "Resolved";
            }
            else if (description == MessageTrackingEventDescription.RulesCc)
            {
                return "RulesCc";
            }
            else if (description == MessageTrackingEventDescription.SmtpReceive)
            {
                return "SmtpReceive";
            }
            else if (description == MessageTrackingEventDescription.SmtpSend)
            {
                return "SmtpSend";
            }
            else if (description == MessageTrackingEventDescription.SmtpSendCrossForest)
            {
                return "SmtpSendCrossForest";
            }
            else if (description == MessageTrackingEventDescription.SmtpSendCrossSite)
            {
                return "SmtpSendCrossSite";
            }
            else if (description == MessageTrackingEventDescription.Submitted)
            {
                return "Submitted";
            }
            else if (description == MessageTrackingEventDescription.TransferredToForeignOrg)
            {
                return "TransferredToForeignOrg";
            }
            else if (description == MessageTrackingEventDescription.TransferredToLegacyExchangeServer)
            {
                return "TransferredToLegacyExchangeServer";
            }

            // TransferredToPartnerOrg and any value without a branch become
            // "TransferredToPartnerOrg", which reads back as TransferredToPartnerOrg through the
            // fallback above.
            return "TransferredToPartnerOrg";
        }

        /// <summary>
        /// Reads a distribution list member status by exact comparison against three names, falling
        /// back to None.
        /// </summary>
        internal static DistributionListMemberStatus ParseDistributionListMemberStatus(string status)
        {
            if(status == "Demoted")
            {
                return DistributionListMemberStatus.Demoted;
            }
            else if (status == "Normal")
            {
                return DistributionListMemberStatus.Normal;
            }
            else if (status == "Unrecognized")
            {
                return DistributionListMemberStatus.Unrecognized;
            }

            // Null, empty or unknown text gives None; the text Unrecognized is matched above and
            // gives Unrecognized, not None.
            return DistributionListMemberStatus.None;
        }

        /// <summary>
        /// Writes a DistributionListMemberStatus as text; Unrecognized and None stay distinct, and
        /// each of the four values shown round-trips through the method above.
        /// </summary>
        internal static string ParseDistributionListMemberStatus(DistributionListMemberStatus status)
        {
            if (status == DistributionListMemberStatus.Demoted)
            {
                return "Demoted";
            }
            else if (status == DistributionListMemberStatus.Normal)
            {
                return "Normal";
            }
            else if (status == DistributionListMemberStatus.Unrecognized)
            {
                return "Unrecognized";
            }

            // Any value without a branch above, including one cast from an unrelated integer, is
            // written as "None" and so reads back as None.
            return "None";
        }
    }
}
