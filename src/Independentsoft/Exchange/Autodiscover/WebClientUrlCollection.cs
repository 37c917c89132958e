/*
 * Wraps an ArrayList to give an indexable, growable list of WebClientUrl objects. Each operation
 * passes straight to that list, so order, indexes and exceptions follow ArrayList rules.
 */
namespace Independentsoft.Exchange.Autodiscover
{
	using System;
	using System.Collections;

	public class WebClientUrlCollection : ICollection
	{
		private ArrayList list = new ArrayList();

		public WebClientUrlCollection()
		{
		}

		/// <summary>
		/// Returns the index the item landed at, equal to the Count before the call.
		/// </summary>
		public int Add(WebClientUrl url)
		{
			return list.Add(url);
		}

		public void Add(WebClientUrl[] url)
		{
			for (int i= 0; i < url.Length;i++ )
			{
				list.Add(url[i]);
			}
		}

		/// <summary>
		/// Reads the source by index, up to the Count it had at the start.
		/// </summary>
		public void Add(WebClientUrlCollection collection)
		{
			for (int i= 0, count = collection.Count; i < count;i++)
			{
				list.Add(collection[i]);
			}
		}

		public void Insert(int index, WebClientUrl url)
		{
			list.Insert(index, url);
		}

		/// <summary>
		/// WebClientUrl does not override Equals, so Remove, Contains and IndexOf match by
		/// reference. Only the first match is removed.
		/// </summary>
		public void Remove(WebClientUrl url)
		{
			list.Remove(url);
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

		public bool Contains(WebClientUrl url)
		{
			return list.Contains(url);
		}

		public int IndexOf(WebClientUrl url)
		{
			return list.IndexOf(url);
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
		public void CopyTo(WebClientUrl[] array, int index)
		{
			((ICollection)this).CopyTo(array, index);
		}

		public WebClientUrl[] ToArray()
		{
            // Type.GetType resolves the full name in this assembly, giving a WebClientUrl[] rather
            // than object[].
            return (WebClientUrl[])list.ToArray(Type.GetType("Independentsoft.Exchange.Autodiscover.WebClientUrl"));
		}

		public override string ToString()
		{
			return "Independentsoft.Exchange.Autodiscover.WebClientUrlCollection";
		}

		public WebClientUrl this[int index]
		{
			get
			{
				return (WebClientUrl)list[index];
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
