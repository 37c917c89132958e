using System;
using System.Collections;
using Independentsoft.Exchange;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents a strongly typed list of InvalidRecipient objects that can be accessed by index. Provides methods to search, sort, and manipulate lists.
	/// </summary>
	public class InvalidRecipientCollection : ICollection
	{
		/// <summary>
		/// A private field that specifies an ArrayList object.
		/// </summary>
		private ArrayList list = new ArrayList();

		/// <summary>
		/// Initializes a new instance of the InvalidRecipientCollection class.
		/// </summary>
		public InvalidRecipientCollection()
		{
		}

		/// <summary>
		/// Adds a InvalidRecipient object to the end of the InvalidRecipientCollection.
		/// </summary>
		/// <param name="recipient">The InvalidRecipient item to be added to the end of the InvalidRecipientCollection.</param>
		/// <returns>Returns the index at which the value has been added.</returns>
		public int Add(InvalidRecipient recipient)
		{
			// Returns the ArrayList index, which equals the count before the add.
			return list.Add(recipient);
		}

		/// <summary>
		/// Adds an array of InvalidRecipient objects to the end of the InvalidRecipientCollection.
		/// </summary>
		/// <param name="recipient">InvalidRecipient Array</param>
		public void Add(InvalidRecipient[] recipient)
		{
			// A null array throws here; null elements are added as they stand.
			for(int i=0; i<recipient.Length;i++)
			{
				list.Add(recipient[i]);
			}
		}

		/// <summary>
		/// Adds the contents of collection to the end of the InvalidRecipientCollection.
		/// </summary>
		/// <param name="collection">InvalidRecipientCollection object</param>
		public void Add(InvalidRecipientCollection collection)
		{
			// Count is read once, so adding a collection to itself ends.
			for(int i=0, count=collection.Count; i<count;i++)
			{
				list.Add(collection[i]);
			}
		}

		/// <summary>
		/// Inserts an InvalidRecipient into the InvalidRecipientCollection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which the InvalidRecipient should be inserted.</param>
		/// <param name="recipient">The InvalidRecipient to insert.</param>
		public void Insert(int index, InvalidRecipient recipient)
		{
			// An index equal to Count appends; anything outside 0..Count throws from ArrayList.
			list.Insert(index, recipient);
		}

		/// <summary>
		/// Removes the first occurrence of a specific InvalidRecipient from the InvalidRecipientCollection.
		/// </summary>
		/// <param name="recipient">The InvalidRecipient to remove from the InvalidRecipientCollection.</param>
		public void Remove(InvalidRecipient recipient)
		{
			// Matches by Equals, which InvalidRecipient does not override in this class, so only
			// the same instance is removed; a missing item is ignored.
			list.Remove(recipient);
		}

		/// <summary>
		/// Removes the InvalidRecipient at the specified index of the InvalidRecipientCollection.
		/// </summary>
		/// <param name="index">The zero-based index of the InvalidRecipient to remove.</param>
		public void RemoveAt(int index)
		{
			list.RemoveAt(index);
		}

		/// <summary>
		/// Removes a range of elements from the InvalidRecipientCollection.
		/// </summary>
		/// <param name="index">The zero-based index at which the range starts.</param>
		/// <param name="count">The number of elements to remove.</param>
		public void RemoveRange(int index, int count)
		{
			// The index plus count must stay within Count, or ArrayList throws and nothing is
			// removed.
			list.RemoveRange( index,  count);
		}

		/// <summary>
		/// Removes all elements from the InvalidRecipientCollection.
		/// </summary>
		public void Clear()
		{
			list.Clear();
		}

		/// <summary>
		/// Determines whether an element is in the InvalidRecipientCollection.
		/// </summary>
		/// <param name="recipient">The InvalidRecipient to locate in the InvalidRecipientCollection.</param>
		/// <returns>true if the InvalidRecipient is found in the InvalidRecipientCollection; otherwise, false.</returns>
		public bool Contains(InvalidRecipient recipient)
		{
			return list.Contains(recipient);
		}

		/// <summary>
		/// Searches for the specified InvalidRecipient and returns the zero-based index of the first occurrence within the entire InvalidRecipientCollection.
		/// </summary>
		/// <param name="recipient">The InvalidRecipient to locate in the InvalidRecipientCollection.</param>
		/// <returns>The zero-based index of the first occurrence of recipient within the entire InvalidRecipientCollection, if found; otherwise, -1.</returns>
		public int IndexOf(InvalidRecipient recipient)
		{
			return list.IndexOf(recipient);
		}

		/// <summary>
		/// Returns an enumerator that can iterate through the InvalidRecipientCollection.	
		/// </summary>
		/// <returns>An IEnumerator for the entire InvalidRecipientCollection.</returns>
		public IEnumerator GetEnumerator()
		{
			// The enumerator fails if the list is changed while it is being walked.
			return list.GetEnumerator();
		}

		/// <summary>
		/// Sets the capacity to the actual number of elements in the InvalidRecipientCollection.
		/// </summary>
		public void TrimToSize()
		{
			list.TrimToSize();
		}

		/// <summary>
		/// Copies the entire InvalidRecipientCollection to a compatible one-dimensional Array, starting at the specified index of the target array.
		/// </summary>
		/// <param name="array">The one-dimensional Array that is the destination of the elements copied from InvalidRecipientCollection.</param>
		/// <param name="index">The zero-based index in array at which copying begins.</param>
		public void CopyTo(Array array, int index)
		{
			// The target array must have room from the index onward, and its element type must
			// accept InvalidRecipient.
			list.CopyTo(array,index);
		}

		/// <summary>
		/// Copies the entire InvalidRecipientCollection to a compatible one-dimensional Array, starting at the specified index of the target array.
		/// </summary>
		/// <param name="array">The one-dimensional Array that is the destination of the elements copied from InvalidRecipientCollection.</param>
		/// <param name="index">The zero-based index in array at which copying begins.</param>
		public void CopyTo(InvalidRecipient[] array, int index)
		{
			((ICollection)this).CopyTo(array ,index);
		}



		/// <summary>
		/// Copies the elements of the InvalidRecipientCollection to a new InvalidRecipient Array.
		/// </summary>
		/// <returns>An InvalidRecipient Array containing copies of the elements of the InvalidRecipientCollection.</returns>
		public InvalidRecipient[] ToArray()
		{
			// The type is looked up by name in this assembly, so renaming or moving the class
			// breaks this call.
			return (InvalidRecipient[])list.ToArray(System.Type.GetType("Independentsoft.Exchange.InvalidRecipient"));
		}

		/// <summary>
		/// Returns InvalidRecipientCollection as string.
		/// </summary>
		/// <returns>InvalidRecipientCollection as string</returns>
		public override string ToString()
		{
			// Returns only the type name, never the contents.
			return "Independentsoft.Exchange.InvalidRecipientCollection";
		}

		/// <summary>
		/// A InvalidRecipient object indexer.
		/// </summary>
		public InvalidRecipient this[int index]
		{
			get
			{
				return (InvalidRecipient)list[index];
			}
			set
			{
				// Stores null or any value without checks; the getter cast then returns it as it
				// is.
				list[index] = value;
			}
		}

		/// <summary>
		/// Gets the number of elements contained in the InvalidRecipientCollection.
		/// </summary>
		public int Count
		{
			get{return list.Count;}
		}

		/// <summary>
		/// Gets or sets the number of elements the InvalidRecipientCollection can contain.
		/// </summary>
		public int Capacity
		{
			get
			{
				return list.Capacity;
			}
			set
			{
				// A value below Count throws from ArrayList.
				list.Capacity = value;
			}
		}
		/// <summary>
		/// Gets a value indicating whether access to the InvalidRecipientCollection is synchronized (thread safe).
		/// </summary>
		public bool IsSynchronized
		{
			// No locking is done; callers that share an instance across threads must lock SyncRoot
			// themselves.
			get{return false;}
		}

		/// <summary>
		/// Gets an object that can be used to synchronize access to the InvalidRecipientCollection.
		/// </summary>
		public object SyncRoot
		{
			get{return this;}
		}
	}
}
