using System;
using System.Data;
using System.Text;
using Evtalor.Common;

namespace Evtalor.DataAccessShared
{
    /// <summary>
    /// Defines an extension class for objects of type DataRow that allow performing operations in a standardized manner.
    /// </summary>
    public static class RowExtensions
    {
        #region Methods

        /// <summary>
        /// Determines whether the given data row has a column that matches the specified name.
        /// </summary>
        /// <param name="row">The data row to access.</param>
        /// <param name="fieldName">The field name to check existence for.</param>
        /// <returns>Whether the row contains a column of the specified name.
        /// </returns>
        public static bool ContainsField(this DataRow row, string fieldName)
        {
            Guard.NotNull("row", row);
            Guard.NotNullEmptyOrWhitespace("fieldName", fieldName);

            return (row.GetFieldType(fieldName) != null);
        }

        /// <summary>
        /// Retrieves the type of a column on a data row based on its name by iterating the row metadata.
        /// </summary>
        /// <param name="row">The data row to access.</param>
        /// <param name="fieldName">The column name to obtain the field type from.</param>
        /// <returns>The field type.</returns>
        /// <exception cref="ArgumentException">Thrown when the row or field name argument cannot be an empty reference.</exception>
        /// <exception cref="ArgumentNullException">Thrown when the row or field name argument cannot be an empty reference.</exception>
        public static System.Type GetFieldType(this DataRow row, string fieldName)
        {
            Guard.NotNull("row", row);
            Guard.NotNullEmptyOrWhitespace("fieldName", fieldName);

            System.Type fieldType = null;
            DataTable table = row.Table;

            // The column collection does name lookup without case sensitivity and returns null
            // when there is no match, so a missing column gives a null type.
            if (table != null && table.Columns != null)
            {
                DataColumn column = table.Columns[fieldName];

                if (column != null)
                {
                    fieldType = column.DataType;
                }
            }

            return fieldType;
        }

        /// <summary>
        /// Retrieves the typed date value of a column on a data row based on its name by iterating the row metadata.
        /// Then, the date value will have its Date Kind adjusted.
        /// </summary>
        /// <param name="row">The data row to access.</param>
        /// <param name="fieldName">The column name to obtain the field date value from.</param>
        /// <param name="defaultIfNull">Optional default value to be used when the field is not found or its value is
        /// null.</param>
        /// <param name="kind">The kind to assign to the retrieved date value, if successful.</param>
        /// <returns>The typed date field value, usually from a query execution.</returns>
        /// <exception cref="ArgumentException">Thrown when the row or field name argument cannot be an empty reference.</exception>
        /// <exception cref="ArgumentNullException">Thrown when the row or field name argument cannot be an empty reference.</exception>
        /// <exception cref="InvalidCastException">Thrown when the field value cannot be casted to the requested type.</exception>
        public static DateTime GetDateTimeFieldValue(this DataRow row, string fieldName,
                                                     DateTime defaultIfNull, DateTimeKind kind)
        {
            Guard.NotNull("row", row);
            Guard.NotNullEmptyOrWhitespace("fieldName", fieldName);

            DateTime value = defaultIfNull;
            // Unlike GetFieldType, indexing a missing column throws.
            object rawValue = row[fieldName];

            if (rawValue is DateTime)
            {
                DateTime newValue = (DateTime)rawValue;
                value = QueryUtilities.GetDateTimeFieldValue(newValue, kind);
            }

            return value;
        }

        /// <summary>
        /// Updates the value of the given field name on a data row, detecting actual change and setting
        /// the value to DBNull when provided new value is null.
        /// </summary>
        /// <param name="row">The data row to modify.</param>
        /// <param name="fieldName">The column name to be updated.</param>
        /// <param name="newValue">The new value to be assigned to the column.</param>
        /// <returns>True when the column value was different and has been updated. False otherwise.</returns>
        /// <exception cref="ArgumentException">Thrown when the row or field name argument cannot be an empty reference.</exception>
        /// <exception cref="ArgumentNullException">Thrown when the row or field name argument cannot be an empty reference.</exception>
        public static bool UpdateFieldValue(this DataRow row, string fieldName, StringBuilder newValue)
        {
            Guard.NotNull("row", row);
            Guard.NotNullEmptyOrWhitespace("fieldName", fieldName);

            // A null builder becomes null, which is stored as DBNull further on.
            string textValue = (newValue != null) ? newValue.ToString() : null;

            return row.UpdateFieldValue(fieldName, textValue);
        }

        /// <summary>
        /// Updates the value of the given field name on a data row, detecting actual change and setting
        /// the value to DBNull when provided new value is null.
        /// </summary>
        /// <param name="row">The data row to modify.</param>
        /// <param name="fieldName">The column name to be updated.</param>
        /// <param name="newValue">The new value to be assigned to the column.</param>
        /// <returns>True when the column value was different and has been updated. False otherwise.</returns>
        /// <exception cref="ArgumentException">Thrown when the row or field name argument cannot be an empty reference.</exception>
        /// <exception cref="ArgumentNullException">Thrown when the row or field name argument cannot be an empty reference.</exception>
        public static bool UpdateFieldValue(this DataRow row, string fieldName, object newValue)
        {
            Guard.NotNull("row", row);
            Guard.NotNullEmptyOrWhitespace("fieldName", fieldName);

            object oldValue = row[fieldName];

            // DateTime.MinValue is treated as "no date" and stored as DBNull, so writing MinValue
            // over a null column counts as no change.
            if (newValue is DateTime)
            {
                DateTime check = (DateTime)newValue;

                if (check == DateTime.MinValue)
                {
                    newValue = DBNull.Value;
                }
            }

            bool hasChanged = false;

            // null and DBNull are treated as the same value in both directions. A pair made of
            // null and DBNull is never reported as a change.
            if (oldValue == null && newValue != null)
            {
                hasChanged = (newValue != DBNull.Value);
            }
            else if (oldValue != null && newValue == null)
            {
                hasChanged = (oldValue != DBNull.Value);
            }
            else if (oldValue == DBNull.Value && newValue == DBNull.Value)
            {
                hasChanged = false;
            }
            else if (oldValue is string && newValue is string)
            {
                // Strings are compared by value with case sensitivity, so "A" replacing "a" counts
                // as a change.
                hasChanged = !(object.Equals(oldValue, newValue));
            }
            else if (oldValue != null && newValue != null)
            {
                // Equals also checks the type, so a boxed 1 (int) against 1L (long) counts as
                // changed.
                hasChanged = !(oldValue.Equals(newValue));
            }

            // The row is written only when the value differs. This keeps unchanged rows out of the
            // Modified state.
            if (hasChanged)
            {
                if (newValue != null)
                {
                    row[fieldName] = newValue;
                }
                else
                {
                    row[fieldName] = DBNull.Value;
                }
            }

            return hasChanged;
        }

        #endregion
    }
}
