/*
 * Wraps an untyped ArrayList in a typed list of Task objects that also satisfies the non-generic
 * ICollection interface. Every member forwards straight to the private list, so order, duplicates,
 * nulls and index errors all follow ArrayList rules.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Independentsoft.Exchange
{
   public class TaskCollection : ICollection
	{
		/// <summary>
		/// The only storage, so Count, indexes and enumeration always reflect it directly.
		/// </summary>
		private ArrayList list = new ArrayList();

		public TaskCollection()
		{
		}

		public int Add(Task task)
		{
			return list.Add(task);
		}

		 
		public void Add(Task[] task)
		{
			for (int i = 0; i < task.Length; i++)
			{
				list.Add(task[i]);
			}
		}

		 
		public void Add(TaskCollection collection)
		{
			for (int i = 0, count = collection.Count; i < count; i++)
			{
				list.Add(collection[i]);
			}
		}

		public Task this[int index]
		{
			get
			{
				return (Task)list[index];
			}
			set
			{
				list[index] = (Task)value;
			}
		}

		 
		public void Insert(int index, Task task)
		{
            list.Insert(index, task);
		}

		 
		public void Remove(Task task)
		{
			list.Remove(task);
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
		/// Reports false because no locking is added; SyncRoot returns the wrapper itself for
		/// callers that lock from outside.
		/// </summary>
		public bool IsSynchronized
		{
			get
			{
				return false;
			}
		}

		public object SyncRoot
		{
			get
			{
				return this;
			}
		}

		 
		public void TrimToSize()
		{
			list.TrimToSize();
		}

		 
		public void Clear()
		{
			list.Clear();
		}

		 
		public void CopyTo(Array array, int index)
		{
            list.CopyTo(array, index);
		}
		
       
		/// <summary>
		/// Goes through the ICollection implementation above, which copies from the backing list
		/// into the array starting at the given index.
		/// </summary>
		public void CopyTo(Task[] array , int index)
		{
			((ICollection)this).CopyTo(array, index);
		}

		 
		public bool Contains(Task task)
		{
			return list.Contains(task);
		}

		 
		public int IndexOf(Task task)
		{
			return list.IndexOf(task);
		}

		 
		/// <summary>
		/// Passes the Task type by its full name so that the ArrayList builds a typed Task[] rather
		/// than an object[].
		/// </summary>
		public Task[] ToArray()
		{
			return (Task[])list.ToArray(Type.GetType("Independentsoft.Exchange.Task"));
		}

		 
		public IEnumerator GetEnumerator()
		{
			return list.GetEnumerator();
		}

		 
		public void RemoveAt(int index)
		{
			list.RemoveAt(index);
		}

		 
		public void RemoveRange(int index, int count)
		{
			list.RemoveRange(index, count);
		}

		public override string ToString()
		{
			return "Independentsoft.Exchange.TaskCollection";
		}
	}
}
