using System;
using System.Collections;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a indexed collection of TimeZoneDefinition objects
    /// </summary>
    public class TimeZoneDefinitionCollection : ICollection
    {
        /// <summary>
        /// Backed by an untyped ArrayList; the typed members are the only guard on element type,
        /// and Add accepts null.
        /// </summary>
        private ArrayList list = new ArrayList();

        /// <summary>
        /// Creates a new instance of the TimeZoneDefinitionCollection class
        /// </summary>
        public TimeZoneDefinitionCollection()
        {
        }

        /// <summary>
        /// Adds a TimeZoneDefinition object to the collection.
        /// </summary> 
        /// <returns>The index of the new element</returns>
        public int Add(TimeZoneDefinition definition)
        {
            // Returns the index the item landed at, which equals the previous Count.
            return list.Add(definition);
        }
        
        /// <summary>
        /// Adds an array of TimeZoneDefinition objects to the collection.
        /// </summary> 
        public void Add(TimeZoneDefinition[] definition)
        {
            // Throws NullReferenceException when the array is null; null elements are added as
            // they are.
            for (int i = 0; i < definition.Length; i++)
            {
                list.Add(definition[i]);
            }
        }
        
        /// <summary>
        /// Adds a TimeZoneDefinitionCollection object to the collection.
        /// </summary> 
        public void Add(TimeZoneDefinitionCollection collection)
        {
            // Count is read once, so adding a collection to itself ends.
            for (int i = 0, count = collection.Count; i < count; i++)
            {
                list.Add(collection[i]);
            }
        }

        /// <summary>
        /// Inserts a TimeZoneDefinition object at specified position to the collection.
        /// </summary>
        public void Insert(int index, TimeZoneDefinition definition)
        {
            list.Insert(index, definition);
        }

        /// <summary>
        ///  Removes the specific element from the collection
        /// </summary>
        public void Remove(TimeZoneDefinition definition)
        {
            // Removes only the first match by Equals; does nothing if the item is absent.
            list.Remove(definition);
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
        public bool Contains(TimeZoneDefinition definition)
        {
            return list.Contains(definition);
        }

        /// <summary>
        /// Gets the index in the collection
        /// </summary>
        public int IndexOf(TimeZoneDefinition definition)
        {
            // Returns -1 when the item is not found.
            return list.IndexOf(definition);
        }

        /// <summary>
        /// Gets the enumerator of the collection 
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            // The enumerator is invalidated by any change to the collection while enumerating.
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
            // Throws if the array is too small to hold Count elements starting at index.
            list.CopyTo(array, index);
        }

        /// <summary>
        /// Copies the collection to array
        /// </summary>
        public void CopyTo(TimeZoneDefinition[] array, int index)
        {
            CopyTo((Array) array, index);
        }

        /// <summary>
        /// Returns the TimeZoneDefinition objects in collection as an array
        /// </summary>
        public TimeZoneDefinition[] ToArray()
        {
            // Throws InvalidCastException if any element is not a TimeZoneDefinition.
            return (TimeZoneDefinition[]) list.ToArray(typeof(Independentsoft.Exchange.TimeZoneDefinition));
        }

        /// <summary>
        /// Returns the type name of the collection
        /// </summary>
        public override string ToString()
        {
            return "Independentsoft.Exchange.TimeZoneDefinitionCollection";
        }

        /// <summary>
        /// Gets the element with a specified index in the collection
        /// </summary>
        public TimeZoneDefinition this[int index]
        {
            get
            {
                return (TimeZoneDefinition) list[index];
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
                // Always false; callers sharing the collection across threads must lock SyncRoot
                // themselves.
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
                // Returns the collection itself, so locking on it is also visible to other code
                // that locks the same object.
                return this;
            }
        }
    }
}
