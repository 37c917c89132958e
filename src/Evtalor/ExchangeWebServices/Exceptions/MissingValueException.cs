using System.Xml;
using SmartAssembly.Attributes;

namespace Evtalor.ExchangeWebServices.Exceptions
{
    /// <summary>
    /// Describes an exception thrown while attempting to process an Xml file due to a node's value being missing
    /// </summary>
    [DoNotObfuscateType]
    public sealed class MissingValueException : ImportFileException
    {
        /// <summary>
        /// Chains to the message-only base constructor, so the reader is not used. NodeName,
        /// NodeType and LineOrRecordNumber keep their defaults.
        /// </summary>
        internal MissingValueException(string message, XmlReader reader) : base(message)
        {
            
        }
    }
}
