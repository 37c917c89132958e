/*
 * Keeps an ordered list of PropertyPath objects of any kind (unindexed, indexed or extended)
 * behind typed members that all forward to one ArrayList. Insertion order is the order of
 * enumeration and indexing, and duplicates and nulls are kept. ArrayList's argument and range
 * exceptions pass through unchanged. Lookups match by Equals, not by the IsEqual method defined on
 * the extended path classes.
 */
using System;
using System.Collections;

namespace Independentsoft.Exchange
{    
    /// <summary>
    /// Represents a strongly typed collection of PropertyPath objects. 
    /// </summary>
    public class PropertyPathCollection : ICollection
    {
        /// <summary>
        /// Untyped storage for paths of every subclass.
        /// </summary>
        private ArrayList list = new ArrayList();

        /// <summary>
        /// Initializes a new instance of the PropertyPathCollection class that is empty.
        /// </summary>
        public PropertyPathCollection()
        {
        }

        /// <summary>
        /// Adds a PropertyPath in the end of the PropertyPathCollection, and then returns its index in the PropertyPathCollection.
        /// </summary>
        /// <param name="propertyPath">The PropertyPath to add.</param>
        public int Add(PropertyPath propertyPath)
        {
            // Returns the zero-based slot used, which equals Count before the call. Adding to an
            // empty collection returns 0.
            return list.Add(propertyPath);
        }

        /// <summary>
        /// Adds a PropertyPath array in the end of the PropertyPathCollection.
        /// </summary>
        /// <param name="propertyPath">PropertyPath array to add.</param>
        public void Add(PropertyPath[] propertyPath)
        {
            // Adds array elements in order. A null array throws on Length before anything is
            // added, and null elements are stored as null.
            for (int i = 0; i < propertyPath.Length; i++)
            {
                list.Add(propertyPath[i]);
            }
        }

        /// <summary>
        /// Adds a PropertyPath collection in the end of this collection.
        /// </summary>
        /// <param name="collection">The PropertyPathCollection to add.</param>
        public void Add(PropertyPathCollection collection)
        {
            // Appends each entry of the other collection in its existing order, reading Count once
            // and the indexer each pass.
            for (int i = 0, count = collection.Count; i < count; i++)
            {
                list.Add(collection[i]);
            }
        }

        /// <summary>
        /// Inserts a PropertyPath in the specified index position in the PropertyPathCollection.
        /// </summary>
        /// <param name="index">The index position.</param>
        /// <param name="propertyPath">The PropertyPath to insert.</param>
        public void Insert(int index, PropertyPath propertyPath)
        {
            // An index equal to Count appends. Any index outside 0..Count throws
            // ArgumentOutOfRangeException.
            list.Insert(index, propertyPath);
        }

        /// <summary>
        /// Removes a PropertyPath from the PropertyPathCollection.
        /// </summary>
        /// <param name="propertyPath">The PropertyPath to remove.</param>
        public void Remove(PropertyPath propertyPath)
        {
            // Removes only the first entry that Equals matches, and does nothing when there is
            // none. IsEqual is not consulted, so a separately built PropertyId with the same id,
            // set and type is not removed by this code.
            list.Remove(propertyPath);
        }
        
        /// <summary>
        /// Removes a PropertyPath from the specified index position.
        /// </summary>
        /// <param name="index">The index number.</param>
        public void RemoveAt(int index)
        {
            // Subsequent paths move down one position.
            list.RemoveAt(index);
        }

        /// <summary>
        /// Removes a range of PropertyPath objects from the PropertyPathCollection.
        /// </summary>
        /// <param name="index">The index from which to begin the removal.</param>
        /// <param name="count">The count of entries to remove.</param>
        public void RemoveRange(int index, int count)
        {
            // Removes count paths starting at index. A count of 0 removes nothing, and a range
            // beyond Count throws.
            list.RemoveRange(index, count);
        }

        /// <summary>
        /// The Clear method removes all the PropertyPath objects from this PropertyPathCollection.
        /// </summary>
        public void Clear()
        {
            list.Clear();
        }

        /// <summary>
        /// Determines whether the PropertyPathCollection contains a specific PropertyPath.
        /// </summary>
        /// <param name="propertyPath">The PropertyPath to search for.</param>
        public bool Contains(PropertyPath propertyPath)
        {
            // Matches by Equals, the same rule as Remove, not by IsEqual.
            return list.Contains(propertyPath);
        }

        /// <summary>
        /// Returns the index of a PropertyPath in the PropertyPathCollection.
        /// </summary>
        /// <param name="propertyPath">The PropertyPath to search for.</param>
        public int IndexOf(PropertyPath propertyPath)
        {
            // Returns -1 when the path is absent, and the first occurrence when it appears more
            // than once.
            return list.IndexOf(propertyPath);
        }

        /// <summary>
        /// Returns an IEnumerator for the entire PropertyPathCollection.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            // Enumerates the live list. Modifying the collection mid-enumeration makes the
            // enumerator throw InvalidOperationException.
            return list.GetEnumerator();
        }

        /// <summary>
        /// The TrimToSize method sets the capacity to the actual number of elements in the PropertyPathCollection. 
        /// </summary>
        public void TrimToSize()
        {
            // Sets capacity to the current Count. It grows again on later additions.
            list.TrimToSize();
        }

        /// <summary>
        /// Copies the entire PropertyPathCollection to a compatible one-dimensional Array, starting at the specified index of the target array.
        /// </summary>
        /// <param name="array">The one-dimensional Array that is the destination of the elements copied from PropertyPathCollection.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        public void CopyTo(Array array, int index)
        {
            // Throws when the array is null, multidimensional, or too short from index onward.
            list.CopyTo(array, index);
        }

        /// <summary>
        /// Copies the entire PropertyPathCollection to a compatible one-dimensional Array, starting at the specified index of the target array.
        /// </summary>
        /// <param name="array">The one-dimensional Array that is the destination of the elements copied from PropertyPathCollection.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param> 
        public void CopyTo(PropertyPath[] array, int index)
        {
            ((ICollection)this).CopyTo(array, index);
        }

        /// <summary>
        /// The ToArray method copies the elements of PropertyPathCollection to a new PropertyPath array.
        /// </summary>
        public PropertyPath[] ToArray()
        {
            // Type.GetType resolves this full name in the calling assembly, so it must match the
            // abstract base class's namespace and name. The resulting PropertyPath[] can hold
            // elements of any subclass.
            return (PropertyPath[])list.ToArray(System.Type.GetType("Independentsoft.Exchange.PropertyPath"));
        }

        /// <summary>
        /// Returns the string that represents the current PropertyPathCollection instance.
        /// </summary>
        public override String ToString()
        {
            // Returns a fixed type name rather than the stored paths.
            return "Independentsoft.Exchange.PropertyPathCollection";
        }

        /// <summary>
        /// Gets and sets the item at the specified index from PropertyPath collection. This property is the indexer for the PropertyPath class.
        /// </summary>
        /// <param name="index">Item index.</param>
        public PropertyPath this[int index]
        {
            get
            {
                // Returns elements as the base type, so callers test or cast for a specific path
                // kind. Null entries come back as null.
                return (PropertyPath)list[index];
            }
            set
            {
                list[index] = value;
            }
        }
        
        /// <summary>
        /// Gets the number of elements contained in the PropertyPathCollection collection.
        /// </summary>
        public int Count
        {
            get
            {
                return list.Count;
            }
        }

        /// <summary>
        /// Represents the PropertyPathCollection's capacity.
        /// </summary>
        public int Capacity
        {
            get
            {
                // Allocated slots, always at least Count.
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
                // Always false, because nothing here takes a lock.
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
                // The collection itself serves as the lock object for external synchronization.
                return this;
            }
        }
    }
}
