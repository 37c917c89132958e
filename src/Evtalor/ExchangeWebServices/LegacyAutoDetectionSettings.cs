/*
 * Holds the Exchange autodiscovery options and moves them between an in-memory object, an XML
 * string and a LocalMachine registry subkey. Deserialise and Serialise are a pair over the same
 * five element names, and LoadFromRegistry and SaveToRegistry are a pair over the same five value
 * names, so only those five options survive either round trip. The Office 365 flag and both
 * credential properties are kept in memory only. CopyTo passes the three URL-related options on to
 * an EWSSettingsBase.
 */
using System;
using System.Net;
using Microsoft.Win32;
using System.Text;
using System.Xml;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.Enumerations;

namespace Evtalor.ExchangeWebServices
{
    [Obsolete("This class will be replaced by a new EWSSettingsBase class")]
    public class LegacyAutoDetectionSettings
    {
        /// <summary>
        /// XML element names. Serialise writes these and Deserialise matches on them, so renaming
        /// one breaks reading of text written earlier.
        /// </summary>
        const string ELEMENT_NAME_SETTINGS = "Settings";
        const string ELEMENT_NAME_FIXED_AUTODISCOVER_URL = "AutodiscoverURL";
        const string ELEMENT_NAME_FIXED_EWS_URL = "EWSURL";
        const string ELEMENT_NAME_USE_FIRST_GOOD_EWS_URL = "UseFirstGoodEWSURL";
        const string ELEMENT_NAME_TEST_OUTLOOK_PROVIDER_FIRST = "TestOutlookProviderFirst";
        const string ELEMENT_NAME_QUERY_INTERNAL_FOR_NON_MAILBOX_ENABLED_USERS = "QueryInternalForNonMailboxEnabledUsers";

        /// <summary>
        /// Registry names. All values live under an "Autodiscover" subkey of the caller's key,
        /// which is also the subkey DeleteFromRegistry removes.
        /// </summary>
        const string SUB_KEY_NAME = "Autodiscover";
        const string VALUE_NAME_AUTODISCOVER_URL = "Fixed Autodiscover URL";
        const string VALUE_NAME_FIXED_EWS_URL = "Fixed EWS URL";
        const string VALUE_NAME_USE_FIRST_GOOD_EWS_URL = "Use First Good EWS URL";
        const string VALUE_NAME_TEST_OUTLOOK_PROVIDER_FIRST = "Test Outlook Provider First";
        const string VALUE_NAME_QUERY_INTERNAL_FOR_NON_MAILBOX_ENABLED_USERS = "Query Internal For Non Mailbox Enabled Users";

        /// <summary>
        /// Every option starts as false or null. Deserialise and LoadFromRegistry rely on this, so
        /// anything they do not find keeps these defaults.
        /// </summary>
        public LegacyAutoDetectionSettings()
        {
            this.UseFixedOffice365URL = false;
            this.Office365Credentials = null;
            this.InternalCredentials = null;
            this.QueryInternalForNonMailboxEnabledUsers = false;
            this.AutodiscoverUrl = null;
            this.FixedEwsUrl = null;
            this.UseFirstGoodEwsUrl = false;
            this.TestOutlookProviderFirst = false;
        }

        public bool UseFixedOffice365URL { get; set; }
        public ICredentials Office365Credentials { get; set; }
        public ICredentials InternalCredentials { get; set; }
        public bool QueryInternalForNonMailboxEnabledUsers { get; set; }
        public string AutodiscoverUrl { get; set; }
        public string FixedEwsUrl { get; set; }
        public bool UseFirstGoodEwsUrl { get; set; }
        public bool TestOutlookProviderFirst { get; set; }

        /// <summary>
        /// Null, empty or whitespace input gives a default object rather than an exception.
        /// Malformed XML makes LoadXml throw, and that exception is not caught here.
        /// </summary>
        public static LegacyAutoDetectionSettings Deserialise(string xml)
        {
            LegacyAutoDetectionSettings obj = new LegacyAutoDetectionSettings();

            if (!string.IsNullOrWhiteSpace(xml))
            {
                XmlDocument document = new XmlDocument();
                document.LoadXml(xml);

                // Only the root's direct children are read, and the root's own name is not
                // checked. Unknown elements are skipped, and if an element repeats, the last one
                // wins.
                foreach (XmlNode node in document.DocumentElement.ChildNodes)
                {
                    string elementName = node.Name;
                    string innerText = node.InnerText;

                    switch (elementName)
                    {
                        case ELEMENT_NAME_FIXED_AUTODISCOVER_URL:
                            obj.AutodiscoverUrl = innerText;
                            break;

                        case ELEMENT_NAME_FIXED_EWS_URL:
                            obj.FixedEwsUrl = innerText;
                            break;

                        case ELEMENT_NAME_USE_FIRST_GOOD_EWS_URL:
                            obj.UseFirstGoodEwsUrl = innerText.DeserialiseToBoolean();
                            break;

                        case ELEMENT_NAME_TEST_OUTLOOK_PROVIDER_FIRST:
                            obj.TestOutlookProviderFirst = innerText.DeserialiseToBoolean();
                            break;

                        case ELEMENT_NAME_QUERY_INTERNAL_FOR_NON_MAILBOX_ENABLED_USERS:
                            obj.QueryInternalForNonMailboxEnabledUsers = innerText.DeserialiseToBoolean();
                            break;
                    }
                }
            }

            return obj;
        }

        /// <summary>
        /// Writes a Settings root with the five persisted options in a fixed order, which is the
        /// shape Deserialise reads back.
        /// </summary>
        public string Serialise()
        {
            StringBuilder buffer = new StringBuilder();

            using (XmlWriter writer = XmlSerialisationUtilities.GetXmlWriter(buffer, false, Encoding.Unicode))
            {
                writer.WriteStartElement(ELEMENT_NAME_SETTINGS);
                writer.WriteElementString(ELEMENT_NAME_FIXED_AUTODISCOVER_URL, this.AutodiscoverUrl);
                writer.WriteElementString(ELEMENT_NAME_FIXED_EWS_URL, this.FixedEwsUrl);
                writer.WriteElementString(ELEMENT_NAME_USE_FIRST_GOOD_EWS_URL, this.UseFirstGoodEwsUrl);
                writer.WriteElementString(ELEMENT_NAME_TEST_OUTLOOK_PROVIDER_FIRST, this.TestOutlookProviderFirst);
                writer.WriteElementString(ELEMENT_NAME_QUERY_INTERNAL_FOR_NON_MAILBOX_ENABLED_USERS, this.QueryInternalForNonMailboxEnabledUsers);
                writer.WriteEndElement();
            }

            return buffer.ToString();
        }

        /// <summary>
        /// Reads the key read-only and never returns null: a missing key or a read failure yields
        /// an object with default values.
        /// </summary>
        public static LegacyAutoDetectionSettings LoadFromRegistry(string keyName)
        {
            return LoadFromRegistry(keyName, OpenRegistryKeyOption.ReadOnly, false);
        }

        /// <summary>
        /// When returnNullIfNotFound is true, null means the subkey could not be opened or reading
        /// it threw. When it is false, both cases yield defaults, so a caller cannot tell them
        /// apart from stored values.
        /// </summary>
        public static LegacyAutoDetectionSettings LoadFromRegistry(string keyName, OpenRegistryKeyOption option, bool returnNullIfNotFound)
        {
            LegacyAutoDetectionSettings obj = new LegacyAutoDetectionSettings();

            try
            {
                // The settings sit one level below keyName, for example keyName\Autodiscover, in
                // HKEY_LOCAL_MACHINE.
                string subKeyName = RegistryKeyEx.Combine(keyName, SUB_KEY_NAME);

                using (RegistryKeyEx key = RegistryKeyEx.OpenKey(option, RegistryHive.LocalMachine, subKeyName))
                {
                    if (key != null)
                    {
                        obj.AutodiscoverUrl = key.GetValue<string>(VALUE_NAME_AUTODISCOVER_URL);
                        obj.FixedEwsUrl = key.GetValue<string>(VALUE_NAME_FIXED_EWS_URL);
                        // The boolean values are read as strings and converted, which pairs with
                        // SaveToRegistry storing the bool properties through SetValue.
                        obj.UseFirstGoodEwsUrl = Utilities.ConvertArgToBoolean(key.GetValue<string>(VALUE_NAME_USE_FIRST_GOOD_EWS_URL));
                        obj.TestOutlookProviderFirst = Utilities.ConvertArgToBoolean(key.GetValue<string>(VALUE_NAME_TEST_OUTLOOK_PROVIDER_FIRST));
                        obj.QueryInternalForNonMailboxEnabledUsers = Utilities.ConvertArgToBoolean(key.GetValue<string>(VALUE_NAME_QUERY_INTERNAL_FOR_NON_MAILBOX_ENABLED_USERS));
                    }
                    else
                    {
                        if (returnNullIfNotFound)
                            obj = null;
                    }
                }
            }
            catch (Exception exception)
            {
                ApplicationLog.WriteFrameworkException(exception);

                if (returnNullIfNotFound)
                    obj = null;
            }

            return obj;
        }

        /// <summary>
        /// Creates the subkey if needed and overwrites all five values. Unlike loading, failures
        /// are not caught here and reach the caller.
        /// </summary>
        public void SaveToRegistry(string keyName)
        {
            string subKeyName = RegistryKeyEx.Combine(keyName, SUB_KEY_NAME);

            using (RegistryKeyEx key = RegistryKeyEx.CreateKey(RegistryHive.LocalMachine, subKeyName))
            {
                if (key != null)
                {
                    key.SetValue(VALUE_NAME_AUTODISCOVER_URL, this.AutodiscoverUrl);
                    key.SetValue(VALUE_NAME_FIXED_EWS_URL, this.FixedEwsUrl);
                    key.SetValue(VALUE_NAME_USE_FIRST_GOOD_EWS_URL, this.UseFirstGoodEwsUrl);
                    key.SetValue(VALUE_NAME_TEST_OUTLOOK_PROVIDER_FIRST, this.TestOutlookProviderFirst);
                    key.SetValue(VALUE_NAME_QUERY_INTERNAL_FOR_NON_MAILBOX_ENABLED_USERS, this.QueryInternalForNonMailboxEnabledUsers);
                }
                else
                {
                    // A null key from CreateKey is reported as an exception, so a save never fails
                    // without the caller knowing.
                    throw new NullReferenceException("Failed to create/open the registry key to hold the settings");
                }
            }
        }
        
        /// <summary>
        /// Expects the parent key, the same level as keyName in the other methods, and removes its
        /// Autodiscover subkey. A null key does nothing, and errors are logged rather than thrown.
        /// </summary>
        public static void DeleteFromRegistry(RegistryKeyEx key)
        {
            try
            {
                if (key != null)
                    key.DeleteSubKey(SUB_KEY_NAME, true);
            }
            catch (Exception exception)
            {
                ApplicationLog.WriteFrameworkException(exception);
            }
        }

        /// <summary>
        /// Copies only the autodiscover URL, the fixed EWS URL and the first-good flag; the
        /// target's other options are left as they were. The target must not be null.
        /// </summary>
        public void CopyTo(EWSSettingsBase settings)
        {
            settings.AutodiscoverUrl = this.AutodiscoverUrl;
            settings.FixedEwsUrl = this.FixedEwsUrl;
            settings.UseFirstGoodEwsUrl = this.UseFirstGoodEwsUrl;
        }
    }
}
