/*
 * Describes one output column: a lookup key, the text written for it in the header row, and the
 * single type its values must have, with object meaning any type.
 */
using System;

namespace Evtalor.ThirdParty.ClassLibraries.Csv
{
    public sealed class CsvField
    {
        /// <summary>
        /// Create a new field which can be used in the CSV writer
        /// </summary>
        /// <param name="key">The key that can be used to retrieve the current value of this field
        /// from the writer</param>
        /// <param name="header">The value used for this field in the header row</param>
        /// <param name="type">The data type of the field - if omitted all values will be accepted,
        /// if specified then only values of the same type will allowed.</param>
        public CsvField(string key, string header, Type type = null)
        {
            Key = key;
            Header = header;
            // A null type becomes typeof(object), which the writer treats as accepting every
            // value; any other type must equal the value's runtime type exactly, so subclasses are
            // rejected.
            DataType = type ?? typeof(object);
        }

        /// <summary>
        /// The key that can be used to retrieve the current value of this field
        /// from the writer
        /// </summary>
        public string Key { get; }

        /// <summary>
        /// The value used for this field in the header row
        /// </summary>
        public string Header { get; }

        /// <summary>
        /// The data type of the field - if omitted all values will be accepted,
        /// if specified then only values of the same type will allowed.
        /// </summary>
        public Type DataType { get; }
    }
}
