/*
 * Declares the authentication, setting-name, protocol and error values used in discovery. Numbers
 * are explicit and gap-free from zero, so a zero field reads as the first member: Basic for both
 * authentication enums, NoError for ErrorCode and Exchange for ProtocolType.
 */
namespace Independentsoft.Exchange.Autodiscover
{
public enum AuthenticationMethod
{
Basic = 0,
Ntlm = 1,
Fba = 2,
Digest = 3,
WindowsIntegrated = 4,
None = 5
}

/// <summary>
/// Shares Basic (0) and None (5) with AuthenticationMethod, but the middle values differ: Ntlm is 1
/// there and 3 here. Conversion between the two must go by name, not by number.
/// </summary>
public enum AuthenticationPackage
{
Basic = 0,
Kerberos = 1,
KerberosNtlm = 2,
Ntlm = 3,
Certificate = 4,
None = 5
}

/// <summary>
/// ExternalEwsUrl and ExternalEwsVersion are 0 and 1 here but 14 and 75 in UserSettingName, so one
/// enum must not be cast to the other.
/// </summary>
public enum DomainSettingName
{
ExternalEwsUrl = 0,
ExternalEwsVersion = 1
}

public enum ErrorCode
{
NoError = 0,
RedirectAddress = 1,
RedirectUrl = 2,
InvalidUser = 3,
InvalidRequest = 4,
InvalidSetting = 5,
SettingIsNotAvailable = 6,
ServerBusy = 7,
InvalidDomain = 8,
NotFederated = 9,
InternalServerError = 10
}

public enum ProtocolType
{
Exchange = 0,
ExchangeProxy = 1,
Web = 2
}

/// <summary>
/// Values run without gaps from 0 to 97, so a new member takes 98 and every existing number keeps
/// its meaning. Past UserDN (43) the order is not alphabetical, so name order and number order
/// differ.
/// </summary>
public enum UserSettingName
{
ActiveDirectoryServer = 0,
AlternateMailboxes = 1,
CasVersion = 2,
CrossOrganizationSharingEnabled = 3,
EcpDeliveryReportUrlFragment = 4,
EcpEmailSubscriptionsUrlFragment = 5,
EcpTextMessagingUrlFragment = 6,
EcpVoicemailUrlFragment = 7,
EwsSupportedSchemas = 8,
ExternalEcpDeliveryReportUrl = 9,
ExternalEcpEmailSubscriptionsUrl = 10,
ExternalEcpTextMessagingUrl = 11,
ExternalEcpUrl = 12,
ExternalEcpVoicemailUrl = 13,
ExternalEwsUrl = 14,
ExternalImap4Connections = 15,
ExternalMailboxServer = 16,
ExternalMailboxServerAuthenticationMethods = 17,
ExternalMailboxServerRequiresSSL = 18,
ExternalOABUrl = 19,
ExternalPop3Connections = 20,
ExternalSmtpConnections = 21,
ExternalUMUrl = 22,
ExternalWebClientUrls = 23,
InternalEcpDeliveryReportUrl = 24,
InternalEcpEmailSubscriptionsUrl = 25,
InternalEcpTextMessagingUrl = 26,
InternalEcpUrl = 27,
InternalEcpVoicemailUrl = 28,
InternalEwsUrl = 29,
InternalImap4Connections = 30,
InternalMailboxServer = 31,
InternalMailboxServerDN = 32,
InternalOABUrl = 33,
InternalPop3Connections = 34,
InternalRpcClientServer = 35,
InternalSmtpConnections = 36,
InternalUMUrl = 37,
InternalWebClientUrls = 38,
MailboxDN = 39,
PublicFolderServer = 40,
UserDeploymentId = 41,
UserDisplayName = 42,
UserDN = 43,
InternalEcpRetentionPolicyTagsUrl = 44,
InternalEcpPublishingUrl = 45,
InternalEcpPhotoUrl = 46,
InternalEcpConnectUrl = 47,
InternalEcpTeamMailboxUrl = 48,
InternalEcpTeamMailboxCreatingUrl = 49,
InternalEcpTeamMailboxEditingUrl = 50,
InternalEcpTeamMailboxHidingUrl = 51,
InternalEcpExtensionInstallationUrl = 52,
InternalEmwsUrl = 53,
InternalPhotosUrl = 54,
EcpRetentionPolicyTagsUrlFragment = 55,
EcpPublishingUrlFragment = 56,
EcpPhotoUrlFragment = 57,
EcpConnectUrlFragment = 58,
EcpTeamMailboxUrlFragment = 59,
EcpTeamMailboxCreatingUrlFragment = 60,
EcpTeamMailboxEditingUrlFragment = 61,
EcpExtensionInstallationUrlFragment = 62,
ExternalEcpRetentionPolicyTagsUrl = 63,
ExternalEcpPublishingUrl = 64,
ExternalEcpPhotoUrl = 65,
ExternalEcpConnectUrl = 66,
ExternalEcpTeamMailboxUrl = 67,
ExternalEcpTeamMailboxCreatingUrl = 68,
ExternalEcpTeamMailboxEditingUrl = 69,
ExternalEcpTeamMailboxHidingUrl = 70,
ExternalEcpExtensionInstallationUrl = 71,
ExternalEmwsUrl = 72,
ExternalPhotosUrl = 73,
InternalServerExclusiveConnect = 74,
ExternalEwsVersion = 75,
MobileMailboxPolicy = 76,
DocumentSharingLocations = 77,
UserMSOnline = 78,
InternalMailboxServerAuthenticationMethods = 79,
MailboxVersion = 80,
SPMySiteHostUrl = 81,
SiteMailboxCreationUrl = 82,
InternalRpcHttpServer = 83,
InternalRpcHttpConnectivityRequiresSsl = 84,
InternalRpcHttpAuthenticationMethod = 85,
ExternalServerExclusiveConnect = 86,
ExchangeRpcUrl = 87,
ShowGalAsDefaultView = 88,
AutoDiscoverSMTPAddress = 89,
InteropExternalEwsUrl = 90,
InteropExternalEwsVersion = 91,
PublicFolderInformation = 92,
/// <summary>
/// Same name as ErrorCode.RedirectUrl, but a different type and number (93 against 2).
/// </summary>
RedirectUrl = 93,
EwsPartnerUrl = 94,
CertPrincipalName = 95,
GroupingInformation = 96,
MapiHttpEnabled = 97,
EwsExternalUrl = ExternalEwsUrl,
Version = CasVersion,
ServerVersion = MailboxVersion,
SmtpAddress = AutoDiscoverSMTPAddress,
HotmailEditMessagesCommandText = 98
}
}
