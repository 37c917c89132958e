using System.Xml;
using SmartAssembly.Attributes;

namespace Evtalor.ExchangeWebServices.Exceptions
{
    /// <summary>
    /// Describes an exception thrown while attempting to process an imported file.
    /// </summary>
    [DoNotObfuscateType]
    public abstract class ImportFileException : System.Exception
    {
        /// <summary>
        /// Creates a new ImportFileException object
        /// </summary>
        /// <param name="message">The exception message</param>
        protected ImportFileException(string message) : base(message)
        {
            // These are the defaults for every overload. XML fields stay None or null for CSV
            // errors, and the CSV fields stay null or 0 for XML errors.
            NodeName = null;
            NodeType = XmlNodeType.None;

            FieldKey = null;
            // A value of 0 means no line or record is known, so callers should treat 0 as unset
            // rather than as a real position.
            LineOrRecordNumber = 0;
        }

        /// <summary>
        /// Creates a new ImportFileException object based on an Xml reader object
        /// </summary>
        /// <param name="message">The exception message</param>
        /// <param name="reader">The Xml reader object which is being processed</param>
        protected ImportFileException(string message, XmlReader reader) : this(message)
        {
            // Reads the reader's current node, so the reader must still be on the node that caused
            // the error when this runs. A null reader throws here.
            NodeName = reader.Name;
            NodeType = reader.NodeType;
        }

        /// <summary>
        /// Creates a new ImportFileException object based on an Csv
        /// </summary>
        /// <param name="message">The exception message</param>
        /// <param name="fieldKey">The field key of the missing field</param>
        /// <param name="recordNumber">The record number in which the field was missing from</param>
        protected ImportFileException(string message, string fieldKey, long recordNumber) : this(message)
        {
            FieldKey = fieldKey;
            LineOrRecordNumber = recordNumber;
        }

        /// <summary>
        /// Gets the specific node name causing the exception. Xml files only.
        /// </summary>
        public string NodeName { get; private set; }

        /// <summary>
        /// Gets the specific node type causing the exception. Xml files only.
        /// </summary>
        public XmlNodeType NodeType { get; private set; }

        /// <summary>
        /// Gets the specific field key causing the exception. Csv files only.
        /// </summary>
        public string FieldKey { get; private set; }

        /// <summary>
        /// Gets the specific line or record number causing the exception.
        /// </summary>
        public long LineOrRecordNumber { get; private set; }
    }
}
