/*
 * Keeps an ordered list of SearchItemKind values in an ArrayList and exposes typed add, insert,
 * remove, search and indexed access, plus the ICollection members for copying and enumeration. All
 * operations delegate to the one list, so ordering and duplicates follow ArrayList rules: items
 * stay in insertion order and the same value may appear more than once.
 */
using System;
using System.Collections;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a generic collection of SearchItemKind objects that can be individually accessed by index.
    /// </summary>
    public class SearchItemKindCollection : ICollection
    {
        /// <summary>
        /// Holds the values untyped; the typed members are what keep every element a SearchItemKind
        /// for the casts in the indexer and ToArray.
        /// </summary>
        private ArrayList list = new ArrayList();

        /// <summary>
        /// Initializes a new instance of the SearchItemKindCollection class.
        /// </summary>
        public SearchItemKindCollection()
        {

        }

        /// <summary>
        /// Adds a SearchItemKind to the end of the collection.
        /// </summary>
        /// <param name="searchItemKind">SearchItemKind to add.</param>
        /// <returns>The SearchItemKindCollection index at which the value has been added.</returns>
        public int Add(SearchItemKind searchItemKind)
        {
            // Returns the position the value took, equal to Count before the call; adding to an
            // empty collection returns 0.
            return list.Add(searchItemKind);
        }

        /// <summary>
        /// Copies the elements of a SearchItemKind array to the end of the collection.
        /// </summary>
        /// <param name="searchItemKind">The one-dimensional SearchItemKind array whose elements should be added to the end of the collection.</param>
        public void Add(SearchItemKind[] searchItemKind)
        {
            // Adds each array element in order; a null array throws NullReferenceException on
            // Length.
            for (int i = 0; i < searchItemKind.Length; i++)
            {
                list.Add(searchItemKind[i]);
            }
        }

        /// <summary>
        /// Copies the elements of a SearchItemKindCollection to the end of the collection.
        /// </summary>
        /// <param name="collection">The SearchItemKindCollection whose elements should be added to the end of the collection.</param>
        public void Add(SearchItemKindCollection collection)
        {
            // Reads the other collection through its indexer and appends in its order.
            for (int i = 0, count = collection.Count; i < count; i++)
            {
                list.Add(collection[i]);
            }
        }

        /// <summary>
        /// Inserts an element into the SearchItemKindCollection at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which searchItemKind should be inserted.</param>
        /// <param name="searchItemKind">The SearchItemKind to insert.</param>
        public void Insert(int index, SearchItemKind searchItemKind)
        {
            // index may range from 0 to Count; Count appends, and anything outside throws
            // ArgumentOutOfRangeException.
            list.Insert(index, searchItemKind);
        }

        /// <summary>
        /// Removes the first occurrence of a specific SearchItemKind from the collection.
        /// </summary>
        /// <param name="searchItemKind">SearchItemKind to remove.</param>
        public void Remove(SearchItemKind searchItemKind)
        {
            // Removes only the first match found by Equals; a later duplicate stays, and an absent
            // value is ignored.
            list.Remove(searchItemKind);
        }

        /// <summary>
        /// Removes the first occurrence of a specific SearchItemKind from the collection.
        /// </summary>
        /// <param name="index">Index of SearchItemKind to remove.</param>
        public void RemoveAt(int index)
        {
            // Shifts later items down one; an index outside 0..Count-1 throws
            // ArgumentOutOfRangeException.
            list.RemoveAt(index);
        }

        /// <summary>
        /// Removes the range of elements with a specified SearchItemKind from the collection.
        /// </summary>
        /// <param name="index">Index of the first SearchItemKind to remove.</param>
        /// <param name="count">Number of SearchItemKinds to remove.</param>
        public void RemoveRange(int index, int count)
        {
            // Removes count items starting at index; with Count 4, (2, 2) leaves the first two and
            // (3, 2) throws ArgumentException.
            list.RemoveRange(index, count);
        }

        /// <summary>
        /// Removes all elements from the collection.
        /// </summary>
        public void Clear()
        {
            // Count becomes 0 but Capacity is kept; TrimToSize releases the reserved space.
            list.Clear();
        }

        /// <summary>
        /// Determines whether a specified SearchItemKind is in the collection.
        /// </summary>
        /// <param name="searchItemKind">The SearchItemKind to locate in the collection.</param>
        /// <returns>true if searchItemKind is found in the collection; otherwise, false.</returns>
        public bool Contains(SearchItemKind searchItemKind)
        {
            // Equality is decided by Equals on each stored element.
            return list.Contains(searchItemKind);
        }

        /// <summary>
        /// Searches the collection for a specified SearchItemKind and returns the zero-based index of the first occurrence.
        /// </summary>
        /// <param name="searchItemKind">The SearchItemKind to locate in the collection.</param>
        /// <returns>The zero-based index of the first occurrence of searchItemKind in the collection, if found; otherwise, -1.</returns>
        public int IndexOf(SearchItemKind searchItemKind)
        {
            // Returns -1 when absent, and the lowest index when the value occurs more than once.
            return list.IndexOf(searchItemKind);
        }

        /// <summary>
        /// Returns an enumerator that can iterate through the SearchItemKind collection.
        /// </summary>
        /// <returns>An IEnumerator for the entire SearchItemKindCollection.</returns>
        public IEnumerator GetEnumerator()
        {
            // Changing the collection during enumeration makes the enumerator throw
            // InvalidOperationException on its next move.
            return list.GetEnumerator();
        }

        /// <summary>
        /// Sets the capacity to the actual number of elements in the SearchItemKind collection.
        /// </summary>
        public void TrimToSize()
        {
            list.TrimToSize();
        }

        /// <summary>
        /// Copies the entire collection to a compatible one-dimensional Array, starting at the specified index of the target array.
        /// </summary>
        /// <param name="array">The one-dimensional Array that is the destination of the elements copied from the collection. The Array must have zero-based indexing.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        public void CopyTo(Array array, int index)
        {
            // The destination needs Count free slots from index and a compatible element type, or
            // ArrayList throws.
            list.CopyTo(array, index);
        }

        /// <summary>
        /// Copies the entire collection to a compatible one-dimensional SearchItemKind array, starting at the specified index of the target array.
        /// </summary>
        /// <param name="array">The one-dimensional SearchItemKind array that is the destination of the elements copied from the collection. The array must have zero-based indexing.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        public void CopyTo(SearchItemKind[] array, int index)
        {
            ((ICollection)this).CopyTo(array, index);
        }

        /// <summary>
        /// Copies the collection to a new array.
        /// </summary>
        /// <returns>SearchItemKind[]</returns>
        public SearchItemKind[] ToArray()
        {
            // Type.GetType resolves this unqualified name only in the calling assembly or
            // mscorlib, so it must match SearchItemKind's full name; the returned array is a
            // separate copy.
            return (SearchItemKind[])list.ToArray(Type.GetType("Independentsoft.Exchange.SearchItemKind"));
        }

        /// <summary>
        /// Returns a fully qualified type name of an instance of an System.Object.
        /// </summary>
        /// <returns>A string that contains a fully qualified type name.</returns>        
        public override string ToString()
        {
            // Always the same fixed text, independent of the items held.
            return "Independentsoft.Exchange.SearchItemKindCollection";
        }

        /// <summary>
        /// Gets and sets the SearchItemKind at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the SearchItemKind to get or set.</param>
        /// <value>The SearchItemKind at the specified index.</value>
        public SearchItemKind this[int index]
        {
            get { return (SearchItemKind)list[index]; }
            // Replaces an existing slot only; index must be below Count or
            // ArgumentOutOfRangeException is thrown.
            set { list[index] = value; }
        }

        /// <summary>
        /// Gets the number of elements contained in the SearchItemKind collection.
        /// </summary>
        public int Count
        {
            get { return list.Count; }
        }

        /// <summary>
        /// Gets and sets the number of elements the SearchItemKind collection can contain.
        /// </summary>
        public int Capacity
        {
            get { return list.Capacity; }
            // Setting it below Count throws ArgumentOutOfRangeException.
            set { list.Capacity = value; }
        }

        /// <summary>
        /// Gets a value indicating whether access to the collection is synchronized (thread safe).
        /// </summary>
        public bool IsSynchronized
        {
            // No internal locking; code sharing the collection across threads must lock on
            // SyncRoot.
            get { return false; }
        }

        /// <summary>
        /// Gets an object that can be used to synchronize access to the collection.
        /// </summary>
        public object SyncRoot
        {
            // The collection itself is the lock object.
            get { return this; }
        }
    }
}
