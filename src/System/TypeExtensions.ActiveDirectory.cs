/*
 * Builds and caches, per type, its instance properties and the directory attribute names to
 * request when loading it. GetTypeProperties reflects once per type; the two name methods walk
 * those properties and each property's field attributes, taking every DisplayName or only those
 * marked IsCore. Each cache is a static dictionary guarded by its own lock, so a result is
 * computed once and the same array is handed to every later caller.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Evtalor.RuntimeSupport.ActiveDirectory.Attributes;

namespace System
{
    static partial class TypeExtensions
    {
        private static readonly Dictionary<Type, PropertyInfo[]> sPropertyLookup = new Dictionary<Type, PropertyInfo[]>();
        private static readonly Dictionary<Type, string[]> sPropertiesToLoadLookup = new Dictionary<Type, string[]>();
        private static readonly Dictionary<Type, string[]> sCorePropertiesToLoadLookup = new Dictionary<Type, string[]>();

        /// <summary>
        /// Gets the properties of the specified type
        /// </summary>
        /// <param name="type">Type</param>
        /// <returns>Enumerable of PropertyInfo's</returns>
        internal static PropertyInfo[] GetTypeProperties(this Type type)
        {
            PropertyInfo[] properties;
            lock (sPropertyLookup)
            {
                if (sPropertyLookup.TryGetValue(type, out properties) == false)
                {
                    // Public and non-public instance properties are included and static ones are
                    // not, so a private property carrying a field attribute still contributes a
                    // name.
                    properties = type.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

                    sPropertyLookup.Add(type, properties);
                }
            }
            return properties;
        }

        /// <summary>
        /// Gets names of all AD fields of the specified type
        /// </summary>
        /// <param name="type">Type</param>
        /// <returns>Array of property names</returns>
        internal static string[] GetPropertiesToLoad(this Type type)
        {
            string[] properties;
            lock (sPropertiesToLoadLookup)
            {
                if (sPropertiesToLoadLookup.TryGetValue(type, out properties) == false)
                {
                    // Names follow reflection's property order, then attribute order, and
                    // duplicates are kept: two properties both naming "mail" add it twice.
                    List<string> list = new List<string>();
                    // This call takes the property lock, and then the attribute lock, while this
                    // lock is held; every path here nests them in that order, and a path that took
                    // them in reverse could deadlock.
                    foreach (PropertyInfo property in type.GetTypeProperties())
                    {
                        foreach (ActiveDirectoryFieldAttribute attribute in property.GetPropertyADFieldAttributes())
                        {
                            list.Add(attribute.DisplayName);
                        }
                    }
                    // Reading the entry back returns the same array just stored.
                    sPropertiesToLoadLookup[type] = list.ToArray();
                    properties = sPropertiesToLoadLookup[type];
                }
            }
            return properties;
        }

        /// <summary>
        /// Gets names of AD fields comprising all "core" for the specified type
        /// </summary>
        /// <param name="type">Type</param>
        /// <returns>Array of property names</returns>
        internal static string[] GetCorePropertiesToLoad(this Type type)
        {
            string[] properties;
            lock (sCorePropertiesToLoadLookup)
            {
                if (sCorePropertiesToLoadLookup.TryGetValue(type, out properties) == false)
                {
                    List<string> list = new List<string>();
                    foreach (PropertyInfo property in type.GetTypeProperties())
                    {
                        foreach (ActiveDirectoryFieldAttribute attribute in property.GetPropertyADFieldAttributes())
                        {
                            // A type with no IsCore attributes gets an empty array, which is
                            // cached like any other result.
                            if (attribute.IsCore)
                            {
                                list.Add(attribute.DisplayName);
                            }
                        }
                    }
                    sCorePropertiesToLoadLookup[type] = list.ToArray();
                    properties = sCorePropertiesToLoadLookup[type];
                }
            }
            return properties;
        }
    }
}
