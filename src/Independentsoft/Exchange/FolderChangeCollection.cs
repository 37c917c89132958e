using System;
using System.Collections;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a collection of FolderChange objects.
    /// </summary>
	public class FolderChangeCollection : ICollection
	{
		/// <summary>
		/// An untyped ArrayList; the typed Add, Insert and indexer overloads are what keep entries
		/// as FolderChange.
		/// </summary>
		private ArrayList list = new ArrayList();

		/// <summary>
		/// Initializes a new instance of the FolderChangeCollection class.
		/// </summary>
		public FolderChangeCollection()
		{

		}

		/// <summary>
		/// Adds a FolderChange object.
		/// </summary>
		/// <param name="folderChange">The FolderChange object to add.</param>
		public int Add(FolderChange folderChange)
		{
			// Returns the index where the item was added; null and duplicate items are accepted.
			return list.Add(folderChange);
		}

		/// <summary>
		/// Adds a FolderChange object array.
		/// </summary>
		/// <param name="folderChange">The FolderChange object array to add.</param>
		public void Add(FolderChange[] folderChange)
		{
			// A null array throws on reading Length; null elements inside it are added.
			for(int i = 0; i < folderChange.Length; i++)
			{
				list.Add(folderChange[i]);
			}
		}

		/// <summary>
		/// Adds a FolderChangeCollection object.
		/// </summary>
		/// <param name="collection">The FolderChangeCollection object to add.</param>
		public void Add(FolderChangeCollection collection)
		{
			// Count is read once, so adding a collection to itself ends.
			for(int i = 0, count = collection.Count; i < count; i++)
			{
				list.Add(collection[i]);
			}
		}

		/// <summary>
		/// Inserts a FolderChange item to specified index.
		/// </summary>
		/// <param name="index">Index position.</param>
		/// <param name="folderChange">The FolderChange to insert.</param>
		public void Insert(int index, FolderChange folderChange)
		{
			list.Insert(index, folderChange);
		}

		/// <summary>
		/// Removes a FolderChange object from the FolderChangeCollection object.
		/// </summary>
		/// <param name="folderChange">The FolderChange object to remove.</param>
		public void Remove(FolderChange folderChange)
		{
			// Removes only the first occurrence, matched by Equals; nothing happens if the item is
			// missing.
			list.Remove(folderChange);
		}

		/// <summary>
		/// Removes a FolderChange object at the specified index from the FolderChangeCollection object.
		/// </summary>
		/// <param name="index">The index of a FolderChange object to remove.</param>
		public void RemoveAt(int index)
		{
			list.RemoveAt(index);
		}

		/// <summary>
		/// Removes a range of FolderChange objects from the FolderChangeCollection object.
		/// </summary>
		/// <param name="index">The index where the removal begins.</param>
		/// <param name="count">The number of FolderChange objects to remove.</param>
		public void RemoveRange(int index, int count)
		{
			list.RemoveRange(index, count);
		}

		/// <summary>
		/// Removes all FolderChange objects from the FolderChangeCollection object.
		/// </summary>
		public void Clear()
		{
			list.Clear();
		}

		/// <summary>
		/// Determines whether a FolderChange object is in the FolderChangeCollection.
		/// </summary>
		/// <param name="folderChange">The FolderChange object to locate.</param>
		public bool Contains(FolderChange folderChange)
		{
			return list.Contains(folderChange);
		}

		/// <summary>
		/// Returns the zero-based index of the first occurrence of a FolderChange object in the FolderChangeCollection object.
		/// </summary>
		/// <param name="folderChange">The FolderChange object to locate.</param>
		public int IndexOf(FolderChange folderChange)
		{
			return list.IndexOf(folderChange);
		}

		/// <summary>
		/// Retrieves enumerator.
		/// </summary>
		/// <returns>Enumerator.</returns>
		public IEnumerator GetEnumerator()
		{
			return list.GetEnumerator();
		}

		/// <summary>
		/// Sets the capacity to the actual number of elements in the FolderChangeCollection object.
		/// </summary>
		public void TrimToSize()
		{
			list.TrimToSize();
		}

		/// <summary>
		/// Copies the entire array values of a FolderChangeCollection into an one-dimensional Array instance at a specified index.
		/// </summary>
		public void CopyTo(Array array, int index)
		{
			list.CopyTo(array, index);
		}

		/// <summary>
		/// Copies the entire array values of a FolderChangeCollection into an one-dimensional Array instance at a specified index.
		/// </summary>
		public void CopyTo(FolderChange[] array, int index)
		{
			((ICollection)this).CopyTo(array, index);
		}

		/// <summary>
		/// Returns an array containing FolderChange objects.
		/// </summary>
		public FolderChange[] ToArray()
		{
			// The type is resolved by name, so renaming or moving FolderChange without updating
			// this string makes ToArray fail.
			return (FolderChange[])list.ToArray(Type.GetType("Independentsoft.Exchange.FolderChange"));
		}

		/// <summary>
		/// Returns a string that represents the current object. 
		/// </summary>
		public override string ToString()
		{
			return "Independentsoft.Exchange.FolderChangeCollection";
		}

		/// <summary>
		/// Gets or sets the FolderChange object of a FolderChangeCollection specified index.
		/// </summary>
		public FolderChange this[int index]
		{
			get { return (FolderChange)list[index]; }
			set { list[index] = value; }
		}

		/// <summary>
		/// Gets the number of elements actually contained in the FolderChangeCollection object.
		/// </summary>
		public int Count
		{
			get {return list.Count;}
		}

		/// <summary>
		/// Gets or sets the number of elements that the FolderChangeCollection object can contain.
		/// </summary>
		public int Capacity
		{
			get { return list.Capacity; }
			set { list.Capacity = value; }
		}

		/// <summary>
		/// Gets a value indicating whether access to the FolderChangeCollection object is synchronized.
		/// </summary>
		public bool IsSynchronized
		{
			// No locking is done; callers that share an instance across threads must synchronise
			// themselves, for example on SyncRoot.
			get { return false; }
		}

		/// <summary>
		/// Gets an object that can be used to synchronize access to the FolderChangeCollection object.
		/// </summary>
		public object SyncRoot
		{
			get { return this; }
		}
	}
}
