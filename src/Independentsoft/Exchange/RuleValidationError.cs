/*
 * Reads one Error element, which says why a rule field failed validation, from a shared reader
 * into a field identifier, an error code, a message and the offending value. It also supplies an
 * ArrayList-backed typed collection of such errors. RuleOperationError creates these while walking
 * its ValidationErrors element: the constructor consumes children until the Error end tag, which
 * leaves the reader where the caller's loop expects it. All properties are read-only, so an
 * instance carries only what the server sent, while the collection is filled by hand.
 */
using System;
using System.Xml;
using System.Collections;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a validation error of an inbox rule.
    /// </summary>
    public class RuleValidationError
    {
        /// <summary>
        /// Keeps its default value when FieldUri is missing or empty, so that default can't be told
        /// apart from a server-sent value equal to it.
        /// </summary>
        private RuleFieldUri fieldUri;
        private RuleValidationErrorCode errorCode;
        /// <summary>
        /// Null when the element is absent; an empty element gives an empty string, since
        /// ReadString returns the text as is.
        /// </summary>
        private string errorMessage;
        private string fieldValue;

        /// <summary>
        /// Every property keeps its default and has no setter, so an instance made this way stays
        /// empty.
        /// </summary>
        public RuleValidationError()
        {
           
        }

        /// <summary>
        /// The reader must be on the Error start element; on return it sits on the Error end tag,
        /// or on the element itself when it is empty.
        /// </summary>
        internal RuleValidationError(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                // Children are matched by local name in Message.Namespace; any other child is
                // stepped over node by node.
                if (reader.IsStartElement())
                {
                    if (reader.LocalName == "FieldUri" && reader.NamespaceURI == Message.Namespace)
                    {
                        string fieldUriValue = reader.ReadString();

                        if (fieldUriValue != null && fieldUriValue.Length > 0)
                        {
                            // EnumUtil turns the text into a RuleFieldUri; how it treats an
                            // unknown name decides whether the whole response parse fails.
                            fieldUri = EnumUtil.ParseRuleFieldUri(fieldUriValue);
                        }
                    }
                    else if (reader.LocalName == "ErrorCode" && reader.NamespaceURI == Message.Namespace)
                    {
                        string errorCodeString = reader.ReadString();

                        if (errorCodeString != null && errorCodeString.Length > 0)
                        {
                            // Guarded like FieldUri: an empty ErrorCode leaves the default code in
                            // place.
                            errorCode = EnumUtil.ParseRuleValidationErrorCode(errorCodeString);
                        }
                    }
                    else if (reader.LocalName == "ErrorMessage" && reader.NamespaceURI == Message.Namespace)
                    {
                        errorMessage = reader.ReadString();
                    }
                    else if (reader.LocalName == "FieldValue" && reader.NamespaceURI == Message.Namespace)
                    {
                        fieldValue = reader.ReadString();
                    }
                }

                // Error is also the name the RuleOperationError loop looks for, so stopping
                // exactly on this end tag keeps the two loops in step.
                if (reader.LocalName == "Error" && reader.NamespaceURI == Message.Namespace)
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
        /// Gets a RuleFieldUri object that contains information about a field that caused the validation error.
        /// </summary>
        public RuleFieldUri FieldUri
        {
            get { return fieldUri; }
        }

        /// <summary>
        /// Gets the error code of the validation error.
        /// </summary>
        public RuleValidationErrorCode ErrorCode
        {
            get { return errorCode; }
        }

        /// <summary>
        /// Gets a localized error message that is returned by the server.
        /// </summary>
        public string ErrorMessage
        {
            get { return errorMessage; }
        }

        /// <summary>
        /// Gets a localized value of the field that caused the validation error.
        /// </summary>
        public string FieldValue
        {
            get { return fieldValue; }
        }
    }

    /// <summary>
    /// Represents a generic collection of RuleValidationError objects that can be individually accessed by index.
    /// </summary>
    public class RuleValidationErrorCollection : ICollection
    {
        /// <summary>
        /// Untyped list; only the typed members add to it, which keeps the casts in the indexer and
        /// ToArray valid.
        /// </summary>
        private ArrayList list = new ArrayList();

        /// <summary>
        /// Starts empty with ArrayList's default capacity.
        /// </summary>
        public RuleValidationErrorCollection()
        {
           
        }

        /// <summary>
        /// Adds a RuleValidationError to the end of the collection.
        /// </summary>
        /// <param name="error">RuleValidationError to add.</param>
        /// <returns>The RuleValidationErrorCollection index at which the value has been added.</returns>
        public int Add(RuleValidationError error)
        {
            // Returns the new element's index, equal to Count before the call; the third error
            // added returns 2.
            return list.Add(error);
        }

        /// <summary>
        /// Copies the elements of a RuleValidationError array to the end of the collection.
        /// </summary>
        /// <param name="error">The one-dimensional RuleValidationError array whose elements should be added to the end of the collection.</param>
        public void Add(RuleValidationError[] error)
        {
            // Appends in array order; a null array throws at error.Length before anything is
            // added.
            for (int i = 0; i < error.Length; i++)
            {
                list.Add(error[i]);
            }
        }

        /// <summary>
        /// Copies the elements of a RuleValidationErrorCollection to the end of the collection.
        /// </summary>
        /// <param name="collection">The RuleValidationErrorCollection whose elements should be added to the end of the collection.</param>
        public void Add(RuleValidationErrorCollection collection)
        {
            for (int i = 0, count = collection.Count; i < count; i++)
            {
                // Elements are added by reference, so both collections then hold the same error
                // objects.
                list.Add(collection[i]);
            }
        }

        /// <summary>
        /// Inserts an element into the RuleValidationErrorCollection at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which error should be inserted.</param>
        /// <param name="error">The RuleValidationError to insert.</param>
        public void Insert(int index, RuleValidationError error)
        {
            // An index equal to Count appends; negative or larger values throw
            // ArgumentOutOfRangeException.
            list.Insert(index, error);
        }

        /// <summary>
        /// Removes the first occurrence of a specific RuleValidationError from the collection.
        /// </summary>
        /// <param name="error">RuleValidationError to remove.</param>
        public void Remove(RuleValidationError error)
        {
            // Removes by Equals, which RuleValidationError does not override, so only the same
            // instance matches; absent items are ignored.
            list.Remove(error);
        }

        /// <summary>
        /// Removes the first occurrence of a specific RuleValidationError from the collection.
        /// </summary>
        /// <param name="index">Index of RuleValidationError to remove.</param>
        public void RemoveAt(int index)
        {
            // Removes by position and shifts later elements down by one; in a list of 4,
            // RemoveAt(1) moves the old index 2 to index 1.
            list.RemoveAt(index);
        }

        /// <summary>
        /// Removes the range of elements with a specified RuleValidationError from the collection.
        /// </summary>
        /// <param name="index">Index of the first RuleValidationError to remove.</param>
        /// <param name="count">Number of RuleValidationErrors to remove.</param>
        public void RemoveRange(int index, int count)
        {
            // Throws ArgumentException when index plus count passes Count; with Count 3, (1, 2)
            // removes everything but the first element.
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
        /// Determines whether a specified RuleValidationError is in the collection.
        /// </summary>
        /// <param name="error">The RuleValidationError to locate in the collection.</param>
        /// <returns>true if error is found in the collection; otherwise, false.</returns>
        public bool Contains(RuleValidationError error)
        {
            // Reference comparison, so two errors with the same code and message are still
            // distinct.
            return list.Contains(error);
        }

        /// <summary>
        /// Searches the collection for a specified RuleValidationError and returns the zero-based index of the first occurrence.
        /// </summary>
        /// <param name="error">The RuleValidationError to locate in the collection.</param>
        /// <returns>The zero-based index of the first occurrence of error in the collection, if found; otherwise, -1.</returns>
        public int IndexOf(RuleValidationError error)
        {
            return list.IndexOf(error);
        }

        /// <summary>
        /// Returns an enumerator that can iterate through the RuleValidationError collection.
        /// </summary>
        /// <returns>An IEnumerator for the entire RuleValidationErrorCollection.</returns>
        public IEnumerator GetEnumerator()
        {
            // Modifying the collection during enumeration makes the enumerator throw
            // InvalidOperationException.
            return list.GetEnumerator();
        }

        /// <summary>
        /// Sets the capacity to the actual number of elements in the RuleValidationError collection.
        /// </summary>
        public void TrimToSize()
        {
            // Only shrinks reserved capacity; Count and contents are unchanged.
            list.TrimToSize();
        }

        /// <summary>
        /// Copies the entire collection to a compatible one-dimensional Array, starting at the specified index of the target array.
        /// </summary>
        /// <param name="array">The one-dimensional Array that is the destination of the elements copied from the collection. The Array must have zero-based indexing.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        public void CopyTo(Array array, int index)
        {
            // Throws if array lacks room from index for Count elements or its element type can't
            // hold RuleValidationError.
            list.CopyTo(array, index);
        }

        /// <summary>
        /// Copies the entire collection to a compatible one-dimensional RuleValidationError array, starting at the specified index of the target array.
        /// </summary>
        /// <param name="array">The one-dimensional RuleValidationError array that is the destination of the elements copied from the collection. The array must have zero-based indexing.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        public void CopyTo(RuleValidationError[] array, int index)
        {
            ((ICollection)this).CopyTo(array, index);
        }

        /// <summary>
        /// Copies the collection to a new array.
        /// </summary>
        /// <returns>RuleValidationError[]</returns>
        public RuleValidationError[] ToArray()
        {
            // Type.GetType resolves this unqualified name only in the calling assembly or
            // mscorlib, so the string must track the class's namespace and name. The returned
            // array is independent of later changes.
            return (RuleValidationError[])list.ToArray(Type.GetType("Independentsoft.Exchange.RuleValidationError"));
        }

        /// <summary>
        /// Returns a fully qualified type name of an instance of an System.Object.
        /// </summary>
        /// <returns>A string that contains a fully qualified type name.</returns>        
        public override string ToString()
        {
            // Fixed text; the errors held are not described.
            return "Independentsoft.Exchange.RuleValidationErrorCollection";
        }

        /// <summary>
        /// Gets and sets the RuleValidationError at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the RuleValidationError to get or set.</param>
        /// <value>The RuleValidationError at the specified index.</value>
        public RuleValidationError this[int index]
        {
            // The cast holds because only RuleValidationError values are stored; out-of-range
            // indexes throw ArgumentOutOfRangeException.
            get { return (RuleValidationError)list[index]; }
            set { list[index] = value; }
        }

        /// <summary>
        /// Gets the number of elements contained in the RuleValidationError collection.
        /// </summary>
        public int Count
        {
            get { return list.Count; }
        }

        /// <summary>
        /// Gets and sets the number of elements the RuleValidationError collection can contain.
        /// </summary>
        public int Capacity
        {
            get { return list.Capacity; }
            // Values below Count throw ArgumentOutOfRangeException.
            set { list.Capacity = value; }
        }

        /// <summary>
        /// Gets a value indicating whether access to the collection is synchronized (thread safe).
        /// </summary>
        public bool IsSynchronized
        {
            // There is no built-in locking; code sharing the collection across threads must lock
            // SyncRoot.
            get { return false; }
        }

        /// <summary>
        /// Gets an object that can be used to synchronize access to the collection.
        /// </summary>
        public object SyncRoot
        {
            // The instance itself is the lock object.
            get { return this; }
        }
    }
}
