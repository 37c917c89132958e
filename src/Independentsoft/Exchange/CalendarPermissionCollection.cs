/*
 * Keeps calendar permissions in insertion order inside an untyped ArrayList. It exposes typed add,
 * insert, remove, lookup and copy methods over that list, and these follow the ArrayList's own
 * index and capacity rules.
 */
using System;
using System.Collections;

namespace Independentsoft.Exchange
{
	public class CalendarPermissionCollection : ICollection
	{
		private ArrayList list = new ArrayList();

		public CalendarPermissionCollection()
		{}

		/// <summary>
		/// Returns the index at which the permission was stored; null is accepted and stored.
		/// </summary>
		public int Add(CalendarPermission permission)
		{
			return list.Add(permission);
		}

		public void Add(CalendarPermission[] permission)
		{
			for(int i = 0;i < permission.Length;i++)
			{
				list.Add(permission[i]);
			}
		}

		/// <summary>
		/// Appends the other collection's items in their current order, reading them through its
		/// indexer.
		/// </summary>
		public void Add(CalendarPermissionCollection collection)
		{
			for(int i = 0, count = collection.Count;i < count;i++)
			{
				list.Add(collection[i]);
			}
		}

		public void Insert(int index, CalendarPermission permission)
		{
			list.Insert(index, permission);
		}

		public void Remove(CalendarPermission permission)
		{
			list.Remove(permission);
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

		/// <summary>
		/// CalendarPermission defines no Equals of its own, so Contains, Remove and IndexOf match
		/// by reference, not by equal field values.
		/// </summary>
		public bool Contains(CalendarPermission permission)
		{
			return list.Contains(permission);
		}

		public int IndexOf(CalendarPermission permission)
		{
			return list.IndexOf(permission);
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

        public void CopyTo(CalendarPermission[] array, int index)
        {
            CopyTo((Array)array, index);
        }

        public CalendarPermission[] ToArray()
        {
            // Type.GetType finds the type from a name without an assembly because the type lives
            // in the calling assembly; the result is a new array, so changing it leaves the
            // collection unchanged.
            return (CalendarPermission[])list.ToArray(Type.GetType("Independentsoft.Exchange.CalendarPermission"));
        }

		public override string ToString()
		{
            return "Independentsoft.Exchange.CalendarPermissionCollection";
		}

		public CalendarPermission this[int index]
		{
			get
			{
				return (CalendarPermission)list[index];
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
		/// Reports that it is not synchronized; because SyncRoot is the collection itself, callers
		/// that need locking must lock on the collection.
		/// </summary>
		public bool IsSynchronized
		{
			get
			{
				return false;
			}
		}

		public Object SyncRoot
		{
			get
			{
				return this;
			}
		}
	}
}
