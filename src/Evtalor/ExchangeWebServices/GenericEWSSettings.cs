/*
 * Holds generic EWS settings built from a set of credentials and an autodiscover URL. The type
 * reports itself as Generic and always allows the no-SCP-lookup option to be configured.
 */
using System;
using System.Net;
using Evtalor.ExchangeWebServices.Enumerations;

namespace Evtalor.ExchangeWebServices
{
    using Common;

    public sealed partial class GenericEWSSettings : EWSSettingsBase
    {
        #region Construction and Destruction
        public GenericEWSSettings(ICredentials credentials, string autodiscoverUrl)
        {
            AutodiscoverUrl = autodiscoverUrl;
            SetCredentials(credentials);
        }
        #endregion

        #region Properties
        public override EWSSettingsType Type => EWSSettingsType.Generic;
        public override bool CanConfigureNoScpLookup => true;
        #endregion
    }
}
