/*
 * Caches, per property, the ActiveDirectoryFieldAttribute instances declared on it, so reflection
 * runs once per property.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Evtalor.RuntimeSupport.ActiveDirectory.Attributes;

namespace System.Reflection
{
    internal static class PropertyInfoExtensions
    {
        private static readonly Dictionary<PropertyInfo, List<ActiveDirectoryFieldAttribute>> sAttributeLookup = new Dictionary<PropertyInfo, List<ActiveDirectoryFieldAttribute>>();

        internal static ICollection<ActiveDirectoryFieldAttribute> GetPropertyADFieldAttributes(this PropertyInfo property)
        {
            List<ActiveDirectoryFieldAttribute> attributes;
            // Locking the dictionary serializes lookup and insert; otherwise two threads could
            // both miss and the second Add would throw.
            lock (sAttributeLookup)
            {
                if (sAttributeLookup.TryGetValue(property, out attributes) == false)
                {
                    // The cached list itself is returned later, so callers share it and must not
                    // modify it.
                    attributes = property.GetCustomAttributes<ActiveDirectoryFieldAttribute>(false).ToList<ActiveDirectoryFieldAttribute>();
                    sAttributeLookup.Add(property, attributes);
                }
            }
            return attributes;
        }
    }
}
