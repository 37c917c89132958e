/*
 * Keeps SourceId values in order in a private ArrayList and offers typed add, insert, remove,
 * lookup, copy and indexer members over it. It also implements ICollection, so it can be
 * enumerated and copied as a plain collection. Apart from ToString, IsSynchronized and SyncRoot,
 * each member passes straight to the list, so ArrayList's rules on indexes, capacity and equality
 * apply unchanged. No locking is done anywhere.
 */
using System;
using System.Collections;

namespace Independentsoft.Exchange
{
    public class SourceIdCollection : ICollection
    {
        private ArrayList list = new ArrayList();

        public SourceIdCollection()
        {

        }

        /// <summary>
        /// Returns the zero-based index the item landed at, which equals Count before the call;
        /// null is accepted and stored.
        /// </summary>
        public int Add(SourceId sourceId)
        {
            return list.Add(sourceId);
        }

        /// <summary>
        /// Appends in array order; a null array throws as soon as its Length is read.
        /// </summary>
        public void Add(SourceId[] sourceId)
        {
            for (int i = 0; i < sourceId.Length; i++)
            {
                list.Add(sourceId[i]);
            }
        }

        /// <summary>
        /// Count is read once, so adding a collection to itself ends.
        /// </summary>
        public void Add(SourceIdCollection collection)
        {
            for (int i = 0, count = collection.Count; i < count; i++)
            {
                list.Add(collection[i]);
            }
        }

        public void Insert(int index, SourceId sourceId)
        {
            list.Insert(index, sourceId);
        }

        /// <summary>
        /// Removes only the first element that ArrayList equality matches; if nothing matches, the
        /// list is left unchanged.
        /// </summary>
        public void Remove(SourceId sourceId)
        {
            list.Remove(sourceId);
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

        public bool Contains(SourceId sourceId)
        {
            return list.Contains(sourceId);
        }

        public int IndexOf(SourceId sourceId)
        {
            return list.IndexOf(sourceId);
        }

        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }

        /// <summary>
        /// Shrinks Capacity to Count, e.g. 3 items held with a Capacity of 16 leaves a Capacity of
        /// 3.
        /// </summary>
        public void TrimToSize()
        {
            list.TrimToSize();
        }

        public void CopyTo(Array array, int index)
        {
            list.CopyTo(array, index);
        }

        public void CopyTo(SourceId[] array, int index)
        {
            CopyTo((Array)array, index);
        }

        /// <summary>
        /// Builds a new SourceId[] of Count length; replacing slots in that array does not change
        /// the collection.
        /// </summary>
        public SourceId[] ToArray()
        {
            return(SourceId[])list.ToArray(typeof(SourceId));
        }

        public override string ToString()
        {
            return "Independentsoft.Exchange.SourceIdCollection";
        }

        public SourceId this[int index]
        {
            get
            {
                return(SourceId)list[index];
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
        /// Setting a value below Count makes ArrayList throw ArgumentOutOfRangeException.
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

        /// <summary>
        /// Always false, and SyncRoot is the collection itself, so callers sharing it across
        /// threads have to lock on SyncRoot around every access themselves.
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
