/*
 * Maps one data-source row to an in-memory DataSource with change tracking, and groups many such
 * rows in DataSourceCollection. Rows flow in through Populate, which fills the properties from an
 * IDataReader, passes the stored password through LegacyEncryption.DecryptPassword and clears the
 * changed flag. Changes flow back out through Save, which stamps audit fields, writes every column
 * into a DataRow obtained from a DataChangeManager, and commits. ValidateMappings checks the
 * Mapping string for repeated target names. BuildActiveDirectorySource builds the one in-memory
 * entry with IsActiveDirectory set, which is not read from a row.
 */
using Evtalor.Cryptography;
using Evtalor.DataAccessShared;
using Evtalor.DataAccessShared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using Evtalor.Common;


namespace Evtalor.EmailSignatureManager.Shared.Models
{
    public class DataSource : DataObjectBase
    {
        public const string TOKEN_EMAIL = "%USEREMAIL%";
        public const string TOKEN_USER_NAME = "%USERNAME%";
        public const string TOKEN_USER_DOMAIN = "%USERDOMAIN%";
        public const string TOKEN_USER_DNS_DOMAIN = "%USERDNSDOMAIN%";

        #region Private Member Fields

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private int mId;

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private string mName;

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private ConnectionType mType;

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private string mDatabaseName;

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private string mServerName;

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private string mLogin;

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private string mPassword;

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private bool mPasswordIsEncrypted;

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private string mQuery;

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private string mMapping;

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private string mDescription;

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private string mComments;

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private string mConnectionString;

        /// <summary>
        /// Starts at DateTime.MinValue, the same fallback Populate passes when reading
        /// Created_Time.
        /// </summary>
        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private DateTime mCreatedDateTime = DateTime.MinValue;

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private string mCreatedBy;

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private string mModifiedBy;

        /// <summary>
        /// Holds the settings unpacked from the row in Populate. Save packs them back into the Data
        /// column, so they survive a load and save round trip even though no public property
        /// exposes them.
        /// </summary>
        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private SettingCollection mSettings;

        #endregion Private Member Fields

        #region Public (and Scope limited) Properties

        public int Id
        {
            [DebuggerStepThrough]
            get { return mId; }

            // Like the other setters, it sets IsChanged only when the value actually differs.
            // Assigning the current value again leaves the object unchanged.
            internal set
            {
                if(value != mId)
                {
                    mId = value;
                    IsChanged = true;
                }
            }
        }


        public string Name
        {
            [DebuggerStepThrough]
            get { return mName; }

            set
            {
                if(value != mName)
                {
                    mName = value;
                    IsChanged = true;
                }
            }
        }


        public ConnectionType Type
        {
            [DebuggerStepThrough]
            get { return mType; }
            
            set
            {
                if(value != mType)
                {
                    mType = value;
                    IsChanged = true;
                }
            }
        }

      
        public string DatabaseName
        {
            [DebuggerStepThrough]
            get { return mDatabaseName; }

            set
            {
                if(value != mDatabaseName)
                {
                    mDatabaseName = value;
                    IsChanged = true;
                }
            }
        }

        public string ServerName
        {
            [DebuggerStepThrough]
            get { return mServerName; }
            
            set
            {
                if(value != mServerName)
                {
                    mServerName = value;
                    IsChanged = true;
                }
            }
        }

        public string Login
        {
            [DebuggerStepThrough]
            get { return mLogin; }
            
            set
            {
                if(value != mLogin)
                {
                    mLogin = value;
                    IsChanged = true;
                }
            }
        }

        public string Password
        {
            [DebuggerStepThrough]
            get { return mPassword; }
            
            // Any new value clears mPasswordIsEncrypted, so the field always holds the plain value
            // that Save passes to EncryptPassword.
            set
            {
                if(value != mPassword)
                {
                    mPassword = value;
                    mPasswordIsEncrypted = false;
                    IsChanged = true;
                }
            }
        }


        internal bool PasswordIsEncrypted
        {
            get { return mPasswordIsEncrypted; }
        }


        public string Query
        {
            [DebuggerStepThrough]
            get { return mQuery; }
            
            set
            {
                if(value != mQuery)
                {
                    mQuery = value;
                    IsChanged = true;
                }
            }
        }

        public string Mapping
        {
            [DebuggerStepThrough]
            get { return mMapping; }

            set
            {
                if(value != mMapping)
                {
                    mMapping = value;
                    IsChanged = true;
                }
            }
        }

        public string Description
        {
            [DebuggerStepThrough]
            get { return mDescription; }

            set
            {
                if(value != mDescription)
                {
                    mDescription = value;
                    IsChanged = true;
                }
            }
        }

        public string Comments
        {
            [DebuggerStepThrough]
            get { return mComments; }

            set
            {
                if(value != mComments)
                {
                    mComments = value;
                    IsChanged = true;
                }
            }
        }

        public string ConnectionString
        {
            [DebuggerStepThrough]
            get { return mConnectionString; }
            
            set
            {
                if(value != mConnectionString)
                {
                    mConnectionString = value;
                    IsChanged = true;
                }
            }
        }

        public DateTime CreatedDateTime
        {
            [DebuggerStepThrough]
            get { return mCreatedDateTime; }
            
            internal set
            {
                if(value != mCreatedDateTime)
                {
                    mCreatedDateTime = value;
                    IsChanged = true;
                }
            }
        }

        public string CreatedBy
        {
            [DebuggerStepThrough]
            get { return mCreatedBy; }
            
            internal set
            {
                if(value != mCreatedBy)
                {
                    mCreatedBy = value;
                    IsChanged = true;
                }
            }
        }

        public string ModifiedBy
        {
            [DebuggerStepThrough]
            get { return mModifiedBy; }
            
            internal set
            {
                if(value != mModifiedBy)
                {
                    mModifiedBy = value;
                    IsChanged = true;
                }
            }
        }


        /// <summary>
        /// The default constructor sets this to false. In this class, only
        /// BuildActiveDirectorySource sets it to true.
        /// </summary>
        public bool IsActiveDirectory
        {
            get;
            private set;
        }


        #endregion Public Properties

        #region Constructors

        public DataSource()
        {
            IsActiveDirectory = false;
        }


        /// <summary>
        /// The chained this() call runs first, so IsActiveDirectory is already false when Populate
        /// fills the fields.
        /// </summary>
        internal DataSource(IDataReader reader) : this()
        {
            Populate(reader);
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Each assignment goes through a public setter, which sets IsChanged. The MarkUnchanged
        /// call at the end clears that flag, so a freshly loaded object does not count as modified.
        /// </summary>
        internal override void Populate(IDataReader reader)
        {
            Guard.NotNull("reader", reader);

            Id = reader.GetFieldValue<int>("ID");
            Name = reader.GetFieldValue<string>("Name");
            Type = reader.GetFieldValue<ConnectionType>("Type");
            DatabaseName = reader.GetFieldValue<string>("Database");
            ServerName = reader.GetFieldValue<string>("Server");
            Login = reader.GetFieldValue<string>("Login");
            Query = reader.GetFieldValue<string>("Query");
            Mapping = reader.GetFieldValue<string>("Mapping");
            Description = reader.GetFieldValue<string>("Description");
            Comments = reader.GetFieldValue<string>("Comments");
            // Passes DateTime.MinValue as the fallback value for the timestamp column, matching
            // the field's initial value.
            CreatedDateTime = reader.GetDateTimeFieldValue("Created_Time", DateTime.MinValue);
            CreatedBy = reader.GetFieldValue<string>("Created_By");
            ModifiedDateTime = reader.GetDateTimeFieldValue("Modified_Time", DateTime.MinValue);
            ModifiedBy = reader.GetFieldValue<string>("Modified_By");

            var storedValue = reader.GetFieldValue<string>("Password");
            // The column value is passed through LegacyEncryption.DecryptPassword and then
            // assigned through the Password setter, which also clears the encrypted flag.
            Password = LegacyEncryption.DecryptPassword(storedValue);
            mPasswordIsEncrypted = false;

            // Settings are unpacked from the same reader row, so this must run before the reader
            // advances.
            mSettings = SettingCollection.Unpack(reader);

            // Must stay last. Any setter called after it would mark the object changed again.
            MarkUnchanged();
        }


        internal override bool Save(DataChangeManager manager, SaveObjectMode mode, bool commit = true, bool isDuringImport = false)
        {
            bool result = false;
            Guard.NotNull("manager", manager);
            // Rejects values outside the enum and also SaveObjectMode.Unknown, before any row is
            // fetched.
            Guard.EnumDefined<SaveObjectMode>("mode", mode);
            Guard.EnumIsNot("mode", mode, SaveObjectMode.Unknown);

            bool success = false;

            // One timestamp serves both the created and modified fields, so a new row gets
            // identical values in both.
            DateTime currentDateTime = DateTime.Now;
            string currentUserName = SignUtilities.GetCurrentUserName();

            DataRow row;
            bool isNewRow;

            // Returns either the existing row matching Id in the ID column or a new row. isNewRow
            // tells the caller which one it got.
            manager.GetRowForObject(Id, "ID", mode, out row, out isNewRow);
            // Creation stamps are also filled when CreatedBy is blank on an existing row. A row
            // loaded without creator data therefore gets one on its next save.
            if (isNewRow || String.IsNullOrWhiteSpace(CreatedBy))
            {
                CreatedBy = currentUserName;
                CreatedDateTime = currentDateTime;
            }

            ModifiedBy = currentUserName;
            ModifiedDateTime = currentDateTime;

            // The Data column receives the settings read in Populate again, or an empty
            // SettingCollection(0) when none were read.
            var collection = mSettings ?? new SettingCollection(0);
            var packedSettings = collection.PackToString();

            // The non-short-circuit | operator makes every UpdateFieldValue call run. With ||, the
            // first call reporting a change would skip writing all the later columns.
            if (row.UpdateFieldValue("Name", Name)
                     | row.UpdateFieldValue("Type", Convert.ToInt32(Type))
                     | row.UpdateFieldValue("Database", DatabaseName)
                     | row.UpdateFieldValue("Server", ServerName)
                     | row.UpdateFieldValue("Login", Login)
                     | row.UpdateFieldValue("Query", Query)
                     | row.UpdateFieldValue("Mapping", Mapping)
                     | row.UpdateFieldValue("Description", Description)
                     | row.UpdateFieldValue("Comments", Comments)
                     | row.UpdateFieldValue("Data", packedSettings)
                     | row.UpdateFieldValue("Created_Time", CreatedDateTime)
                     | row.UpdateFieldValue("Created_By", CreatedBy)
                     | row.UpdateFieldValue("Modified_Time", ModifiedDateTime)
                     | row.UpdateFieldValue("Modified_By", ModifiedBy)
                     ) 
            {
                result = true;
            }

            // The password is written apart from the combined condition, after passing through
            // LegacyEncryption.EncryptPassword.
            var protectedPassword = LegacyEncryption.EncryptPassword(Password);
            row.UpdateFieldValue("Password", protectedPassword);

            // A new row is attached to the manager's table only after all its columns are filled.
            if (isNewRow)
            {
                manager.AddNewRowToTable(row);
            }

            // A new row is committed even when commit is false, because its ID comes from
            // manager.LastIdentity after the commit. For an existing row with commit false, the
            // changes stay pending in the manager and the object stays marked changed.
            if (commit || isNewRow)
            {
                try
                {
                    // The handler is subscribed just for this commit. The finally block removes it
                    // even if CommitChanges throws.
                    manager.SubscribeToRowUpdatedHandler();
                    success = manager.CommitChanges(false, !isDuringImport);
                    if(success)
                    {
                        if(isNewRow)
                        {
                            Id = manager.LastIdentity;
                            // Writing the new ID into the row and calling AcceptChanges leaves the
                            // row in the Unchanged state, holding its real key instead of a
                            // pending modification.
                            row["ID"] = Id;
                            row.AcceptChanges();
                        }
                        MarkUnchanged();
                    }
                }
                finally
                {
                    manager.UnsubscribeFromRowUpdatedHandler();
                }
            }
            else
            {
                // Reports success without writing to the store. Nothing is marked unchanged here.
                success = true;
            }
            return success;
        }


        #endregion Public Methods

        #region Static Methods

        internal static DataSource BuildActiveDirectorySource()
        {
            // The initializer writes mId and mType directly, bypassing their setters. The Name
            // setter sets IsChanged, and the IsChanged = false that follows clears it, so the
            // entry starts unmodified.
            var result = new DataSource(){ Name = "Active Directory", mId = 0, IsActiveDirectory = true
                                     , mType = ConnectionType.Unknown, IsChanged = false
                                     };
            return result;
        }

        #endregion Static Methods

        #region Validation Methods

        /// <summary>
        /// Returns false when Mapping is null or any two entries share a target value, ignoring
        /// case. Otherwise it returns true. For example, "a=Email;b=email" yields false because
        /// both values lower to "email", while "a=Email;b=" yields true because blank values are
        /// skipped.
        /// </summary>
        public bool ValidateMappings()
        {
            bool result = false;

            if(Mapping == null)
                return result;

            // An empty Mapping splits into one empty node with no "=" in it, so the method returns
            // true.
            var nodes = Mapping.Split(StringSplitConstants.SemiColon);
            var checkList = new List<string>(nodes.Length);
            bool hasDuplicate = false;

            foreach (var node in nodes)
            {
                // Nodes without "=" are ignored. Only the first "=" separates key from value, so
                // "a=b=c" has the value "b=c".
                var index = node.IndexOf("=");
                if(index != -1)
                {
                    var value = node.Substring(index+1);
                    if(!String.IsNullOrWhiteSpace(value))
                    {
                        // Lowering with the invariant culture makes the duplicate check
                        // case-insensitive, independent of the current culture.
                        value = value.ToLowerInvariant();
                        if(checkList.Contains(value))
                        {
                            hasDuplicate = true;
                            // Stops at the first duplicate, since one is enough to make the result
                            // false.
                            break;
                        }
                        else
                        {
                            checkList.Add(value);
                        }
                    }
                }
            }

            result = !hasDuplicate;
            return result;
        }

        #endregion Validation Methods

        #region Overridden (or ovreridable Methods) Methods

        internal override bool IdIsString
        {
            [DebuggerStepThrough]
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Maps the base class's numeric key onto Id. The setter goes through Id's internal setter,
        /// so change tracking still applies.
        /// </summary>
        internal override Int32 NumericId
        {
            [DebuggerStepThrough]
            get
            {
                return Id;
            }

            [DebuggerStepThrough]
            set
            {
                Id = value;
            }
        }

        #endregion
    }





















    /// <summary>
    /// A collection of DataSource objects keyed by int, filled from a reader through Populate.
    /// </summary>
    public class DataSourceCollection : DataObjectCollectionBase<DataSource, int>
    {
        #region Constructors

        internal DataSourceCollection()
            : base()
        {

        }

        internal DataSourceCollection(Int32 capacity)
            : base(capacity)
        {

        }

        /// <summary>
        /// Populates immediately from the reader, consuming all of its remaining rows.
        /// </summary>
        internal DataSourceCollection(IDataReader reader) : base()
        {
            Populate(reader);
        }


        #endregion Constructors

        #region Internal Methods

        /// <summary>
        /// Advances the reader until Read returns false. Each row becomes a DataSource that
        /// populates itself and is marked unchanged before ProtectedAdd receives it. A reader with
        /// no rows leaves the collection empty.
        /// </summary>
        internal void Populate(IDataReader reader)
        {
            while (reader.Read())
            {
                var signature = new DataSource(reader);
                ProtectedAdd(signature);
            }
        }

        #endregion
    }
}
