/*
 * Adds Store members that resolve a user's lookup record and permissions, announce deployment
 * configuration changes, and build the base schema of an empty database. A lookup is resolved from
 * an e-mail match and a UPN match. A permission comes from the user's own entry, then from a group
 * entry, then optionally from an empty default. The database work runs on the shared connection
 * and current transaction inside an AuditedBlock, which takes any exception so the caller gets
 * only a false result.
 */
using System;
using Evtalor.DataAccessShared;
using Evtalor.DataAccessShared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Exceptions;
using Evtalor.EmailSignatureManager.Shared.Properties;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Models;
using Evtalor.EmailSignatureManager.Shared.Operations;
using Evtalor.EmailSignatureManager.Shared.Permissions;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory;
using Evtalor.RuntimeSupport.Enumerations;

namespace Evtalor.EmailSignatureManager.Shared
{
    /// <summary>
    /// The members the other Store pieces call that none of them defines.
    /// </summary>
    public partial class Store
    {
        /// <summary>
        /// Finds the lookup record for an e-mail address and/or a user principal name. When both are found and name
        /// different users, <paramref name="emailTakesPrecedence"/> picks one (Unknown cannot pick, so it throws).
        /// </summary>
        private LookupRecord GetUserLookup(string emailAddress, string userPrincipalName, TripleState emailTakesPrecedence, AuditedBlock auditedBlock)
        {
            // A blank or whitespace argument skips its lookup, so that side counts as not found.
            LookupRecord byEmail = string.IsNullOrWhiteSpace(emailAddress) ? null : GetUserLookupByEmailAddress(emailAddress, auditedBlock);
            LookupRecord byUpn = string.IsNullOrWhiteSpace(userPrincipalName) ? null : GetUserLookupByUserPrincipalName(userPrincipalName, auditedBlock);

            // With one side missing the other is returned, and with both missing the result is
            // null.
            if (byEmail == null || byUpn == null)
            {
                return byEmail ?? byUpn;
            }

            // Identifiers compare case-insensitively, so "ABC" and "abc" count as one identity and
            // the e-mail record is returned.
            if (string.Equals(byEmail.Identifier, byUpn.Identifier, StringComparison.OrdinalIgnoreCase))
            {
                return byEmail;
            }

            // The conflict is logged before the switch, so it is recorded even when the switch
            // throws.
            auditedBlock?.WriteLine("The e-mail address '{0}' and the user principal name '{1}' belong to different identities ('{2}', '{3}')",
                emailAddress, userPrincipalName, byEmail.Identifier, byUpn.Identifier);

            switch (emailTakesPrecedence)
            {
                case TripleState.True:
                    return byEmail;
                case TripleState.False:
                    return byUpn;
                default:
                    // Unknown and any value other than True or False land here.
                    throw new InvalidOperationException("The e-mail address '" + emailAddress + "' and the user principal name '" + userPrincipalName +
                        "' belong to different identities and no precedence was given");
            }
        }

        /// <summary>
        /// The user's own permission, else the first group permission (by ordinal) for a group the user belongs to,
        /// else (when asked) a permission for the user that grants nothing.
        /// </summary>
        public DomainObjectPermissionBase DeterminePermissionsForUser(ADUser user, bool returnDefaultIfNotDefined)
        {
            // The null check runs before any permission is loaded.
            Evtalor.Common.Guard.NotNull(nameof(user), user);

            DomainObjectPermissionBase result = LoadUserPermission(user);

            if (result == null)
            {
                GroupPermissionCollection groupPermissions = LoadGroupPermissions();
                // A null or empty group permission collection skips the directory group query
                // entirely.
                if (groupPermissions != null && groupPermissions.Count > 0)
                {
                    ADGroupCollection groups = user.GetGroups(ADSearchConfiguration.LDAP, true, true);
                    if (groups != null)
                    {
                        GroupPermission selected = null;
                        foreach (GroupPermission permission in groupPermissions)
                        {
                            foreach (ADGroup group in groups)
                            {
                                // The lowest ordinal wins, and strict less-than keeps the earlier
                                // permission on a tie; with matching ordinals 5 and 2, the one
                                // with 2 is selected.
                                if (permission.MatchesGroup(group) && (selected == null || permission.Ordinal < selected.Ordinal))
                                {
                                    selected = permission;
                                }
                            }
                        }
                        // When no group matches, selected is null, so the default step below can
                        // still apply.
                        result = selected;
                    }
                }
            }

            if (result == null && returnDefaultIfNotDefined)
            {
                // The default is built only when neither a user nor a group permission was found
                // and the caller asked for one.
                result = UserPermission.Create(user);
            }

            return result;
        }

        /// <summary>
        /// Stamps the time of the deployment configuration change, saves it and tells the listeners.
        /// </summary>
        public bool NotifyDeploymentConfigurationChanged(ApplicationSettings settings)
        {
            // Null settings returns false without stamping the time, saving or raising the event.
            if (settings == null)
            {
                return false;
            }

            // The timestamp is set on the passed object before saving, so it stays changed even if
            // the save fails.
            settings.LastDeploymentConfigurationChangeUtc = DateTime.UtcNow;
            bool saved = SaveApplicationSettings(settings, SaveApplicationSettingsScope.LastDeploymentConfigurationChange);
            if (saved)
            {
                // Listeners are told only after a successful save.
                OnDeploymentConfigurationChanged(new DeploymentConfigurationChangedEventArgs(settings));
            }

            return saved;
        }

        /// <summary>
        /// Forwards to the two-argument overload with false as its second argument.
        /// </summary>
        public DeploymentStatusCollection LoadDeployments(bool orderByName)
        {
            return LoadDeployments(orderByName, false);
        }
    

        /// <summary>
        /// Makes an empty database into what the installer's template database held: the original tables
        /// (Data_Sources, Settings, Statuses, Templates, User_Groups, Users) and a settings version of the oldest
        /// release the code upgrades from. <see cref="Upgrade"/> then creates and brings up to date every other table.
        /// Tables that already exist are left alone.
        /// </summary>
        public bool CreateNewDatabase()
        {
            bool result = false;

            using (AuditedBlock block = new AuditedBlock(new StoreOperation("CreateNewDatabase")))
            {
                try
                {
                    if (this.IsConnected)
                    {
                        // The database type picks between the Access and SQL variant of each
                        // creation script.
                        bool isAccess = mDatabaseType == DatabaseType.Access;
                        var tables = new[]
                        {
                            new { Name = "Data_Sources", Script = isAccess ? Resources.CreateDataSourcesTableAccess : Resources.CreateDataSourcesTableSQL },
                            new { Name = "Settings", Script = isAccess ? Resources.CreateSettingsTableAccess : Resources.CreateSettingsTableSQL },
                            new { Name = "Statuses", Script = isAccess ? Resources.CreateStatusesTableAccess : Resources.CreateStatusesTableSQL },
                            new { Name = "Templates", Script = isAccess ? Resources.CreateTemplatesTableAccess : Resources.CreateTemplatesTableSQL },
                            new { Name = "User_Groups", Script = isAccess ? Resources.CreateUserGroupsTableAccess : Resources.CreateUserGroupsTableSQL },
                            new { Name = "Users", Script = isAccess ? Resources.CreateUsersTableAccess : Resources.CreateUsersTableSQL },
                        };

                        foreach (var table in tables)
                        {
                            // Only a definite False creates the table; Unknown skips it without
                            // error.
                            if (IsTableDefined(table.Name, block.ConvertedOperation) == TripleState.False)
                            {
                                // A -2 from ExecuteQuery counts as failure, and the table is
                                // checked again, so a script that runs but leaves no table still
                                // throws.
                                if (mConnection.ExecuteQuery(mCurrentTransaction, table.Script) == -2 ||
                                    IsTableDefined(table.Name, block.ConvertedOperation) != TripleState.True)
                                {
                                    // The exception is caught below and handed to the audit block,
                                    // so the method returns false; tables created before it
                                    // remain.
                                    throw new FailedToUpdateSchemaException("Failed to create the " + table.Name + " table");
                                }
                            }
                        }

                        // The version row is written only into an empty Settings table, so a rerun
                        // never overwrites a stored version.
                        if (mConnection.ExecuteQueryScalar<int>(mCurrentTransaction, "SELECT COUNT(*) FROM Settings") == 0)
                        {
                            // ToString(3) writes the version as major.minor.build.
                            mConnection.ExecuteQuery(mCurrentTransaction, "INSERT INTO Settings (Setting, [Value]) VALUES (@p1, @p2)",
                                ApplicationSettings.Constants.SETTING_NAME_CURRENT_VERSION, ApplicationSettings.Constants.SETTINGS_VERSION_400.ToString(3));
                        }

                        // True is set only once every table exists and the settings seed step has
                        // run.
                        result = true;
                    }
                    else
                    {
                        block.WriteLine("ERROR: No database connection");
                    }
                }
                catch (Exception ex)
                {
                    block.HandleFrameworkException(ex);
                }
                finally
                {
                    // The result is recorded in the audit trail on every path, including after an
                    // exception.
                    block.SetReturnValue(result);
                }
            }

            return result;
        }
    }
}
