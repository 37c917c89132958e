using System;
using System.Collections;

namespace Independentsoft.Exchange
{
    /// <summary>
	/// Represents a collection of the Conversation
	/// </summary>
    public class ConversationCollection : ICollection
    {
        private ArrayList list = new ArrayList();

        public ConversationCollection()
        {
        }

        /// <summary>
        /// Adds new Conversation to the end of the collection.
        /// </summary>
        /// <param name="conversation">Conversation object to add to collection.</param>
        public int Add(Conversation conversation)
        {
            // Returns the index the item was added at. Null and duplicates are accepted.
            return list.Add(conversation);
        }

        /// <summary>
        /// Adds new Conversation(s) to the end of the collection.
        /// </summary>
        /// <param name="conversation">Conversation object to add to collection.</param>
        public void Add(Conversation[] conversation)
        {
            // A null array throws. Null elements inside the array are added as they are.
            for (int i = 0; i < conversation.Length;i++ )
            {
                list.Add(conversation[i]);
            }
        }

        /// <summary>
        /// Adds new Conversations to the end of the collection.
        /// </summary>
        /// <param name="collection">ConversationCollection object to add to collection.</param>
        public void Add(ConversationCollection collection)
        {
            // Count is read once, so adding a collection to itself doubles it once.
            int count = collection.Count;

            for (int i = 0; i < count; i++)
            {
                list.Add(collection[i]);
            }
        }

        /// <summary>
        /// Inserts Conversation to the collection at specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which Conversation should be inserted.</param>
        /// <param name="conversation">Conversation object to insert to the collection.</param>
        public void Insert(int index, Conversation conversation)
        {
            list.Insert(index, conversation);
        }

        /// <summary>
        /// Removes specific Conversation from the collection.
        /// </summary>
        /// <param name="conversation">Conversation object to remove from the collection.</param>
        public void Remove(Conversation conversation)
        {
            // Only the first match is removed, found through Equals. If nothing matches, nothing
            // happens.
            list.Remove(conversation);
        }

        /// <summary>
        /// Removes Conversation from the collection at specified index.
        /// </summary>
        /// <param name="index">The zero-based index of Conversation to remove</param>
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
        /// Search for specific Conversation within the system.
        /// </summary>
        /// <returns>Returns true if Conversation was found, false otherwise.</returns>
        /// <param name="conversation">The Conversation to locate in the collection.</param>
        public bool Contains(Conversation conversation)
        {
            return list.Contains(conversation);
        }

        /// <summary>
        /// Returns the zero-based index of the first occurrence of Conversation.
        /// </summary>
        /// <returns>The zereo-based index of the first occurrence of the Conversation if found in the collection, otherwise, returns -1.</returns>
        /// <param name="conversation">The Conversation to locate in the collection.</param>      
        public int IndexOf(Conversation conversation)
        {
            return list.IndexOf(conversation);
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
        /// Sets the capacity to the actual number of elements in the ConversationCollection, if that number is less than a threshold value.
        /// </summary>
        public void TrimToSize()
        {
            list.TrimToSize();
        }

        /// <summary>
        /// Copies the elements of the ConversationCollection to a one-dimensional Array.
        /// </summary>
        /// <param name="array">The one-dimensional Array that is the destination of the elements copied from the ConversationCollection.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        public void CopyTo(Array array, int index)
        {
            // Throws if the array's element type cannot hold Conversation, if it is too small, or
            // if index is out of range.
            list.CopyTo(array, index);
        }

        /// <summary>
        /// Copies all elements of the ConversationCollection to a new Conversation array.
        /// </summary>
        /// <param name="array">The one-dimensional Array that is the destination of the elements copied from ConversationCollection.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        public void CopyTo(Conversation[] array, int index)
        {
            CopyTo((Array)array, index);
        }

        /// <summary>
        /// Returns a new Conversation array containing elements of the ConversationCollection.
        /// </summary>
        /// <returns>A new Conversation array containing elements traverse from the ConversationCollection.</returns>
        public Conversation[] ToArray()
        {
            // The type is looked up by name so ArrayList can build a typed array. A null item
            // stays null in the result.
            return (Conversation[])list.ToArray(Type.GetType("Independentsoft.Exchange.Conversation"));
        }

        public override string ToString()
        {
            return "Independentsoft.Exchange.ConversationCollection";
        }

        /// <summary>
        /// Gets or sets the element at the specified index in the collection.
        /// </summary>
        public Conversation this[int index]
        {
            get
            {
                // The cast throws if a non-Conversation was stored, but the typed members shown
                // allow no other type.
                return (Conversation)list[index];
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
