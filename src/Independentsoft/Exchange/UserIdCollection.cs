/*
 * Holds UserId objects in an ArrayList behind a typed API; every member forwards to that list, and
 * the indexer casts results back to UserId. It accepts nulls and repeated items, and no member
 * takes a lock.
 */
using System;

namespace Independentsoft.Exchange
{
	public class UserIdCollection : System.Collections.ICollection
	{
		private System.Collections.ArrayList list = new System.Collections.ArrayList();		

		public UserIdCollection()
		{
			
		}

		/// <summary>
		/// Returns the index given to the new item, which equals the Count before the call.
		/// </summary>
		public int Add(UserId userId)
		{
			return list.Add(userId);
		}

		public void Add(UserId[] userId)
		{
			for (int i = 0; i < userId.Length; i++)
			{
				list.Add(userId[i]);
			}
		}

		/// <summary>
		/// Appends the other collection's items in order, reading each one through its indexer.
		/// </summary>
		public void Add(UserIdCollection collection)
		{
			for (int i = 0, count = collection.Count; i < count; i++)
			{
				list.Add(collection[i]);
			}
		}

		public void Insert(int index, UserId userId)
		{
			list.Insert(index, userId);
		}

		/// <summary>
		/// Matches by Equals, removes only the first hit and ignores items that are not present.
		/// </summary>
		public void Remove(UserId userId)
		{
			list.Remove(userId);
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

		public bool Contains(UserId userId)
		{
			return list.Contains(userId);
		}

		public int IndexOf(UserId userId)
		{
			return list.IndexOf(userId);
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			return list.GetEnumerator();
		}

		/// <summary>
		/// Shrinks Capacity down to Count.
		/// </summary>
		public void TrimToSize()
		{
			list.TrimToSize();
		}									

		public void CopyTo(System.Array array, int index)
		{
			list.CopyTo(array, index);
		}

		public void CopyTo(UserId[] array, int index)
		{
			CopyTo((System.Array)array, index);
		}

		public UserId[] ToArray()
		{
			return (UserId[])list.ToArray(typeof(UserId));
		}

		public override string ToString()
		{
			return "Independentsoft.Exchange.UserIdCollection";
		}

		/// <summary>
		/// Indexes outside 0 to Count-1 throw ArgumentOutOfRangeException for both get and set.
		/// </summary>
		public UserId this[int index]  
		{
			get
			{
				return (UserId)list[index];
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

		public object SyncRoot
		{
			get{ return this;}
		}
	}
}
