/*
 * Keeps Rule objects in insertion order in an untyped ArrayList and offers typed add, insert,
 * remove, lookup and copy operations over it, casting back to Rule on reads. Enumeration, Count,
 * CopyTo and the sync members fulfil ICollection. The collection reports itself as unsynchronized
 * and returns itself as SyncRoot.
 */
using System;
using System.Collections;

namespace Independentsoft.Exchange
{
    public class RuleCollection : ICollection
    {
        private ArrayList list = new ArrayList();

        public RuleCollection()
        {
        }

        /// <summary>
        /// Returns the zero-based index where the rule was stored, which equals the Count before
        /// the call.
        /// </summary>
        public int Add(Rule rule)
        {
            return list.Add(rule);
        }

        /// <summary>
        /// Appends the array's rules in array order after any existing rules.
        /// </summary>
        public void Add(Rule[] rule)
        {
            for (int i = 0; i < rule.Length; i++)
            {
                list.Add(rule[i]);
            }
        }

        /// <summary>
        /// Count is read once before the loop, so passing this same collection appends each of its
        /// rules once.
        /// </summary>
        public void Add(RuleCollection collection)
        {
            for (int i = 0, count = collection.Count; i < count; i++)
            {
                list.Add(collection[i]);
            }
        }

        public void Insert(int index, Rule rule)
        {
            list.Insert(index, rule);
        }

        /// <summary>
        /// Removes only the first element equal to rule, and does nothing if there is none.
        /// </summary>
        public void Remove(Rule rule)
        {
            list.Remove(rule);
        }

        public void RemoveAt(int index)
        {
            list.RemoveAt(index);
        }

        public void RemoveRange(int index, int count)
        {
            list.RemoveRange(index, count);
        }

        public void Clear()
        {
            list.Clear();
        }

        public bool Contains(Rule rule)
        {
            return list.Contains(rule);
        }

        /// <summary>
        /// Returns -1 when the rule is absent.
        /// </summary>
        public int IndexOf(Rule rule)
        {
            return list.IndexOf(rule);
        }

        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }

        public void TrimToSize()
        {
            list.TrimToSize();
        }

        public void CopyTo(Array array, int index)
        {
            list.CopyTo(array, index);
        }

        /// <summary>
        /// Goes through the ICollection interface to the untyped CopyTo above, which delegates to
        /// ArrayList.CopyTo. The target array needs room for Count elements starting at index.
        /// </summary>
        public void CopyTo(Rule[] array, int index)
        {
            ((ICollection)this).CopyTo(array, index);
        }

        /// <summary>
        /// Passing typeof(Rule) makes ArrayList build a Rule[], so the cast holds. Elements only
        /// enter through Rule-typed members, so each one fits that array.
        /// </summary>
        public Rule[] ToArray()
        {
            return (Rule[])(list.ToArray(typeof(Rule)));
        }

        public override string ToString()
        {
            return "Independentsoft.Exchange.RuleCollection";
        }

        public Rule this[int index]
        {
            get
            {
                return (Rule)list[index];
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
        /// Setting a capacity below Count throws ArgumentOutOfRangeException from ArrayList.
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

        public bool IsSynchronized
        {
            get
            {
                return false;
            }
        }

        public object SyncRoot
        {
            get
            {
                return this;
            }
        }
    }
}
