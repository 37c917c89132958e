/*
 * Reads Outlook's AutoDiscover exclusion switches for one Outlook version from the current user's
 * registry. The Group Policy key is preferred, with the user settings key as the fallback. Each
 * switch is a TripleState: Unknown when the value is missing or of an unhandled type, otherwise
 * True or False. Source records which key supplied the values, or stays NotConfigured when neither
 * key could be opened. Objects are created only through LoadFromRegistry, and their properties
 * never change afterwards.
 */
using Microsoft.Win32;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.Enumerations;
using System;

namespace Evtalor.Outlook
{
   public class OutlookAutodiscoverSettings
   {
      #region Constructor/Destructor
      internal OutlookAutodiscoverSettings()
      {
         ExcludeHttpRedirect = TripleState.Unknown;
         ExcludeHttpsAutoDiscoverDomain = TripleState.Unknown;
         ExcludeHttpsRootDomain = TripleState.Unknown;
         ExcludeScpLookup = TripleState.Unknown;
         ExcludeSrvRecord = TripleState.Unknown;
         Source = Enumerations.AutodiscoverSettingsSource.NotConfigured;
      }
      #endregion
      #region Properties
      public TripleState ExcludeHttpRedirect { get; private set; }
      public TripleState ExcludeHttpsAutoDiscoverDomain { get; private set; }
      public TripleState ExcludeHttpsRootDomain { get; private set; }
      public TripleState ExcludeScpLookup { get; private set; }
      public TripleState ExcludeSrvRecord { get; private set; }
      public Enumerations.AutodiscoverSettingsSource Source { get; private set; }
      #endregion
      #region Static Methods
      /// <summary>
      /// Maps the enum to the Office version folder name. For version 16 or higher, the
      /// executable's major version is used, so 16.0.4266 gives "16.0". Other enum values, or a
      /// null executableVersion, return null rather than an unconfigured object.
      /// </summary>
      internal static OutlookAutodiscoverSettings LoadFromRegistry(Enumerations.OutlookVersions outlookVersion, Version executableVersion)
      {
         OutlookAutodiscoverSettings result = null;

         switch (outlookVersion)
         {
            case Enumerations.OutlookVersions.Outlook2007:
               result = LoadFromRegistry("12.0");
               break;
            case Enumerations.OutlookVersions.Outlook2010:
               result = LoadFromRegistry("14.0");
               break;
            case Enumerations.OutlookVersions.Outlook2013:
               result = LoadFromRegistry("15.0");
               break;
            case Enumerations.OutlookVersions.OutlookVersion16OrHigher:
               if (executableVersion != null)
               {
                  result = LoadFromRegistry($"{executableVersion.Major}.0");
               }
               break;
         }

         return result;
      }
      private static OutlookAutodiscoverSettings LoadFromRegistry(string version)
      {
         OutlookAutodiscoverSettings result = new OutlookAutodiscoverSettings();

         // The policy key wins as a whole once it opens, even if it holds none of the switches.
         // The two keys are never merged value by value.
         if (!result.PopulateFromRegistry(version, Enumerations.AutodiscoverSettingsSource.GroupPolicy))
         {
            result.PopulateFromRegistry(version, Enumerations.AutodiscoverSettingsSource.UserSettings);
         }

         return result;
      }

      /// <summary>
      /// Returns true only when the key opened and all five values were read. An exception is
      /// logged and reported as false, which sends LoadFromRegistry on to the user settings key.
      /// </summary>
      private bool PopulateFromRegistry(string version, Enumerations.AutodiscoverSettingsSource source)
      {
         bool result = false;

         try
         {
            string keyPath = null;

            switch (source)
            {
               case Enumerations.AutodiscoverSettingsSource.GroupPolicy:
                  keyPath = $@"Software\Policies\Microsoft\Office\{version}\Outlook\AutoDiscover";
                  break;
               case Enumerations.AutodiscoverSettingsSource.UserSettings:
                  keyPath = $@"Software\Microsoft\Office\{version}\Outlook\AutoDiscover";
                  break;
            }

            if (keyPath != null)
            {
               using (RegistryKeyEx key = RegistryKeyEx.OpenKey(RegistryHive.CurrentUser, keyPath))
               {
                  if (key != null)
                  {
                     ExcludeHttpRedirect = GetSettingValue(key, "ExcludeHttpRedirect");
                     ExcludeHttpsAutoDiscoverDomain = GetSettingValue(key, "ExcludeHttpsAutoDiscoverDomain");
                     ExcludeHttpsRootDomain = GetSettingValue(key, "ExcludeHttpsRootDomain");
                     ExcludeScpLookup = GetSettingValue(key, "ExcludeScpLookup");
                     ExcludeSrvRecord = GetSettingValue(key, "ExcludeSrvRecord");
                     Source = source;
                     result = true;
                  }
               }
            }
         }
         catch (Exception e)
         {
            ApplicationLog.WriteFrameworkException(e);
         }

         return result;
      }

      /// <summary>
      /// An integer 0 gives False and any other integer gives True, so 1 gives True. A string goes
      /// through ConvertArgToBoolean with a default of false. Values of any other type, such as
      /// binary, give Unknown.
      /// </summary>
      private static TripleState GetSettingValue(RegistryKeyEx key, string name)
      {
         TripleState result = TripleState.Unknown;

         object value = key.GetValue(name);
         if (value != null)
         {
            if (value is int iValue)
            {
               result = (iValue == 0) ? TripleState.False : TripleState.True;
            }
            else if (value is string sValue)
            {
               result = Utilities.ConvertArgToBoolean(sValue, false) ? TripleState.True : TripleState.False;
            }
         }

         return result;
      }
      #endregion
   }
}
