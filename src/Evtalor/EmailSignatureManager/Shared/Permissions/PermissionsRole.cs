/*
 * A named permissions role with an integer ID that extends PermissionsBase with the ID column and
 * a save routine run through a DataChangeManager. Save fills a row through the base Save, adds the
 * row when it is new, and commits. On success it copies the identity into Id and the row, then
 * marks the role unchanged. Roles compare equal by reference or by matching non-zero IDs.
 */
using System.Data;

using Evtalor.Common;
using Evtalor.DataAccessShared;
using Evtalor.DataAccessShared.Enumerations;

namespace Evtalor.EmailSignatureManager.Shared.Permissions
{
    public class PermissionsRole : PermissionsBase
    {
        private int mId;

        /// <summary>
        /// The base constructor leaves the object clean, so when name is not null the Name setter
        /// marks a role from Create as changed, with Id still 0.
        /// </summary>
        private PermissionsRole(string name)
        {
            Name = name;
        }

        internal PermissionsRole(IDataReader reader)
                                    : base(reader)
        {
        }

        public int Id
        {
            get => mId;
            protected set
            {
                if (value != mId)
                {
                    mId = value;
                    IsChanged = true;
                }
            }
        }

        internal override bool IdIsString => false;

        internal override int NumericId
        {
            get => Id;
            set => Id = value;
        }

        internal override void Populate(IDataReader reader)
        {
            base.Populate(reader);

            // The base Populate has already called MarkUnchanged, and setting Id can raise
            // IsChanged again, so it is cleared a second time.
            Id = reader.GetFieldValue<int>("ID", 0);

            MarkUnchanged();
        }

        internal override bool Save(DataChangeManager manager, SaveObjectMode mode, bool commit = true, bool isDuringImport = false)
        {
            Guard.NotNull("manager", manager);
            Guard.EnumDefined("mode", mode);
            Guard.EnumIsNot("mode", mode, SaveObjectMode.Unknown);

            bool saved = false;

            // lAddRow is passed to the base Save as isNewRecord. It also decides whether the row
            // is added to the table or has its ID written.
            manager.GetRowForObject(Id, "ID", mode, out DataRow row, out bool lAddRow);

            bool updated = Save(row, lAddRow);

            if (lAddRow)
            {
                manager.AddNewRowToTable(row);
            }
            else
            {
                // Only existing rows get their ID here; a new row receives its ID after the
                // commit.
                updated |= row.UpdateFieldValue("ID", Id);
            }

            // A new row is committed even when commit is false, so its identity can be read back.
            // An uncommitted existing row reports true without writing.
            if (commit || lAddRow)
            {
                try
                {
                    // The finally block removes the handler even when CommitChanges throws.
                    manager.SubscribeToRowUpdatedHandler();

                    // isDuringImport is passed negated as the second argument.
                    saved = manager.CommitChanges(false, !isDuringImport);

                    if (saved)
                    {
                        if (lAddRow)
                        {
                            // AcceptChanges after storing the identity keeps the ID assignment
                            // from showing as a pending row change.
                            Id = manager.LastIdentity;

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
                saved = true;
            }

            return saved;
        }

        public static PermissionsRole Create(string name)
        {
            return new PermissionsRole(name);
        }

        /// <summary>
        /// Example: two distinct roles that both have Id 5 are equal, while two unsaved roles with
        /// Id 0 are equal only if they are the same instance. Any non-role argument gives false.
        /// </summary>
        public override bool Equals(PermissionsBase obj)
        {
            if (!(obj is PermissionsRole other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            if (Id != 0 && other.Id != 0)
            {
                if (Id == other.Id)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
