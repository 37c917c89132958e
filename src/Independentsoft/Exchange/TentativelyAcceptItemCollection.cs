using System;
using System.Collections;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a collection of responses to meeting requests that the user might be able to attend.
    /// </summary>
    public class TentativelyAcceptItemCollection : ICollection
    {
        /// <summary>
        /// Items are kept untyped; the typed methods are the only guard on what is stored, but the
        /// untyped CopyTo can still copy them into any array.
        /// </summary>
        private ArrayList list = new ArrayList();

        /// <summary>
        /// Initializes a new instance of the TentativelyAcceptItemCollection class.
        /// </summary>
        public TentativelyAcceptItemCollection()
        {
        }

        /// <summary>
        /// Adds a TentativelyAcceptItem  object to the collection.
        /// </summary>
        /// <param name="tentativelyAcceptItem">The TentativelyAcceptItem object to be added to the collection.</param>
        /// <returns>The zero-based Int32 index of the newly added item.</returns>
        public int Add(TentativelyAcceptItem tentativelyAcceptItem)
        {
            // Null is accepted and stored like any other entry.
            return list.Add(tentativelyAcceptItem);
        }

        /// <summary>
        /// Adds an array of TentativelyAcceptItem objects to the collection.
        /// </summary>
        /// <param name="tentativelyAcceptItem">>An array of TentativelyAcceptItem objects to be added to the collection.</param>
        public void Add(TentativelyAcceptItem[] tentativelyAcceptItem)
        {
            // A null array throws before anything is added; a null element inside it is added.
            for (int i = 0; i < tentativelyAcceptItem.Length; i++)
            {
                list.Add(tentativelyAcceptItem[i]);
            }
        }

        /// <summary>
        /// Adds a TentativelyAcceptItemCollection  object to the collection.
        /// </summary>
        /// <param name="collection">A TentativelyAcceptItemCollection object to be added to the collection</param>
        public void Add(TentativelyAcceptItemCollection collection)
        {
            // Count is read once, so adding a collection to itself ends.
            for (int i = 0, count = collection.Count; i < count; i++)
            {
                list.Add(collection[i]);
            }
        }

        /// <summary>
        /// Inserts an TentativelyAcceptItem object into the collection at the specified position.
        /// </summary>
        /// <param name="index">The zero-based position index where the item is to be inserted.</param>
        /// <param name="tentativelyAcceptItem">The TentativelyAcceptItem object to be inserted into the collection.</param>
        public void Insert(int index, TentativelyAcceptItem tentativelyAcceptItem)
        {
            list.Insert(index, tentativelyAcceptItem);
        }

        /// <summary>
        /// Removes the first occur­rence of a specific TentativelyAcceptItem object from the collection.
        /// </summary>
        /// <param name="tentativelyAcceptItem">The TentativelyAcceptItem object to remove.</param>
        public void Remove(TentativelyAcceptItem tentativelyAcceptItem)
        {
            // Equality is reference equality unless the item type overrides Equals; only the first
            // match is removed and a missing item is ignored.
            list.Remove(tentativelyAcceptItem);
        }

        /// <summary>
        /// Removes the TentativelyAcceptItem object at the specified position from the collection.
        /// </summary>
        /// <param name="index">The zero-based index of the TentativelyAcceptItem object to remove.</param>
        public void RemoveAt(int index)
        {
            list.RemoveAt(index);
        }

        /// <summary>
        /// Removes number of TentativelyAcceptItem objects at the specified position from the collection.
        /// </summary>
        /// <param name="index">The zero-based index of the TentativelyAcceptItem object to remove.</param>
        /// <param name="count">The number of TentativelyAcceptItem objects to remove.</param>
        public void RemoveRange(int index, int count)
        {
            // Throws if index or count is negative or the range goes past Count.
            list.RemoveRange(index, count);
        }

        /// <summary>
        /// Removes all TentativelyAcceptItem objects from the collection..
        /// </summary>
        public void Clear()
        {
            list.Clear();
        }

        /// <summary>
        /// Gets a value indicating whether the collection contains TentativelyAcceptItem object.
        /// </summary>
        /// <param name="tentativelyAcceptItem">The TentativelyAcceptItem object to locate in the collection.</param>
        /// <returns>true if the TentativelyAcceptItem object is found in the collection, otherwise false.</returns>
        public bool Contains(TentativelyAcceptItem tentativelyAcceptItem)
        {
            return list.Contains(tentativelyAcceptItem);
        }

        /// <summary>
        /// Retrieves the index of the first occurrence of a values in the collection.
        /// </summary>
        /// <param name="tentativelyAcceptItem">The TentativelyAcceptItem object to locate in the collection.</param>
        /// <returns>The zero-based index of the first occurrence of the TentativelyAcceptItem object, if found; otherwise, –1.</returns>
        public int IndexOf(TentativelyAcceptItem tentativelyAcceptItem)
        {
            return list.IndexOf(tentativelyAcceptItem);
        }

        /// <summary>
        /// Returns an enumerator that can iterate through the TentativelyAcceptItemCollection collection.
        /// </summary>
        /// <returns>An IEnumerator object.</returns>
        public IEnumerator GetEnumerator()
        {
            // Items are typed as object; changing the collection while enumerating makes the
            // enumerator throw.
            return list.GetEnumerator();
        }

        /// <summary>
        /// Sets the capacity to the actual number of elements in the TentativelyAcceptItemCollection.
        /// </summary>
        public void TrimToSize()
        {
            list.TrimToSize();
        }

        /// <summary>
        /// Copies the entire TentativelyAcceptItemCollection collection to a compatible one-dimensional Array, starting at the specified index of the target array.
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            list.CopyTo(array, index);
        }

        /// <summary>
        /// Copies the entire TentativelyAcceptItemCollection collection to a compatible one-dimensional TentativelyAcceptItem array, starting at the specified index of the target array.
        /// </summary>
        public void CopyTo(TentativelyAcceptItem[] array, int index)
        {
            // Goes through the untyped overload, so a too-short array or bad index throws the same
            // way.
            CopyTo((Array)array, index);
        }

        /// <summary>
        /// Copies the elements of the TentativelyAcceptItemCollection collection to a new TentativelyAcceptItem array.
        /// </summary>
        /// <returns>An TentativelyAcceptItem array containing copies of the elements of the TentativelyAcceptItemCollection collection.</returns>
        public TentativelyAcceptItem[] ToArray()
        {
            // The type is looked up by name in the calling assembly; renaming the class or its
            // namespace makes the lookup return null and the call fail.
            return (TentativelyAcceptItem[])list.ToArray(Type.GetType("Independentsoft.Exchange.TentativelyAcceptItem"));
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.r.</returns>
        public override string ToString()
        {
            return "Independentsoft.Exchange.TentativelyAcceptItemCollection";
        }

        /// <summary>
        /// Gets or sets the element at the specified index.
        /// </summary>
        public TentativelyAcceptItem this[int index]
        {
            get
            {
                // The cast throws if a non-TentativelyAcceptItem was stored through some other
                // path; an index outside 0 to Count-1 throws.
                return (TentativelyAcceptItem)list[index];
            }
            set
            {
                list[index] = value;
            }
        }

        /// <summary>
        /// Gets the number of elements contained in the TentativelyAcceptItemCollection object.
        /// </summary>
        public int Count
        {
            get
            {
                return list.Count;
            }
        }

        /// <summary>
        /// Gets or sets the number of elements that the TentativelyAcceptItemCollection object can contain.
        /// </summary>
        public int Capacity
        {
            get
            {
                return list.Capacity;
            }
            // Setting a value below Count throws.
            set
            {
                list.Capacity = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether access to the collection is synchronized (thread safe).
        /// </summary>
        public bool IsSynchronized
        {
            // No locking is done anywhere in this class.
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets an object that can be used to synchronize access to the collection.
        /// </summary>
        public Object SyncRoot
        {
            // The collection itself is the lock object for callers that synchronize externally.
            get
            {
                return this;
            }
        }
    }
}
