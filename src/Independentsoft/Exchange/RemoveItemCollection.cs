/*
 * A typed wrapper over an ArrayList that holds RemoveItem objects and implements ICollection. The
 * Add, Insert and indexer members accept only RemoveItem references or null, which lets the
 * indexer and ToArray cast the elements back. The other members pass straight through to the list.
 */
using System;
using System.Collections;

namespace Independentsoft.Exchange
{
    public class RemoveItemCollection : ICollection
    {
        private ArrayList list = new ArrayList();

        public RemoveItemCollection()
        {
        }

        /// <summary>
        /// Returns the index the item landed at, which equals Count before the call.
        /// </summary>
        public int Add(RemoveItem removeItem)
        {
            return list.Add(removeItem);
        }

        /// <summary>
        /// Appends in array order; a null array throws before anything is added.
        /// </summary>
        public void Add(RemoveItem[] removeItem)
        {
            for (int i = 0; i < removeItem.Length; i++)
            {
                list.Add(removeItem[i]);
            }
        }

        /// <summary>
        /// Appends by index, one item at a time, up to the Count read at the start.
        /// </summary>
        public void Add(RemoveItemCollection collection)
        {
            // For example, adding a collection with 3 items to itself appends 3 and ends with 6,
            // because count stays fixed at 3.
            for (int i = 0, count = collection.Count; i < count; i++)
            {
                list.Add(collection[i]);
            }
        }

        public void Insert(int index, RemoveItem removeItem)
        {
            list.Insert(index, removeItem);
        }

        public void Remove(RemoveItem removeItem)
        {
            list.Remove(removeItem);
        }

        public void RemoveAt(int index)
        {
            list.RemoveAt(index);
        }

        public void RemoveRange(int index, int count)
        {
            list.RemoveRange(index, count);
        }

        public void Clear()
        {
            list.Clear();
        }

        public bool Contains(RemoveItem removeItem)
        {
            return list.Contains(removeItem);
        }

        public int IndexOf(RemoveItem removeItem)
        {
            return list.IndexOf(removeItem);
        }

        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }

        public void TrimToSize()
        {
            list.TrimToSize();
        }

        public void CopyTo(Array array, int index)
        {
            list.CopyTo(array, index);
        }

        /// <summary>
        /// Goes through the ICollection cast to the Array overload above, which copies from the
        /// underlying list.
        /// </summary>
        public void CopyTo(RemoveItem[] array, int index)
        {
            ((ICollection)this).CopyTo(array, index);
        }

        public RemoveItem[] ToArray()
        {
            // Passing typeof(RemoveItem) gives a typed RemoveItem[] rather than object[]. This
            // works because every element is a RemoveItem or null.
            return (RemoveItem[])list.ToArray(typeof(RemoveItem));
        }

        public override string ToString()
        {
            return "Independentsoft.Exchange.RemoveItemCollection";
        }

        public RemoveItem this[int index]
        {
            get { return (RemoveItem)list[index]; }
            set { list[index] = value; }
        }

        public int Count
        {
            get { return list.Count; }
        }

        public int Capacity
        {
            get { return list.Capacity; }
            set { list.Capacity = value; }
        }

        /// <summary>
        /// Reports that the collection is not synchronized. SyncRoot returns this instance, so
        /// callers that need a lock must lock on the collection itself.
        /// </summary>
        public bool IsSynchronized
        {
            get { return false; }
        }

        public object SyncRoot
        {
            get { return this; }
        }
    }
}
