/*
 * A list of extended properties that adds lookup by property path, comparing paths with IsEqual
 * rather than by reference.
 */
using System.Collections.Generic;

namespace Independentsoft.Exchange
{
	public class ExtendedPropertyList : List<ExtendedProperty>
	{
        /// <summary>
        /// Gets the ExtendedProperty with the specified extendedPropertyPath in the ExtendedPropertyCollection.
        /// </summary>
        public ExtendedProperty this[ExtendedPropertyPath propertyPath]
        {
            get
            {
                // A linear scan that returns the first match, skipping null entries and entries
                // without a path, and returns null when nothing matches.
                for (int i = 0; i < Count; i++)
                {
                    ExtendedProperty temp = this[i];
                    if (temp != null && temp.PropertyPath != null && temp.PropertyPath.IsEqual(propertyPath))
                    {
                        return temp;
                    }
                }
                return null;
            }
        }
    }
}
