using System;
using System.Collections;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents a collection of FolderInfoResponse objects.
	/// </summary>
	public class FolderInfoResponseCollection : ICollection
	{
		/// <summary>
		/// An untyped ArrayList; the typed members keep the entries as FolderInfoResponse.
		/// </summary>
		private ArrayList list = new ArrayList();

		/// <summary>
		/// Initializes a new instance of the FolderInfoResponseCollection class.
		/// </summary>
		public FolderInfoResponseCollection()
		{

		}

		/// <summary>
		/// Adds a FolderInfoResponse object.
		/// </summary>
		/// <param name="folderInfoResponse">The FolderInfoResponse object to add.</param>
		public int Add(FolderInfoResponse folderInfoResponse)
		{
			// Returns the index of the new item; null and duplicates are accepted.
			return list.Add(folderInfoResponse);
		}

		/// <summary>
		/// Adds a FolderInfoResponse object array.
		/// </summary>
		/// <param name="folderInfoResponse">The FolderInfoResponse object array to add.</param>
		public void Add(FolderInfoResponse[] folderInfoResponse)
		{
			// A null array throws on Length; null elements are added.
			for(int i = 0; i < folderInfoResponse.Length; i++)
			{
				list.Add(folderInfoResponse[i]);
			}
		}

		/// <summary>
		/// Adds a FolderInfoResponseCollection object.
		/// </summary>
		/// <param name="collection">The FolderInfoResponseCollection object to add.</param>
		public void Add(FolderInfoResponseCollection collection)
		{
			// Count is read once, so adding a collection to itself ends.
			for(int i = 0, count = collection.Count; i < count; i++)
			{
				list.Add(collection[i]);
			}
		}

		/// <summary>
		/// Inserts a FolderInfoResponse item to specified index.
		/// </summary>
		/// <param name="index">Index position.</param>
		/// <param name="folderInfoResponse">The FolderInfoResponse to insert.</param>
		public void Insert(int index, FolderInfoResponse folderInfoResponse)
		{
			list.Insert(index, folderInfoResponse);
		}

		/// <summary>
		/// Removes a FolderInfoResponse object from the FolderInfoResponseCollection object.
		/// </summary>
		/// <param name="folderInfoResponse">The FolderInfoResponse object to remove.</param>
		public void Remove(FolderInfoResponse folderInfoResponse)
		{
			// Removes only the first occurrence, matched by Equals; a missing item is ignored.
			list.Remove(folderInfoResponse);
		}

		/// <summary>
		/// Removes a FolderInfoResponse object at the specified index from the FolderInfoResponseCollection object.
		/// </summary>
		/// <param name="index">The index of a FolderInfoResponse object to remove.</param>
		public void RemoveAt(int index)
		{
			list.RemoveAt(index);
		}

		/// <summary>
		/// Removes a range of FolderInfoResponse objects from the FolderInfoResponseCollection object.
		/// </summary>
		/// <param name="index">The index where the removal begins.</param>
		/// <param name="count">The number of FolderInfoResponse objects to remove.</param>
		public void RemoveRange(int index, int count)
		{
			list.RemoveRange(index, count);
		}

		/// <summary>
		/// Removes all FolderInfoResponse objects from the FolderInfoResponseCollection object.
		/// </summary>
		public void Clear()
		{
			list.Clear();
		}

		/// <summary>
		/// Determines whether a FolderInfoResponse object is in the FolderInfoResponseCollection.
		/// </summary>
		/// <param name="folderInfoResponse">The FolderInfoResponse object to locate.</param>
		public bool Contains(FolderInfoResponse folderInfoResponse)
		{
			return list.Contains(folderInfoResponse);
		}

		/// <summary>
		/// Returns the zero-based index of the first occurrence of a FolderInfoResponse object in the FolderInfoResponseCollection object.
		/// </summary>
		/// <param name="folderInfoResponse">The FolderInfoResponse object to locate.</param>
		public int IndexOf(FolderInfoResponse folderInfoResponse)
		{
			return list.IndexOf(folderInfoResponse);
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
		/// Sets the capacity to the actual number of elements in the FolderInfoResponseCollection object.
		/// </summary>
		public void TrimToSize()
		{
			list.TrimToSize();
		}

		/// <summary>
		/// Copies the entire array values of a FolderInfoResponseCollection into an one-dimensional Array instance at a specified index.
		/// </summary>
		public void CopyTo(Array array, int index)
		{
			list.CopyTo(array, index);
		}

		/// <summary>
		/// Copies the entire array values of a FolderInfoResponseCollection into an one-dimensional Array instance at a specified index.
		/// </summary>
		public void CopyTo(FolderInfoResponse[] array, int index)
		{
			((ICollection)this).CopyTo(array, index);
		}

		/// <summary>
		/// Returns an array containing FolderInfoResponse objects.
		/// </summary>
		public FolderInfoResponse[] ToArray()
		{
			// The type is looked up by full name, so this string must follow any rename of
			// FolderInfoResponse.
			return (FolderInfoResponse[])list.ToArray(Type.GetType("Independentsoft.Exchange.FolderInfoResponse"));
		}

		/// <summary>
		/// Returns a string that represents the current object. 
		/// </summary>
		public override string ToString()
		{
			return "Independentsoft.Exchange.FolderInfoResponseCollection";
		}

		/// <summary>
		/// Gets or sets the FolderInfoResponse object of a FolderInfoResponseCollection specified index.
		/// </summary>
		public FolderInfoResponse this[int index]
		{
			get { return (FolderInfoResponse)list[index]; }
			set { list[index] = value; }
		}

		/// <summary>
		/// Gets the number of elements actually contained in the FolderInfoResponseCollection object.
		/// </summary>
		public int Count
		{
			get {return list.Count;}
		}

		/// <summary>
		/// Gets or sets the number of elements that the FolderInfoResponseCollection object can contain.
		/// </summary>
		public int Capacity
		{
			get { return list.Capacity; }
			set { list.Capacity = value; }
		}

		/// <summary>
		/// Gets a value indicating whether access to the FolderInfoResponseCollection object is synchronized.
		/// </summary>
		public bool IsSynchronized
		{
			// Access is not synchronised; lock on SyncRoot when sharing an instance across
			// threads.
			get { return false; }
		}

		/// <summary>
		/// Gets an object that can be used to synchronize access to the FolderInfoResponseCollection object.
		/// </summary>
		public object SyncRoot
		{
			get { return this; }
		}
	}
}
