/*
 * Keeps one process-wide EWSSettingsBase for each EWSSettingsType, held only while that settings
 * object can acquire an OAuth token. Registering settings that cannot acquire a token removes any
 * entry for its type instead. AcquireOAuthTokenSilently looks up the entry for a type, first
 * treating a Generic or Unknown type as Office365 when the URL is an Office 365 one. Settings must
 * be registered before tokens are requested for their type.
 */
using System;
using System.Collections.Concurrent;
using Evtalor.ExchangeWebServices.Enumerations;
using Evtalor.ExchangeWebServices.Operations;
using Evtalor.MSAL;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.Enumerations;
using Evtalor.RuntimeSupport.Tests;

namespace Evtalor.ExchangeWebServices
{
    public static class MsalUtilities
    {
        /// <summary>
        /// A concurrent dictionary, because registration and token requests can come from different
        /// threads.
        /// </summary>
        static readonly ConcurrentDictionary<EWSSettingsType, EWSSettingsBase> Settings = new ConcurrentDictionary<EWSSettingsType, EWSSettingsBase>();

        public static bool RegisterSettings(EWSEnvironment environment) 
        {
            bool isChanged = false;

            if (environment != null)
            {
                // Uses |= rather than ||, so all three settings are processed even after an
                // earlier one reports a change.
                isChanged |= RegisterSettings(environment.OnPremisesSettings);
                isChanged |= RegisterSettings(environment.HostedSettings);
                isChanged |= RegisterSettings(environment.Office365Settings);
            }

            return isChanged;
        }

        public static bool RegisterSettings(EWSSettingsBase settings) 
        {
            EWSSettingsBase previous;
            return RegisterSettings(settings, out previous);
        }

        /// <summary>
        /// previous is whatever was stored for the type before this call, even when the new
        /// settings end up removing that entry. The result is true whenever the settings are
        /// stored, including re-storing the same object.
        /// </summary>
        public static bool RegisterSettings(EWSSettingsBase settings, out EWSSettingsBase previous)
        {
            bool isChanged = false;
            previous = null;

            if (settings != null)
            {
                Settings.TryGetValue(settings.Type, out previous);

                if (settings.CanAcquireOAuthToken)
                {
                    // Overwrites any existing entry, so the last registration for a type wins.
                    Settings[settings.Type] = settings;
                    isChanged = true;
                }
                else
                {
                    UnregisterSettings(settings.Type);
                }
            }

            return isChanged;
        }

        public static void UnregisterSettings(EWSEnvironment environment)
        {
            if (environment != null)
            {
                UnregisterSettings(environment.OnPremisesSettings);
                UnregisterSettings(environment.HostedSettings);
                UnregisterSettings(environment.Office365Settings);
            }
        }

        public static void UnregisterSettings(EWSSettingsBase settings)
        {
            if (settings != null)
            {
                UnregisterSettings(settings.Type);
            }
        }

        public static void UnregisterSettings(EWSSettingsType type)
        {
            EWSSettingsBase obj;
            // Removing a type that was never registered does nothing.
            Settings.TryRemove(type, out obj);
        }

        /// <summary>
        /// Returns null when no settings are registered for the resolved type, so callers must
        /// handle a missing token.
        /// </summary>
        internal static AcquireTokenResult AcquireOAuthTokenSilently(EWSSettingsType type, string url)
        {
            AcquireTokenResult result = null;

            using (AuditedBlock block = new AuditedBlock(new EWSOperation("MsalUtilities.AcquireOAuthTokenSilently", true), true, false, false))
            {
                string typeName = EnumFormat.ToEnglishName(type);
                block.WriteLine("Acquring an OAuth token:");
                block.WriteLine("  => Type: {0}", typeName);
                block.WriteLine("  => URL: {0}", url);

                // Example: a call with type Generic and an Office 365 URL looks up the Office365
                // entry. Any other type is used exactly as passed, whatever the URL.
                if (type == EWSSettingsType.Generic || type == EWSSettingsType.Unknown)
                {
                    if (Office365Settings.IsOffice365URL(url, false))
                    {
                        type = EWSSettingsType.Office365;
                        typeName = EnumFormat.ToEnglishName(type);
                        block.WriteLine("  => The type has been automatically updated: {0}", typeName);
                    }
                }

                EWSSettingsBase settings;

                if (Settings.TryGetValue(type, out settings))
                {
                    result = settings.AcquireTokenSilently();
                }
                else
                {
                    block.WriteLine("WARNING: Settings for source type ({0}) have not been registered; unable to acquire the token", typeName);
                }
            }

            return result;
        }    
    }
}
