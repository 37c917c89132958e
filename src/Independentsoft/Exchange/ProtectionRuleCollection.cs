/*
 * Keeps an ordered list of ProtectionRule objects behind typed add, insert, remove, lookup and
 * indexer members, all forwarding to one ArrayList. Rules stay in insertion order, and duplicates
 * and nulls are kept. ArrayList's range and argument exceptions reach callers unchanged. The rules
 * themselves are built only from XML in this assembly, so code outside it fills this collection
 * with rules obtained elsewhere, and no member takes a lock.
 */
using System;
using System.Collections;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a strongly typed collection of ProtectionRule objects.
    /// </summary>
    public class ProtectionRuleCollection : ICollection
    {
        /// <summary>
        /// The only storage, holding entries as plain objects.
        /// </summary>
        private ArrayList list = new ArrayList();

        /// <summary>
        /// Initializes a new instance of the ProtectionRuleCollection class that is empty.
        /// </summary>
        public ProtectionRuleCollection()
        {
        }

        /// <summary>
        /// Adds a ProtectionRule in the end of the ProtectionRuleCollection, and then returns its index in the ProtectionRuleCollection.
        /// </summary>
        /// <param name="rule">The ProtectionRule to add.</param>
        public int Add(ProtectionRule rule)
        {
            // Returns the zero-based position used, equal to Count before the call. The first add
            // returns 0.
            return list.Add(rule);
        }

        /// <summary>
        /// Adds a ProtectionRule array in the end of the ProtectionRuleCollection.
        /// </summary>
        /// <param name="rule">ProtectionRule array to add.</param>
        public void Add(ProtectionRule[] rule)
        {
            // Appends in array order. A null array throws on Length before anything changes, and
            // null elements are stored as null.
            for (int i = 0; i < rule.Length; i++)
            {
                list.Add(rule[i]);
            }
        }

        /// <summary>
        /// Adds a ProtectionRule collection in the end of this collection.
        /// </summary>
        /// <param name="collection">The ProtectionRuleCollection to add.</param>
        public void Add(ProtectionRuleCollection collection)
        {
            // Appends the other collection's rules in their existing order, reading Count once and
            // the indexer each pass.
            for (int i = 0, count = collection.Count; i < count; i++)
            {
                list.Add(collection[i]);
            }
        }

        /// <summary>
        /// Inserts a ProtectionRule in the specified index position in the ProtectionRuleCollection.
        /// </summary>
        /// <param name="index">The index position.</param>
        /// <param name="rule">The ProtectionRule to insert.</param>
        public void Insert(int index, ProtectionRule rule)
        {
            // Index Count appends. A negative index or one beyond Count throws
            // ArgumentOutOfRangeException.
            list.Insert(index, rule);
        }

        /// <summary>
        /// Removes a ProtectionRule from the ProtectionRuleCollection.
        /// </summary>
        /// <param name="rule">The ProtectionRule to remove.</param>
        public void Remove(ProtectionRule rule)
        {
            // Removes the first entry that Equals matches, or nothing. ProtectionRule does not
            // override Equals, so a plain rule matches only the same instance, not another rule
            // with the same name.
            list.Remove(rule);
        }

        /// <summary>
        /// Removes a ProtectionRule from the specified index position.
        /// </summary>
        /// <param name="index">The index number.</param>
        public void RemoveAt(int index)
        {
            // Later rules shift down one place, changing their indexes.
            list.RemoveAt(index);
        }

        /// <summary>
        /// Removes a range of ProtectionRule objects from the ProtectionRuleCollection.
        /// </summary>
        /// <param name="index">The index from which to begin the removal.</param>
        /// <param name="count">The count of entries to remove.</param>
        public void RemoveRange(int index, int count)
        {
            // Deletes count rules beginning at index. A count of 0 is a no-op, and a range past
            // the end throws.
            list.RemoveRange(index, count);
        }

        /// <summary>
        /// The Clear method removes all the ProtectionRule objects from this ProtectionRuleCollection.
        /// </summary>
        public void Clear()
        {
            list.Clear();
        }

        /// <summary>
        /// Determines whether the ProtectionRuleCollection contains a specific ProtectionRule.
        /// </summary>
        /// <param name="rule">The ProtectionRule to search for.</param>
        public bool Contains(ProtectionRule rule)
        {
            // Matches by Equals, the same rule as Remove, so equal-looking rules parsed separately
            // are not found.
            return list.Contains(rule);
        }

        /// <summary>
        /// Returns the index of a ProtectionRule in the ProtectionRuleCollection.
        /// </summary>
        /// <param name="rule">The ProtectionRule to search for.</param>
        public int IndexOf(ProtectionRule rule)
        {
            // Returns -1 when the rule is absent, and the first position when it appears more than
            // once.
            return list.IndexOf(rule);
        }

        /// <summary>
        /// Returns an IEnumerator for the entire ProtectionRuleCollection.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            // Enumerates the live list. Altering the collection during enumeration makes the
            // enumerator throw InvalidOperationException.
            return list.GetEnumerator();
        }

        /// <summary>
        /// The TrimToSize method sets the capacity to the actual number of elements in the ProtectionRuleCollection. 
        /// </summary>
        public void TrimToSize()
        {
            // Cuts capacity down to Count. Later adds grow it again.
            list.TrimToSize();
        }

        /// <summary>
        /// Copies the entire ProtectionRuleCollection to a compatible one-dimensional Array, starting at the specified index of the target array.
        /// </summary>
        /// <param name="array">The one-dimensional Array that is the destination of the elements copied from ProtectionRuleCollection.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        public void CopyTo(Array array, int index)
        {
            // Throws when the array is null, multidimensional, or too small from index onward.
            list.CopyTo(array, index);
        }

        /// <summary>
        /// Copies the entire ProtectionRuleCollection to a compatible one-dimensional Array, starting at the specified index of the target array.
        /// </summary>
        /// <param name="array">The one-dimensional Array that is the destination of the elements copied from ProtectionRuleCollection.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param> 
        public void CopyTo(ProtectionRule[] array, int index)
        {
            ((ICollection)this).CopyTo(array, index);
        }

        /// <summary>
        /// The ToArray method copies the elements of ProtectionRuleCollection to a new ProtectionRule array.
        /// </summary>
        public ProtectionRule[] ToArray()
        {
            // Type.GetType resolves this full name in the calling assembly, so it must match the
            // class's namespace and name. The typed array lets the cast to ProtectionRule[]
            // succeed.
            return (ProtectionRule[])list.ToArray(System.Type.GetType("Independentsoft.Exchange.ProtectionRule"));
        }

        /// <summary>
        /// Returns the string that represents the current ProtectionRuleCollection instance.
        /// </summary>
        public override String ToString()
        {
            // Returns a fixed type name, never the rules.
            return "Independentsoft.Exchange.ProtectionRuleCollection";
        }

        /// <summary>
        /// Gets and sets the item at the specified index from ProtectionRule collection. This property is the indexer for the ProtectionRule class.
        /// </summary>
        /// <param name="index">Item index.</param>
        public ProtectionRule this[int index]
        {
            get
            {
                // Null entries come back as null. The typed members keep other types out.
                return (ProtectionRule)list[index];
            }
            set
            {
                list[index] = value;
            }
        }
        
        /// <summary>
        /// Gets the number of elements contained in the ProtectionRuleCollection collection.
        /// </summary>
        public int Count
        {
            get
            {
                return list.Count;
            }
        }

        /// <summary>
        /// Represents the ProtectionRuleCollection's capacity.
        /// </summary>
        public int Capacity
        {
            get
            {
                // Allocated slots, at least Count.
                return list.Capacity;
            }
            set
            {
                // Values below Count throw ArgumentOutOfRangeException.
                list.Capacity = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether access to the ArrayList is synchronized (thread safe). 
        /// </summary>
        public bool IsSynchronized
        {
            get
            {
                // Always false, because no member synchronizes access.
                return false;
            }
        }

        /// <summary>
        /// Gets an object that can be used to synchronize access to the ArrayList. 
        /// </summary>
        public object SyncRoot
        {
            get
            {
                // The instance itself is the lock object for external synchronization.
                return this;
            }
        }
    }
}
