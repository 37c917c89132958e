/*
 * Wraps an untyped ArrayList so response items can be stored, found and copied with typed
 * signatures. Each member forwards to the list, and reads cast entries back to ResponseItem. Order
 * is insertion order, indexes start at 0, and the collection does no locking and never rejects
 * nulls or duplicates.
 */
using System;
using System.Collections;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents a collection of response items.
	/// </summary>
	public class ResponseItemCollection : ICollection
	{
		/// <summary>
		/// Holds every entry; all members act on this list alone, so its order is the collection's
		/// order.
		/// </summary>
		private ArrayList list = new ArrayList();

		/// <summary>
		/// Adds an item to end of the ResponseItemCollection.
		/// </summary>
		/// <param name="item">The ResponseItem to add to the end of the ResponseItemCollection.</param>
		public int Add(ResponseItem item)
		{
			// The returned index is the count before the call, e.g. adding to a collection of two
			// items returns 2.
			return list.Add(item);
		}

		/// <summary>
		/// Adds items to end of the ResponseItemCollection.
		/// </summary>
		/// <param name="item">The items to add to the end of the ResponseItemCollection.</param>
		public void Add(ResponseItem[] item)
		{
			// Copies in array order, null entries included; a null array throws
			// NullReferenceException when its Length is read.
			for(int i = 0; i < item.Length; i++)
			{
				list.Add(item[i]);
			}
		}

		/// <summary>
		/// Adds items to end of the ResponseItemCollection.
		/// </summary>
		/// <param name="collection">The items to add to the end of the ResponseItemCollection.</param>
		public void Add(ResponseItemCollection collection)
		{
			for(int i = 0, count = collection.Count; i < count; i++)
			{
				list.Add(collection[i]);
			}
		}

		/// <summary>
		/// Inserts an item to ResponseItemCollections at specific position.
		/// </summary>
		/// <param name="index">an integer that represents the position where the item is to be inserted</param>
		/// <param name="item">The ResponseItem that is to be inserted.</param>
		public void Insert(int index, ResponseItem item)
		{
			// Valid indexes run from 0 to Count; Count appends, and any other value throws
			// ArgumentOutOfRangeException.
			list.Insert(index,item);
		}

		/// <summary>
		/// Removes an item from ResponseItemCollection.
		/// </summary>
		/// <param name="item">The object to remove from the ResponseItemCollection.</param>
		public void Remove(ResponseItem item)
		{
			// Only the first entry equal to the argument goes; nothing happens when the item is
			// absent.
			list.Remove(item);
		}

		/// <summary>
		/// Removes an item at a specific position in ResponseItemCollection.
		/// </summary>
		/// <param name="index">an integer that represents the position where the item is to be removed</param>
		public void RemoveAt(int index)
		{
			list.RemoveAt(index);
		}

		/// <summary>
		/// Removes all items in specific position in ResponseItemCollection.
		/// </summary>
		/// <param name="index">an integer that represents the starting position where the items are to be removed.</param>
		/// <param name="count">an integer that represents the number items to be removed.</param>
		public void RemoveRange(int index, int count)
		{
			// The range must lie within the list, otherwise ArgumentOutOfRangeException or
			// ArgumentException is thrown.
			list.RemoveRange(index,count);
		}

		/// <summary>
		/// Removes all elements from ResponseItemCollection.
		/// </summary>
		public void Clear()
		{
			list.Clear();
		}

		/// <summary>
		/// Determines whether an item is in the ResponseItemCollection.
		/// </summary>
		/// <param name="item">The ResponseItem to locate in the ResponseItemCollection</param>
		public bool Contains(ResponseItem item)
		{
			return list.Contains(item);
		}

		/// <summary>
		/// Gets an index position of a specific item in ResponseItemCollection.
		/// </summary>
		/// <param name="item">The ResponseItem for which the index is to be returned</param>
		/// <returns>An Integer that represents the index position if the ResponseItemCollection</returns>
		public int IndexOf(ResponseItem item)
		{
			// Yields -1 when no entry matches.
			return list.IndexOf(item);
		}

		/// <summary>
		/// Gets an enumerator for the ResponseItemCollection that can be used to iterate through the ResponseItemCollection.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			// The enumerator fails with InvalidOperationException on its next step if the
			// collection changes while it is in use.
			return list.GetEnumerator();
		}

		/// <summary>
		/// Sets the capacity to the actual number of elements in ResponseItemCollection.
		/// </summary>
		public void TrimToSize()
		{
			list.TrimToSize();
		}

		/// <summary>
		/// Copy the elements of the ResponseItemCollection to an Array.
		/// </summary>
		/// <param name="array">The array that is the destination of the items copied from ResponseItemCollection</param>
		/// <param name="index">an integer that represents the location the array where copying begins</param>
		public void CopyTo(Array array, int index)
		{
			list.CopyTo(array,index);
		}

		/// <summary>
		/// Copy the elements of the ResponseItemCollection to an ResponseItem array.
		/// </summary>
		/// <param name="array">The array that is the destination of the items copied from ResponseItemCollection</param>
		/// <param name="index">an integer that represents the location the array where copying begins</param>
		public void CopyTo(ResponseItem[] array, int index)
		{
			// Casting to Array picks the general overload; calling without the cast would pick
			// this overload again and recurse.
			CopyTo((Array)array,index);
		}

		/// <summary>
		/// Copy the elements of the ResponseItemCollection to a new ResponseItem array.
		/// </summary>
		public ResponseItem[] ToArray()
		{
			// Returns a fresh array sized to Count, e.g. two items give a ResponseItem[2]; it
			// holds the same item objects as the list.
			return (ResponseItem[]) list.ToArray(Type.GetType("Independentsoft.Exchange.ResponseItem"));
		}

		/// <summary>
		/// Returns the type name of the ResponseItemCollection.
		/// </summary>
		/// <returns>The full type name of the ResponseItemCollection.</returns>
		public override string ToString() 
		{
			return "Independentsoft.Exchange.ResponseItemCollection";
		}

		/// <summary>
		/// Gets or sets the ResponseItem object at a given index in the ResponseItemCollection.
		/// </summary>
		public ResponseItem this[int index]
		{
			get
			{
				// Only typed members add entries, so every stored value casts to ResponseItem.
				return (ResponseItem)(list[index]);
			}
			set
			{
				list[index] = value;
			}
		}

		/// <summary>
		/// Gets the number of items actually contained in the ResponseItemCollection.
		/// </summary>
		public int Count
		{
			get{return list.Count;}
		}

		/// <summary>
		/// Gets or sets the capacity of the ResponseItemCollection, that is, number of items the ResponseItemCollection can hold.
		/// </summary>
		public int Capacity
		{
			get
			{
				return(list.Capacity);
			}
			set
			{
				// A capacity below Count throws ArgumentOutOfRangeException.
				list.Capacity = value;
			}
		}

		/// <summary>
		/// Gets a value that indicates if the ResponseItemCollection is synchronized and thread safe.
		/// </summary>
		public bool IsSynchronized
		{
			get{return false;}
		}

		/// <summary>
		/// Gets an object that can be used to synchronize the ResponseItemCollection
		/// </summary>
		public object SyncRoot
		{
			// The collection is its own sync object, so locks taken on it and on the collection
			// instance are the same lock.
			get{return this;}
		}
	}
}
