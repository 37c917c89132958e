using System;
using System.Xml;
using SmartAssembly.Attributes;

namespace Evtalor.ExchangeWebServices.Exceptions
{
    /// <summary>
    /// Describes an exception thrown while attempting to process an imported Xml file if a setting in the Xml is missing from the file
    /// </summary>
    [DoNotObfuscateType]
    public class MissingSettingException : Exception
    {
        /// <summary>
        /// Creates a new MissingSettingException
        /// </summary>
        /// <param name="settingName">The name of the missing setting</param>
        internal MissingSettingException(string settingName) : base($"The setting '{settingName}' is missing from the extended Out-of-Office settings Xml")
        {
            // The message always refers to the extended Out-of-Office settings XML, whatever
            // caller raises it.
            SettingName = settingName;
        }

        /// <summary>
        /// Gets the name of the node which is missing the setting
        /// </summary>
        public string SettingName { get; private set; }
    }
}
