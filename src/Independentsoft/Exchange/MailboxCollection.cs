/*
 * Keeps mailboxes in an order-preserving ArrayList and exposes typed add, insert, remove, lookup,
 * copy and array conversion over it. Every member forwards to the list and casts back to Mailbox
 * on reads. Null and duplicate entries are accepted, and the collection reports itself as
 * unsynchronized.
 */
using System;
using System.Collections;

namespace Independentsoft.Exchange
{
	public class MailboxCollection : ICollection
	{
		private ArrayList list = new ArrayList();
		
		public MailboxCollection(){}

		/// <summary>
		/// Returns the index of the newly added mailbox.
		/// </summary>
		public int Add(Mailbox mailbox)
		{
			return list.Add(mailbox);
		}

		/// <summary>
		/// Null elements are stored as given, and a null array throws NullReferenceException.
		/// </summary>
		public void Add(Mailbox[] mailbox)
		{
			for(int i = 0; i < mailbox.Length; i++)
			{
				list.Add(mailbox[i]);
			}
		}

		/// <summary>
		/// Count is read once, so adding a collection to itself ends.
		/// </summary>
		public void Add(MailboxCollection collection)
		{
			for(int i = 0, count = collection.Count; i < count; i++)
			{
				list.Add(collection[i]);
			}
		}

		public void Insert(int index, Mailbox mailbox)
		{
			list.Insert(index, mailbox);
		}

		public  void Remove(Mailbox mailbox)
		{
			list.Remove(mailbox);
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

		public bool Contains(Mailbox mailbox)
		{
			// ArrayList.Contains compares with Equals, which IndexOf and Remove also use.
			return list.Contains(mailbox);
		}

		public int IndexOf(Mailbox mailbox)
		{
			return list.IndexOf(mailbox);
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
		/// The cast routes this call to the Array overload.
		/// </summary>
		public  void CopyTo(Mailbox[] array, int index)
		{
			((ICollection)(this)).CopyTo(array, index);
		}

		public  Mailbox[] ToArray()
		{
			// Resolving the type by its full name makes the result a Mailbox[] instead of
			// object[].
			return (Mailbox[])(list.ToArray(Type.GetType("Independentsoft.Exchange.Mailbox")));
		}

		public override string ToString()
		{
			return "Independentsoft.Exchange.MailboxCollection";
		}

		public  Mailbox this[int index]
		{
			get{return (Mailbox)(list[index]);}
			set{list[index] = value;}
		}

		public int Count
		{
			get{return list.Count;}
		}

		public int Capacity
		{
			get{return list.Capacity;}
			// A capacity below Count makes ArrayList throw ArgumentOutOfRangeException.
			set{list.Capacity = value;}
		}

		public bool IsSynchronized
		{
			get{return false;}
		}

		public object SyncRoot
		{
			get{return this;}
		}
	}
}
