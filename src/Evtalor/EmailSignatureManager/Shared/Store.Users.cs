/*
 * Reads, saves and deletes rows for users, user groups and the UPN and e-mail lookup tables, and
 * resets per-user cached data and active flags, all through the shared connection and current
 * transaction of this partial Store. A typical method opens an AuditedBlock named after the
 * operation, checks IsConnected, and runs a parameterized query or hands a query or table manager
 * to the model's own Save. It passes any exception to HandleFrameworkException and records the
 * outcome on the block in a finally clause. Failure comes back as a value: false, null,
 * DeleteObjectResult.Error or -2. Null arguments to the save, delete and load entry points throw
 * instead. Collection deletes and the ADUser overloads call the single-item methods, so each item
 * gets its own nested audited block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Evtalor.Common;
using Evtalor.DataAccessShared;
using Evtalor.DataAccessShared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Models;
using Evtalor.EmailSignatureManager.Shared.Operations;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory;
using Evtalor.RuntimeSupport.Enumerations;

namespace Evtalor.EmailSignatureManager.Shared
{
    /// <summary>
    /// Defines a store.
    /// </summary>
    public partial class Store : IDisposableWithState
    {
        /// <summary>
        /// Saves the specified user group.
        /// </summary>
        /// <param name="userGroup">A user group to save.</param>
        /// <returns>true if the save operation succeeds; otherwise, false.</returns>
        public bool SaveUserGroup(UserGroup userGroup)
        {
            // A null group throws before any audit block opens, so callers see an exception here
            // rather than a false result.
            if (userGroup == null)
                throw new ArgumentNullException("userGroup");

            // Stays false unless the group's Save runs and reports success; the finally block
            // records whatever value it holds, including this default on disconnect or exception.
            bool retVal = false;

            using (var auditedBlock = new AuditedBlock(new StoreOperation("SaveUserGroup")))
            {
                try
                {
                    if (this.IsConnected)
                    {
                        // Selects only the group's existing row by ID, so the manager holds either
                        // that row or an empty table for the group's Save to work against.
                        var query = "SELECT * FROM User_Groups WHERE ID = @p1";

                        // The query runs inside mCurrentTransaction, the store-wide transaction
                        // that the direct connection calls in this file all pass.
                        using (var manager = mConnection.GetQueryManager(mCurrentTransaction, query, userGroup.Id))
                        {
                            // The group model does the writing; this method only supplies the
                            // manager built from the selection and the RecordSelected mode, and
                            // passes back the boolean Save returns.
                            retVal = userGroup.Save(manager, SaveObjectMode.RecordSelected);
                        }
                    }
                    else
                    {
                        // A missing connection is logged, not thrown; the method falls through and
                        // returns false.
                        auditedBlock.WriteLine("ERROR: No database connection");
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions go to the audited block's handler; retVal is still false when
                    // finally records it.
                    auditedBlock.HandleFrameworkException(ex);
                }
                finally
                {
                    auditedBlock.SetReturnValue(retVal);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Saves the specified user groups.
        /// </summary>
        /// <param name="collection">A collection of user groups to be saved.</param>
        /// <returns>true if the save operation succeeds; otherwise, false.</returns>
        public bool SaveUserGroups(UserGroupCollection collection)
        {
            // Delegates with forceSaveAll set to false, so the collection decides which groups to
            // write.
            return this.SaveUserGroups(collection, false);
        }

        /// <summary>
        /// Saves the specified user groups.
        /// </summary>
        /// <param name="collection">A collection of user groups to be saved.</param>
        /// <param name="forceSaveAll">Specifies whether or not to save all user groups in the collection regardless of their changed status.</param>
        /// <returns>true if the save operation succeeds; otherwise, false.</returns>
        public bool SaveUserGroups(UserGroupCollection collection, bool forceSaveAll)
        {
            if (collection == null)
                throw new ArgumentNullException("collection");

            bool retVal = false;

            using (var auditedBlock = new AuditedBlock(new StoreOperation("SaveUserGroups")))
            {
                try
                {
                    if (this.IsConnected)
                    {
                        // Unlike the single-group save, which selects one row by ID, the
                        // collection receives a manager for the User_Groups table by name and
                        // writes its members through it.
                        using (var manager = GetTableManager("User_Groups", false))
                        {
                            // The collection's Save result is returned as-is; with forceSaveAll
                            // true it is asked to write every member regardless of changes.
                            retVal = collection.Save(manager, forceSaveAll);
                        }
                    }
                    else
                    {
                        auditedBlock.WriteLine("ERROR: No database connection");
                    }
                }
                catch (Exception ex)
                {
                    auditedBlock.HandleFrameworkException(ex);
                }
                finally
                {
                    auditedBlock.SetReturnValue(retVal);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Deletes the specified user group from the store.
        /// </summary>
        /// <param name="userGroup">A user group to delete.</param>
        /// <returns>An enumerator that indicates the result of the deletion operation.</returns>
        public DeleteObjectResult DeleteUserGroup(UserGroup userGroup)
        {
            if (userGroup == null)
                throw new ArgumentNullException("userGroup");

            // Error is the fallback for a missing connection or an exception; only a completed
            // delete query replaces it.
            DeleteObjectResult retVal = DeleteObjectResult.Error;

            using (var auditedBlock = new AuditedBlock(new StoreOperation("DeleteUserGroup")))
            {
                try
                {
                    if (this.IsConnected)
                    {
                        string query = null;

                        // Access is given the DELETE * form it accepts; other database types get
                        // standard DELETE FROM. The WHERE clause and ID parameter are the same in
                        // both.
                        if (mDatabaseType == DatabaseType.Access)
                        {
                            query = "DELETE * FROM User_Groups WHERE ID = @p1";
                        }
                        else
                        {
                            query = "DELETE FROM User_Groups WHERE ID = @p1";
                        }

                        // ExecuteQuery's result is turned into a DeleteObjectResult by
                        // GetDeleteObjectResult, the same translation DeleteUser and
                        // DeleteLookupRecord use.
                        retVal = this.GetDeleteObjectResult(mConnection.ExecuteQuery(mCurrentTransaction, query, userGroup.Id));
                    }
                    else
                    {
                        auditedBlock.WriteLine("ERROR: No database connection");
                    }
                }
                catch (Exception ex)
                {
                    auditedBlock.HandleFrameworkException(ex);
                }
                finally
                {
                    auditedBlock.SetReturnValue(retVal);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Deletes the specified user groups from the store.
        /// </summary>
        /// <param name="collection">A collection of user groups to be deleted.</param>
        /// <returns>true if all deletions succeed; otherwise, false.</returns>
        public bool DeleteUserGroups(UserGroupCollection collection)
        {
            if (collection == null)
                throw new ArgumentNullException("collection");

            bool retVal = false;

            using (var auditedBlock = new AuditedBlock(new StoreOperation("DeleteUserGroups")))
            {
                try
                {
                    // Starts true so an empty collection reports success; any single Error flips
                    // it, but the loop still attempts every remaining group.
                    var iRetVal = true;

                    foreach (UserGroup userGroup in collection)
                    {
                        // Each call opens its own audited block and checks the connection itself;
                        // while disconnected every call returns Error, so any non-empty collection
                        // gives false. A null element makes DeleteUserGroup throw, which lands in
                        // the catch below and stops the loop with the result still false.
                        if (this.DeleteUserGroup(userGroup) == DeleteObjectResult.Error)
                            iRetVal = false;
                    }

                    // Copied only after the loop completes, so an exception partway leaves retVal
                    // false even if earlier deletes succeeded.
                    retVal = iRetVal;
                }
                catch (Exception ex)
                {
                    auditedBlock.HandleFrameworkException(ex);
                }
                finally
                {
                    auditedBlock.SetReturnValue(retVal);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Gets a user lookup record matching the specified user principal name.
        /// </summary>
        /// <param name="userPrincipalName">The user principal name of the desired lookup record.</param>
        /// <param name="auditedBlock">An audited block that handles tracing (optional; can pass null).</param>
        /// <returns>A lookup record matching the specified user principal name.</returns>
        private LookupRecord GetUserLookupByUserPrincipalName(string userPrincipalName, AuditedBlock auditedBlock)
        {
            // Null means no usable match: the table is missing, or zero rows or more than one row
            // matched.
            LookupRecord selectedRecord = null;

            // auditedBlock is optional; without one the table check reports to an operation of its own.
            if (IsTableDefined(LookupRecord.UserPrincipalNameTableName, auditedBlock != null ? auditedBlock.ConvertedOperation : new SharedOperation(nameof(Store), nameof(GetUserLookupByUserPrincipalName), null)) == TripleState.True)
            {
                // Table and column names come from LookupRecord constants; only the UPN itself is
                // passed as a parameter.
                var query = "SELECT * FROM " + LookupRecord.UserPrincipalNameTableName + " WHERE " + LookupRecord.SourceFieldNameUserPrincipalName + " = @p1";
                // The UPN is lowered before matching, so 'ABC' and 'abc' query the same value; a
                // null UPN throws here, and since this helper has no try/catch the exception
                // reaches the caller.
                var upnLowered = userPrincipalName.ToLowerInvariant();

                using (var manager = mConnection.GetQueryManager(mCurrentTransaction, query, upnLowered))
                {
                    // Duplicate rows for one UPN are treated like none: with count 2 the else
                    // branch logs 'No identity' and null is returned.
                    var count = manager.Table.Rows.Count;

                    //Only select a record if exactly one record matches the UPN
                    if (count == 1)
                    {
                        var row = manager.Table.Rows[0];
                        // The record's source is fixed to UserPrincipalName, which
                        // DeleteLookupRecord later uses to pick the table and key column.
                        var lookupRecord = new LookupRecord(LookupSource.UserPrincipalName, row);

                        if (auditedBlock != null)
                            auditedBlock.WriteLine("Found identity {0} for User Principal Name '{1}'", lookupRecord.Identifier, upnLowered);

                        selectedRecord = lookupRecord;
                    }
                    else
                    {
                        if (auditedBlock != null)
                            auditedBlock.WriteLine("No identity was found for User Principal Name '{0}'", upnLowered);
                    }
                }
            }
            else
            {
                // This branch logs the UPN as passed in; the lowered form is only computed when
                // the table exists.
                if (auditedBlock != null)
                    auditedBlock.WriteLine("WARNING: Unable to lookup UPN '{0}' because the required table is not defined in this database", userPrincipalName);
            }

            return selectedRecord;
        }

        /// <summary>
        /// Gets a user lookup record matching the specified e-mail address.
        /// </summary>
        /// <param name="emailAddress">The e-mail address of the desired lookup record.</param>
        /// <param name="auditedBlock">An audited block that handles tracing (optional; can pass null).</param>
        /// <returns>A lookup record matching the specified e-mail address.</returns>
        private LookupRecord GetUserLookupByEmailAddress(string emailAddress, AuditedBlock auditedBlock)
        {
            LookupRecord selectedRecord = null;

            // Unlike the UPN lookup, the e-mail lookup makes no IsTableDefined check before
            // querying.
            var query = "SELECT * FROM " + LookupRecord.EmailAddressTableName + " WHERE " + LookupRecord.SourceFieldNameEmailAddress + " = @p1";
            // Lowered like the UPN, so mixed-case input matches; a null address throws here and
            // propagates, since this helper has no try/catch.
            var emailLowered = emailAddress.ToLowerInvariant();

            using (var manager = mConnection.GetQueryManager(mCurrentTransaction, query, emailLowered))
            {
                var count = manager.Table.Rows.Count;

                // Exactly one row is required here too; zero or several matches yield null.
                if (count == 1)
                {
                    var row = manager.Table.Rows[0];
                    // Source is set to EmailAddress so DeleteLookupRecord will target
                    // Email_Address_Lookup for this record.
                    var lookupRecord = new LookupRecord(LookupSource.EmailAddress, row);

                    if (auditedBlock != null)
                        auditedBlock.WriteLine("Found identity {0} for e-mail address '{1}'", lookupRecord.Identifier, emailLowered);

                    selectedRecord = lookupRecord;
                }
                else
                {
                    if (auditedBlock != null)
                        auditedBlock.WriteLine("No identity was found for e-mail address '{0}'", emailLowered);
                }
            }

            return selectedRecord;
        }

        /// <summary>
        /// Gets all lookup records for the specified user identifier.
        /// </summary>
        /// <param name="user">An Active Directory user object for which to get information from the store.</param>
        /// <returns>All matching lookup records.</returns>
        public List<LookupRecord> GetUserLookups(ADUser user)
        {
            // A null user fails with a NullReferenceException on the Identifier access, before any
            // audited block opens.
            return this.GetUserLookups(user.Identifier);
        }

        /// <summary>
        /// Gets all active lookup records for the specified user identifier.
        /// </summary>
        /// <param name="identifer">The identifier of the user to lookup.</param>
        /// <returns>All matching active lookup records.</returns>
        internal List<LookupRecord> GetUserLookups(Guid identifer)
        {
            // Stays null when disconnected or when an exception occurs before the list is created,
            // so callers can tell failure (null) from no matches (empty list).
            List<LookupRecord> retVal = null;

            using (var auditedBlock = new AuditedBlock(new StoreOperation("GetUserLookups")))
            {
                try
                {
                    if (this.IsConnected)
                    {
                        auditedBlock.WriteLine("Finding lookup records for identifier '{0}'...", identifer);

                        retVal = new List<LookupRecord>();

                        // The lookup tables are queried with the converted ID form rather than the
                        // raw Guid; LoadUser and the EWS cache reset use the same conversion.
                        var id = Utilities.ConvertGuidToId(identifer);

                        var queryUpn = "SELECT * FROM UPN_Lookup WHERE ID = @p1 AND Active = @p2";
                        // The true argument fills @p2, so only active rows are returned; inactive
                        // UPN rows are what GetInactiveUserLookups reads.
                        using (var manager = mConnection.GetQueryManager(mCurrentTransaction, queryUpn, id, true))
                        {
                            // UPN records are appended first, then e-mail records, so the list is
                            // grouped by source.
                            foreach (DataRow row in manager.Table.Rows)
                            {
                                var lookupRecord = new LookupRecord(LookupSource.UserPrincipalName, row);
                                retVal.Add(lookupRecord);
                            }
                        }

                        var queryEmail = "SELECT * FROM Email_Address_Lookup WHERE ID = @p1 AND Active = @p2";
                        // If this second query throws, the catch keeps the UPN records already
                        // added and the partial list is still returned.
                        using (var manager = mConnection.GetQueryManager(mCurrentTransaction, queryEmail, id, true))
                        {
                            foreach (DataRow row in manager.Table.Rows)
                            {
                                var lookupRecord = new LookupRecord(LookupSource.EmailAddress, row);
                                retVal.Add(lookupRecord);
                            }
                        }
                    }
                    else
                    {
                        auditedBlock.WriteLine("ERROR: No database connection");
                    }
                }
                catch (Exception ex)
                {
                    auditedBlock.HandleFrameworkException(ex);
                }
                finally
                {
                    // No result message is set when retVal is null, so a disconnected or failed
                    // call leaves only the error lines on the block.
                    if (retVal != null)
                    {
                        auditedBlock.SetMethodResult("Found {0} lookup record(s)", retVal.Count);
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Gets all inactive user principal name lookup records.
        /// </summary>
        /// <returns>All matching lookup records.</returns>
        internal List<LookupRecord> GetInactiveUserLookups()
        {
            List<LookupRecord> retVal = null;

            using (var auditedBlock = new AuditedBlock(new StoreOperation("GetInactiveUserLookups")))
            {
                try
                {
                    if (this.IsConnected)
                    {
                        // Reads only from UPN_Lookup; inactive e-mail lookups are not returned by
                        // this method.
                        var query = "SELECT * FROM UPN_Lookup WHERE Active = @p1";

                        // The false argument fills @p1, selecting rows whose Active flag is false.
                        // A data reader is used here instead of a query manager, and a null reader
                        // is treated as a failure to open.
                        using (var reader = mConnection.OpenQueryRead(mCurrentTransaction, query, false))
                        {
                            if (reader != null)
                            {
                                retVal = new List<LookupRecord>();

                                while (reader.Read())
                                {
                                    // Each record is built from the reader's current position, so
                                    // it has to be constructed inside the loop before the next
                                    // Read advances.
                                    var lookupRecord = new LookupRecord(LookupSource.UserPrincipalName, reader);
                                    retVal.Add(lookupRecord);
                                }
                            }
                            else
                            {
                                auditedBlock.WriteLine("ERROR: Failed to open data reader");
                            }
                        }
                    }
                    else
                    {
                        auditedBlock.WriteLine("ERROR: No database connection");
                    }
                }
                catch (Exception ex)
                {
                    auditedBlock.HandleFrameworkException(ex);
                }
                finally
                {
                    // Unlike GetUserLookups, a null result still gets a method result, so failures
                    // are recorded on the block as well.
                    if (retVal != null)
                        auditedBlock.SetMethodResult("Found '{0}' inactive user lookup record(s)", retVal.Count);
                    else
                        auditedBlock.SetMethodResult("Failed to load inactive user lookup records");
                }
            }

            return retVal;
        }

        /// <summary>
        /// Deletes a user lookup record.
        /// </summary>
        /// <param name="record">The lookup record to delete.</param>
        /// <returns>An enumerator that indicates the result of the deletion operation.</returns>
        internal DeleteObjectResult DeleteLookupRecord(LookupRecord record)
        {
            Guard.NotNull("record", record);

            // Stays Error when disconnected, when the source is neither lookup kind, or when the
            // chosen value is blank, because in those cases no delete runs.
            DeleteObjectResult retVal = DeleteObjectResult.Error;

            using (var auditedBlock = new AuditedBlock(new StoreOperation("DeleteLookupRecord")))
            {
                try
                {
                    if (this.IsConnected)
                    {
                        string tableName = null;
                        string fieldName = null;
                        string value = null;

                        // The record's Source chooses both table and key column. The delete
                        // matches on UPNLowered or EmailLowered rather than on ID, so every row
                        // holding that value is removed.
                        if (record.Source == LookupSource.UserPrincipalName)
                        {
                            tableName = "UPN_Lookup";
                            fieldName = "UPNLowered";
                            value = record.UserPrincipalName;
                        }
                        else if (record.Source == LookupSource.EmailAddress)
                        {
                            tableName = "Email_Address_Lookup";
                            fieldName = "EmailLowered";
                            value = record.EmailAddress;
                        }

                        // Also covers an unrecognized Source, since value then stays null and
                        // tableName is never set.
                        if (!string.IsNullOrWhiteSpace(value))
                        {
                            string query = null;
                            
                            if (mDatabaseType == DatabaseType.Access)
                            {
                                // Table and column names are concatenated only from the literals
                                // chosen above; the matched value always travels as @p1. Access
                                // again gets the DELETE * form.
                                query = "DELETE * FROM " + tableName + " WHERE " + fieldName + " = @p1";
                            }
                            else
                            {
                                query = "DELETE FROM " + tableName + " WHERE " + fieldName + " = @p1";
                            }

                            retVal = this.GetDeleteObjectResult(mConnection.ExecuteQuery(mCurrentTransaction, query, value));
                        }
                    }
                    else
                    {
                        auditedBlock.WriteLine("ERROR: No database connection");
                    }
                }
                catch (Exception ex)
                {
                    auditedBlock.HandleFrameworkException(ex);
                }
                finally
                {
                    auditedBlock.SetReturnValue(retVal);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Clears cached EWS data for all users.
        /// </summary>
        /// <returns>true if the deletion operation succeeds; otherwise, false.</returns>
        public bool ClearCachedEWSData()
        {
            // Null means no user filter, so the update touches every User_Deployment row.
            return this.ClearCachedEWSData(null);
        }

        /// <summary>
        /// Clears cached EWS data for the specified user.
        /// </summary>
        /// <param name="user">A user for which to clear cached EWS data.</param>
        /// <returns>true if the deletion operation succeeds; otherwise, false.</returns>
        internal bool ClearCachedEWSData(ADUser user)
        {
            bool retVal = false;

            using(var auditedBlock = new AuditedBlock(new StoreOperation("ClearCachedEWSData")))
            {
                // -2 is the sentinel for no query run (disconnected or exception), so any result
                // from -1 upward counts as success; for example 0 rows cleared still returns true.
                // The inner call opens its own audited block nested inside this one.
                retVal = this.ClearCachedEWSDataWithRowCount(user) >= -1;
                auditedBlock.SetReturnValue(retVal);
            }

            return retVal;
        }

        /// <summary>
        /// Clears cached EWS data for all users.
        /// </summary>
        public int ClearCachedEWSDataWithRowCount()
        {
            // Returns the raw ExecuteQuery result, or -2 when no query ran.
            return this.ClearCachedEWSDataWithRowCount(null);
        }

        /// <summary>
        /// Clears cached EWS data for the specified user.
        /// </summary>
        /// <param name="user">A user for which to clear cached EWS data.</param>
        private int ClearCachedEWSDataWithRowCount(ADUser user)
        {
            // -2 marks failure; ClearCachedEWSData treats any value of -1 or more as success.
            int retVal = -2;

            using (var auditedBlock = new AuditedBlock(new StoreOperation("ClearCachedEWSDataWithRowCount")))
            {
                try
                {
                    if (this.IsConnected)
                    {
                        // Clears both cached payloads and their stored-at times in a single
                        // statement.
                        var query = "UPDATE User_Deployment SET EWSDataStoredUtc = NULL, EWSData = NULL, MailboxDataStoredUtc = NULL, MailboxData = NULL";

                        if (user != null)
                        {
                            // A row matches on either the converted ID or the distinguished name,
                            // so a row is cleared when just one of the two matches.
                            query += " WHERE ID = @p1 OR DN = @p2";

                            var id = Utilities.ConvertGuidToId(user.Identifier);

                            // The converted ID fills @p1 and the DN fills @p2, in the order the
                            // WHERE clause names them.
                            retVal = mConnection.ExecuteQuery(mCurrentTransaction, query, id, user.DistinguishedName);
                        }
                        else
                        {
                            // No WHERE clause: every row in User_Deployment is reset.
                            retVal = mConnection.ExecuteQuery(mCurrentTransaction, query);
                        }
                    }
                    else
                    {
                        auditedBlock.WriteLine("ERROR: No database connection");
                    }
                }
                catch (Exception ex)
                {
                    auditedBlock.HandleFrameworkException(ex);
                }
                finally
                {
                    auditedBlock.SetReturnValue(retVal);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Loads the specified user from the database.
        /// </summary>
        /// <param name="user">An Active Directory user object for which to get information from the store.</param>
        /// <returns>The loaded user; or null if not found.</returns>
        public User LoadUser(ADUser user)
        {
            if (user == null)
                throw new ArgumentNullException("user");

            User retVal = null;

            // Looks up by directory identifier first and falls back to the distinguished name only
            // when that finds nothing.
            if (retVal == null)
            {
                // An empty Identifier makes LoadUser(Guid) throw ArgumentNullException before the
                // DN fallback is tried; exceptions inside its query are handled there and return
                // null, which does lead to the fallback.
                retVal = this.LoadUser(user.Identifier);
            }
            
            if (retVal == null)
            {
                // A null or blank DN throws here, but only when the identifier lookup has already
                // returned null.
                retVal = this.LoadUser(user.DistinguishedName);
            }

            return retVal;
        }

        /// <summary>
        /// Loads the specified user from the database.
        /// </summary>
        /// <param name="id">A user ID.</param>
        /// <returns>The loaded user; or null if not found.</returns>
        private User LoadUser(Guid id)
        {
            // Guid.Empty is rejected the way a null reference would be, with
            // ArgumentNullException.
            if (id == Guid.Empty)
                throw new ArgumentNullException("id");

            User retVal = null;

            using (var auditedBlock = new AuditedBlock(new StoreOperation("LoadUser")))
            {
                try
                {
                    if (this.IsConnected)
                    {
                        var query = "SELECT * FROM Users WHERE ID = @p1";
                        // Users rows are matched on the converted ID form, the same conversion
                        // used for the lookup tables.
                        var idString = Utilities.ConvertGuidToId(id);

                        using (var reader = mConnection.OpenQueryRead(mCurrentTransaction, query, idString))
                        {
                            if (reader != null)
                            {
                                // Only the first row is read; if several rows shared the ID, the
                                // rest would be ignored.
                                if (reader.Read())
                                {
                                    // The User is built from the reader's current row inside the
                                    // using block, before the reader is disposed.
                                    retVal = new User(reader);
                                }
                                else
                                {
                                    auditedBlock.WriteLine("WARNING: No data returned by data reader");
                                }
                            }
                            else
                            {
                                auditedBlock.WriteLine("ERROR: Failed to open data reader");
                            }
                        }
                    }
                    else
                    {
                        auditedBlock.WriteLine("ERROR: No database connection");
                    }
                }
                catch (Exception ex)
                {
                    auditedBlock.HandleFrameworkException(ex);
                }
                finally
                {
                    if (retVal != null)
                    {
                        auditedBlock.SetMethodResult("Loaded user '{0}' ('{1}')", retVal.Name, retVal.Id);
                    }
                    else
                    {
                        // The failure message names the Guid that was searched for, since no User
                        // exists to describe.
                        auditedBlock.SetMethodResult("Failed to load user '{0}'", id);
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Loads the specified user from the database.
        /// </summary>
        /// <param name="distinguishedName">A user's DN.</param>
        /// <returns>The loaded user; or null if not found.</returns>
        private User LoadUser(string distinguishedName)
        {
            if (string.IsNullOrWhiteSpace(distinguishedName))
                throw new ArgumentNullException("distinguishedName");

            User retVal = null;

            using (var auditedBlock = new AuditedBlock(new StoreOperation("LoadUser")))
            {
                try
                {
                    if (this.IsConnected)
                    {
                        // Matches on the DN string exactly as passed; unlike the lookup helpers,
                        // no lowering is applied.
                        var query = "SELECT * FROM Users WHERE DN = @p1";

                        using (var reader = mConnection.OpenQueryRead(mCurrentTransaction, query, distinguishedName))
                        {
                            if (reader != null)
                            {
                                // As with the ID lookup, the first matching row wins and any
                                // others are ignored.
                                if (reader.Read())
                                {
                                    retVal = new User(reader);
                                }
                                else
                                {
                                    auditedBlock.WriteLine("WARNING: No data returned by data reader");
                                }
                            }
                            else
                            {
                                auditedBlock.WriteLine("ERROR: Failed to open data reader");
                            }
                        }
                    }
                    else
                    {
                        auditedBlock.WriteLine("ERROR: No database connection");
                    }
                }
                catch (Exception ex)
                {
                    auditedBlock.HandleFrameworkException(ex);
                }
                finally
                {
                    if (retVal != null)
                    {
                        auditedBlock.SetMethodResult("Loaded user '{0}' ('{1}')", retVal.Name, retVal.Id);
                    }
                    else
                    {
                        auditedBlock.SetMethodResult("Failed to load user '{0}'", distinguishedName);
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Loads all users from the database.
        /// </summary>
        /// <returns>A collection of users; or null if loading fails.</returns>
        public UserCollection LoadUsers()
        {
            UserCollection retVal = null;

            using (var auditedBlock = new AuditedBlock(new StoreOperation("LoadUsers")))
            {
                try
                {
                    if (this.IsConnected)
                    {
                        // Loads the whole table, sorted by Name, so the collection is in name
                        // order.
                        var query = "SELECT * FROM Users ORDER BY Name";

                        using (var reader = mConnection.OpenQueryRead(mCurrentTransaction, query))
                        {
                            if (reader != null)
                            {
                                // The collection is built directly from the open reader, so all
                                // rows are consumed before the using block disposes it.
                                retVal = new UserCollection(reader);
                            }
                            else
                            {
                                auditedBlock.WriteLine("ERROR: Failed to open data reader");
                            }
                        }
                    }
                    else
                    {
                        auditedBlock.WriteLine("ERROR: No database connection");
                    }
                }
                catch (Exception ex)
                {
                    auditedBlock.HandleFrameworkException(ex);
                }
                finally
                {
                    // No method result is recorded on failure, the same as in GetUserLookups.
                    if (retVal != null)
                    {
                        auditedBlock.SetMethodResult("Loaded {0} record(s)", retVal.Count);
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Saves the specified user.
        /// </summary>
        /// <param name="user">A user to save.</param>
        /// <returns>true if the save operation succeeds; otherwise, false.</returns>
        public bool SaveUser(User user)
        {
            if (user == null)
                throw new ArgumentNullException("user");

            bool retVal = false;

            using (var auditedBlock = new AuditedBlock(new StoreOperation("SaveUser")))
            {
                try
                {
                    if (this.IsConnected)
                    {
                        // As with SaveUserGroup, only the row for this ID is selected and the
                        // model's own Save decides what to write.
                        var query = "SELECT * FROM Users WHERE ID = @p1";

                        using (var manager = mConnection.GetQueryManager(mCurrentTransaction, query, user.Id))
                        {
                            retVal = user.Save(manager, SaveObjectMode.RecordSelected);
                        }
                    }
                    else
                    {
                        auditedBlock.WriteLine("ERROR: No database connection");
                    }
                }
                catch (Exception ex)
                {
                    auditedBlock.HandleFrameworkException(ex);
                }
                finally
                {
                    auditedBlock.SetReturnValue(retVal);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Saves the specified users.
        /// </summary>
        /// <param name="collection">A collection of users to be saved.</param>
        /// <returns>true if the save operation succeeds; otherwise, false.</returns>
        public bool SaveUsers(UserCollection collection)
        {
            return this.SaveUsers(collection, false);
        }

        /// <summary>
        /// Saves the specified users.
        /// </summary>
        /// <param name="collection">A collection of users to be saved.</param>
        /// <param name="forceSaveAll">Specifies whether or not to save all users in the collection regardless of their changed status.</param>
        /// <returns>true if the save operation succeeds; otherwise, false.</returns>
        public bool SaveUsers(UserCollection collection, bool forceSaveAll)
        {
            if (collection == null)
                throw new ArgumentNullException("collection");

            bool retVal = false;

            using (var auditedBlock = new AuditedBlock(new StoreOperation("SaveUsers")))
            {
                try
                {
                    if (this.IsConnected)
                    { 
                        // Same pattern as SaveUserGroups, with a manager for the Users table.
                        using (var manager = GetTableManager("Users", false))
                        {
                            retVal = collection.Save(manager, forceSaveAll);
                        }
                    }
                    else
                    {
                        auditedBlock.WriteLine("ERROR: No database connection");
                    }
                }
                catch (Exception ex)
                {
                    auditedBlock.HandleFrameworkException(ex);
                }
                finally
                {
                    auditedBlock.SetReturnValue(retVal);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Deletes the specified user from the store.
        /// </summary>
        /// <param name="user">A user to delete.</param>
        /// <returns>An enumerator that indicates the result of the deletion operation.</returns>
        public DeleteObjectResult DeleteUser(User user)
        {
            if (user == null)
                throw new ArgumentNullException("user");

            // Stays Error unless the delete query runs; GetDeleteObjectResult turns the query
            // result into the final value.
            DeleteObjectResult retVal = DeleteObjectResult.Error;

            using (var auditedBlock = new AuditedBlock(new StoreOperation("DeleteUser")))
            {
                try
                {
                    if (this.IsConnected)
                    {
                        string query = null;
                        
                        // Access gets DELETE * as in the other deletes; the filter is the same in
                        // both forms.
                        if (mDatabaseType == DatabaseType.Access)
                        {
                            query = "DELETE * FROM Users WHERE ID = @p1";
                        }
                        else
                        {
                            query = "DELETE FROM Users WHERE ID = @p1";
                        }

                        // Deletes only the Users row; lookup, status and deployment rows for the
                        // user are not touched by this query.
                        retVal = this.GetDeleteObjectResult(mConnection.ExecuteQuery(mCurrentTransaction, query, user.Id));
                    }
                    else
                    {
                        auditedBlock.WriteLine("ERROR: No database connection");
                    }
                }
                catch (Exception ex)
                {
                    auditedBlock.HandleFrameworkException(ex);
                }
                finally
                {
                    auditedBlock.SetReturnValue(retVal);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Deletes the specified users from the store.
        /// </summary>
        /// <param name="collection">A collection of users to be deleted.</param>
        /// <returns>true if all deletions succeed; otherwise, false.</returns>
        public bool DeleteUsers(UserCollection collection)
        {
            if (collection == null)
                throw new ArgumentNullException("collection");

            bool retVal = false;

            using (var auditedBlock = new AuditedBlock(new StoreOperation("DeleteUsers")))
            {
                try
                {
                    // Same rule as DeleteUserGroups: an empty collection gives true, any Error
                    // makes it false, and every user is still attempted.
                    var iRetVal = true;

                    foreach (User user in collection)
                    {
                        // A null element throws in DeleteUser and ends the loop through the catch,
                        // with the result left false.
                        if (this.DeleteUser(user) == DeleteObjectResult.Error) 
                            iRetVal = false;
                    }

                    retVal = iRetVal;
                }
                catch (Exception ex)
                {
                    auditedBlock.HandleFrameworkException(ex);
                }
                finally
                {
                    auditedBlock.SetReturnValue(retVal);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Marks all users as inactive.
        /// </summary>
        /// <returns>true if the update operation succeeds; otherwise, false.</returns>
        internal bool MarkAllUsersInactive()
        {
            // Both wrappers feed UpdateAllUsersActive, which sets the same Active value on every
            // row of six tables.
            return this.UpdateAllUsersActive(false);
        }

        /// <summary>
        /// Marks all users as active.
        /// </summary>
        /// <returns>true if the update operation succeeds; otherwise, false.</returns>
        internal bool MarkAllUsersActive()
        {
            return this.UpdateAllUsersActive(true);
        }

        /// <summary>
        /// Updates all users table(s) so that all users are either active or not active.
        /// </summary>
        /// <param name="active">Specifies whether or not all users should be marked as active.</param>
        /// <returns>true if the update operation succeeds; otherwise, false.</returns>
        private bool UpdateAllUsersActive(bool active)
        {
            // Each table update runs only while every earlier one succeeded; the first negative
            // ExecuteQuery result stops the chain and the method returns false.
            bool retVal = false;

            using (var auditedBlock = new AuditedBlock(new StoreOperation("UpdateAllUsersActive")))
            {
                try
                {
                    if (this.IsConnected)
                    {
                        if (active)
                        {
                            auditedBlock.WriteLine("Marking all users as active...");
                        }
                        else
                        {
                            auditedBlock.WriteLine("Marking all users as inactive...");
                        }

                        // Seeds the chain so the first update runs; from here retVal carries the
                        // outcome of the previous step.
                        retVal = true;

                        if (retVal == true)
                        {
                            // No WHERE clause, so every row's Active is set to the value of
                            // active; for example MarkAllUsersInactive sets all of them to false.
                            var query = "UPDATE Statuses SET Active = @p1";
                            // A result of 0 rows still counts as success; only a negative result
                            // ends the chain.
                            retVal = mConnection.ExecuteQuery(mCurrentTransaction, query, active) >= 0;
                        }

                        if (retVal == true)
                        {
                            // Email_Address_Lookup and UPN_Lookup are updated too, and their
                            // Active flags are what GetUserLookups and GetInactiveUserLookups
                            // filter on.
                            var query = "UPDATE Email_Address_Lookup SET Active = @p1";
                            retVal = mConnection.ExecuteQuery(mCurrentTransaction, query, active) >= 0;
                        }

                        if (retVal == true)
                        {
                            var query = "UPDATE UPN_Lookup SET Active = @p1";
                            retVal = mConnection.ExecuteQuery(mCurrentTransaction, query, active) >= 0;
                        }

                        if (retVal == true)
                        {
                            // User_Deployment is updated only after Statuses and both lookup
                            // tables succeed.
                            var query = "UPDATE User_Deployment SET Active = @p1";
                            retVal = mConnection.ExecuteQuery(mCurrentTransaction, query, active) >= 0;
                        }

                        if (retVal == true)
                        {
                            // The signature tables come last; if an earlier table failed these are
                            // skipped and keep their previous flags, while tables already updated
                            // are not reverted by this method.
                            var query = "UPDATE Mobile_Device_Signatures SET Active = @p1";
                            retVal = mConnection.ExecuteQuery(mCurrentTransaction, query, active) >= 0;
                        }

                        if (retVal == true)
                        {
                            var query = "UPDATE OWA_Signatures SET Active = @p1";
                            retVal = mConnection.ExecuteQuery(mCurrentTransaction, query, active) >= 0;
                        }
                    }
                    else
                    {
                        auditedBlock.WriteLine("ERROR: No database connection");
                    }
                }
                catch (Exception ex)
                {
                    auditedBlock.HandleFrameworkException(ex);
                    // The catch resets retVal explicitly, because the chain may already have set
                    // it to true before the exception.
                    retVal = false;
                }
                finally
                {
                    auditedBlock.SetReturnValue(retVal);
                }
            }

            return retVal;
        }
    }
}
