/*
 * Stores Resolution objects in insertion order inside a private ArrayList and exposes typed
 * members for adding, inserting, removing, searching and copying. Each member passes straight
 * through to the ArrayList, so its exceptions, index bounds and equality rules apply unchanged.
 * Access is not synchronised; callers that share an instance across threads can lock on SyncRoot,
 * which is the collection itself.
 */
using System;
using System.Collections;

namespace Independentsoft.Exchange
{
	/// <summary>
	///  Represents a collection of resolutions.
	/// </summary>
	public class ResolutionCollection : ICollection
	{
		/// <summary>
		/// Holds every resolution. Duplicates and null entries are both allowed.
		/// </summary>
		private ArrayList list = new ArrayList();

		/// <summary>
		/// Adds a resolution to the collection.
		/// </summary>
		/// <param name="resolution">The resolution to add.</param>
		/// <returns>The index at which the value has been added.</returns>
		public int Add(Resolution resolution)
		{
            // The returned index is the count before the add, so the first resolution gets 0.
            return list.Add(resolution);
		}

		/// <summary>
		/// Adds a group of resolutions to the collection.
		/// </summary>
		/// <param name="resolution">The array of resolutions to add.</param>
		public void Add(Resolution[] resolution)
		{
			// Adds elements one by one in array order. A null array throws NullReferenceException
			// before anything is added.
			for(int i=0; i<resolution.Length; i++)
			{
				list.Add(resolution[i]);
			}
		}

		/// <summary>
		/// Adds the group of resolutions that are stored in another ResolutionCollection object to the current collection.
		/// </summary>
		/// <param name="collection">A ResolutionCollection object that contains the items to add to the end of the collection.</param>
		public void Add(ResolutionCollection collection)
		{
			for(int i=0, count=collection.Count; i<count; i++)
			{
				// Copies references, not objects: afterwards both collections point at the same
				// Resolution instances.
				list.Add(collection[i]);
			}
		}

		/// <summary>
		/// Inserts a resolution into the collection at the specified index.
		/// </summary>
		/// <param name="index">The index at which the value should be inserted.</param>
		/// <param name="resolution">The resolution to insert.</param>
		public void Insert(int index, Resolution resolution)
		{
            // Valid indexes run from 0 to Count inclusive. Inserting at Count appends, and any
            // later items shift up by one.
            list.Insert(index, resolution);
		}

		/// <summary>
		/// Removes a specific resolution from the collection.
		/// </summary>
		/// <param name="resolution">The resolution to remove from the collection.</param>
		public void Remove(Resolution resolution)
		{
            // Resolution defines no Equals of its own, so Remove, Contains and IndexOf match by
            // reference. A separately parsed resolution for the same mailbox is not found.
            list.Remove(resolution);
		}

		/// <summary>
		/// Removes a resolution from the collection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the resolution to remove.</param>
		public void RemoveAt(int index)
		{
            list.RemoveAt(index);
		}

		/// <summary>
		/// Removes a range of elements from the collection.
		/// </summary>
		/// <param name="index">The zero-based index of the resolution to remove.</param>
		/// <param name="count">The number of elements to remove.</param>
		public void RemoveRange(int index, int count)
		{
            // Index 1 with count 2 on a list of five removes the second and third entries and
            // leaves three. A range past the end throws ArgumentException.
            list.RemoveRange(index, count);
		}

		/// <summary>
		/// Removes all elements from the collection.
		/// </summary>
		public void Clear()
		{
            list.Clear();
		}

		/// <summary>
		///  Determines whether the collection contains a specific value.
		/// </summary>
		/// <param name="resolution">The resolution to locate in the collection.</param>
		/// <returns>True if the resolution is found in the collection; otherwise, false.</returns>
		public bool Contains(Resolution resolution)
		{
			return list.Contains(resolution);
		}

		/// <summary>
		///  Searches for the specified resolution and returns the zero-based index of the first occurrence within the entire collection.
		/// </summary>
        /// <param name="resolution">The resolution to locate in the collection.</param>
		/// <returns>The zero-based index of the first occurrence of value within the entire collection, if found; otherwise, -1.</returns>
		public int IndexOf(Resolution resolution)
		{
            return list.IndexOf(resolution);
		}
		
		/// <summary>
		/// Returns an enumerator that iterates through a collection.
		/// </summary>
		/// <returns>An IEnumerator object that can be used to iterate through the collection.</returns>
		public IEnumerator GetEnumerator()
		{
            // Changing the collection while an enumeration is running makes the next MoveNext
            // throw InvalidOperationException.
            return list.GetEnumerator();
		}

        /// <summary>
        /// Sets the capacity to the actual number of elements in the collection and frees any excess.
        /// </summary>
		public void TrimToSize()
		{
			list.TrimToSize();
		}

		/// <summary>
		/// Copies the entire collection to a compatible one-dimensional Array, starting at the specified index of the target array.
		/// </summary>
		/// <param name="array">The one-dimensional Array that is the destination of the elements copied from collection.</param>
		/// <param name="index">The zero-based index in array at which copying begins.</param>
		public void CopyTo(Array array, int index)
		{
			list.CopyTo(array, index);
		}

		/// <summary>
		/// Copies the entire collection to a compatible one-dimensional Array, starting at the specified index of the target array.
		/// </summary>
		/// <param name="array">The one-dimensional Array that is the destination of the elements copied from collection.</param>
		/// <param name="index">The zero-based index in array at which copying begins.</param>
		public void CopyTo(Resolution[] array, int index)
		{
			list.CopyTo(array, index);
		}

		/// <summary>
		/// Converts the elements of the collection to a new array of the same type.
		/// </summary>
		/// <returns>An array of the same type as the elements of the collection containing copies of the elements.</returns>
		public Resolution[] ToArray()
		{
			// Resolves the type by name at run time. Type.GetType without an assembly name looks
			// in the executing assembly and mscorlib, so the string has to track the class name
			// and namespace.
			return (Resolution[])list.ToArray(Type.GetType("Independentsoft.Exchange.Resolution"));
		}

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return GetType().ToString();
        }

		/// <summary>
		/// Gets or sets an element at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the element to get or set.</param>
		public Resolution this[int index] 
		{
			get
			{
				// Casts the stored object back to Resolution. Indexes outside 0 to Count minus 1
				// throw ArgumentOutOfRangeException.
				return (Resolution)list[index];
			}
			set
			{
				list[index] = value;
			}
		}

		/// <summary>
		/// Gets number of elements contained in the collection.
		/// </summary>
		public int Count
		{
			get
			{
                return list.Count;
			}
		}
		
		/// <summary>
		/// Gets or sets the number of elements the collection can contain.
		/// </summary>
		public int Capacity
		{
			get
			{
                return list.Capacity;
			}
			set
			{
                // A capacity below Count throws ArgumentOutOfRangeException.
                list.Capacity = value;
			}
		}
	
		/// <summary>
		/// Gets a value indicating whether access to the collection is synchronized (thread-safe).
		/// </summary>
		public bool IsSynchronized
		{
			get
			{
                return false;
			}
		}
		
		/// <summary>
		/// Gets an object that can be used to synchronize access to the collection.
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
