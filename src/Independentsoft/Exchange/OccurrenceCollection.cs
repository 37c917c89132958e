using System;
using System.Collections;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// A collection that stores Occurrence objects. Represents a collection of occurrences of a recurring event.
    /// </summary>
    public class OccurrenceCollection : ICollection
    {
        /// <summary>
        /// Untyped storage; the typed methods below are the only guard that every element is an
        /// Occurrence, and the indexer cast fails if something else is stored through ICollection.
        /// </summary>
        private ArrayList list = new ArrayList();

        /// <summary>
        /// Initializes a new instance of the OccurrenceCollection class.
        /// </summary>
        public OccurrenceCollection()
        {
        }

        /// <summary>
        /// Adds occurrence to the collection.
        /// </summary>
        /// <param name="occurrence">occurrence to add.</param>
        /// <returns>A position into which the new element was inserted.</returns>
        public int Add(Occurrence occurrence)
        {
            return list.Add(occurrence);
        }

        /// <summary>
        /// Adds an array of occurrences to the end of the collection.
        /// </summary>
        /// <param name="occurrence">An array of occurrences which should be appended to the end of the collection list.</param>
        public void Add(Occurrence[] occurrence)
        {
            // A null array throws before anything is added; null entries are added as they are.
            for (int i = 0; i < occurrence.Length; i++)
            {
                list.Add(occurrence[i]);
            }
        }

        /// <summary>
        /// Adds another occurrence collection to the collection.
        /// </summary>
        /// <param name="collection">The OccurrenceCollection which should appended to the end of the collection.</param>
        public void Add(OccurrenceCollection collection)
        {
            // Count is read once, so adding a collection to itself ends.
            for (int i = 0, count = collection.Count; i < count; i++)
            {
                list.Add(collection[i]);
            }
        }

        /// <summary>
        /// Inserts an occurrence object into a specific position in the collection.
        /// </summary>
        /// <param name="index">The index where the occurrence should be inserted</param>
        /// <param name="occurrence">The occurrence which should be inserted.</param>
        public void Insert(int index, Occurrence occurrence)
        {
            // Index may equal Count to append; anything larger throws.
            list.Insert(index, occurrence);
        }

        /// <summary>
        /// Removes an occurrence object from the collection.
        /// </summary>
        /// <param name="occurrence">The occurrence which should be removed.</param>
        public void Remove(Occurrence occurrence)
        {
            // Removes only the first match found by Equals; does nothing if absent.
            list.Remove(occurrence);
        }

        /// <summary>
        /// Removes the element at the specified index of the collection.
        /// </summary>
        /// <param name="index">The zero-based index of the element that should be removed.</param>
        public void RemoveAt(int index)
        {
            list.RemoveAt(index);
        }

        /// <summary>
        /// Removes the range of elements which has specific positions starting with index and with a total of count elements from the collection.
        /// </summary>
        /// <param name="index">The index of where the range begins.</param>
        /// <param name="count">The number of elements which should be removed from the collection.</param>
        public void RemoveRange(int index, int count)
        {
            list.RemoveRange(index, count);
        }

        /// <summary>
        /// Removes all the occurrences from the collection.
        /// </summary>
        public void Clear()
        {
            list.Clear();
        }

        /// <summary>
        /// Determines whether the collection contains a specific occurrence object.
        /// </summary>
        /// <param name="occurrence">The occurrence object which should be checked.</param>
        /// <returns>true if the collection contains the occurrence; otherwise false.</returns>
        public bool Contains(Occurrence occurrence)
        {
            return list.Contains(occurrence);
        }

        /// <summary>
        /// Determines the index of a specific occurrence object in the collection.
        /// </summary>
        /// <param name="occurrence">The occurrence object which should be found.</param>
        /// <returns>index of the occurrence object; otherwise -1 if the collection does not contain such occurrence object.</returns>
        public int IndexOf(Occurrence occurrence)
        {
            return list.IndexOf(occurrence);
        }

        /// <summary>
        /// Retrieves the enumerator of the array list.
        /// </summary>
        /// <returns>The enumerator of the array list.</returns>
        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }

        /// <summary>
        /// Sets the capacity to the actual number of elements in the OccurrenceCollection object.
        /// </summary>
        public void TrimToSize()
        {
            list.TrimToSize();
        }

        /// <summary>
        /// Copies the items of the OccurrenceCollection object to an array.
        /// </summary>
        /// <param name="array">The one-dimensional Array that is the destination of the elements copied from the OccurrenceCollection object. The Array object must have zero-based indexing.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        public void CopyTo(Array array, int index)
        {
            // Throws if the target array is too small for all elements from index onward.
            list.CopyTo(array, index);
        }

        /// <summary>
        /// Copies the OccurrenceCollection object to an Occurrence array.
        /// </summary>
        /// <param name="array">The Occurrence array that is the destination of the elements copied from the OccurrenceCollection.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        public void CopyTo(Occurrence[] array, int index)
        {
            this.CopyTo((Array)array, index);
        }
        
        /// <summary>
        /// Copies the elements of the OccurrenceCollection object to a new Occurrence array.
        /// </summary>
        /// <returns>A new Occurrence array containing copies of the elements of the OccurrenceCollection.</returns>
        public Occurrence[] ToArray()
        {
            // The element type is looked up by name in the running assembly; the cast fails if
            // that lookup does not return the Occurrence type.
            return (Occurrence[])list.ToArray(Type.GetType("Independentsoft.Exchange.Occurrence"));
        }

        /// <summary>
        /// Returns a String that represents the occurrence collection.
        /// </summary>
        public override string ToString()
        {
            return "Independentsoft.Exchange.OccurrenceCollection";
        }

        /// <summary>
        /// Gets or sets an occurrence at a specific position.
        /// </summary>
        public Occurrence this [int index]
        {
            get { return (Occurrence)list[index]; }
            set { list[index] = value; }
        }

        /// <summary>
        /// Gets the number of occurrences contained in the collection.
        /// </summary>
        public int Count
        {
            get { return list.Count; }
        }

        /// <summary>
        /// Gets or sets the number of elements that the OccurrenceCollection can contain.
        /// </summary>
        public int Capacity
        {
            get { return list.Capacity; }
            set { list.Capacity = value; }
        }

        /// <summary>
        /// Gets a value indicating whether access to the collection is synchronized (thread-safe).
        /// </summary>
        public bool IsSynchronized
        {
            // No locking is done; callers sharing the collection across threads should lock on
            // SyncRoot.
            get { return false; }
        }

        /// <summary>
        /// Gets an object which can be used to synchronize the access to the collection.
        /// </summary>
        public object SyncRoot
        {
            get { return this; }
        }
    }
}
