/*
 * Wraps an ArrayList to give an indexable, growable list of UserSettingName values. Every
 * operation passes straight to that list, so order, indexes and exceptions follow ArrayList rules.
 */
namespace Independentsoft.Exchange.Autodiscover
{
	using System;
	using System.Collections;

	public class UserSettingNameCollection : ICollection
	{
		private ArrayList list = new ArrayList();

		public UserSettingNameCollection()
		{
		}

		/// <summary>
		/// Returns the index the value landed at, equal to the Count before the call.
		/// </summary>
		public int Add(UserSettingName name)
		{
			return list.Add(name);
		}

		public void Add(UserSettingName[] name)
		{
			for (int i= 0; i < name.Length;i++ )
			{
				list.Add(name[i]);
			}
		}

		/// <summary>
		/// Reads the source by index, up to the Count it had at the start.
		/// </summary>
		public void Add(UserSettingNameCollection collection)
		{
			for (int i= 0, count = collection.Count; i < count;i++)
			{
				list.Add(collection[i]);
			}
		}

		public void Insert(int index, UserSettingName name)
		{
			list.Insert(index, name);
		}

		/// <summary>
		/// Removes only the first equal value and ignores a missing one.
		/// </summary>
		public void Remove(UserSettingName name)
		{
			list.Remove(name);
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

		public bool Contains(UserSettingName name)
		{
			return list.Contains(name);
		}

		/// <summary>
		/// Returns -1 when the value is absent.
		/// </summary>
		public int IndexOf(UserSettingName name)
		{
			return list.IndexOf(name);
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
		/// Routes through the interface to CopyTo(Array, int) above.
		/// </summary>
		public void CopyTo(UserSettingName[] array, int index)
		{
			((ICollection)this).CopyTo(array, index);
		}

		public UserSettingName[] ToArray()
		{
            // Type.GetType resolves the full name in this assembly, so the result is a
            // UserSettingName[] rather than object[].
            return (UserSettingName[])list.ToArray(Type.GetType("Independentsoft.Exchange.Autodiscover.UserSettingName"));
		}

		public override string ToString()
		{
			return "Independentsoft.Exchange.Autodiscover.UserSettingNameCollection";
		}

		public UserSettingName this[int index]
		{
			get
			{
				return (UserSettingName)list[index];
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

		public bool IsSynchronized
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Callers that need locking lock on the collection itself; nothing here locks.
		/// </summary>
		public object SyncRoot
		{
			get
			{
				return this;
			}
		}
	}
}
