using System;
using System.Collections;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// A strongly typed collection that holds instances of the ItemId class. 
    /// </summary>
    [Serializable]
    public class ItemIdCollection : ICollection
    {
        /// <summary>
        /// An untyped ArrayList underneath; the typed overloads keep it to ItemId values, nulls
        /// included.
        /// </summary>
        private ArrayList list = new ArrayList();

        /// <summary>
        /// Default constructor. 
        /// </summary>
        public ItemIdCollection()
        {

        }

        /// <summary>
        /// Adds an object to the end of the ItemIdCollection. 
        /// </summary>
        /// <param name="itemId">
        /// An ItemId instance to add. 
        /// </param>
        public int Add(ItemId itemId)
        {
            // Returns the index where the id was placed.
            return list.Add(itemId);
        }
        
        /// <summary>
        /// Adds the elements of an array to the end of the ItemIdCollection. 
        /// </summary>
        /// <param name="itemId">
        /// An array of type ItemId. 
        /// </param>
        public void Add(ItemId[] itemId)
        {
            for (int i = 0; i < itemId.Length; i++)
            {
                // Null ids are kept; a null array throws.
                list.Add(itemId[i]);
            }
        }

        /// <summary>
        /// Adds the elements of an ICollection to the end of the ItemIdCollection. 
        /// </summary>
        /// <param name="collection">
        /// An ICollection whose elements should be added to the end of the ArrayList. The collection itself cannot be null, but it can contain elements that are null.
        /// </param>
        public void Add(ItemIdCollection collection)
        {
            for (int i = 0, count = collection.Count; i < count; i++)
            {
                // The same ItemId instances end up in both collections.
                list.Add(collection[i]);
            }
        }

        /// <summary>
        /// Inserts an element into the ItemIdCollection at the specified index. 
        /// </summary>
        /// <param name="index">
        /// The zero-based index at which itemId should be inserted. 
        /// </param>
        /// <param name="itemId">
        /// An ItemId instance to insert. 
        /// </param>
        public void Insert(int index, ItemId itemId)
        {
            list.Insert(index, itemId);
        }

        /// <summary>
        /// Removes the specified ItemId from the ItemIdCollection.
        /// </summary>
        /// <param name="itemId">The ItemId to remove from the ItemIdCollection.</param>
        public void Remove(ItemId itemId)
        {
            // Equality follows ItemId.Equals; only the first match goes, and a missing id is
            // ignored.
            list.Remove(itemId);
        }
        
        /// <summary>
        /// Removes the element at the specified index of the ItemIdCollection.
        /// </summary>
        /// <param name="index">The zero-based index of the element to remove.</param>
        public void RemoveAt(int index)
        {
            list.RemoveAt(index);
        }

        /// <summary>
        /// Removes a range of elements from the ItemIdCollection.
        /// </summary>
        /// <param name="index">The zero-based index at which the range of elements to remove begins.</param>
        /// <param name="count">The number of elements to remove.</param>
        public void RemoveRange(int index, int count)
        {
            list.RemoveRange(index, count);
        }

        /// <summary>
        /// Removes all elements from the ItemIdCollection.
        /// </summary>
        public void Clear()
        {
            list.Clear();
        }

        /// <summary>
        /// Determines whether a specified itemId is in the ItemIdCollection.
        /// </summary>
        /// <param name="itemId">The itemId to locate in the ItemIdCollection.</param>
        /// <returns>true if itemId is found in the ItemIdCollection; otherwise, false.</returns>
        public bool Contains(ItemId itemId)
        {
            // Equality follows ItemId.Equals, by reference unless that type overrides it.
            return list.Contains(itemId);
        }

        /// <summary>
        /// Searches for the specified ItemId and returns the zero-based index of the first occurrence within the entire ItemIdCollection.
        /// </summary>
        /// <param name="itemId">The object to locate in the ItemIdCollection. </param>
        /// <returns>
        /// The zero-based index of the first occurrence of value within the entire ItemIdCollection, if found; otherwise, –1.
        /// </returns>
        public int IndexOf(ItemId itemId)
        {
            return list.IndexOf(itemId);
        }

        /// <summary>
        /// Returns an enumerator that can iterate through the ItemIdCollection.
        /// </summary>
        /// <returns>
        /// An IEnumerator for the entire ItemIdCollection.
        /// </returns>
        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }

        /// <summary>
        /// Sets the capacity to the actual number of elements in the ItemIdCollection.
        /// </summary>
        public void TrimToSize()
        {
            list.TrimToSize();
        }

        /// <summary>
        /// Copies the entire ItemIdCollection to a compatible one-dimensional array, starting at the beginning of the target array.
        /// </summary>
        /// <param name="array">The one-dimensional array to copy to.</param>
        /// <param name="index">The zero-based relative index in array at which copying begins.</param>
        public void CopyTo(System.Array array, int index)
        {
            // Throws if the array is too short or its element type cannot take ItemId.
            list.CopyTo(array, index);
        }

        /// <summary>
        /// Copies the entire ItemIdCollection to a compatible one-dimensional array, starting at the beginning of the target array.
        /// </summary>
        /// <param name="array">The one-dimensional array to copy to.</param>
        /// <param name="index">The zero-based relative index in array at which copying begins.</param>
        public void CopyTo(ItemId[] array, int index)
        {
            ((ICollection)this).CopyTo(array, index);
        }

        /// <summary>
        /// Copies the elements of the ItemIdCollection to a new ItemId array.
        /// </summary>
        /// <returns>
        /// An ItemId array containing copies of the elements of the ItemIdCollection.
        /// </returns>
        public ItemId[] ToArray()
        {
            // The bare type name resolves only within the calling assembly or mscorlib; otherwise
            // the type is null and the call throws.
            return (ItemId[])list.ToArray(Type.GetType("Independentsoft.Exchange.ItemId"));
        }

        /// <summary>
        /// Returns a string that represents the ItemIdCollection.
        /// </summary>
        /// <returns>
        /// A string that represents the ItemIdCollection.
        /// </returns>
        /// <remarks>
        /// This method overrides the inherited ToString method.
        /// </remarks>
        public override string ToString()
        {
            // Fixed text; the ids are not listed.
            return "Independentsoft.Exchange.ItemIdCollection";
        }

        /// <summary>
        /// Gets or sets the element at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the element to get or set.</param> 
        /// <returns>
        /// The element at the specified index.
        /// </returns>
        public ItemId this[int index]
        {
            get
            {
                return (ItemId)list[index];
            }
            set
            {
                // Replaces the id in place; null is allowed.
                list[index] = value;
            }
        }

        /// <summary>
        /// Gets the number of elements contained in the ItemIdCollection.
        /// </summary>
        public int Count
        {
            get
            {
                return list.Count;
            }
        }

        /// <summary>
        /// Gets or sets the number of elements that the ItemIdCollection can contain.
        /// </summary>
        public int Capacity
        {
            get
            {
                return list.Capacity;
            }
            set
            {
                // Must be at least Count or ArrayList throws.
                list.Capacity = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether access to the ItemIdCollection is synchronized (thread-safe).
        /// </summary>
        public bool IsSynchronized
        {
            get
            {
                // Always false; synchronize through SyncRoot.
                return false;
            }
        }
        
        /// <summary>
        /// Gets an object that can be used to synchronize access to the ItemIdCollection.
        /// </summary>
        public object SyncRoot
        {
            get
            {
                // The instance itself is the lock object.
                return this;
            }
        }
    }
}
