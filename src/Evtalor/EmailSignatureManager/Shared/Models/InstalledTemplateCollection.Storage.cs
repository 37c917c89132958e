/*
 * Writes the record of deployed templates for one folder as an XML file and reads it back. Save
 * stores Source and WhenGeneratedUtc on the collection, then writes only the entries returned by
 * GetDeployedTemplates, inside a Templates element with a Count attribute. Load rebuilds a
 * collection from that file, skipping unnamed entries and keeping the first entry for any
 * duplicate key.
 */
using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Xml;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.RuntimeSupport;

namespace Evtalor.EmailSignatureManager.Shared.Models
{
    internal partial class InstalledTemplateCollection
    {
        /// <summary>
        /// Writes the record file of the folder: the source and generation time (signatures only) and the templates
        /// deployed this run.
        /// </summary>
        internal void Save(DirectoryInfo folder, string basisFileName, ConnectionType? source = null, DateTime? whenGeneratedUtc = null)
        {
            // Both properties are overwritten even with null, so a save without them clears the
            // values Load read.
            Source = source;
            WhenGeneratedUtc = whenGeneratedUtc;

            // The writer creates its file in this folder, so the folder must exist first.
            if (!folder.Exists)
                folder.Create();

            // Only entries deployed this run are written, so templates that were loaded but not
            // redeployed drop out of the record at the next Load.
            var deployed = GetDeployedTemplates();
            using (XmlWriter writer = XmlSerialisationUtilities.GetXmlWriter(Path.Combine(folder.FullName, basisFileName), Encoding.Unicode, true))
            {
                writer.WriteStartElement(Constants.XML_ROOT_ELEMENT_NAME);
                if (source != null)
                    writer.WriteElementString(Constants.XML_ELEMENT_NAME_SOURCE, source.Value);
                if (whenGeneratedUtc != null)
                    writer.WriteElementString(Constants.XML_ELEMENT_NAME_WHEN_GENERATED, whenGeneratedUtc.Value, false);

                writer.WriteStartElement(Constants.XML_ELEMENT_NAME_TEMPLATES);
                // Count comes from the same list the loop walks, so it matches the number of
                // entries written.
                writer.WriteAttributeString(Constants.XML_ATTRIBUTE_NAME_COUNT, deployed.Count.ToString());
                foreach (InstalledTemplateInfo info in deployed)
                    info.Serialise(writer, true);
                writer.WriteEndElement();

                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Reads the record file of the folder, or null when there is none. Loaded entries are not yet deployed this run.
        /// </summary>
        internal static InstalledTemplateCollection Load(DirectoryInfo folder, string basisFileName, TemplateType type)
        {
            string fileName = Path.Combine(folder.FullName, basisFileName);
            // A missing file gives null rather than an empty collection, which lets
            // InstalledTemplatesManager fall back to the legacy file.
            if (!File.Exists(fileName))
                return null;

            var document = new XmlDocument();
            document.Load(fileName);
            XmlElement root = document.DocumentElement;

            var collection = new InstalledTemplateCollection(type);
            string source = root[Constants.XML_ELEMENT_NAME_SOURCE]?.InnerText;
            // A blank or absent value leaves Source unset, and the default ConnectionType is
            // passed as the fallback for unreadable text.
            if (!string.IsNullOrWhiteSpace(source))
                collection.Source = source.DeserialiseCaseInsensitive(default(ConnectionType));
            string generated = root[Constants.XML_ELEMENT_NAME_WHEN_GENERATED]?.InnerText;
            // WhenGeneratedUtc is read as UTC, with DateTime.MinValue passed as the fallback.
            if (!string.IsNullOrWhiteSpace(generated))
                collection.WhenGeneratedUtc = generated.DeserialiseToDateTime(DateTimeKind.Utc, DateTime.MinValue);

            XmlElement templates = root[Constants.XML_ELEMENT_NAME_TEMPLATES];
            if (templates != null)
            {
                // OfType skips comments and text nodes, so only elements are read. The Count
                // attribute is ignored when reading.
                foreach (XmlElement element in templates.ChildNodes.OfType<XmlElement>())
                {
                    InstalledTemplateInfo info = InstalledTemplateInfo.Deserialise(element, folder);
                    // Deserialise gives null for an entry without a name. The first entry with a
                    // given key is kept and later duplicates are dropped, so Add never meets a key
                    // it already holds.
                    if (info != null && !collection.ContainsKey(info.Key))
                        collection.Add(info.Key, info);
                }
            }

            return collection;
        }
    }
}
