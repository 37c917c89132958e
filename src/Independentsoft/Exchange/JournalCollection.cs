/*
 * Keeps journals in an order-preserving ArrayList and exposes typed add, insert, remove, lookup,
 * copy and array conversion over it. Every member forwards to the list and casts back to Journal
 * on reads. Nothing checks for null or duplicate entries, and the collection reports itself as
 * unsynchronized.
 */
using System;
using System.Collections;

namespace Independentsoft.Exchange
{
	public class JournalCollection : ICollection
	{
		private ArrayList list = new ArrayList();
		
		public JournalCollection(){}

		/// <summary>
		/// Returns the index where the journal was placed, which equals the count before the call.
		/// </summary>
		public int Add(Journal journal)
		{
			return list.Add(journal);
		}

		/// <summary>
		/// A null array throws NullReferenceException on Length, and null elements are added as
		/// they are.
		/// </summary>
		public void Add(Journal[] journal)
		{
			for(int i = 0; i < journal.Length; i++)
			{
				list.Add(journal[i]);
			}
		}

		/// <summary>
		/// Count is read once, so passing this collection to itself appends each item once.
		/// </summary>
		public void Add(JournalCollection collection)
		{
			for(int i = 0, count = collection.Count; i < count; i++)
			{
				list.Add(collection[i]);
			}
		}

		public void Insert(int index, Journal journal)
		{
			list.Insert(index, journal);
		}

		public  void Remove(Journal journal)
		{
			list.Remove(journal);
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

		public bool Contains(Journal journal)
		{
			return list.Contains(journal);
		}

		public int IndexOf(Journal journal)
		{
			return list.IndexOf(journal);
		}

		public IEnumerator GetEnumerator()
		{
			return list.GetEnumerator();
		}

		public  void TrimToSize()
		{	
			list.TrimToSize();
		}

		public void CopyTo(Array array, int index)
		{
			list.CopyTo(array, index);
		}

		/// <summary>
		/// The cast routes this call to the Array overload, which copies through ArrayList.CopyTo.
		/// </summary>
		public  void CopyTo(Journal[] array, int index)
		{
			((ICollection)(this)).CopyTo(array, index);
		}

		public  Journal[] ToArray()
		{
			// Passing the element type makes ArrayList build a Journal[] instead of object[], so
			// the cast succeeds.
			return (Journal[])(list.ToArray(Type.GetType("Independentsoft.Exchange.Journal")));
		}

		public override string ToString()
		{
			return "Independentsoft.Exchange.JournalCollection";
		}

		public  Journal this[int index]
		{
			get{return (Journal)(list[index]);}
			set{list[index] = value;}
		}

		public int Count
		{
			get{return list.Count;}
		}

		public int Capacity
		{
			get{return list.Capacity;}
			// ArrayList rejects a capacity below the current count with
			// ArgumentOutOfRangeException.
			set{list.Capacity = value;}
		}

		public bool IsSynchronized
		{
			get{return false;}
		}

		public object SyncRoot
		{
			// Returning the collection itself lets callers lock on it when they share it between
			// threads.
			get{return this;}
		}
	}
}
