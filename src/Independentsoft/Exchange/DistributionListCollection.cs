using System;
using System.Collections;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a collection of <see cref="Independentsoft.Exchange.DistributionList"/> objects.
    /// </summary>
    public class DistributionListCollection : ICollection
    {
        /// <summary>
        /// All members forward to this list, so bounds and argument checks are the ones ArrayList
        /// makes.
        /// </summary>
        private ArrayList list = new ArrayList();

        /// <summary>
        /// Creates a new instance of the DistributionListCollection class that is empty.
        /// </summary>
        public DistributionListCollection()
        {
        }

        /// <summary>
        /// Adds an <see cref="Independentsoft.Exchange.DistributionList"/> to the end of the DistributionListCollection.
        /// </summary>
        /// <param name="distributionList">The DistributionList to be added to the end of the DistributionListCollection. The value can be null</param>
        /// <returns>The DistributionListCollection index at which the value has been added.</returns>
        public int Add(DistributionList distributionList)
        {
            return list.Add(distributionList);
        }

        /// <summary>
        /// Adds the elements of an <see cref="Independentsoft.Exchange.DistributionList"/> array to the end of the DistributionListCollection.
        /// </summary>
        /// <param name="distributionList">The array whose elements should be added to the end of the DistributionListCollection.</param>
        public void Add(DistributionList[] distributionList)
        {
            // A null array throws NullReferenceException; null elements in it are added as they
            // are.
            for (int i = 0; i < distributionList.Length; i++)
            {
                list.Add(distributionList[i]);
            }
        }

        /// <summary>
        /// Adds the elements of an <see cref="Independentsoft.Exchange.DistributionListCollection"/> to the end of the DistributionListCollection.
        /// </summary>
        /// <param name="collection">The DistributionListCollection whose elements should be added to the end of the DistributionListCollection.</param>
        public void Add(DistributionListCollection collection)
        {
            // Count is read once, so adding a collection to itself copies its current elements once.
            int count = collection.Count;
            for (int i = 0; i < count; i++)
            {
                list.Add(collection[i]);
            }
        }

        /// <summary>
        /// Inserts a DistributionList into the DistributionListCollection at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which distributionList should be inserted.</param>
        /// <param name="distributionList">The DistributionList to insert. The value can be null.</param>
        public void Insert(int index, DistributionList distributionList)
        {
            // index may equal Count, which appends; anything outside 0..Count throws
            // ArgumentOutOfRangeException.
            list.Insert(index, distributionList);
        }

        /// <summary>
        /// Removes the first occurrence of a specific DistributionList from the DistributionListCollection.
        /// </summary>
        /// <param name="distributionList">The DistributionList to remove from the DistributionListCollection. The value can be null.</param>
        public void Remove(DistributionList distributionList)
        {
            // Removes only the first match and does nothing when none is found.
            list.Remove(distributionList);
        }

        /// <summary>
        /// Removes the DistributionList at the specified index of the DistributionListCollection.
        /// </summary>
        /// <param name="index">The zero-based index of the element to remove.</param>
        public void RemoveAt(int index)
        {
            list.RemoveAt(index);
        }

        /// <summary>
        /// Removes a range of elements from the DistributionListCollection.
        /// </summary>
        /// <param name="index">The zero-based starting index of the range of elements to remove.</param>
        /// <param name="count">The number of elements to remove.</param>
        public void RemoveRange(int index, int count)
        {
            // index and count must describe a range inside the list, or ArgumentException or
            // ArgumentOutOfRangeException is thrown.
            list.RemoveRange(index, count);
        }

        /// <summary>
        /// Removes all elements from the DistributionListCollection.
        /// </summary>
        public void Clear()
        {
            list.Clear();
        }

        /// <summary>
        /// Determines whether a DistributionList is in the DistributionListCollection.
        /// </summary>
        /// <param name="distributionList">The DistributionList to locate in the DistributionListCollection. The value can be null.</param>
        /// <returns>true if distributionList was found in the DistributionListCollection; otherwise, false.</returns>
        public bool Contains(DistributionList distributionList)
        {
            return list.Contains(distributionList);
        }

        /// <summary>
        /// Searches for the specified DistributionList and returns the zero-based index of the first occurrence within the entire DistributionListCollection.
        /// </summary>
        /// <param name="distributionList">The DistributionList to locate in the DistributionListCollection. The value can be null.</param>
        /// <returns>The zero-based index of the first occurrence of distributionList within the entire DistributionListCollection,if found; otherwise, –1.</returns>
        public int IndexOf(DistributionList distributionList)
        {
            return list.IndexOf(distributionList);
        }

        /// <summary>
        /// Gets the IEnumerator for the DistributionListCollection.
        /// </summary>
        /// <returns>IEnumerator for the DistributionListCollection.</returns>
        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }

        /// <summary>
        /// Sets the capacity to the actual number of elements in the DistributionListCollection.
        /// </summary>
        public void TrimToSize()
        {
            list.TrimToSize();
        }

        /// <summary>
        /// Copies the entire DistributionListCollection to a compatible one-dimensional DistributionList object, starting at the specified index of the target array.
        /// </summary>
        /// <param name="array">The one-dimensional DistributionList object that is the destination of the elements copied from DistributionListCollection.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        public void CopyTo(Array array, int index)
        {
            // The target must be large enough from index onward and have an element type the items
            // can be stored as, or ArrayList throws.
            list.CopyTo(array, index);
        }

        /// <summary>
        /// Copies the entire DistributionListCollection to a one-dimensional DistributionList array, starting at the specified index of the target array.
        /// </summary>
        /// <param name="array">The one-dimensional DistributionList array that is the destination of the elements copied from DistributionListCollection.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        public void CopyTo(DistributionList[] array, int index)
        {
            CopyTo((Array)array, index);
        }

        /// <summary>
        /// Copies the DistributionListCollection to a new DistributionList array.
        /// </summary>
        /// <returns>An array of DistributionList containing copies of the elements of the DistributionListCollection.</returns>
        public DistributionList[] ToArray()
        {
            // Type.GetType with a bare type name searches only the calling assembly and mscorlib,
            // so this resolves when DistributionList lives in this assembly.
            return (DistributionList[])list.ToArray(Type.GetType("Independentsoft.Exchange.DistributionList"));
        }

        /// <summary>
        /// Gets a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            return "Independentsoft.Exchange.DistributionListCollection";
        }

        /// <summary>
        /// Gets or sets the DistributionList at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the element to get or set.</param>
        /// <returns>The element at the specified index.</returns>
        public DistributionList this[int index]
        {
            // The cast passes null through; only a non-DistributionList object could fail it, and
            // the typed Add and setter do not allow one.
            get { return (DistributionList)list[index]; }
            set { list[index] = value; }
        }

        /// <summary>
        /// Gets the number of elements actually contained in the DistributionListCollection.
        /// </summary>
        public int Count
        {
            get { return list.Count; }
        }

        /// <summary>
        /// Gets or sets the number of elements that the DistributionListCollection can contain.
        /// </summary>
        public int Capacity
        {
            get { return list.Capacity; }
            // Setting a capacity below Count throws ArgumentOutOfRangeException.
            set { list.Capacity = value; }
        }

        /// <summary>
        /// Gets a value indicating whether access to the DistributionListCollection is synchronized.
        /// </summary>
        public bool IsSynchronized
        {
            // No locking is done here; callers that share an instance across threads must lock
            // SyncRoot themselves.
            get { return false; }
        }

        /// <summary>
        /// Gets an object that can be used to synchronize access to the DistributionListCollection.
        /// </summary>
        public object SyncRoot
        {
            get { return this; }
        }
    }
}
