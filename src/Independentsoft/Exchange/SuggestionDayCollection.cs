/*
 * Keeps SuggestionDay objects in order in a private ArrayList and offers typed add, insert,
 * remove, search, copy and index members. It also implements ICollection for enumeration and
 * copying. Apart from ToString, IsSynchronized and SyncRoot, each member forwards to the list, so
 * ArrayList's rules on bounds, capacity and equality apply unchanged, and no locking is done.
 */
using System;
using System.Collections;

namespace Independentsoft.Exchange
{
    public class SuggestionDayCollection : ICollection
    {
        private ArrayList list = new ArrayList();

        public SuggestionDayCollection()
        {

        }

        /// <summary>
        /// Returns the position of the added item, which equals Count before the call; null is
        /// stored like any other value.
        /// </summary>
        public int Add(SuggestionDay suggestionDay)
        {
            return list.Add(suggestionDay);
        }

        /// <summary>
        /// Appends in array order; a null array throws when its Length is read.
        /// </summary>
        public void Add(SuggestionDay[] suggestionDay)
        {
            for (int i = 0; i < suggestionDay.Length; i++)
            {
                list.Add(suggestionDay[i]);
            }
        }

        /// <summary>
        /// Count is read once, so adding a collection to itself ends.
        /// </summary>
        public void Add(SuggestionDayCollection collection)
        {
            for (int i = 0, count = collection.Count; i < count; i++)
            {
                list.Add(collection[i]);
            }
        }

        public void Insert(int index, SuggestionDay suggestionDay)
        {
            list.Insert(index, suggestionDay);
        }

        /// <summary>
        /// Only the first element that ArrayList equality matches is removed; a missing item leaves
        /// the list unchanged.
        /// </summary>
        public void Remove(SuggestionDay suggestionDay)
        {
            list.Remove(suggestionDay);
        }

        public void RemoveAt(int index)
        {
            list.RemoveAt(index);
        }

        /// <summary>
        /// Removes count items starting at index; ArrayList throws ArgumentOutOfRangeException for
        /// a negative value and ArgumentException when the range runs past Count.
        /// </summary>
        public void RemoveRange(int index, int count)
        {
            list.RemoveRange(index, count);
        }

        public void Clear()
        {
            list.Clear();
        }

        public bool Contains(SuggestionDay suggestionDay)
        {
            return list.Contains(suggestionDay);
        }

        public int IndexOf(SuggestionDay suggestionDay)
        {
            return list.IndexOf(suggestionDay);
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

        public void CopyTo(SuggestionDay[] array, int index)
        {
            CopyTo((Array)array, index);
        }

        /// <summary>
        /// Returns a new SuggestionDay[] of Count length that shares the same SuggestionDay
        /// objects.
        /// </summary>
        public SuggestionDay[] ToArray()
        {
            return(SuggestionDay[])list.ToArray(typeof(SuggestionDay));
        }

        public override string ToString()
        {
            return "Independentsoft.Exchange.SuggestionDayCollection";
        }

        /// <summary>
        /// Entries can only be added or set as SuggestionDay, so the getter's cast holds; an index
        /// outside 0 to Count - 1 throws ArgumentOutOfRangeException.
        /// </summary>
        public SuggestionDay this[int index]
        {
            get
            {
                return(SuggestionDay)list[index];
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
        /// Setting a value below Count makes ArrayList throw ArgumentOutOfRangeException;
        /// TrimToSize sets this equal to Count.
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
