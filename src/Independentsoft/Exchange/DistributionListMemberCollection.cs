using System;
using System.Collections;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a collection of <see cref="Independentsoft.Exchange.DistributionListMember"/> objects.
    /// </summary>
    public class DistributionListMemberCollection : ICollection
    {
        /// <summary>
        /// Every member forwards here, so range and argument errors are the ones ArrayList throws.
        /// </summary>
        private ArrayList list = new ArrayList();

        /// <summary>
        /// Creates a new instance of the DistributionListMemberCollection class that is empty.
        /// </summary>
        public DistributionListMemberCollection()
        {
        }

        /// <summary>
        /// Adds an <see cref="Independentsoft.Exchange.DistributionListMember"/> to the end of the DistributionListMemberCollection.
        /// </summary>
        /// <param name="member">The DistributionListMember to be added to the end of the DistributionListMemberCollection. The value can be null</param>
        /// <returns>The DistributionListMemberCollection index at which the value has been added.</returns>
        public int Add(DistributionListMember member)
        {
            return list.Add(member);
        }

        /// <summary>
        /// Adds the elements of an <see cref="Independentsoft.Exchange.DistributionListMember"/> array to the end of the DistributionListMemberCollection.
        /// </summary>
        /// <param name="member">The array whose elements should be added to the end of the DistributionListMemberCollection.</param>
        public void Add(DistributionListMember[] member)
        {
            // A null array throws; null entries are added.
            for (int i = 0; i < member.Length; i++)
            {
                list.Add(member[i]);
            }
        }

        /// <summary>
        /// Adds the elements of an <see cref="Independentsoft.Exchange.DistributionListMemberCollection"/> to the end of the DistributionListMemberCollection.
        /// </summary>
        /// <param name="collection">The DistributionListMemberCollection whose elements should be added to the end of the DistributionListMemberCollection.</param>
        public void Add(DistributionListMemberCollection collection)
        {
            // Count is read once, so adding a collection to itself ends.
            for (int i = 0, count = collection.Count; i < count; i++)
            {
                list.Add(collection[i]);
            }
        }

        /// <summary>
        /// Inserts a DistributionListMember into the DistributionListMemberCollection at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which member should be inserted.</param>
        /// <param name="member">The DistributionListMember to insert. The value can be null.</param>
        public void Insert(int index, DistributionListMember member)
        {
            // Valid indexes run from 0 to Count; Count appends.
            list.Insert(index, member);
        }

        /// <summary>
        /// Removes the first occurrence of a specific DistributionListMember from the DistributionListMemberCollection.
        /// </summary>
        /// <param name="member">The DistributionListMember to remove from the DistributionListMemberCollection. The value can be null.</param>
        public void Remove(DistributionListMember member)
        {
            // Removes the first match by Equals; nothing happens if there is none.
            list.Remove(member);
        }

        /// <summary>
        /// Removes the DistributionListMember at the specified index of the DistributionListMemberCollection.
        /// </summary>
        /// <param name="index">The zero-based index of the element to remove.</param>
        public void RemoveAt(int index)
        {
            list.RemoveAt(index);
        }

        /// <summary>
        /// Removes a range of elements from the DistributionListMemberCollection.
        /// </summary>
        /// <param name="index">The zero-based starting index of the range of elements to remove.</param>
        /// <param name="count">The number of elements to remove.</param>
        public void RemoveRange(int index, int count)
        {
            // The range must lie inside the list, or ArrayList throws.
            list.RemoveRange(index, count);
        }

        /// <summary>
        /// Removes all elements from the DistributionListMemberCollection.
        /// </summary>
        public void Clear()
        {
            list.Clear();
        }

        /// <summary>
        /// Determines whether a DistributionListMember is in the DistributionListMemberCollection.
        /// </summary>
        /// <param name="member">The DistributionListMember to locate in the DistributionListMemberCollection. The value can be null.</param>
        /// <returns>true if member was found in the DistributionListMemberCollection; otherwise, false.</returns>
        public bool Contains(DistributionListMember member)
        {
            return list.Contains(member);
        }

        /// <summary>
        /// Searches for the specified DistributionListMember and returns the zero-based index of the first occurrence within the entire DistributionListMemberCollection.
        /// </summary>
        /// <param name="member">The DistributionListMember to locate in the DistributionListMemberCollection. The value can be null.</param>
        /// <returns>The zero-based index of the first occurrence of member within the entire DistributionListMemberCollection,if found; otherwise, –1.</returns>
        public int IndexOf(DistributionListMember member)
        {
            return list.IndexOf(member);
        }

        /// <summary>
        /// Gets the IEnumerator for the DistributionListMemberCollection.
        /// </summary>
        /// <returns>IEnumerator for the DistributionListMemberCollection.</returns>
        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }

        /// <summary>
        /// Sets the capacity to the actual number of elements in the DistributionListMemberCollection.
        /// </summary>
        public void TrimToSize()
        {
            list.TrimToSize();
        }

        /// <summary>
        /// Copies the entire DistributionListMemberCollection to a compatible one-dimensional DistributionListMember object, starting at the specified index of the target array.
        /// </summary>
        /// <param name="array">The one-dimensional DistributionListMember object that is the destination of the elements copied from DistributionListMemberCollection.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        public void CopyTo(Array array, int index)
        {
            // The target array must have room from index on and a compatible element type.
            list.CopyTo(array, index);
        }

        /// <summary>
        /// Copies the entire DistributionListMemberCollection to a one-dimensional DistributionListMember array, starting at the specified index of the target array.
        /// </summary>
        /// <param name="array">The one-dimensional DistributionListMember array that is the destination of the elements copied from DistributionListMemberCollection.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        public void CopyTo(DistributionListMember[] array, int index)
        {
            CopyTo((Array)array, index);
        }

        /// <summary>
        /// Copies the DistributionListMemberCollection to a new DistributionListMember array.
        /// </summary>
        /// <returns>An array of DistributionListMember containing copies of the elements of the DistributionListMemberCollection.</returns>
        public DistributionListMember[] ToArray()
        {
            // Resolves the element type by its name through Type.GetType, which searches only the
            // calling assembly and mscorlib for a name without an assembly.
            return (DistributionListMember[])list.ToArray(Type.GetType("Independentsoft.Exchange.DistributionListMember"));
        }

        /// <summary>
        /// Gets a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            return "Independentsoft.Exchange.DistributionListMemberCollection";
        }

        /// <summary>
        /// Gets or sets the DistributionListMember at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the element to get or set.</param>
        /// <returns>The element at the specified index.</returns>
        public DistributionListMember this[int index]
        {
            // A null element is returned as null.
            get { return (DistributionListMember)list[index]; }
            set { list[index] = value; }
        }

        /// <summary>
        /// Gets the number of elements actually contained in the DistributionListMemberCollection.
        /// </summary>
        public int Count
        {
            get { return list.Count; }
        }

        /// <summary>
        /// Gets or sets the number of elements that the DistributionListMemberCollection can contain.
        /// </summary>
        public int Capacity
        {
            get { return list.Capacity; }
            // A capacity smaller than Count throws.
            set { list.Capacity = value; }
        }

        /// <summary>
        /// Gets a value indicating whether access to the DistributionListMemberCollection is synchronized.
        /// </summary>
        public bool IsSynchronized
        {
            // Access is never synchronized internally; lock on SyncRoot when sharing an instance.
            get { return false; }
        }

        /// <summary>
        /// Gets an object that can be used to synchronize access to the DistributionListMemberCollection.
        /// </summary>
        public object SyncRoot
        {
            get { return this; }
        }
    }
}
