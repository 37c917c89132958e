/*
 * Keeps Group objects in an untyped ArrayList and wraps its operations in Group-typed signatures,
 * so the list holds only Group references or null. It implements ICollection for enumeration and
 * copying. It reports itself as unsynchronized and returns itself as SyncRoot for callers that
 * lock.
 */
using System;
using System.Collections;

namespace Independentsoft.Exchange
{
	public class GroupCollection : ICollection
	{
		System.Collections.ArrayList list = new System.Collections.ArrayList();

		public GroupCollection()
		{
		}
		
		/// <summary>
		/// Returns the index the group was stored at, which equals Count before the call.
		/// </summary>
		public int Add(Group group)
		{
			return list.Add(group);
		}

		/// <summary>
		/// A null array throws when Length is read; null elements are added as null entries.
		/// </summary>
		public void Add(Group[] group)
		{
			for(int i=0; i < group.Length; i++)
			{
				list.Add(group[i]);
			}
		}

		public void Add(GroupCollection collection)
		{
			// Count is read once, so adding a collection to itself ends.
			for(int i=0, count=collection.Count; i < count; i++)
			{
				list.Add(collection[i]);
			}
		}

		public void Insert(int index, Group group)
		{
			list.Insert(index, group);
		}
		
		public void Remove(Group group)
		{
			// Removes only the first match. Group does not override Equals, so matching is by
			// reference.
			list.Remove(group);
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

		public bool Contains(Group group)
		{
			return list.Contains(group);
		}

		public int IndexOf(Group group)
		{
			// Returns -1 when that same group object is absent.
			return list.IndexOf(group);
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

		public void CopyTo(Group[] array, int index)
		{
			CopyTo((Array)array, index);
		}
	
		public Group[] ToArray()
		{
			// Type.GetType resolves this unqualified name because Group is defined in the same
			// assembly as this code. The result is a new Group[] in list order.
			return (Group[])list.ToArray(System.Type.GetType("Independentsoft.Exchange.Group"));
		}

		public override string ToString()
		{
			return "Independentsoft.Exchange.GroupCollection";
		}

		public Group this[int index]
		{
			get 
			{ 
				// The cast succeeds for every stored entry, since only Group values can be
				// inserted. An out-of-range index throws ArgumentOutOfRangeException.
				return (Group)list[index];
			}
			set 
			{ 
				list[index] = value;
			}
		}

		public int Count
		{
			get { return list.Count; }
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
			get { return false; }
		}

		public object SyncRoot
		{
			get { return this; }
		}
	}
}
