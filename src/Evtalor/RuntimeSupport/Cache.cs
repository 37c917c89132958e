/*
 * Holds items in a dictionary under their own Key, while a queue records the order in which keys
 * were added. A running byte total is kept from each item's BytesUsed. Add first removes any entry
 * with the same key, then evicts the oldest entries from the front of the queue until the new item
 * fits under MaximumSize. Re-adding a key therefore moves it to the back. Reads never touch the
 * queue, so eviction follows insertion order. There is no locking, so callers must serialise
 * access.
 */
using System.Collections.Generic;

namespace Evtalor.RuntimeSupport
{
    /// <summary>
    /// A generic cache, which keeps track of item usage.
    /// </summary>
    /// <typeparam name="TKeyType">The type of the key.</typeparam>
    /// <typeparam name="TItemType">The type of the item to cache.</typeparam>
    public class Cache<TKeyType, TItemType> where TItemType : ICachable<TKeyType>
    {
        private readonly Dictionary<TKeyType, TItemType> _store = new Dictionary<TKeyType, TItemType>();
        /// <summary>
        /// Every key in _store appears once here. Add, Remove, PurgeSpace and Clear keep the two
        /// collections in step.
        /// </summary>
        private Queue<TKeyType> _arrivalOrder = new Queue<TKeyType>();

        public Cache(int maximumSize)
        {
            MaximumSize = maximumSize;
        }

        public void Add(TItemType item)
        {
            // Remove any existing items...
            Remove(item);

            int itemBytesUsed = item.BytesUsed;
            int newUsage = CurrentUsage + itemBytesUsed;

            // Make room for the new item...
            if (newUsage > MaximumSize)
            {
                // Example: with MaximumSize 100 and CurrentUsage 80, adding a 30-byte item gives
                // newUsage 110. At least 10 bytes are then freed by dropping the oldest entries
                // until that much has gone.
                int bytesToFree = newUsage - MaximumSize;
                PurgeSpace(bytesToFree);
            }

            _store.Add(item.Key, item);
            CurrentUsage += itemBytesUsed;
            _arrivalOrder.Enqueue(item.Key);
        }

        public void Remove(TItemType item)
        {
            Remove(item.Key);
        }

        public void Remove(TKeyType key)
        {
            if (_store.ContainsKey(key))
            {
                TItemType item = _store[key];

                // Uses the stored item's BytesUsed, so the total stays right even when the
                // caller's item with the same key reports a different size.
                CurrentUsage -= item.BytesUsed;
                _store.Remove(key);
            }

            if (_arrivalOrder.Contains(key))
            {
                TKeyType first = _arrivalOrder.Peek();

                if (first.Equals(key))
                {
                    // Shortcut remove...
                    _arrivalOrder.Dequeue();
                    return;
                }

                // The item is in the "middle" of our queue of items so
                // pop all of the other items and build a new queue...

                Queue<TKeyType> newQueue = new Queue<TKeyType>(_arrivalOrder.Count - 1);

                while (_arrivalOrder.Count > 0)
                {
                    TKeyType next = _arrivalOrder.Dequeue();

                    if (!next.Equals(key))
                        newQueue.Enqueue(next);
                }

                _arrivalOrder = newQueue;
            }
        }

        public bool Contains(TItemType item)
        {
            return Contains(item.Key);
        }

        public bool Contains(TKeyType key)
        {
            return _store.ContainsKey(key);
        }

        /// <summary>
        /// Resynchronises CurrentUsage with the items' present BytesUsed, for items whose size
        /// changed after they were added. It never evicts, even if the new total exceeds
        /// MaximumSize.
        /// </summary>
        public void RecalculateUsage()
        {
            int newUsage = 0;

            foreach (TItemType item in _store.Values)
            {
                newUsage += item.BytesUsed;
            }

            CurrentUsage = newUsage;
        }

        public void Clear()
        {
            _store.Clear();
            _arrivalOrder.Clear();
            CurrentUsage = 0;
        }

        private int PurgeSpace(int bytes)
        {
            int freedBytes = 0;

            // Stops once enough bytes are freed or the queue is empty. In the second case the
            // cache has been emptied, and Add still stores its item afterwards.
            while (_arrivalOrder.Count > 0)
            {
                if (freedBytes >= bytes)
                    break;

                TKeyType nextKey = _arrivalOrder.Dequeue();

                if (_store.ContainsKey(nextKey))
                {
                    TItemType nextItem = _store[nextKey];

                    // Remove the item from the cache...
                    _store.Remove(nextKey);

                    // Recalculate the cache size...
                    int itemBytesUsed = nextItem.BytesUsed;
                    CurrentUsage -= itemBytesUsed;

                    freedBytes += itemBytesUsed;
                }
            }

            return freedBytes;
        }

        // -----------------------------------------------------------------------------------
        // Public properties
        // -----------------------------------------------------------------------------------

        public TItemType this[TKeyType key] 
        {
            // A missing key throws KeyNotFoundException from the dictionary, so check Contains
            // first.
            get { return _store[key]; }
        }

        /// <summary>
        /// Gets the maximum size (in bytes) that the cache is allow to utilise.
        /// </summary>
        public int MaximumSize { get; }

        /// <summary>
        /// Gets the current cache usage (in bytes).
        /// </summary>
        public int CurrentUsage { get; private set; }

        /// <summary>
        /// Gets the number of items in the cache.
        /// </summary>
        public int Count
        {
            get { return _store.Count; }
        }
    }
}
