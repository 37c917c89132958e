using System;
using System.Collections;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a collection of ReplyAllItem objects.
    /// </summary>
    public class ReplyAllItemCollection : ICollection
    {
        /// <summary>
        /// Untyped storage. The type is enforced only through the public Add and Insert overloads
        /// and the indexer setter; the non-generic CopyTo accepts any array.
        /// </summary>
        private ArrayList list = new ArrayList();

        /// <summary>
        /// Initializes a new instance of the ReplyAllItemCollection class.
        /// </summary>
        public ReplyAllItemCollection()
        {
        }

        /// <summary>
        /// Adds a ReplyAllItem object to the collection.
        /// </summary>
        /// <param name="replyAllItem">A ReplyAllItem object.</param>
        /// <returns>The index at which the ReplyAllItem object has been added.</returns>
        public int Add(ReplyAllItem replyAllItem)
        {
            return list.Add(replyAllItem);
        }

        /// <summary>
        /// Adds an array of ReplyAllItem objects to the collection.
        /// </summary>
        /// <param name="replyAllItem">An array of ReplyAllItem objects.</param>
        public void Add(ReplyAllItem[] replyAllItem)
        {
            // A null array throws. Null elements are added as they are.
            for (int i = 0; i < replyAllItem.Length; i++)
            {
                list.Add(replyAllItem[i]);
            }
        }

        /// <summary>
        /// Adds a range of ReplyAllItem objects to the end of the collection.
        /// </summary>
        /// <param name="collection">The ReplyAllItem objects which will be added to the end of the collection.</param>
        public void Add(ReplyAllItemCollection collection)
        {
            // Passing this same collection is safe: Count is read once before the loop, so
            // elements added during the loop are not visited again.
            int count = collection.Count;
            for (int i = 0; i < count; i++)
            {
                list.Add(collection[i]);
            }
        }

        /// <summary>
        /// Inserts a ReplyAllItem object into the collection.
        /// </summary>
        /// <param name="index">The location in the collection where you want to add the object.</param>
        /// <param name="replyAllItem">The ReplyAllItem object which will be inserted.</param>
        public void Insert(int index, ReplyAllItem replyAllItem)
        {
            list.Insert(index, replyAllItem);
        }

        /// <summary>
        /// Removes the first occurrence of a specific ReplyAllItem object from the ReplyAllItemCollection.
        /// </summary>
        /// <param name="replyAllItem">The ReplyAllItem object which will be removed.</param>
        public void Remove(ReplyAllItem replyAllItem)
        {
            list.Remove(replyAllItem);
        }

        /// <summary>
        /// Removes the ReplyAllItem object at the specified index from the ReplyAllItemCollection.
        /// </summary>
        /// <param name="index">The zero-based index of the object that should be removed.</param>
        public void RemoveAt(int index)
        {
            list.RemoveAt(index);
        }

        /// <summary>
        /// Removes a range of elements from the ReplyAllItemCollection.
        /// </summary>
        /// <param name="index">The zero-based starting index of the range of elements to remove.</param>
        /// <param name="count">The number of elements to remove.</param>
        public void RemoveRange(int index, int count)
        {
            list.RemoveRange(index, count);
        }

        /// <summary>
        /// Removes all objects from the ReplyAllItemCollection.
        /// </summary>
        public void Clear()
        {
            list.Clear();
        }

        /// <summary>
        /// Determines whether an element is in the ReplyAllItemCollection.
        /// </summary>
        /// <param name="replyAllItem">The ReplyAllItem object to locate in the collection.</param>
        /// <returns>true if the object is found in the collection; otherwise, false.</returns>
        public bool Contains(ReplyAllItem replyAllItem)
        {
            return list.Contains(replyAllItem);
        }

        /// <summary>
        /// Returns the zero-based index of the first occurrence of a ReplyAllItem object in the ReplyAllItemCollection.
        /// </summary>
        /// <param name="replyAllItem">The ReplyAllItem object to locate in the ReplyAllItemCollection.</param>
        /// <returns>The zero-based index of the first occurrence of a ReplyAllItem object in the ReplyAllItemCollection, if found; otherwise, -1.</returns>
        public int IndexOf(ReplyAllItem replyAllItem)
        {
            return list.IndexOf(replyAllItem);
        }

        /// <summary>
        /// Returns an enumerator that can iterate through the ReplyAllItemCollection.
        /// </summary>
        /// <returns>An System.Collections.IEnumerator for the ReplyAllItemCollection.</returns>
        public System.Collections.IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }

        /// <summary>
        /// Sets the capacity to the actual number of objects in the ReplyAllItemCollection.
        /// </summary>
        public void TrimToSize()
        {
            list.TrimToSize();
        }

        /// <summary>
        /// Copies into any one-dimensional array. Element types that cannot hold a ReplyAllItem
        /// make ArrayList.CopyTo throw.
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            list.CopyTo(array, index);
        }

        /// <summary>
        /// Copies the entire ReplyAllItemCollection to a compatible one-dimensional array, starting at the specified index of the target array.
        /// </summary>
        /// <param name="array">The one-dimensional array that is the destination of the copied elements.</param>
        /// <param name="index">The index in array at which copying begins.</param>
        public void CopyTo(ReplyAllItem[] array, int index)
        {
            CopyTo((Array)array, index);
        }

        /// <summary>
        /// Copies the elements of the ReplyAllItemCollection to a new ReplyAllItem array.
        /// </summary>
        /// <returns>An array containing copies of the elements of the ReplyAllItemCollection.</returns>
        public ReplyAllItem[] ToArray()
        {
            // The type is looked up by name in the calling assembly or mscorlib. Renaming or
            // moving ReplyAllItem without updating this string breaks the lookup.
            return (ReplyAllItem[])list.ToArray(Type.GetType("Independentsoft.Exchange.ReplyAllItem"));
        }

        public override string ToString()
        {
            return "Independentsoft.Exchange.ReplyAllItemCollection";
        }


        /// <summary>
        /// The getter cast throws only when a non-null object of another type was stored through
        /// the untyped CopyTo path; a null entry comes back as null.
        /// </summary>
        public ReplyAllItem this[int index]
        {
            get
            {
                return (ReplyAllItem)list[index];
            }
            set
            {
                list[index] = value;
            }
        }

        public int Count
        {
            get
            {
                return list.Count;
            }
        }

        /// <summary>
        /// Gets or sets the number of elements that the ReplyAllItemCollection can contain.
        /// </summary>
        public int Capacity
        {
            get
            {
                return list.Capacity;
            }
            set
            {
                list.Capacity = value;
            }
        }

        /// <summary>
        /// There is no locking, so concurrent writers must synchronise on SyncRoot themselves.
        /// </summary>
        public bool IsSynchronized
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Returns this collection, not the inner list, so external locks on it never guard direct
        /// access to the ArrayList.
        /// </summary>
        public Object SyncRoot
        {
            get
            {
                return this;
            }
        }
    }
}
