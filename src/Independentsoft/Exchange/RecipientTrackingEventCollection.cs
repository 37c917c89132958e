using System;
using System.Collections;
using System.Collections.Generic;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a collection of RecipientTrackingEvent objects.
    /// </summary>
    public class RecipientTrackingEventCollection : ICollection , IEnumerable
    {
        /// <summary>
        /// Untyped storage; the typed Add and indexer methods are what keep the items
        /// RecipientTrackingEvent instances.
        /// </summary>
        private ArrayList list=new ArrayList();

        /// <summary>
        /// Initializes a new instance of the RecipientTrackingEventCollection class.
        /// </summary>
        public RecipientTrackingEventCollection()
        {
        }

        /// <summary>
        /// Adds an object of type RecipientTrackingEvent to a RecipientTrackingEventCollection collection.
        /// </summary>
        /// <param name="recipientTrackingEvent">The object to be added to the end of the RecipientTrackingEventCollection collection.</param>
        /// <returns>The position into which the new element was inserted.</returns>
        public int Add(RecipientTrackingEvent recipientTrackingEvent)
        {
            return list.Add(recipientTrackingEvent);
        }

        /// <summary>
        /// Adds an array of type RecipientTrackingEvent to a RecipientTrackingEventCollection collection.
        /// </summary>
        /// <param name="recipientTrackingEvent">The array to be added to the end of the RecipientTrackingEventCollection collection.</param>
        public void Add(RecipientTrackingEvent[] recipientTrackingEvent)
        {
            // A null array throws here. Null elements are added as they are.
            for(int i=0; i<recipientTrackingEvent.Length; i++)
            {
                list.Add(recipientTrackingEvent[i]);
            }
        }

        /// <summary>
        /// Adds the elements of an object of type RecipientTrackingEventCollection to a RecipientTrackingEventCollection collection.
        /// </summary>
        /// <param name="collection">The collection to be added to the end of the RecipientTrackingEventCollection collection.</param>
        public void Add(RecipientTrackingEventCollection collection)
        {
            // Count is read once, so adding a collection to itself ends.
            for(int i=0, count=collection.Count; i<count; i++)
            {
                list.Add(collection[i]);
            }
        }

        /// <summary>
        /// Inserts an element into a RecipientTrackingEventCollection collection at the specified position.
        /// </summary>
        /// <param name="index">The index at which to insert.</param>
        /// <param name="recipientTrackingEvent">The object to insert into the RecipientTrackingEventCollection collection.</param>
        public void Insert(int index, RecipientTrackingEvent recipientTrackingEvent)
        {
            list.Insert(index, recipientTrackingEvent);
        }

        /// <summary>
        /// Removes the first occurrence of an element from a RecipientTrackingEventCollection collection.
        /// </summary>
        /// <param name="recipientTrackingEvent">The object to remove from the RecipientTrackingEventCollection collection.</param>
        public void Remove(RecipientTrackingEvent recipientTrackingEvent)
        {
            // Uses ArrayList equality, which is reference equality here since
            // RecipientTrackingEvent does not override Equals in the code shown.
            list.Remove(recipientTrackingEvent);
        }

        /// <summary>
        /// Removes the element at the specified index of a RecipientTrackingEventCollection collection.
        /// </summary>
        /// <param name="index">The index of the element to remove.</param>
        public void RemoveAt(int index)
        {
            list.RemoveAt(index);
        }

        /// <summary>
        /// Removes a range of elements from a RecipientTrackingEventCollection collection.
        /// </summary>
        /// <param name="index">The zero-based starting index of the range of elements to remove.</param>
        /// <param name="count">The number of elements to remove.</param>
	    public void RemoveRange(int index, int count)
	    {
            // Throws if index and count do not describe a range inside the list.
            list.RemoveRange(index, count);
	    }

        /// <summary>
        /// Removes all elements from a RecipientTrackingEventCollection collection.
        /// </summary>
        public void Clear()
        {
            list.Clear();
        }

        /// <summary>
        /// Determines whether an element is in a RecipientTrackingEventCollection collection.
        /// </summary>
        /// <param name="recipientTrackingEvent">The object to locate in the RecipientTrackingEventCollection collection.</param>
        /// <returns>true if value is found in the RecipientTrackingEventCollection collection; otherwise, false.</returns>
        public bool Contains(RecipientTrackingEvent recipientTrackingEvent)
        {
            return list.Contains(recipientTrackingEvent);
        }

        /// <summary>
        /// Returns a zero-based index of the first occurrence of a value in a RecipientTrackingEventCollection collection.
        /// </summary>
        /// <param name="recipientTrackingEvent">The object to locate in the RecipientTrackingEventCollection collection.</param>
        /// <returns>The zero-based index of the first occurrence of value within the entire RecipientTrackingEventCollection collection, if found; otherwise, -1.</returns>
        public int IndexOf(RecipientTrackingEvent recipientTrackingEvent)
        {
            return list.IndexOf(recipientTrackingEvent);
        }

        /// <summary>
        /// Returns an enumerator that can iterate through the RecipientTrackingEvent objects in the collection.
        /// </summary>           
        /// <returns>An System.Collections.IEnumerator for the entire RecipientTrackingEventCollection collection.</returns>
        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }

        /// <summary>
        /// Sets the capacity to the actual number of elements in the RecipientTrackingEventCollection collection.
        /// </summary>
        public void TrimToSize()
        {
            list.TrimToSize();
        }

        /// <summary>
        /// Copies a RecipientTrackingEventCollection collection to an array, starting at a particular System.Array index.
        /// </summary>
        /// <param name="array">The one-dimensional System.Array that is the destination of the elements copied from RecipientTrackingEventCollection.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        public void CopyTo(Array array, int index)
        {
            list.CopyTo(array, index);
        }

        /// <summary>
        /// Copies a RecipientTrackingEventCollection collection to an array, starting at a particular System.Array index.
        /// </summary>
        /// <param name="array">The one-dimensional System.Array that is the destination of the elements copied from RecipientTrackingEventCollection.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        public void CopyTo(RecipientTrackingEvent[] array, int index)
        {
            ((ICollection)this).CopyTo(array, index);
        }

        /// <summary>
        /// Copies the elements of RecipientTrackingEventCollection to a new array.
        /// </summary>
        /// <returns>An array containing copies of the elements of the RecipientTrackingEventCollection collection.</returns>
        public RecipientTrackingEvent[] ToArray()
        {
            // Resolves the element type by name at run time, so renaming the class or namespace
            // breaks this call. An empty list gives an empty array.
            return (RecipientTrackingEvent[])list.ToArray(System.Type.GetType("Independentsoft.Exchange.RecipientTrackingEvent"));
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override String ToString()
        {
            return "Independentsoft.Exchange.RecipientTrackingEventCollection";
        }

        /// <summary>
        /// Gets or sets the element at the index specified.
        /// </summary>
        public RecipientTrackingEvent this[int index]
        {
            // Indexes outside 0 to Count-1 throw, as with ArrayList.
            get{ return (RecipientTrackingEvent)list[index];}
            set{ list[index] = value;}
        }

        /// <summary>
        /// Gets the number of RecipientTrackingEvent objects in the RecipientTrackingEventCollection collection.
        /// </summary>
        public int Count
        {
            get{ return list.Count;}
        }

        /// <summary>
        /// Gets and sets the number of elements that the RecipientTrackingEventCollection collection can contain.
        /// </summary>
        public int Capacity
        {
            get{ return list.Capacity;} 
            set{ list.Capacity = value;}
        }

        /// <summary>
        /// Gets a value indicating whether access to a RecipientTrackingEventCollection collection is synchronized (thread safe).
        /// </summary>
        public bool IsSynchronized
        {
            get { return false;}
        }

        /// <summary>
        /// Gets an object that can be used to synchronize access to the RecipientTrackingEventCollection collection.
        /// </summary>
        public object SyncRoot
        {
            // Returns the collection itself as the lock object.
            get { return this;}
        }
    }
}
