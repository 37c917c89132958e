using System;
using System.Collections;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents a collection of FolderId objects.
	/// </summary>
	public class FolderIdCollection : ICollection
	{
		/// <summary>
		/// An untyped ArrayList, so it can also hold derived identifiers such as StandardFolderId.
		/// </summary>
		private ArrayList list = new ArrayList();

		/// <summary>
		/// Initializes a new instance of the FolderIdCollection class.
		/// </summary>
		public FolderIdCollection()
		{

		}

		/// <summary>
		/// Adds a FolderId object.
		/// </summary>
		/// <param name="id">The FolderId object to add.</param>
		public int Add(FolderId id)
		{
			// Returns the new index; null and duplicate ids are accepted.
			return list.Add(id);
		}

		/// <summary>
		/// Adds a FolderId object array.
		/// </summary>
		/// <param name="id">The FolderId object array to add.</param>
		public void Add(FolderId[] id)
		{
			// A null array throws; null elements are copied in.
			for(int i = 0; i < id.Length; i++)
			{
				list.Add(id[i]);
			}
		}

		/// <summary>
		/// Adds a FolderIdCollection object.
		/// </summary>
		/// <param name="collection">The FolderIdCollection object to add.</param>
		public void Add(FolderIdCollection collection)
		{
			// Count is read once, so adding a collection to itself ends.
			for(int i = 0, count = collection.Count; i < count; i++)
			{
				list.Add(collection[i]);
			}
		}

		/// <summary>
		/// Inserts a FolderId item to specified index.
		/// </summary>
		/// <param name="index">Index position.</param>
		/// <param name="id">The FolderId to insert.</param>
		public void Insert(int index, FolderId id)
		{
			list.Insert(index, id);
		}

		/// <summary>
		/// Removes a FolderId object from the FolderIdCollection object.
		/// </summary>
		/// <param name="id">The FolderId object to remove.</param>
		public void Remove(FolderId id)
		{
			// Only the first match is removed, using FolderId's Equals.
			list.Remove(id);
		}

		/// <summary>
		/// Removes a FolderId object at the specified index from the FolderIdCollection object.
		/// </summary>
		/// <param name="index">The index of a FolderId object to remove.</param>
		public void RemoveAt(int index)
		{
			list.RemoveAt(index);
		}

		/// <summary>
		/// Removes a range of FolderId objects from the FolderIdCollection object.
		/// </summary>
		/// <param name="index">The index where the removal begins.</param>
		/// <param name="count">The number of FolderId objects to remove.</param>
		public void RemoveRange(int index, int count)
		{
			list.RemoveRange(index, count);
		}

		/// <summary>
		/// Removes all FolderId objects from the FolderIdCollection object.
		/// </summary>
		public void Clear()
		{
			list.Clear();
		}

		/// <summary>
		/// Determines whether a FolderId object is in the FolderIdCollection.
		/// </summary>
		/// <param name="id">The FolderId object to locate.</param>
		public bool Contains(FolderId id)
		{
			return list.Contains(id);
		}

		/// <summary>
		/// Returns the zero-based index of the first occurrence of a FolderId object in the FolderIdCollection object.
		/// </summary>
		/// <param name="id">The FolderId object to locate.</param>
		public int IndexOf(FolderId id)
		{
			return list.IndexOf(id);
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
		/// Sets the capacity to the actual number of elements in the FolderIdCollection object.
		/// </summary>
		public void TrimToSize()
		{
			list.TrimToSize();
		}

		/// <summary>
		/// Copies the entire array values of a FolderIdCollection into an one-dimensional Array instance at a specified index.
		/// </summary>
		public void CopyTo(Array array, int index)
		{
			list.CopyTo(array, index);
		}

		/// <summary>
		/// Copies the entire array values of a FolderIdCollection into an one-dimensional Array instance at a specified index.
		/// </summary>
		public void CopyTo(FolderId[] array, int index)
		{
			((ICollection)this).CopyTo(array, index);
		}

		/// <summary>
		/// Returns an array containing FolderId objects.
		/// </summary>
		public FolderId[] ToArray()
		{
			// Depends on the full type name staying the same; derived ids fit in the FolderId
			// array.
			return (FolderId[])list.ToArray(Type.GetType("Independentsoft.Exchange.FolderId"));
		}

		/// <summary>
		/// Returns a string that represents the current object. 
		/// </summary>
		public override string ToString()
		{
			return "Independentsoft.Exchange.FolderIdCollection";
		}

		/// <summary>
		/// Gets or sets the FolderId object of a FolderIdCollection specified index.
		/// </summary>
		public FolderId this[int index]
		{
			get { return (FolderId)list[index]; }
			set { list[index] = value; }
		}

		/// <summary>
		/// Gets the number of elements actually contained in the FolderIdCollection object.
		/// </summary>
		public int Count
		{
			get {return list.Count;}
		}

		/// <summary>
		/// Gets or sets the number of elements that the FolderIdCollection object can contain.
		/// </summary>
		public int Capacity
		{
			get { return list.Capacity; }
			set { list.Capacity = value; }
		}

		/// <summary>
		/// Gets a value indicating whether access to the FolderIdCollection object is synchronized.
		/// </summary>
		public bool IsSynchronized
		{
			// No locking; callers sharing an instance must synchronise themselves.
			get { return false; }
		}

		/// <summary>
		/// Gets an object that can be used to synchronize access to the FolderIdCollection object.
		/// </summary>
		public object SyncRoot
		{
			get { return this; }
		}
	}
}
