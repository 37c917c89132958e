/*
 * Tests a non-generic collection for a string equal to a given value, using ordinal
 * case-insensitive comparison.
 */
using System.Collections;

namespace System.Collections
{
    /// <summary>
    /// Provides ICollection extension methods
    /// </summary>
    public static class CollectionExtensions
    {
        internal static bool ContainsValue(this ICollection values, string value)
        {
            var found = false;
            // A null value, or a collection that IsNullOrEmpty flags, yields false without
            // iterating.
            if (value != null && values.IsNullOrEmpty() == false)
            {
                foreach (var tmp in values)
                {
                    // Items that are not strings become null through the as-cast and are skipped.
                    string item = tmp as string;
                    if (item != null && value.Equals(item, StringComparison.OrdinalIgnoreCase))
                    {
                        found = true;
                        break;
                    }
                }
            }
            return found;
        }
    }
}
