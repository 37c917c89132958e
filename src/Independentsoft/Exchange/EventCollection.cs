/*
 * Keeps Event objects in an untyped ArrayList, in insertion order, and wraps it with typed add,
 * insert, remove, search and indexing members plus the ICollection members. Every member forwards
 * straight to that one list, so its ordering, equality and exception rules apply unchanged.
 * Nothing is validated, so null entries and repeated entries are both accepted. Enumeration yields
 * plain objects that callers cast back to Event.
 */
using System;
using System.Collections;

namespace Independentsoft.Exchange
{
	public class EventCollection : ICollection
	{
		/// <summary>
		/// The only state. Elements are stored as object references and are typed only in this
		/// class's signatures. Lookups compare them with Equals.
		/// </summary>
		private ArrayList list = new ArrayList();

		public EventCollection()
		{

		}

		/// <summary>
		/// Adds an Object to the end of the EventCollection.
		/// </summary>
		/// <param name="e">The Event to be added to the end of the EventCollection.</param>
		/// <returns>The EventCollection index at which the value has been added.</returns>
		public int Add(Event e)
		{
			// Returns the new element's zero-based position, which is the Count before the call,
			// so on a collection of three events Add returns 3.
			return list.Add( e );
		}

		/// <summary>
		/// Adds the elements of an Object array to the end of the EventCollection.
		/// </summary>
		/// <param name="e">The Object array whose elements should be added to the end of the EventCollection.</param> 
		public void Add(Event[] e)
		{
			// A null array fails here when Length is read. Elements are appended one at a time in
			// array order, and null entries are included.
			for (int i = 0; i < e.Length; i++)
			{
				list.Add( e[i] );
			}
		}

		/// <summary>
		/// Adds the elements of an EventCollection to the end of the EventCollection.
		/// </summary>
		/// <param name="collection">The EventCollection whose elements should be added to the end of the EventCollection.</param>
		public void Add(EventCollection collection)
		{
			for (int i = 0, count = collection.Count; i < count; i++)
			{
				// Each element is read through the typed indexer and re-added by reference, so
				// both collections then share the same Event objects.
				list.Add( collection[i] );
			}
		}

		/// <summary>
		/// Inserts an Event into the EventCollection at the specified index. 
		/// </summary>
		/// <param name="index">A 32-bit integer that represents the index at which value should be inserted.</param>
		/// <param name="e">The Event to be inserted into the EventCollection.</param> 
		public void Insert(int index, Event e)
		{
			// Valid indexes run from 0 through Count inclusive, where Count appends at the end;
			// anything else throws ArgumentOutOfRangeException.
			list.Insert( index, e );
		}

		/// <summary>
		/// Removes the first occurrence of a specific Event from the EventCollection.
		/// </summary>
		/// <param name="e">The Event to be removed from the EventCollection.</param>
		public void Remove(Event e)
		{
			// Removes only the first element that Equals the argument, and does nothing when the
			// event is absent.
			list.Remove( e );
		}

		/// <summary>
		/// Removes the element at the specified index of the EventCollection.
		/// </summary>
		/// <param name="index">The zero-based index of the element to remove.</param>
		public void RemoveAt(int index)
		{
			// Every later element shifts down by one, so positions that callers remember past this
			// index become stale.
			list.RemoveAt( index );
		}

		/// <summary>
		/// Removes a range of elements from the EventCollection.
		/// </summary>
		/// <param name="index">The zero-based starting index of the range of elements to remove.</param>
		/// <param name="count">The number of elements to remove.</param> 
		public void RemoveRange(int index, int count)
		{
			// Throws when index or count is negative or when index plus count exceeds Count; a
			// count of zero removes nothing.
			list.RemoveRange( index, count );	
		}

		/// <summary>
		/// Removes all elements from the EventCollection.
		/// </summary>
		public void Clear()
		{
			list.Clear();	
		}

		/// <summary>
		/// Determines whether an element is in the EventCollection.
		/// </summary>
		/// <param name="e">The Event to locate in the EventCollection.</param>
		/// <returns>true if value is found in the EventCollection; otherwise, false.</returns>
		public bool Contains(Event e)
		{
			// Performs a linear scan using Equals, so its cost grows with Count.
			return list.Contains( e );
		}

		//ICollection

		/// <summary>
		/// Gets the number of elements actually contained in the EventCollection.
		/// </summary>
		public int Count
		{
			get{return list.Count;}
		}

		/// <summary>
		/// Gets the index in the EventCollection of the first occurrence of a specified Event.
		/// </summary>
		/// <param name="e">The element to locate in the EventCollection.</param> 
		/// <returns>The index of the first occurrence of value in the EventCollection, if found; otherwise, -1.</returns>
		public int IndexOf(Event e)
		{
			// Returns -1 when the event is absent; with duplicates, only the first position is
			// reported.
			return list.IndexOf( e );
		}

		/// <summary>
		/// Gets or sets the capacity of the EventCollection. 
		/// </summary>
		public int Capacity
		{
			get{return list.Capacity;}
			// Setting a value below Count throws ArgumentOutOfRangeException. The setting changes
			// reserved storage only, never the elements.
			set{list.Capacity = value;}
		}

		/// <summary>
		/// Gets a value indicating whether access to the EventCollection is synchronized (thread-safe).
		/// </summary>
		public bool IsSynchronized
		{
			// Always false because no member takes a lock, so callers that share the collection
			// across threads must lock SyncRoot themselves.
			get{return false;}
		}

		/// <summary>
		/// Returns an enumerator that can iterate through the EventCollection.
		/// </summary>
		/// <returns>An enumerator that can iterate through the EventCollection.</returns> 
		public IEnumerator GetEnumerator()
		{
			// The ArrayList enumerator throws InvalidOperationException on its next move if the
			// collection is changed during enumeration.
			return list.GetEnumerator();
		}

		/// <summary>
		/// Gets the object at the specified index in the EventCollection.
		/// </summary>
		public Event this[int index]
		{
			// An index outside 0 to Count minus one throws ArgumentOutOfRangeException. The cast
			// succeeds because only the typed members put elements into the list.
			get{return (Event)list[index];}
			// Replaces the element in place without shifting any others; null may be stored.
			set{list[index] = value;}
		}

		/// <summary>
		/// Sets the capacity to the actual number of elements in the EventCollection, if that number is less than 90 percent of current capacity. 
		/// </summary>
		public void TrimToSize()
		{
			list.TrimToSize();
		}

		/// <summary>
		/// Gets an object that can be used to synchronize access to the EventCollection.
		/// </summary>
		public object SyncRoot
		{
			// Returns the collection itself rather than the inner list, so every caller that locks
			// on this instance contends on the same object.
			get{return this;}
		}

		/// <summary>
		/// Copies the elements of the EventCollection to a one-dimensional Array instance at the specified index. 
		/// </summary>
		/// <param name="array">The one-dimensional Array that is the destination of the elements copied from the EventCollection.</param>
		/// <param name="index">The index in array at which copying begins.</param>
		public void CopyTo(Array array , int index)
		{
			// The destination must have room for Count elements from index onward and an element
			// type that accepts Event, otherwise the copy throws.
			list.CopyTo( array , index );		
		}

		/// <summary>
		/// Copies the elements of the EventCollection to an Event array starting at the specified index. 
		/// </summary>
		/// <param name="array">The Event array that is the destination of the elements copied from the EventCollection.</param>
		/// <param name="index">The index in array at which copying begins.</param>
		public void CopyTo(Event[] array , int index)
		{
			((ICollection)this).CopyTo( array , index);		
		}

		/// <summary>
		/// Copies the elements of the EventCollection to a new Event array. 
		/// </summary>
		/// <returns>An Event array containing copies of the elements of the EventCollection.</returns>
		public Event[] ToArray()
		{
			// Type.GetType resolves the full name in this assembly without an assembly qualifier.
			// ToArray(Type) then allocates an array of exactly that element type, which is what
			// makes the cast to Event[] valid. An empty collection yields an empty array.
			return (Event[])list.ToArray( Type.GetType("Independentsoft.Exchange.Event") );		
		}

		/// <summary>
		/// Returns a String that represents the current Object.
		/// </summary>
		/// <returns>A String that represents the current Object.</returns>
		public override string ToString()
		{
			// Returns the fixed type name; element contents never appear in the text.
			return "Independentsoft.Exchange.EventCollection";
		}
	}
}
