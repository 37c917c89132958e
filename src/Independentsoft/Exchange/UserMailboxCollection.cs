/*
 * Keeps UserMailbox items in a private ArrayList and exposes typed wrappers over it, so ordering,
 * null and duplicate handling and index checks all follow ArrayList. It implements ICollection but
 * does not synchronize access.
 */
using System;

namespace Independentsoft.Exchange
{
	public class UserMailboxCollection : System.Collections.ICollection
	{
		private System.Collections.ArrayList list = new System.Collections.ArrayList();		

		public UserMailboxCollection()
		{

		}

		public int Add(UserMailbox userMailbox)
		{
			return list.Add(userMailbox);
		}

		/// <summary>
		/// Adds the array's items at the end, first to last; passing null throws as soon as Length
		/// is read.
		/// </summary>
		public void Add(UserMailbox[] userMailbox)
		{
			for (int i = 0; i < userMailbox.Length; i++)
			{
				list.Add(userMailbox[i]);
			}
		}

		public void Add(UserMailboxCollection collection)
		{
			for (int i = 0, count = collection.Count; i < count; i++)
			{
				list.Add(collection[i]);
			}
		}

		public void Insert(int index, UserMailbox userMailbox)
		{
			list.Insert(index, userMailbox);
		}

		public void Remove(UserMailbox userMailbox)
		{
			list.Remove(userMailbox);
		}
        
		public void RemoveAt(int index)
		{
			list.RemoveAt(index);
		}

		/// <summary>
		/// Removes count items starting at index; a range that runs past the end throws
		/// ArgumentException.
		/// </summary>
		public void RemoveRange(int index, int count)
		{
			list.RemoveRange(index, count);
		}

		public void Clear()
		{
			list.Clear();
		}

		public bool Contains(UserMailbox userMailbox)
		{
			return list.Contains(userMailbox);
		}

		public int IndexOf(UserMailbox userMailbox)
		{
			return list.IndexOf(userMailbox);
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			return list.GetEnumerator();
		}

		public void TrimToSize()
		{
			list.TrimToSize();
		}									

		public void CopyTo(System.Array array, int index)
		{
			list.CopyTo(array, index);
		}

		/// <summary>
		/// Casts to Array and reuses the untyped overload, so the target needs room for Count items
		/// from index onward.
		/// </summary>
		public void CopyTo(UserMailbox[] array, int index)
		{
			CopyTo((System.Array)array, index);
		}

		/// <summary>
		/// Returns a new UserMailbox array, so changing the array doesn't change the collection.
		/// </summary>
		public UserMailbox[] ToArray()
		{
			return (UserMailbox[])list.ToArray(typeof(UserMailbox));
		}

		public override string ToString()
		{
			return "Independentsoft.Exchange.UserMailboxCollection";
		}

		public UserMailbox this[int index]  
		{
			get
			{
				return (UserMailbox)list[index];
			}
			set
			{
				list[index] = value; 
			}
		}

		public int Count
		{
			get{ return list.Count;}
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
			get{ return false;}
		}

		/// <summary>
		/// Returns the collection itself as the lock object for callers that coordinate across
		/// threads.
		/// </summary>
		public object SyncRoot
		{
			get{ return this;}
		}
	}
}
