using System;
using System.IO;
using System.Text;
using System.Xml;
using Evtalor.Common;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.RuntimeSupport;

namespace Evtalor.EmailSignatureManager.Shared.Models
{
    public partial class InstalledTemplateInfo
    {
        internal static class Constants
        {
            internal const string XML_ELEMEMT_NAME_ROOT = "InstalledTemplate";
            internal const string XML_ATTRIBUTE_NAME_IS_STATIONERY = "IsStationery";
            internal const string XML_ELEMENT_NAME_NAME = "Name";
            internal const string XML_ELEMENT_NAME_HTML_CHECKSUM = "HtmlChecksum";
            internal const string XML_ELEMENT_NAME_PLAIN_TEXT_CHECKSUM = "PlainTextChecksum";
        }

        #region Private Methods

        private InstalledTemplateInfo(DirectoryInfo folder, Boolean isStationery)
        {
            Name = null;
            Folder = folder;
            IsStationery = isStationery;

            HtmlChecksum = null;
            PlainTextChecksum = null;

            WasDeployed = false;

            LegacyKey = null;
            Key = null;
        }

        /// <summary>
        /// Key is always the lower-cased Name, so lookups by name ignore case; a null name throws
        /// here. Checksums are read from the folder only for deployed templates.
        /// </summary>
        private InstalledTemplateInfo(String name, DirectoryInfo folder, Boolean isStationery, Boolean wasDeployed, String legacyKey)
            : this(folder, isStationery)
        {
            Name = name;
            WasDeployed = wasDeployed;

            LegacyKey = legacyKey;
            Key = GetDictionaryKey(Name);

            if (wasDeployed)
            {
                CalculateChecksums(true, true);
            }
        }

        #endregion


        #region Internal Methods

        internal InstalledTemplateInfo(String name, DirectoryInfo folder, Boolean isStationery, Boolean wasDeployed)
            : this(name, folder, isStationery, wasDeployed, null)
        {
        }

        /// <summary>
        /// Legacy entries are never deployed and have no checksums, so HasChanged reports them as
        /// changed until MarkDeployed is called.
        /// </summary>
        internal InstalledTemplateInfo(String name, DirectoryInfo folder, Boolean isStationery, String legacyKey)
            : this(name, folder, isStationery, false, legacyKey)
        {
        }

        #endregion


        #region Public Properties

        public String Name { get; private set; }

        public DirectoryInfo Folder { get; }

        public Boolean IsStationery { get; }

        #endregion


        #region Internal Properties

        internal String HtmlChecksum { get; private set; }

        internal String PlainTextChecksum { get; private set; }

        public Boolean WasDeployed { get; private set; }

        internal String LegacyKey { get; }

        internal String Key { get; private set; }

        #endregion


        #region Public Methods

        /// <summary>
        /// Returns true when the stored checksum for the format is null, which is the case for a
        /// template that was never deployed, and also for any format other than HTML or PlainText.
        /// </summary>
        public Boolean HasChanged(String content, TemplateFormat format, Boolean savedAsUnicode)
        {
            Boolean changed = true;

            // Get the content encoding preamble and content in byte form so that
            // we have the actual content data as it was written to the disk file
            Byte[] contentAsBytes = null;

            // Null content is hashed as zero bytes, so it matches only a checksum that was itself
            // taken from empty data.
            if (content != null)
            {
                Byte[] preamble = null;
                Byte[] data = null;

                if (savedAsUnicode)
                {
                    preamble = Encoding.Unicode.GetPreamble();
                    data = Encoding.Unicode.GetBytes(content);
                }
                else
                {
                    // ASCII has an empty preamble and writes '?' for any non-ASCII character, so
                    // the hash matches only if the file was written the same lossy way.
                    preamble = Encoding.ASCII.GetPreamble();
                    data = Encoding.ASCII.GetBytes(content);
                }

                // Example: "ab" saved as Unicode gives the 2 byte UTF-16 preamble plus 4 data
                // bytes, 6 in all; saved as ASCII it gives 2 bytes.
                contentAsBytes = new Byte[preamble.Length + data.Length];

                // Put the byte encoding preamble first to act as a signal to anyone decoding the data that contains text,
                // otherwise the bytes will be thought to represent an image and picture display software will fail
                Buffer.BlockCopy(preamble, 0, contentAsBytes, 0, preamble.Length);
                Buffer.BlockCopy(data, 0, contentAsBytes, preamble.Length, data.Length);
            }
            else
            {
                contentAsBytes = new Byte[0];
            }


            // We calculate the length and checksum to characterise the content. We chose not to calculate
            // and store the full checksum, because with full checksums we would need to read all of the
            // installed signature template files, like we do for deployment packages, every time we stored
            // the parameters, which given the number of templates that could be processed could dramatically
            // affect runtime performance. With a checksum and length derived from the content rather than
            // the file properties themselves, we can maintain the state file with accurate data.
            String actualChecksum = contentAsBytes.GenerateFormattedSha1Hash(false);

            if (format == TemplateFormat.HTML)
            {
                changed = (String.Equals(HtmlChecksum, actualChecksum, StringComparison.Ordinal) == false);
            }
            else if (format == TemplateFormat.PlainText)
            {
                changed = (String.Equals(PlainTextChecksum, actualChecksum, StringComparison.Ordinal) == false);
            }

            return changed;
        }

        #endregion


        #region Internal Methods

        /// <summary>
        /// Only the formats actually written get new checksums; the other format keeps its earlier
        /// value, which may still be null.
        /// </summary>
        internal void MarkDeployed(Boolean wasHtmlWritten, Boolean wasPlainTextWritten)
        {
            WasDeployed = true;

            CalculateChecksums(wasHtmlWritten, wasPlainTextWritten);
        }

        #endregion


        #region Private Methods

        private void CalculateChecksums(Boolean updateHtml, Boolean updatePlainText)
        {
            if (updateHtml)
            {
                HtmlChecksum = CalculateChecksum(Folder, Name, TemplateFormat.HTML);
            }

            if (updatePlainText)
            {
                PlainTextChecksum = CalculateChecksum(Folder, Name, TemplateFormat.PlainText);
            }
        }

        #endregion


        #region Internal Methods

        /// <summary>
        /// Callers that build keys themselves must use this method so that their keys match Key.
        /// </summary>
        internal static String GetDictionaryKey(String name)
        {
            return name.ToLowerInvariant();
        }

        /// <summary>
        /// With onlyIfDeployed false, every template is written, including ones whose checksum
        /// elements are null.
        /// </summary>
        internal void Serialise(XmlWriter writer, Boolean onlyIfDeployed)
        {
            if ((WasDeployed == true) || (onlyIfDeployed == false))
            {
                writer.WriteStartElement(Constants.XML_ELEMEMT_NAME_ROOT);

                // XmlWriter requires attributes before any child content, so this must stay ahead
                // of the element writes.
                writer.WriteAttributeString(Constants.XML_ATTRIBUTE_NAME_IS_STATIONERY, IsStationery);

                writer.WriteElementString(Constants.XML_ELEMENT_NAME_NAME, Name);
                writer.WriteElementString(Constants.XML_ELEMENT_NAME_HTML_CHECKSUM, HtmlChecksum, true);
                writer.WriteElementString(Constants.XML_ELEMENT_NAME_PLAIN_TEXT_CHECKSUM, PlainTextChecksum, true);

                writer.WriteEndElement();
            }
        }

        #endregion
    }
}
