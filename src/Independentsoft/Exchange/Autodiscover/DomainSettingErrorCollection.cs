/*
 * Keeps DomainSettingError objects in order in an untyped ArrayList and puts typed add, insert,
 * remove, search, copy and indexer members over it, so callers get DomainSettingError back without
 * casting. Every member forwards straight to the list, which accepts null entries and duplicates.
 */
using System;
using System.Collections;

namespace Independentsoft.Exchange.Autodiscover
{
    public class DomainSettingErrorCollection : ICollection
    {
        private ArrayList list = new ArrayList();

        public DomainSettingErrorCollection()
        {

        }

        /// <summary>
        /// Returns the index where the item landed, which equals the count before the call.
        /// </summary>
        public int Add(DomainSettingError error)
        {
            return list.Add(error);
        }

        /// <summary>
        /// Appends the elements one by one in array order; a null array throws when its Length is
        /// read.
        /// </summary>
        public void Add(DomainSettingError[] error)
        {
            for (int i = 0; i < error.Length; i++)
            {
                list.Add(error[i]);
            }
        }

        public void Add(DomainSettingErrorCollection collection)
        {
            for (int i = 0, count = collection.Count; i < count; i++)
            {
                list.Add(collection[i]);
            }
        }

        public void Insert(int index, DomainSettingError error)
        {
            list.Insert(index, error);
        }

        /// <summary>
        /// Removes only the first item that Equals the argument and does nothing if none matches.
        /// </summary>
        public void Remove(DomainSettingError error)
        {
            list.Remove(error);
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

        public bool Contains(DomainSettingError error)
        {
            return list.Contains(error);
        }

        public int IndexOf(DomainSettingError error)
        {
            return list.IndexOf(error);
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
        /// Goes through the ICollection view, which lands on CopyTo(Array, int) above, so both
        /// overloads share one path.
        /// </summary>
        public void CopyTo(DomainSettingError[] array, int index)
        {
            ((ICollection)this).CopyTo(array, index);
        }

        public DomainSettingError[] ToArray()
        {
            return (DomainSettingError[])list.ToArray(typeof(DomainSettingError));
        }

        public override string ToString()
        {
            return "Independentsoft.Exchange.Autodiscover.DomainSettingErrorCollection";
        }

        public DomainSettingError this[int index]
        {
            get
            {
                return (DomainSettingError)list[index];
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

        /// <summary>
        /// Setting a capacity below Count makes ArrayList throw ArgumentOutOfRangeException.
        /// </summary>
        public int Capacity
        {
            get { return list.Capacity; }
            set { list.Capacity = value; }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        /// <summary>
        /// Returns this collection itself. IsSynchronized is false, so callers sharing it across
        /// threads must lock on this object.
        /// </summary>
        public object SyncRoot
        {
            get { return this; }
        }
    }
}
