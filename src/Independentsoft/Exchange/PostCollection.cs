using System;
using System.Collections;
using System.Collections.Generic;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a collection of Post objects.
    /// </summary>
    public class PostCollection : ICollection
    {
        /// <summary>
        /// The posts are stored untyped. The indexer and ToArray cast back to Post, so only Post
        /// instances, or null, should be added.
        /// </summary>
        private ArrayList list = new ArrayList();

        /// <summary>
        /// Initializes a new instance of the PostCollection class.
        /// </summary>
        public PostCollection()
        {
        }

        /// <summary>
        /// Gets the number of Post objects contained in the PostCollection.
        /// </summary>
        public int Count
        {
            get { return list.Count; }
        }

        /// <summary>
        /// Adds a Post object to the PostCollection object.
        /// </summary>
        /// <param name="post">A Post object.</param>
        public int Add(Post post)
        {
            // Returns the index at which the post was added. Null is accepted.
            return list.Add(post);
        }

        /// <summary>
        /// Adds an array of Post objects to the PostCollection object.
        /// </summary>
        /// <param name="post">An array of Post objects.</param>
        public void Add(Post[] post)
        {
            // A null array throws a NullReferenceException. Null elements are added as they are.
            for (int i = 0; i < post.Length; i++)
            {
                list.Add(post[i]);
            }
        }

        /// <summary>
        /// Adds the elements of another collection to the current PostCollection object.
        /// </summary>
        /// <param name="collection">The collection whose elements should be added to the end of the PostCollection object. The collection itself cannot be null, but it can contain elements that are null.</param>
        public void Add(PostCollection collection)
        {
            // Passing the same collection appends a copy of its current contents, because Count is
            // read once before the loop.
            int count = collection.Count;
            for (int i = 0; i < count; i++)
            {
                list.Add(collection[i]);
            }
        }

        /// <summary>
        /// Gets or sets capacity.
        /// </summary>
        public int Capacity
        {
            get { return list.Capacity; }
            // Setting the capacity below Count throws an ArgumentOutOfRangeException from the
            // ArrayList.
            set { list.Capacity = value; }
        }

        /// <summary>
        /// Removes all Post objects from the PostCollection object.
        /// </summary>
        public void Clear()
        {
            list.Clear();
        }

        /// <summary>
        /// Determines whether a Post is in the PostCollection object.
        /// </summary>
        /// <param name="post">A Post object.</param>
        /// <returns>Whether a Post is in the PostCollection object.</returns>
        public bool Contains(Post post)
        {
            // Contains, IndexOf and Remove compare with Equals. Unless Post overrides Equals, that
            // means reference identity.
            return list.Contains(post);
        }

        /// <summary>
        /// Searches for a Post in the PostCollection object.
        /// </summary>
        /// <param name="post">A Post object.</param>
        /// <returns>The zero-based index of Post object.</returns>
        public int IndexOf(Post post)
        {
            return list.IndexOf(post);
        }

        /// <summary>
        /// Insert a Post in the PostCollection object.
        /// </summary>
        /// <param name="index">The zero-based index of the Post object to get or set.</param>
        /// <param name="post">The new value of the Post object.</param>
        public void Insert(int index, Post post)
        {
            list.Insert(index, post);
        }

        /// <summary>
        /// Removes the first occurrence of a specific Post object from the PostCollection.
        /// </summary>
        /// <param name="post">An object.</param>
        public void Remove(Post post)
        {
            list.Remove(post);
        }

        /// <summary>
        /// Removes the Post object at the specified index of the PostCollection.
        /// </summary>
        /// <param name="index">The zero-based index of the Post object to get or set.</param>
        public void RemoveAt(int index)
        {
            list.RemoveAt(index);
        }

        /// <summary>
        ///  Removes a range of elements from the PostCollection object.
        /// </summary>
        /// <param name="index">The zero-based index of the Post object to get or set.</param>
        /// <param name="count">The number of elements to remove.</param>
        public void RemoveRange(int index, int count)
        {
            list.RemoveRange(index, count);
        }

        /// <summary>
        /// <para>Returns a String that represents the current Object.</para>
        /// </summary>
        /// <returns>A String that represents the current Object.</returns>
        public override string ToString()
        {
            return "Independentsoft.Exchange.PostCollection";
        }

        /// <summary>
        /// <para>Returns an enumerator that iterates through a PostCollection object.</para>
        /// </summary>
        /// <returns>An IEnumerator for the entire PostCollection object.</returns>
        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }

        /// <summary>
        /// Gets or sets the Post object at the specified index of the PostCollection object.
        /// </summary>
        /// <param name="index">The zero-based index of the Post object to get or set.</param>
        /// <returns>The element at the specified index.</returns>
        public Post this[int index]
        {
            // The cast throws an InvalidCastException if a non-Post ever reaches the list.
            get { return (Post)list[index]; }
            set { list[index] = value; }
        }

        /// <summary>
        /// Gets a value that indicates whether access to the PostCollection object is synchronized (thread safe).
        /// </summary>
        public bool IsSynchronized
        {
            get { return false; }
        }

        /// <summary>
        /// Gets an object that can be used to synchronize access to the PostCollection object.
        /// </summary>
        public object SyncRoot
        {
            // Callers who lock on SyncRoot lock this instance. The collection takes no lock of its
            // own.
            get { return this; }
        }

        /// <summary>
        /// <para>Sets the capacity to the actual number of Post objects in the PostCollection object.</para>
        /// </summary>
        public void TrimToSize()
        {
            list.TrimToSize();
        }

        /// <summary>
        /// <para>Copies the entire PostCollection object to a one-dimensional Array object, starting at the specified index of the target array.</para>
        /// </summary>
        /// <param name="array">The one-dimensional Array object that is the destination of the elements copied from PostCollection. The Array must have zero-based indexing.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        public void CopyTo(Array array, int index)
        {
            list.CopyTo(array, index);
        }

        /// <summary>
        /// <para>Copies the entire PostCollection object to a one-dimensional Array object, starting at the specified index of the target array.</para>
        /// </summary>
        /// <param name="array">The one-dimensional Array object that is the destination of the elements copied from PostCollection. The Array must have zero-based indexing.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        public void CopyTo(Post[] array, int index)
        {
            CopyTo((Array)array, index);
        }

        /// <summary>
        /// <para>Returns an array of Post objects in the PostCollection object.</para>
        /// </summary>
        /// <returns>A array of Post objects</returns>
        public Post[] ToArray()
        {
            // The type is looked up by name in the calling assembly. If Post were renamed or
            // moved, GetType would return null and the call would fail.
            return (Post[])list.ToArray(Type.GetType("Independentsoft.Exchange.Post"));
        }
    }
}
