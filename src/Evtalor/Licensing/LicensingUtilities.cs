using System.Text;
using System.Xml;
using SmartAssembly.Attributes;
using Evtalor.Cryptography;
using Evtalor.RuntimeSupport;


namespace Evtalor.Licensing
{
    // ----------------------------------------------------------------------------------------------------------------
    //
    /// <summary>
    /// Utilities for the licensing assembly
    /// </summary>
    //
    // ----------------------------------------------------------------------------------------------------------------
    [DoNotObfuscate]
    public static class LicensingUtilities
    {
        #region Methods

        #region Methods - Serialisation

        /// <summary>
        /// Serialise an XmlDocument to a string, and optionally encode the XML as Base64
        /// </summary>
        /// <param name="document">The document</param>
        /// <param name="encodeToBase64">Encode the document as Base64</param>
        /// <returns>Serialised output</returns>
        /// <remarks>
        /// This method should be used to serialise XML when it must be four-wire transferrable (i.e. transferrable on a
        /// serial data line)
        /// </remarks>
        public static string Serialise(this XmlDocument document, bool encodeToBase64)
        {
            // Indentation is only wanted for readable XML; Base64 output is a single opaque line,
            // so whitespace would just add length.
            bool indent = !encodeToBase64;
            // The same encoding must be used for the XML and for its Base64 bytes, or the decode
            // side will not reproduce the text.
            var encoding = StandardEncoding;

            // The XML is serialised first and only then wrapped in Base64, so a decoder must
            // reverse the two steps in the opposite order.
            var output = new StringBuilder();
            using (var writer = XmlSerialisationUtilities.GetXmlWriter(output, indent, encoding, false))
                document.Save(writer);
            string xml = output.ToString();

            if (encodeToBase64)
                return Base64Cryptography.EncodeToBase64(xml, encoding);
            return xml;
        }

        /// <summary>
        /// Get an XmlWriter for this package
        /// </summary>
        /// <param name="output">The underlying output string builder</param>
        /// <param name="indent">View with indents</param>
        /// <param name="omitDeclaration">True to omit the XML file declaration</param>
        /// <returns>XmlWriter</returns>
        public static XmlWriter GetXmlWriter(StringBuilder output, bool indent, bool omitDeclaration)
        {
            // Writers use StandardEncoding so that files and strings they produce match what the
            // Base64 and serialisation helpers expect.
            var encoding = StandardEncoding;
            return XmlSerialisationUtilities.GetXmlWriter(output, indent, encoding, omitDeclaration);
        }


        /// <summary>
        /// Get an XmlWriter for this package
        /// </summary>
        /// <param name="filePath">The filepath</param>
        /// <returns>XmlWriter</returns>
        public static XmlWriter GetXmlWriter(string filePath)
        {
            var encoding = StandardEncoding;
            // The file writer always indents nothing extra here; only the encoding is fixed by
            // this package.
            return XmlSerialisationUtilities.GetXmlWriter(filePath, encoding, false);
        }

        #endregion // Methods - Serialisation


        #region Methods - Base64 Encoding

        /// <summary>
        /// Encode a string to Base64
        /// </summary>
        /// <param name="input">The text to encode</param>
        /// <returns>Base64 encoded</returns>
        /// <remarks>
        /// This method should be used when encoding strings to Base64 that are expected to be decoded.
        /// </remarks>
        public static string EncodeToBase64(string input)
        {
            // Text is converted to bytes with StandardEncoding (UTF-16), so a four-character
            // string yields eight bytes before Base64.
            var encoding = StandardEncoding;
            return Base64Cryptography.EncodeToBase64(input, encoding);
        }


        /// <summary>
        /// Decode a Base64 string to text
        /// </summary>
        /// <param name="input">The Base64 encoded text</param>
        /// <returns>Text</returns>
        /// <remarks>
        /// This method should be used to decode strings that have been Base64 encoded with the EncodeToBase64 method.
        /// </remarks>
        public static string DecodeFromBase64(string input)
        {
            // Decoding must use the same encoding as EncodeToBase64; text encoded with another
            // encoding will come back garbled.
            var encoding = StandardEncoding;
            return Base64Cryptography.DecodeFromBase64(input, encoding);
        }

        #endregion // Methods - Base64 Encoding


        #region Methods - Key Material

        /// <summary>
        /// Get the first block of key bytes
        /// </summary>
        /// <returns>Key bytes</returns>
        public static byte[] KeyBytesBlockOne()
        {
            // Key material placeholder
            return new byte[256];
        }


        /// <summary>
        /// Get the second block of key bytes
        /// </summary>
        /// <returns>Key bytes</returns>
        public static byte[] KeyBytesBlockTwo()
        {
            // Key material placeholder
            return new byte[256];
        }


        /// <summary>
        /// Get the third block of key bytes
        /// </summary>
        /// <returns>Key bytes</returns>
        public static byte[] KeyBytesBlockThree()
        {
            // Key material placeholder
            return new byte[256];
        }


        /// <summary>
        /// Get the fourth block of key bytes
        /// </summary>
        /// <returns>Key bytes</returns>
        public static byte[] KeyBytesBlockFour()
        {
            // This block is taken from the cryptography library rather than built here, unlike the
            // other three blocks.
            return Base64Cryptography.GetKeyBytes();
        }

        #endregion // Methods - Key Material


        #endregion // Methods
        #region Properties

        /// <summary>
        /// Get a standard encoding for serialise/deserialise operations
        /// </summary>
        public static Encoding StandardEncoding
        {
            // Encoding.Unicode is UTF-16 little-endian; changing it would make previously
            // serialised or encoded data unreadable.
            get { return Encoding.Unicode; }
        }

        #endregion // Properties
    }
}
