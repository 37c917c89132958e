/*
 * Wraps a directory user together with an Exchange Web Services environment, and resolves and
 * keeps the servers used to reach that user's mailbox. Servers come either from a caller-supplied
 * cache, accepted only when it is not stale, or from a lookup against the directory on the first
 * call to GetServers. The lookup result is kept in mServers for later calls. SetLastUsedServer
 * marks the server that worked and records any primary SMTP address the service was redirected to.
 * GetPrimarySMTPAddress and GetEmailAddresses then prefer that address over the directory data.
 */
using Independentsoft.Exchange;
using Evtalor.ExchangeWebServices;
using Evtalor.ExchangeWebServices.Exceptions;
using Evtalor.ExchangeWebServices.Operations;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory;
using Evtalor.RuntimeSupport.Operations;
using System;
using System.Linq;
using System.Collections.Generic;

namespace Evtalor.ExchangeWebServices
{
    public class EWSUser: IEWSObject
    {

        /// <summary>
        /// May be null. A null environment makes every Has flag false, makes NoMailboxAccess true
        /// and fails IsValidConfiguration.
        /// </summary>
        readonly EWSEnvironment mEnvironment;
        /// <summary>
        /// Null means the servers have not been resolved yet, so GetServers will look them up. It
        /// holds either the lookup result or a collection built from an accepted cache.
        /// </summary>
        EWSServerCollection mServers;
        /// <summary>
        /// True only while mServers came from SetCachedServers, which lets ClearCachedServers tell
        /// cached servers from looked-up ones.
        /// </summary>
        bool mUsingCachedServers = false;
        DateTime mWhenServersCached = DateTime.MinValue;

        /// <summary>
        /// Only sets DirectoryUser, so the public constructors can chain through it before the
        /// readonly environment is assigned.
        /// </summary>
        private EWSUser(
            ADUser user
            )
        {
            DirectoryUser = user;
        }

        /// <summary>
        /// Passes no cache, so SetCachedServers does nothing and the servers are looked up on the
        /// first GetServers call.
        /// </summary>
        public EWSUser(
            ADUser user,
            EWSEnvironment environment
            ) : this(user, environment, null, DateTime.MinValue)
        { }


        public EWSUser(
            ADUser user,
            EWSEnvironment environment,
            EWSServerCollection cachedServers,
            DateTime whenCachedUtc
            )
            : this(user)
        {
            mEnvironment = environment;
            SetCachedServers(cachedServers, whenCachedUtc);
        }

        public ADUser DirectoryUser
        {
            get; private set;
        }

        public bool UsingCachedServers
        {
            get { return (mUsingCachedServers); }
        }

        public DateTime WhenCachedUtc
        {
            get { return (mWhenServersCached); }
        }

        public bool HasOnPremises
        {
            get { return (mEnvironment?.OnPremisesSettings != null); }
        }

        public bool IsOnPremisesOnly
        {
            // With only Office365Settings set, HasOffice365 is true and this is false, while
            // IsOffice365Only and IsOffPremisesOnly are both true.
            get { return (HasOnPremises && !(HasOffice365 || HasHosted)); }
        }

        public bool IsOffPremisesOnly
        {
            get { return (!HasOnPremises && (HasOffice365 || HasHosted)); }
        }

        public bool HasOffice365
        {
            get { return (mEnvironment?.Office365Settings != null); }
        }

        public bool IsOffice365Only
        {
            get { return (HasOffice365 && !(HasOnPremises || HasHosted)); }
        }

        public bool HasHosted
        {
            get { return (mEnvironment?.HostedSettings != null); }
        }

        public bool IsHostedOnly
        {
            get { return (HasHosted && !(HasOnPremises || HasOffice365)); }
        }

        public bool IsMailboxEnabled
        {
            get { return (DirectoryUser.IsMailboxEnabled); }
        }

        public bool NoMailboxAccess
        {
            get { return (mEnvironment == null || mEnvironment.NoMailboxAccess); }
        }

        public string RedirectedPrimarySMTPAddress { get; private set; }

        public bool IsRemoteUser
        {
            get { return (DirectoryUser.ExchangeRemoteRecipientType != ExchangeRemoteRecipientType.None); }
        }

        public EWSServerCollection GetServers(
            bool throwIfNoServersFound
            )
        {
            // The lookup runs only while mServers is null. An invalid configuration or a null
            // lookup result leaves it null, so the next call tries again. An empty collection is
            // kept, and later calls do not look up again.
            if (mServers == null)
            {
                using (AuditedBlock wBlock = new AuditedBlock(
                    new EWSOperation("EWSUser.GetServers", true),
                    false,
                    false,
                    false
                    ))
                {
                    wBlock.WriteLine("Fetching EWS servers for user '{0}'...", DirectoryUser.DisplayOrCommonName);

                    if (IsValidConfiguration())
                    {
                        mServers = DirectoryUser.GetExchangeWebServicesServers(mEnvironment);
                        if (mServers == null)
                            wBlock.WriteLine("ERROR: The EWSUtilities.GetExchangeWebServicesServers() returned null");
                        else if (mServers.Count == 0)
                            wBlock.WriteLine("WARNING: No EWS servers were found");
                        else if (mServers.Count == 1)   //  Intentional explicit handling 
                            wBlock.WriteLine("Found one server");
                        else
                            wBlock.WriteLine("Found {0} servers", mServers.Count);
                    }
                    else
                    {
                        wBlock.WriteLine("ERROR: The EWSUser.IsValidConfiguration() method return false");
                    }
                }
            }

            // Both a null and an empty collection count as having no servers here.
            if (throwIfNoServersFound && mServers.IsNullOrEmptyGeneric())
                throw (new NoEWSServersException(this, mServers));

            return (mServers);
        }

        public EWSServer GetLastUsedServer()
        {
            return (mServers?.GetPrimary());
        }

        public void SetLastUsedServer(
            EWSServer server,
            Service service
            )
        {
            // With no servers resolved yet, no primary is set, but the redirect is still handled.
            // The server is used directly below, so it must not be null.
            mServers?.SetPrimary(server);

            if (server.HasRedirected(service))
            {
                server.UpdateIdentityFrom(service);
                // An impersonation address that is null, empty or only whitespace is ignored, so
                // RedirectedPrimarySMTPAddress keeps its earlier value.
                if (service.ExchangeImpersonation != null && !string.IsNullOrWhiteSpace(service.ExchangeImpersonation.PrimarySmtpAddress))
                {
                    RedirectedPrimarySMTPAddress = service.ExchangeImpersonation.PrimarySmtpAddress;
                }
            }
        }

        public void SetCachedServers(
            EWSServerCollection cachedServers,
            DateTime whenCachedUtc
            )
        {
            if (cachedServers != null && cachedServers.HasServers)
            {
                using (AuditedBlock wBlock = new AuditedBlock(
                    new EWSOperation("EWSUser.SetCachedServers", false),
                    true,
                    false,
                    false
                    ))
                {
                    // Any earlier cache is dropped before the staleness test, so a stale cache
                    // still removes previously cached servers. Servers from a directory lookup are
                    // left in place when the new cache is rejected.
                    ClearCachedServers();
                    if (!cachedServers.IsStale(DirectoryUser, whenCachedUtc, wBlock))
                    {
                        // A new collection object is built from the cached one instead of keeping
                        // the caller's instance.
                        mServers = new EWSServerCollection(cachedServers, false);
                        mUsingCachedServers = true;
                        mWhenServersCached = whenCachedUtc;
                    }
                }
            }
        }

        public void ClearCachedServers()
        {
            if (mUsingCachedServers)
            {
                // This runs only when the servers came from a cache. Servers from a directory
                // lookup are never cleared here.
                mServers.Clear();
                mServers = null;
                mUsingCachedServers = false;
            }
        }

        public bool IsValidConfiguration()
        {
            return (mEnvironment != null && mEnvironment.IsValid(true, false, null, true));
        }

        public string GetPrimarySMTPAddress()
        {
            // A redirected address recorded by SetLastUsedServer takes priority over the
            // directory's own address.
            if (!RedirectedPrimarySMTPAddress.IsNullOrWhiteSpace())
                return RedirectedPrimarySMTPAddress;

            return (DirectoryUser.GetPrimarySMTPAddress());
        }

        public List<string> GetEmailAddresses()
        {
            var addresses = new List<string>();

            // The redirected address, when there is one, is always first in the list, ahead of the
            // directory's email identities.
            if (!RedirectedPrimarySMTPAddress.IsNullOrEmpty())
                addresses.Add(RedirectedPrimarySMTPAddress);

            var identities = DirectoryUser
                .GetIdentities(
                    includeUserPrincipalName: false
                     , includeEmailAddresses: true
                     )
                .Select(i => i.Identity);

            // Directory email identities follow; user principal names are excluded.
            addresses.AddUnique(identities);

            return (addresses);
        }

        public void ReloadDirectoryUser()
        {
            if (DirectoryUser != null)
            {
                // The user is fetched again by distinguished name. The resolved servers and the
                // redirected address are kept.
                var dn = DirectoryUser.DistinguishedName;
                DirectoryUser = ADUser.GetUserFromDistinguishedName(dn);
            }
        }

        string IEWSObject.DisplayName => (DirectoryUser.DisplayOrCommonName);
        string IEWSObject.DisplayType => (nameof(EWSUser));
    }
}
