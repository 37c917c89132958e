/*
 * Holds ExportItemsResponse objects in an untyped ArrayList and wraps it with typed add, insert,
 * remove, search and index members plus ICollection. Every member forwards to that one list, so
 * order is insertion order, equality is Equals, and ArrayList's exceptions pass straight through.
 * ExportItemsResponse has only private and internal constructors, so callers outside this assembly
 * can fill the collection only with responses the library itself parsed. Enumeration yields object
 * values that must be cast back.
 */
using System;
using System.Collections;

namespace Independentsoft.Exchange
{
	public class ExportItemsResponseCollection : ICollection
	{
		/// <summary>
		/// The sole state. Elements are kept as object references, so the collection shares the
		/// responses it holds and never copies them.
		/// </summary>
		private ArrayList list = new ArrayList();

		public ExportItemsResponseCollection()
		{

		}

		/// <summary>
		/// Adds an Object to the end of the ExportItemsResponseCollection.
		/// </summary>
		/// <param name="exportItemsResponse">The ExportItemsResponse to be added to the end of the ExportItemsResponseCollection.</param>
		/// <returns>The ExportItemsResponseCollection index at which the value has been added.</returns>
		public int Add(ExportItemsResponse exportItemsResponse)
		{
			// Returns the zero-based slot, which is the Count before the call; with two responses
			// held, the next Add returns 2.
			return list.Add( exportItemsResponse );
		}

		/// <summary>
		/// Adds the elements of an Object array to the end of the ExportItemsResponseCollection.
		/// </summary>
		/// <param name="exportItemsResponse">The Object array whose elements should be added to the end of the ExportItemsResponseCollection.</param> 
		public void Add(ExportItemsResponse[] exportItemsResponse)
		{
			// Appends in array order, null entries included. A null array throws when its Length
			// is read.
			for (int i = 0; i < exportItemsResponse.Length; i++)
			{
				list.Add( exportItemsResponse[i] );
			}
		}

		/// <summary>
		/// Adds the elements of an ExportItemsResponseCollection to the end of the ExportItemsResponseCollection.
		/// </summary>
		/// <param name="collection">The ExportItemsResponseCollection whose elements should be added to the end of the ExportItemsResponseCollection.</param>
		public void Add(ExportItemsResponseCollection collection)
		{
			for (int i = 0, count = collection.Count; i < count; i++)
			{
				// Copies references across, so both collections then point at the same response
				// objects.
				list.Add( collection[i] );
			}
		}

		/// <summary>
		/// Inserts an ExportItemsResponse into the ExportItemsResponseCollection at the specified index. 
		/// </summary>
		/// <param name="index">A 32-bit integer that represents the index at which value should be inserted.</param>
		/// <param name="exportItemsResponse">The ExportItemsResponse to be inserted into the ExportItemsResponseCollection.</param> 
		public void Insert(int index, ExportItemsResponse exportItemsResponse)
		{
			// Accepts 0 through Count, where Count appends. Any other index throws
			// ArgumentOutOfRangeException and nothing moves.
			list.Insert( index, exportItemsResponse );
		}

		/// <summary>
		/// Removes the first occurrence of a specific ExportItemsResponse from the ExportItemsResponseCollection.
		/// </summary>
		/// <param name="exportItemsResponse">The ExportItemsResponse to be removed from the ExportItemsResponseCollection.</param>
		public void Remove(ExportItemsResponse exportItemsResponse)
		{
			// Removes the first match by Equals, which is reference identity unless the response
			// type overrides it. An absent response is ignored.
			list.Remove( exportItemsResponse );
		}

		/// <summary>
		/// Removes the element at the specified index of the ExportItemsResponseCollection.
		/// </summary>
		/// <param name="index">The zero-based index of the element to remove.</param>
		public void RemoveAt(int index)
		{
			// Elements after the index shift down by one.
			list.RemoveAt( index );
		}

		/// <summary>
		/// Removes a range of elements from the ExportItemsResponseCollection.
		/// </summary>
		/// <param name="index">The zero-based starting index of the range of elements to remove.</param>
		/// <param name="count">The number of elements to remove.</param> 
		public void RemoveRange(int index, int count)
		{
			// Negative arguments, or a range ending past Count, throw. A count of zero leaves the
			// list unchanged.
			list.RemoveRange( index, count );	
		}

		/// <summary>
		/// Removes all elements from the ExportItemsResponseCollection.
		/// </summary>
		public void Clear()
		{
			list.Clear();	
		}

		/// <summary>
		/// Determines whether an element is in the ExportItemsResponseCollection.
		/// </summary>
		/// <param name="exportItemsResponse">The ExportItemsResponse to locate in the ExportItemsResponseCollection.</param>
		/// <returns>true if value is found in the ExportItemsResponseCollection; otherwise, false.</returns>
		public bool Contains(ExportItemsResponse exportItemsResponse)
		{
			// Runs a linear Equals scan, so a separately parsed response with the same content
			// counts as contained only if Equals is overridden.
			return list.Contains( exportItemsResponse );
		}

		//ICollection

		/// <summary>
		/// Gets the number of elements actually contained in the ExportItemsResponseCollection.
		/// </summary>
		public int Count
		{
			get{return list.Count;}
		}

		/// <summary>
		/// Gets the index in the ExportItemsResponseCollection of the first occurrence of a specified ExportItemsResponse.
		/// </summary>
		/// <param name="exportItemsResponse">The element to locate in the ExportItemsResponseCollection.</param> 
		/// <returns>The index of the first occurrence of value in the ExportItemsResponseCollection, if found; otherwise, -1.</returns>
		public int IndexOf(ExportItemsResponse exportItemsResponse)
		{
			// Returns -1 when the response is absent, and the first index when the same response
			// was added more than once.
			return list.IndexOf( exportItemsResponse );
		}

		/// <summary>
		/// Gets or sets the capacity of the ExportItemsResponseCollection. 
		/// </summary>
		public int Capacity
		{
			get{return list.Capacity;}
			// Values below Count throw ArgumentOutOfRangeException.
			set{list.Capacity = value;}
		}

		/// <summary>
		/// Gets a value indicating whether access to the ExportItemsResponseCollection is synchronized (thread-safe).
		/// </summary>
		public bool IsSynchronized
		{
			// Always false; nothing here locks, so concurrent users must lock SyncRoot themselves.
			get{return false;}
		}

		/// <summary>
		/// Returns an enumerator that can iterate through the ExportItemsResponseCollection.
		/// </summary>
		/// <returns>An enumerator that can iterate through the ExportItemsResponseCollection.</returns> 
		public IEnumerator GetEnumerator()
		{
			// Modifying the collection during enumeration makes the enumerator throw
			// InvalidOperationException on its next step.
			return list.GetEnumerator();
		}

		/// <summary>
		/// Gets the object at the specified index in the ExportItemsResponseCollection.
		/// </summary>
		public ExportItemsResponse this[int index]
		{
			// Throws ArgumentOutOfRangeException for an index outside 0 to Count minus one.
			get{return (ExportItemsResponse)list[index];}
			// Stores the value in place; a null may be written and is later read back as null.
			set{list[index] = value;}
		}

		/// <summary>
		/// Sets the capacity to the actual number of elements in the ExportItemsResponseCollection, if that number is less than 90 percent of current capacity. 
		/// </summary>
		public void TrimToSize()
		{
			list.TrimToSize();
		}

		/// <summary>
		/// Gets an object that can be used to synchronize access to the ExportItemsResponseCollection.
		/// </summary>
		public object SyncRoot
		{
			// The collection object itself is the lock target.
			get{return this;}
		}

		/// <summary>
		/// Copies the elements of the ExportItemsResponseCollection to a one-dimensional Array instance at the specified index. 
		/// </summary>
		/// <param name="array">The one-dimensional Array that is the destination of the elements copied from the ExportItemsResponseCollection.</param>
		/// <param name="index">The index in array at which copying begins.</param>
		public void CopyTo(Array array , int index)
		{
			// The destination needs Count free slots from index onward and an element type that
			// accepts these responses, otherwise the copy throws.
			list.CopyTo( array , index );		
		}

		/// <summary>
		/// Copies the elements of the ExportItemsResponseCollection to an ExportItemsResponse array starting at the specified index. 
		/// </summary>
		/// <param name="array">The ExportItemsResponse array that is the destination of the elements copied from the ExportItemsResponseCollection.</param>
		/// <param name="index">The index in array at which copying begins.</param>
		public void CopyTo(ExportItemsResponse[] array , int index)
		{
			((ICollection)this).CopyTo( array , index);		
		}

		/// <summary>
		/// Copies the elements of the ExportItemsResponseCollection to a new ExportItemsResponse array. 
		/// </summary>
		/// <returns>An ExportItemsResponse array containing copies of the elements of the ExportItemsResponseCollection.</returns>
		public ExportItemsResponse[] ToArray()
		{
			// Type.GetType finds the full type name in this assembly, and ToArray(Type) allocates
			// an array of exactly that element type, so the cast to ExportItemsResponse[] holds.
			// An empty collection yields an empty array.
			return (ExportItemsResponse[])list.ToArray( Type.GetType("Independentsoft.Exchange.ExportItemsResponse") );		
		}

		/// <summary>
		/// Returns a String that represents the current Object.
		/// </summary>
		/// <returns>A String that represents the current Object.</returns>
		public override string ToString()
		{
			// Always the type name, whatever the contents.
			return "Independentsoft.Exchange.ExportItemsResponseCollection";
		}
	}
}
