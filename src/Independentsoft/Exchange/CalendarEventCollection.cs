using System.Collections;
using System;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// A collection of CalendarEvent objects.
    /// </summary>    
    public class CalendarEventCollection : ICollection
    {
        /// <summary>
        /// An untyped list guarded only by the typed members; nulls are stored like ordinary
        /// entries.
        /// </summary>
        private ArrayList list = new ArrayList();
        
        /// <summary>
        /// Initializes a new instance of the CalendarEventCollection class.
        /// </summary>	
        public CalendarEventCollection()
        {
        }

        /// <summary>
        /// Gets or sets an CalendarEvent object at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the CalendarEvent object to get or set. Index must be between zero (0) and the total number of elements contained within the collection minus one (1).</param>
        /// <returns>An CalendarEvent object at the specified index.</returns>
        public CalendarEvent this[int index]
        {
            get
            {
                // The cast would fail only for a value not added through the typed members.
                return (CalendarEvent)list[index];
            }
            set
            {
                // Replaces an existing element; an index of Count or more throws rather than
                // appending.
                list[index] = value;
            }
        }

        /// <summary>
        /// Gets the number of elements contained within the CalendarEventCollection.
        /// </summary>
        /// <returns>The number of elements actually contained within the CalendarEventCollection.</returns>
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
                // Lowering capacity below Count throws, so no stored event is ever dropped by this
                // setter.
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
                // Nothing here is locked; callers must lock SyncRoot when threads share the
                // collection.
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
                // Locking on SyncRoot is the same as locking on this instance.
                return this;
            }
        }

        /// <summary>
        /// Add an object to the end of the CalendarEventCollection.
        /// </summary>
        /// <param name="calendarEvent">An CalendarEvent object to add.</param>
        /// <returns>The CalendarEventCollection index at which the value has been added.</returns>
        public int Add(CalendarEvent calendarEvent)
        {
            return list.Add(calendarEvent);
        }

        /// <summary>
        /// Add an array of CalendarEvent objects to the end of the CalendarEventCollection.
        /// </summary>
        /// <param name="calendarEvent">An array of CalendarEvent objects to add.</param>
        public void Add(CalendarEvent[] calendarEvent)
        {
            // A null array throws at Length before any element is added.
            for (int i = 0; i < calendarEvent.Length; i++)
            {
                list.Add(calendarEvent[i]);
            }            
        }

        /// <summary>
        /// Adds the elements of an CalendarEventCollection to the end of this CalendarEventCollection.
        /// </summary>
        /// <param name="collection">The CalendarEventCollection whose elements should be added to the end of this CalendarEventCollection.</param>
        public void Add(CalendarEventCollection collection)
        {
            // Count is read once, so adding a collection to itself appends each element once.
            int count = collection.Count;

            for (int i = 0; i < count; i++)
            {
                list.Add(collection[i]);
            }
        }

        /// <summary>
        /// Inserts an CalendarEvent object into this CalendarEventCollection at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which value should be inserted.</param>
        /// <param name="calendarEvent">A CalendarEvent object.</param>
        public void Insert(int index, CalendarEvent calendarEvent)
        {
            list.Insert(index, calendarEvent);
        }

        /// <summary>
        /// Removes the first occurrence of a specific CalendarEvent object from this CalendarEventCollection.
        /// </summary>
        /// <param name="calendarEvent">The CalendarEvent object to remove from the CalendarEventCollection.</param>
        public void Remove(CalendarEvent calendarEvent)
        {
            // Removes the first Equals match only; an absent event is ignored without error.
            list.Remove(calendarEvent);
        }

        /// <summary>
        /// Removes the CalendarEvent object at the specified index of this CalendarEventCollection.
        /// </summary>
        /// <param name="index">Zero-based index of the CalendarEvent object to be removed.</param>
        public void RemoveAt(int index)
        {
            list.RemoveAt(index);
        }

        /// <summary>
        /// Removes a range of elements from this CalendarEventCollection.
        /// </summary>
        /// <param name="index">Zero-based starting index of the range of elements to remove.</param>
        /// <param name="count">The number of elements to remove.</param>
        public void RemoveRange(int index, int count)
        {
            // Index plus count must not pass Count, or the call throws and removes nothing.
            list.RemoveRange(index, count);
        }

        /// <summary>
        /// Removes all CalendarEvent objects from this CalendarEventCollection.
        /// </summary>
        public void Clear()
        {
            list.Clear();
        }

        /// <summary>
        /// Determines whether a CalendarEvent object is in the CalendarEventCollection.
        /// </summary>
        /// <param name="calendarEvent">The CalendarEvent object to locate in the CalendarEventCollection.</param>
        /// <returns>true if CalendarEvent object is found in the CalendarEventCollection; otherwise, false.</returns>
        public bool Contains(CalendarEvent calendarEvent)
        {
            return list.Contains(calendarEvent);
        }

        /// <summary>
        /// Searches for the specified CalendarEvent object and returns the zero-based index of the first occurrence .    
        /// </summary>
        /// <param name="calendarEvent">The CalendarEvent object to locate in the CalendarEventCollection.</param>
        /// <returns>The zero-based index of the first occurrence of CalendarEvent object in the entire CalendarEventCollection.</returns>
        public int IndexOf(CalendarEvent calendarEvent)
        {
            return list.IndexOf(calendarEvent);
        }

        /// <summary>
        /// Returns an enumerator that can iterate through the CalendarEventCollection.
        /// </summary>
        /// <returns>An IEnumerator for the entire CalendarEventCollection.</returns>
        public IEnumerator GetEnumerator()
        {
            // Any change to the collection while enumerating makes the enumerator throw on its
            // next step.
            return list.GetEnumerator();
        }

        /// <summary>
        /// Sets the capacity to the actual number of elements in the CalendarEventCollection.
        /// </summary>
        public void TrimToSize()
        {
            list.TrimToSize();
        }

        /// <summary>
        /// Copies the entire CalendarEventCollection to a compatible one-dimensional System.Array, starting at the specified index of the target array.
        /// </summary>
        /// <param name="array">The one-dimensional System.Array that is the destination of the elements copied from CalendarEventCollection. The System.Array must have zero-based indexing.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        public void CopyTo(Array array, int index)
        {
            // Needs Count free slots from index, in an array whose element type can hold
            // CalendarEvent.
            list.CopyTo(array, index);
        }

        /// <summary>
        /// Copies the entire CalendarEventCollection to a compatible one-dimensional CalendarEvent array, starting at the specified index of the target array.
        /// </summary>
        /// <param name="array">The one-dimensional CalendarEvent that is the destination of the elements copied from CalendarEvent. The array must have zero-based indexing.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        public void CopyTo(CalendarEvent[] array, int index)
        {
            ((ICollection)this).CopyTo(array, index);
        }

        /// <summary>
        /// Copies the CalendarEventCollection to a new CalendarEvent array.
        /// </summary>
        /// <returns>An array of type CalendarEvent containing copies of the elements of the CalendarEventCollection.</returns>
        public CalendarEvent[] ToArray()
        {
            // Returns new array storage, but the same CalendarEvent objects as the collection.
            return (CalendarEvent[])list.ToArray(typeof(CalendarEvent));
        }

        /// <summary>
        /// Returns a human-readable string that represents collection of CalendarEvent objects.
        /// </summary>
        /// <returns>A human-readable string that represents collection of CalendarEvent objects.</returns>
        public override String ToString()
        {
            // Returns only the type name, never the events themselves.
            return "Independentsoft.Exchange.CalendarEventCollection";
        }
    }
}
