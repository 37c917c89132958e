using System;
using System.Collections;
using System.Security.Permissions;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// A collection that store FindItemResponse objects.<br />
    /// </summary>
    public class FindItemResponseCollection : ICollection
    {
        /// <summary>
        /// The list is untyped internally; Add and the indexer setter only accept FindItemResponse,
        /// but CopyTo(Array) can still target any compatible array.
        /// </summary>
        private ArrayList list = new ArrayList();

        /// <summary>
        /// Initializes an instance of FindItemResponseCollection class.
        /// </summary>
        public FindItemResponseCollection()
        {
        }

        /// <summary>
        /// Adds a FindItemResponse.
        /// </summary>
        public int Add(FindItemResponse findItemResponse)
        {
            // Returns the index where the element was added; null is allowed and stored like any
            // other entry.
            return list.Add(findItemResponse);
        }

        /// <summary>
        /// Adds an array of  FindItemResponse objects.
        /// </summary>
        public void Add(FindItemResponse[] findItemResponse)
        {
            // Throws NullReferenceException when the array itself is null; null entries inside it
            // are added unchanged.
            for (int i = 0; i < findItemResponse.Length; i++)
            {
                list.Add(findItemResponse[i]);
            }
        }

        /// <summary>
        /// Adds a range of FindItemResponse objects.
        /// </summary>
        public void Add(FindItemResponseCollection collection)
        {
            // Count is read once, so adding a collection to itself doubles it once.
            int count = collection.Count;
            for (int i = 0; i < count; i++)
            {
                list.Add(collection[i]);
            }
        }

        /// <summary>
        /// Inserts an element into the FindItemResponseCollection at the specified index.
        /// </summary>
        public void Insert(int index, FindItemResponse findItemResponse)
        {
            // The index must lie between 0 and Count inclusive, or ArgumentOutOfRangeException is
            // thrown.
            list.Insert(index, findItemResponse);
        }

        /// <summary>
        /// Removes the first occurrence of a specific object from the FindItemResponseCollection.
        /// </summary>
        public void Remove(FindItemResponse findItemResponse)
        {
            // Removes only the first match by Equals, and does nothing when the element is absent.
            list.Remove(findItemResponse);
        }

        /// <summary>
        /// Removes the element at the specified index of the collection.
        /// </summary>
        public void RemoveAt(int index)
        {
            list.RemoveAt(index);
        }

        /// <summary>
        /// Removes a range of elements from the FindItemResponseCollection.
        /// </summary>
        public void RemoveRange(int index, int count)
        {
            // Throws when index or count is negative, or when index plus count goes beyond Count.
            list.RemoveRange(index, count);
        }

        /// <summary>
        /// Removes all elements from the FindItemResponseCollection object.
        /// </summary>
        public void Clear()
        {
            list.Clear();
        }

        /// <summary>
        /// Determines whether the FindItemResponseCollection contains a specific element.
        /// </summary>
        public bool Contains(FindItemResponse findItemResponse)
        {
            return list.Contains(findItemResponse);
        }

        /// <summary>
        /// Returns the zero-based index of the first occurrence of a value in the FindItemResponseCollection.
        /// </summary>
        public int IndexOf(FindItemResponse findItemResponse)
        {
            return list.IndexOf(findItemResponse);
        }

        /// <summary>
        /// Returns an enumerator that can iterate through the FindItemResponseCollection.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }

        /// <summary>
        /// Sets the capacity to the actual number of elements in the FindItemResponseCollection object.
        /// </summary>
        public void TrimToSize()
        {
            list.TrimToSize();
        }

        /// <summary>
        /// Copies the entire ICollection to a compatible one-dimensional Array, starting at the specified index of the target array.
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            list.CopyTo(array, index);
        }

        /// <summary>
        /// Copies the entire FindItemResponseCollection to a compatible one-dimensional array, starting at the specified index of the target array.
        /// </summary>
        public void CopyTo(FindItemResponse[] array, int index)
        {
            ((ICollection)this).CopyTo(array, index);
        }

        /// <summary>
        /// Copies the FindItemResponseCollection elements to a new array.
        /// </summary>
        public FindItemResponse[] ToArray()
        {
            // Throws InvalidCastException if any stored element cannot be cast to
            // FindItemResponse.
            return (FindItemResponse[])list.ToArray(typeof(FindItemResponse));
        }

        /// <summary>
        /// Returns a String that represents the current FindItemResponseCollection.
        /// </summary>
        public override string ToString()
        {
            return "Independentsoft.Exchange.FindItemResponseCollection";
        }

        /// <summary>
        /// Gets and sets the element at the specified index.
        /// </summary>
        public FindItemResponse this[int index]
        {
            get
            {
                return (FindItemResponse)list[index];
            }
            set
            {
                list[index] = value;
            }
        }
        /// <summary>
        /// Gets the total number of elements actually contained in the FindItemResponseCollection.
        /// </summary>
        public int Count
        {
            get
            {
                return list.Count;
            }
        }

        /// <summary>
        /// Gets or sets the number of elements that the FindItemResponseCollection can contain.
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
        /// Gets a value indicating whether access to the FindItemResponseCollection is synchronized.
        /// </summary>
        public bool IsSynchronized
        {
            // No locking is done; callers that share an instance across threads must lock on
            // SyncRoot themselves.
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets an object that can be used to synchronize access to the FindItemResponseCollection.
        /// </summary>
        public object SyncRoot
        {
            get
            {
                return this;
            }
        }
    }
}
