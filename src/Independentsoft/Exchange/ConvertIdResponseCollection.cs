/*
 * Typed list of ID conversion replies backed by an untyped ArrayList. Every member forwards to the
 * matching ArrayList call, so order, capacity growth and exceptions follow ArrayList. Out-of-range
 * indexes throw ArgumentOutOfRangeException, and Remove, Contains and IndexOf compare with Equals.
 * Values enter only through the typed Add, Insert and indexer, which lets the getter and ToArray
 * cast without checks. It implements the non-generic ICollection, so it can be enumerated and
 * copied to arrays but takes no locks.
 */
using System;
using System.Collections;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Provides information about batch of messages responses. May be converted into <see cref="Independentsoft.Exchange.ConvertIdResponse">ConvertIdResponse</see>[] array.
	/// </summary>
	public class ConvertIdResponseCollection : ICollection
	{
        /// <summary>
        /// Stores items as object. Because every write goes through a typed member, each entry is a
        /// ConvertIdResponse or null.
        /// </summary>
        private ArrayList list = new ArrayList();

		/// <summary>
		/// Initializes a new instance of the ConvertIdResponseCollection class.
		/// </summary>
		public ConvertIdResponseCollection()
		{

		}

        /// <summary>
		/// Adds an object to the end of the ConvertIdResponseCollection. 
		/// </summary>
		/// <param name="response">Response instance.</param>
		/// <returns>The ConvertIdResponseCollection index at which the value has been added.</returns>
		public int Add(ConvertIdResponse response)
        {
            // Returns the index of the new element, which equals the previous Count; for example,
            // adding to a collection of three returns 3.
            return list.Add(response);
        }

        /// <summary>
		/// Copies the elements of a <see cref="Independentsoft.Exchange.ConvertIdResponse">ConvertIdResponse</see> array to the end of the ConvertIdResponseCollection. 
		/// </summary>
		/// <param name="response">A collection of items.</param>
		public void Add(ConvertIdResponse[] response)
        {
			// Appends in array order. A null array throws when its Length is read, and null
			// elements are added as null.
			for (int i = 0; i < response.Length; i++)
			{
				list.Add(response[i]);
			}
        }

		/// <summary>
		/// Copies the elements of a ConvertIdResponseCollection to the end of the ConvertIdResponseCollection. 
		/// </summary>
		/// <param name="collection">A ConvertIdResponseCollection instance.</param>
		public void Add(ConvertIdResponseCollection collection)
		{   
			// Appends the other collection's items in order through its indexer. A null collection
			// throws when its Count is read.
			for (int i = 0, count = collection.Count; i < count; i++)
			{
				list.Add(collection[i]);
			}
		}

        /// <summary>
        /// Inserts an element into the ConvertIdResponseCollection at the specified index. 
        /// </summary>
        /// <param name="index">The zero-based index at which value should be inserted.</param>
        /// <param name="response">Response instance.</param>
        public void Insert(int index, ConvertIdResponse response)
        {
            // An index equal to Count appends at the end; any larger or negative index throws.
            list.Insert(index, response);
        }

		/// <summary>
		/// Removes the first occurrence of a specific object from the ConvertIdResponseCollection. 
		/// </summary>
		/// <param name="response">Response instance.</param>
		public void Remove(ConvertIdResponse response)
        {
            // Removes only the first entry found by Equals. A value not in the list leaves it
            // unchanged with no error.
            list.Remove(response);
		}

        /// <summary>
		/// Removes the ConvertIdResponseCollection element at the specified index. 
		/// </summary>
		/// <param name="index">The zero-based index of the element to remove.</param>
		public void RemoveAt(int index)
        {
			list.RemoveAt(index);
        }

        /// <summary>
		/// Removes a range of elements from the ConvertIdResponseCollection. 
		/// </summary>
		/// <param name="index">The zero-based starting index of the range of elements to remove.</param>
		/// <param name="count">The number of elements to remove.</param>
		public void RemoveRange(int index, int count)
        {
			// Removes count elements starting at index. For example, index 1 and count 2 on five
			// elements leaves the former elements 0, 3 and 4. A range that runs past the end
			// throws ArgumentException.
			list.RemoveRange(index, count);
        }

        /// <summary>
		/// Removes all elements from the ConvertIdResponseCollection. 
		/// </summary>
		public void Clear()
        {
			// Sets Count to zero but does not reduce Capacity.
			list.Clear();
        }

        /// <summary>
		/// Determines whether an element is in the ConvertIdResponseCollection. 
		/// </summary>
		/// <param name="response">Response instance.</param>
		/// <returns>true if value is found in the ConvertIdResponseCollection; otherwise, false.</returns>
		public bool Contains(ConvertIdResponse response)
        {
            // Compares with Equals, so a null argument matches a stored null entry.
            return list.Contains(response);
        }

        /// <summary>
		/// Searches for the specified ConvertIdResponse and returns the zero-based index of the first occurrence within the entire ConvertIdResponseCollection. 
		/// </summary>
		/// <param name="response">Response instance.</param>
		/// <returns>Index of element.</returns>
		public int IndexOf(ConvertIdResponse response)
        {
            // Returns -1 when no element equals the given response.
            return list.IndexOf(response);
        }

        /// <summary>
		/// Returns an enumerator that can iterate through the ConvertIdResponseCollection. 
		/// </summary>
		/// <returns>An IEnumerator for the entire ConvertIdResponseCollection.</returns>
		public IEnumerator GetEnumerator()
		{
			// The enumerator is ArrayList's, so changing the collection during a foreach makes the
			// next MoveNext throw InvalidOperationException.
			return list.GetEnumerator();
		}

		/// <summary>
		/// Sets the capacity to the actual number of elements in the ConvertIdResponseCollection.
		/// </summary>
		public void TrimToSize()
        {
			// Shrinks Capacity to Count, freeing unused slots after many removals.
			list.TrimToSize();
        }

        /// <summary>
		/// Copies the entire ConvertIdResponseCollection to a compatible one-dimensional Array, starting at the specified index of the target array. 
		/// </summary>
		/// <param name="array">The one-dimensional Array that is the destination of the elements copied from ConvertIdResponseCollection. The Array must have zero-based indexing.</param>
		/// <param name="index">The zero-based index in array at which copying begins.</param>
		public void CopyTo(Array array, int index)
		{
			// The target must have room for Count elements from index onward and an element type
			// that accepts ConvertIdResponse.
			list.CopyTo(array, index);
		}

		/// <summary>
		/// Copies the entire ConvertIdResponseCollection to a compatible one-dimensional Array, starting at the specified index of the target array. 
		/// </summary>
		/// <param name="array">The one-dimensional Array that is the destination of the elements copied from ConvertIdResponseCollection. The Array must have zero-based indexing.</param>
		/// <param name="index">The zero-based index in array at which copying begins.</param>
		public void CopyTo(ConvertIdResponse[] array, int index)
		{
			((ICollection)this).CopyTo(array, index);
		}

		/// <summary>
		/// Copies the elements of the ConvertIdResponseCollection to a new <see cref="Independentsoft.Exchange.ConvertIdResponse">ConvertIdResponse</see> array. 
		/// </summary>
		/// <returns>An array representing the ConvertIdResponseCollection.</returns>
        public ConvertIdResponse[] ToArray()
		{
			// Looks up the element type by its full name so the ArrayList builds a
			// ConvertIdResponse[] rather than object[], which the cast needs. The result is a new
			// array, and later changes to the collection do not affect it.
			return (ConvertIdResponse[])list.ToArray(System.Type.GetType("Independentsoft.Exchange.ConvertIdResponse"));
        }

		/// <summary>
		/// Returns the string representation of the object.
		/// </summary>
		/// <returns>A string representing the object.</returns>
		public override string ToString()
		{
			return "Independentsoft.Exchange.ConvertIdResponseCollection";
        }

        /// <summary>
        /// Gets or sets the element at the specified index.
        /// </summary>
        /// <param name="index">Element index.</param>
        /// <returns>ConvertIdResponse instance.</returns>
        public ConvertIdResponse this[int index]
		{
			get 
			{
				// The cast holds for every stored entry, because only ConvertIdResponse values or
				// null can be added; a null entry is returned as null.
				return (ConvertIdResponse)list[index];
			}
			set 
			{
				// Replaces an entry in place. The index must be below Count, so this setter cannot
				// append.
				list[index] = value;
			}
		}

        /// <summary>
		/// Gets the number of elements actually contained in the ConvertIdResponseCollection. 
		/// </summary>
		public int Count
        {
            get
            {
                return list.Count;
            }
        }

		/// <summary>
		/// Gets or sets the number of elements that the ConvertIdResponseCollection can contain. 
		/// </summary>
		public int Capacity
        {
            get
            {
                return list.Capacity;
            }
            set
            {
                // Setting a value below Count throws ArgumentOutOfRangeException.
                list.Capacity = value;
            }
        }

		/// <summary>
		/// Gets a value indicating whether access to the ConvertIdResponseCollection is synchronized (thread safe).
		/// </summary>
		public bool IsSynchronized
        {
            get
            {
                // Always false, since no member takes a lock. Callers sharing the collection
                // across threads must lock on SyncRoot themselves.
                return false;
            }
        }

        /// <summary>
		/// Gets an object that can be used to synchronize access to the ConvertIdResponseCollection. 
		/// </summary>
		public object SyncRoot
        {
            get
            {
                // Returns the collection itself as the lock object.
                return this;
            }
        }
    }
}
