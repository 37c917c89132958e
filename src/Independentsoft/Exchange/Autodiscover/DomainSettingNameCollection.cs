/*
 * Holds DomainSettingName values in order in an ArrayList and exposes typed members that forward
 * to it, so reads through the indexer and ToArray come back as DomainSettingName without casts at
 * the call site. Duplicates are kept, and nothing here checks or sorts the values.
 */
using System;
using System.Collections;

namespace Independentsoft.Exchange.Autodiscover
{
    public class DomainSettingNameCollection : ICollection
    {
        ArrayList list = new ArrayList();

        public DomainSettingNameCollection()
        {

        }

        /// <summary>
        /// Returns the zero-based index of the new entry, e.g. 2 when two entries were already
        /// present.
        /// </summary>
        public int Add(DomainSettingName name)
        {
            return list.Add(name);
        }

        public void Add(DomainSettingName[] name)
        {
            for (int i = 0; i < name.Length; i++)
            {
                list.Add(name[i]);
            }
        }  

        /// <summary>
        /// Reads the source's Count once and copies by index, appending entries in the
        /// source's order.
        /// </summary>
        public void Add(DomainSettingNameCollection collection)
        {
            for (int i = 0, count = collection.Count; i < count; i++)
            {
                list.Add(collection[i]);
            }
        }  

        public void Insert(int index, DomainSettingName name)
        {
            list.Insert(index, name);
        }

        public void Remove(DomainSettingName name)
        {
            list.Remove(name);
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

        /// <summary>
        /// Contains, IndexOf and Remove compare with Equals through the untyped list and act on the
        /// first match.
        /// </summary>
        public bool Contains(DomainSettingName name)
        {
            return list.Contains(name);
        }

        public int IndexOf(DomainSettingName name)
        {
            return list.IndexOf(name);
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

        public void CopyTo(DomainSettingName[] array, int index)
        {
            ((ICollection)this).CopyTo(array, index);
        }

        /// <summary>
        /// Builds a new typed array of Count length; later changes to the collection do not show in
        /// it.
        /// </summary>
        public DomainSettingName[] ToArray()
        {
            return (DomainSettingName[])list.ToArray(typeof(DomainSettingName));
        }

        public override string ToString()
        {
            return "Independentsoft.Exchange.Autodiscover.DomainSettingNameCollection";
        }

        public DomainSettingName this[int index]
        {
            get
            {
                return (DomainSettingName)list[index];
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
            get { return list.Capacity; }
            set { list.Capacity = value; }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        /// <summary>
        /// Returns the collection itself as the lock object, since IsSynchronized reports false.
        /// </summary>
        public object SyncRoot
        {
            get { return this; }
        }
    }
}
