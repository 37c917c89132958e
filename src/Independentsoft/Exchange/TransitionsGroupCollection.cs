using System;
using System.Collections;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a indexed collection of TransitionsGroup objects
    /// </summary>
    public class TransitionsGroupCollection : ICollection
    {
        /// <summary>
        /// Backed by an untyped ArrayList; type checks exist only through the typed members, and
        /// null is accepted.
        /// </summary>
        private ArrayList list = new ArrayList();

        /// <summary>
        /// Creates a new instance of the TransitionsGroupCollection class
        /// </summary>
        public TransitionsGroupCollection()
        {
        }

        /// <summary>
        /// Adds a TransitionsGroup object to the collection.
        /// </summary> 
        /// <returns>The index of the new element</returns>
        public int Add(TransitionsGroup group)
        {
            // The returned index equals Count before the call.
            return list.Add(group);
        }

        /// <summary>
        /// Adds an array of TransitionsGroup objects to the collection.
        /// </summary> 
        public void Add(TransitionsGroup[] group)
        {
            // A null array throws NullReferenceException; null entries are added as they are.
            for (int i = 0; i < group.Length; i++)
            {
                list.Add(group[i]);
            }
        }

        /// <summary>
        /// Adds a TransitionsGroupCollection object to the collection.
        /// </summary> 
        public void Add(TransitionsGroupCollection collection)
        {
            // Count is read once, so adding a collection to itself ends.
            for (int i = 0, count = collection.Count; i < count; i++)
            {
                list.Add(collection[i]);
            }
        }

        /// <summary>
        /// Inserts a TransitionsGroup object at specified position to the collection.
        /// </summary>
        public void Insert(int index, TransitionsGroup group)
        {
            list.Insert(index, group);
        }

        /// <summary>
        ///  Removes the specific element from the collection
        /// </summary>
        public void Remove(TransitionsGroup group)
        {
            // Only the first equal element is removed; missing items are ignored.
            list.Remove(group);
        }

        /// <summary>
        /// Removes the specific element from the collection by its position
        /// </summary>
        public void RemoveAt(int index)
        {
            list.RemoveAt(index);
        }

        /// <summary>
        /// Removes a range of elements from the collection
        /// </summary>
        public void RemoveRange(int index, int count)
        {
            list.RemoveRange(index, count);
        }

        /// <summary>
        /// Clears the elements in collection
        /// </summary>
        public void Clear()
        {
            list.Clear();
        }

        /// <summary>
        /// Checks for existence in the collection
        /// </summary>
        public bool Contains(TransitionsGroup group)
        {
            return list.Contains(group);
        }

        /// <summary>
        /// Gets the index in the collection
        /// </summary>
        public int IndexOf(TransitionsGroup group)
        {
            // Returns -1 for an item not in the collection.
            return list.IndexOf(group);
        }

        /// <summary>
        /// Gets the enumerator of the collection 
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            // Any change during enumeration invalidates the enumerator.
            return list.GetEnumerator();
        }

        /// <summary>
        /// Sets the capacity to the actual number of elements in the collection
        /// </summary>
        public void TrimToSize()
        {
            list.TrimToSize();
        }

        /// <summary>
        /// Copies the collection to array
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            // Fails when the array cannot hold all elements from index on.
            list.CopyTo(array, index);
        }

        /// <summary>
        /// Copies the collection to array
        /// </summary>
        public void CopyTo(TransitionsGroup[] array, int index)
        {
            CopyTo((Array)array, index);
        }

        /// <summary>
        /// Returns the TransitionsGroup objects in collection as an array
        /// </summary>
        public TransitionsGroup[] ToArray()
        {
            // InvalidCastException if the list holds an element of another type.
            return (TransitionsGroup[])list.ToArray(typeof(Independentsoft.Exchange.TransitionsGroup));
        }

        /// <summary>
        /// Returns the type name of the collection
        /// </summary>
        public override string ToString()
        {
            return "Independentsoft.Exchange.TransitionsGroupCollection";
        }

        /// <summary>
        /// Gets the element with a specified index in the collection
        /// </summary>
        public TransitionsGroup this[int index]
        {
            get
            {
                return (TransitionsGroup)list[index];
            }
            set
            {
                list[index] = value;
            }
        }

        /// <summary>
        /// Gets the number of elements actually contained in the collection
        /// </summary>
        public int Count
        {
            get
            {
                return list.Count;
            }
        }

        /// <summary>
        /// Gets the number of elements the collection can hold
        /// </summary>
        public int Capacity
        {
            get
            {
                return list.Capacity;
            }
            set
            {
                list.Capacity = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether access to the collection is synchronized (thread-safe)
        /// </summary>
        public bool IsSynchronized
        {
            get
            {
                // Always false; callers must lock SyncRoot to share across threads.
                return false;
            }
        }

        /// <summary>
        /// Gets an object that can be used to synchronize access to the collection
        /// </summary>
        public object SyncRoot
        {
            get
            {
                // Locks taken on SyncRoot are locks on this collection object.
                return this;
            }
        }
    }
}
