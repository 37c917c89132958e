/*
 * Keeps an ordered, growable list of ReplyItem objects in a private ArrayList and exposes typed
 * add, insert, remove, search and copy members, so callers need no casts. Every member forwards to
 * the ArrayList, so index rules, exceptions and equality come from it, and the collection adds no
 * checks of its own. It is not synchronised, and SyncRoot returns the collection itself for
 * callers that lock around shared use.
 */
using System;
using System.Collections;

namespace Independentsoft.Exchange
{
	/// <summary>
	///  Represents a collection of reply items.
	/// </summary>
	public class ReplyItemCollection : ICollection
	{
		/// <summary>
		/// Single store for all items. Null entries are accepted because ArrayList allows them.
		/// </summary>
		private ArrayList list = new ArrayList();

		/// <summary>
		/// Adds a reply item to the collection.
		/// </summary>
		/// <param name="replyItem">The reply item to add.</param>
		/// <returns>The index at which the value has been added.</returns>
		public int Add(ReplyItem replyItem)
		{            
            // Returns the zero-based position of the new item, which equals the count before the
            // call: adding to a collection of three returns 3.
            return list.Add(replyItem);
		}

		/// <summary>
		/// Adds a group of reply items to the collection.
		/// </summary>
		/// <param name="replyItem">The array of reply items to add.</param>
		public void Add(ReplyItem[] replyItem)
		{
			// Appends the array's elements in order. A null array throws NullReferenceException
			// when Length is read, and null elements are added as they are.
			for(int i=0; i<replyItem.Length; i++)
			{
				list.Add(replyItem[i]);
			}
		}

		/// <summary>
		/// Adds the group of reply items that are stored in another ReplyItemCollection object to the current collection.
		/// </summary>
		/// <param name="collection">A ReplyItemCollection object that contains the items to add to the end of the collection.</param>
		public void Add(ReplyItemCollection collection)
		{
			for(int i=0, count=collection.Count; i<count; i++)
			{
				// Reads the source through its indexer, so the same ReplyItem instances end up in
				// both collections; nothing is cloned.
				list.Add(collection[i]);
			}
		}

		/// <summary>
		/// Inserts a reply item into the collection at the specified index.
		/// </summary>
		/// <param name="index">The index at which the value should be inserted.</param>
		/// <param name="replyItem">The reply item to insert.</param>
		public void Insert(int index, ReplyItem replyItem)
		{
			// The index may equal Count, which appends. Values below zero or above Count throw
			// ArgumentOutOfRangeException.
			list.Insert(index, replyItem);
		}

		/// <summary>
		/// Removes a specific reply item from the collection.
		/// </summary>
		/// <param name="replyItem">The reply item to remove from the collection.</param>
		public void Remove(ReplyItem replyItem)
		{
			// Removes only the first element for which Equals returns true. An item that is not
			// present is ignored without error.
			list.Remove(replyItem);
		}

		/// <summary>
		/// Removes a reply item from the collection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the reply item to remove.</param>
		public void RemoveAt(int index)
		{
			list.RemoveAt(index);
		}

		/// <summary>
		/// Removes a range of elements from the collection.
		/// </summary>
		/// <param name="index">The zero-based index of the reply item to remove.</param>
		/// <param name="count">The number of elements to remove.</param>
		public void RemoveRange(int index, int count)
		{
			// Throws ArgumentOutOfRangeException for a negative index or count. It throws
			// ArgumentException when index plus count runs past the end, for example index 2 and
			// count 3 on a list of four.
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
		/// Determines whether the collection contains a specific value.
		/// </summary>
		/// <param name="replyItem">The reply item to locate in the collection.</param>
		/// <returns>True if the reply item is found in the collection; otherwise, false.</returns>
		public bool Contains(ReplyItem replyItem)
		{
			return list.Contains(replyItem);
		}

		/// <summary>
		/// Searches for the specified reply item and returns the zero-based index of the first occurrence within the entire collection.
		/// </summary>
        /// <param name="replyItem">The reply item to locate in the collection.</param>
		/// <returns>The zero-based index of the first occurrence of value within the entire collection, if found; otherwise, -1.</returns>
		public int IndexOf(ReplyItem replyItem)
		{
			return list.IndexOf(replyItem);
		}
		
		/// <summary>
		/// Returns an enumerator that iterates through a collection.
		/// </summary>
		/// <returns>An IEnumerator object that can be used to iterate through the collection.</returns>
		public IEnumerator GetEnumerator()
		{			
            // The ArrayList enumerator throws InvalidOperationException if the collection changes
            // during enumeration.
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
		public void CopyTo(ReplyItem[] array, int index)
		{
			list.CopyTo(array, index);
		}

		/// <summary>
		/// Converts the elements of the collection to a new array of the same type.
		/// </summary>
		/// <returns>An array of the same type as the elements of the collection containing copies of the elements.</returns>
		public ReplyItem[] ToArray()
		{			
			// Type.GetType with a namespace-qualified name and no assembly name searches the
			// executing assembly and mscorlib. It finds ReplyItem because ReplyItem lives in this
			// assembly, so the string must follow any rename or move of the class.
			return (ReplyItem[])list.ToArray(Type.GetType("Independentsoft.Exchange.ReplyItem"));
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
		public ReplyItem this[int index] 
		{
			get
			{
				// The cast succeeds for anything added through the typed members. An index outside
				// 0 to Count minus 1 throws ArgumentOutOfRangeException.
				return (ReplyItem)list[index];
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
                // Setting Capacity below Count throws ArgumentOutOfRangeException. TrimToSize is
                // the way to shrink the collection while keeping every item.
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
