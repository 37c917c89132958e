/*
 * Rebuilds one installed-template entry from its XML element, tied to the given folder.
 */
using System;
using System.IO;
using System.Xml;
using Evtalor.RuntimeSupport;

namespace Evtalor.EmailSignatureManager.Shared.Models
{
    public partial class InstalledTemplateInfo
    {
        /// <summary>
        /// Reads an entry written by Serialise; the entry is not deployed until MarkDeployed. Null for an entry without a name.
        /// </summary>
        internal static InstalledTemplateInfo Deserialise(XmlElement element, DirectoryInfo folder)
        {
            string name = element[Constants.XML_ELEMENT_NAME_NAME]?.InnerText;
            if (string.IsNullOrWhiteSpace(name))
                return null;

            // GetAttribute returns an empty string for a missing attribute, and false is passed as
            // the fallback for it.
            var info = new InstalledTemplateInfo(folder, element.GetAttribute(Constants.XML_ATTRIBUTE_NAME_IS_STATIONERY).DeserialiseToBoolean(false));
            info.Name = name;
            // The key comes from GetDictionaryKey, so it matches the keys Load uses to drop
            // duplicates.
            info.Key = GetDictionaryKey(name);
            // Absent and empty checksums both become null, the same value CalculateChecksum gives
            // when the file is missing.
            info.HtmlChecksum = NullIfEmpty(element[Constants.XML_ELEMENT_NAME_HTML_CHECKSUM]?.InnerText);
            info.PlainTextChecksum = NullIfEmpty(element[Constants.XML_ELEMENT_NAME_PLAIN_TEXT_CHECKSUM]?.InnerText);
            return info;
        }

        private static string NullIfEmpty(string text) => string.IsNullOrEmpty(text) ? null : text;
    }
}
