/*
 * A typed, non-generic list of SmtpDomain objects backed by a private ArrayList, with casts on
 * every read. Duplicates and null entries are allowed, and out-of-range indexes throw as ArrayList
 * does. Remove and Contains compare entries by the equality SmtpDomain provides.
 */
using System;
using System.Collections;

namespace Independentsoft.Exchange
{
	public class SmtpDomainCollection : ICollection
	{
		private ArrayList list = new ArrayList();

		public SmtpDomainCollection()
		{
		}

		public int Add(SmtpDomain smtpDomain)
		{
			return list.Add(smtpDomain);
		}

		public void Add(SmtpDomain[] smtpDomain)
		{
			for (int i = 0; i < smtpDomain.Length; i++)
			{
				list.Add(smtpDomain[i]);
			}
		}

		public void Add(SmtpDomainCollection collection)
		{
			for (int i = 0, count = collection.Count; i < count; i++)
			{
				list.Add(collection[i]);
			}
		}

		public void Insert(int index, SmtpDomain smtpDomain)
		{
			list.Insert(index, smtpDomain);
		}

		public void Remove(SmtpDomain smtpDomain)
		{
			list.Remove(smtpDomain);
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

		public bool Contains(SmtpDomain smtpDomain)
		{
			return list.Contains(smtpDomain);
		}

		public int IndexOf(SmtpDomain smtpDomain)
		{
			return list.IndexOf(smtpDomain);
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

		/// <summary>
		/// Casting to ICollection sends the call to the Array overload, which copies into the array
		/// starting at index.
		/// </summary>
		public void CopyTo(SmtpDomain[] array, int index)
		{
			((ICollection)this).CopyTo(array, index);
		}

		public SmtpDomain[] ToArray()
		{
			// Type.GetType resolves the name in this assembly, so the array is created as
			// SmtpDomain[] and the cast succeeds.
			return (SmtpDomain[])list.ToArray(Type.GetType("Independentsoft.Exchange.SmtpDomain"));
		}

		public override string ToString()
		{
			return "Independentsoft.Exchange.SmtpDomainCollection";
		}

		public SmtpDomain this[int index]
		{
			get { return (SmtpDomain)list[index]; }
			set { list[index] = value; }
		}

		public int Count
		{
			get { return list.Count; }
		}

		public int Capacity
		{
			get { return list.Capacity; }
			set { list.Capacity = value; }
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
