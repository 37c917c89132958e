/*
 * Keeps MailboxData entries in an order-preserving ArrayList and offers typed add, insert, remove,
 * lookup, copy and array conversion over it. Every member forwards to the list and casts back to
 * MailboxData on reads. Null and duplicate entries are allowed, and the collection reports itself
 * as unsynchronized.
 */
using System;
using System.Collections;

namespace Independentsoft.Exchange
{
	public class MailboxDataCollection : ICollection
	{
		private ArrayList list = new ArrayList();
		
		public MailboxDataCollection(){}

		/// <summary>
		/// Returns the index the entry was stored at, which is the count before the call.
		/// </summary>
		public int Add(MailboxData mailboxData)
		{
			return list.Add(mailboxData);
		}

		/// <summary>
		/// A null array throws NullReferenceException on Length, while null elements are stored
		/// unchanged.
		/// </summary>
		public void Add(MailboxData[] mailboxData)
		{
			for(int i = 0; i < mailboxData.Length; i++)
			{
				list.Add(mailboxData[i]);
			}
		}

		/// <summary>
		/// Count is read once, so adding a collection to itself ends.
		/// </summary>
		public void Add(MailboxDataCollection collection)
		{
			for(int i = 0, count = collection.Count; i < count; i++)
			{
				list.Add(collection[i]);
			}
		}

		public void Insert(int index, MailboxData mailboxData)
		{
			list.Insert(index, mailboxData);
		}

		public  void Remove(MailboxData mailboxData)
		{
			list.Remove(mailboxData);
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

		public bool Contains(MailboxData mailboxData)
		{
			return list.Contains(mailboxData);
		}

		public int IndexOf(MailboxData mailboxData)
		{
			return list.IndexOf(mailboxData);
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
		/// The ICollection cast sends this call to the Array overload.
		/// </summary>
		public  void CopyTo(MailboxData[] array, int index)
		{
			((ICollection)(this)).CopyTo(array, index);
		}

		public  MailboxData[] ToArray()
		{
			// Asking ArrayList for this element type yields a real MailboxData[], so the cast
			// holds.
			return (MailboxData[])(list.ToArray(Type.GetType("Independentsoft.Exchange.MailboxData")));
		}

		public override string ToString()
		{
			return "Independentsoft.Exchange.MailboxDataCollection";
		}

		public  MailboxData this[int index]
		{
			get{return (MailboxData)(list[index]);}
			set{list[index] = value;}
		}

		public int Count
		{
			get{return list.Count;}
		}

		public int Capacity
		{
			get{return list.Capacity;}
			// ArrayList throws ArgumentOutOfRangeException for a capacity smaller than Count.
			set{list.Capacity = value;}
		}

		public bool IsSynchronized
		{
			get{return false;}
		}

		/// <summary>
		/// SyncRoot is the collection itself, so code that shares it between threads can lock on
		/// it.
		/// </summary>
		public object SyncRoot
		{
			get{return this;}
		}
	}
}
