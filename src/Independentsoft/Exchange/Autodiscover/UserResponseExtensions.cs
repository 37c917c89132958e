/*
 * Turns an Autodiscover user-settings response into an EWSServer that describes where to reach
 * Exchange Web Services. It reads the internal and external EWS URLs, the CAS and mailbox versions
 * and the SMTP address. A server is built only when at least one of the two URLs is present.
 * Otherwise, or when the response itself is null, the result is null.
 */
using System.Collections.Generic;
using System.Net;
using Evtalor.ExchangeWebServices;
using Evtalor.ExchangeWebServices.Enumerations;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory;
using Evtalor.RuntimeSupport.ActiveDirectory.Enumerations;

namespace Independentsoft.Exchange.Autodiscover
{
    static internal class UserResponseExtensions
    {
        static internal EWSServer BuildServer(this UserResponse response, string serviceUrl, UserIdentity identity, ICredentials credentials, EWSSettingsType sourceType)
        {
            EWSServer serverInformation = null;

            if (response != null)
            {
                // Any of these settings may be null when absent, so each value below is read
                // through GetValueOrDefault rather than through Value directly.
                UserSetting internalSetting = response.UserSettings[UserSettingName.InternalEwsUrl];
                UserSetting externalSetting = response.UserSettings[UserSettingName.ExternalEwsUrl];
                UserSetting casVersionSetting = response.UserSettings[UserSettingName.CasVersion];
                UserSetting mailboxVersionSetting = response.UserSettings[UserSettingName.ServerVersion];
                UserSetting smtpAddressSetting = response.UserSettings[UserSettingName.SmtpAddress];

                if (internalSetting != null || externalSetting != null)
                {
                    serverInformation = new EWSServer(sourceType);

                    // When Autodiscover returns an SMTP address, it replaces the caller's
                    // identity; otherwise the identity passed in is kept.
                    if (smtpAddressSetting != null)
                    {
                        serverInformation.Identity = new UserIdentity(IdentityType.SmtpAddress, smtpAddressSetting.Value);
                    }
                    else
                    {
                        serverInformation.Identity = identity;
                    }

                    serverInformation.Credentials = credentials;
                    serverInformation.AutodiscoverUrl = serviceUrl;

                    serverInformation.InternalUrl = internalSetting.GetValueOrDefault();
                    serverInformation.ExternalUrl = externalSetting.GetValueOrDefault();

                    serverInformation.CASVersion = casVersionSetting.GetValueOrDefault();
                    serverInformation.MailboxVersion = mailboxVersionSetting.GetValueOrDefault();

                    serverInformation.ValidateSourceType();
                }
            }

            // A null result means no usable EWS endpoint was found in the response.
            return serverInformation;
        }
    }
}
