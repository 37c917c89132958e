using System;
using System.Collections;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents the collection of AcceptItem.
	/// </summary>
	public class AcceptItemCollection : ICollection
	{
		/// <summary>
		/// Untyped backing store. The typed members below are the only way items are added through
		/// this class, but the indexer casts on read.
		/// </summary>
		private ArrayList list = new ArrayList();

		/// <summary>
		/// Default ctor.
		/// </summary>
		public AcceptItemCollection()
		{
		}		

		/// <summary>
		/// Adds an AcceptItem to the collection.
		/// </summary>
		/// <param name="acceptItem">AcceptItem to add.</param>
		public int Add(AcceptItem acceptItem)
		{
			// Returns the zero-based index at which the item was stored.
			return list.Add(acceptItem);
		}

		/// <summary>
		/// Adds an array of AcceptItem to the collection.
		/// </summary>
		/// <param name="acceptItem">Array of AcceptItem to add.</param>
		public void Add(AcceptItem[] acceptItem)
		{
			// A null array throws NullReferenceException before anything is added. Null elements
			// are added as they are.
			for (int i = 0; i < acceptItem.Length; i++ )
			{
				list.Add(acceptItem[i]);
			}
		}

		/// <summary>
		/// Adds an instance of AcceptItemCollection to the collection.
		/// </summary>
		/// <param name="collection">An instance of AcceptItemCollection.</param>
		public void Add(AcceptItemCollection collection)
		{
			// Count is read once, so adding a collection to itself ends.
			for (int i = 0, count = collection.Count; i < count; i++)
			{
				list.Add(collection[i]);
			}
		}

		/// <summary>
		/// Inserts an AcceptItem to a specified position.
		/// </summary>
		/// <param name="index">The index of the item to be inserted.</param>
		/// <param name="acceptItem">AcceptItem to insert.</param>
		public void Insert(int index, AcceptItem acceptItem)
		{
			list.Insert(index, acceptItem);
		}

		/// <summary>
		/// Removes an AcceptItem from the collection.
		/// </summary>
		/// <param name="acceptItem">AcceptItem to remove.</param>
		public void Remove(AcceptItem acceptItem)
		{
			list.Remove(acceptItem);
		}

		/// <summary>
		/// Removes an AcceptItem from the collection at a specified position.
		/// </summary>
		/// <param name="index">The index of the item to be removed.</param>
		public void RemoveAt(int index)
		{
			list.RemoveAt(index);
		}

		/// <summary>
		/// Removes AcceptItems from the collection at a specified position.
		/// </summary>
		/// <param name="index">The stating index of items to be removed.</param>
		/// <param name="count">The count of items to be removed.</param>
		public void RemoveRange(int index, int count)
		{
			list.RemoveRange(index, count);
		}

		/// <summary>
		/// Clears the collection.
		/// </summary>
		public void Clear()
		{
			list.Clear();
		}

		/// <summary>
		/// Determines whether an specified AcceptItem is in the collection.
		/// </summary>
		/// <param name="acceptItem">AcceptItem to locate in the collection.</param>
		/// <returns>true, if AcceptItem is found in the collection; otherwise false.</returns>
		public bool Contains(AcceptItem acceptItem)
		{
			return list.Contains(acceptItem);
		}

		/// <summary>
		/// Searches for the specified AcceptItem and returns the zero-based index of the first occurrence within the entire collection.
		/// </summary>
		/// <param name="acceptItem">AcceptItem to locate in the collection</param>
		/// <returns>The zero-based index of the first occurrence of AcceptItem within the entire collection, if found; otherwise, –1.</returns>
		public int IndexOf(AcceptItem acceptItem)
		{
			return list.IndexOf(acceptItem);
		}

		/// <summary>
		/// Returns an enumerator that can iterate through the collection.
		/// </summary>
		/// <returns>An System.Collections.IEnumerator for the entire collection.</returns>
		public IEnumerator GetEnumerator()
		{
			return list.GetEnumerator();
		}

		/// <summary>
		/// Sets the capacity to the actual number of elements in the collection.
		/// </summary>
		public void TrimToSize()
		{
			list.TrimToSize();
		}

		/// <summary>
		/// Gets or sets a AcceptItem at a specified index.
		/// </summary>
		public AcceptItem this[int index]
		{
			get
			{
				// Throws InvalidCastException if the slot holds something that is not an
				// AcceptItem.
				return (AcceptItem)list[index];
			}

			set
			{
				list[index] = value;
			}
		}

		/// <summary>
		/// Copies the entire collection to a compatible one-dimensional System.Array, starting at a specified index of the target array.
		/// </summary>
		/// <param name="array">The one-dimensional System.Array that is the destination of the elements copied from the collection. The System.Array must have zero-based indexing.</param>
		/// <param name="index">The zero-based index in array at which copying begins.</param>
		public void CopyTo(Array array, int index)
		{
			list.CopyTo(array, index);
		}

		/// <summary>
		/// Copies the entire collection to a compatible one-dimensional array of AcceptItem, starting at a specified index of the target array.
		/// </summary>
		/// <param name="array">The one-dimensional array of AcceptItem that is the destination of the elements copied from the collection. The array must have zero-based indexing.</param>
		/// <param name="index">The zero-based index in array at which copying begins.</param>
		public void CopyTo(AcceptItem[] array, int index)
		{
			// Delegates to the untyped overload, so the same bounds and type checks apply.
			CopyTo((Array)array, index);
		}

		/// <summary>
		/// Copies the elements of the collection to a new array of AcceptItem.
		/// </summary>
		/// <returns>An array of AcceptItem containing copies of the elements of the collection.</returns>
		public AcceptItem[] ToArray()
		{
			// The element type is resolved by name, so the array returned is typed as
			// AcceptItem[].
			return (AcceptItem[])list.ToArray(Type.GetType("Independentsoft.Exchange.AcceptItem"));
		}

		/// <summary>
		/// Returns the full type name of this instance.
		/// </summary>
		/// <returns>The FullName property (String).</returns>
		public override string ToString()
		{
			return "Independentsoft.Exchange.AcceptItemCollection";
		}

		/// <summary>
		/// Gets the number of elements contained in the collection.
		/// </summary>
		public int Count
		{
			get
			{
				return list.Count;
			}
		}

		/// <summary>
		/// Gets or sets the number of elements that the collection can contain.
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
		/// Gets a value indicating whether access to the collection is synchronized (thread-safe).
		/// </summary>
		public bool IsSynchronized
		{
			get
			{
				// No locking is done. Callers sharing an instance must lock on SyncRoot
				// themselves.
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
				// The collection itself serves as the lock object.
				return this;
			}
		}
	}
}
