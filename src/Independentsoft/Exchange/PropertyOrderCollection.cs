/*
 * Keeps an ordered list of PropertyOrder entries behind typed add, insert, remove, lookup and
 * indexer members, all forwarding to one ArrayList. Entries stay in the order they were added,
 * which is also the order of enumeration. Duplicates and nulls are accepted, and ArrayList's
 * exceptions for bad positions, counts or arrays surface unchanged. Nothing locks, so concurrent
 * use needs external locking on SyncRoot.
 */
using System;
using System.Collections;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a strongly typed collection of PropertyOrder objects. 
    /// </summary>
    public class PropertyOrderCollection : ICollection
    {
        /// <summary>
        /// Untyped backing store. Typed reads go through the casts in the indexer and ToArray.
        /// </summary>
        private ArrayList list = new ArrayList();

        /// <summary>
        /// Initializes a new instance of the PropertyOrderCollection class that is empty.
        /// </summary>
        public PropertyOrderCollection()
        {
        }

        /// <summary>
        /// Adds a PropertyOrder in the end of the PropertyOrderCollection, and then returns its index in the PropertyOrderCollection.
        /// </summary>
        /// <param name="order">The PropertyOrder to add.</param>
        public int Add(PropertyOrder order)
        {
            // Returns the new entry's zero-based index, which is the Count before the call. The
            // first add returns 0.
            return list.Add(order);
        }

        /// <summary>
        /// Adds a PropertyOrder array in the end of the PropertyOrderCollection.
        /// </summary>
        /// <param name="order">PropertyOrder array to add.</param>
        public void Add(PropertyOrder[] order)
        {
            // Appends elements one by one in array order. A null array throws on Length before
            // anything changes, and null elements go in as null.
            for (int i = 0; i < order.Length; i++)
            {
                list.Add(order[i]);
            }
        }

        /// <summary>
        /// Adds a PropertyOrder collection in the end of this collection.
        /// </summary>
        /// <param name="collection">The PropertyOrderCollection to add.</param>
        public void Add(PropertyOrderCollection collection)
        {
            // Walks the source by Count and indexer and appends each entry at the end in the same
            // order.
            for (int i = 0, count = collection.Count; i < count; i++)
            {
                list.Add(collection[i]);
            }
        }

        /// <summary>
        /// Inserts a PropertyOrder in the specified index position in the PropertyOrderCollection.
        /// </summary>
        /// <param name="index">The index position.</param>
        /// <param name="order">The PropertyOrder to insert.</param>
        public void Insert(int index, PropertyOrder order)
        {
            // Index Count appends. Negative indexes or indexes beyond Count throw
            // ArgumentOutOfRangeException.
            list.Insert(index, order);
        }

        /// <summary>
        /// Removes a PropertyOrder from the PropertyOrderCollection.
        /// </summary>
        /// <param name="order">The PropertyOrder to remove.</param>
        public void Remove(PropertyOrder order)
        {
            // Takes out only the first entry that Equals matches, and is a no-op otherwise.
            // PropertyOrder does not override Equals, so for plain instances this means the same
            // object, not an equal path and direction.
            list.Remove(order);
        }

        /// <summary>
        /// Removes a PropertyOrder from the specified index position.
        /// </summary>
        /// <param name="index">The index number.</param>
        public void RemoveAt(int index)
        {
            // Every later entry moves down one place, so earlier-obtained indexes shift.
            list.RemoveAt(index);
        }

        /// <summary>
        /// Removes a range of PropertyOrder objects from the PropertyOrderCollection.
        /// </summary>
        /// <param name="index">The index from which to begin the removal.</param>
        /// <param name="count">The count of entries to remove.</param>
        public void RemoveRange(int index, int count)
        {
            // Removes count consecutive entries from index. Zero removes nothing, and a range past
            // the end throws.
            list.RemoveRange(index, count);
        }

        /// <summary>
        /// The Clear method removes all the PropertyOrder objects from this PropertyOrderCollection.
        /// </summary>
        public void Clear()
        {
            list.Clear();
        }

        /// <summary>
        /// Determines whether the PropertyOrderCollection contains a specific PropertyOrder.
        /// </summary>
        /// <param name="order">The PropertyOrder to search for.</param>
        public bool Contains(PropertyOrder order)
        {
            // Uses the same Equals matching as Remove, so a separately built PropertyOrder with
            // the same path and direction is not found.
            return list.Contains(order);
        }

        /// <summary>
        /// Returns the index of a PropertyOrder in the PropertyOrderCollection.
        /// </summary>
        /// <param name="order">The PropertyOrder to search for.</param>
        public int IndexOf(PropertyOrder order)
        {
            // Returns -1 when the item is absent, and the lowest position when it occurs more than
            // once.
            return list.IndexOf(order);
        }

        /// <summary>
        /// Returns an IEnumerator for the entire PropertyOrderCollection.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            // Enumerates the live list. Changing the collection mid-enumeration makes the
            // enumerator throw InvalidOperationException.
            return list.GetEnumerator();
        }

        /// <summary>
        /// The TrimToSize method sets the capacity to the actual number of elements in the PropertyOrderCollection. 
        /// </summary>
        public void TrimToSize()
        {
            // Reduces capacity to match Count. Capacity grows again on later additions.
            list.TrimToSize();
        }

        /// <summary>
        /// Copies the entire PropertyOrderCollection to a compatible one-dimensional Array, starting at the specified index of the target array.
        /// </summary>
        /// <param name="array">The one-dimensional Array that is the destination of the elements copied from PropertyOrderCollection.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        public void CopyTo(Array array, int index)
        {
            // Throws when the array is null, multidimensional, or lacks room for Count items from
            // index onward.
            list.CopyTo(array, index);
        }

        /// <summary>
        /// Copies the entire PropertyOrderCollection to a compatible one-dimensional Array, starting at the specified index of the target array.
        /// </summary>
        /// <param name="array">The one-dimensional Array that is the destination of the elements copied from PropertyOrderCollection.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param> 
        public void CopyTo(PropertyOrder[] array, int index)
        {
            ((ICollection)this).CopyTo(array, index);
        }

        /// <summary>
        /// The ToArray method copies the elements of PropertyOrderCollection to a new PropertyOrder array.
        /// </summary>
        public PropertyOrder[] ToArray()
        {
            // Type.GetType resolves this full name within the calling assembly, so the literal
            // must match the class's namespace and name. The typed array is what lets the cast to
            // PropertyOrder[] succeed.
            return (PropertyOrder[])list.ToArray(System.Type.GetType("Independentsoft.Exchange.PropertyOrder"));
        }

        /// <summary>
        /// Returns the string that represents the current PropertyOrderCollection instance.
        /// </summary>
        public override String ToString()
        {
            // A fixed type name, with no listing of the entries.
            return "Independentsoft.Exchange.PropertyOrderCollection";
        }

        /// <summary>
        /// Gets and sets the item at the specified index from PropertyOrder collection. This property is the indexer for the PropertyOrder class.
        /// </summary>
        /// <param name="index">Item index.</param>
        public PropertyOrder this[int index]
        {
            get
            {
                // Null entries come back as null. The typed add and set members keep other types
                // out.
                return (PropertyOrder)list[index];
            }
            set
            {
                list[index] = value;
            }
        }
        
        /// <summary>
        /// Gets the number of elements contained in the PropertyOrderCollection collection.
        /// </summary>
        public int Count
        {
            get
            {
                return list.Count;
            }
        }

        /// <summary>
        /// Represents the PropertyOrderCollection's capacity.
        /// </summary>
        public int Capacity
        {
            get
            {
                // Reports allocated slots, never fewer than Count.
                return list.Capacity;
            }
            set
            {
                // A value smaller than Count throws ArgumentOutOfRangeException.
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
                // Always false, because no member synchronizes.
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
                // The collection itself is the lock object for callers that synchronize
                // externally.
                return this;
            }
        }
    }
}
