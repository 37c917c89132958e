/*
 * Keeps an ordered list of Property objects behind typed add, insert, remove, lookup and indexer
 * members. Every member forwards to one non-generic ArrayList, so enumeration and indexing follow
 * insertion order, and duplicates and null entries are kept. ArrayList's exceptions for bad
 * indexes, counts or arrays reach the caller unchanged. No member takes a lock, so sharing an
 * instance across threads needs external locking.
 */
using System;
using System.Collections;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a strongly typed collection of Property objects. 
    /// </summary>
    public class PropertyCollection : ICollection
    {
        /// <summary>
        /// The only storage. Because it holds plain objects, typed reads depend on the casts in the
        /// indexer and ToArray.
        /// </summary>
        private ArrayList list = new ArrayList();

        /// <summary>
        /// Initializes a new instance of the PropertyCollection class that is empty.
        /// </summary>
        public PropertyCollection()
        {
        }

        /// <summary>
        /// Adds a Property in the end of the PropertyCollection, and then returns its index in the PropertyCollection.
        /// </summary>
        /// <param name="property">The Property to add.</param>
        public int Add(Property property)
        {
            // Returns the zero-based position, which equals Count before the call, so adding to an
            // empty collection returns 0.
            return list.Add(property);
        }

        /// <summary>
        /// Adds a Property array in the end of the PropertyCollection.
        /// </summary>
        /// <param name="property">Property array to add.</param>
        public void Add(Property[] property)
        {
            // Copies entries one at a time in array order. A null array throws on Length before
            // anything is added, and null elements are added as null.
            for (int i = 0; i < property.Length; i++)
            {
                list.Add(property[i]);
            }
        }

        /// <summary>
        /// Adds a Property collection in the end of this collection.
        /// </summary>
        /// <param name="collection">The PropertyCollection to add.</param>
        public void Add(PropertyCollection collection)
        {
            // Reads Count once before the loop and the indexer on every pass, and appends entries
            // in their existing order.
            for (int i = 0, count = collection.Count; i < count; i++)
            {
                list.Add(collection[i]);
            }
        }

        /// <summary>
        /// Inserts a Property in the specified index position in the PropertyCollection.
        /// </summary>
        /// <param name="index">The index position.</param>
        /// <param name="property">The Property to insert.</param>
        public void Insert(int index, Property property)
        {
            // index may equal Count, which appends. Any index outside 0..Count throws
            // ArgumentOutOfRangeException.
            list.Insert(index, property);
        }

        /// <summary>
        /// Removes a Property from the PropertyCollection.
        /// </summary>
        /// <param name="property">The Property to remove.</param>
        public void Remove(Property property)
        {
            // Removes only the first entry that Equals matches, and does nothing when none does.
            // Property does not override Equals, so for plain Property instances a match means the
            // very same object.
            list.Remove(property);
        }

        /// <summary>
        /// Removes a Property from the specified index position.
        /// </summary>
        /// <param name="index">The index number.</param>
        public void RemoveAt(int index)
        {
            // Later entries shift down by one, so positions obtained before the call no longer
            // point at the same items.
            list.RemoveAt(index);
        }

        /// <summary>
        /// Removes a range of Property objects from the PropertyCollection.
        /// </summary>
        /// <param name="index">The index from which to begin the removal.</param>
        /// <param name="count">The count of entries to remove.</param>
        public void RemoveRange(int index, int count)
        {
            // Removes count entries starting at index. A count of 0 changes nothing, and a range
            // that runs past Count throws.
            list.RemoveRange(index, count);
        }

        /// <summary>
        /// The Clear method removes all the Property objects from this PropertyCollection.
        /// </summary>
        public void Clear()
        {
            list.Clear();
        }

        /// <summary>
        /// Determines whether the PropertyCollection contains a specific Property.
        /// </summary>
        /// <param name="property">The Property to search for.</param>
        public bool Contains(Property property)
        {
            // Uses the same Equals matching as Remove, so an equal-valued but separate Property is
            // not found.
            return list.Contains(property);
        }

        /// <summary>
        /// Returns the index of a Property in the PropertyCollection.
        /// </summary>
        /// <param name="property">The Property to search for.</param>
        public int IndexOf(Property property)
        {
            // Returns -1 when the item is absent, and the first position when the same instance
            // was added more than once.
            return list.IndexOf(property);
        }

        /// <summary>
        /// Returns an IEnumerator for the entire PropertyCollection.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            // Enumerates the live list. Adding or removing during enumeration makes the enumerator
            // throw InvalidOperationException.
            return list.GetEnumerator();
        }

        /// <summary>
        /// The TrimToSize method sets the capacity to the actual number of elements in the PropertyCollection. 
        /// </summary>
        public void TrimToSize()
        {
            // Shrinks the capacity to the current Count. Later adds grow it again.
            list.TrimToSize();
        }

        /// <summary>
        /// Copies the entire PropertyCollection to a compatible one-dimensional Array, starting at the specified index of the target array.
        /// </summary>
        /// <param name="array">The one-dimensional Array that is the destination of the elements copied from PropertyCollection.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        public void CopyTo(Array array, int index)
        {
            // Throws when the array is null, multidimensional, or too short from index onward to
            // hold Count items.
            list.CopyTo(array, index);
        }

        /// <summary>
        /// Copies the entire PropertyCollection to a compatible one-dimensional Array, starting at the specified index of the target array.
        /// </summary>
        /// <param name="array">The one-dimensional Array that is the destination of the elements copied from PropertyCollection.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param> 
        public void CopyTo(Property[] array, int index)
        {
            ((ICollection)this).CopyTo(array, index);
        }

        /// <summary>
        /// The ToArray method copies the elements of PropertyCollection to a new Property array.
        /// </summary>
        public Property[] ToArray()
        {
            // Type.GetType resolves this name in the calling assembly, so the string must match
            // the class's full name. The typed array is what makes the cast to Property[] succeed.
            return (Property[])list.ToArray(System.Type.GetType("Independentsoft.Exchange.Property"));
        }

        /// <summary>
        /// Returns the string that represents the current PropertyCollection instance.
        /// </summary>
        public override String ToString()
        {
            // Returns a fixed type name, never the contents.
            return "Independentsoft.Exchange.PropertyCollection";
        }

        /// <summary>
        /// Gets and sets the item at the specified index from Property collection. This property is the indexer for the Property class.
        /// </summary>
        /// <param name="index">Item index.</param>
        public Property this[int index]
        {
            get
            {
                // Null entries come back as null. Non-Property entries cannot get in, because
                // every adding member is typed.
                return (Property)list[index];
            }
            set
            {
                list[index] = value;
            }
        }
        
        /// <summary>
        /// Gets the number of elements contained in the PropertyCollection collection.
        /// </summary>
        public int Count
        {
            get
            {
                return list.Count;
            }
        }

        /// <summary>
        /// Represents the PropertyCollection's capacity.
        /// </summary>
        public int Capacity
        {
            get
            {
                // Reports the allocated slots, which is always at least Count.
                return list.Capacity;
            }
            set
            {
                // A value below Count throws ArgumentOutOfRangeException.
                list.Capacity = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether access to the ArrayList is synchronized (thread safe). 
        /// </summary>
        public bool IsSynchronized
        {
            get
            {
                // Always false, because nothing here locks. Callers sharing an instance should
                // lock on SyncRoot.
                return false;
            }
        }

        /// <summary>
        /// Gets an object that can be used to synchronize access to the ArrayList. 
        /// </summary>
        public object SyncRoot
        {
            get
            {
                // The collection itself serves as the lock object.
                return this;
            }
        }
    }
}
