/*
 * A typed list of cancellation items backed by a private ArrayList. Every method delegates to that
 * list and casts to CancelItem on the way out, so ordering, index rules and exceptions are those
 * of ArrayList. It implements the non-generic ICollection, reports itself as unsynchronized and
 * offers itself as the lock object.
 */
using System.Collections;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents collection of cancel items.
    /// </summary>
    public class CancelItemCollection : ICollection
    {
        /// <summary>
        /// This is the only storage. Because it is private and every writer takes a CancelItem, the
        /// casts in the indexer and ToArray always succeed. Null entries are allowed.
        /// </summary>
        private ArrayList list = new ArrayList();

        /// <summary>
        /// Initializes a new instance of the Independentsoft.Exchange.CancelItemCollection class.
        /// </summary>
        public CancelItemCollection()
        {
        }

        /// <summary>
        /// Adds a cancel item.
        /// </summary>
        /// <param name="cancelItem">cancel item</param>
        public int Add(CancelItem cancelItem)
        {
            // Returns the zero-based index where the item was appended, which equals Count before
            // the call. Null and duplicates are accepted.
            return list.Add(cancelItem);
        }

        /// <summary>
        /// Adds a range of cancel items.
        /// </summary>
        /// <param name="cancelItem">cancel items to add</param>
        public void Add(CancelItem[] cancelItem)
        {
            // Items are appended one by one in array order, duplicates included. A null array
            // throws NullReferenceException at the Length access.
            for (int i = 0; i < cancelItem.Length; i++)
            {
                list.Add(cancelItem[i]);
            }
        }

        /// <summary>
        /// Adds a range of cancel items.
        /// </summary>
        /// <param name="collection">collection of cancel items</param>
        public void Add(CancelItemCollection collection)
        {
            // Copies references from the other collection in its index order. The items themselves
            // are shared, not cloned.
            for (int i = 0, count = collection.Count; i < count; i++)
            {
                list.Add(collection[i]);
            }
        }

        /// <summary>
        /// Inserts a cancel item at a specified index.
        /// </summary>
        /// <param name="index">index</param>
        /// <param name="cancelItem">cancel item to insert</param>
        public void Insert(int index, CancelItem cancelItem)
        {
            // Valid indexes run from 0 to Count inclusive, where Count appends. Other indexes
            // throw ArgumentOutOfRangeException.
            list.Insert(index, cancelItem);
        }

        /// <summary>
        /// Removes a cancel item.
        /// </summary>
        /// <param name="cancelItem">cancel item to remove</param>
        public void Remove(CancelItem cancelItem)
        {
            // Removes only the first entry that Equals the item, and does nothing if the item is
            // absent.
            list.Remove(cancelItem);
        }

        /// <summary>
        /// Removes a cancel item at a specified index.
        /// </summary>
        /// <param name="index">index</param>
        public void RemoveAt(int index)
        {
            // Later items shift down by one, so indexes held by callers past this point move.
            list.RemoveAt(index);
        }

        /// <summary>
        /// Removes a range of cancel items.
        /// </summary>
        /// <param name="index">index</param>
        /// <param name="count">number of cancel items to remove</param>
        public void RemoveRange(int index, int count)
        {
            // Throws if index or count is negative, or if index plus count exceeds Count.
            list.RemoveRange(index, count);
        }

        /// <summary>
        /// Removes all the cancel items.
        /// </summary>
        public void Clear()
        {
            list.Clear();
        }

        /// <summary>
        /// Determines whether the collection contains the specified cancel item.
        /// </summary>
        /// <param name="cancelItem">cancel item to check</param>
        /// <returns>true if found, othwerwise false</returns>
        public bool Contains(CancelItem cancelItem)
        {
            // Uses Equals, so it matches by reference unless CancelItem overrides equality.
            return list.Contains(cancelItem);
        }

        /// <summary>
        /// Determines the index of specified cancel item.
        /// </summary>
        /// <param name="cancelItem">cancel item to check</param>
        /// <returns>index of cancel item</returns>
        public int IndexOf(CancelItem cancelItem)
        {
            // Returns the index of the first match, or -1 when there is none.
            return list.IndexOf(cancelItem);
        }

        /// <summary>
        /// Gets an enumerator object.
        /// </summary>
        /// <returns>enumerator object</returns>
        public IEnumerator GetEnumerator()
        {
            // The enumerator yields objects in index order and throws InvalidOperationException if
            // the collection changes during enumeration.
            return list.GetEnumerator();
        }

        /// <summary>
        /// Sets the capacity to the actual number of elements.
        /// </summary>
        public void TrimToSize()
        {
            list.TrimToSize();
        }

        /// <summary>
        /// Copies the elements of the System.Collections.ICollection to an System.Array.
        /// </summary>
        /// <param name="array">the one-dimensional System.Array that is the destination of the elements copied from System.Collections.ICollection</param>
        /// <param name="index">the zero-based index in array at which copying begins</param>
        public void CopyTo(System.Array array, int index)
        {
            // The destination must have room for Count items from index onward, otherwise
            // ArgumentException is thrown.
            list.CopyTo(array, index);
        }

        /// <summary>
        /// Copies the elements of the System.Collections.ICollection to an array.
        /// </summary>
        /// <param name="array">the one-dimensional array that is the destination of the elements copied from System.Collections.ICollection</param>
        /// <param name="index">the zero-based index in array at which copying begins</param>
        public void CopyTo(CancelItem[] array, int index)
        {
            // The typed overload forwards through the Array overload, so both share the same
            // checks.
            this.CopyTo((System.Array)array, index);
        }

        /// <summary>
        /// Copies the elements of the System.Collections.ICollection to an array.
        /// </summary>
        public CancelItem[] ToArray()
        {
            // Resolves the element type from its full name with Type.GetType. For a name without
            // an assembly, Type.GetType searches the calling assembly and mscorlib, so the result
            // is a real CancelItem[] rather than object[]. The string must change if the class is
            // renamed or moved.
            return (CancelItem[])list.ToArray(System.Type.GetType("Independentsoft.Exchange.CancelItem"));
        }

        /// <summary>
        /// Returns string that represents current object.
        /// </summary>
        public override string ToString()
        {
            // Returns a fixed type name rather than any item content.
            return "Independentsoft.Exchange.CancelItemCollection";
        }

        /// <summary>
        /// Gets the cancel item at specified index.
        /// </summary>
        public CancelItem this[int index]
        {
            get
            {
                // An index outside 0 to Count-1 throws ArgumentOutOfRangeException.
                return (CancelItem)list[index];
            }

            set
            {
                // Replaces an entry in place without changing Count, so the setter cannot append.
                list[index] = value;
            }
        }

        /// <summary>
        /// Gets the total number of cancel items in the collection.
        /// </summary>
        public int Count
        {
            get { return list.Count; }
        }

        /// <summary>
        /// Gets or sets the number of collection items that the collection can initially store.
        /// </summary>
        public int Capacity
        {
            get
            {
                return list.Capacity;
            }

            set
            {
                // Setting a value below Count throws ArgumentOutOfRangeException.
                list.Capacity = value;
            }
        }

        /// <summary>
        /// Gets whether the collection of cancel items is thread safe.
        /// </summary>
        public bool IsSynchronized
        {
            get
            {
                // Always false, because no method here takes a lock. Concurrent writers must lock
                // SyncRoot themselves.
                return false;
            }
        }

        /// <summary>
        /// Gets an object that can be used to synchronize the collection of cancel items.
        /// </summary>
        public object SyncRoot
        {
            get
            {
                // The collection itself is the lock object, so any code that locks the collection
                // shares this lock.
                return this;
            }
        }
    }
}
