using System.Collections.Generic;

namespace Independentsoft.Email.Mime
{
    /// <summary>
    /// Holds a collecion of parameters.
    /// </summary>
    public class ParameterList : List<Parameter>
    {
        /// <summary>
        /// Removes a parameter from the collection
        /// </summary>
        /// <param name="name">The name of parameter that should be removed from the collection</param>
        public void Remove(string name)
        {
            if (name != null)
            {
                // Iterates backwards so RemoveAt does not skip the element that moves into the
                // freed slot; all parameters with a matching name are removed.
                for (int i = Count - 1; i >= 0; i--)
                {
                    if (this[i] != null)
                    {
                        // The comparison is case-insensitive through culture-sensitive ToLower,
                        // and elements with a null Name never match.
                        if ((this[i].Name != null) && this[i].Name.ToLower() == name.ToLower())
                        {
                            RemoveAt(i);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the parameter object with specified name.
        /// </summary>
        public Parameter this[string name]
        {
            get
            {
                if (name != null)
                {
                    // Returns the first match; this string indexer sits alongside the inherited
                    // int indexer, so this[i] inside the loop still resolves to the positional
                    // one.
                    for (int i = 0; i < Count; i++)
                    {
                        if (this[i] != null)
                        {
                            if ((this[i].Name != null) && this[i].Name.ToLower() == name.ToLower())
                            {
                                return this[i];
                            }
                        }
                    }
                }

                return null;
            }
        }
    }
}
