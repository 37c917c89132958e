using Evtalor.Common;
using System;
using System.IO;

namespace Evtalor.RuntimeSupport
{
    public class WebAppSettings
    {
        private IUnattendedApplicationLoggingConfiguration _loggingConfiguration;

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public WebAppSettings()
            : this(true)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="loadLoggingConfiguration">Indicates whether the logging configuration needs initialising</param>
        protected WebAppSettings(bool loadLoggingConfiguration)
        {
            if (loadLoggingConfiguration)
            {
                LoadLoggingConfiguration();
            }
        }
        #endregion

        #region Static methods

        /// <summary>
        /// Gets the specified web application setting
        /// </summary>
        /// <param name="name">The name of the setting</param>
        /// <param name="defaultValue">The value to be returned if the setting's value is not specified</param>
        /// <returns>The setting's value or the specified default value</returns>
        public static string GetSetting(string name, string defaultValue)
        {
            string  value = System.Environment.GetEnvironmentVariable(name);

            if (!string.IsNullOrWhiteSpace(value))
            {
                if (value.Equals(Constants.NULL_VALUE))
                {
                    return null;
                }

                return value;
            }
            else
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Gets the specified web application setting
        /// </summary>
        /// <param name="name">The name of the setting</param>
        /// <param name="defaultValue">The value to be returned if the setting's value is not specified or is not valid</param>
        /// <returns>The setting's value or the specified default value</returns>
        public static bool GetSetting(string name, bool defaultValue)
        {
            string stringValue = GetSetting(name, null);

            if (Constants.NULL_VALUE.Equals(System.Environment.GetEnvironmentVariable(name)))
            {
                return false;
            }

            return stringValue.DeserialiseToBoolean(defaultValue);
        }

        /// <summary>
        /// Gets the specified web application setting
        /// </summary>
        /// <param name="name">The name of the setting</param>
        /// <param name="defaultValue">The value to be returned if the setting's value is not specified or is not valid</param>
        /// <param name="throwIfMissingOrInvalid">True to throw an exception if the setting value is missing or invalid</param>
        /// <returns>The setting's value or the specified default value</returns>
        public static ushort GetSetting(string name, ushort defaultValue, bool throwIfMissingOrInvalid = false)
        {
            string stringValue = GetSetting(name, null);

            if (Constants.NULL_VALUE.Equals(System.Environment.GetEnvironmentVariable(name)))
            {
                return (ushort)0;
            }

            // Validate the value
            ushort parsedValue;
            if (ushort.TryParse(stringValue, out parsedValue))
            {
                return parsedValue;
            }
            else if (throwIfMissingOrInvalid)
            {
                if (string.IsNullOrWhiteSpace(stringValue))
                {
                    throw new ApplicationException($"Setting '{name}' is not specified");
                }
                else
                {
                    throw new ApplicationException($"The value '{stringValue}' of setting '{name}' is not a valid integer value");
                }
            }
            else
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Gets the specified web application setting
        /// </summary>
        /// <param name="name">The name of the setting</param>
        /// <param name="defaultValue">The value to be returned if the setting's value is not specified or is not valid</param>
        /// <param name="throwIfMissingOrInvalid">True to throw an exception if the setting value is missing or invalid</param>
        /// <returns>The setting's value or the specified default value</returns>
        public static uint GetSetting(string name, uint defaultValue, bool throwIfMissingOrInvalid = false)
        {
            string stringValue = GetSetting(name, null);

            if (Constants.NULL_VALUE.Equals(System.Environment.GetEnvironmentVariable(name)))
            {
                return (uint)0;
            }

            uint parsedValue;

            // Validate the value
            if (uint.TryParse(stringValue, out parsedValue))
            {
                return parsedValue;
            }
            else if (throwIfMissingOrInvalid)
            {
                if (string.IsNullOrWhiteSpace(stringValue))
                {
                    throw new ApplicationException($"Setting '{name}' is not specified");
                }
                else
                {
                    throw new ApplicationException($"The value '{stringValue}' of setting '{name}' is not a valid integer value");
                }
            }
            else
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Gets the specified web application setting
        /// </summary>
        /// <param name="name">The name of the setting</param>
        /// <returns>The setting's value or null</returns>
        public static DirectoryInfo GetFolder(string name)
        {
            string value = GetSetting(name, null);

            if (!string.IsNullOrEmpty(value))
            {
                return new DirectoryInfo(value);
            }

            return null;
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Loads the logging configuration
        /// </summary>
        protected void LoadLoggingConfiguration()
        {
            string logFileName = GetSetting(VariableNames.LOG_FILE_NAME, null);
            bool verbose = GetSetting(VariableNames.VERBOSE_LOGGING, false);
            bool rawData = GetSetting(VariableNames.RAW_DATA_LOGGING, false);

            _loggingConfiguration = new UnattendedApplicationLoggingConfiguration(logFileName, verbose, rawData, null);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the logging configuration
        /// </summary>
        public IUnattendedApplicationLoggingConfiguration LoggingConfiguration
        {
            get
            {
                return _loggingConfiguration;
            }
        }
        #endregion

        #region Constants

        /// <summary>
        /// Constant values
        /// </summary>
        private static class Constants
        {
            /// <summary>
            /// The string to use to represent NULL
            /// </summary>
            internal const string NULL_VALUE = "<NULL>";
        }

        /// <summary>
        /// Standard variable names
        /// </summary>
        private static class VariableNames
        {
            /// <summary>
            /// The variable name to specify the log file
            /// </summary>
            internal const string LOG_FILE_NAME = "LOG_FILE";

            /// <summary>
            /// The variable name to control the verbose logging
            /// </summary>
            internal const string VERBOSE_LOGGING= "VERBOSE_LOGGING";

            /// <summary>
            /// The variable name to control the raw data logging
            /// </summary>
            internal const string RAW_DATA_LOGGING = "RAW_DATA_LOGGING";
        }
        #endregion
    }
}
