/*
 * Keeps a dictionary from id to item alongside the base list. The key is NumericId when TKeyType
 * is int and StringId when it is string; any other key type is never indexed. Add, remove and
 * clear keep the dictionary in step with the list. Save writes changed items, or all of them, as
 * new rows. Import imports every item, and for int keys rebuilds the lookups so ImportLookup maps
 * old ids and the main lookup maps new ones.
 */
namespace Evtalor.EmailSignatureManager.Shared.Models
{
    using Evtalor.Common;
    using Evtalor.DataAccessShared;
    using Evtalor.DataAccessShared.Enumerations;
    using System;
    using System.Collections.Generic;

    public abstract class DataObjectCollectionBase<TDataType, TKeyType> : CollectionBase<TDataType> where TDataType : DataObjectBase
    {
        private readonly Dictionary<TKeyType, TDataType> _lookup;
        private Dictionary<TKeyType, TDataType> _importLookup = null;

        internal DataObjectCollectionBase()
            :
            base()
        {
            _lookup = new Dictionary<TKeyType, TDataType>();
        }

        internal DataObjectCollectionBase(int capacity)
            :
            base(capacity)
        {
            _lookup = new Dictionary<TKeyType, TDataType>(capacity);
        }

        internal void Add(TDataType item)
        {
            ProtectedAdd(item);
        }

        protected override void ProtectedAdd(TDataType item)
        {
            base.ProtectedAdd(item);

            // An int id is boxed and so is never null, meaning every int-keyed item is indexed. A
            // null string id is skipped.
            object idHolder = null;

            if (typeof(TKeyType) == typeof(int))
            {
                idHolder = item.NumericId;
            }
            else if (typeof(TKeyType) == typeof(string))
            {
                idHolder = item.StringId;
            }

            if (idHolder != null)
            {
                var id = (TKeyType)Convert.ChangeType(idHolder, typeof(TKeyType));
                // The indexer overwrites, so two items with the same id leave the later one in the
                // lookup while the list holds both. Removing either of them then drops the key.
                _lookup[id] = item;
            }
        }

        protected override void ProtectedRemove(TDataType item)
        {
            base.ProtectedRemove(item);

            object idHolder = null;

            if (typeof(TKeyType) == typeof(int))
            {
                idHolder = item.NumericId;
            }
            else if (typeof(TKeyType) == typeof(string))
            {
                idHolder = item.StringId;
            }

            if (idHolder != null)
            {
                var id = (TKeyType)Convert.ChangeType(idHolder, typeof(TKeyType));
                _lookup.Remove(id);
            }
        }

        public TDataType GetById(TKeyType id)
        {
            // Returns default(TDataType), null for these reference types, when the id is absent or
            // the key type is never indexed.
            _lookup.TryGetValue(id, out TDataType ret);
            return ret;
        }

        public void Clear()
        {
            ProtectedClear();
        }

        protected override void ProtectedClear()
        {
            base.ProtectedClear();
            _lookup.Clear();
            _importLookup?.Clear();
        }

        internal virtual bool Save(DataChangeManager manager, bool forceSaveAll = false)
        {
            Guard.NotNull(nameof(manager), manager);

            var success = true;

            // The ChangedCount check only skips the loop when nothing changed; it scans the whole
            // collection itself.
            if (ChangedCount > 0 || forceSaveAll)
            {
                foreach (var item in this)
                {
                    if (item.IsChanged || forceSaveAll)
                    {
                        // Keeps going after a failed save and returns false if any single item
                        // failed.
                        var saved = item.Save(manager, SaveObjectMode.AlwaysAddNewRow, true, false);
                        success &= saved;
                    }
                }
            }

            return success;
        }

        internal virtual bool Import(DataChangeManager manager)
        {
            var success = true;
            // Only int-keyed collections rebuild lookups, because only numeric ids are replaced
            // during import. A string-keyed collection leaves _importLookup unchanged.
            var useLookups = typeof(TKeyType) == typeof(int);

            if (useLookups)
            {
                _importLookup = new Dictionary<TKeyType, TDataType>(Count);
                // Cleared first because every item's NumericId changes during import, which would
                // leave the old keys stale.
                _lookup.Clear();
            }

            foreach (var item in this)
            {
                var imported = item.Import(manager);

                if (imported)
                {
                    if (useLookups)
                    {
                        // Items whose original id was 0 get no ImportLookup entry.
                        if (item.ImportOriginalId != 0)
                        {
                            var id = (TKeyType)Convert.ChangeType(item.ImportOriginalId, typeof(TKeyType));
                            _importLookup.Add(id, item);
                        }

                        if (item.NumericId != 0)
                        {
                            var id = (TKeyType)Convert.ChangeType(item.NumericId, typeof(TKeyType));
                            _lookup.Add(id, item);
                        }
                    }
                }
                else
                {
                    // A failed item is left out of both lookups, and the remaining items are still
                    // imported.
                    success = false;
                }
            }

            return success;
        }

        internal void MarkAllUnchanged()
        {
            foreach (var item in this)
            {
                item.MarkUnchanged();
            }
        }

        public int ChangedCount
        {
            get
            {
                var count = 0;

                foreach (var item in this)
                {
                    if (item.IsChanged)
                    {
                        count++;
                    }
                }

                return count;
            }
        }

        public bool IsChanged
        {
            get
            {
                // Recounts every item on each read, so a collection with n items costs n checks.
                if (ChangedCount == 0)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Null until an int-keyed Import has run.
        /// </summary>
        internal Dictionary<TKeyType, TDataType> ImportLookup => _importLookup;
    }
}
