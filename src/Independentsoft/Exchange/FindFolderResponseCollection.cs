/*
 * Keeps an ordered, growable list of folder-search responses in an untyped ArrayList and exposes
 * typed methods to add, insert, find, remove and copy them. Every way of storing an entry takes a
 * FindFolderResponse, so each entry is one or null and the indexer's cast always holds.
 */
using System;
using System.Collections;

namespace Independentsoft.Exchange
{
	public class FindFolderResponseCollection : ICollection
	{
		ArrayList list = new ArrayList();

		public FindFolderResponseCollection()  
		{
		}

		/// <summary>
		/// Returns the index where the response was stored, which equals Count before the call.
		/// </summary>
		public int Add(FindFolderResponse findFolderResponse)
		{
			return list.Add(findFolderResponse);
		}

		/// <summary>
		/// Appends in array order. The array must not be null, because its Length is read first.
		/// </summary>
		public void Add(FindFolderResponse[] findFolderResponse)
		{
			for(int i = 0;i < findFolderResponse.Length;i++)
			{
				list.Add(findFolderResponse[i]);
			}
		}

		/// <summary>
		/// Copies item by item from the other collection, up to the Count it had at the start.
		/// </summary>
		public void Add(FindFolderResponseCollection collection)
		{
			for(int i = 0, count = collection.Count;i < count;i++)
			{
				list.Add(collection[i]);
			}
		}

		public void Insert(int index, FindFolderResponse findFolderResponse)
		{
			list.Insert(index, findFolderResponse);
		}

		public void Remove(FindFolderResponse findFolderResponse)
		{
			list.Remove(findFolderResponse);
		}

		public void RemoveAt(int index)
		{
			list.RemoveAt(index);
		}

		public void RemoveRange(int index, int count)
		{
			list.RemoveRange(index, count);
		}

		public void Clear()
		{
			list.Clear();
		}

		public bool Contains(FindFolderResponse findFolderResponse)
		{
			return list.Contains(findFolderResponse);
		}

		public int IndexOf(FindFolderResponse findFolderResponse)
		{
			return list.IndexOf(findFolderResponse);
		}

		public IEnumerator GetEnumerator()
		{
			return list.GetEnumerator();
		}

		public void  TrimToSize()
		{
			list.TrimToSize();
		}

		public void CopyTo(Array array, int index)
		{
			list.CopyTo(array, index);
		}
		
		public void CopyTo(FindFolderResponse[] array, int index)
		{
			CopyTo((Array)array, index);
		}

		public FindFolderResponse[] ToArray()
		{
			// Type.GetType with no assembly name finds the type in this assembly, so the array
			// built has that element type and the cast holds. An empty list gives an empty array.
			return(FindFolderResponse[]) list.ToArray(Type.GetType("Independentsoft.Exchange.FindFolderResponse"));
		}

		#region Members

		public FindFolderResponse this[int index]   
		{
			get
			{ 
				return (FindFolderResponse)list[index];   
			}
			set
			{ 
				list[index] = value;   
			}
		}

		public int Count   
		{
			get
			{ 
				return list.Count; 
			}
		}

		public int Capacity   
		{
			get
			{ 
				return list.Capacity; 
			}
			// ArrayList throws ArgumentOutOfRangeException if Capacity is set below Count.
			set
			{ 
				list.Capacity = value; 
			}
		}

		/// <summary>
		/// There is no locking of its own; threads sharing the collection can lock on SyncRoot,
		/// which is this instance.
		/// </summary>
		public bool IsSynchronized   
		{
			get
			{ 
				return false; 
			}
		}

		public object SyncRoot   
		{
			get
			{ 
				return this; 
			}
		}

		#endregion

		public override string ToString() 
		{
            return "Independentsoft.Exchange.FindFolderResponseCollection";
		}
	}
}
