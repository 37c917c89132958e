using System;
using System.Collections;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a indexed collection of UploadItemsResponse objects
    /// </summary>
    public class UploadItemsResponseCollection : ICollection
    {
        /// <summary>
        /// Untyped ArrayList underneath; only the typed members restrict element type, and null is
        /// accepted.
        /// </summary>
        private ArrayList list = new ArrayList();

        /// <summary>
        /// Creates a new instance of the UploadItemsResponseCollection class
        /// </summary>
        public UploadItemsResponseCollection()
        {
        }

        /// <summary>
        /// Adds a UploadItemsResponse object to the collection.
        /// </summary> 
        /// <returns>The index of the new element</returns>
        public int Add(UploadItemsResponse uploadItemsResponse)
        {
            // The returned index equals Count before the call.
            return list.Add(uploadItemsResponse);
        }
        
        /// <summary>
        /// Adds an array of UploadItemsResponse objects to the collection.
        /// </summary> 
        public void Add(UploadItemsResponse[] uploadItemsResponse)
        {
            // A null array throws NullReferenceException; null elements are added as they are.
            for (int i = 0; i < uploadItemsResponse.Length; i++)
            {
                list.Add(uploadItemsResponse[i]);
            }
        }
        
        /// <summary>
        /// Adds a UploadItemsResponseCollection object to the collection.
        /// </summary> 
        public void Add(UploadItemsResponseCollection collection)
        {
            // Count is read once, so adding a collection to itself ends.
            for (int i = 0, count = collection.Count; i < count; i++)
            {
                list.Add(collection[i]);
            }
        }

        /// <summary>
        /// Inserts a UploadItemsResponse object at specified position to the collection.
        /// </summary>
        public void Insert(int index, UploadItemsResponse uploadItemsResponse)
        {
            list.Insert(index, uploadItemsResponse);
        }

        /// <summary>
        ///  Removes the specific element from the collection
        /// </summary>
        public void Remove(UploadItemsResponse uploadItemsResponse)
        {
            // Only the first equal element is removed; nothing happens if none matches.
            list.Remove(uploadItemsResponse);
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
        public bool Contains(UploadItemsResponse uploadItemsResponse)
        {
            return list.Contains(uploadItemsResponse);
        }

        /// <summary>
        /// Gets the index in the collection
        /// </summary>
        public int IndexOf(UploadItemsResponse uploadItemsResponse)
        {
            // Returns -1 when the response is not present.
            return list.IndexOf(uploadItemsResponse);
        }

        /// <summary>
        /// Gets the enumerator of the collection 
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            // The enumerator is invalidated by any change made while enumerating.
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
            // Throws when the array cannot hold every element from index onward.
            list.CopyTo(array, index);
        }

        /// <summary>
        /// Copies the collection to array
        /// </summary>
        public void CopyTo(UploadItemsResponse[] array, int index)
        {
            CopyTo((Array) array, index);
        }

        /// <summary>
        /// Returns the UploadItemsResponse objects in collection as an array
        /// </summary>
        public UploadItemsResponse[] ToArray()
        {
            // Throws InvalidCastException if an element of another type was stored.
            return (UploadItemsResponse[]) list.ToArray(typeof(Independentsoft.Exchange.UploadItemsResponse));
        }

        /// <summary>
        /// Returns the type name of the collection
        /// </summary>
        public override string ToString()
        {
            return "Independentsoft.Exchange.UploadItemsResponseCollection";
        }

        /// <summary>
        /// Gets the element with a specified index in the collection
        /// </summary>
        public UploadItemsResponse this[int index]
        {
            get
            {
                return (UploadItemsResponse) list[index];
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
                // Always false; callers sharing across threads must lock SyncRoot.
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
                // The collection itself is the lock object.
                return this;
            }
        }
    }
}
