using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a non-generic collection of <see cref="Attachment"/> objects.
    /// </summary>
    public class AttachmentCollection : ICollection
    {
        /// <summary>
        /// Untyped storage; only Add, Insert and the setter limit it to Attachment or null.
        /// </summary>
        ArrayList list = new ArrayList();   

        /// <summary>
        /// Adds a <see cref="Attachment"/> object to the end of the AttachmentCollection.
        /// </summary>
        /// <param name="attachment"><see cref="Attachment"/> object to add to the end of the AttachmentCollection.</param>
        /// <returns>The AttachmentCollection index at which the <see cref="Attachment"/> has been added.</returns>
        public int Add(Attachment attachment)
        {
            // Returns the new item's index, which equals Count before the call.
            return list.Add(attachment);
        }

        /// <summary>
        /// Adds an array of <see cref="Attachment"/> objects to the end of the AttachmentCollection.
        /// </summary>
        /// <param name="attachment">Array of <see cref="Attachment"/> objects to add to the end of the AttachmentCollection.</param>
        public void Add(Attachment[] attachment)
        {
            // A null array throws; items added before the failure stay in the list.
            for (int i = 0; i < attachment.Length; i++)
            {
                list.Add(attachment[i]);
            }
        }

        /// <summary>
        /// Adds a <see cref="AttachmentCollection"/> object to the end of the AttachmentCollection.
        /// </summary>
        /// <param name="collection"><see cref="AttachmentCollection"/> object to add to the end of the AttachmentCollection.</param>
        public void Add(AttachmentCollection collection)
        {
            // Count is read once, so passing this same collection appends its items one time.
            int count = collection.Count;
            for (int i = 0; i < count; i++)
            {
                list.Add(collection[i]);
            }
        }

        /// <summary>
        /// Inserts a <see cref="Attachment"/> object into specified index of the AttachmentCollection.
        /// </summary>
        /// <param name="index">The index where the <see cref="Attachment"/> object should be inserted.</param>
        /// <param name="attachment"><see cref="Attachment"/> object to insert into <see cref="Attachment"/> of the AttachmentCollection.</param>
        public void Insert(int index, Attachment attachment)
        {
            // Index equal to Count appends; any other index outside 0..Count throws.
            list.Insert(index, attachment);
        }

        /// <summary>
        /// Removes the <see cref="Attachment"/> object from the AttachmentCollection.
        /// </summary>
        /// <param name="attachment"><see cref="Attachment"/> object to remove from the AttachmentCollection.</param>
        public void Remove(Attachment attachment)
        {
            // Removes the first item equal by Equals; a missing item is ignored.
            list.Remove(attachment);
        }

        /// <summary>
        /// Removes the <see cref="Attachment"/> object at the specified index of the AttachmentCollection.
        /// </summary>
        /// <param name="index">Index of the <see cref="Attachment"/> object to remove.</param>
        public void RemoveAt(int index)
        {
            list.RemoveAt(index);
        }

        /// <summary>
        /// Removes a range of <see cref="Attachment"/> objects from the AttachmentCollection.
        /// </summary>
        /// <param name="index">Item index where removal starts.</param>
        /// <param name="count">Number of <see cref="Attachment"/> objects to remove.</param>
        public void RemoveRange(int index, int count)
        {
            // Throws if the range runs past Count or either argument is negative.
            list.RemoveRange(index, count);
        }

        /// <summary>
        /// Clears the AttachmentCollection.
        /// </summary>
        public void Clear()
        {
            list.Clear();
        }

        /// <summary>
        /// Determines whether an <see cref="Attachment"/> object is in the AttachmentCollection.
        /// </summary>
        /// <param name="attachment"><see cref="Attachment"/> object to locate in the AttachmentCollection. The value can be null.</param>
        /// <returns>true if <see cref="Attachment"/> is found in the AttachmentCollection; otherwise, false.</returns>
        public bool Contains(Attachment attachment)
        {
            return list.Contains(attachment);
        }

        /// <summary>
        /// Returns specified <see cref="Attachment"/> object index.
        /// </summary>
        /// <param name="attachment"><see cref="Attachment"/> object to locate in the AttachmentCollection.</param>
        /// <returns></returns>
        public int IndexOf(Attachment attachment)
        {
            // Returns -1 when not found.
            return list.IndexOf(attachment);
        }

        /// <summary>
        /// Returns an enumerator that can iterate through a AttachmentCollection.
        /// </summary>
        /// <returns><see cref="IEnumerator"/> for the entire AttachmentCollection.</returns>
        public IEnumerator GetEnumerator()
        {
            // Changing the collection during enumeration makes the enumerator throw.
            return this.list.GetEnumerator();
        }

        /// <summary>
        /// Trims the AttachmentCollection to its actual size.
        /// </summary>
        public void TrimToSize()
        {
            this.list.TrimToSize();
        }

        /// <summary>
        /// Gets/sets <see cref="Attachment"/> object at the specified index of the AttachmentCollection.
        /// </summary>
        public Attachment this[int index]
        {
            get
            {
                // The cast holds for items stored through this class; null entries come back as
                // null.
                return (Attachment)this.list[index];
            }

            set
            {
                this.list[index] = value;
            }
        }

        
        /// <summary>
        /// Gets the number of elements actually contained in the AttachmentCollection.
        /// </summary>
        public int Count
        {
            get
            {
                return list.Count;
            }
        }
        /// <summary>
        /// Gets or sets the number of elements that the AttachmentCollection can contain.
        /// </summary>
        public int Capacity
        {
            get
            {
                return list.Capacity;
            }

            set
            {
                // A value below Count throws.
                list.Capacity = value;
            }
        }

        /// <summary>
        /// Copies the entire AttachmentCollection to a compatible one-dimensional Array, starting at the specified index of the target array.
        /// </summary>
        /// <param name="array">The one-dimensional Array that is the destination of the elements copied from AttachmentCollection. The Array must have zero-based indexing.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        public void CopyTo(Array array, int index)
        {
            this.list.CopyTo(array, index);
        }
        /// <summary>
        /// Copies the entire AttachmentCollection to a compatible one-dimensional array, starting at the specified index of the target array.
        /// </summary>
        /// <param name="array">The one-dimensional array that is the destination of the elements copied from AttachmentCollection. The Array must have zero-based indexing.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        public void CopyTo(Attachment[] array, int index)
        {
            CopyTo((Array)array, index);
        }

        /// <summary>
        /// Copies the entire AttachmentCollection to a one-dimensional Array.
        /// </summary>
        /// <returns>An Array containing copies of the <see cref="Attachment"/> objects in the AttachmentCollection.</returns>
        public Attachment[] ToArray()
        {
            // The type name has no assembly part, so it resolves only while Attachment is in this
            // assembly; a null type makes ToArray throw.
            return (Attachment[])this.list.ToArray(Type.GetType("Independentsoft.Exchange.Attachment"));
        }

        /// <summary>
        /// Gets whether the access to interfaces is synchronized (thread safe).
        /// </summary>
        public bool IsSynchronized
        {
            get
            {
                // Not synchronized; lock on SyncRoot when sharing across threads.
                return false;
            }
        }

        /// <summary>
        /// Gets an object that can be used to synchronize access to the interface.
        /// </summary>
        public object SyncRoot
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Returns the name of the collection type.
        /// </summary>
        /// <returns>The name of the collection type.</returns>
        public override string ToString()
        {
            return "Independentsoft.Exchange.AttachmentCollection";
        }
    }
}
