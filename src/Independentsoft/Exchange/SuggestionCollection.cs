/*
 * Holds Suggestion objects in order in a private ArrayList and offers typed add, insert, remove,
 * search, copy and index members. It also implements ICollection for enumeration and copying.
 * Apart from ToString, IsSynchronized and SyncRoot, each member forwards to the list, so
 * ArrayList's rules on bounds, capacity and equality hold as they are.
 */
using System;
using System.Collections;

namespace Independentsoft.Exchange
{
    public class SuggestionCollection : ICollection
    {
        private ArrayList list = new ArrayList();

        public SuggestionCollection()
        {

        }

        /// <summary>
        /// The result is the new item's index, which equals Count before the call; a null entry is
        /// allowed.
        /// </summary>
        public int Add(Suggestion suggestion)
        {
            return list.Add(suggestion);
        }

        /// <summary>
        /// Items go in array order; passing a null array throws when its Length is read.
        /// </summary>
        public void Add(Suggestion[] suggestion)
        {
            for (int i = 0; i < suggestion.Length; i++)
            {
                list.Add(suggestion[i]);
            }
        }

        /// <summary>
        /// Count is read once, so adding a collection to itself ends.
        /// </summary>
        public void Add(SuggestionCollection collection)
        {
            for (int i = 0, count = collection.Count; i < count; i++)
            {
                list.Add(collection[i]);
            }
        }

        public void Insert(int index, Suggestion suggestion)
        {
            list.Insert(index, suggestion);
        }

        /// <summary>
        /// Drops just the first equal element; an item that is absent is ignored.
        /// </summary>
        public void Remove(Suggestion suggestion)
        {
            list.Remove(suggestion);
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

        public bool Contains(Suggestion suggestion)
        {
            return list.Contains(suggestion);
        }

        public int IndexOf(Suggestion suggestion)
        {
            return list.IndexOf(suggestion);
        }

        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }

        public void TrimToSize()
        {
            list.TrimToSize();
        }

        /// <summary>
        /// ArrayList throws if the target is not one-dimensional or is too small from index onward.
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            list.CopyTo(array, index);
        }

        public void CopyTo(Suggestion[] array, int index)
        {
            CopyTo((Array)array, index);
        }

        /// <summary>
        /// Copies into a new Suggestion[] sized to Count; the Suggestion objects themselves are
        /// shared, not cloned.
        /// </summary>
        public Suggestion[] ToArray()
        {
            return(Suggestion[])list.ToArray(typeof(Suggestion));
        }

        public override string ToString()
        {
            return "Independentsoft.Exchange.SuggestionCollection";
        }

        /// <summary>
        /// Every way of adding or setting an entry takes only a Suggestion, so the getter's cast
        /// never fails; an out-of-range index throws ArgumentOutOfRangeException.
        /// </summary>
        public Suggestion this[int index]
        {
            get
            {
                return(Suggestion)list[index];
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
        /// No locking happens inside; SyncRoot returns the collection itself for callers who lock
        /// around shared use.
        /// </summary>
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
