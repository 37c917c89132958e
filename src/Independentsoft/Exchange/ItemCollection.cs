using System;
using System.Collections;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// A strongly typed collection that holds instances of the Item class. 
    /// </summary>
    [Serializable]
    public class ItemCollection : ICollection
    {
        /// <summary>
        /// An untyped ArrayList underneath; the typed Add and Insert overloads keep it to Item
        /// values, with nulls allowed.
        /// </summary>
        private ArrayList list = new ArrayList();

        /// <summary>
        /// Default constructor. 
        /// </summary>
        public ItemCollection()
        {

        }

        /// <summary>
        /// Adds an object to the end of the ItemCollection. 
        /// </summary>
        /// <param name="item">
        /// An Item instance to add. 
        /// </param>
        public int Add(Item item)
        {
            // Returns the index of the new element.
            return list.Add(item);
        }
        
        /// <summary>
        /// Adds the elements of an array to the end of the ItemCollection. 
        /// </summary>
        /// <param name="item">
        /// An array of type Item. 
        /// </param>
        public void Add(Item[] item)
        {
            // A null array throws; null elements go in unchanged.
            for (int i = 0; i < item.Length; i++)
            {
                list.Add(item[i]);
            }
        }

        /// <summary>
        /// Adds the elements of an ICollection to the end of the ItemCollection. 
        /// </summary>
        /// <param name="collection">
        /// An ICollection whose elements should be added to the end of the ArrayList. The collection itself cannot be null, but it can contain elements that are null.
        /// </param>
        public void Add(ItemCollection collection)
        {
            for (int i = 0, count = collection.Count; i < count; i++)
            {
                // Elements are shared references, not copies.
                list.Add(collection[i]);
            }
        }

        /// <summary>
        /// Inserts an element into the ItemCollection at the specified index. 
        /// </summary>
        /// <param name="index">
        /// The zero-based index at which item should be inserted. 
        /// </param>
        /// <param name="item">
        /// An Item instance to insert. 
        /// </param>
        public void Insert(int index, Item item)
        {
            list.Insert(index, item);
        }

        /// <summary>
        /// Removes the specified Item from the ItemCollection.
        /// </summary>
        /// <param name="item">The Item to remove from the ItemCollection.</param>
        public void Remove(Item item)
        {
            // Uses Item equality and removes only the first match; an absent item is ignored.
            list.Remove(item);
        }
        
        /// <summary>
        /// Removes the element at the specified index of the ItemCollection.
        /// </summary>
        /// <param name="index">The zero-based index of the element to remove.</param>
        public void RemoveAt(int index)
        {
            list.RemoveAt(index);
        }

        /// <summary>
        /// Removes a range of elements from the ItemCollection.
        /// </summary>
        /// <param name="index">The zero-based index at which the range of elements to remove begins.</param>
        /// <param name="count">The number of elements to remove.</param>
        public void RemoveRange(int index, int count)
        {
            list.RemoveRange(index, count);
        }

        /// <summary>
        /// Removes all elements from the ItemCollection.
        /// </summary>
        public void Clear()
        {
            list.Clear();
        }

        /// <summary>
        /// Determines whether a specified item is in the ItemCollection.
        /// </summary>
        /// <param name="item">The item to locate in the ItemCollection.</param>
        /// <returns>true if item is found in the ItemCollection; otherwise, false.</returns>
        public bool Contains(Item item)
        {
            return list.Contains(item);
        }

        /// <summary>
        /// Searches for the specified Item and returns the zero-based index of the first occurrence within the entire ItemCollection.
        /// </summary>
        /// <param name="item">The object to locate in the ItemCollection. </param>
        /// <returns>
        /// The zero-based index of the first occurrence of value within the entire ItemCollection, if found; otherwise, –1.
        /// </returns>
        public int IndexOf(Item item)
        {
            return list.IndexOf(item);
        }

        /// <summary>
        /// Returns an enumerator that can iterate through the ItemCollection.
        /// </summary>
        /// <returns>
        /// An IEnumerator for the entire ItemCollection.
        /// </returns>
        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }

        /// <summary>
        /// Sets the capacity to the actual number of elements in the ItemCollection.
        /// </summary>
        public void TrimToSize()
        {
            list.TrimToSize();
        }

        /// <summary>
        /// Copies the entire ItemCollection to a compatible one-dimensional array, starting at the beginning of the target array.
        /// </summary>
        /// <param name="array">The one-dimensional array to copy to.</param>
        /// <param name="index">The zero-based relative index in array at which copying begins.</param>
        public void CopyTo(System.Array array, int index)
        {
            // Throws if the target is too small or of an incompatible element type.
            list.CopyTo(array, index);
        }

        /// <summary>
        /// Copies the entire ItemCollection to a compatible one-dimensional array, starting at the beginning of the target array.
        /// </summary>
        /// <param name="array">The one-dimensional array to copy to.</param>
        /// <param name="index">The zero-based relative index in array at which copying begins.</param>
        public void CopyTo(Item[] array, int index)
        {
            ((ICollection)this).CopyTo(array, index);
        }

        /// <summary>
        /// Copies the elements of the ItemCollection to a new Item array.
        /// </summary>
        /// <returns>
        /// An Item array containing copies of the elements of the ItemCollection.
        /// </returns>
        public Item[] ToArray()
        {
            // Type.GetType with a bare name only finds the type in the calling assembly or
            // mscorlib; a null result makes ToArray throw.
            return (Item[])list.ToArray(Type.GetType("Independentsoft.Exchange.Item"));
        }

        /// <summary>
        /// Returns a string that represents the ItemCollection.
        /// </summary>
        /// <returns>
        /// A string that represents the ItemCollection.
        /// </returns>
        /// <remarks>
        /// This method overrides the inherited ToString method.
        /// </remarks>
        public override string ToString()
        {
            // A fixed type name, not a list of the items.
            return "Independentsoft.Exchange.ItemCollection";
        }

        /// <summary>
        /// Gets or sets the element at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the element to get or set.</param> 
        /// <returns>
        /// The element at the specified index.
        /// </returns>
		public Item this[int index]
        {
            get
            {
                return (Item)list[index];
            }
            set
            {
                // Overwrites the slot; null is accepted.
                list[index] = value;
            }
        }

        /// <summary>
        /// Gets the number of elements contained in the ItemCollection.
        /// </summary>
        public int Count
        {
            get
            {
                return list.Count;
            }
        }

        /// <summary>
        /// Gets or sets the number of elements that the ItemCollection can contain.
        /// </summary>
        public int Capacity
        {
            get
            {
                return list.Capacity;
            }
            set
            {
                // A value below Count throws ArgumentOutOfRangeException.
                list.Capacity = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether access to the ItemCollection is synchronized (thread-safe).
        /// </summary>
        public bool IsSynchronized
        {
            get
            {
                // Never synchronized; lock on SyncRoot when sharing across threads.
                return false;
            }
        }
        
        /// <summary>
        /// Gets an object that can be used to synchronize access to the ItemCollection.
        /// </summary>
        public object SyncRoot
        {
            get
            {
                // The collection itself serves as the lock.
                return this;
            }
        }
    }
}
