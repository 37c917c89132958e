using System;
using System.Collections;

namespace Independentsoft.Msg
{
	/// <summary>
	/// Represents a collection of Attachment objects.
	/// </summary>
	public class AttachmentCollection :ICollection
	{
		private ArrayList list=new ArrayList ();

		/// <summary>
		/// AttachmentCollection constructor.
		/// </summary>
		public AttachmentCollection()
		{
		}

        /// <summary>
        /// Adds a Attachment object to the collection.
        /// </summary>
        /// <param name="attachment">Attachment object to be added.</param>
        public int Add(Attachment attachment)
        {
            // Returns the zero-based index of the new element. Null is accepted and stored.
            return list.Add(attachment);
        }

		/// <summary>
        /// Adds a array of Attachment object to the collection.
		/// </summary>
        /// <param name="attachment">Array of Attachment objects to be added.</param>
        public void Add(Attachment[] attachment)
        {
            // A null array throws here. Elements are appended one at a time in array order, and
            // null entries are kept.
            for (int i = 0; i < attachment.Length; i++)
            {
                list.Add(attachment[i]);
            }
        }

        /// <summary>
        /// Adds a AttachmentCollection object to the collection.
        /// </summary>
        /// <param name="collection">AttachmentCollection object to be added.</param>
        public void Add(AttachmentCollection collection)
        {
            // Count is read once, so the loop copies the elements that exist at the start, in order.
            for (int i = 0, count = collection.Count; i < count; i++)
            {
                list.Add(collection[i]);
            }
        }

        /// <summary>
        /// Inserts a Attachment object to the collection.
        /// </summary>
        /// <param name="index">Inserts index.</param>
        /// <param name="attachment">Attachment object to be added.</param>
        public void Insert(int index, Attachment attachment)
        {
            // The index may range from 0 to Count, and Count appends at the end. Any other value
            // throws ArgumentOutOfRangeException.
            list.Insert(index, attachment);
        }

		/// <summary>
		/// Removes a Attachment object from the collection.
		/// </summary>
		/// <param name="attachment">Attachment object to be removed.</param>
        public void Remove(Attachment attachment)
        {
            // Matches by Equals and removes only the first match. Nothing happens if there is no
            // match.
            list.Remove(attachment);
        }

		/// <summary>
		/// Removes an Attachment object from the specified collection position.
		/// </summary>
		/// <param name="index">Specified collection position.</param>
		public void RemoveAt(int index)
		{
			list.RemoveAt(index);
		}

        /// <summary>
        /// Removes a range of Attachment objects from the collection.
        /// </summary>
        /// <param name="index">Range index.</param>
        /// <param name="count">Number of Attachment objects to remove.</param>
        public void RemoveRange(int index, int count) 
        {
            // Throws if index or count is negative or if index plus count goes past Count.
            list.RemoveRange(index, count);
        }

		/// <summary>
		/// Clears Attachment content.
		/// </summary>
		public void Clear()
		{
			list.Clear();
		}

		/// <summary>
		/// Checks if an Attachment object exists in the collection.
		/// </summary>
		/// <param name="attachment">Attachment object to be checked.</param>
		/// <returns>True if Attachment object is found in the collection.</returns>
		public bool Contains(Attachment attachment)
		{
			// Matches by Equals, so null can be searched for.
			return list.Contains(attachment);
		}

        /// <summary>
        /// Gets the index of a specified Attachment of a AttachmentCollection object. 
        /// </summary>
        /// <param name="attachment">Attachment object to locate.</param>
        /// <returns>The index of a specified Attachment of a AttachmentCollection object.If attachment is not currently a member of the AttachmentCollection,the return value is -1.</returns>
        public int IndexOf(Attachment attachment)
        {
            // Returns the first match by Equals, or -1 when there is none.
            return list.IndexOf(attachment);
        }

		/// <summary>
		/// Gets an enumerator that iterates the contained Attachment objects.
		/// </summary>
		/// <returns>An enumerator that iterates the contained Attachment objects.</returns>
		public IEnumerator GetEnumerator()
		{
			// Adding or removing elements while enumerating makes the enumerator throw
			// InvalidOperationException.
			return list.GetEnumerator();
		}

		/// <summary>
		/// Sets the capacity to the actual number of elements in the AttachmentCollection object, if that number is less than a threshold value.
		/// </summary>
		public void TrimToSize()
		{
			list.TrimToSize();
		}

		/// <summary>
		/// Copies the AttachmentCollection object elements to a one-dimensional Array.
		/// </summary>
		/// <param name="array">The one-dimensional Array that is the destination of the elements copied from the collection.The Array must have zero-based indexing. </param>
		/// <param name="index">The zero-based index in array at which copying begins.</param>
		public void CopyTo(Array array,int index)
		{
			// Copies references, not attachment objects. Throws if the array has fewer than Count
			// slots from index onward.
			list.CopyTo(array,index);
		}

		/// <summary>
		/// Copies the AttachmentCollection object elements to a new Attachment array.
		/// </summary>
		/// <param name="array">The one-dimensional Attachment array that is the destination of the elements copied from the collection.The Array must have zero-based indexing. </param>
		/// <param name="index">The zero-based index in array at which copying begins.</param>
		public void CopyTo(Attachment[] array,int index)
		{
			// The cast sends the call to the Array overload, so this does not call itself.
			CopyTo((Array)array,index);
		}

		/// <summary>
		/// Copies the AttachmentCollection elements to a new Attachment array.
		/// </summary>
		/// <returns>Attachment array containing copies of the elements of the AttachmentCollection.</returns>
		public Attachment[] ToArray()
		{
			// The element type is looked up by its full name, so this string must change if
			// Attachment is renamed or moved to another namespace.
			return (Attachment[])list.ToArray(System.Type.GetType("Independentsoft.Msg.Attachment"));
		}

		/// <summary>
		/// Returns a string that represents the current state for the AttachmentCollection.
		/// </summary>
		/// <returns>Returns the string that represents the current state.</returns>
		public override string ToString()
		{
			return "Independentsoft.Msg.AttachmentCollection";
		}

		/// <summary>
		/// The index must be from 0 to Count - 1. Setting replaces the element in place and never
		/// appends.
		/// </summary>
		public Attachment this[int index] 
		{
			get 
			{
				return (Attachment)list[index];
			}
			set 
			{
				list[index] = value;
			}			
		}
		
        /// <summary>
        /// Gets the number of elements contained in the AttachmentCollection.
        /// </summary>
        public int Count
        {
            get
            {
                return list.Count;
            }
        }

        /// <summary>
        /// Gets or sets the number of elements the AttachmentCollection can contain.
        /// </summary>
        public int Capacity
        {
            get
            {
                return list.Capacity;
            }
            set
            {
                // A value below Count throws ArgumentOutOfRangeException. Setting Capacity equal
                // to Count releases the spare slots.
                list.Capacity = value;
            }
        }

		/// <summary>
		/// Gets a value indicating whether access to the AttachmentCollection is synchronized (thread-safe).
		/// </summary>
		public bool IsSynchronized
		{
			get
			{
				// No member here locks, so callers on several threads must lock SyncRoot
				// themselves.
				return false;
			}
		}
	
		/// <summary>
		/// Gets an object that can be used to synchronize access to the AttachmentCollection.
		/// </summary>
		public object SyncRoot
		{		
			get
			{		
				// Returning this means outside code can lock on the collection instance itself.
				return this;
			}
		}
    }
}
