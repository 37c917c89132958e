using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a non-generic collection of <see cref="AttachmentInfo"/> objects.
    /// </summary>
    public class AttachmentInfoCollection : ICollection
    {
        /// <summary>
        /// Untyped storage; only AttachmentInfo or null enters through this class.
        /// </summary>
        ArrayList list = new ArrayList();   

        /// <summary>
        /// Adds a <see cref="AttachmentInfo"/> object to the end of the AttachmentInfoCollection.
        /// </summary>
        /// <param name="attachmentInfo"><see cref="AttachmentInfo"/> object to add to the end of the AttachmentInfoCollection.</param>
        /// <returns>The AttachmentInfoCollection index at which the <see cref="AttachmentInfo"/> has been added.</returns>
        public int Add(AttachmentInfo attachmentInfo)
        {
            // Returns the index the item was stored at, equal to Count before the call.
            return list.Add(attachmentInfo);
        }

        /// <summary>
        /// Adds an array of <see cref="AttachmentInfo"/> objects to the end of the AttachmentInfoCollection.
        /// </summary>
        /// <param name="attachmentInfo">Array of <see cref="AttachmentInfo"/> objects to add to the end of the AttachmentInfoCollection.</param>
        public void Add(AttachmentInfo[] attachmentInfo)
        {
            // A null array throws; earlier items stay added.
            for (int i = 0; i < attachmentInfo.Length; i++)
            {
                list.Add(attachmentInfo[i]);
            }
        }

        /// <summary>
        /// Adds a <see cref="AttachmentInfoCollection"/> object to the end of the AttachmentInfoCollection.
        /// </summary>
        /// <param name="collection"><see cref="AttachmentInfoCollection"/> object to add to the end of the AttachmentInfoCollection.</param>
        public void Add(AttachmentInfoCollection collection)
        {
            // Count is read once, so passing this same collection appends its items a single time.
            int count = collection.Count;
            for (int i = 0; i < count; i++)
            {
                list.Add(collection[i]);
            }
        }

        /// <summary>
        /// Inserts a <see cref="AttachmentInfo"/> object into specified index of the AttachmentInfoCollection.
        /// </summary>
        /// <param name="index">The index where the <see cref="AttachmentInfo"/> object should be inserted.</param>
        /// <param name="attachmentInfo"><see cref="AttachmentInfo"/> object to insert into <see cref="AttachmentInfo"/> of the AttachmentInfoCollection.</param>
        public void Insert(int index, AttachmentInfo attachmentInfo)
        {
            // Index may equal Count; outside 0..Count it throws.
            list.Insert(index, attachmentInfo);
        }

        /// <summary>
        /// Removes the <see cref="AttachmentInfo"/> object from the AttachmentInfoCollection.
        /// </summary>
        /// <param name="attachmentInfo"><see cref="AttachmentInfo"/> object to remove from the AttachmentInfoCollection.</param>
        public void Remove(AttachmentInfo attachmentInfo)
        {
            // Removes the first Equals match only; a missing item is ignored.
            list.Remove(attachmentInfo);
        }

        /// <summary>
        /// Removes the <see cref="AttachmentInfo"/> object at the specified index of the AttachmentInfoCollection.
        /// </summary>
        /// <param name="index">Index of the <see cref="AttachmentInfo"/> object to remove.</param>
        public void RemoveAt(int index)
        {
            list.RemoveAt(index);
        }

        /// <summary>
        /// Removes a range of <see cref="AttachmentInfo"/> objects from the AttachmentInfoCollection.
        /// </summary>
        /// <param name="index">Item index where removal starts.</param>
        /// <param name="count">Number of <see cref="AttachmentInfo"/> objects to remove.</param>
        public void RemoveRange(int index, int count)
        {
            // Throws when the range exceeds Count or an argument is negative.
            list.RemoveRange(index, count);
        }

        /// <summary>
        /// Clears the AttachmentInfoCollection.
        /// </summary>
        public void Clear()
        {
            list.Clear();
        }

        /// <summary>
        /// Determines whether an <see cref="AttachmentInfo"/> object is in the AttachmentInfoCollection.
        /// </summary>
        /// <param name="attachmentInfo"><see cref="AttachmentInfo"/> object to locate in the AttachmentInfoCollection. The value can be null.</param>
        /// <returns>true if <see cref="AttachmentInfo"/> is found in the AttachmentInfoCollection; otherwise, false.</returns>
        public bool Contains(AttachmentInfo attachmentInfo)
        {
            return list.Contains(attachmentInfo);
        }

        /// <summary>
        /// Returns specified <see cref="AttachmentInfo"/> object index.
        /// </summary>
        /// <param name="attachmentInfo"><see cref="AttachmentInfo"/> object to locate in the AttachmentInfoCollection.</param>
        /// <returns></returns>
        public int IndexOf(AttachmentInfo attachmentInfo)
        {
            // Returns -1 when absent.
            return list.IndexOf(attachmentInfo);
        }

        /// <summary>
        /// Returns an enumerator that can iterate through a AttachmentInfoCollection.
        /// </summary>
        /// <returns><see cref="IEnumerator"/> for the entire AttachmentInfoCollection.</returns>
        public System.Collections.IEnumerator GetEnumerator()
        {
            // Changing the collection during enumeration makes the enumerator throw.
            return this.list.GetEnumerator();
        }

        /// <summary>
        /// Trims the AttachmentInfoCollection to its actual size.
        /// </summary>
        public void TrimToSize()
        {
            this.list.TrimToSize();
        }

        /// <summary>
        /// Gets/sets <see cref="AttachmentInfo"/> object at the specified index of the AttachmentInfoCollection.
        /// </summary>
        public AttachmentInfo this[int index]
        {
            get
            {
                // A safe cast for items added here; null entries return null.
                return (AttachmentInfo)this.list[index];
            }

            set
            {
                this.list[index] = value;
            }
        }

        
        /// <summary>
        /// Gets the number of elements actually contained in the AttachmentInfoCollection.
        /// </summary>
        public int Count
        {
            get
            {
                return list.Count;
            }
        }
        /// <summary>
        /// Gets or sets the number of elements that the AttachmentInfoCollection can contain.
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
        /// Copies the entire AttachmentInfoCollection to a compatible one-dimensional Array, starting at the specified index of the target array.
        /// </summary>
        /// <param name="array">The one-dimensional Array that is the destination of the elements copied from AttachmentInfoCollection. The Array must have zero-based indexing.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        public void CopyTo(Array array, int index)
        {
            this.list.CopyTo(array, index);
        }
        /// <summary>
        /// Copies the entire AttachmentInfoCollection to a compatible one-dimensional array, starting at the specified index of the target array.
        /// </summary>
        /// <param name="array">The one-dimensional array that is the destination of the elements copied from AttachmentInfoCollection. The Array must have zero-based indexing.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        public void CopyTo(AttachmentInfo[] array, int index)
        {
            CopyTo((Array)array, index);
        }

        /// <summary>
        /// Copies the entire AttachmentInfoCollection to a one-dimensional Array.
        /// </summary>
        /// <returns>An Array containing copies of the <see cref="AttachmentInfo"/> objects in the AttachmentInfoCollection.</returns>
        public AttachmentInfo[] ToArray()
        {
            // The type name has no assembly part, so the lookup works only while AttachmentInfo is
            // in this assembly; a null type makes ToArray throw.
            return (AttachmentInfo[])this.list.ToArray(Type.GetType("Independentsoft.Exchange.AttachmentInfo"));
        }

        /// <summary>
        /// Gets whether the access to interfaces is synchronized (thread safe).
        /// </summary>
        public bool IsSynchronized
        {
            get
            {
                // No internal locking is done.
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
            return "Independentsoft.Exchange.AttachmentInfoCollection";
        }
    }
}
