using System.Collections;
using System;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// A collection of AttendeeConflict objects.
    /// </summary>    
    public class AttendeeConflictCollection : ICollection
    {
        /// <summary>
        /// The backing list is untyped; only the typed members keep non-AttendeeConflict objects
        /// out, and nulls are stored as given.
        /// </summary>
        private ArrayList list = new ArrayList();

        /// <summary>
        /// Initializes a new instance of the AttendeeConflictCollection class.
        /// </summary>	
        public AttendeeConflictCollection()
        {
        }

        /// <summary>
        /// Gets or sets an AttendeeConflict object at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the AttendeeConflict object to get or set. Index must be between zero (0) and the total number of elements contained within the collection minus one (1).</param>
        /// <returns>An AttendeeConflict object at the specified index.</returns>
        public AttendeeConflict this[int index]
        {
            get
            {
                // The cast can fail only if a non-AttendeeConflict value got into the list, which
                // these members do not allow.
                return(AttendeeConflict)list[index];
            }
            set
            {
                // Replaces an existing slot only; an index equal to Count throws rather than
                // appending.
                list[index] = value;
            }
        }

        /// <summary>
        /// Gets the number of elements contained within the AttendeeConflictCollection.
        /// </summary>
        /// <returns>The number of elements actually contained within the AttendeeConflictCollection.</returns>
        public int Count
        {
            get
            {
                return list.Count;
            }
        }

        /// <summary>
        /// Gets or sets the total number of elements the internal data structure can hold without resizing.
        /// </summary>  
        public int Capacity
        {
            get
            {
                return list.Capacity;
            }
            set
            {
                // A capacity below Count throws ArgumentOutOfRangeException, so existing entries
                // are never cut off.
                list.Capacity = value;
            }
        }

        /// <summary>
        /// Gets a bool value indicating whether access to the collection is synchronized (thread-safe)
        /// </summary>  
        public bool IsSynchronized
        {
            get
            {
                // Always false: no member here takes a lock, so concurrent writers must
                // synchronise on SyncRoot.
                return false;
            }
        }

        /// <summary>
        /// Gets the object for synchronizing access to the collection.
        /// </summary>  
        public object SyncRoot
        {
            get
            {
                // The instance is its own lock, so any outside lock on this object shares the same
                // monitor.
                return this;
            }
        }

        /// <summary>
        /// Add an object to the end of the AttendeeConflictCollection.
        /// </summary>
        /// <param name="attendeeConflict">An AttendeeConflict object to add.</param>
        /// <returns>The AttendeeConflictCollection index at which the value has been added.</returns>
        public int Add(AttendeeConflict attendeeConflict)
        {
            return list.Add(attendeeConflict);
        }

        /// <summary>
        /// Add an array of AttendeeConflict objects to the end of the AttendeeConflictCollection.
        /// </summary>
        /// <param name="attendeeConflict">An array of AttendeeConflict objects to add.</param>
        public void Add(AttendeeConflict[] attendeeConflict)
        {
            // A null array throws before anything is added, while null entries inside it are
            // appended unchanged.
            for (int i = 0; i < attendeeConflict.Length; i++)
            {
                list.Add(attendeeConflict[i]);
            }
        }

        /// <summary>
        /// Adds the elements of an AttendeeConflictCollection to the end of this AttendeeConflictCollection.
        /// </summary>
        /// <param name="collection">The AttendeeConflictCollection whose elements should be added to the end of this AttendeeConflictCollection.</param>
        public void Add(AttendeeConflictCollection collection)
        {
            // Count is read once, so adding a collection to itself ends.
            for (int i = 0, count = collection.Count; i < count; i++)
            {
                list.Add(collection[i]);
            }
        }

        /// <summary>
        /// Inserts an AttendeeConflict object into this AttendeeConflictCollection at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which value should be inserted.</param>
        /// <param name="attendeeConflict">A AttendeeConflict object.</param>
        public void Insert(int index, AttendeeConflict attendeeConflict)
        {
            list.Insert(index, attendeeConflict);
        }

        /// <summary>
        /// Removes the first occurrence of a specific AttendeeConflict object from this AttendeeConflictCollection.
        /// </summary>
        /// <param name="attendeeConflict">The AttendeeConflict object to remove from the AttendeeConflictCollection.</param>
        public void Remove(AttendeeConflict attendeeConflict)
        {
            // Only the first Equals match goes; removing an absent item does nothing and raises no
            // error.
            list.Remove(attendeeConflict);
        }

        /// <summary>
        /// Removes the AttendeeConflict object at the specified index of this AttendeeConflictCollection.
        /// </summary>
        /// <param name="index">Zero-based index of the AttendeeConflict object to be removed.</param>
        public void RemoveAt(int index)
        {
            list.RemoveAt(index);
        }

        /// <summary>
        /// Removes a range of elements from this AttendeeConflictCollection.
        /// </summary>
        /// <param name="index">Zero-based starting index of the range of elements to remove.</param>
        /// <param name="count">The number of elements to remove.</param>
        public void RemoveRange(int index, int count)
        {
            // The whole range must lie within Count, or nothing is removed and an exception is
            // thrown.
            list.RemoveRange(index, count);
        }

        /// <summary>
        /// Removes all AttendeeConflict objects from this AttendeeConflictCollection.
        /// </summary>
        public void Clear()
        {
            list.Clear();
        }

        /// <summary>
        /// Determines whether a AttendeeConflict object is in the AttendeeConflictCollection.
        /// </summary>
        /// <param name="attendeeConflict">The AttendeeConflict object to locate in the AttendeeConflictCollection.</param>
        /// <returns>true if AttendeeConflict object is found in the AttendeeConflictCollection; otherwise, false.</returns>
        public bool Contains(AttendeeConflict attendeeConflict)
        {
            return list.Contains(attendeeConflict);
        }

        /// <summary>
        /// Searches for the specified AttendeeConflict object and returns the zero-based index of the first occurrence .    
        /// </summary>
        /// <param name="attendeeConflict">The AttendeeConflict object to locate in the AttendeeConflictCollection.</param>
        /// <returns>The zero-based index of the first occurrence of AttendeeConflict object in the entire AttendeeConflictCollection.</returns>
        public int IndexOf(AttendeeConflict attendeeConflict)
        {
            return list.IndexOf(attendeeConflict);
        }

        /// <summary>
        /// Returns an enumerator that can iterate through the AttendeeConflictCollection.
        /// </summary>
        /// <returns>An IEnumerator for the entire AttendeeConflictCollection.</returns>
        public IEnumerator GetEnumerator()
        {
            // Changing the collection during enumeration makes the next MoveNext throw
            // InvalidOperationException.
            return list.GetEnumerator();
        }

        /// <summary>
        /// Sets the capacity to the actual number of elements in the AttendeeConflictCollection.
        /// </summary>
        public void TrimToSize()
        {
            list.TrimToSize();
        }

        /// <summary>
        /// Copies the entire AttendeeConflictCollection to a compatible one-dimensional System.Array, starting at the specified index of the target array.
        /// </summary>
        /// <param name="array">The one-dimensional System.Array that is the destination of the elements copied from AttendeeConflictCollection. The System.Array must have zero-based indexing.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        public void CopyTo(Array array, int index)
        {
            // The destination needs Count free slots from index and an element type that
            // AttendeeConflict can be stored into.
            list.CopyTo(array, index);
        }

        /// <summary>
        /// Copies the entire AttendeeConflictCollection to a compatible one-dimensional AttendeeConflict array, starting at the specified index of the target array.
        /// </summary>
        /// <param name="array">The one-dimensional AttendeeConflict that is the destination of the elements copied from AttendeeConflict. The array must have zero-based indexing.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        public void CopyTo(AttendeeConflict[] array, int index)
        {
            ((ICollection)this).CopyTo(array, index);
        }

        /// <summary>
        /// Copies the AttendeeConflictCollection to a new AttendeeConflict array.
        /// </summary>
        /// <returns>An array of type AttendeeConflict containing copies of the elements of the AttendeeConflictCollection.</returns>
        public AttendeeConflict[] ToArray()
        {
            // The returned array is a fresh copy of the references; edits to it do not reach this
            // collection.
            return (AttendeeConflict[])list.ToArray(typeof(AttendeeConflict));
        }

        /// <summary>
        /// Returns a human-readable string that represents collection of AttendeeConflict objects.
        /// </summary>
        /// <returns>A human-readable string that represents collection of AttendeeConflict objects.</returns>
        public override String ToString()
        {
            // Gives the type name only, never the number of items or their contents.
            return "Independentsoft.Exchange.AttendeeConflictCollection";
        }
    }
}
