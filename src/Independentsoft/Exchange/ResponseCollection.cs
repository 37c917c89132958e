/*
 * Keeps responses in order in an untyped ArrayList and offers typed wrappers over it, so every
 * member forwards to the list and casts back to Response on the way out. Indexes are zero-based
 * and follow insertion order. There is no locking, and the collection never checks for null or
 * duplicate entries.
 */
using System;
using System.Collections;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents a collection of responses to SOAP requests.
	/// </summary>
	public class ResponseCollection : ICollection
	{
		/// <summary>
		/// The only state; every method reads or changes this list, so order and contents are
		/// exactly what it holds.
		/// </summary>
		private ArrayList list = new ArrayList();

		/// <summary>
		/// Adds a response to end of the ResponseCollection.
		/// </summary>
		/// <param name="response">The Response to add to the end of the ResponseCollection.</param>
		public int Add(Response response)
		{
			// Returns the zero-based index where the response landed, which equals the count
			// before the call, e.g. 0 for the first add.
			return list.Add(response);
		}

		/// <summary>
		/// Adds responses to end of the ResponseCollection.
		/// </summary>
		/// <param name="response">The responses to add to the end of the ResponseCollection.</param>
		public void Add(Response[] response)
		{
			// Adds in array order, nulls included; a null array throws before anything is added.
			for(int i = 0; i < response.Length; i++)
			{
				list.Add(response[i]);
			}
		}

		/// <summary>
		/// Adds responses to end of the ResponseCollection.
		/// </summary>
		/// <param name="collection">The responses to add to the end of the ResponseCollection.</param>
		public void Add(ResponseCollection collection)
		{
			int count = collection.Count;
			for(int i = 0; i < count; i++)
			{
				list.Add(collection[i]);
			}
		}

		/// <summary>
		/// Inserts a response to ResponseCollections at specific position.
		/// </summary>
		/// <param name="index">an integer that represents the position where the response is to be inserted</param>
		/// <param name="response">The Response that is to be inserted.</param>
		public void Insert(int index, Response response)
		{
			// Index may range from 0 to Count inclusive; inserting at Count appends, and any other
			// value throws ArgumentOutOfRangeException.
			list.Insert(index,response);
		}

		/// <summary>
		/// Removes a response from ResponseCollection.
		/// </summary>
		/// <param name="response">The object to remove from the ResponseCollection.</param>
		public void Remove(Response response)
		{
			// Removes only the first entry that Equals the argument; an absent response is
			// ignored.
			list.Remove(response);
		}

		/// <summary>
		/// Removes a response at a specific position in ResponseCollection.
		/// </summary>
		/// <param name="index">an integer that represents the position where the response is to be removed</param>
		public void RemoveAt(int index)
		{
			list.RemoveAt(index);
		}

		/// <summary>
		/// Removes all respones in specific position in ResponseCollection.
		/// </summary>
		/// <param name="index">an integer that represents the starting position where the responses are to be removed.</param>
		/// <param name="count">an integer that represents the number responses to be removed.</param>
		public void RemoveRange(int index, int count)
		{
			// Throws if index or count is negative or the range runs past Count.
			list.RemoveRange(index,count);
		}

		/// <summary>
		/// Removes all elements from ResponseCollection.
		/// </summary>
		public void Clear()
		{
			list.Clear();
		}

		/// <summary>
		/// Determines whether a response is in the ResponseCollection.
		/// </summary>
		/// <param name="response">The Response to locate in the ResponseCollection</param>
		public bool Contains(Response response)
		{
			return list.Contains(response);
		}

		/// <summary>
		/// Gets an index position of a specific response in ResponseCollection.
		/// </summary>
		/// <param name="response">The response for which the index is to be returned</param>
		/// <returns>An Integer that represents the index position if the ResponseCollection</returns>
		public int IndexOf(Response response)
		{
			// Returns -1 when the response is not present.
			return list.IndexOf(response);
		}

		/// <summary>
		/// Gets an enumerator for the ResponseCollection that can be used to iterate through the ResponseCollection.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			// Changing the collection while this enumerator is in use makes its next step throw
			// InvalidOperationException.
			return list.GetEnumerator();
		}

		/// <summary>
		/// Sets the capacity to the actual number of elements in ResponseCollection.
		/// </summary>
		public void TrimToSize()
		{
			list.TrimToSize();
		}

		/// <summary>
		/// Copy the elements of the ResponseCollection to an Array.
		/// </summary>
		/// <param name="array">The array that is the destination of the items copied from ResponseCollection</param>
		/// <param name="index">an integer that represents the location the array where copying begins</param>
		public void CopyTo(Array array, int index)
		{
			list.CopyTo(array,index);
		}

		/// <summary>
		/// Copy the elements of the responseCollection to an response array.
		/// </summary>
		/// <param name="array">The array that is the destination of the items copied from ResponseCollection</param>
		/// <param name="index">an integer that represents the location the array where copying begins</param>
		public void CopyTo(Response[] array, int index)
		{
			// The cast to Array sends the call to the other overload; without it the call would
			// resolve back to this method and recurse.
			CopyTo((Array)array,index);
		}

		/// <summary>
		/// Copy the elements of the ResponseCollection to a new response array.
		/// </summary>
		public Response[] ToArray()
		{
			// Builds a new array of exactly Count elements, e.g. three responses give a
			// Response[3]; the array is separate but holds the same response objects.
			return (Response[]) list.ToArray(Type.GetType("Independentsoft.Exchange.Response"));
		}

		/// <summary>
		/// Returns the type name of the ResponseCollection.
		/// </summary>
		/// <returns>The full type name of the ResponseCollection.</returns>
		public override string ToString() 
		{
			return "Independentsoft.Exchange.ResponseCollection";
		}

		/// <summary>
		/// Gets or sets the Response object at a given index in the ResponseCollection.
		/// </summary>
		public Response this[int index]
		{
			get
			{
				// The cast succeeds because the typed methods are the only way entries get into
				// the list.
				return (Response)(list[index]);
			}
			set
			{
				list[index] = value;
			}
		}

		/// <summary>
		/// Gets the number of responses actually contained in the ResponseCollection.
		/// </summary>
		public int Count
		{
			get{return list.Count;}
		}

		/// <summary>
		/// Gets or sets the capacity of the ResponseCollection, that is, number of responses the ResponseCollection can hold.
		/// </summary>
		public int Capacity
		{
			get
			{
				return(list.Capacity);
			}
			set
			{
				// Setting a value below Count throws ArgumentOutOfRangeException.
				list.Capacity = value;
			}
		}

		/// <summary>
		/// Gets a value that indicates if the ResponseCollection is synchronized and thread safe.
		/// </summary>
		public bool IsSynchronized
		{
			get{return false;}
		}

		/// <summary>
		/// Gets an object that can be used to synchronize the ResponseCollection
		/// </summary>
		public object SyncRoot
		{
			// Returns the collection itself, so code that locks on it shares a lock with anything
			// else locking this object.
			get{return this;}
		}
	}
}
