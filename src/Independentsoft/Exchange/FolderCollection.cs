using System;
using System.Collections;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents a collection of Folder objects.
	/// </summary>
	public class FolderCollection : ICollection
	{
		/// <summary>
		/// An untyped ArrayList, so derived folder types such as CalendarFolder can be stored
		/// alongside Folder.
		/// </summary>
		private ArrayList list = new ArrayList();

		/// <summary>
		/// Initializes a new instance of the FolderCollection class.
		/// </summary>
		public FolderCollection()
		{

		}

		/// <summary>
		/// Adds a Folder object.
		/// </summary>
		/// <param name="folder">The Folder object to add.</param>
		public int Add(Folder folder)
		{
			// Returns the new index; null and duplicates are accepted.
			return list.Add(folder);
		}

		/// <summary>
		/// Adds a Folder object array.
		/// </summary>
		/// <param name="folder">The Folder object array to add.</param>
		public void Add(Folder[] folder)
		{
			// Throws if the array itself is null; null elements are added as they are.
			for(int i = 0; i < folder.Length; i++)
			{
				list.Add(folder[i]);
			}
		}

		/// <summary>
		/// Adds a FolderCollection object.
		/// </summary>
		/// <param name="collection">The FolderCollection object to add.</param>
		public void Add(FolderCollection collection)
		{
			// Count is read once, so adding a collection to itself ends.
			for(int i = 0, count = collection.Count; i < count; i++)
			{
				list.Add(collection[i]);
			}
		}

		/// <summary>
		/// Inserts a Folder item to specified index.
		/// </summary>
		/// <param name="index">Index position.</param>
		/// <param name="folder">The Folder to insert.</param>
		public void Insert(int index, Folder folder)
		{
			list.Insert(index, folder);
		}

		/// <summary>
		/// Removes a Folder object from the FolderCollection object.
		/// </summary>
		/// <param name="folder">The Folder object to remove.</param>
		public void Remove(Folder folder)
		{
			// Matching uses Equals, which for Folder means reference equality, so only the same
			// instance is removed.
			list.Remove(folder);
		}

		/// <summary>
		/// Removes a Folder object at the specified index from the FolderCollection object.
		/// </summary>
		/// <param name="index">The index of a Folder object to remove.</param>
		public void RemoveAt(int index)
		{
			list.RemoveAt(index);
		}

		/// <summary>
		/// Removes a range of Folder objects from the FolderCollection object.
		/// </summary>
		/// <param name="index">The index where the removal begins.</param>
		/// <param name="count">The number of Folder objects to remove.</param>
		public void RemoveRange(int index, int count)
		{
			list.RemoveRange(index, count);
		}

		/// <summary>
		/// Removes all Folder objects from the FolderCollection object.
		/// </summary>
		public void Clear()
		{
			list.Clear();
		}

		/// <summary>
		/// Determines whether a Folder object is in the FolderCollection.
		/// </summary>
		/// <param name="folder">The Folder object to locate.</param>
		public bool Contains(Folder folder)
		{
			return list.Contains(folder);
		}

		/// <summary>
		/// Returns the zero-based index of the first occurrence of a Folder object in the FolderCollection object.
		/// </summary>
		/// <param name="folder">The Folder object to locate.</param>
		public int IndexOf(Folder folder)
		{
			return list.IndexOf(folder);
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
		/// Sets the capacity to the actual number of elements in the FolderCollection object.
		/// </summary>
		public void TrimToSize()
		{
			list.TrimToSize();
		}

		/// <summary>
		/// Copies the entire array values of a FolderCollection into an one-dimensional Array instance at a specified index.
		/// </summary>
		public void CopyTo(Array array, int index)
		{
			list.CopyTo(array, index);
		}

		/// <summary>
		/// Copies the entire array values of a FolderCollection into an one-dimensional Array instance at a specified index.
		/// </summary>
		public void CopyTo(Folder[] array, int index)
		{
			((ICollection)this).CopyTo(array, index);
		}

		/// <summary>
		/// Returns an array containing Folder objects.
		/// </summary>
		public Folder[] ToArray()
		{
			// The type name string must match Folder's full name; elements of derived folder types
			// still fit in the Folder array.
			return (Folder[])list.ToArray(Type.GetType("Independentsoft.Exchange.Folder"));
		}

		/// <summary>
		/// Returns a string that represents the current object. 
		/// </summary>
		public override string ToString()
		{
			return "Independentsoft.Exchange.FolderCollection";
		}

		/// <summary>
		/// Gets or sets the Folder object of a FolderCollection specified index.
		/// </summary>
		public Folder this[int index]
		{
			get { return (Folder)list[index]; }
			set { list[index] = value; }
		}

		/// <summary>
		/// Gets the number of elements actually contained in the FolderCollection object.
		/// </summary>
		public int Count
		{
			get {return list.Count;}
		}

		/// <summary>
		/// Gets or sets the number of elements that the FolderCollection object can contain.
		/// </summary>
		public int Capacity
		{
			get { return list.Capacity; }
			set { list.Capacity = value; }
		}

		/// <summary>
		/// Gets a value indicating whether access to the FolderCollection object is synchronized.
		/// </summary>
		public bool IsSynchronized
		{
			// No internal locking; shared use needs external synchronisation, for example on
			// SyncRoot.
			get { return false; }
		}

		/// <summary>
		/// Gets an object that can be used to synchronize access to the FolderCollection object.
		/// </summary>
		public object SyncRoot
		{
			get { return this; }
		}
	}
}
