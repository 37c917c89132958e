/*
 * Reads the first value of a directory property collection as a requested type, with one overload
 * for search results and one for live entries. Both return the value directly when it already has
 * that type and otherwise convert it.
 */
using System.Collections;
namespace System.DirectoryServices
{
    /// <summary>
    /// Provides PropertyValueCollection extension methods
    /// </summary>
    public static class PropertyValueCollectionExtensions
    {
        internal static TValueType GetFirstValue<TValueType>(this ResultPropertyValueCollection values)
        {
            if (values != null && values.IsNullOrEmpty() == false)
            {
                var value = values[0];
                if (value is TValueType)
                {
                    return (TValueType)value;
                }
                else
                {
                    // ChangeType needs an IConvertible value: an int 5 read as string becomes "5",
                    // but a byte array read as int throws InvalidCastException.
                    return (TValueType)Convert.ChangeType(value, typeof(TValueType));
                }
            }
            // Callers cannot tell a missing value from a stored default such as 0 or false.
            return default(TValueType);
        }

        internal static TValueType GetFirstValue<TValueType>(this PropertyValueCollection values)
        {
            if (values != null && values.IsNullOrEmpty() == false)
            {
                var value = values[0];
                if (value is TValueType)
                {
                    return (TValueType)value;
                }
                else
                {
                    return (TValueType)Convert.ChangeType(value, typeof(TValueType));
                }
            }
            return default(TValueType);
        }
    }
}
