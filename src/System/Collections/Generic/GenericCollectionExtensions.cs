using System.Collections.Generic;
using System.DirectoryServices.ActiveDirectory;

namespace System.Collections.Generic
{
    /// <summary>
    /// Provides IEnumerable extension methods.
    /// </summary>
    public static class GenericCollectionExtensions
    {
        /// <summary>
        /// Checks a collection of classes (strings) and determines if it contains a string that equals the provided name.
        /// </summary>
        /// <param name="classes">Collection of string to check</param>
        /// <param name="name">String to test.</param>
        /// <returns>
        /// True if the collection contains the specified class, otherwise false.
        /// </returns>
        public static bool ImplementsClass(this IEnumerable<string> classes, string name)
        {
            var implementsClass = false;

            // A blank name or an empty or null collection returns false; comparison ignores case.
            if (name.IsNullOrWhiteSpace() == false
                && classes.IsNullOrEmpty() == false)
            {
                foreach (string className in classes)
                {
                    if (name.Equals(className, StringComparison.OrdinalIgnoreCase))
                    {
                        implementsClass = true;
                        break;
                    }
                }
            }

            return implementsClass;
        }

        /// <summary>
        /// Adds the specified trust relationships to the collection.
        /// </summary>
        /// <param name="collection">The collection.</param>
        /// <param name="relationships">The relationships.</param>
        public static void AddRange(this ICollection<TrustRelationshipInformation> collection, TrustRelationshipInformationCollection relationships)
        {
            // Items are appended in enumeration order, and duplicates already in the collection
            // are not checked.
            foreach (TrustRelationshipInformation pair in relationships)
            {
                collection.Add(pair);
            }
        }
    }
}
