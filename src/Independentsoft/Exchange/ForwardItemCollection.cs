/*
 * Holds ForwardItem objects in an untyped ArrayList and exposes typed add, remove, lookup and copy
 * methods over it, so the casts happen here instead of at each caller. IsSynchronized is false and
 * SyncRoot is the collection itself, so callers who share an instance across threads must lock on
 * SyncRoot themselves.
 */
namespace Independentsoft.Exchange
{
	public class ForwardItemCollection : System.Collections.ICollection
	{
		private System.Collections.ArrayList list = new System.Collections.ArrayList();

		public ForwardItemCollection()
		{
		}

        /// <summary>
        /// Returns the index at which the item was added. Null is accepted and stored.
        /// </summary>
        public int Add(ForwardItem acceptItem)
		{
			return list.Add(acceptItem);
		}

        public void Add(ForwardItem[] acceptItem)
		{
			for(int i=0; i<acceptItem.Length; i++)
			{
				list.Add(acceptItem[i]);
			}
		}


        /// <summary>
        /// Items are appended one by one in the other collection's order. The items themselves are
        /// shared with that collection.
        /// </summary>
        public void Add(ForwardItemCollection collection)
		{
			for(int i=0, count=collection.Count; i<count; i++)
			{
				list.Add(collection[i]);
			}
		}

        public void Insert(int index, ForwardItem acceptItem)
		{
			list.Insert(index, acceptItem);
		}

        /// <summary>
        /// Removes only the first entry equal to the argument and does nothing if none is found.
        /// </summary>
        public void Remove(ForwardItem acceptItem)
		{
			list.Remove(acceptItem);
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

        public bool Contains(ForwardItem acceptItem)
		{
			return list.Contains(acceptItem);
		}

        public int IndexOf(ForwardItem acceptItem)
		{
			return list.IndexOf(acceptItem);
		}

        public ForwardItem this[int index]  // indexer
		{
			get { return (ForwardItem)list[index]; }
			set { list[index] = value; }
		}

        public System.Collections.IEnumerator GetEnumerator()
		{
			return list.GetEnumerator();
		}
        
		public void TrimToSize()
		{
			list.TrimToSize();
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

		public void CopyTo(System.Array array, int index)
		{
            list.CopyTo(array, index);
		}

        public void CopyTo(ForwardItem[] array, int index)
		{
			((System.Collections.ICollection)this).CopyTo(array, index);
		}

        public ForwardItem[] ToArray()
		{
            // ArrayList.ToArray copies the items into a new array of the element type found by
            // that name, which lets the cast to ForwardItem[] succeed. Later changes to the
            // collection do not affect the returned array.
            return (ForwardItem[])list.ToArray(System.Type.GetType("Independentsoft.Exchange.ForwardItem"));
		}

        public bool IsSynchronized
		{
			get { return false; }
		}

        public object SyncRoot
		{
			get { return this; }
		}

		public override string ToString()
		{
            return "Independentsoft.Exchange.ForwardItemCollection";
		}
	}
}
