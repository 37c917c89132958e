/*
 * Permission records tied to directory objects, keyed by a string Id made from the object's GUID
 * and also carrying its distinguished name. Records are built from a directory object or loaded
 * from data reader rows, and saved through a DataChangeManager by a chain of Save overrides that
 * each write their own columns. Setters flag IsChanged only on a real change, and Populate and a
 * successful commit clear the flag with MarkUnchanged. GroupPermission adds an Ordinal, and
 * GroupPermissionCollection loads or gathers group permissions and accepts imports only through
 * its overload that takes roles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Evtalor.Common;
using Evtalor.DataAccessShared;
using Evtalor.DataAccessShared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Models;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory;

namespace Evtalor.EmailSignatureManager.Shared.Permissions
{
    public abstract class DomainObjectPermissionBase : PermissionsBase
    {
        //---------------------------------------------
        //  members
        //---------------------------------------------
        private string mId;
        private string mDistinguishedName;

        //---------------------------------------------
        //  construction
        //---------------------------------------------
        protected DomainObjectPermissionBase( ADDomainObjectBase obj )
        {
            // The GUID becomes the string Id here, and MatchesGroup turns it back into a GUID with
            // ConvertIdToGuid to compare against a group.
            Id = Utilities.ConvertGuidToId( obj.Identifier );
            Name = obj.DisplayOrCommonName;
            DistinguishedName = obj.DistinguishedName;
        }

        protected DomainObjectPermissionBase( IDataReader reader ) : base( reader )
        {
        }

        //---------------------------------------------
        //  internal methods
        //---------------------------------------------
        internal override void Populate( IDataReader reader )
        {
            // The base fields are read first, then ID and DN, with null passed as the fallback
            // value.
            base.Populate( reader );

            Id = reader.GetFieldValue<string>( "ID", null );
            DistinguishedName = reader.GetFieldValue<string>( "DN", null );

            // The setters above flag IsChanged, so the flag is reset last to keep a freshly loaded
            // object from looking modified.
            MarkUnchanged();
        }

        internal override bool Save( DataChangeManager manager, SaveObjectMode mode, bool commit = true, bool isDuringImport = false )
        {
            Guard.NotNull( "manager", manager );
            Guard.EnumDefined( "mode", mode );
            // The mode must be a defined value other than Unknown before a row is fetched.
            Guard.EnumIsNot( "mode", mode, SaveObjectMode.Unknown );

            var changeWasMade = false;

            // The row is looked up by Id in the ID column, and isNewRecord reports whether a fresh
            // row was supplied.
            manager.GetRowForObject( Id, "ID", mode, out var row, out var isNewRecord );

            // The protected Save writes the columns of every layer; for a GroupPermission that
            // means the base fields, then DN, then Ordinal.
            var changeMade = Save( row, isNewRecord );
            if ( isNewRecord )
            {
                // A new row gets its key directly and is added to the table, while an existing row
                // has ID rewritten only if it differs.
                row["ID"] = Id;
                manager.AddNewRowToTable( row );
            }
            else
            {
                changeMade |= row.UpdateFieldValue( "ID", Id );
            }

            // When committing, the result is whatever CommitChanges reports, and the object is
            // marked unchanged only if it reports a change. During an import the second argument
            // is false. Without a commit this returns true and leaves IsChanged set for a later
            // commit.
            if ( commit )
            {
                changeWasMade = manager.CommitChanges( false, !isDuringImport );
                if ( changeWasMade )
                {
                    MarkUnchanged();
                }
            }
            else
            {
                changeWasMade = true;
            }

            return changeWasMade;
        }

        //---------------------------------------------
        //  protected methods
        //---------------------------------------------
        protected override bool Save( DataRow row, bool isNewRecord )
        {
            var changeMade = base.Save( row, isNewRecord );

            // UpdateFieldValue's result is OR-ed in, so a change in any layer's columns makes the
            // whole save report a change.
            changeMade |= row.UpdateFieldValue( "DN", DistinguishedName );

            return changeMade;
        }

        //---------------------------------------------
        //  public methods
        //---------------------------------------------
        public override bool Equals( PermissionsBase obj )
        {
            // ReSharper disable RedundantNameQualifier
            var checkObj = obj as DomainObjectPermissionBase;
            // Only another domain object permission can be equal.
            if ( checkObj == null )
            {
                return false;
            }

            if ( ReferenceEquals( this, checkObj ) )
            {
                return true;
            }

            // A match on either key is enough. Ids compare case-sensitively, and distinguished
            // names case-insensitively, so "CN=Sales,DC=x" equals "cn=sales,dc=x" even when the
            // Ids differ. Two null Ids also compare equal.
            if ( String.Equals( Id, checkObj.Id, StringComparison.Ordinal ) )
            {
                return true;
            }

            if ( String.Equals( DistinguishedName, checkObj.DistinguishedName, StringComparison.OrdinalIgnoreCase ) )
            {
                return true;
            }

            return false;
            // ReSharper restore RedundantNameQualifier
        }
        //---------------------------------------------
        //  properties
        //---------------------------------------------
        public string Id
        {
            get
            {
                return mId;
            }
            protected set
            {
                // Assigning the current value leaves IsChanged untouched.
                if ( value != mId )
                {
                    mId = value;
                    IsChanged = true;
                }
            }
        }

        public string DistinguishedName
        {
            get
            {
                return mDistinguishedName;
            }
            // Only the constructor and Populate set the distinguished name.
            private set
            {
                if ( mDistinguishedName != value )
                {
                    mDistinguishedName = value;
                    IsChanged = true;
                }
            }
        }

        //---------------------------------------------
        //  internal properties
        //---------------------------------------------
        internal override bool IdIsString
        {
            get
            {
                // The base uses the string Id as the key, and StringId writes go through the Id
                // setter, so they also flag a change.
                return true;
            }
        }

        internal override string StringId
        {
            get
            {
                return Id;
            }
            set
            {
                Id = value;
            }
        }
    }

    public class GroupPermission : DomainObjectPermissionBase
    {
        //---------------------------------------------
        //  members
        //---------------------------------------------
        private int mOrdinal;

        //---------------------------------------------
        //  construction
        //---------------------------------------------
        private GroupPermission(ADGroup group) : base( group )
        {
            // A new group permission starts at ordinal 0.
            Ordinal = 0;
        }

        internal GroupPermission( IDataReader reader ) : base( reader )
        {
        }

        //---------------------------------------------
        //  properties
        //---------------------------------------------
        public int Ordinal
        {
            get
            {
                return mOrdinal;
            }
            set
            {
                if ( value != mOrdinal )
                {
                    mOrdinal = value;
                    IsChanged = true;
                }
            }
        }

        //---------------------------------------------
        //  internal methods
        //---------------------------------------------
        internal override void Populate( IDataReader reader )
        {
            base.Populate( reader );

            // If the reader gives no Ordinal value, 0 is used as the fallback.
            Ordinal = reader.GetFieldValue( "Ordinal", 0 );

            MarkUnchanged();
        }

        //---------------------------------------------
        //  protected methods
        //---------------------------------------------
        protected override bool Save( DataRow row, bool isNewRecord )
        {
            var changeMade = base.Save( row, isNewRecord );

            changeMade |= row.UpdateFieldValue( "Ordinal", Ordinal );

            return changeMade;
        }

        //---------------------------------------------
        //  public methods
        //---------------------------------------------
        public static GroupPermission Create( ADGroup group )
        {
            return Create( group, false );
        }

        public static GroupPermission Create( ADGroup group, bool grantAllRights )
        {
            var newPermission = new GroupPermission( group );
            // Without grantAllRights the rights are whatever the base starts with; with it,
            // SetAllRights(true) grants every right.
            if ( grantAllRights )
            {
                newPermission.SetAllRights( true );
            }

            return newPermission;
        }

        public bool MatchesGroup( ADGroup group )
        {
            // A null group never matches.
            if ( group == null )
            {
                return false;
            }

            // The distinguished name is tried first, case-insensitively. Otherwise the stored Id
            // is converted back to a GUID and compared with the group's Identifier.
            if ( String.Equals( DistinguishedName, @group.DistinguishedName, StringComparison.OrdinalIgnoreCase ) )
            {
                return true;
            }

            return Utilities.ConvertIdToGuid( Id ).Equals( @group.Identifier );
        }
    }

    public class GroupPermissionCollection : DataObjectCollectionBase<GroupPermission, string>
    {
        internal GroupPermissionCollection()
        {
        }

        internal GroupPermissionCollection( int capacity ) : base( capacity )
        {
        }

        internal GroupPermissionCollection( IDataReader reader )
        {
            // One permission is built per row until the reader runs out, so the reader is
            // consumed.
            while ( reader.Read() )
            {
                var permission = new GroupPermission( reader );

                ProtectedAdd( permission );
            }
        }

        public GroupPermissionCollection( IEnumerable<GroupPermission> collection )
        {
            ProtectedAddRange( collection );
        }

        public GroupPermissionCollection( IEnumerable collection )
        {
            // Items that are not GroupPermission are skipped without error; a sequence holding a
            // string and two permissions yields two entries.
            foreach ( var item in collection )
            {
                if ( item is GroupPermission col )
                {
                    ProtectedAdd( col );
                }
            }
        }

        [Obsolete( "Use the Import(DataChangeManager, PermissionsRoleCollection) method instead" )]
        internal override bool Import( DataChangeManager manager )
        {
            // The single-argument Import always throws, so imports must go through the overload
            // that also takes the roles.
            throw new NotSupportedException();
        }

        internal bool Import( DataChangeManager manager, PermissionsRoleCollection roles )
        {
            // This runs the base import with the given manager.
            return base.Import( manager );
        }
    }
}
