using System.Collections.Generic;
using Evtalor.RuntimeSupport;

namespace System.DirectoryServices
{
    /// <summary>
    /// Provide DirectoryEntry extension methods.
    /// </summary>
    public static class DirectoryEntryExtensions
    {
        /// <summary>
        /// Gets the property value from the active directory entry directly.
        /// </summary>
        /// <typeparam name="TValueType">The type of the value member.</typeparam>
        /// <param name="entry">The entry.</param>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public static TValueType GetPropertyValue<TValueType>(this DirectoryEntry entry, string name)
        {
            var properties = entry.Properties;
            // A missing attribute yields the default of the value type, which cannot be told apart
            // from a stored zero or null.
            if (properties.Contains(name))
            {
                return properties[name].GetFirstValue<TValueType>();
            }
            return default(TValueType);
        }

        /// <summary>
        /// Gets a list of object values.
        /// </summary>
        /// <param name="entry">The entry.</param>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public static List<object> GetPropertyValues(this DirectoryEntry entry, string name)
        {
            var properties = entry.Properties;
            if (properties.Contains(name))
            {
                // Returns null, not an empty list, when the attribute is absent, so callers must
                // check for null.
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
        /// <param name="entry">The entry.</param>
        /// <returns></returns>
        public static string[] GetObjectClasses(this DirectoryEntry entry)
        {
            string[] list = null;
            // Any failure reading the entry is logged and swallowed, leaving the result null.
            try
            {
                var properties = entry.Properties["objectClass"];

                list = new string[properties.Count];
                properties.CopyTo(list, 0);

                for (var index = 0; index < list.Length; index++)
                {
                    var item = list[index];
                    if (item != null)
                    {
                        // Class names repeat across many entries, so interning lets them share one
                        // string instance.
                        list[index] = string.Intern(item);
                    }
                }
            }
            catch (Exception ex)
            {
                ApplicationLog.WriteFrameworkException(ex);
            }
            return list;
        }
    }
}
