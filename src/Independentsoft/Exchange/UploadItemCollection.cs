using System;
using System.Collections;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a indexed collection of UploadItem objects
    /// </summary>
    public class UploadItemCollection : ICollection
    {
        /// <summary>
        /// Backed by an untyped ArrayList; type checks exist only through the typed members, and
        /// null can be added.
        /// </summary>
        private ArrayList list = new ArrayList();

        /// <summary>
        /// Creates a new instance of the UploadItemCollection class
        /// </summary>
        public UploadItemCollection()
        {
        }

        /// <summary>
        /// Adds a UploadItem object to the collection.
        /// </summary> 
        /// <returns>The index of the new element</returns>
        public int Add(UploadItem uploadItem)
        {
            // Returns the new index, equal to the previous Count.
            return list.Add(uploadItem);
        }
        
        /// <summary>
        /// Adds an array of UploadItem objects to the collection.
        /// </summary> 
        public void Add(UploadItem[] uploadItem)
        {
            // A null array throws NullReferenceException; null items are added unchanged.
            for (int i = 0; i < uploadItem.Length; i++)
            {
                list.Add(uploadItem[i]);
            }
        }
        
        /// <summary>
        /// Adds a UploadItemCollection object to the collection.
        /// </summary> 
        public void Add(UploadItemCollection collection)
        {
            // Count is read once, so adding a collection to itself ends.
            for (int i = 0, count = collection.Count; i < count; i++)
            {
                list.Add(collection[i]);
            }
        }

        /// <summary>
        /// Inserts a UploadItem object at specified position to the collection.
        /// </summary>
        public void Insert(int index, UploadItem uploadItem)
        {
            list.Insert(index, uploadItem);
        }

        /// <summary>
        ///  Removes the specific element from the collection
        /// </summary>
        public void Remove(UploadItem uploadItem)
        {
            // Removes the first equal item only; an absent item is ignored.
            list.Remove(uploadItem);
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
        public bool Contains(UploadItem uploadItem)
        {
            return list.Contains(uploadItem);
        }

        /// <summary>
        /// Gets the index in the collection
        /// </summary>
        public int IndexOf(UploadItem uploadItem)
        {
            // Returns -1 when the item is absent.
            return list.IndexOf(uploadItem);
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
            // Throws if the array lacks room for Count items from index.
            list.CopyTo(array, index);
        }

        /// <summary>
        /// Copies the collection to array
        /// </summary>
        public void CopyTo(UploadItem[] array, int index)
        {
            CopyTo((Array) array, index);
        }

        /// <summary>
        /// Returns the UploadItem objects in collection as an array
        /// </summary>
        public UploadItem[] ToArray()
        {
            // InvalidCastException if a non-UploadItem element is in the list.
            return (UploadItem[]) list.ToArray(typeof(Independentsoft.Exchange.UploadItem));
        }

        /// <summary>
        /// Returns the type name of the collection
        /// </summary>
        public override string ToString()
        {
            return "Independentsoft.Exchange.UploadItemCollection";
        }

        /// <summary>
        /// Gets the element with a specified index in the collection
        /// </summary>
        public UploadItem this[int index]
        {
            get
            {
                return (UploadItem) list[index];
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
                // Always false; concurrent use requires locking SyncRoot.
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
                // The lock object is this collection itself.
                return this;
            }
        }
    }
}
