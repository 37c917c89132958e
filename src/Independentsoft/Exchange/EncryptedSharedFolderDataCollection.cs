/*
 * Typed wrapper over a private ArrayList of EncryptedSharedFolderData items that implements the
 * non-generic ICollection. Each method forwards to the list and casts on the way out, so ordering,
 * index checks and exceptions are those of ArrayList.
 */
using System;
using System.Collections;

namespace Independentsoft.Exchange
{
    public class EncryptedSharedFolderDataCollection : ICollection
    {
        #region Member Variables

        private ArrayList list = new ArrayList();

        #endregion

        public EncryptedSharedFolderDataCollection()
        {
        }

        /// <summary>
        /// Returns the index the item was stored at; null is accepted and stored like any other
        /// item.
        /// </summary>
        public int Add(EncryptedSharedFolderData data)
        {
            return list.Add(data);
        }

        public void Add(EncryptedSharedFolderData[] data)
        {
            // Items are appended one at a time in array order.
            for (int i = 0; i < data.Length; i++)
            {
                list.Add(data[i]);
            }
        }

        /// <summary>
        /// Count is read once, so adding a collection to itself ends.
        /// </summary>
        public void Add(EncryptedSharedFolderDataCollection collection)
        {
            for (int i = 0, count = collection.Count; i < count; i++)
            {
                list.Add(collection[i]);
            }
        }

        public void Insert(int index, EncryptedSharedFolderData data)
        {
            list.Insert(index, data);
        }

        /// <summary>
        /// Contains, IndexOf and Remove match through Equals, which EncryptedSharedFolderData does
        /// not override, so they compare references. Remove drops only the first match and does
        /// nothing when the item is absent.
        /// </summary>
        public void Remove(EncryptedSharedFolderData data)
        {
            list.Remove(data);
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

        public bool Contains(EncryptedSharedFolderData data)
        {
            return list.Contains(data);
        }

        public int IndexOf(EncryptedSharedFolderData data)
        {
            return list.IndexOf(data);
        }

        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }

        public void TrimToSize()
        {
            list.TrimToSize();
        }

        public override String ToString()
        {
            return "Independentsoft.Exchange.EncryptedSharedFolderDataCollection";
        }

        #region Default Implementation
        public void CopyTo(System.Array array, int index)
        {
            list.CopyTo(array, index);
        }

        /// <summary>
        /// Casting to ICollection reaches the public CopyTo(Array, int), so the copy into the typed
        /// array is done by ArrayList.CopyTo.
        /// </summary>
        public void CopyTo(EncryptedSharedFolderData[] array, int index)
        {
            ((ICollection)this).CopyTo(array, index);
        }

        public EncryptedSharedFolderData[] ToArray()
        {
            // Type.GetType with an unqualified name searches the calling assembly, where this type
            // lives. ToArray then builds an array of that element type, so the cast to the typed
            // array succeeds.
            return (EncryptedSharedFolderData[])list.ToArray(Type.GetType("Independentsoft.Exchange.EncryptedSharedFolderData"));
        }

        public EncryptedSharedFolderData this[int index]
        {
            get
            {
                return (EncryptedSharedFolderData)list[index];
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
                // Reports no built-in locking; SyncRoot hands out this instance as the lock object
                // for callers that must serialize access.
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

        #endregion
    }
}
