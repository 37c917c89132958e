/*
 * Carries the outcome of an attempt to find an EWS server: the autodiscover URL, the server if one
 * was found, any redirect email address, and the error and failure flags. It also answers whether
 * the result, or its redirect, points at Office 365.
 */
using System;
using Evtalor.ExchangeWebServices.Enumerations;

namespace Evtalor.ExchangeWebServices
{
    using Common;

    internal class GetEWSServerResult
    {
        #region Construction and Destruction
        internal GetEWSServerResult(string url, EWSSettingsBase settings, EWSServer server, string redirectEmailAddress, string errorMessage, bool connectionFailure, bool authenticationFailure)
        {
            // Only the settings' type is kept, not the settings object. Null settings become
            // EWSSettingsType.None, which neither Office 365 check below treats as Office 365.
            _settingsType = settings?.Type ?? EWSSettingsType.None;
            AutodiscoverUrl = url;
            Server = server;
            RedirectEmailAddress = redirectEmailAddress;
            ErrorMessage = errorMessage;
            ConnectionFailure = connectionFailure;
            AuthenticationFailure = authenticationFailure;
        }
        #endregion

        #region Properties
        public string AutodiscoverUrl { get; }
        public EWSServer Server { get; }
        /// <summary>
        /// True if any of three sources says Office 365: the settings type, the autodiscover URL as
        /// checked by Office365Settings.IsOffice365URL with true, or the found server. A null
        /// Server is skipped, so a failed lookup can still report Office 365 from its URL.
        /// </summary>
        public bool IsOffice365 => ((_settingsType == EWSSettingsType.Office365) || Office365Settings.IsOffice365URL(AutodiscoverUrl, true) || ((Server != null) && Server.IsOffice365));
        public string RedirectEmailAddress { get; }
        public bool HasRedirectEmailAddress => !RedirectEmailAddress.IsNullOrWhiteSpace();
        public string ErrorMessage { get; }
        public bool ConnectionFailure { get; }
        public bool AuthenticationFailure { get; }
        #endregion

        #region Public Methods
        public bool IsRedirectToOffice365()
        {
            // A redirect counts as moving to Office 365 only when all three hold: there is a
            // non-blank redirect address, the original settings were not already Office 365, and
            // the address is recognised as belonging to an Office 365 hosted domain.
            return (HasRedirectEmailAddress && (_settingsType != EWSSettingsType.Office365) && Office365Settings.IsOffice365HostedDomain(RedirectEmailAddress));
        }
        #endregion

        #region Private Members
        private readonly EWSSettingsType _settingsType;
        #endregion
    }
}
