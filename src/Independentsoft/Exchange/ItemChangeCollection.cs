using System;
using System.Collections;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// A strongly typed collection that holds instances of the ItemChange class. 
    /// </summary>
    [Serializable]
    public class ItemChangeCollection : ICollection
    {
        /// <summary>
        /// An untyped ArrayList underneath; the typed Add and Insert overloads keep only ItemChange
        /// values in it, and null entries are allowed.
        /// </summary>
        private ArrayList list = new ArrayList();

        /// <summary>
        /// Default constructor. 
        /// </summary>
        public ItemChangeCollection()
        {

        }

        /// <summary>
        /// Adds an object to the end of the ItemChangeCollection. 
        /// </summary>
        /// <param name="itemChange">
        /// An ItemChange instance to add. 
        /// </param>
        public int Add(ItemChange itemChange)
        {
            // Returns the index at which the change was stored.
            return list.Add(itemChange);
        }
        
        /// <summary>
        /// Adds the elements of an array to the end of the ItemChangeCollection. 
        /// </summary>
        /// <param name="itemChange">
        /// An array of type ItemChange. 
        /// </param>
        public void Add(ItemChange[] itemChange)
        {
            // A null array throws NullReferenceException; null elements are added as they are.
            for (int i = 0; i < itemChange.Length; i++)
            {
                list.Add(itemChange[i]);
            }
        }

        /// <summary>
        /// Adds the elements of an ICollection to the end of the ItemChangeCollection. 
        /// </summary>
        /// <param name="collection">
        /// An ICollection whose elements should be added to the end of the ArrayList. The collection itself cannot be null, but it can contain elements that are null.
        /// </param>
        public void Add(ItemChangeCollection collection)
        {
            // Copies by index, so elements are shared with the source collection rather than
            // cloned.
            for (int i = 0, count = collection.Count; i < count; i++)
            {
                list.Add(collection[i]);
            }
        }

        /// <summary>
        /// Inserts an element into the ItemChangeCollection at the specified index. 
        /// </summary>
        /// <param name="index">
        /// The zero-based index at which item should be inserted. 
        /// </param>
        /// <param name="itemChange">
        /// An ItemChange instance to insert. 
        /// </param>
        public void Insert(int index, ItemChange itemChange)
        {
            list.Insert(index, itemChange);
        }

        /// <summary>
        /// Removes the specified ItemChange from the ItemChangeCollection.
        /// </summary>
        /// <param name="itemChange">The ItemChange to remove from the ItemChangeCollection.</param>
        public void Remove(ItemChange itemChange)
        {
            // Matches by Equals; nothing happens if the change is absent, and only the first
            // occurrence is removed.
            list.Remove(itemChange);
        }
        
        /// <summary>
        /// Removes the element at the specified index of the ItemChangeCollection.
        /// </summary>
        /// <param name="index">The zero-based index of the element to remove.</param>
        public void RemoveAt(int index)
        {
            list.RemoveAt(index);
        }

        /// <summary>
        /// Removes a range of elements from the ItemChangeCollection.
        /// </summary>
        /// <param name="index">The zero-based index at which the range of elements to remove begins.</param>
        /// <param name="count">The number of elements to remove.</param>
        public void RemoveRange(int index, int count)
        {
            list.RemoveRange(index, count);
        }

        /// <summary>
        /// Removes all elements from the ItemChangeCollection.
        /// </summary>
        public void Clear()
        {
            list.Clear();
        }

        /// <summary>
        /// Determines whether a specified item is in the ItemChangeCollection.
        /// </summary>
        /// <param name="itemChange">The item to locate in the ItemChangeCollection.</param>
        /// <returns>true if item is found in the ItemChangeCollection; otherwise, false.</returns>
        public bool Contains(ItemChange itemChange)
        {
            return list.Contains(itemChange);
        }

        /// <summary>
        /// Searches for the specified ItemChange and returns the zero-based index of the first occurrence within the entire ItemChangeCollection.
        /// </summary>
        /// <param name="itemChange">The object to locate in the ItemChangeCollection. </param>
        /// <returns>
        /// The zero-based index of the first occurrence of value within the entire ItemChangeCollection, if found; otherwise, –1.
        /// </returns>
        public int IndexOf(ItemChange itemChange)
        {
            return list.IndexOf(itemChange);
        }

        /// <summary>
        /// Returns an enumerator that can iterate through the ItemChangeCollection.
        /// </summary>
        /// <returns>
        /// An IEnumerator for the entire ItemChangeCollection.
        /// </returns>
        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }

        /// <summary>
        /// Sets the capacity to the actual number of elements in the ItemChangeCollection.
        /// </summary>
        public void TrimToSize()
        {
            list.TrimToSize();
        }

        /// <summary>
        /// Copies the entire ItemChangeCollection to a compatible one-dimensional array, starting at the beginning of the target array.
        /// </summary>
        /// <param name="array">The one-dimensional array to copy to.</param>
        /// <param name="index">The zero-based relative index in array at which copying begins.</param>
        public void CopyTo(System.Array array, int index)
        {
            // Throws if the array is too small or cannot hold ItemChange values.
            list.CopyTo(array, index);
        }

        /// <summary>
        /// Copies the entire ItemChangeCollection to a compatible one-dimensional array, starting at the beginning of the target array.
        /// </summary>
        /// <param name="array">The one-dimensional array to copy to.</param>
        /// <param name="index">The zero-based relative index in array at which copying begins.</param>
        public void CopyTo(ItemChange[] array, int index)
        {
            ((ICollection)this).CopyTo(array, index);
        }

        /// <summary>
        /// Copies the elements of the ItemChangeCollection to a new ItemChange array.
        /// </summary>
        /// <returns>
        /// An ItemChange array containing copies of the elements of the ItemChangeCollection.
        /// </returns>
        public ItemChange[] ToArray()
        {
            // The element type is resolved by name, so this assumes the type lives in the calling
            // assembly or mscorlib; otherwise GetType returns null.
            return (ItemChange[])list.ToArray(Type.GetType("Independentsoft.Exchange.ItemChange"));
        }

        /// <summary>
        /// Returns a string that represents the ItemChangeCollection.
        /// </summary>
        /// <returns>
        /// A string that represents the ItemChangeCollection.
        /// </returns>
        /// <remarks>
        /// This method overrides the inherited ToString method.
        /// </remarks>
        public override string ToString()
        {
            // Returns a fixed type name, not the contents.
            return "Independentsoft.Exchange.ItemChangeCollection";
        }

        /// <summary>
        /// Gets or sets the element at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the element to get or set.</param> 
        /// <returns>
        /// The element at the specified index.
        /// </returns>
		public ItemChange this[int index]
        {
            get
            {
                return (ItemChange)list[index];
            }
            set
            {
                // Replaces in place; setting a null entry is allowed.
                list[index] = value;
            }
        }

        /// <summary>
        /// Gets the number of elements contained in the ItemChangeCollection.
        /// </summary>
        public int Count
        {
            get
            {
                return list.Count;
            }
        }

        /// <summary>
        /// Gets or sets the number of elements that the ItemChangeCollection can contain.
        /// </summary>
        public int Capacity
        {
            get
            {
                return list.Capacity;
            }
            set
            {
                // Setting below Count throws ArgumentOutOfRangeException from ArrayList.
                list.Capacity = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether access to the ItemChangeCollection is synchronized (thread-safe).
        /// </summary>
        public bool IsSynchronized
        {
            get
            {
                // Always false; callers must lock on SyncRoot themselves.
                return false;
            }
        }
        
        /// <summary>
        /// Gets an object that can be used to synchronize access to the ItemChangeCollection.
        /// </summary>
        public object SyncRoot
        {
            get
            {
                // The collection itself is the lock object.
                return this;
            }
        }
    }
}
