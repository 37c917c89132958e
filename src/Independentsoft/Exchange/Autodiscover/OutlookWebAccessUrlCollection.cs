/*
 * A typed list of OutlookWebAccessUrl objects built on an ArrayList, with add, insert, remove,
 * search and copy passed straight to that list. Items are cast back on the way out. The collection
 * reports itself as not synchronized and uses itself as the sync root.
 */
using System;
using System.Collections;

namespace Independentsoft.Exchange.Autodiscover
{
	public class OutlookWebAccessUrlCollection : ICollection
	{
		private ArrayList list = new ArrayList();

		/// <summary>
		/// Creates new collection of Outlook Web Access (OWA) URLs
		/// </summary>
		public OutlookWebAccessUrlCollection()
		{
		}

		/// <summary>
		/// Returns the index the item was stored at, which equals the Count before the call.
		/// </summary>
		public int Add(OutlookWebAccessUrl outlookWebAccessUrl)
		{
			return list.Add(outlookWebAccessUrl);
		}

		/// <summary>
		/// Appends in array order; null entries are stored as given.
		/// </summary>
		public void Add(OutlookWebAccessUrl[] outlookWebAccessUrl)
		{
			for(int i=0;i<outlookWebAccessUrl.Length;i++)
			{
				list.Add(outlookWebAccessUrl[i]);
			}
		}

		public void Add(OutlookWebAccessUrlCollection collection)
		{
			// Count is read once, so adding a collection to itself ends.
			for(int i=0,count=collection.Count;i<count;i++)
			{
				list.Add(collection[i]);
			}
		}

		public void Insert(int index, OutlookWebAccessUrl outlookWebAccessUrl)
		{
			list.Insert(index,outlookWebAccessUrl);
		}

		public void Remove(OutlookWebAccessUrl outlookWebAccessUrl)
		{
			// Removes only the first equal entry and does nothing when there is none.
			list.Remove(outlookWebAccessUrl);
		}

		public void RemoveAt(int index)
		{
			list.RemoveAt(index);
		}
		
		public void RemoveRange(int index, int count)
		{
			list.RemoveRange(index,count);
		}

		public void Clear()
		{
			list.Clear();
		}
		
		public bool Contains(OutlookWebAccessUrl outlookWebAccessUrl)
		{
			return list.Contains(outlookWebAccessUrl);
		}

		public int IndexOf(OutlookWebAccessUrl outlookWebAccessUrl)
		{
			// Returns -1 when the item is absent.
			return list.IndexOf(outlookWebAccessUrl);
		}

		public IEnumerator GetEnumerator()
		{
			return list.GetEnumerator();
		}
		
		public void TrimToSize()
		{
			list.TrimToSize();
		}
		
		public void CopyTo(Array array, int index)
		{
			list.CopyTo(array, index);
		}
		
		public void CopyTo(OutlookWebAccessUrl[] array, int index)
		{
			CopyTo((Array)array, index);
		}
		
		public OutlookWebAccessUrl[] ToArray()   
		{
			// The type name is not assembly-qualified, so Type.GetType searches the calling
			// assembly and mscorlib. Renaming or moving the class means changing this string too.
			return (OutlookWebAccessUrl[])list.ToArray(Type.GetType("Independentsoft.Exchange.Autodiscover.OutlookWebAccessUrl"));
		}

		public override string ToString()
		{
			return "Independentsoft.Exchange.Autodiscover.OutlookWebAccessUrlCollection";
		}

		public OutlookWebAccessUrl this[int index]
		{
			get
			{ 
				return (OutlookWebAccessUrl) list[index];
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


			set
			{
				// Setting Capacity below Count throws ArgumentOutOfRangeException.
				list.Capacity = value;
			}
		}
	   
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
	}
}
