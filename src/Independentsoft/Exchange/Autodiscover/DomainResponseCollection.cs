/*
 * A typed list of DomainResponse objects, backed by a non-generic ArrayList and exposed through
 * ICollection. Every member forwards to the ArrayList and casts on the way out, so ArrayList's
 * rules apply: an index out of range throws ArgumentOutOfRangeException, null items are stored,
 * and duplicates are kept.
 */
using System;
using System.Collections;

namespace Independentsoft.Exchange.Autodiscover
{
	public class DomainResponseCollection : ICollection
	{
		private ArrayList list = new ArrayList();

		public DomainResponseCollection()
		{
		}

		public int Add(DomainResponse response) 
		{
			return list.Add(response);
		}

		public void Add(DomainResponse[] response) 
		{ 
			for (int i = 0; i < response.Length; i++)
			{
				list.Add(response[i]);
			}
		}

		/// <summary>
		/// The count is read once before the loop, so adding a collection to itself appends each
		/// item once (3 items become 6) instead of running on.
		/// </summary>
		public void Add(DomainResponseCollection collection) 
		{
			for (int i = 0, count = collection.Count; i < count; i++)
			{
				list.Add(collection[i]);
			}
		}

		public void Insert(int index, DomainResponse response)
		{
			list.Insert(index, response);
		}

		public void Remove(DomainResponse response)
		{
			list.Remove(response);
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

		public bool Contains(DomainResponse response)
		{
			return list.Contains(response);
		}

		public int IndexOf(DomainResponse response)
		{
			return list.IndexOf(response);
		}

		public IEnumerator GetEnumerator() 
		{
			return (IEnumerator) list.GetEnumerator();
		}

		public void TrimToSize()
		{
			list.TrimToSize();
		}

		public void CopyTo(Array array, int index) 
		{
			list.CopyTo(array, index);
		}

		public void CopyTo(DomainResponse[] array, int index) 
		{
			CopyTo((Array) array, index);
		}

		public DomainResponse[] ToArray() 
		{ 
			// Type.GetType with this unqualified name searches the calling assembly and the core
			// library; if it finds nothing it returns null and ArrayList.ToArray throws.
			return (DomainResponse[]) list.ToArray(Type.GetType("Independentsoft.Exchange.Autodiscover.DomainResponse"));
		}

		public override String ToString()
		{
			return "Independentsoft.Exchange.Autodiscover.DomainResponseCollection";
		}

		public DomainResponse this[int index] 
		{
			get 
			{
				return (DomainResponse) list[index];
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
				list.Capacity = value;
			}
		}

		/// <summary>
		/// Not synchronized; threads sharing an instance need to lock on SyncRoot, which is the
		/// collection itself.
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
	}
}
