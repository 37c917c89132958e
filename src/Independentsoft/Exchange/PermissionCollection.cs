/*
 * Typed list of Permission objects kept in a non-generic ArrayList. Indexing, adding, inserting,
 * removing, searching and copying all delegate to that list, and reads cast items back to
 * Permission. The collection reports itself as unsynchronized and returns itself as SyncRoot.
 */
using System;
using System.Collections;

namespace Independentsoft.Exchange
{
    public class PermissionCollection : ICollection, IEnumerable
    {
        private ArrayList list = new ArrayList();

        public PermissionCollection()
        {
        }

        /// <summary>
        /// Index errors surface as ArgumentOutOfRangeException from ArrayList. The setter accepts
        /// null.
        /// </summary>
        public Permission this[int index]
        {
            get
            {
                return (Permission)(list[index]);
            }
            set
            {
                list[index] = value;
            }
        }

        /// <summary>
        /// Returns the position of the appended item, for example 2 when the collection already
        /// held two permissions.
        /// </summary>
        public int Add(Permission permission)
        {
            return list.Add(permission);
        }

        /// <summary>
        /// Adds the elements in array order, nulls included.
        /// </summary>
        public void Add(Permission[] permission)
        {
            for (int i = 0; i < permission.Length; i++)
            {
                list.Add(permission[i]);
            }
        }

        /// <summary>
        /// Count is read once, so adding a collection to itself ends.
        /// </summary>
        public void Add(PermissionCollection collection)
        {
            // The same Permission objects end up in both collections; no copies are made.
            for (int i = 0, count = collection.Count; i < count; i++)
            {
                list.Add(collection[i]);
            }
        }

        public void Insert(int index, Permission permission)
        {
            list.Insert(index, permission);
        }

        /// <summary>
        /// Removes the first match only, and does nothing if there is none. Permission does not
        /// override Equals here, so items match by reference.
        /// </summary>
        public void Remove(Permission permission)
        {
            list.Remove(permission);
        }

        public void RemoveAt(int index)
        {
            list.RemoveAt(index);
        }

        /// <summary>
        /// ArrayList throws if index and count reach outside the list.
        /// </summary>
        public void RemoveRange(int index, int count)
        {
            list.RemoveRange(index, count);
        }

        public void Clear()
        {
            list.Clear();
        }

        public bool Contains(Permission permission)
        {
            return list.Contains(permission);
        }

        public int IndexOf(Permission permission)
        {
            // Returns -1 when the permission is not present.
            return list.IndexOf(permission);
        }

        /// <summary>
        /// Changing the collection while enumerating makes the ArrayList enumerator throw
        /// InvalidOperationException.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }

        public void TrimToSize()
        {
            // Reduces Capacity to the current Count.
            list.TrimToSize();
        }

        public void CopyTo(Array array, int index)
        {
            list.CopyTo(array, index);
        }

        /// <summary>
        /// Routes through the interface to the untyped CopyTo(Array, int), so both overloads behave
        /// alike.
        /// </summary>
        public void CopyTo(Permission[] array, int index)
        {
            ((ICollection)this).CopyTo(array, index);
        }

        public Permission[] ToArray()
        {
            // The element type is found by its full name, so the array created is a Permission[]
            // and the cast holds.
            return (Permission[])list.ToArray(Type.GetType("Independentsoft.Exchange.Permission"));
        }

        /// <summary>
        /// Returns a fixed type name and says nothing about the items.
        /// </summary>
        public override string ToString()
        {
            return "Independentsoft.Exchange.PermissionCollection";
        }

        public int Count
        {
            get
            {
                return list.Count;
            }
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException if set below Count.
        /// </summary>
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
