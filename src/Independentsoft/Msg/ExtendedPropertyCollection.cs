/*
 * Keeps extended properties in an untyped ArrayList in insertion order and wraps it in typed
 * methods, so every add, insert, remove, copy and count goes straight to that one list. Entries
 * can be reached by position or by tag. The tag lookup walks the list from the start and returns
 * the first entry whose numeric id or name matches. It also compares the property-set identifier,
 * but only when both sides carry one of equal length. The collection does no locking of its own.
 */
using System;
using System.Collections;

namespace Independentsoft.Msg
{
    /// <summary>
	/// Provides methods for Extended Property collection manipulation.
	/// </summary>
    public class ExtendedPropertyCollection : ICollection
    {
        #region Member Variables

        /// <summary>
        /// Backing store for every member; it accepts duplicates and null references, and positions
        /// shift whenever entries are inserted or removed.
        /// </summary>
        private ArrayList list = new ArrayList();

        #endregion

        #region Properties

        /// <summary>
		/// Gets the Extended Property at the specified index. 
		/// </summary>
        public ExtendedProperty this[int index]
        {
            get
            {
                // An index below zero or at or past Count throws ArgumentOutOfRangeException from
                // ArrayList; the cast holds because every public way of storing an entry takes an
                // ExtendedProperty.
                return ((ExtendedProperty)(list[index]));
            }
            set
            {
                list[index] = value;
            }
        }

        /// <summary>
        /// Gets the Extendad Property that matches the specified tag. 
		/// </summary>
        public ExtendedProperty this[ExtendedPropertyTag tag]
        {
            get
            {
                // A null tag yields null rather than throwing, the same result as a tag with no
                // match.
                if (tag == null)
                {
                    return null;
                }
                else if (tag is ExtendedPropertyId)
                {
                    // Numeric ids are compared only against entries whose tag is also an id;
                    // entries tagged by name are skipped in this branch.
                    ExtendedPropertyId tag2 = ((ExtendedPropertyId)tag);

                    for (int i = 0; i < this.list.Count; i++)
                    {
                        ExtendedProperty property = this[i];
                        if (property.Tag is ExtendedPropertyId)
                        {
                            ExtendedPropertyId curTag = ((ExtendedPropertyId)(property.Tag));
                            if (curTag.Id == tag2.Id)
                            {
                                bool isMatched = true;

                                // The identifier check runs only when both identifiers exist and
                                // have the same length; otherwise the entry matches on Id alone.
                                // For example, a query for Id 5 with no identifier matches the
                                // first entry with Id 5 whatever its identifier, while a query
                                // carrying a 16-byte identifier skips an Id 5 entry whose 16 bytes
                                // differ in any position and keeps searching later entries.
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

                                // The first matching entry in list order wins, so an equal entry
                                // later in the list is never returned by this lookup.
                                if (isMatched)
                                {
                                    return property;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Any tag that is not an ExtendedPropertyId is cast here, so some other
                    // subtype of ExtendedPropertyTag would throw InvalidCastException.
                    ExtendedPropertyName tagName = ((ExtendedPropertyName)tag);

                    for (int i = 0; i < this.list.Count; i++)
                    {
                        ExtendedProperty property = this[i];
                        if (property.Tag is ExtendedPropertyName)
                        {
                            ExtendedPropertyName curTag = ((ExtendedPropertyName)(property.Tag));
                            // Names are compared with the == operator of their declared type, and
                            // the identifier is then checked by the same rule as in the numeric
                            // branch.
                            if (curTag.Name == tagName.Name)
                            {
                                bool isMatched = true;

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

                // Reached when no entry matches, including when the collection is empty.
                return null;
            }
        }

        /// <summary>
		/// Gets the total number of Extended Properties. 
		/// </summary>
        public int Count
        {
            get
            {
                return this.list.Count;
            }            
        }

        /// <summary>
		/// Gets or sets a value which specifies the total number of Extended Properties that the collection can contain. 
		/// </summary>
        public int Capacity
        {
            get
            {
                return this.list.Capacity;
            }

            set
            {
                // A value below Count throws ArgumentOutOfRangeException from ArrayList.
                this.list.Capacity = value;
            }
        }

        /// <summary>
		/// Indicates whether the collection it is synchronized for the thread safe. 
		/// </summary>
        public bool IsSynchronized
        {
            get
            {
                return false;
            }
        }

        /// <summary>
		/// Gets an object that can be used to synchronize the collection for the thrread safe. 
		/// </summary>
        public object SyncRoot
        {
            get
            {
                // Code that shares the collection across threads must lock on this object, which
                // is the collection itself, around every access.
                return this;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructs a new ExtendedPropertyCollection.
		/// </summary>
        public ExtendedPropertyCollection()
        {
        }

        #endregion

        #region Methods 

        /// <summary>
        /// Adds a specified Extended Property to the collection 
		/// </summary>
        public int Add(ExtendedProperty property)
        {
            // Returns the position the entry was stored at, which equals Count before the call.
            return this.list.Add(property);
        }

        /// <summary>
        /// Adds a specified array of Extended Property to the collection 
		/// </summary>
        public void Add(ExtendedProperty[] property)
        {
            // Entries are appended in array order; a null array throws NullReferenceException when
            // Length is read.
            for (int i = 0; i < property.Length; i++)
            {
                this.list.Add(property[i]);
            }
        }

        /// <summary>
        /// Adds specified Extended Property collection to the collection.
		/// </summary>
        public void Add(ExtendedPropertyCollection collection)
        {
            for (int i = 0, count = collection.Count; i < count; i++)
            {
                // Entries are appended in the other collection's order, read through its integer
                // indexer.
                this.list.Add(collection[i]);
            }
        }

        /// <summary>
        /// Removes a specified Extended Property from the collection.
		/// </summary>
        public void Remove(ExtendedProperty property)
        {
            // Removes only the first entry that is equal under Equals and does nothing when none
            // is found.
            this.list.Remove(property);
        }

        /// <summary>
        /// Inserts the a specified Extended Property into the collection at specified index.
		/// </summary>
        public void Insert(int index, ExtendedProperty property)
        {
            // An index equal to Count appends; a negative or larger index throws
            // ArgumentOutOfRangeException.
            this.list.Insert(index, property);
        }

        /// <summary>
		/// Removes the Extended Property in the collection at specified index.
		/// </summary>
        public void RemoveAt(int index)
        {
            this.list.RemoveAt(index);
        }

        /// <summary>
        /// Removes a specified range of Extended Propertys from the collection.
		/// </summary>
        public void RemoveRange(int index, int count)
        {
            // A negative index or count throws ArgumentOutOfRangeException, and a range running
            // past the end throws ArgumentException.
            this.list.RemoveRange(index, count);
        }

        /// <summary>
		/// Removes all Extended Propertys from the collection. 
		/// </summary>
        public void Clear()
        {
            this.list.Clear();
        }

        /// <summary>
        /// Indicates whether a specified Extended Property is in the collection. 
		/// </summary>
        public bool Contains(ExtendedProperty property)
        {
            // Scans from the start using Equals.
            return this.list.Contains(property);
        }

        /// <summary>
        /// Returns the index in the collection that matches the specified value. 
		/// </summary>
        public int IndexOf(ExtendedProperty property)
        {
            // Returns the first matching position under Equals, or -1 when the entry is absent.
            return this.list.IndexOf(property);
        }

        /// <summary>
        /// Gets an enumerator for the collection.
		/// </summary>
        public IEnumerator GetEnumerator()
        {
            // The ArrayList enumerator throws InvalidOperationException if the collection changes
            // during enumeration.
            return this.list.GetEnumerator();
        }

        /// <summary>
		/// Sets the capacity to the actual number of elements in the collection. 
		/// </summary>
        public void TrimToSize()
        {
            this.list.TrimToSize();
        }

        /// <summary>
		/// Copies the collection to an existing one-dimension array, starting at the specified array index.
		/// </summary>
        public void CopyTo(Array array, int index)
        {
            // The array must be one-dimensional with room for Count elements from index onward,
            // otherwise ArrayList throws.
            this.list.CopyTo(array, index);
        }

        /// <summary>
		/// Copies the collection to an existing one-dimension array, starting at the specified array index.
		/// </summary>
        public void CopyTo(ExtendedProperty[] array, int index)
        {
            // The cast selects the Array overload, so typed arrays follow the same rules.
            this.CopyTo((Array)array, index);
        }

        /// <summary>
		/// Copies the collection to a new array.
		/// </summary>
        public ExtendedProperty[] ToArray()
        {
            // Passing the element type makes ArrayList build an ExtendedProperty[] so the cast
            // succeeds; Type.GetType with a name lacking an assembly looks only in the calling
            // assembly and mscorlib.
            return ((ExtendedProperty[])(list.ToArray(Type.GetType("Independentsoft.Msg.ExtendedProperty"))));
        }

        /// <summary>
        /// Returns a String that represents the current Independentsoft.Msg.ExtendedPropertyCollection.
        /// </summary>
        public override System.String ToString()
        {
            // Returns a fixed type name, never a listing of the entries.
            return "Independentsoft.Msg.ExtendedPropertyCollection";
        }

        #endregion
    }    
}
