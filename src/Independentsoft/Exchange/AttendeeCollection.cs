using System.Collections;
using System;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// A collection of Attendee objects.
    /// </summary>    
    public class AttendeeCollection : ICollection
    {
        /// <summary>
        /// The backing list is untyped, so type safety rests only on the typed Add, Insert and
        /// indexer members; a null entry is accepted and stored like any other.
        /// </summary>
        private ArrayList list = new ArrayList();
        
        /// <summary>
        /// Initializes a new instance of the AttendeeCollection class.
        /// </summary>	
        public AttendeeCollection()
        {
        }
        

        /// <summary>
        /// Gets or sets an Attendee object at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the Attendee object to get or set. Index must be between zero (0) and the total number of elements contained within the collection minus one (1).</param>
        /// <returns>An Attendee object at the specified index.</returns>
        public Attendee this[int index]
        {
            get
            {
                // The cast fails with InvalidCastException only if something other than an
                // Attendee reached the list, which the public members here do not allow.
                return (Attendee)list[index];
            }
            set
            {
                // Setting requires an existing index; it replaces and never appends, so index
                // equal to Count throws ArgumentOutOfRangeException.
                list[index] = value;
            }
        }

        /// <summary>
        /// Gets the number of elements contained within the AttendeeCollection.
        /// </summary>
        /// <returns>The number of elements actually contained within the AttendeeCollection.</returns>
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
                // Setting a capacity below Count throws ArgumentOutOfRangeException from
                // ArrayList; existing elements are never dropped.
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
                // No locking is done, so callers sharing one instance across threads must lock on
                // SyncRoot themselves.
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
                // The collection itself is the lock object, so outside code locking on the
                // instance contends with anyone using SyncRoot.
                return this;
            }
        }

        /// <summary>
        /// Add an object to the end of the AttendeeCollection.
        /// </summary>
        /// <param name="attendee">An Attendee object to add.</param>
        /// <returns>The AttendeeCollection index at which the value has been added.</returns>
        public int Add(Attendee attendee)
        {
            return list.Add(attendee);
        }

        /// <summary>
        /// Add an array of Attendee objects to the end of the AttendeeCollection.
        /// </summary>
        /// <param name="attendee">An array of Attendee objects to add.</param>
        public void Add(Attendee[] attendee)
        {
            // A null array throws NullReferenceException before anything is added; null elements
            // inside the array are added as they are.
            for (int i = 0; i < attendee.Length; i++)
            {
                list.Add(attendee[i]);
            }            
        }

        /// <summary>
        /// Adds the elements of an AttendeeCollection to the end of this AttendeeCollection.
        /// </summary>
        /// <param name="collection">The AttendeeCollection whose elements should be added to the end of this AttendeeCollection.</param>
        public void Add(AttendeeCollection collection)
        {
            // Count is read once, so adding a collection to itself ends.
            for (int i = 0, count = collection.Count; i < count; i++)
            {
                list.Add(collection[i]);
            }
        }

        /// <summary>
        /// Inserts an Attendee object into this AttendeeCollection at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which value should be inserted.</param>
        /// <param name="attendee">A Attendee object.</param>
        public void Insert(int index, Attendee attendee)
        {
            list.Insert(index, attendee);
        }

        /// <summary>
        /// Removes the first occurrence of a specific Attendee object from this AttendeeCollection.
        /// </summary>
        /// <param name="attendee">The Attendee object to remove from the AttendeeCollection.</param>
        public void Remove(Attendee attendee)
        {
            // Equality is by Equals, and only the first match is removed; a missing item is
            // silently ignored.
            list.Remove(attendee);
        }

        /// <summary>
        /// Removes the Attendee object at the specified index of this AttendeeCollection.
        /// </summary>
        /// <param name="index">Zero-based index of the Attendee object to be removed.</param>
        public void RemoveAt(int index)
        {
            list.RemoveAt(index);
        }        

        /// <summary>
        /// Removes a range of elements from this AttendeeCollection.
        /// </summary>
        /// <param name="index">Zero-based starting index of the range of elements to remove.</param>
        /// <param name="count">The number of elements to remove.</param>
        public void RemoveRange(int index, int count)
        {
            // Throws if index plus count runs past Count, and then nothing is removed.
            list.RemoveRange(index, count);
        }

        /// <summary>
        /// Removes all Attendee objects from this AttendeeCollection.
        /// </summary>
        public void Clear()
        {
            list.Clear();
        }

        /// <summary>
        /// Determines whether a Attendee object is in the AttendeeCollection.
        /// </summary>
        /// <param name="attendee">The Attendee object to locate in the AttendeeCollection.</param>
        /// <returns>true if Attendee object is found in the AttendeeCollection; otherwise, false.</returns>
        public bool Contains(Attendee attendee)
        {
            return list.Contains(attendee);
        }

        /// <summary>
        /// Searches for the specified Attendee object and returns the zero-based index of the first occurrence .    
        /// </summary>
        /// <param name="attendee">The Attendee object to locate in the AttendeeCollection.</param>
        /// <returns>The zero-based index of the first occurrence of Attendee object in the entire AttendeeCollection.</returns>
        public int IndexOf(Attendee attendee)
        {
            return list.IndexOf(attendee);
        }

        /// <summary>
        /// Returns an enumerator that can iterate through the AttendeeCollection.
        /// </summary>
        /// <returns>An IEnumerator for the entire AttendeeCollection.</returns>
        public IEnumerator GetEnumerator()
        {
            // The enumerator is invalidated by any later Add, Insert or Remove, and the next
            // MoveNext throws.
            return list.GetEnumerator();
        }

        /// <summary>
        /// Sets the capacity to the actual number of elements in the AttendeeCollection.
        /// </summary>
        public void TrimToSize()
        {
            list.TrimToSize();
        }

        /// <summary>
        /// Copies the entire AttendeeCollection to a compatible one-dimensional System.Array, starting at the specified index of the target array.
        /// </summary>
        /// <param name="array">The one-dimensional System.Array that is the destination of the elements copied from AttendeeCollection. The System.Array must have zero-based indexing.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        public void CopyTo(Array array, int index)
        {
            // The target array must have room from index onward for Count elements, and its
            // element type must accept Attendee.
            list.CopyTo(array, index);
        }

        /// <summary>
        /// Copies the entire AttendeeCollection to a compatible one-dimensional Attendee array, starting at the specified index of the target array.
        /// </summary>
        /// <param name="array">The one-dimensional Attendee that is the destination of the elements copied from Attendee. The array must have zero-based indexing.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        public void CopyTo(Attendee[] array, int index)
        {
            ((ICollection)this).CopyTo(array, index);
        }

        /// <summary>
        /// Copies the AttendeeCollection to a new Attendee array.
        /// </summary>
        /// <returns>An array of type Attendee containing copies of the elements of the AttendeeCollection.</returns>
        public Attendee[] ToArray()
        {
            // The result is a new array, so changing it does not change the collection, but the
            // Attendee objects themselves are shared.
            return (Attendee[])list.ToArray(typeof(Attendee));
        }

        /// <summary>
        /// Returns a human-readable string that represents collection of Attendee objects.
        /// </summary>
        /// <returns>A human-readable string that represents collection of Attendee objects.</returns>
        public override String ToString()
        {
            // Returns the type name only and never lists the contents.
            return "Independentsoft.Exchange.AttendeeCollection";
        }
    }
}
