/*
 * Reads one RuleOperationError element from a shared forward-only XML reader into an operation
 * index and a list of RuleValidationError objects, and supplies an ArrayList-backed typed
 * collection for holding such errors. The caller drives parsing: the internal constructor expects
 * the reader to sit on the RuleOperationError start element. It hands each nested Error element to
 * RuleValidationError, which consumes it on the same reader. It stops on the RuleOperationError
 * end tag or empty element, so the caller's own loop can continue from there. The public members
 * only expose what parsing stored, and the collection class is filled by hand, independent of the
 * parser.
 */
using System;
using System.Xml;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Specifies a collection of errors that occurred when an <see cref="Service.UpdateInboxRules(bool, InboxRule[], NotificationCallback, object)">UpdateInboxRules</see> operation is run.
    /// </summary>
    public class RuleOperationError
    {
        /// <summary>
        /// Stays 0 when the OperationIndex element is missing or empty, so a 0 here can't tell an
        /// absent index from the first operation.
        /// </summary>
        private int operationIndex;
        /// <summary>
        /// Created up front so ValidationErrors is never null; errors are appended in the order
        /// their Error elements appear in the response.
        /// </summary>
        private IList<RuleValidationError> validationErrors = new List<RuleValidationError>();

        /// <summary>
        /// OperationIndex stays 0 with no way to set it; ValidationErrors starts empty but, being
        /// the live list, can still be filled by callers.
        /// </summary>
        public RuleOperationError()
        {

        }

        /// <summary>
        /// The reader must be positioned on the RuleOperationError start element; on return it
        /// rests on that element's end tag, or on the element itself if it was written empty.
        /// </summary>
        internal RuleOperationError(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            // Walks node by node until the closing RuleOperationError; any element not matched
            // below is stepped over without error, so unknown children are ignored.
            while (true)
            {
                // IsStartElement also moves past whitespace and comments to the next content node,
                // so the name checks below see real elements.
                if (reader.IsStartElement())
                {
                    if (reader.LocalName == "OperationIndex" && reader.NamespaceURI == Message.Namespace)
                    {
                        // ReadString consumes the element's text and leaves the reader on its end
                        // tag, which the loop later steps over with Read.
                        string operationIndexString = reader.ReadString();

                        if (operationIndexString != null && operationIndexString.Length > 0)
                        {
                            // Invariant culture keeps digit parsing independent of the machine's
                            // locale; text such as "abc" throws FormatException and a value beyond
                            // Int32 range throws OverflowException, aborting the whole response
                            // parse.
                            operationIndex = Int32.Parse(operationIndexString, CultureInfo.InvariantCulture);
                        }
                    }
                    else if (reader.LocalName == "ValidationErrors" && reader.NamespaceURI == Message.Namespace)
                    {
                        // Inner loop over the ValidationErrors children; it ends on the
                        // ValidationErrors end tag, or at once for an empty ValidationErrors
                        // element, so three Error children give three entries and none give an
                        // empty list.
                        while (true)
                        {
                            if (reader.IsStartElement())
                            {
                                if (reader.LocalName == "Error" && reader.NamespaceURI == Message.Namespace)
                                {
                                    // RuleValidationError reads up to the matching Error end tag,
                                    // so after it returns the reader is past that error's children
                                    // and this loop resumes with the next sibling.
                                    RuleValidationError error = new RuleValidationError(reader);
                                    validationErrors.Add(error);
                                }
                            }

                            // Checked on every node, including the ValidationErrors start node
                            // itself, which is how an empty element breaks out before Read would
                            // step beyond it.
                            if (reader.LocalName == "ValidationErrors" && reader.NamespaceURI == Message.Namespace)
                            {
                                if (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement)
                                {
                                    break;
                                }
                            }

                            reader.Read();
                        }
                    }
                }

                // Runs on every node; the break leaves the reader on this end tag so the caller's
                // loop, not this one, decides what to read next. Without it the loop would read on
                // into sibling elements.
                if (reader.LocalName == "RuleOperationError" && reader.NamespaceURI == Message.Namespace)
                {
                    if (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement)
                    {
                        break;
                    }
                }

                reader.Read();
            }
        }

        /// <summary>
        /// Gets the index of an inbox rule operation that caused the error.
        /// </summary>
        public int OperationIndex
        {
            get { return operationIndex; }
        }

        /// <summary>
        /// Gets validation errors that occurred when an <see cref="Service.UpdateInboxRules(bool, InboxRule[], NotificationCallback, object)">UpdateInboxRules</see> operation is run.
        /// </summary>
        public IList<RuleValidationError> ValidationErrors
        {
            // Returns the live list, not a copy, so changes made by any caller are visible to
            // every later reader of this property.
            get { return validationErrors; }
        }
    }

    /// <summary>
    /// Represents a generic collection of RuleOperationError objects that can be individually accessed by index.
    /// </summary>
    public class RuleOperationErrorCollection : ICollection
    {
        /// <summary>
        /// Untyped storage; the typed Add, Insert and indexer are what keep every element a
        /// RuleOperationError, which the casts in the indexer and ToArray rely on.
        /// </summary>
        private ArrayList list = new ArrayList();

        /// <summary>
        /// Initializes a new instance of the RuleOperationErrorCollection class.
        /// </summary>
        public RuleOperationErrorCollection()
        {

        }

        /// <summary>
        /// Adds a RuleOperationError to the end of the collection.
        /// </summary>
        /// <param name="error">RuleOperationError to add.</param>
        /// <returns>The RuleOperationErrorCollection index at which the value has been added.</returns>
        public int Add(RuleOperationError error)
        {
            // Returns the zero-based position, which equals Count before the call; adding to a
            // collection of 2 returns 2. Null is accepted and stored.
            return list.Add(error);
        }

        /// <summary>
        /// Copies the elements of a RuleOperationError array to the end of the collection.
        /// </summary>
        /// <param name="error">The one-dimensional RuleOperationError array whose elements should be added to the end of the collection.</param>
        public void Add(RuleOperationError[] error)
        {
            // A null array throws NullReferenceException at error.Length before anything is added;
            // null elements inside the array are stored as they are.
            for (int i = 0; i < error.Length; i++)
            {
                list.Add(error[i]);
            }
        }

        /// <summary>
        /// Copies the elements of a RuleOperationErrorCollection to the end of the collection.
        /// </summary>
        /// <param name="collection">The RuleOperationErrorCollection whose elements should be added to the end of the collection.</param>
        public void Add(RuleOperationErrorCollection collection)
        {
            // Reads through the other collection's indexer, so the same error objects end up in
            // both collections rather than copies.
            for (int i = 0, count = collection.Count; i < count; i++)
            {
                list.Add(collection[i]);
            }
        }

        /// <summary>
        /// Inserts an element into the RuleOperationErrorCollection at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which error should be inserted.</param>
        /// <param name="error">The RuleOperationError to insert.</param>
        public void Insert(int index, RuleOperationError error)
        {
            // index may equal Count to append; values outside 0..Count make ArrayList throw
            // ArgumentOutOfRangeException.
            list.Insert(index, error);
        }

        /// <summary>
        /// Removes the first occurrence of a specific RuleOperationError from the collection.
        /// </summary>
        /// <param name="error">RuleOperationError to remove.</param>
        public void Remove(RuleOperationError error)
        {
            // Matches with Equals, which RuleOperationError does not override, so only the same
            // instance is removed; an item that isn't present is silently ignored.
            list.Remove(error);
        }

        /// <summary>
        /// Removes the first occurrence of a specific RuleOperationError from the collection.
        /// </summary>
        /// <param name="index">Index of RuleOperationError to remove.</param>
        public void RemoveAt(int index)
        {
            list.RemoveAt(index);
        }

        /// <summary>
        /// Removes the range of elements with a specified RuleOperationError from the collection.
        /// </summary>
        /// <param name="index">Index of the first RuleOperationError to remove.</param>
        /// <param name="count">Number of RuleOperationErrors to remove.</param>
        public void RemoveRange(int index, int count)
        {
            // Throws if index or count is negative or index plus count exceeds Count; with Count
            // 5, (3, 2) removes the last two and (4, 2) throws ArgumentException.
            list.RemoveRange(index, count);
        }

        /// <summary>
        /// Removes all elements from the collection.
        /// </summary>
        public void Clear()
        {
            list.Clear();
        }

        /// <summary>
        /// Determines whether a specified RuleOperationError is in the collection.
        /// </summary>
        /// <param name="error">The RuleOperationError to locate in the collection.</param>
        /// <returns>true if error is found in the collection; otherwise, false.</returns>
        public bool Contains(RuleOperationError error)
        {
            // Also a reference comparison, so a separately parsed error with identical content is
            // not found.
            return list.Contains(error);
        }

        /// <summary>
        /// Searches the collection for a specified RuleOperationError and returns the zero-based index of the first occurrence.
        /// </summary>
        /// <param name="error">The RuleOperationError to locate in the collection.</param>
        /// <returns>The zero-based index of the first occurrence of error in the collection, if found; otherwise, -1.</returns>
        public int IndexOf(RuleOperationError error)
        {
            return list.IndexOf(error);
        }

        /// <summary>
        /// Returns an enumerator that can iterate through the RuleOperationError collection.
        /// </summary>
        /// <returns>An IEnumerator for the entire RuleOperationErrorCollection.</returns>
        public IEnumerator GetEnumerator()
        {
            // ArrayList's enumerator throws InvalidOperationException on the next MoveNext if the
            // collection is changed while enumerating.
            return list.GetEnumerator();
        }

        /// <summary>
        /// Sets the capacity to the actual number of elements in the RuleOperationError collection.
        /// </summary>
        public void TrimToSize()
        {
            list.TrimToSize();
        }

        /// <summary>
        /// Copies the entire collection to a compatible one-dimensional Array, starting at the specified index of the target array.
        /// </summary>
        /// <param name="array">The one-dimensional Array that is the destination of the elements copied from the collection. The Array must have zero-based indexing.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        public void CopyTo(Array array, int index)
        {
            // The destination must have room for Count elements from index onward and an element
            // type that can hold RuleOperationError, otherwise ArrayList throws.
            list.CopyTo(array, index);
        }

        /// <summary>
        /// Copies the entire collection to a compatible one-dimensional RuleOperationError array, starting at the specified index of the target array.
        /// </summary>
        /// <param name="array">The one-dimensional RuleOperationError array that is the destination of the elements copied from the collection. The array must have zero-based indexing.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        public void CopyTo(RuleOperationError[] array, int index)
        {
            ((ICollection)this).CopyTo(array, index);
        }

        /// <summary>
        /// Copies the collection to a new array.
        /// </summary>
        /// <returns>RuleOperationError[]</returns>
        public RuleOperationError[] ToArray()
        {
            // The type name is not assembly-qualified, so Type.GetType searches only the calling
            // assembly and mscorlib; renaming or moving RuleOperationError means updating this
            // string. The result is a new array that later changes to the collection don't affect.
            return (RuleOperationError[])list.ToArray(Type.GetType("Independentsoft.Exchange.RuleOperationError"));
        }

        /// <summary>
        /// Returns a fully qualified type name of an instance of an System.Object.
        /// </summary>
        /// <returns>A string that contains a fully qualified type name.</returns>        
        public override string ToString()
        {
            // Returns a fixed name regardless of contents, so it gives no information about the
            // errors held.
            return "Independentsoft.Exchange.RuleOperationErrorCollection";
        }

        /// <summary>
        /// Gets and sets the RuleOperationError at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the RuleOperationError to get or set.</param>
        /// <value>The RuleOperationError at the specified index.</value>
        public RuleOperationError this[int index]
        {
            // Index must lie within 0..Count-1 or ArrayList throws ArgumentOutOfRangeException;
            // the setter replaces a slot in place and can't append.
            get { return (RuleOperationError)list[index]; }
            set { list[index] = value; }
        }

        /// <summary>
        /// Gets the number of elements contained in the RuleOperationError collection.
        /// </summary>
        public int Count
        {
            get { return list.Count; }
        }

        /// <summary>
        /// Gets and sets the number of elements the RuleOperationError collection can contain.
        /// </summary>
        public int Capacity
        {
            get { return list.Capacity; }
            // Setting a value below Count throws ArgumentOutOfRangeException; this changes only
            // reserved space, never Count.
            set { list.Capacity = value; }
        }

        /// <summary>
        /// Gets a value indicating whether access to the collection is synchronized (thread safe).
        /// </summary>
        public bool IsSynchronized
        {
            // No locking is done internally; code sharing the collection across threads must lock
            // on SyncRoot itself.
            get { return false; }
        }

        /// <summary>
        /// Gets an object that can be used to synchronize access to the collection.
        /// </summary>
        public object SyncRoot
        {
            // Returns the collection itself, so a lock on SyncRoot and a lock on the instance are
            // the same lock.
            get { return this; }
        }
    }
}
