/*
 * Base for persisted model objects. It tracks a change flag and a modified timestamp, and holds an
 * id that is either numeric or a string, as IdIsString says. Subclasses override the id property
 * that matches IdIsString; the other one throws. Import saves the object as a new row. For numeric
 * ids it first moves the id into ImportOriginalId and sets it to zero, so collections can later
 * map old ids to the imported objects.
 */
namespace Evtalor.EmailSignatureManager.Shared.Models
{
    using Evtalor.DataAccessShared;
    using Evtalor.DataAccessShared.Enumerations;
    using System;
    using System.Data;

    public abstract class DataObjectBase
    {
        private DateTime _modifiedDateTime = DateTime.MinValue;

        protected DataObjectBase()
        {
            // Setting the timestamp cannot mark a change here, and IsChanged is then reset, so a
            // new object starts out unchanged.
            ModifiedDateTime = DateTime.MinValue;
            IsChanged = false;
        }

        internal abstract void Populate(IDataReader reader);

        internal abstract bool Save(DataChangeManager manager, SaveObjectMode mode, bool commit = true, bool isDuringImport = false);

        internal virtual bool Import(DataChangeManager manager)
        {
            if (IdIsString)
            {
                return Save(manager, SaveObjectMode.AlwaysAddNewRow, true, true);
            }
            else
            {
                // Keeps the source id before clearing it; DataObjectCollectionBase.Import builds
                // its ImportLookup from this value.
                ImportOriginalId = NumericId;
                NumericId = 0;
                return Save(manager, SaveObjectMode.AlwaysAddNewRow, true, true);
            }
        }

        internal virtual void MarkUnchanged()
        {
            IsChanged = false;
        }

        protected static TDataType GetValueFromSetting<TDataType>(SettingCollection settings, string settingName, TDataType defaultIfMissing)
        {
            // A null settings collection simply yields the default, so callers need not check for
            // one.
            TDataType value = defaultIfMissing;

            if (settings != null)
            {
                value = settings.GetValueFromSetting(settingName, defaultIfMissing);
            }

            return value;
        }

        /// <summary>
        /// Throws unless overridden; collections keyed by int read this on every add and remove.
        /// </summary>
        internal virtual int NumericId
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        internal virtual string StringId
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        internal abstract bool IdIsString
        {
            get;
        }

        public DateTime ModifiedDateTime
        {
            get => _modifiedDateTime;
            internal set
            {
                if (value != _modifiedDateTime)
                {
                    _modifiedDateTime = value;
                    IsChanged = true;
                }
            }
        }

        public virtual bool IsChanged
        {
            get;
            protected set;
        }

        internal int ImportOriginalId
        {
            get;
            set;
        }
    }
}
