using System;
using System.Collections;

namespace Independentsoft.Exchange
{
    /// <summary>
	/// Represents a collection of the ConversationAction
	/// </summary>
    public class ConversationActionCollection : ICollection
    {
        private ArrayList list = new ArrayList();

        public ConversationActionCollection()
        {
        }

        /// <summary>
        /// Adds new ConversationAction to the end of the collection.
        /// </summary>
        /// <param name="action">ConversationAction object to add to collection.</param>
        public int Add(ConversationAction action)
        {
            // Returns the index the item was added at. Null and duplicates are accepted.
            return list.Add(action);
        }

        /// <summary>
        /// Adds new ConversationAction(s) to the end of the collection.
        /// </summary>
        /// <param name="action">ConversationAction object to add to collection.</param>
        public void Add(ConversationAction[] action)
        {
            // A null array throws. Null elements inside the array are added as they are.
            for (int i = 0; i < action.Length;i++ )
            {
                list.Add(action[i]);
            }
        }

        /// <summary>
        /// Adds new ConversationActions to the end of the collection.
        /// </summary>
        /// <param name="collection">ConversationActionCollection object to add to collection.</param>
        public void Add(ConversationActionCollection collection)
        {
            // Count is read once, so adding a collection to itself doubles it once.
            int count = collection.Count;
            for (int i = 0; i < count; i++)
            {
                list.Add(collection[i]);
            }
        }

        /// <summary>
        /// Inserts ConversationAction to the collection at specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which ConversationAction should be inserted.</param>
        /// <param name="action">ConversationAction object to insert to the collection.</param>
        public void Insert(int index, ConversationAction action)
        {
            list.Insert(index, action);
        }

        /// <summary>
        /// Removes specific ConversationAction from the collection.
        /// </summary>
        /// <param name="action">ConversationAction object to remove from the collection.</param>
        public void Remove(ConversationAction action)
        {
            // Only the first match is removed, found through Equals. If nothing matches, nothing
            // happens.
            list.Remove(action);
        }

        /// <summary>
        /// Removes ConversationAction from the collection at specified index.
        /// </summary>
        /// <param name="index">The zero-based index of ConversationAction to remove</param>
        public void RemoveAt(int index)
        {
            list.RemoveAt(index);
        }

        /// <summary>
        /// Removes all elements in the specified index and count in the collection.
        /// </summary>
        /// <param name="index">The zero-based starting index of the range of elements to remove.</param>
        /// <param name="count">The number of elements to remove.</param>
        public void RemoveRange(int index, int count)
        {
            list.RemoveRange(index, count);
        }

        /// <summary>
        /// Remove all items from the collection.
        /// </summary>
        public void Clear()
        {
            list.Clear();
        }

        /// <summary>
        /// Search for specific ConversationAction within the system.
        /// </summary>
        /// <returns>Returns true if ConversationAction was found, false otherwise.</returns>
        /// <param name="action">The ConversationAction to locate in the collection.</param>
        public bool Contains(ConversationAction action)
        {
            return list.Contains(action);
        }

        /// <summary>
        /// Returns the zero-based index of the first occurrence of ConversationAction.
        /// </summary>
        /// <returns>The zereo-based index of the first occurrence of the ConversationAction if found in the collection, otherwise, returns -1.</returns>
        /// <param name="action">The ConversationAction to locate in the collection.</param>      
        public int IndexOf(ConversationAction action)
        {
            return list.IndexOf(action);
        }

        /// <summary>
        /// Retrieve an enumerator implementing the Enumerator interface.
        /// </summary>
        /// <returns>An enumerator implementing the Enumerator interface.</returns>
        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }

        /// <summary>
        /// Sets the capacity to the actual number of elements in the ConversationActionCollection, if that number is less than a threshold value.
        /// </summary>
        public void TrimToSize()
        {
            list.TrimToSize();
        }

        /// <summary>
        /// Copies the elements of the ConversationActionCollection to a one-dimensional Array.
        /// </summary>
        /// <param name="array">The one-dimensional Array that is the destination of the elements copied from the ConversationActionCollection.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        public void CopyTo(Array array, int index)
        {
            // Throws if the array's element type cannot hold ConversationAction, if it is too
            // small, or if index is out of range.
            list.CopyTo(array, index);
        }

        /// <summary>
        /// Copies all elements of the ConversationActionCollection to a new ConversationAction array.
        /// </summary>
        /// <param name="array">The one-dimensional Array that is the destination of the elements copied from ConversationActionCollection.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        public void CopyTo(ConversationAction[] array, int index)
        {
            CopyTo((Array)array, index);
        }

        /// <summary>
        /// Returns a new ConversationAction array containing elements of the ConversationActionCollection.
        /// </summary>
        /// <returns>A new ConversationAction array containing elements traverse from the ConversationActionCollection.</returns>
        public ConversationAction[] ToArray()
        {
            // The type is looked up by name so ArrayList can build a typed array. A null item
            // stays null in the result.
            return (ConversationAction[])list.ToArray(Type.GetType("Independentsoft.Exchange.ConversationAction"));
        }

        public override string ToString()
        {
            return "Independentsoft.Exchange.ConversationActionCollection";
        }

        /// <summary>
        /// Gets or sets the element at the specified index in the collection.
        /// </summary>
        public ConversationAction this[int index]
        {
            get
            {
                // The cast throws if a non-ConversationAction was stored, but the typed members
                // shown allow no other type.
                return (ConversationAction)list[index];
            }
            set
            {
                list[index] = value;
            }
        }

        /// <summary>
        /// Gets the number of elements contained in the collection.
        /// </summary>
        public int Count
        {
            get { return list.Count; }
        }

        /// <summary>
        /// Gets the number of elements the collection can hold.
        /// </summary>
        public int Capacity
        {
            get { return list.Capacity; }
            // Setting a value below Count throws.
            set { list.Capacity = value; }
        }

        /// <summary>
        /// Always false. Callers must lock SyncRoot themselves for thread safety.
        /// </summary>
        public bool IsSynchronized
        {
            get { return false; }
        }

        public object SyncRoot
        {
            // The collection itself is the lock object.
            get { return this; }
        }       
    }
}
