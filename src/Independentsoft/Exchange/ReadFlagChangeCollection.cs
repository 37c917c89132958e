using System;
using System.Collections;
using System.Collections.Generic;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a collection of ReadFlagChange objects.
    /// </summary>
    public class ReadFlagChangeCollection : ICollection , IEnumerable
    {
        /// <summary>
        /// Untyped storage; the typed Add and indexer methods are what keep the items
        /// ReadFlagChange instances.
        /// </summary>
        private ArrayList list=new ArrayList();

        /// <summary>
        /// Initializes a new instance of the ReadFlagChangeCollection class.
        /// </summary>
        public ReadFlagChangeCollection()
        {
        }

        /// <summary>
        /// Adds an object of type ReadFlagChange to a ReadFlagChangeCollection collection.
        /// </summary>
        /// <param name="readFlagChange">The object to be added to the end of the ReadFlagChangeCollection collection.</param>
        /// <returns>The position into which the new element was inserted.</returns>
        public int Add(ReadFlagChange readFlagChange)
        {
            return list.Add(readFlagChange);
        }

        /// <summary>
        /// Adds an array of type ReadFlagChange to a ReadFlagChangeCollection collection.
        /// </summary>
        /// <param name="readFlagChange">The array to be added to the end of the ReadFlagChangeCollection collection.</param>
        public void Add(ReadFlagChange[] readFlagChange)
        {
            // A null array throws here. Null elements are added as they are.
            for(int i=0; i<readFlagChange.Length; i++)
            {
                list.Add(readFlagChange[i]);
            }
        }

        /// <summary>
        /// Adds the elements of an object of type ReadFlagChangeCollection to a ReadFlagChangeCollection collection.
        /// </summary>
        /// <param name="collection">The collection to be added to the end of the ReadFlagChangeCollection collection.</param>
        public void Add(ReadFlagChangeCollection collection)
        {
            // Count is read once, so adding a collection to itself ends.
            for(int i=0, count=collection.Count; i<count; i++)
            {
                list.Add(collection[i]);
            }
        }

        /// <summary>
        /// Inserts an element into a ReadFlagChangeCollection collection at the specified position.
        /// </summary>
        /// <param name="index">The index at which to insert.</param>
        /// <param name="readFlagChange">The object to insert into the ReadFlagChangeCollection collection.</param>
        public void Insert(int index, ReadFlagChange readFlagChange)
        {
            list.Insert(index, readFlagChange);
        }

        /// <summary>
        /// Removes the first occurrence of an element from a ReadFlagChangeCollection collection.
        /// </summary>
        /// <param name="readFlagChange">The object to remove from the ReadFlagChangeCollection collection.</param>
        public void Remove(ReadFlagChange readFlagChange)
        {
            // Uses ArrayList equality, which is reference equality here since ReadFlagChange does
            // not override Equals in the code shown.
            list.Remove(readFlagChange);
        }

        /// <summary>
        /// Removes the element at the specified index of a ReadFlagChangeCollection collection.
        /// </summary>
        /// <param name="index">The index of the element to remove.</param>
        public void RemoveAt(int index)
        {
            list.RemoveAt(index);
        }

        /// <summary>
        /// Removes a range of elements from a ReadFlagChangeCollection collection.
        /// </summary>
        /// <param name="index">The zero-based starting index of the range of elements to remove.</param>
        /// <param name="count">The number of elements to remove.</param>
	    public void RemoveRange(int index, int count)
	    {
            // Throws if index and count do not describe a range inside the list.
            list.RemoveRange(index, count);
	    }

        /// <summary>
        /// Removes all elements from a ReadFlagChangeCollection collection.
        /// </summary>
        public void Clear()
        {
            list.Clear();
        }

        /// <summary>
        /// Determines whether an element is in a ReadFlagChangeCollection collection.
        /// </summary>
        /// <param name="readFlagChange">The object to locate in the ReadFlagChangeCollection collection.</param>
        /// <returns>true if value is found in the ReadFlagChangeCollection collection; otherwise, false.</returns>
        public bool Contains(ReadFlagChange readFlagChange)
        {
            return list.Contains(readFlagChange);
        }

        /// <summary>
        /// Returns a zero-based index of the first occurrence of a value in a ReadFlagChangeCollection collection.
        /// </summary>
        /// <param name="readFlagChange">The object to locate in the ReadFlagChangeCollection collection.</param>
        /// <returns>The zero-based index of the first occurrence of value within the entire ReadFlagChangeCollection collection, if found; otherwise, -1.</returns>
        public int IndexOf(ReadFlagChange readFlagChange)
        {
            return list.IndexOf(readFlagChange);
        }

        /// <summary>
        /// Returns an enumerator that can iterate through the ReadFlagChange objects in the collection.
        /// </summary>           
        /// <returns>An System.Collections.IEnumerator for the entire ReadFlagChangeCollection collection.</returns>
        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }

        /// <summary>
        /// Sets the capacity to the actual number of elements in the ReadFlagChangeCollection collection.
        /// </summary>
        public void TrimToSize()
        {
            list.TrimToSize();
        }

        /// <summary>
        /// Copies a ReadFlagChangeCollection collection to an array, starting at a particular System.Array index.
        /// </summary>
        /// <param name="array">The one-dimensional System.Array that is the destination of the elements copied from ReadFlagChangeCollection.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        public void CopyTo(Array array, int index)
        {
            list.CopyTo(array, index);
        }

        /// <summary>
        /// Copies a ReadFlagChangeCollection collection to an array, starting at a particular System.Array index.
        /// </summary>
        /// <param name="array">The one-dimensional System.Array that is the destination of the elements copied from ReadFlagChangeCollection.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        public void CopyTo(ReadFlagChange[] array, int index)
        {
            ((ICollection)this).CopyTo(array, index);
        }

        /// <summary>
        /// Copies the elements of ReadFlagChangeCollection to a new array.
        /// </summary>
        /// <returns>An array containing copies of the elements of the ReadFlagChangeCollection collection.</returns>
        public ReadFlagChange[] ToArray()
        {
            // Resolves the element type by name at run time, which works only while the name
            // matches this namespace and assembly. An empty list gives an empty array.
            return (ReadFlagChange[])list.ToArray(System.Type.GetType("Independentsoft.Exchange.ReadFlagChange"));
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override String ToString()
        {
            return "Independentsoft.Exchange.ReadFlagChangeCollection";
        }

        /// <summary>
        /// Gets or sets the element at the index specified.
        /// </summary>
        public ReadFlagChange this[int index]
        {
            // Indexes outside 0 to Count-1 throw, as with ArrayList.
            get{ return (ReadFlagChange)list[index];}
            set{ list[index] = value;}
        }

        /// <summary>
        /// Gets the number of ReadFlagChange objects in the ReadFlagChangeCollection collection.
        /// </summary>
        public int Count
        {
            get{ return list.Count;}
        }

        /// <summary>
        /// Gets and sets the number of elements that the ReadFlagChangeCollection collection can contain.
        /// </summary>
        public int Capacity
        {
            get{ return list.Capacity;} 
            set{ list.Capacity = value;}
        }

        /// <summary>
        /// Gets a value indicating whether access to a ReadFlagChangeCollection collection is synchronized (thread safe).
        /// </summary>
        public bool IsSynchronized
        {
            get { return false;}
        }

        /// <summary>
        /// Gets an object that can be used to synchronize access to the ReadFlagChangeCollection collection.
        /// </summary>
        public object SyncRoot
        {
            // Returns the collection itself as the lock object, so callers lock on the same object
            // they pass around.
            get { return this;}
        }
    }
}
