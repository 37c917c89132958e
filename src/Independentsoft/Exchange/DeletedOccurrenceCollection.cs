using System;
using System.Collections;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a collection of DeletedOccurrence objects.
    /// </summary>
    public class DeletedOccurrenceCollection : ICollection
    {
        /// <summary>
        /// The list stores its items as object, so the typed members below are the only place the
        /// element type is enforced.
        /// </summary>
        private ArrayList list = new ArrayList();

        /// <summary>
        /// Initializes a new instance of the DeletedOccurrenceCollection class.
        /// </summary>
        public DeletedOccurrenceCollection()
        {
            
        }

        /// <summary>
        /// Adds a DeletedOccurrence to the collection.
        /// </summary>
        /// <param name="occurrence">The DeletedOccurrence to add</param>
        /// <returns>The index into which the item was inserted.</returns>
        public int Add(DeletedOccurrence occurrence)
        {
            // The underlying ArrayList accepts null and duplicates, so the same occurrence can
            // appear more than once.
            return list.Add(occurrence);
        }

        /// <summary>
        /// Adds an array of DeletedOccurrence objects to the collection.
        /// </summary>
        /// <param name="occurrence">The array of DeletedOccurrence objects to add</param>
        public void Add(DeletedOccurrence[] occurrence)
        {
            // The items are appended in array order after any existing items. A null array throws
            // before anything is added.
            for (int i = 0; i < occurrence.Length; i++)
            {
                list.Add(occurrence[i]);
            }
        }

        /// <summary>
        /// Adds a range of DeletedOccurrence objects to the collection.
        /// </summary>
        /// <param name="collection">A DeletedOccurrenceCollection that contains the DeletedOccurrence objects to add.</param>
        public void Add(DeletedOccurrenceCollection collection)
        {
            // Count is read once before the loop, so the loop takes in exactly the items the source
            // holds when it starts.
            int count = collection.Count;
            for (int i = 0; i < count; i++)
            {
                list.Add(collection[i]);
            }
        }

        /// <summary>
        /// Inserts a DeletedOccurence into the collection at the specified index.
        /// </summary>
        /// <param name="index">The index at which to insert the DeletedOccurrence</param>
        /// <param name="occurrence">The DeletedOccurrence to insert</param>
        public void Insert(int index, DeletedOccurrence occurrence)
        {
            // An index equal to Count appends the item; any index below zero or above Count
            // throws.
            list.Insert(index, occurrence);
        }

        /// <summary>
        /// Removes the DeletedOccurrence from the collection.
        /// </summary>
        /// <param name="occurrence">The DeletedOccurrence to remove.</param>
        public void Remove(DeletedOccurrence occurrence)
        {
            // Only the first equal item is removed, and nothing happens if no item matches.
            list.Remove(occurrence);
        }


        /// <summary>
        /// Removes the DeletedOccurrence from the collection at the specified index.
        /// </summary>
        /// <param name="index">The index of the DeletedOccurrence to remove.</param>
        public void RemoveAt(int index)
        {
            list.RemoveAt(index);
        }


        /// <summary>
        /// Removes a range of DeletedOccurrence objects from the collection.
        /// </summary>
        /// <param name="index">The index at which to begin removing DeletedOccurrence objects.</param>
        /// <param name="count">The number of DeletedOccurrence object to remove.</param>
        public void RemoveRange(int index, int count)
        {
            // The range has to lie within the list, so index plus count must not exceed Count.
            list.RemoveRange(index, count);
        }

        /// <summary>
        /// Removes all objects from the collection.
        /// </summary>
        public void Clear()
        {
            list.Clear();
        }

        /// <summary>
        /// Indicates whether the specified DeletedOccurrence is in the collection.
        /// </summary>
        /// <param name="occurrence">The DeletedOccurrence to locate in the collection.</param>
        public bool Contains(DeletedOccurrence occurrence)
        {
            // Matching uses Equals, so the result depends on how DeletedOccurrence defines
            // equality.
            return list.Contains(occurrence);
        }

        /// <summary>
        /// Returns the zero-based index of the first occurrence of an DeletedOccurrence.
        /// </summary>
        /// <param name="occurrence">The DeletedOccurrence to locate in the collection.</param>
        public int IndexOf(DeletedOccurrence occurrence)
        {
            // This returns -1 when there is no match.
            return list.IndexOf(occurrence);
        }

        /// <summary>
        /// Returns an IEnumerator for the entire collection.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            // The enumerator yields untyped objects, and changing the collection while enumerating
            // makes the next step throw.
            return list.GetEnumerator();
        }
        
        /// <summary>
        /// Sets the capacity to the actual number of objects in the DeletedOccurrence.
        /// </summary>
        public void TrimToSize()
        {
            // This has no effect on Count; it only releases spare capacity.
            list.TrimToSize();
        }

        /// <summary>
        ///Copies the entire ICollection to a compatible one-dimensional Array, starting at the specified index of the target array.
        /// </summary>
        /// <param name="array"> The one-dimensional Array that is the destination of the elements copied from ICollection .
        /// The Array must have zero-based indexing.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        public void CopyTo(Array array, int index)
        {
            // The destination needs room for Count items from index onward, and an array of an
            // incompatible element type throws.
            list.CopyTo(array, index);
        }

        /// <summary>
        ///Copies the entire ICollection to a compatible one-dimensional Array, starting at the specified index of the target array.
        /// </summary>
        /// <param name="array"> The one-dimensional Array that is the destination of the elements copied from ICollection .
        /// The Array must have zero-based indexing.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        public void CopyTo(DeletedOccurrence[] array, int index)
        {
            ((ICollection)this).CopyTo(array, index);
        }

        /// <summary>
        /// Copies the elements of the collection to a new DeletedOccurrence array.
        /// </summary>
        public DeletedOccurrence[] ToArray()
        {
            // The type is looked up by this exact full name, so renaming or moving
            // DeletedOccurrence means updating the string, or the lookup will not find the type.
            return (DeletedOccurrence[])list.ToArray(System.Type.GetType("Independentsoft.Exchange.DeletedOccurrence"));
        }

        /// <summary>
        /// Returns a String that represents the DeletedOccurrenceCollection.
        /// </summary>
        public override string ToString()
        {
            return "Independentsoft.Exchange.DeletedOccurrenceCollection";
        }
        
        /// <summary>
        /// Gets or sets the DeletedOccurrence elements.
        /// </summary>
        public DeletedOccurrence this[int index]
        {
            get
            {
                // The cast fails only if a non-DeletedOccurrence got in, which the typed members
                // here do not allow.
                return (DeletedOccurrence)list[index]; 
            }
            set
            {
                list[index] = value;
            }
        }
        
        /// <summary>
        /// The number of DeletedOccurrence objects in the collection.
        /// </summary>
        public int Count
        {   
            get
            {
                return list.Count; 
            }
        }

        /// <summary>
        /// The number of elements that the collection can store.
        /// </summary>
        public int Capacity
        {
            get
            {
                return list.Capacity;
            }
            set
            {
                // Setting the capacity below Count throws.
                list.Capacity = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether access to the DeletedOccurrenceCollection is synchronized (thread safe).
        /// </summary>
        public bool IsSynchronized         
        {   
            get
            {
                // No locking is done here, so callers that share an instance across threads must
                // lock it themselves.
                return false; 
            }
        }
        
        /// <summary>
        /// Gets an object that can be used to synchronize access to the DeletedOccurrenceCollection.
        /// </summary>
        public object SyncRoot     
        {
            get
            {
                // Callers that lock on SyncRoot lock this collection object itself.
                return this; 
            }
        }
    }
}
