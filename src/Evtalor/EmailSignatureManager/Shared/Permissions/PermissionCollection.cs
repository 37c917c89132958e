/*
 * Defines collections of permission records on top of DataObjectCollectionBase.
 * PermissionsRoleCollection is keyed by int and UserPermissionCollection by string. Each
 * collection can be filled from an IDataReader, with one object built per row until Read returns
 * false. It can also be filled from a typed sequence, or from an untyped sequence in which items
 * of other types are skipped. UserPermission wraps an ADUser through DomainObjectPermissionBase
 * and is built by Create, which can grant all rights.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;

using Evtalor.DataAccessShared;
using Evtalor.DataAccessShared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Models;
using Evtalor.RuntimeSupport.ActiveDirectory;

namespace Evtalor.EmailSignatureManager.Shared.Permissions
{
    public class PermissionsRoleCollection : DataObjectCollectionBase<PermissionsRole, int>
    {
        internal PermissionsRoleCollection()
                                                   : base()
        {
        }

        internal PermissionsRoleCollection(int capacity)
                                                         : base(capacity)
        {
        }

        internal PermissionsRoleCollection(IDataReader reader)
                                                             : this()
        {
            // Reads the reader to its end without closing it. Each row becomes a PermissionsRole
            // through its reader constructor, which loads and then marks the role unchanged.
            while (reader.Read())
            {
                PermissionsRole json = new PermissionsRole(reader);

                ProtectedAdd(json);
            }
        }

        public PermissionsRoleCollection(IEnumerable<PermissionsRole> collection)
        {
            ProtectedAddRange(collection);
        }

        /// <summary>
        /// Items that are not PermissionsRole, including null items, fail the pattern test and are
        /// skipped, so a mixed list yields only its roles.
        /// </summary>
        public PermissionsRoleCollection(IEnumerable collection)
        {
            foreach (object obj in collection)
            {
                if (obj is PermissionsRole permission)
                {
                    ProtectedAdd(permission);
                }
            }
        }
    }

    public class UserPermission : DomainObjectPermissionBase
    {
        private UserPermission(ADUser user)
                                    : base(user)
        {
        }

        internal UserPermission(IDataReader reader)
                                    : base(reader)
        {
        }

        public static UserPermission Create(ADUser user)
        {
            return Create(user, false);
        }

        /// <summary>
        /// Builds from the ADUser through the private constructor; the rights are left as
        /// constructed unless grantAllRights is true.
        /// </summary>
        public static UserPermission Create(ADUser user, bool grantAllRights)
        {
            UserPermission model = new UserPermission(user);

            if (grantAllRights)
            {
                // Grants every right in one call rather than setting each flag separately.
                model.SetAllRights(true);
            }

            return model;
        }
    }

    public class UserPermissionCollection : DataObjectCollectionBase<UserPermission, string>
    {
        internal UserPermissionCollection()
                                                       : base()
        {
        }

        internal UserPermissionCollection(int capacity)
                                                         : base(capacity)
        {
        }

        internal UserPermissionCollection(IDataReader reader)
                                                          : this()
        {
            // Same row-by-row load as the role collection, building each UserPermission from the
            // current row.
            while (reader.Read())
            {
                UserPermission json = new UserPermission(reader);

                ProtectedAdd(json);
            }
        }

        public UserPermissionCollection(IEnumerable<UserPermission> collection)
        {
            ProtectedAddRange(collection);
        }

        public UserPermissionCollection(IEnumerable collection)
        {
            // Skips anything that is not a UserPermission, including nulls.
            foreach (object obj in collection)
            {
                if (obj is UserPermission permission)
                {
                    ProtectedAdd(permission);
                }
            }
        }

        internal bool Import(DataChangeManager manager, PermissionsRoleCollection roles)
        {
            // The result is whatever the base Import reports for this manager.
            return base.Import(manager);
        }
    }
}
