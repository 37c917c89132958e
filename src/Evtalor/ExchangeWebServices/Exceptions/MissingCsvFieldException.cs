using SmartAssembly.Attributes;

namespace Evtalor.ExchangeWebServices.Exceptions
{
    /// <summary>
    /// Describes an exception thrown while attempting to process a CSV file due to it being truncated or having a missing field
    /// </summary>
    [DoNotObfuscateType]
    public sealed class MissingCsvFieldException : ImportFileException
    {
        /// <summary>
        /// Passes through to the CSV overload, so NodeName stays null and NodeType stays None.
        /// </summary>
        internal MissingCsvFieldException(string message, string fieldKey, long recordNumber) : base(message, fieldKey, recordNumber)
        {

        }
    }
}
