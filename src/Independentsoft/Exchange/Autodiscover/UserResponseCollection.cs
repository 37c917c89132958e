/*
 * Wraps a non-generic ArrayList to give an indexable, growable list of UserResponse objects. Every
 * operation passes straight to that list, so order, indexes and exceptions follow ArrayList rules.
 */
namespace Independentsoft.Exchange.Autodiscover
{
	using System;
	using System.Collections;

	public class UserResponseCollection : ICollection
	{
		private ArrayList list = new ArrayList();

		public UserResponseCollection()
		{
		}

		/// <summary>
		/// Returns the index the item landed at, which equals the Count before the call.
		/// </summary>
		public int Add(UserResponse response)
		{
			return list.Add(response);
		}

		/// <summary>
		/// Appends the array's items in their order; a null array throws when its Length is read.
		/// </summary>
		public void Add(UserResponse[] response)
		{
			for (int i= 0; i < response.Length;i++ )
			{
				list.Add(response[i]);
			}
		}

		public void Add(UserResponseCollection collection)
		{
			for (int i= 0, count = collection.Count; i < count;i++)
			{
				list.Add(collection[i]);
			}
		}

		public void Insert(int index, UserResponse response)
		{
			list.Insert(index, response);
		}

		/// <summary>
		/// Removes only the first match, and a missing item is ignored. UserResponse does not
		/// override Equals, so matching is by reference.
		/// </summary>
		public void Remove(UserResponse response)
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

		public bool Contains(UserResponse response)
		{
			return list.Contains(response);
		}

		public int IndexOf(UserResponse response)
		{
			return list.IndexOf(response);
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
		/// Routes through the interface to CopyTo(Array, int) above, which copies into the array
		/// starting at index.
		/// </summary>
		public void CopyTo(UserResponse[] array, int index)
		{
			((ICollection)this).CopyTo(array, index);
		}

		public UserResponse[] ToArray()
		{
            // Type.GetType resolves the full name in this assembly, so the result is a
            // UserResponse[] rather than object[].
            return (UserResponse[])list.ToArray(Type.GetType("Independentsoft.Exchange.Autodiscover.UserResponse"));
		}

		/// <summary>
		/// Returns the fixed type name, not the items.
		/// </summary>
		public override string ToString()
		{
			return "Independentsoft.Exchange.Autodiscover.UserResponseCollection";
		}

		public UserResponse this[int index]
		{
			get
			{
				return (UserResponse)list[index];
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
		/// Callers that need locking lock on the collection itself; nothing here locks, as
		/// IsSynchronized reports.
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
