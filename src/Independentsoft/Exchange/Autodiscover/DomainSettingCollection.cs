/*
 * An ICollection wrapper that keeps DomainSetting objects in an ArrayList and exposes typed Add,
 * Insert, Remove, indexer and ToArray members. Items keep insertion order, with nulls and
 * duplicates allowed. The indexer casts each stored object back to DomainSetting, which holds
 * because items only enter through typed members.
 */
using System;
using System.Collections;

namespace Independentsoft.Exchange.Autodiscover
{
	public class DomainSettingCollection : ICollection
	{
		private ArrayList list = new ArrayList();

		public DomainSettingCollection()
		{
		}

		public int Add(DomainSetting setting) 
		{
			return list.Add(setting);
		}

		public void Add(DomainSetting[] setting) 
		{ 
			for (int i = 0; i < setting.Length; i++)
			{
				list.Add(setting[i]);
			}
		}

		/// <summary>
		/// Count is captured before copying, so passing this collection to itself appends each
		/// existing item once; a null array or collection argument throws NullReferenceException.
		/// </summary>
		public void Add(DomainSettingCollection collection) 
		{
			for (int i = 0, count = collection.Count; i < count; i++)
			{
				list.Add(collection[i]);
			}
		}

		public void Insert(int index, DomainSetting setting)
		{
			list.Insert(index, setting);
		}

		public void Remove(DomainSetting setting)
		{
			list.Remove(setting);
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

		public bool Contains(DomainSetting setting)
		{
			return list.Contains(setting);
		}

		public int IndexOf(DomainSetting setting)
		{
			return list.IndexOf(setting);
		}

		public IEnumerator GetEnumerator() 
		{
			return (IEnumerator) list.GetEnumerator();
		}

		public void TrimToSize()
		{
			list.TrimToSize();
		}

		public void CopyTo(Array array, int index) 
		{
			list.CopyTo(array, index);
		}

		public void CopyTo(DomainSetting[] array, int index) 
		{
			CopyTo((Array) array, index);
		}

		public DomainSetting[] ToArray() 
		{ 
			// Resolves the element type by name at run time; Type.GetType returns null when the
			// name is not found in the calling assembly or the core library, and ToArray then
			// throws.
			return (DomainSetting[]) list.ToArray(Type.GetType("Independentsoft.Exchange.Autodiscover.DomainSetting"));
		}

		public override String ToString()
		{
			return "Independentsoft.Exchange.Autodiscover.DomainSettingCollection";
		}

		public DomainSetting this[int index] 
		{
			get 
			{
				return (DomainSetting) list[index];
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
		/// Setting Capacity below Count throws ArgumentOutOfRangeException; TrimToSize shrinks the
		/// capacity to Count.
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

		public object SyncRoot 
		{
			get 
			{
				return this;
			}
		}
	}
}
