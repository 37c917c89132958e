/*
 * Keeps EventType values in an untyped ArrayList, in the order they were added, and wraps it with
 * typed add, insert, remove, search and indexing members plus those of ICollection. Each member
 * forwards to that single list, so its ordering, equality and exception rules are what callers
 * get. Duplicates and nulls go in unchecked. Enumerating yields object, so callers cast each
 * element back to EventType.
 */
using System;
using System.Collections;

namespace Independentsoft.Exchange
{
	public class EventTypeCollection : ICollection
	{
		/// <summary>
		/// Holds every element as object; the EventType typing exists only in this class's
		/// signatures, and lookups compare elements with Equals.
		/// </summary>
		private ArrayList list = new ArrayList();

		public EventTypeCollection()
		{

		}

		/// <summary>
		/// Adds an Object to the end of the EventTypeCollection.
		/// </summary>
		/// <param name="eventType">The EventType to be added to the end of the EventTypeCollection.</param>
		/// <returns>The EventTypeCollection index at which the value has been added.</returns>
		public int Add(EventType eventType)
		{
			// The returned index is the old Count, so adding to an empty collection returns 0 and
			// the next Add returns 1.
			return list.Add( eventType );
		}

		/// <summary>
		/// Adds the elements of an Object array to the end of the EventTypeCollection.
		/// </summary>
		/// <param name="eventType">The Object array whose elements should be added to the end of the EventTypeCollection.</param> 
		public void Add(EventType[] eventType)
		{
			// Appends in array order. A null array throws when its Length is read, and an empty
			// array adds nothing.
			for (int i = 0; i < eventType.Length; i++)
			{
				list.Add( eventType[i] );
			}
		}

		/// <summary>
		/// Adds the elements of an EventTypeCollection to the end of the EventTypeCollection.
		/// </summary>
		/// <param name="collection">The EventTypeCollection whose elements should be added to the end of the EventTypeCollection.</param>
		public void Add(EventTypeCollection collection)
		{
			for (int i = 0, count = collection.Count; i < count; i++)
			{
				// Each element is read through the typed indexer and appended, so the source
				// collection keeps its own entries unchanged.
				list.Add( collection[i] );
			}
		}

		/// <summary>
		/// Inserts an EventType into the EventTypeCollection at the specified index. 
		/// </summary>
		/// <param name="index">A 32-bit integer that represents the index at which value should be inserted.</param>
		/// <param name="eventType">The EventType to be inserted into the EventTypeCollection.</param> 
		public void Insert(int index, EventType eventType)
		{
			// The index may be anything from 0 through Count, where Count itself appends; other
			// values throw ArgumentOutOfRangeException.
			list.Insert( index, eventType );
		}

		/// <summary>
		/// Removes the first occurrence of a specific EventType from the EventTypeCollection.
		/// </summary>
		/// <param name="eventType">The EventType to be removed from the EventTypeCollection.</param>
		public void Remove(EventType eventType)
		{
			// Only the first element equal to the argument is removed; an absent value is ignored
			// without error.
			list.Remove( eventType );
		}

		/// <summary>
		/// Removes the element at the specified index of the EventTypeCollection.
		/// </summary>
		/// <param name="index">The zero-based index of the element to remove.</param>
		public void RemoveAt(int index)
		{
			// Later elements move down one place, so positions that callers have remembered shift
			// by one.
			list.RemoveAt( index );
		}

		/// <summary>
		/// Removes a range of elements from the EventTypeCollection.
		/// </summary>
		/// <param name="index">The zero-based starting index of the range of elements to remove.</param>
		/// <param name="count">The number of elements to remove.</param> 
		public void RemoveRange(int index, int count)
		{
			// For example, on five elements RemoveRange(1, 3) keeps only the first and the last
			// element. A range that runs past Count throws.
			list.RemoveRange( index, count );	
		}

		/// <summary>
		/// Removes all elements from the EventTypeCollection.
		/// </summary>
		public void Clear()
		{
			list.Clear();	
		}

		/// <summary>
		/// Determines whether an element is in the EventTypeCollection.
		/// </summary>
		/// <param name="eventType">The EventType to locate in the EventTypeCollection.</param>
		/// <returns>true if value is found in the EventTypeCollection; otherwise, false.</returns>
		public bool Contains(EventType eventType)
		{
			// Walks the list with Equals, so the cost is linear in Count.
			return list.Contains( eventType );
		}

		//ICollection

		/// <summary>
		/// Gets the number of elements actually contained in the EventTypeCollection.
		/// </summary>
		public int Count
		{
			get{return list.Count;}
		}

		/// <summary>
		/// Gets the index in the EventTypeCollection of the first occurrence of a specified EventType.
		/// </summary>
		/// <param name="eventType">The element to locate in the EventTypeCollection.</param> 
		/// <returns>The index of the first occurrence of value in the EventTypeCollection, if found; otherwise, -1.</returns>
		public int IndexOf(EventType eventType)
		{
			// Gives the first position of a match, or -1 when there is none.
			return list.IndexOf( eventType );
		}

		/// <summary>
		/// Gets or sets the capacity of the EventTypeCollection. 
		/// </summary>
		public int Capacity
		{
			get{return list.Capacity;}
			// Assigning a value less than Count throws ArgumentOutOfRangeException.
			set{list.Capacity = value;}
		}

		/// <summary>
		/// Gets a value indicating whether access to the EventTypeCollection is synchronized (thread-safe).
		/// </summary>
		public bool IsSynchronized
		{
			// Fixed at false because nothing here locks; sharing the collection across threads
			// needs external locking on SyncRoot.
			get{return false;}
		}

		/// <summary>
		/// Returns an enumerator that can iterate through the EventTypeCollection.
		/// </summary>
		/// <returns>An enumerator that can iterate through the EventTypeCollection.</returns> 
		public IEnumerator GetEnumerator()
		{
			// Changing the collection while this enumerator is in use makes its next MoveNext
			// throw InvalidOperationException.
			return list.GetEnumerator();
		}

		/// <summary>
		/// Gets the object at the specified index in the EventTypeCollection.
		/// </summary>
		public EventType this[int index]
		{
			// An out-of-range index throws ArgumentOutOfRangeException. The cast matches what the
			// typed members put in.
			get{return (EventType)list[index];}
			// Overwrites the slot in place without moving the other elements.
			set{list[index] = value;}
		}

		/// <summary>
		/// Sets the capacity to the actual number of elements in the EventTypeCollection, if that number is less than 90 percent of current capacity. 
		/// </summary>
		public void TrimToSize()
		{
			list.TrimToSize();
		}

		/// <summary>
		/// Gets an object that can be used to synchronize access to the EventTypeCollection.
		/// </summary>
		public object SyncRoot
		{
			// The collection itself, not the inner list, serves as the lock object.
			get{return this;}
		}

		/// <summary>
		/// Copies the elements of the EventTypeCollection to a one-dimensional Array instance at the specified index. 
		/// </summary>
		/// <param name="array">The one-dimensional Array that is the destination of the elements copied from the EventTypeCollection.</param>
		/// <param name="index">The index in array at which copying begins.</param>
		public void CopyTo(Array array , int index)
		{
			// Throws if the destination is too small from index onward or cannot hold EventType
			// elements.
			list.CopyTo( array , index );		
		}

		/// <summary>
		/// Copies the elements of the EventTypeCollection to an EventType array starting at the specified index. 
		/// </summary>
		/// <param name="array">The EventType array that is the destination of the elements copied from the EventTypeCollection.</param>
		/// <param name="index">The index in array at which copying begins.</param>
		public void CopyTo(EventType[] array , int index)
		{
			((ICollection)this).CopyTo( array , index);		
		}

		/// <summary>
		/// Copies the elements of the EventTypeCollection to a new EventType array. 
		/// </summary>
		/// <returns>An EventType array containing copies of the elements of the EventTypeCollection.</returns>
		public EventType[] ToArray()
		{
			// Type.GetType looks the full name up without an assembly name. ToArray(Type) builds
			// an array of that element type, which is why the cast to EventType[] holds. An empty
			// collection gives an empty array.
			return (EventType[])list.ToArray( Type.GetType("Independentsoft.Exchange.EventType") );		
		}

		/// <summary>
		/// Returns a String that represents the current Object.
		/// </summary>
		/// <returns>A String that represents the current Object.</returns>
		public override string ToString()
		{
			// Returns only the fixed type name; the elements are never listed.
			return "Independentsoft.Exchange.EventTypeCollection";
		}
	}
}
