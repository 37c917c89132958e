/*
 * Wraps an ArrayList to give an indexable, growable list of UserSettingError objects. Each
 * operation passes straight to that list, so order, indexes and exceptions follow ArrayList rules.
 */
namespace Independentsoft.Exchange.Autodiscover
{
	using System;
	using System.Collections;

	public class UserSettingErrorCollection : ICollection
	{
		private ArrayList list = new ArrayList();

		public UserSettingErrorCollection()
		{
		}

		/// <summary>
		/// Returns the index the item landed at, equal to the Count before the call.
		/// </summary>
		public int Add(UserSettingError error)
		{
			return list.Add(error);
		}

		public void Add(UserSettingError[] error)
		{
			for (int i= 0; i < error.Length;i++ )
			{
				list.Add(error[i]);
			}
		}

		/// <summary>
		/// Reads the source by index, up to the Count it had at the start.
		/// </summary>
		public void Add(UserSettingErrorCollection collection)
		{
			for (int i= 0, count = collection.Count; i < count;i++)
			{
				list.Add(collection[i]);
			}
		}

		public void Insert(int index, UserSettingError error)
		{
			list.Insert(index, error);
		}

		/// <summary>
		/// UserSettingError does not override Equals, so Remove, Contains and IndexOf match by
		/// reference. Only the first match is removed.
		/// </summary>
		public void Remove(UserSettingError error)
		{
			list.Remove(error);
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

		public bool Contains(UserSettingError error)
		{
			return list.Contains(error);
		}

		public int IndexOf(UserSettingError error)
		{
			return list.IndexOf(error);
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
		public void CopyTo(UserSettingError[] array, int index)
		{
			((ICollection)this).CopyTo(array, index);
		}

		public UserSettingError[] ToArray()
		{
            // Type.GetType resolves the full name in this assembly, giving a UserSettingError[]
            // rather than object[].
            return (UserSettingError[])list.ToArray(Type.GetType("Independentsoft.Exchange.Autodiscover.UserSettingError"));
		}

		public override string ToString()
		{
			return "Independentsoft.Exchange.Autodiscover.UserSettingErrorCollection";
		}

		public UserSettingError this[int index]
		{
			get
			{
				return (UserSettingError)list[index];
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

		/// <summary>
		/// Setting Capacity below Count makes ArrayList throw.
		/// </summary>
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
		/// Callers that need locking lock on the collection itself; no operation here locks.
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
