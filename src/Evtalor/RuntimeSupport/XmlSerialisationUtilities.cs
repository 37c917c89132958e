using System.IO;
using System.Text;
using System.Xml;

namespace Evtalor.RuntimeSupport
{
    /// <summary>Builds the XML writers and readers used to serialise settings, messages and files.</summary>
    public static class XmlSerialisationUtilities
    {
        /// <summary>A writer into <paramref name="sb"/>; <paramref name="encoding"/> is the one named in the declaration (UTF-16 if null).</summary>
        public static XmlWriter GetXmlWriter(StringBuilder sb, bool indent = false, Encoding encoding = null, bool omitDeclaration = false)
        {
            var settings = new XmlWriterSettings
            {
                Indent = indent,
                Encoding = encoding ?? Encoding.Unicode,
                OmitXmlDeclaration = omitDeclaration
            };
            return XmlWriter.Create(new EncodedStringWriter(sb, settings.Encoding), settings);
        }

        /// <summary>A writer that creates (or replaces) the file <paramref name="path"/>.</summary>
        public static XmlWriter GetXmlWriter(string path, Encoding encoding, bool indent = false)
        {
            var settings = new XmlWriterSettings { Indent = indent, Encoding = encoding ?? Encoding.Unicode };
            return XmlWriter.Create(path, settings);
        }

        /// <summary>
        /// A reader over the XML text, positioned on its root element; without a declaration the text is read as a
        /// fragment.
        /// </summary>
        public static XmlReader GetXmlReaderForString(this string xml, bool includesXmlDeclaration = true)
        {
            var settings = new XmlReaderSettings
            {
                IgnoreWhitespace = true,
                ConformanceLevel = includesXmlDeclaration ? ConformanceLevel.Document : ConformanceLevel.Fragment
            };
            XmlReader reader = XmlReader.Create(new StringReader(xml ?? string.Empty), settings);
            reader.MoveToContent();
            return reader;
        }

        /// <summary>As the other form; with <paramref name="emptyStringOK"/> an empty text gives a reader with no content.</summary>
        public static XmlReader GetXmlReaderForString(string xml, bool emptyStringOK, bool includesXmlDeclaration = true)
        {
            if (emptyStringOK && string.IsNullOrWhiteSpace(xml))
            {
                return XmlReader.Create(new StringReader(string.Empty), new XmlReaderSettings { ConformanceLevel = ConformanceLevel.Fragment });
            }

            return GetXmlReaderForString(xml, includesXmlDeclaration);
        }

        /// <summary>A reader over the XML file <paramref name="path"/>.</summary>
        public static XmlReader GetXmlReader(string path)
        {
            return XmlReader.Create(path, new XmlReaderSettings { IgnoreWhitespace = true });
        }

        /// <summary>A string writer that reports the chosen encoding, so the declaration names it.</summary>
        private sealed class EncodedStringWriter : StringWriter
        {
            private readonly Encoding _encoding;

            internal EncodedStringWriter(StringBuilder sb, Encoding encoding) : base(sb)
            {
                _encoding = encoding;
            }

            public override Encoding Encoding => _encoding;
        }
    }
}
