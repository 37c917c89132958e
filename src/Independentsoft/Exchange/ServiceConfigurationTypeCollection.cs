/*
 * A typed, non-generic list of ServiceConfigurationType values that forwards every operation to a
 * private ArrayList and casts on the way out. Indexes, bounds errors and duplicates follow
 * ArrayList rules: Add appends and returns the new index, Remove drops the first equal entry, and
 * duplicates are allowed. The list reports itself as unsynchronized and uses the instance as
 * SyncRoot.
 */
using System;
using System.Collections;

namespace Independentsoft.Exchange
{
	public class ServiceConfigurationTypeCollection : ICollection
	{
		private ArrayList list = new ArrayList();

		public ServiceConfigurationTypeCollection()
		{
		}

		public int Add(ServiceConfigurationType type)
		{
			return list.Add(type);
		}

		public void Add(ServiceConfigurationType[] type)
		{
			for (int i = 0; i < type.Length; i++)
			{
				list.Add(type[i]);
			}
		}

		public void Add(ServiceConfigurationTypeCollection collection)
		{
			for (int i = 0, count = collection.Count; i < count; i++)
			{
				list.Add(collection[i]);
			}
		}

		public void Insert(int index, ServiceConfigurationType type)
		{
			list.Insert(index, type);
		}

		public void Remove(ServiceConfigurationType type)
		{
			list.Remove(type);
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

		public bool Contains(ServiceConfigurationType type)
		{
			return list.Contains(type);
		}

		public int IndexOf(ServiceConfigurationType type)
		{
			return list.IndexOf(type);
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
		/// The cast to ICollection routes the call to the Array overload above, which
		/// ArrayList.CopyTo fills starting at index.
		/// </summary>
		public void CopyTo(ServiceConfigurationType[] array, int index)
		{
			((ICollection)this).CopyTo(array, index);
		}

		public ServiceConfigurationType[] ToArray()
		{
			// Type.GetType resolves the full name in this assembly, so ArrayList builds a typed
			// array that the cast accepts. An empty list gives an empty array.
			return (ServiceConfigurationType[])list.ToArray(Type.GetType("Independentsoft.Exchange.ServiceConfigurationType"));
		}

		public override string ToString()
		{
			return "Independentsoft.Exchange.ServiceConfigurationTypeCollection";
		}

		public ServiceConfigurationType this[int index]
		{
			get { return (ServiceConfigurationType)list[index]; }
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
