/*
 * Stores MailTipsResponse objects in a non-generic ArrayList, with typed methods that forward to
 * it. Every insertion path takes a MailTipsResponse, so the cast in the indexer's getter does not
 * fail.
 */
using System;
using System.Collections;

namespace Independentsoft.Exchange
{
    public class MailTipsResponseCollection : ICollection
	{
        private ArrayList list = new ArrayList();

        public MailTipsResponseCollection()
		{
            
		}

		/// <summary>
		/// Returns the index at which the item was stored, which equals the Count before the call.
		/// </summary>
		public int Add(MailTipsResponse response)
		{
            return list.Add(response);
		}

		public void Add(MailTipsResponse[] response)
		{
			for(int i = 0; i < response.Length; i++)
            {
                list.Add(response[i]);   
            }
		}

		public void Add(MailTipsResponseCollection collection)
		{
			// Count is captured once before the loop, so adding a collection to itself appends
			// only its original items. For example, with 3 items it ends with 6 instead of growing
			// forever.
			for(int i = 0, count = collection.Count; i < count; i++)
            {
                list.Add(collection[i]);
            }
		}
		
		public void Insert(int index, MailTipsResponse response)
		{
			list.Insert(index, response);
		}

		public void Remove(MailTipsResponse response)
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

        public bool Contains(MailTipsResponse response)
		{
			return list.Contains(response);
		}

        public int IndexOf(MailTipsResponse response)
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
        /// Goes through the ICollection interface, which maps to the public CopyTo(Array, int)
        /// above, so both overloads copy the same way.
        /// </summary>
        public void CopyTo(MailTipsResponse[] array, int index)
        {
            ((ICollection)this).CopyTo(array, index);
        }

        public MailTipsResponse[] ToArray()
		{
            // Produces a typed array by resolving the element type from its name. An empty
            // collection gives an empty array.
            return (MailTipsResponse[])list.ToArray(Type.GetType("Independentsoft.Exchange.MailTipsResponse"));
        }

        public override string ToString()
		{
            return "Independentsoft.Exchange.MailTipsResponseCollection";
        }

        public MailTipsResponse this[int index]
		{
			set
			{
				list[index] = value;
			}
            get
			{
				return (MailTipsResponse)list[index];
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
			set
			{
				list.Capacity = value;
			}
			get
			{
				return list.Capacity;
			}
		}

        /// <summary>
        /// Reports no synchronization. SyncRoot returns the collection itself as the object callers
        /// lock on when they synchronize access themselves.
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
    }
}
