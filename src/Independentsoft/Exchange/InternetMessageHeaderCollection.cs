/*
 * Stores InternetMessageHeader objects in an ArrayList behind header-typed methods, so entries are
 * headers or null. It implements ICollection, is not synchronized, and returns itself as SyncRoot.
 * Order is insertion order, and duplicate names are allowed because nothing checks for them.
 */
using System;
using System.Collections;

namespace Independentsoft.Exchange
{
	public class InternetMessageHeaderCollection : ICollection
	{
		System.Collections.ArrayList list = new System.Collections.ArrayList();

		public InternetMessageHeaderCollection()
		{
		}
		
		/// <summary>
		/// Returns the new entry's index, which equals Count before the call.
		/// </summary>
		public int Add(InternetMessageHeader header)
		{
			return list.Add(header);
		}

		/// <summary>
		/// A null array throws when Length is read; null elements are stored as null entries.
		/// </summary>
		public void Add(InternetMessageHeader[] header)
		{
			for(int i=0; i < header.Length; i++)
			{
				list.Add(header[i]);
			}
		}

		public void Add(InternetMessageHeaderCollection collection)
		{
			// Count is read once, so adding a collection to itself ends.
			for(int i=0, count=collection.Count; i < count; i++)
			{
				list.Add(collection[i]);
			}
		}

		public void Insert(int index, InternetMessageHeader header)
		{
			list.Insert(index, header);
		}
		
		public void Remove(InternetMessageHeader header)
		{
			// Removes only the first entry that is the same object. InternetMessageHeader does not
			// override Equals, so two headers with equal name and value are still different
			// entries.
			list.Remove(header);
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

		public bool Contains(InternetMessageHeader header)
		{
			return list.Contains(header);
		}

		public int IndexOf(InternetMessageHeader header)
		{
			// Returns -1 when that header object is absent.
			return list.IndexOf(header);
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

		public void CopyTo(InternetMessageHeader[] array, int index)
		{
			CopyTo((Array)array, index);
		}
	
		public InternetMessageHeader[] ToArray()
		{
			// Type.GetType resolves this unqualified name because the header type is in the same
			// assembly. The array holds the same references, in list order.
			return (InternetMessageHeader[])list.ToArray(System.Type.GetType("Independentsoft.Exchange.InternetMessageHeader"));
		}

		public override string ToString()
		{
			return "Independentsoft.Exchange.InternetMessageHeaderCollection";
		}

		public InternetMessageHeader this[int index]
		{
			get 
			{ 
				// Every stored value is a header or null, so the cast cannot fail. An out-of-range
				// index throws ArgumentOutOfRangeException.
				return (InternetMessageHeader)list[index];
			}
			set 
			{ 
				list[index] = value;
			}
		}

		public int Count
		{
			get { return list.Count; }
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

		public bool IsSynchronized
		{
			get { return false; }
		}

		public object SyncRoot
		{
			get { return this; }
		}
	}
}
