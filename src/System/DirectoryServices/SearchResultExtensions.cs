using System.Collections;
using System.Collections.Generic;

namespace System.DirectoryServices
{
    /// <summary>
    /// Provides SearchResult extension methods.
    /// </summary>
    public static class SearchResultExtensions
    {
        /// <summary>
        /// Gets the property value from the search result.
        /// </summary>
        /// <typeparam name="TValueType">The type of the value member.</typeparam>
        /// <param name="result">The result.</param>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public static TValueType GetPropertyValue<TValueType>(this SearchResult result, string name)
        {
            var properties = result.Properties;
            if (properties.Contains(name))
            {
                return properties[name].GetFirstValue<TValueType>();
            }
            return default(TValueType);
        }

        /// <summary>
        /// Gets a list of object values.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public static List<object> GetPropertyValues(this SearchResult result, string name)
        {
            var properties = result.Properties;
            if (properties.Contains(name))
            {
                var values = properties[name];
                var returnValue = new List<object>(values.Count);
                foreach (var value in values)
                {
                    returnValue.Add(value);
                }
                return returnValue;
            }
            return null;
        }

        /// <summary>
        /// Get the object classes.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <returns></returns>
        public static string[] GetObjectClasses(this SearchResult result)
        {
            // Returns null, not an empty array, when objectClass is absent or empty.
            string[] list = null;

            var properties = result.Properties;
            if (properties != null && properties.Contains("objectClass"))
            {
                var classes = properties["objectClass"];
                if (classes.IsNullOrEmpty() == false)
                {
                    list = new string[classes.Count];
                    classes.CopyTo(list, 0);

                    for (int index = 0; index < list.Length; index++)
                    {
                        var item = list[index];
                        if (item != null)
                        {
                            // Interned so repeated class names from many results share one string.
                            list[index] = string.Intern(item);
                        }
                    }
                }
            }
            return list;
        }
    }
}
