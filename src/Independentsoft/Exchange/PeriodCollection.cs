/*
 * Typed list of Period objects kept in a non-generic ArrayList. Every operation delegates to that
 * list, and reads cast items back to Period. IsSynchronized reports false, and SyncRoot is the
 * collection itself.
 */
using System;
using System.Collections;

namespace Independentsoft.Exchange
{
    public class PeriodCollection : ICollection, IEnumerable
    {
        private ArrayList list = new ArrayList();

        public PeriodCollection()
        {
        }

        /// <summary>
        /// Out-of-range indexes throw ArgumentOutOfRangeException from ArrayList. The setter stores
        /// whatever is given, null included.
        /// </summary>
        public Period this[int index]
        {
            get
            {
                return (Period)(list[index]);
            }
            set
            {
                list[index] = value;
            }
        }

        /// <summary>
        /// Returns the index the item was appended at, for example 0 for the first Period added to
        /// an empty collection.
        /// </summary>
        public int Add(Period period)
        {
            return list.Add(period);
        }

        /// <summary>
        /// Appends the array's elements in order, nulls included.
        /// </summary>
        public void Add(Period[] period)
        {
            for (int i = 0; i < period.Length; i++)
            {
                list.Add(period[i]);
            }
        }

        /// <summary>
        /// Count is read once, so adding a collection to itself ends.
        /// </summary>
        public void Add(PeriodCollection collection)
        {
            // Items are shared, not cloned, so both collections then refer to the same Period
            // objects.
            for (int i = 0, count = collection.Count; i < count; i++)
            {
                list.Add(collection[i]);
            }
        }

        public void Insert(int index, Period period)
        {
            list.Insert(index, period);
        }

        /// <summary>
        /// Removes only the first matching item, and does nothing if none matches. Period does not
        /// override Equals here, so matching is by reference.
        /// </summary>
        public void Remove(Period period)
        {
            list.Remove(period);
        }

        public void RemoveAt(int index)
        {
            list.RemoveAt(index);
        }

        /// <summary>
        /// Throws ArgumentException or ArgumentOutOfRangeException from ArrayList if index and
        /// count do not describe a range inside the list.
        /// </summary>
        public void RemoveRange(int index, int count)
        {
            list.RemoveRange(index, count);
        }

        public void Clear()
        {
            list.Clear();
        }

        public bool Contains(Period period)
        {
            return list.Contains(period);
        }

        /// <summary>
        /// Returns -1 when the item is absent.
        /// </summary>
        public int IndexOf(Period period)
        {
            return list.IndexOf(period);
        }

        /// <summary>
        /// The ArrayList enumerator throws InvalidOperationException if the collection changes
        /// during enumeration.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }

        /// <summary>
        /// Shrinks Capacity down to Count.
        /// </summary>
        public void TrimToSize()
        {
            list.TrimToSize();
        }

        public void CopyTo(Array array, int index)
        {
            list.CopyTo(array, index);
        }

        /// <summary>
        /// Goes through the interface to the public CopyTo(Array, int), so both overloads share one
        /// path.
        /// </summary>
        public void CopyTo(Period[] array, int index)
        {
            ((ICollection)this).CopyTo(array, index);
        }

        /// <summary>
        /// The element type is looked up by its full name, so the returned array is a real Period[]
        /// and the cast succeeds.
        /// </summary>
        public Period[] ToArray()
        {
            return (Period[])list.ToArray(Type.GetType("Independentsoft.Exchange.Period"));
        }

        /// <summary>
        /// Returns a fixed type name, not the contents.
        /// </summary>
        public override string ToString()
        {
            return "Independentsoft.Exchange.PeriodCollection";
        }

        public int Count
        {
            get
            {
                return list.Count;
            }
        }

        /// <summary>
        /// Setting a value below Count throws ArgumentOutOfRangeException.
        /// </summary>
        public int Capacity
        {
            set
            {
                list.Capacity = value;
            }
            get
            {
                return list.Capacity;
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
