using System;
using System.Xml;
using Microsoft.Win32;
using Evtalor.Common;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Operations;

namespace Evtalor.EmailSignatureManager.Shared.TransportAgent {
    /// <summary>
    /// Implementation of <see cref="DatabaseSettings"/> that stores
    /// settings used for Transport Agents
    /// </summary>
    public class ExtendedSettings : DatabaseSettings {
        /// <summary>
        /// Private constants
        /// </summary>
        private static class Constants {
            /// <summary>
            /// Registry value names; renaming any of them makes previously stored values unreadable
            /// and they fall back to their defaults.
            /// </summary>
            internal const string VALUE_NAME_CONNECTION_TIMEOUT = "Settings Connection Timeout";
            internal const string VALUE_NAME_CONNECTION_FAILURE_INTERVAL = "Settings Connection Failure Interval";
            internal const string VALUE_NAME_DOMAIN_CACHE_REFRESH_INTERVAL = "Domain Cache Refresh Interval";
            internal const string VALUE_NAME_INJECT_MESSAGE_PROCESSED_HEADER = "Inject Message Processed Header";
            internal const string VALUE_NAME_INJECT_SIGNATURE_INJECTED_HEADER = "Inject Signature Injected Header";
            internal const string VALUE_NAME_REPORT_MESSAGE_HEADERS = "Report Message Headers";
            internal const string VALUE_NAME_REPORT_TNEF_DETAILS = "Report TNEF Details";
            internal const string VALUE_NAME_REPORT_MESSAGE_CONTENT = "Report Message Content";
            internal const string VALUE_NAME_SAVE_MESSAGES_FOLDER = "Save Messages to Folder";

            /// <summary>
            /// XML element names; these must match what the base deserialisation reads back.
            /// </summary>
            internal const string XML_ELEMENT_NAME_CONNECTION_TIMEOUT = "ConnectionTimeout";
            internal const string XML_ELEMENT_NAME_CONNECTION_FAILURE_INTERVAL = "ConnectionFailureInterval";
            internal const string XML_ELEMENT_NAME_DOMAIN_CACHE_REFRESH_INTERVAL = "DomainCacheRefreshInterval";
            internal const string XML_ELEMENT_NAME_INJECT_MESSAGE_PROCESSED_HEADER = "InjectMessageProcessedHeader";
            internal const string XML_ELEMENT_NAME_INJECT_SIGNATURE_INJECTED_HEADER = "InjectSignatureInjectedHeader";
        }

        /// <summary>
        /// Initialises the class instance
        /// </summary>
        public ExtendedSettings()
            : base() {
        }

        /// <summary>
        /// Gets the current Transport Agent settings from the registry
        /// </summary>
        ///
        /// <returns>
        /// On success the loaded Transport Agent settings, otherwise null on failure
        /// </returns>
        public static ExtendedSettings LoadSettings() {
            ExtendedSettings settings = null;

            using (AuditedBlock audit = new AuditedBlock(new SignSharedOperation("TransportAgent.ExtendedSettings.LoadSettings"), true, false, false)) {
                try {
                    // Opened with false as the last argument; a missing key yields null rather
                    // than creating it.
                    using (RegistryKeyEx key = RegistryKeyEx.OpenKey(RegistryHive.LocalMachine, @"SOFTWARE\Evtalor\Email Signature Manager Transport Agent", false)) {
                        if (key != null) {
                            settings = new ExtendedSettings();
                            settings.LoadFromRegistry(key);

                            // an empty set of settings is bogus
                            if (settings.IsEmpty()) {
                                ApplicationLog.WriteLine(ReportLogLevel.Warning, true, "The loaded settings are empty");
                                settings = null;
                            }
                        } else {
                            ApplicationLog.WriteLine(ReportLogLevel.Warning, true, "The registry key for the Transport Agent does not exist");
                        }
                    }
                }
                catch (Exception ex) {
                    // Any exception is reported through the audit and the method returns whatever
                    // settings holds, null if the failure happened before construction.
                    audit.HandleFrameworkException(ex);
                }
            }

            return settings;
        }

        /// <summary>
        /// Saves the Transport Agent settings to the registry
        /// </summary>
        ///
        /// <returns>
        /// True if the settings were successfully saved, otherwise false on failure
        /// </returns>
        public bool SaveSettings() {
            bool success = false;

            using (AuditedBlock audit = new AuditedBlock(new SignSharedOperation("TransportAgent.ExtendedSettings.SaveSettings"), true, true, false)) {
                try {
                    // CreateKey is used here where LoadSettings opens the key, so saving can
                    // create it when it is absent.
                    using (RegistryKeyEx key = RegistryKeyEx.CreateKey(RegistryHive.LocalMachine, @"SOFTWARE\Evtalor\Email Signature Manager Transport Agent")) {
                        if (key != null) {
                            SaveToRegistry(key);
                            success = true;
                        } else {
                            ApplicationLog.WriteLine(ReportLogLevel.Warning, true, "The registry key for the Transport Agent could not be created");
                        }
                    }
                }
                catch (Exception ex) {
                    audit.HandleFrameworkException(ex);
                }
                finally {
                    // Set in finally so the audit records false as well when an exception was
                    // handled.
                    audit.SetReturnValue(success);
                }
            }

            return success;
        }

        /// <summary>
        /// Loads the settings in this class from the specified <see cref="RegistryKeyEx"/>,
        ///  and any default values otherwise
        /// </summary>
        ///
        /// <param name="key">
        /// (Required) The <see cref="RegistryKeyEx"/> containing the database settings to load
        /// </param>
        public override void LoadFromRegistry(RegistryKeyEx key) {
            // get the base properties
            base.LoadFromRegistry(key);

            // get the API-specific settings
            if (key != null) {
                // The current property value is the fallback, so a missing value keeps whatever
                // the base load or an earlier Reset left.
                ConnectionTimeOut = key.GetValue(Constants.VALUE_NAME_CONNECTION_TIMEOUT, ConnectionTimeOut);
                ConnectionFailureInterval = key.GetValue(Constants.VALUE_NAME_CONNECTION_FAILURE_INTERVAL, ConnectionFailureInterval);
                DomainCacheRefreshInterval = key.GetValue(Constants.VALUE_NAME_DOMAIN_CACHE_REFRESH_INTERVAL, DomainCacheRefreshInterval);

                string processedHeader = key.GetValue<string>(Constants.VALUE_NAME_INJECT_MESSAGE_PROCESSED_HEADER, null);
                // These flags ignore their current values: a missing or unparsable value gives
                // true for the two header flags and false for the report flags.
                InjectMessageProcessedHeader = Utilities.ConvertArgToBoolean(processedHeader, true);

                string injectedHeader = key.GetValue<string>(Constants.VALUE_NAME_INJECT_SIGNATURE_INJECTED_HEADER, null);
                InjectSignatureInjectedHeader = Utilities.ConvertArgToBoolean(injectedHeader, true);

                string reportHeaders = key.GetValue<string>(Constants.VALUE_NAME_REPORT_MESSAGE_HEADERS, null);
                ReportMessageHeaders = Utilities.ConvertArgToBoolean(reportHeaders, false);

                string reportTnef = key.GetValue<string>(Constants.VALUE_NAME_REPORT_TNEF_DETAILS, null);
                ReportTnefDetails = Utilities.ConvertArgToBoolean(reportTnef, false);

                string reportMessageContent = key.GetValue<string>(Constants.VALUE_NAME_REPORT_MESSAGE_CONTENT, null);
                ReportMessageContent = Utilities.ConvertArgToBoolean(reportMessageContent, false);

                // A missing value sets this to null rather than keeping an earlier folder.
                SaveMessagesFolder = key.GetValue<string>(Constants.VALUE_NAME_SAVE_MESSAGES_FOLDER, null);
            }
        }

        /// <summary>
        /// Saves the settings in this class to the specified registry key
        /// </summary>
        ///
        /// <param name="key">
        /// (Required) The <see cref="RegistryKeyEx"/> to save the database settings to
        /// </param>
        public override void SaveToRegistry(RegistryKeyEx key) {
            // save the base properties
            base.SaveToRegistry(key);

            // save the API-specific settings
            if (key != null) {
                // Only the three interval values are written. The header, report and folder
                // settings are loaded from the registry but never saved, so they are edited
                // outside this class.
                key.SetValue(Constants.VALUE_NAME_CONNECTION_TIMEOUT, ConnectionTimeOut);
                key.SetValue(Constants.VALUE_NAME_CONNECTION_FAILURE_INTERVAL, ConnectionFailureInterval);
                key.SetValue(Constants.VALUE_NAME_DOMAIN_CACHE_REFRESH_INTERVAL, DomainCacheRefreshInterval);
            }
        }

        /// <summary>
        /// Resets the settings in this class to their defaults
        /// </summary>
        public override void Reset() {
            // reset the base properties
            base.Reset();

            // reset the API-specific settings
            ConnectionTimeOut = 10;
            // Defaults: timeout 10, failure interval 0, domain cache refresh 30 seconds.
            // SaveMessagesFolder is left as it is.
            ConnectionFailureInterval = 0;
            DomainCacheRefreshInterval = 30;
            InjectMessageProcessedHeader = true;
            InjectSignatureInjectedHeader = true;
            ReportMessageHeaders = false;
            ReportTnefDetails = false;
            ReportMessageContent = false;
        }

        /// <summary>
        /// Deserialises an XML string into this class instance
        /// </summary>
        ///
        /// <param name="xml">
        /// (Required) The XML string to deserialise
        /// </param>
        ///
        /// <returns>
        /// On success a new <see cref="ExtendedSettings"/> instance deserialised from the XML string
        /// </returns>
        public static new ExtendedSettings Deserialise(string xml) {
            // The new instance keeps the values set by its constructor for any element the XML
            // does not contain.
            var instance = new ExtendedSettings();
            using (XmlReader reader = XmlSerialisationUtilities.GetXmlReaderForString(xml, true)) {
                instance.DeserialiseCore(reader);
            }
            return instance;
        }

        /// <summary>
        /// Serialise this instance to the specified <see cref="XmlWriter"/>
        /// </summary>
        ///
        /// <param name="writer">
        /// (Required) THe <see cref="XmlWriter"/> to write the serialised XML to
        /// </param>
        protected override void SerialiseExtended(XmlWriter writer) {
            // write the base properties
            base.SerialiseExtended(writer);

            // write the API-specific properties
            writer.WriteElementString(Constants.XML_ELEMENT_NAME_CONNECTION_TIMEOUT, ConnectionTimeOut, false);
            // The integer values are written with false as the last argument and the booleans with
            // default modes; the effect of these arguments is defined by the writer extensions.
            writer.WriteElementString(Constants.XML_ELEMENT_NAME_CONNECTION_FAILURE_INTERVAL, ConnectionFailureInterval, false);
            writer.WriteElementString(Constants.XML_ELEMENT_NAME_DOMAIN_CACHE_REFRESH_INTERVAL, DomainCacheRefreshInterval, false);
            writer.WriteElementString(Constants.XML_ELEMENT_NAME_INJECT_MESSAGE_PROCESSED_HEADER, InjectMessageProcessedHeader, default(BooleanSerialisationMode), default(OnlyWriteBooleanWhen));
            writer.WriteElementString(Constants.XML_ELEMENT_NAME_INJECT_SIGNATURE_INJECTED_HEADER, InjectSignatureInjectedHeader, default(BooleanSerialisationMode), default(OnlyWriteBooleanWhen));
        }

        /// <summary>
        /// Reads back the elements written by <see cref="SerialiseExtended"/>
        /// </summary>
        protected override void DeserialiseExtended(string elementName, string value) {
            switch (elementName) {
                case Constants.XML_ELEMENT_NAME_CONNECTION_TIMEOUT: ConnectionTimeOut = XmlConvert.ToInt32(value); break;
                case Constants.XML_ELEMENT_NAME_CONNECTION_FAILURE_INTERVAL: ConnectionFailureInterval = XmlConvert.ToInt32(value); break;
                case Constants.XML_ELEMENT_NAME_DOMAIN_CACHE_REFRESH_INTERVAL: DomainCacheRefreshInterval = XmlConvert.ToInt32(value); break;
                case Constants.XML_ELEMENT_NAME_INJECT_MESSAGE_PROCESSED_HEADER: InjectMessageProcessedHeader = Utilities.ConvertArgToBoolean(value, true); break;
                case Constants.XML_ELEMENT_NAME_INJECT_SIGNATURE_INJECTED_HEADER: InjectSignatureInjectedHeader = Utilities.ConvertArgToBoolean(value, true); break;
            }
        }

        /// <summary>
        /// Gets the current connection timeout property value
        /// </summary>
        public int ConnectionTimeOut { get; set; }

        /// <summary>
        /// Gets the current number of connection failures until all connections succeed
        /// </summary>
        public int ConnectionFailureInterval { get; set; }

        /// <summary>
        /// Gets the number of seconds to wait before refreshing the domain cache
        /// </summary>
        public int DomainCacheRefreshInterval { get; set; }

        /// <summary>
        /// Gets whether to add the message processed header for testing
        /// </summary>
        public bool InjectMessageProcessedHeader { get; private set; }

        /// <summary>
        /// Gets whether to add the signature injected header for testing
        /// </summary>
        public bool InjectSignatureInjectedHeader { get; private set; }

        /// <summary>
        /// Gets whether to report message headers during logging
        /// </summary>
        public bool ReportMessageHeaders { get; private set; }

        /// <summary>
        /// Gets whether to report TNEF details during logging
        /// </summary>
        public bool ReportTnefDetails { get; private set; }

        /// <summary>
        /// Gets whether to report messages content during logging
        /// </summary>
        public bool ReportMessageContent { get; private set; }

        ///<summary>
        /// Gets the folder to save messages in as TNEF files on the Transport Agent server
        /// </summary>
        public string SaveMessagesFolder { get; private set; }
    }
}
