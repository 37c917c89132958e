/*
 * Reads and writes per-user pre-generated signatures for mobile devices and Outlook Web, and
 * loads, saves and deletes user permissions, group permissions, permission roles and rule-based
 * groups, all as part of the partial Store class. Apart from the argument checks, most methods run
 * inside an AuditedBlock, pass any exception to HandleFrameworkException and report failure by
 * returning null, false or DeleteObjectResult.Error rather than throwing. Every query goes through
 * the shared mConnection with mCurrentTransaction, so each call joins whatever transaction the
 * store currently holds. Signature saves look up the row keyed by the user's identifier as
 * converted by Utilities.ConvertGuidToId, change only the fields whose values differ and then
 * write. Bulk deletes call the single-item delete once per element, and the permission-role
 * methods do nothing unless Store.SupportPermissionRoles is set.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Evtalor.Common;
using Evtalor.DataAccessShared;
using Evtalor.DataAccessShared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Models;
using Evtalor.EmailSignatureManager.Shared.Operations;
using Evtalor.EmailSignatureManager.Shared.Permissions;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory;
using Evtalor.RuntimeSupport.Operations;
using SmartAssembly.Attributes;
using System.Data.SqlTypes;

namespace Evtalor.EmailSignatureManager.Shared
{
    public partial class Store : IDisposableWithState
    {
        #region Pregenerated Signatures

        /// <summary>
        /// Stores the given template's content as the user's mobile device signature, creating the
        /// row if the user has none, and returns whether the write succeeded together with the
        /// row's generation time. The result is built from the exception when anything throws, so
        /// callers read Success and the timestamp instead of catching.
        /// </summary>
        internal SavePregeneratedSignatureResult SaveMobileDeviceSignature(ADUser user, Template signature)
        {
            // Stays null until either the save path or the catch block builds a result; the
            // finally block reads it.
            SavePregeneratedSignatureResult results = null;

            // The audited block wraps the whole method so the log entry and its return value cover
            // both success and failure.
            using (AuditedBlock audit = new AuditedBlock(new StoreOperation(nameof(this.SaveMobileDeviceSignature)), false, false, false))
            {
                audit.WriteLine("Writing mobile device signature '{0}' ({1}) to the database for user '{2}' ({3})",
                    signature.Name, signature.Id, user.DisplayOrCommonName, user.DistinguishedName);

                try
                {
                    // The row is keyed by the user's converted identifier, so each user has at
                    // most one mobile signature row that this method targets.
                    string query = "SELECT * FROM Mobile_Device_Signatures WHERE ID = @p1";
                    string objectGuidAsId = Utilities.ConvertGuidToId(user.Identifier);

                    // The manager holds the selected rows and is later used to add a new row and
                    // commit; it is disposed at the end of the block whichever path ran.
                    using (DataChangeManager manager = mConnection.GetQueryManager(mCurrentTransaction, query, objectGuidAsId))
                    {
                        DataRow row;
                        bool addNew;

                        // addNew comes back true when no stored row matched the identifier, in
                        // which case row is a fresh row that is not yet in the table.
                        manager.GetRowForObject(objectGuidAsId, "ID", SaveObjectMode.RecordSelected, out row, out addNew);

                        // dirty collects the bool returned by every UpdateFieldValue call, so one
                        // true result is enough to make the method commit the row instead of
                        // issuing the cheaper activation update.
                        bool dirty = false;

                        #region Update signature storage fields

                        if (addNew)
                        {
                            // A new row only has its key written here; it joins the table further
                            // down, after all fields are filled.
                            row["ID"] = objectGuidAsId;
                            dirty = true;
                        }

                        // A template Id of zero is treated as no template, so the column is
                        // written as null rather than as 0.
                        if (signature.Id != 0)
                        {
                            dirty |= row.UpdateFieldValue("TemplateID", signature.Id);
                        }
                        else
                        {
                            // The StringBuilder cast gives the null a type so the compiler can
                            // choose an UpdateFieldValue overload; only the null value is written.
                            dirty |= row.UpdateFieldValue("TemplateID", (StringBuilder)null);
                        }

                        dirty |= row.UpdateFieldValue("TemplateName", signature.Name);

                        // HTML and text changes are tracked apart from dirty because only content
                        // changes move the generation time and reset the emailed hashes below.
                        bool dirtyHtml = false;

                        // Empty or whitespace-only HTML is stored as null, so a blank body and a
                        // missing body end up with the same stored value.
                        if (!string.IsNullOrWhiteSpace(signature.HTML))
                        {
                            dirtyHtml = row.UpdateFieldValue("SignatureHtml", signature.HTML);
                        }
                        else
                        {
                            dirtyHtml = row.UpdateFieldValue("SignatureHtml", (StringBuilder)null);
                        }

                        dirty |= dirtyHtml;

                        // The RTF column is cleared only where the table has it, which lets the
                        // same code run against schemas with or without that column.
                        if (row.ContainsField("SignatureRtf"))
                        {
                            dirty |= row.UpdateFieldValue("SignatureRtf", (StringBuilder)null);
                        }

                        bool dirtyText = false;

                        if (!string.IsNullOrWhiteSpace(signature.Text))
                        {
                            dirtyText |= row.UpdateFieldValue("SignatureText", signature.Text);
                        }
                        else
                        {
                            dirtyText |= row.UpdateFieldValue("SignatureText", (StringBuilder)null);
                        }

                        dirty |= dirtyText;

                        // Only a new row or changed content moves the generation time. For
                        // example, renaming the template with identical HTML and text sets dirty
                        // through TemplateName but leaves WhenGeneratedUtc at its old value.
                        if ((addNew || dirtyHtml || dirtyText))
                        {
                            dirty |= row.UpdateFieldValue("WhenGeneratedUtc", DateTime.UtcNow);
                        }

                        // Whenever the content is new or has changed, the stored SHA-1 of the last
                        // emailed HTML is reset to null, so it cannot be mistaken for the hash of
                        // the content just written.
                        if ((addNew || dirtyHtml || dirtyText) && row.ContainsField("LastEmailedHtmlSha1"))
                        {
                            dirty |= row.UpdateFieldValue("LastEmailedHtmlSha1", (StringBuilder)null);
                        }

                        // Same reset for the hash of the last emailed text, applied only where the
                        // table has that column.
                        if ((addNew || dirtyHtml || dirtyText) && row.ContainsField("LastEmailedTextSha1"))
                        {
                            dirty |= row.UpdateFieldValue("LastEmailedTextSha1", (StringBuilder)null);
                        }
                        #endregion
                        #region Ensure activated

                        // Becomes true only when the row was otherwise unchanged but its Active
                        // flag was not already true, which selects the single-column update below.
                        bool markActive = false;

                        if (dirty)
                        {
                            // If the signature has changed we definitely need to reactivate
                            // it, but we'll include it as part of the save operation if
                            // we're already saving data.
                            row["Active"] = true;
                        }
                        else
                        {
                            // In this case we're not updating the row, but we still want
                            // to ensure that the deployment is activated.
                            markActive = row.UpdateFieldValue("Active", true);
                        }

                        #endregion
                        #region Save signature

                        // The new row must be added only after every field is set and before
                        // CommitChanges, otherwise the commit would have no inserted row to write.
                        if (addNew)
                        {
                            // We'll add the new row but note that we haven't committed
                            // any changes to the data connection at this point, so any
                            // subsequent failure in the calling code will mean we need
                            // to reset our saved changes.
                            manager.AddNewRowToTable(row);
                        }

                        bool saved = false;

                        // The three branches are exclusive: a lone activation change goes through
                        // a direct UPDATE, any other change commits the whole row, and an
                        // unchanged, already active row counts as saved without touching the
                        // database.
                        if (markActive)
                        {
                            string updateQuery = "UPDATE Mobile_Device_Signatures SET Active = @p1 WHERE ID = @p2";
                            // Parameters bind in order, so @p1 is true and @p2 the user's
                            // identifier; success requires exactly one affected row, so zero
                            // matches counts as not saved.
                            saved = (mConnection.ExecuteQuery(mCurrentTransaction, updateQuery, true, objectGuidAsId) == 1);
                        }
                        else if (dirty)
                        {
                            // Writes the added or modified row through the manager inside the
                            // current transaction.
                            saved = manager.CommitChanges(false, true);
                        }
                        else
                        {
                            saved = true;
                        }

                        #endregion

                        // Return signature save time so calling code can evaluate whether
                        // or not we need to re-baseline as part of the job run.
                        DateTime lastSignatureSaveTimeUtc = row.GetDateTimeFieldValue("WhenGeneratedUtc", DateTime.MinValue, DateTimeKind.Utc);

                        results = new SavePregeneratedSignatureResult(saved, lastSignatureSaveTimeUtc);
                    }
                }
                catch (Exception exc)
                {
                    // The exception is logged by the framework and turned into a failed result
                    // instead of propagating.
                    audit.HandleFrameworkException(exc);
                    results = new SavePregeneratedSignatureResult(exc);
                }
                finally
                {
                    // Records the outcome on the audit entry before the block closes.
                    audit.SetReturnValue(results.Success);
                }
            }

            return results;
        }
        #endregion
        #region Outlook Web Signatures
        /// <summary>
        /// Looks up the stored OWA signature for a user and returns null when none is found or when
        /// the lookup throws. The result wraps the whole row, and deployment details are attached
        /// only when the caller asks for them.
        /// </summary>
        internal LookupOWASignatureResult GetOWASignature(ADUser user, bool loadDeploymentInformation)
        {
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }

            LookupOWASignatureResult results = null;
            using (AuditedBlock audit = new AuditedBlock(new StoreOperation(nameof(this.GetOWASignature)), false, false, false))
            {
                try
                {
                    audit.WriteLine("Looking up pre-generated OWA signature for user '{0}'", user.DistinguishedName);

                    string query = "SELECT * FROM OWA_Signatures WHERE ID = @p1";
                    string id = Utilities.ConvertGuidToId(user.Identifier);

                    using (DataChangeManager manager = mConnection.GetQueryManager(mCurrentTransaction, query, id))
                    {
                        // Exactly one row is required; zero rows, or more than one, is logged as
                        // not found and leaves the result null.
                        if (manager.Table.Rows.Count == 1)
                        {
                            DataRow row = manager.Table.Rows[0];

                            // The result object reads the signature and identifier from the row;
                            // the next log line relies on those values.
                            results = new LookupOWASignatureResult(user, row);

                            audit.WriteLine("Found signature '{0}' for identity {1}", results.Signature.Name, results.Identifier);

                            if (loadDeploymentInformation)
                            {
                                // Deployment information comes from a separate lookup, so it is
                                // paid for only when loadDeploymentInformation is true.
                                var deployment = LoadUserDeployment(user);
                                results.SetDeploymentInformation(deployment);
                            }
                        }
                        else
                        {
                            audit.WriteLine("No signature was found for identity '{0}'", user.Identifier);
                        }
                    }
                }
                catch (Exception exc)
                {
                    // Errors are logged and swallowed; results stays null unless it was built
                    // before the failure.
                    audit.HandleFrameworkException(exc);
                }
            }

            return results;
        }

        /// <summary>
        /// Records the signature just installed to the user's OWA, active, with the install's result; the SHA-1s of its HTML
        /// and text are recorded only when it was installed, so they always describe what OWA holds. As for mobile device
        /// signatures, the generation time moves only when the content changed. Returns false on any failure.
        /// </summary>
        internal bool SaveOWASignature(ADUser user, Template signature, bool installResult)
        {
            // Stays false unless CommitChanges reports success, so every exception path returns
            // false.
            bool saved = false;
            using (AuditedBlock audit = new AuditedBlock(new StoreOperation(nameof(this.SaveOWASignature)), false, false, false))
            {
                audit.WriteLine("Writing OWA signature '{0}' ({1}) to the database for user '{2}' ({3})",
                    signature.Name, signature.Id, user.DisplayOrCommonName, user.DistinguishedName);

                try
                {
                    string query = "SELECT * FROM OWA_Signatures WHERE ID = @p1";
                    string id = Utilities.ConvertGuidToId(user.Identifier);

                    using (DataChangeManager manager = mConnection.GetQueryManager(mCurrentTransaction, query, id))
                    {
                        // Same lookup as the mobile save: addNew is true when the user has no
                        // stored OWA row yet and row is a fresh row.
                        manager.GetRowForObject(id, "ID", SaveObjectMode.RecordSelected, out DataRow row, out bool addNew);

                        if (addNew)
                            row["ID"] = id;

                        // Id zero stores DBNull; the object cast lets the ternary hold both the
                        // int and DBNull.Value.
                        row.UpdateFieldValue("TemplateID", signature.Id != 0 ? (object)signature.Id : DBNull.Value);
                        row.UpdateFieldValue("TemplateName", signature.Name);
                        // changed tracks only HTML and text, so a new template Id or name alone
                        // does not move the generation time.
                        bool changed = row.UpdateFieldValue("SignatureHtml", string.IsNullOrWhiteSpace(signature.HTML) ? null : signature.HTML);
                        changed |= row.UpdateFieldValue("SignatureText", string.IsNullOrWhiteSpace(signature.Text) ? null : signature.Text);

                        // Example: saving the same HTML and text again leaves WhenGeneratedUtc
                        // unchanged, while a first save for the user always stamps it.
                        if (addNew || changed)
                            row.UpdateFieldValue("WhenGeneratedUtc", DateTime.UtcNow);

                        // The install outcome is written on every call, including failures.
                        row.UpdateFieldValue("LastInstallResult", installResult);
                        if (installResult)
                        {
                            // The hashes are computed by LookupOWASignatureResult.Sha1Of from the
                            // template's own HTML and text, so later lookups can compare using the
                            // same helper.
                            row.UpdateFieldValue("LastInstalledHtmlSha1", LookupOWASignatureResult.Sha1Of(signature.HTML));
                            row.UpdateFieldValue("LastInstalledTextSha1", LookupOWASignatureResult.Sha1Of(signature.Text));
                        }
                        // Every save leaves the row active, whatever the install outcome.
                        row.UpdateFieldValue("Active", true);

                        // Added after all fields are set, so the commit inserts a complete row.
                        if (addNew)
                            manager.AddNewRowToTable(row);

                        // Unlike the mobile save, this always commits, even when no field changed.
                        saved = manager.CommitChanges(false, true);
                    }
                }
                catch (Exception exc)
                {
                    audit.HandleFrameworkException(exc);
                }
                finally
                {
                    audit.SetReturnValue(saved);
                }
            }

            return saved;
        }
        #endregion
        #region Permissions
        /// <summary>
        /// Resolves the signed-in user through ADUser.GetCurrentUser and hands the work to
        /// DeterminePermissionsForUser, passing the default flag through unchanged.
        /// </summary>
        public DomainObjectPermissionBase DeterminePermissionsForCurrentUser(bool returnDefaultIfNotDefined)
        {
            var user = ADUser.GetCurrentUser();
            return this.DeterminePermissionsForUser(user, returnDefaultIfNotDefined);
        }
        #endregion
        #region User Permissions
        /// <summary>
        /// Returns the permission record stored under the user's converted identifier, or null when
        /// there is no connection, no reader, no matching row or an exception.
        /// </summary>
        public UserPermission LoadUserPermission(ADUser user)
        {
            if(user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }

            UserPermission result = null;
            using (AuditedBlock audit = new AuditedBlock(new StoreOperation(nameof(this.LoadUserPermission)), false, false, false))
            {
                try
                {
                    // Without a connection the method only logs, so the result stays null.
                    if (this.IsConnected)
                    {
                        string query = "SELECT * FROM User_Permissions WHERE ID = @p1";
                        string id = Utilities.ConvertGuidToId(user.Identifier);

                        using (var dr = mConnection.OpenQueryRead(mCurrentTransaction, query, id))
                        {
                            if (dr != null)
                            {
                                // Only the first row is read; the reader is positioned on it
                                // before the UserPermission constructor reads its fields.
                                if (dr.Read())
                                {
                                    result = new UserPermission(dr);
                                }
                                else
                                {
                                    audit.WriteLine("WARNING: No data returned by data reader");
                                }
                            }
                            else
                            {
                                audit.WriteLine("ERROR: Failed to open data reader");
                            }
                        }
                    }
                    else
                    {
                        audit.WriteLine("ERROR: No database connection");
                    }
                }
                catch (Exception exc)
                {
                    audit.HandleFrameworkException(exc);
                }
                finally
                {
                    // Runs on every path, so the log always says whether a record was found,
                    // including after an exception.
                    if(result != null)
                    {
                        audit.WriteLine("A permission record was found for user '{0}' ({1})", user.DisplayName, user.DistinguishedName);
                    }
                    else
                    {
                        audit.WriteLine("Failed to locate a permission record for user '{0}' ({1})", user.DisplayName, user.DistinguishedName);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Loads every user permission sorted by Name. A reader that opens but returns no rows
        /// still gives an empty collection, while null means the load failed.
        /// </summary>
        public UserPermissionCollection LoadUserPermissions()
        {
            UserPermissionCollection results = null;
            using (AuditedBlock audit = new AuditedBlock(new StoreOperation(nameof(this.LoadUserPermissions)), false, false, false))
            {
                try
                {
                    if (this.IsConnected)
                    {
                        string query = "SELECT * FROM User_Permissions ORDER BY Name";

                        using (var dr = mConnection.OpenQueryRead(mCurrentTransaction, query))
                        {
                            if (dr != null)
                            {
                                // The collection constructor consumes the reader while the using
                                // block keeps it open.
                                results = new UserPermissionCollection(dr);
                            }
                            else
                            {
                                audit.WriteLine("ERROR: Failed to open data reader");
                            }
                        }
                    }
                    else
                    {
                        audit.WriteLine("ERROR: No database connection");
                    }
                }
                catch (Exception exc)
                {
                    audit.HandleFrameworkException(exc);
                }
                finally
                {
                    // The count is logged only when a collection was built; a failed load leaves
                    // no record count.
                    if(results != null)
                    {
                        audit.SetMethodResult("Loaded {0} record(s)", results.Count);
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Writes the collection back to the User_Permissions table. The collection's own Save does
        /// the row work, and forceSaveAll is passed to it unchanged.
        /// </summary>
        public bool SaveUserPermissions(UserPermissionCollection collection, bool forceSaveAll)
        {
            if (collection == null)
            {
                throw new ArgumentNullException(nameof(collection));
            }

            bool result = false;
            using (AuditedBlock audit = new AuditedBlock(new StoreOperation(nameof(this.SaveUserPermissions)), false, false, false))
            {
                try
                {
                    if (this.IsConnected)
                    {
                        // A manager over the whole table is handed to the collection, which
                        // decides what to insert, update or write.
                        using (DataChangeManager manager = this.GetTableManager("User_Permissions", false))
                        {
                            result = collection.Save(manager, forceSaveAll);
                        }
                    }
                    else
                    {
                        audit.WriteLine("ERROR: No database connection");
                    }
                }
                catch (Exception exc)
                {
                    audit.HandleFrameworkException(exc);
                }
                finally
                {
                    audit.SetReturnValue(result);
                }
            }

            return result;
        }

        /// <summary>
        /// Deletes one user permission by its Id and maps the affected-row count to a
        /// DeleteObjectResult. The result stays Error when disconnected or when the query throws.
        /// </summary>
        public DeleteObjectResult DeleteUserPermission(UserPermission permission)
        {
            if (permission == null)
            {
                throw new ArgumentNullException(nameof(permission));
            }

            DeleteObjectResult result = DeleteObjectResult.Error;
            using (AuditedBlock audit = new AuditedBlock(new StoreOperation(nameof(this.DeleteUserPermission)), false, false, false))
            {
                try
                {
                    if (this.IsConnected)
                    {
                        string query = null;

                        // Access expects the DELETE * form, while other database types take the
                        // standard DELETE FROM syntax.
                        if(mDatabaseType == DatabaseType.Access)
                        {
                            query = "DELETE * FROM User_Permissions WHERE ID = @p1";
                        }
                        else
                        {
                            query = "DELETE FROM User_Permissions WHERE ID = @p1";
                        }

                        // GetDeleteObjectResult turns the number of rows the query affected into
                        // the method's result.
                        result = GetDeleteObjectResult(mConnection.ExecuteQuery(mCurrentTransaction, query, permission.Id));
                    }
                    else
                    {
                        audit.WriteLine("ERROR: No database connection");
                    }
                }
                catch (Exception exc)
                {
                    audit.HandleFrameworkException(exc);
                }
                finally
                {
                    audit.SetReturnValue(result);
                }
            }

            return result;
        }

        /// <summary>
        /// Deletes each permission in turn and returns true only if none of the single deletes
        /// returned Error; an empty collection returns true.
        /// </summary>
        public bool DeleteUserPermissions(UserPermissionCollection collection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException(nameof(collection));
            }

            bool result = false;
            using (AuditedBlock audit = new AuditedBlock(new StoreOperation(nameof(this.DeleteUserPermissions)), false, false, false))
            {
                try
                {
                    bool combinedResult = true;
                    // A failure does not stop the loop, so later items are still attempted; each
                    // single delete writes its own audit entry.
                    foreach (UserPermission permission in collection)
                    {
                        // Only Error counts as failure; any other DeleteObjectResult keeps
                        // combinedResult true.
                        if (this.DeleteUserPermission(permission) == DeleteObjectResult.Error)
                        {
                            combinedResult = false;
                        }
                    }

                    result = combinedResult;
                }
                catch (Exception exc)
                {
                    audit.HandleFrameworkException(exc);
                }
                finally
                {
                    audit.SetReturnValue(result);
                }
            }

            return result;
        }
        #endregion
        #region Group Permissions

        /// <summary>
        /// Loads all group permissions sorted by Ordinal, so the collection keeps the stored order.
        /// It returns null when there is no connection, no reader or an exception.
        /// </summary>
        public GroupPermissionCollection LoadGroupPermissions()
        {
            GroupPermissionCollection results = null;

            using (AuditedBlock audit = new AuditedBlock(new StoreOperation(nameof(this.LoadGroupPermissions)), false, false, false))
            {
                try
                {
                    if (this.IsConnected)
                    {
                        string query = "SELECT * FROM Group_Permissions ORDER BY Ordinal";

                        using (var dr = mConnection.OpenQueryRead(mCurrentTransaction, query))
                        {
                            if (dr != null)
                            {
                                // Built whenever the reader opens, so an empty table gives an
                                // empty collection rather than null.
                                results = new GroupPermissionCollection(dr);
                            }
                            else
                            {
                                audit.WriteLine("ERROR: Failed to open data reader");
                            }
                        }
                    }
                    else
                    {
                        audit.WriteLine("ERROR: No database connection");
                    }
                }
                catch (Exception exc)
                {
                    audit.HandleFrameworkException(exc);
                }
                finally
                {
                    if (results != null)
                    {
                        audit.SetMethodResult("Loaded {0} record(s)", results.Count);
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Saves the group permissions through the collection's own Save against a
        /// Group_Permissions table manager and returns its outcome, or false on any failure.
        /// </summary>
        public bool SaveGroupPermissions(GroupPermissionCollection collection, bool forceSaveAll)
        {
            if (collection == null)
            {
                throw new ArgumentNullException(nameof(collection));
            }

            bool result = false;
            using (AuditedBlock audit = new AuditedBlock(new StoreOperation(nameof(GroupPermissionCollection)), false, false, false))
            {
                try
                {
                    if (this.IsConnected)
                    {
                        // The manager is disposed as soon as the collection has finished saving.
                        using (DataChangeManager manager = this.GetTableManager("Group_Permissions", false))
                        {
                            result = collection.Save(manager, forceSaveAll);
                        }
                    }
                    else
                    {
                        audit.WriteLine("ERROR: No database connection");
                    }
                }
                catch (Exception exc)
                {
                    audit.HandleFrameworkException(exc);
                }
                finally
                {
                    audit.SetReturnValue(result);
                }
            }

            return result;
        }

        /// <summary>
        /// Deletes one group permission by Id with the same rules as the user permission delete:
        /// the syntax is chosen for the database type and Error is returned when disconnected or on
        /// an exception.
        /// </summary>
        public DeleteObjectResult DeleteGroupPermission(GroupPermission permission)
        {
            if (permission == null)
            {
                throw new ArgumentNullException(nameof(permission));
            }

            DeleteObjectResult result = DeleteObjectResult.Error;
            using (AuditedBlock audit = new AuditedBlock(new StoreOperation(nameof(this.DeleteGroupPermission)), false, false, false))
            {
                try
                {
                    if (this.IsConnected)
                    {
                        string query = null;

                        // Access takes DELETE *, and the other database types take DELETE FROM.
                        if (mDatabaseType == DatabaseType.Access)
                        {
                            query = "DELETE * FROM Group_Permissions WHERE ID = @p1";
                        }
                        else
                        {
                            query = "DELETE FROM Group_Permissions WHERE ID = @p1";
                        }

                        result = GetDeleteObjectResult(mConnection.ExecuteQuery(mCurrentTransaction, query, permission.Id));
                    }
                    else
                    {
                        audit.WriteLine("ERROR: No database connection");
                    }
                }
                catch (Exception exc)
                {
                    audit.HandleFrameworkException(exc);
                }
                finally
                {
                    audit.SetReturnValue(result);
                }
            }

            return result;
        }

        /// <summary>
        /// Runs the single-group delete for every element and returns false if any returned Error;
        /// the remaining items are still processed after a failure.
        /// </summary>
        public bool DeleteGroupPermissions(GroupPermissionCollection collection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException(nameof(collection));
            }

            bool result = false;
            using (AuditedBlock audit = new AuditedBlock(new StoreOperation(nameof(this.DeleteGroupPermissions)), false, false, false))
            {
                try
                {
                    bool combinedResult = true;
                    foreach (GroupPermission permission in collection)
                    {
                        if (this.DeleteGroupPermission(permission) == DeleteObjectResult.Error)
                        {
                            combinedResult = false;
                        }
                    }

                    result = combinedResult;
                }
                catch (Exception exc)
                {
                    audit.HandleFrameworkException(exc);
                }
                finally
                {
                    audit.SetReturnValue(result);
                }
            }

            return result;
        }
        #endregion
        #region Permission Roles
        /// <summary>
        /// Loads all permission roles sorted by Name, provided Store.SupportPermissionRoles allows
        /// it. When roles are unsupported the method only logs a warning and returns null.
        /// </summary>
        public PermissionsRoleCollection LoadPermissionRoles()
        {
            PermissionsRoleCollection results = null;
            using (AuditedBlock audit = new AuditedBlock(new StoreOperation(nameof(this.LoadPermissionRoles)), false, false, false))
            {
                try
                {
                    // The support flag is checked before the connection, so an unsupported setup
                    // never queries Permission_Roles.
                    if (!Store.SupportPermissionRoles)
                    {
                        audit.WriteLine("WARNING: Permission Roles are not currently supported");
                    }
                    else
                    {
                        if (this.IsConnected)
                        {
                            string query = "SELECT * FROM Permission_Roles ORDER BY Name";

                            using (var dr = mConnection.OpenQueryRead(mCurrentTransaction, query))
                            {
                                if (dr != null)
                                {
                                    // Built from the open reader; zero rows still give an empty
                                    // collection.
                                    results = new PermissionsRoleCollection (dr);
                                }
                                else
                                {
                                    audit.WriteLine("ERROR: Failed to open data reader");
                                }
                            }
                        }
                        else
                        {
                            audit.WriteLine("ERROR: No database connection");
                        }
                    }
                }
                catch (Exception exc)
                {
                    audit.HandleFrameworkException(exc);
                }
                finally
                {
                    if (results != null)
                    {
                        audit.SetMethodResult("Loaded {0} record(s)", results.Count);
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Saves the roles through the collection's own Save only when roles are supported and a
        /// connection exists; otherwise it logs and returns false.
        /// </summary>
        public bool SavePermissionRoles(PermissionsRoleCollection collection, bool forceSaveAll)
        {
            if (collection == null)
            {
                throw new ArgumentNullException(nameof(collection));
            }

            bool result = false;
            using (AuditedBlock audit = new AuditedBlock(new StoreOperation(nameof(this.SavePermissionRoles)), false, false, false))
            {
                try
                {
                    if (!Store.SupportPermissionRoles)
                    {
                        audit.WriteLine("WARNING: Permission Roles are not currently supported");
                    }
                    else
                    {
                        if (this.IsConnected)
                        {
                            using (DataChangeManager manager = this.GetTableManager("Permission_Roles", false))
                            {
                                result = collection.Save(manager, forceSaveAll);
                            }
                        }
                        else
                        {
                            audit.WriteLine("ERROR: No database connection");
                        }
                    }
                }
                catch (Exception exc)
                {
                    audit.HandleFrameworkException(exc);
                }
                finally
                {
                    audit.SetReturnValue(result);
                }
            }

            return result;
        }

        /// <summary>
        /// Deletes one role by Id. The result stays Error when roles are unsupported, when there is
        /// no connection or when the query throws.
        /// </summary>
        public DeleteObjectResult DeletePermissionsRole(PermissionsRole role)
        {
            if (role == null)
            {
                throw new ArgumentNullException(nameof(role));
            }

            DeleteObjectResult result = DeleteObjectResult.Error;
            using (AuditedBlock audit = new AuditedBlock(new StoreOperation(nameof(this.DeletePermissionsRole)), false, false, false))
            {
                try
                {
                    if (!Store.SupportPermissionRoles)
                    {
                        audit.WriteLine("WARNING: Permission Roles are not currently supported");
                    }
                    else if (this.IsConnected)
                    {
                        string query = null;

                        // The DELETE syntax is chosen by database type, as for the permission
                        // deletes.
                        if (mDatabaseType == DatabaseType.Access)
                        {
                            query = "DELETE * FROM Permission_Roles WHERE ID = @p1";
                        }
                        else
                        {
                            query = "DELETE FROM Permission_Roles WHERE ID = @p1";
                        }

                        result = GetDeleteObjectResult(mConnection.ExecuteQuery(mCurrentTransaction, query, role.Id));
                    }
                    else
                    {
                        audit.WriteLine("ERROR: No database connection");
                    }
                }
                catch (Exception exc)
                {
                    audit.HandleFrameworkException(exc);
                }
                finally
                {
                    audit.SetReturnValue(result);
                }
            }

            return result;
        }

        /// <summary>
        /// Deletes every role in the collection through the single delete. When roles are
        /// unsupported each of those returns Error, so a non-empty collection gives false and an
        /// empty one gives true.
        /// </summary>
        public bool DeletePermissionsRoles(PermissionsRoleCollection collection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException(nameof(collection));
            }

            bool result = false;
            using (AuditedBlock audit = new AuditedBlock(new StoreOperation(nameof(this.DeletePermissionsRoles)), false, false, false))
            {
                try
                {
                    bool combinedResult = true;
                    foreach (PermissionsRole role in collection)
                    {
                        if (this.DeletePermissionsRole(role) == DeleteObjectResult.Error)
                        {
                            combinedResult = false;
                        }
                    }

                    result = combinedResult;
                }
                catch (Exception exc)
                {
                    audit.HandleFrameworkException(exc);
                }
                finally
                {
                    audit.SetReturnValue(result);
                }
            }

            return result;
        }
        #endregion
        #region Rule Based Groups
        /// <summary>
        /// Loads one rule-based group by its stored Id. A null, empty or whitespace id throws
        /// ArgumentNullException before anything is logged; every other failure returns null.
        /// </summary>
        public RuleBasedGroup LoadRuleBasedGroup(string id)
        {
            if(string.IsNullOrWhiteSpace(id))
            {
                throw new ArgumentNullException(nameof(id));
            }

            RuleBasedGroup rule = null;

            using (AuditedBlock audit = new AuditedBlock(new StoreOperation(nameof(this.LoadRuleBasedGroup)), false, false, false))
            {
                try
                {
                    if (this.IsConnected)
                    {
                        // The id is used as given, without the GUID conversion the signature
                        // lookups apply.
                        string query = "SELECT * FROM Rule_Based_Groups WHERE ID = @p1";

                        using (var dr = mConnection.OpenQueryRead(mCurrentTransaction, query, id))
                        {
                            if (dr != null)
                            {
                                // Only the first matching row is read; no row means the group does
                                // not exist and the method returns null.
                                if(dr.Read())
                                {
                                    rule = new RuleBasedGroup(dr);
                                }
                                else
                                {
                                    audit.WriteLine("WARNING: No data returned by data reader");
                                }
                            }
                            else
                            {
                                audit.WriteLine("ERROR: Failed to open data reader");
                            }
                        }
                    }
                    else
                    {
                        audit.WriteLine("ERROR: No database connection");
                    }
                }
                catch (Exception exc)
                {
                    audit.HandleFrameworkException(exc);
                }
                finally
                {
                    // Records the outcome either way, naming the requested id when loading failed.
                    if (rule != null)
                    {
                        audit.SetMethodResult("Loaded rule-based group '{0}' ('{1}')", rule.Name, rule.Id);
                    }
                    else
                    {
                        audit.SetMethodResult("Failed to load rule-based group '{0}'", id);
                    }
                }
            }

            return rule;
        }

        /// <summary>
        /// Loads every rule-based group sorted by Name. An empty table gives an empty collection; a
        /// missing connection, a reader that did not open or an exception gives null.
        /// </summary>
        public RuleBasedGroupCollection LoadRuleBasedGroups()
        {
            RuleBasedGroupCollection results = null;
            using (AuditedBlock audit = new AuditedBlock(new StoreOperation(nameof(this.LoadRuleBasedGroups)), false, false, false))
            {
                try
                {
                    if (this.IsConnected)
                    {
                        string query = "SELECT * FROM Rule_Based_Groups ORDER BY Name";

                        using (var dr = mConnection.OpenQueryRead(mCurrentTransaction, query))
                        {
                            if (dr != null)
                            {
                                // The collection constructor reads all rows while the reader is
                                // still open inside the using block.
                                results = new RuleBasedGroupCollection(dr);
                            }
                            else
                            {
                                audit.WriteLine("ERROR: Failed to open data reader");
                            }
                        }
                    }
                    else
                    {
                        audit.WriteLine("ERROR: No database connection");
                    }
                }
                catch (Exception exc)
                {
                    audit.HandleFrameworkException(exc);
                }
                finally
                {
                    // The record count is written only when a collection was built.
                    if (results != null)
                    {
                        audit.SetMethodResult("Loaded {0} record(s)", results.Count);
                    }
                }
            }

            return results;
        }
        #endregion
    }
}
