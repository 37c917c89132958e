/*
 * Adds the same tag lookup as ExtendedPropertyCollection on top of the generic List, so every
 * other list operation comes unchanged from List<ExtendedProperty>. The lookup reads positions in
 * order through the inherited integer indexer and returns the first entry whose id or name
 * matches. Property-set identifiers are compared only when both exist with equal length, and the
 * result is null when nothing matches.
 */
using System;
using System.Collections.Generic;

namespace Independentsoft.Msg
{
    /// <summary>
    /// Deriving from the generic list keeps entries typed, so reading by position needs no cast.
    /// </summary>
    public class ExtendedPropertyList : List<ExtendedProperty>
    {
        public new ExtendedProperty this[ExtendedPropertyTag tag]
        {
            get
            {
                // A null tag returns null instead of throwing.
                if (tag == null)
                {
                    return null;
                }
                else if (tag is ExtendedPropertyId)
                {
                    ExtendedPropertyId tag2 = ((ExtendedPropertyId)tag);

                    for (int i = 0; i < this.Count; i++)
                    {
                        // Because i is an int, this resolves to the inherited integer indexer, not
                        // to this tag indexer.
                        ExtendedProperty property = this[i];
                        if (property.Tag is ExtendedPropertyId)
                        {
                            ExtendedPropertyId curTag = ((ExtendedPropertyId)(property.Tag));
                            if (curTag.Id == tag2.Id)
                            {
                                bool isMatched = true;

                                // A missing or unequal-length identifier leaves the match decided
                                // by Id alone; equal-length identifiers must agree in every byte.
                                if (curTag.Guid != null && tag2.Guid != null && curTag.Guid.Length == tag2.Guid.Length)
                                {
                                    for (int j = 0; j < curTag.Guid.Length; j++)
                                    {
                                        if (curTag.Guid[j] != tag2.Guid[j])
                                        {
                                            isMatched = false;
                                            break;
                                        }
                                    }
                                }

                                if (isMatched)
                                {
                                    // The first match in list order is returned, so later entries
                                    // with the same id are never reached.
                                    return property;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Every tag that is not an id is treated as a name tag, so another tag subtype
                    // throws InvalidCastException.
                    ExtendedPropertyName tagName = ((ExtendedPropertyName)tag);

                    for (int i = 0; i < this.Count; i++)
                    {
                        ExtendedProperty property = this[i];
                        if (property.Tag is ExtendedPropertyName)
                        {
                            ExtendedPropertyName curTag = ((ExtendedPropertyName)(property.Tag));
                            if (curTag.Name == tagName.Name)
                            {
                                bool isMatched = true;

                                // The same identifier rule as in the id branch, applied once the
                                // names compare equal.
                                if (curTag.Guid != null && tagName.Guid != null && curTag.Guid.Length == tagName.Guid.Length)
                                {
                                    for (int j = 0; j < curTag.Guid.Length; j++)
                                    {
                                        if (curTag.Guid[j] != tagName.Guid[j])
                                        {
                                            isMatched = false;
                                            break;
                                        }
                                    }
                                }

                                if (isMatched)
                                {
                                    return property;
                                }
                            }
                        }
                    }
                }

                // Also the result for an empty list.
                return null;
            }
        }

        public ExtendedPropertyList()
        {
        }
    }
}
