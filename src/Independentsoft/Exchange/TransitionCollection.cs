using System;
using System.Collections;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a indexed collection of Transition objects
    /// </summary>
    public class TransitionCollection : ICollection
    {
        /// <summary>
        /// Untyped ArrayList underneath; only the typed members restrict element type, and null can
        /// be added.
        /// </summary>
        private ArrayList list = new ArrayList();

        /// <summary>
        /// Creates a new instance of the TransitionCollection class
        /// </summary>
        public TransitionCollection()
        {
        }

        /// <summary>
        /// Adds a Transition object to the collection.
        /// </summary> 
        /// <returns>The index of the new element</returns>
        public int Add(Transition transition)
        {
            // Returns the new element's index, equal to the previous Count.
            return list.Add(transition);
        }

        /// <summary>
        /// Adds an array of Transition objects to the collection.
        /// </summary> 
        public void Add(Transition[] transition)
        {
            // A null array throws NullReferenceException; null elements are added unchanged.
            for (int i = 0; i < transition.Length; i++)
            {
                list.Add(transition[i]);
            }
        }

        /// <summary>
        /// Adds a TransitionCollection object to the collection.
        /// </summary> 
        public void Add(TransitionCollection collection)
        {
            // Count is read once, so adding a collection to itself ends.
            for (int i = 0, count = collection.Count; i < count; i++)
            {
                list.Add(collection[i]);
            }
        }

        /// <summary>
        /// Inserts a Transition object at specified position to the collection.
        /// </summary>
        public void Insert(int index, Transition transition)
        {
            list.Insert(index, transition);
        }

        /// <summary>
        ///  Removes the specific element from the collection
        /// </summary>
        public void Remove(Transition transition)
        {
            // Removes the first element equal to the argument, if any; absence is not an error.
            list.Remove(transition);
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
        public bool Contains(Transition transition)
        {
            return list.Contains(transition);
        }

        /// <summary>
        /// Gets the index in the collection
        /// </summary>
        public int IndexOf(Transition transition)
        {
            // Yields -1 when the item is not present.
            return list.IndexOf(transition);
        }

        /// <summary>
        /// Gets the enumerator of the collection 
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            // Changing the collection while enumerating invalidates this enumerator.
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
            // Throws when the target array has too little room from index onward.
            list.CopyTo(array, index);
        }

        /// <summary>
        /// Copies the collection to array
        /// </summary>
        public void CopyTo(Transition[] array, int index)
        {
            CopyTo((Array)array, index);
        }

        /// <summary>
        /// Returns the Transition objects in collection as an array
        /// </summary>
        public Transition[] ToArray()
        {
            // Throws InvalidCastException if an element of another type was placed in the list.
            return (Transition[])list.ToArray(typeof(Independentsoft.Exchange.Transition));
        }

        /// <summary>
        /// Returns the type name of the collection
        /// </summary>
        public override string ToString()
        {
            return "Independentsoft.Exchange.TransitionCollection";
        }

        /// <summary>
        /// Gets the element with a specified index in the collection
        /// </summary>
        public Transition this[int index]
        {
            get
            {
                return (Transition)list[index];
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
                // Always false; concurrent users must lock SyncRoot.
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
                // The collection itself serves as the lock object.
                return this;
            }
        }
    }
}
