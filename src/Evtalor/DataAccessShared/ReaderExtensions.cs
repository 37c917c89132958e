using System;
using System.Data;
using System.Data.SqlClient;
using Evtalor.Common;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.Enumerations;

namespace Evtalor.DataAccessShared
{
    /// <summary>
    /// Defines extension methods that allow opening, fetch and reading data from a data reader.
    /// </summary>
    public static class ReaderExtensions
    {
        #region Methods

        /// <summary>
        /// Determines whether the given data reader has a data field with the specified name.
        /// </summary>
        /// <param name="reader">The data reader to access.</param>
        /// <param name="fieldName">The field name to check existence for.</param>
        /// <returns>Whether the reader contains a field of the specified name.
        /// </returns>
        /// <exception cref="ArgumentException">Thrown when the reader or field name argument cannot be an empty reference.</exception>
        /// <exception cref="ArgumentNullException">Thrown when the reader or field name argument cannot be an empty reference.</exception>
        public static bool ContainsField(this IDataReader reader, string fieldName)
        {
            Guard.NotNull("reader", reader);
            Guard.NotNullEmptyOrWhitespace("fieldName", fieldName);

            // A field counts as present only if its metadata reports a type. The name match
            // ignores case.
            return (reader.GetFieldType(fieldName) != null);
        }

        /// <summary>
        /// Retrieves the type of a field from a data reader based on its name by iterating the reader metadata.
        /// This method serves as a consistent alternative to other non-framework managed provider implementations.
        /// </summary>
        /// <param name="reader">The data reader to access.</param>
        /// <param name="fieldName">The field name to obtain the field type from.</param>
        /// <returns>The field type.</returns>
        /// <exception cref="ArgumentException">Thrown when the reader or field name argument cannot be an empty reference.</exception>
        /// <exception cref="ArgumentNullException">Thrown when the reader or field name argument cannot be an empty reference.</exception>
        public static System.Type GetFieldType(this IDataReader reader, string fieldName)
        {
            Guard.NotNull("reader", reader);
            Guard.NotNullEmptyOrWhitespace("fieldName", fieldName);

            System.Type fieldType = null;

            // The field list is scanned linearly instead of using GetOrdinal, because some
            // providers throw from GetOrdinal or treat case differently. A missing field gives
            // null here instead of an exception.
            for (int index = 0; index < reader.FieldCount; index++)
            {
                string readerField = reader.GetName(index);

                if (fieldName.Equals(readerField, StringComparison.OrdinalIgnoreCase))
                {
                    fieldType = reader.GetFieldType(index);
                    break;
                }
            }

            return fieldType;
        }

        /// <summary>
        /// Retrieves the value of a field from a data reader based on its name by iterating the reader metadata.
        /// This method serves as a consistent alternative to other non-framework managed provider implementations.
        /// </summary>
        /// <param name="reader">The data reader to access.</param>
        /// <param name="fieldName">The field name to obtain the field value from.</param>
        /// <param name="defaultIfNull">Optional default value to be used when the field is not found or its value is
        /// null.</param>
        /// <param name="allowMissing">Optional parameter to allow the field to not be there. Default value will be
        /// returned in this scenario.</param>
        /// <returns>The typed field value, usually from a query execution.</returns>
        /// <exception cref="ArgumentException">Thrown when the reader or field name argument cannot be an empty reference.</exception>
        /// <exception cref="ArgumentNullException">Thrown when the reader or field name argument cannot be an empty reference.</exception>
        /// <exception cref="InvalidCastException">Thrown when the field value cannot be casted to the requested type.</exception>
        public static TDataType GetFieldValue<TDataType>(this IDataReader reader, string fieldName,
                                                         TDataType defaultIfNull = default, bool allowMissing = false)
        {
            Guard.NotNull("reader", reader);
            Guard.NotNullEmptyOrWhitespace("fieldName", fieldName);

            System.Type requestType = typeof(TDataType);

            // When allowMissing is false, the indexer below is what reports an absent field.
            if (allowMissing && !reader.ContainsField(fieldName))
            {
                return defaultIfNull;
            }

            // DateTime requests are routed to GetDateTimeFieldValue with an Unspecified kind.
            // Every use of this path is logged as a warning.
            if (requestType == typeof(DateTime))
            {
                ApplicationLog.WriteLine(ReportLogLevel.Warning, false,
                                         "Requested date/time field '{0}' through the generic GetFieldValue instead of using GetDateTimeFieldValue",
                                         fieldName);

                // Convert.ToDateTime on a default DateTime gives DateTime.MinValue.
                DateTime desiredDefault = Convert.ToDateTime(defaultIfNull);

                return (TDataType)Convert.ChangeType(
                    reader.GetDateTimeFieldValue(fieldName, desiredDefault, DateTimeKind.Unspecified),
                    requestType);
            }

            return QueryUtilities.GetFieldValue<TDataType>(reader[fieldName], defaultIfNull);
        }

        /// <summary>
        /// Retrieves the value of field from a data reader and translates it into a triple state value,
        /// in which the data value is considered to be either positive, negative or unset.
        /// </summary>
        /// <param name="reader">The data reader to access.</param>
        /// <param name="fieldName">The field name to obtain the field value from.</param>
        /// <param name="allowMissing">Optional parameter to allow the field to not be there. Unset will be
        /// returned in this scenario.</param>
        /// <returns>The translated value, or unset when the field is allowed to be missing and was not found.</returns>
        /// <exception cref="InvalidCastException">Thrown when the field value cannot be casted to the requested type.</exception>
        public static TripleState GetTripleStateFieldValue(this IDataReader reader, string fieldName,
                                                           bool allowMissing = false)
        {
            // This method has no argument guards. A null reader fails on the indexer instead.
            if (allowMissing && !reader.ContainsField(fieldName))
            {
                return TripleState.Unset;
            }

            return QueryUtilities.GetTripleStateValue(reader[fieldName]);
        }

        /// <summary>
        /// Retrieves the typed date value of a field from a data reader based on its name by iterating the reader
        /// metadata. Then, the date value will have its Date Kind adjusted.
        /// This method serves as a consistent alternative to other non-framework managed provider implementations.
        /// </summary>
        /// <param name="reader">The data reader to access.</param>
        /// <param name="fieldName">The field name to obtain the field date value from.</param>
        /// <param name="defaultIfNull">Optional default value to be used when the field is not found or its value is
        /// null.</param>
        /// <param name="kind">The kind to assign to the retrieved date value, if successful.</param>
        /// <returns>The typed date field value, usually from a query execution.</returns>
        public static DateTime GetDateTimeFieldValue(this IDataReader reader, string fieldName,
                                                     DateTime defaultIfNull = default, DateTimeKind kind = DateTimeKind.Unspecified)
        {
            DateTime value = defaultIfNull;
            // An absent field throws from the indexer. defaultIfNull covers only DBNull and other
            // non-DateTime values.
            object rawValue = reader[fieldName];

            if (rawValue is DateTime)
            {
                DateTime newValue = (DateTime)rawValue;
                value = QueryUtilities.GetDateTimeFieldValue(newValue, kind);
            }

            return value;
        }

        #endregion
    }
}
