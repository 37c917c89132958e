/*
 * Keeps an ordered list of AuthenticationMethod objects in an ArrayList and exposes it through
 * typed members, so outside code can only add or store AuthenticationMethod references or null.
 * Most members pass straight through to the ArrayList and keep its rules: zero-based indexes,
 * ArgumentOutOfRangeException for bad positions, Equals-based searching, and duplicates and nulls
 * allowed. It implements the non-generic ICollection, so it can be enumerated and copied like any
 * ArrayList, but it offers no locking of its own.
 */
using System;
using System.Collections;

namespace Independentsoft.Exchange.Autodiscover
{
    /// <summary>
    /// Strong-typed collection of AuthenticationMethod objects.
    /// </summary>
    public class AuthenticationMethodCollection : ICollection
    {
        /// <summary>
        /// Holds the elements in insertion order. Every typed member writes AuthenticationMethod or
        /// null, so the casts in the indexer and in ToArray always succeed.
        /// </summary>
        private ArrayList list = new ArrayList();

        /// <summary>
        /// Initializes a new instance of the AuthenticationMethodCollection class.
        /// </summary>
        public AuthenticationMethodCollection() { }

        /// <summary>
        /// Adds an AuthenticationMethod object to the end of the AuthenticationMethodCollection.
        /// </summary>
        /// <param name="method">The AuthenticationMethod object to be added to the end of the AuthenticationMethodCollection.</param>
        /// <returns>The AuthenticationMethodCollection index at which the value has been added.</returns>
        public int Add(AuthenticationMethod method)
        {
            // The returned value is the new element's index, which is Count before the call; for
            // example, adding to a list of three returns 3.
            return list.Add(method);
        }

        /// <summary>
        /// Adds an array of AuthenticationMethod objects to the end of the AuthenticationMethodCollection.
        /// </summary>
        /// <param name="method">An array of AuthenticationMethod objects to be added to the end of the AuthenticationMethodCollection.</param>
        public void Add(AuthenticationMethod[] method)
        {
            // Elements are appended one by one in array order. A null array fails on the Length
            // read with NullReferenceException, while null entries inside it are stored as they
            // are.
            for (int i = 0; i < method.Length; i++)
            {
                list.Add(method[i]);
            }
        }

        /// <summary>
        /// Adds the elements of an AuthenticationMethodCollection to the end of the AuthenticationMethodCollection.
        /// </summary>
        /// <param name="collection">The AuthenticationMethodCollection whose elements should be added to the end of the AuthenticationMethodCollection.</param>
        public void Add(AuthenticationMethodCollection collection)
        {
            // Copies by index through the other collection's typed indexer, so the references are
            // shared, not cloned, and the order is kept.
            for (int i = 0, count = collection.Count; i < count; i++)
            {
                list.Add(collection[i]);
            }
        }

        /// <summary>
        /// Inserts an element into the AuthenticationMethodCollection at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which the AuthenticationMethod should be inserted.</param>
        /// <param name="method">The AuthenticationMethod to insert.</param>
        public void Insert(int index, AuthenticationMethod method)
        {
            // Valid indexes run from 0 to Count, where Count appends at the end. Elements from the
            // index onward shift up by one.
            list.Insert(index, method);
        }

        /// <summary>
        /// Removes the first occurrence of a specific AuthenticationMethod.
        /// </summary>
        /// <param name="method">The AuthenticationMethod to remove from the AuthenticationMethodCollection.</param>
        public void Remove(AuthenticationMethod method)
        {
            // Removes only the first element that Equals the argument, and does nothing when there
            // is no match.
            list.Remove(method);
        }

        /// <summary>
        /// Removes the AuthenticationMethod at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the AuthenticationMethod to remove.</param>
        public void RemoveAt(int index)
        {
            // Elements after the index shift down by one; an index outside 0 to Count minus one
            // throws ArgumentOutOfRangeException.
            list.RemoveAt(index);
        }

        /// <summary>
        /// Removes a range of AuthenticationMethod objects from the AuthenticationMethodCollection.
        /// </summary>
        /// <param name="index">The zero-based starting index of the range of AuthenticationMethod objects to remove.</param>
        /// <param name="count">The number of AuthenticationMethod objects to remove.</param>
        public void RemoveRange(int index, int count)
        {
            // For example, on [a, b, c, d], RemoveRange(1, 2) leaves [a, d]. The range must lie
            // entirely within the list, or the call throws.
            list.RemoveRange(index, count);
        }

        /// <summary>
        /// Removes all objects from the AuthenticationMethodCollection.
        /// </summary>
        public void Clear()
        {
            list.Clear();
        }

        /// <summary>
        /// Determines whether a AuthenticationMethod is in the AuthenticationMethodCollection.
        /// </summary>
        /// <param name="method">The AuthenticationMethod to locate in the AuthenticationMethodCollection.</param>
        /// <returns>true if item is found in the AuthenticationMethodCollection; otherwise, false.</returns>
        public bool Contains(AuthenticationMethod method)
        {
            // Matching uses Equals, so the result depends on how AuthenticationMethod defines
            // equality. A null argument finds a stored null.
            return list.Contains(method);
        }

        /// <summary>
        /// Searches for the specified AuthenticationMethod and returns the zero-based index of the first occurrence within the AuthenticationMethodCollection.
        /// </summary>
        /// <param name="method">The AuthenticationMethod to locate in the AuthenticationMethodCollection</param>
        /// <returns>The zero-based index of the first occurrence of item within the entire AuthenticationMethodCollection if found; otherwise, -1.</returns>
        public int IndexOf(AuthenticationMethod method)
        {
            // Uses the same Equals comparison as Contains, and returns -1 when nothing matches.
            return list.IndexOf(method);
        }

        /// <summary>
        /// Returns an enumerator that can iterate through the AuthenticationMethodCollection.
        /// </summary>
        /// <returns>An System.Collections.IEnumerator for the entire AuthenticationMethodCollection</returns>
        public IEnumerator GetEnumerator()
        {
            // This is the ArrayList's own enumerator, so adding or removing elements during
            // enumeration makes the next MoveNext throw InvalidOperationException.
            return list.GetEnumerator();
        }

        /// <summary>
        /// Sets the capacity to the actual number of elements in the AuthenticationMethodCollection.
        /// </summary>
        public void TrimToSize()
        {
            // Only shrinks the unused storage; Count and the elements are unchanged.
            list.TrimToSize();
        }

        /// <summary>
        /// Copies the elements of the AuthenticationMethodCollection to an System.Array, starting at a particular System.Array index.
        /// </summary>
        /// <param name="array">The one-dimensional System.Array that is the destination of the elements copied from the AuthenticationMethodCollection. The System.Array must have zero-based indexing.</param>
        /// <param name="index"> The zero-based index in array at which copying begins.</param>
        public void CopyTo(Array array, int index)
        {
            list.CopyTo(array, index);
        }

        /// <summary>
        /// Copies the elements of the AuthenticationMethodCollection to an System.Array, starting at a particular System.Array index.
        /// </summary>
        /// <param name="array">The one-dimensional Array that is the destination of the elements copied from the AuthenticationMethodCollection. The Array must have zero-based indexing.</param>
        /// <param name="index"> The zero-based index in array at which copying begins.</param>
        public void CopyTo(AuthenticationMethod[] array, int index)
        {
            // The cast to Array is needed to reach the other overload. Without it, overload
            // resolution would pick this more specific method again and recurse without end.
            CopyTo((Array)array, index);
        }

        /// <summary>
        /// Copies the elements of the AuthenticationMethodCollection to a new AuthenticationMethod array.
        /// </summary>
        /// <returns>An AuthenticationMethod array containing copies of the elements of the AuthenticationMethodCollection.</returns>
        public AuthenticationMethod[] ToArray()
        {
            // Passing the element type makes ArrayList build a real AuthenticationMethod array
            // instead of an object array, which is why the cast to AuthenticationMethod[] holds.
            // An empty collection gives an empty array.
            return (AuthenticationMethod[])list.ToArray(System.Type.GetType("Independentsoft.Exchange.Autodiscover.AuthenticationMethod"));
        }

        /// <summary>
        /// Returns the fixed type name, not a listing of the elements.
        /// </summary>
        public override string ToString()
        {
            return "Independentsoft.Exchange.Autodiscover.AuthenticationMethodCollection";
        }

        /// <summary>
        /// Gets object from the AuthenticationMethodCollection with specified index.
        /// </summary>
        public AuthenticationMethod this[int index]
        {
            get
            {
                // The getter casts the stored object back to AuthenticationMethod. The setter
                // replaces an existing slot and cannot grow the list; both require an index from 0
                // to Count minus one.
                return (AuthenticationMethod)list[index];
            }
            set
            {
                list[index] = value;
            }
        }

        /// <summary>
        /// Gets a value indicating the number of objects contained in the AuthenticationMethodCollection instance.
        /// </summary>
        public int Count
        {
            get
            {
                return list.Count;
            }
        }

        /// <summary>
        /// Gets a value indicating the total number of elements the internal data structure can hold without resizing.
        /// </summary>
        public int Capacity
        {
            get
            {
                return list.Capacity;
            }
            // ArrayList rejects a capacity smaller than Count with ArgumentOutOfRangeException.
            set
            {
                list.Capacity = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether access to the AuthenticationMethodCollection is synchronized (thread safe).
        /// </summary>
        public bool IsSynchronized
        {
            get
            {
                // Always false: no member takes a lock.
                return false;
            }
        }

        /// <summary>
        /// Gets an object that can be used to synchronize access to the AuthenticationMethodCollection.
        /// </summary>
        public object SyncRoot
        {
            get
            {
                // Returns the collection itself, so callers that share it across threads must lock
                // on the instance around every use, enumeration included.
                return this;
            }
        }
    }
}
