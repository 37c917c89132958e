using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Evtalor.Common;
using Evtalor.DataAccessShared.Enumerations;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Models;
using Evtalor.RuntimeSupport.ActiveDirectory;
using Evtalor.DataAccessShared;
using Evtalor.RuntimeSupport.Enumerations;
using Evtalor.Common.Signatures;
using Evtalor.EmailSignatureManager.Shared.Operations;
using Evtalor.Common.Signatures.Injection;

namespace Evtalor.EmailSignatureManager.Shared
{
    /// <summary>Represents a data store containing Email signature Manager settings and deployment information.</summary>
    public partial class Store : IDisposableWithState
    {
        #region Internal Members

        /// <summary>Saves the specified template to the underlying database table.</summary>
        /// <param name="template">The <see cref="Template"/> object to be saved.</param>
        /// <param name="markDeploymentConfigurationChanged">Indicates whether to mark the application deployment configuration as changed.</param>
        /// <returns><c>True</c> if the record has been saved; otherwise, <c>False</c>.</returns>
        public Boolean SaveTemplate(Template template, Boolean markDeploymentConfigurationChanged)
        {
            if (template == null) throw new ArgumentNullException(nameof(template));

            Boolean result = false;

            using (AuditedBlock block = new AuditedBlock(new StoreOperation("SaveTemplate")))
            {
                try
                {
                    if (IsConnected)
                    {
                        string query = "SELECT * FROM Templates WHERE ID = @p1";

                        // The query manager selects the row by ID. Save then updates the matched
                        // row, or adds one when none matches.
                        using (DataChangeManager manager = mConnection.GetQueryManager(mCurrentTransaction, query, template.Id))
                        {
                            result = template.Save(manager, SaveObjectMode.RecordSelected);
                        }

                        // The deployment configuration is flagged as changed only after a
                        // successful save, and only when the caller asks for it.
                        if (result && markDeploymentConfigurationChanged)
                        {
                            NotifyDeploymentConfigurationChanged();
                        }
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
                    block.SetReturnValue(result);
                }
            }

            return result;
        }

        /// <summary>Saves the specified template collection to the underlying database table.</summary>
        /// <param name="collection">The <see cref="TemplateCollection"/> object to be saved.</param>
        /// <returns><c>True</c> if the records have been saved; otherwise, <c>False</c>.</returns>
        public Boolean SaveTemplateCollection(TemplateCollection collection)
        {
            if (collection == null) throw new ArgumentNullException(nameof(collection));

            Boolean result = false;

            using (AuditedBlock block = new AuditedBlock(new StoreOperation(nameof(SaveTemplateCollection))))
            {
                try
                {
                    if (IsConnected)
                    {
                        using (DataChangeManager manager = GetTableManager("Templates", false))
                        {
                            // The whole Templates table is opened. The collection's Save decides
                            // what to add, change or delete.
                            result = collection.Save(manager, false);
                        }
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
                    block.SetReturnValue(result);
                }
            }

            return result;
        }

        /// <summary>Deletes the specified template from the underlying database table.</summary>
        /// <param name="template">The <see cref="Template"/> object to be deleted.</param>
        /// <returns>One of the <see cref="DeleteObjectResult"/> values indicating the status of the operation.</returns>
        public DeleteObjectResult DeleteTemplate(Template template)
        {
            if (template == null) throw new ArgumentNullException(nameof(template));

            DeleteObjectResult result = DeleteObjectResult.Error;

            using (AuditedBlock block = new AuditedBlock(new StoreOperation("DeleteTemplate")))
            {
                try
                {
                    // An unsaved template with Id 0 has no row to delete, so it counts as Success
                    // without running a query.
                    if (IsConnected && (template.Id != 0))
                    {
                        String deleteQuery = null;

                        // If the underlying database is Microsoft Access, we have to issue
                        // a different query to use the Wildcard mechanism for deleting records
                        if (mDatabaseType == DatabaseType.Access)
                        {
                            deleteQuery = "DELETE * FROM Templates WHERE ID = @p1";
                        }
                        else
                        {
                            deleteQuery = "DELETE FROM Templates WHERE ID = @p1";
                        }

                        // The count of affected rows from the query is mapped to a
                        // DeleteObjectResult by GetDeleteObjectResult.
                        result = GetDeleteObjectResult(mConnection.ExecuteQuery(mCurrentTransaction, deleteQuery, template.Id));
                    }
                    else if (!IsConnected)
                    {
                        block.WriteLine("ERROR: No database connection");
                    }
                    else
                    {
                        result = DeleteObjectResult.Success;
                    }
                }
                catch (Exception ex)
                {
                    block.HandleFrameworkException(ex);
                }
                finally
                {
                    block.SetReturnValue(result);
                }
            }

            return result;
        }

        /// <summary>Checks whether a template already exists in the database with the specified name.</summary>
        /// <param name="name">The name of the template to check for.  This is case insensitive.</param>
        /// <param name="excludeId">The ID of an existing template record to exclude from the check (e.g. if editing an existing template).</param>
        /// <returns><c>True</c>if a template with the name exists; otherwise, <c>False</c>.</returns>
        public Boolean IsTemplateNameInUse(String name, Int32? excludeId = null)
        {
            Guard.NotNullEmptyOrWhitespace(nameof(name), name);

            Boolean result = false;

            using (AuditedBlock block = new AuditedBlock(new StoreOperation("IsTemplateNameInUse")))
            {
                try
                {
                    if (IsConnected)
                    {
                        String query = "SELECT COUNT(*) FROM Templates WHERE Name = @p1";
                        Object[] parameters = null;

                        // Ids of 0 or less are treated as "exclude nothing". For example,
                        // excludeId 0 on a new template checks every row.
                        if (excludeId.HasValue && excludeId.Value > 0)
                        {
                            query += " AND ID <> @p2";
                            parameters = new Object[] { name, excludeId.Value };
                        }
                        else
                        {
                            parameters = new Object[] { name };
                        }

                        Int32 count = mConnection.ExecuteQueryScalar<Int32>(mCurrentTransaction, query, parameters);

                        // Any non-zero count means the name is taken. Case-insensitive matching
                        // depends on the database collation, because the name is compared as
                        // given.
                        result = (count != 0);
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
                    block.SetReturnValue(result);
                }
            }

            return result;
        }

        /// <summary>Begins a database transaction.</summary>
        /// <param name="parentOperation">A <see cref="OperationBase"/> object that represents the calling operation.</param>
        /// <returns>A <see cref="BeginTransactionResult"/> value that indicates whether a new transaction has been started.</returns>
        public BeginTransactionResult BeginTransaction(OperationBase parentOperation)
        {
            BeginTransactionResult result = BeginTransactionResult.NotStarted;

            using (SharedOperation block = new SharedOperation(nameof(Store), nameof(BeginTransaction), parentOperation))
            {
                try
                {
                    if (IsConnected)
                    {
                        // Transactions do not nest. A second call returns ExistingTransaction and
                        // leaves mCurrentTransaction as it is, so only the first caller should
                        // commit or roll back.
                        if (mCurrentTransaction == null)
                        {
                            mCurrentTransaction = mConnection.BeginTransaction();
                            result = BeginTransactionResult.NewTransactionStarted;
                            block.Debug("Transaction started on connection '" + DisplayName + "'");
                        }
                        else
                        {
                            result = BeginTransactionResult.ExistingTransaction;
                            block.Debug("A transaction has already been started on connectoion '" + DisplayName + "'");
                        }
                    }
                    else
                    {
                        block.Error("Unable to begin transaction; no database connection");
                    }
                }
                catch (Exception ex)
                {
                    block.HandleException(ex, "An unexpected exception occurred starting the transaction", HandleExceptionBehaviour.ReturnFalse);
                }
            }

            return result;
        }

        /// <summary>Commits the current database transaction.</summary>
        /// <param name="parentOperation">A <see cref="OperationBase"/> object that represents the calling operation.</param>
        /// <returns><c>True</c> if the transaction was committed; otherwise, <c>False</c>.</returns>
        public Boolean CommitTransaction(OperationBase parentOperation)
        {
            Boolean result = false;

            using (SharedOperation block = new SharedOperation(nameof(Store), nameof(CommitTransaction), parentOperation))
            {
                if (this.IsConnected)
                {
                    if (mCurrentTransaction != null)
                    {
                        block.Debug("Committing transaction on connection '" + DisplayName + "'");

                        try
                        {
                            mCurrentTransaction.Commit();
                            result = true;
                        }
                        catch (Exception ex)
                        {
                            block.HandleException(ex, "An unexpected exception occurred committing the transaction", HandleExceptionBehaviour.ReturnFalse);
                        }
                        finally
                        {
                            // The transaction is always disposed and cleared, even if the commit
                            // throws. After a failed commit, a later BeginTransaction starts a new
                            // transaction.
                            mCurrentTransaction.DisposeWithoutException();
                            mCurrentTransaction = null;
                        }
                    }
                    else
                    {
                        block.Warning("No current transaction to commit on connection '" + DisplayName + "'");
                    }
                }
                else
                {
                    block.Error("Unable to commit transaction; no database connection");
                }
            }

            return result;
        }

        /// <summary>Rolls back the current database transaction.</summary>
        /// <param name="parentOperation">A <see cref="OperationBase"/> object that represents the calling operation.</param>
        /// <returns><c>True</c> if the transaction was rolled back; otherwise, <c>False</c>.</returns>
        public Boolean RollbackTransaction(OperationBase parentOperation)
        {
            Boolean result = false;

            using (SharedOperation block = new SharedOperation(nameof(Store), nameof(RollbackTransaction), parentOperation))
            {
                if (this.IsConnected)
                {
                    if (mCurrentTransaction != null)
                    {
                        block.Debug("Rolling back transaction on connection '" + DisplayName + "'");

                        try
                        {
                            mCurrentTransaction.Rollback();
                            result = true;
                        }
                        catch (Exception ex)
                        {
                            block.HandleException(ex, "An unexpected exception occurred rolling back the transaction", HandleExceptionBehaviour.ReturnFalse);
                        }
                        finally
                        {
                            // As with commit, the transaction is cleared whether or not the
                            // rollback succeeds.
                            mCurrentTransaction.DisposeWithoutException();
                            mCurrentTransaction = null;
                        }
                    }
                    else
                    {
                        block.Warning("No current transaction to roll back on connection '" + DisplayName + "'");
                    }
                }
                else
                {
                    block.Error("Unable to roll back transaction; no database connection");
                }
            }

            return result;
        }

        /// <summary>Upgrade the underlying database structure with the specified settings.</summary>
        /// <param name="settings">The <see cref="ApplicationSettings"/> settings being used by the data store.</param>
        /// <param name="isImportSource">Indicates whether the Store is being used in import mode.</param>
        /// <returns><c>True</c>if the database has been upgraded successfully; otherwise, <c>False</c>.</returns>
        public Boolean Upgrade(ApplicationSettings settings, Boolean isImportSource = false, Boolean upgradeSilently = false)
        {
            Boolean result = false;

            // Upgrade steps run in order of settings version. Each block runs only when the stored
            // version is older than its threshold, so an up-to-date database skips all data
            // migration and only re-saves the settings.
            using (AuditedBlock block = new AuditedBlock(new StoreOperation("Upgrade", upgradeSilently)))
            {
                BeginTransactionResult transactionResult = BeginTransactionResult.NotStarted;

                // The version is read once before anything changes. This keeps every later check
                // keyed to the version the database started at, even after settings.Upgrade
                // changes it.
                Version currentSettingsVersion = settings.SettingsVersion;

                // There is no catch here, so any exception propagates to the caller. The finally
                // still rolls back a transaction this method started, because result is still
                // false at that point.
                try
                {
                    if (currentSettingsVersion < ApplicationSettings.Constants.SETTINGS_VERSION_810)
                    {
                        if (!isImportSource)
                        {
                            // We have to upgrade our traditional tables
                            UpdateOriginalTables(currentSettingsVersion);

                            // And we need to create the new .NET tables
                            CreateOrUpdateDotNetTables(currentSettingsVersion);
                        }
                    }

                    if (currentSettingsVersion < ApplicationSettings.Constants.SETTINGS_VERSION_840)
                    {
                        // This check is evaluated even for an import source. Its result is only
                        // used when the database is not an import source.
                        bool isSqlServer = IsSQLServer();

                        if (!isImportSource)
                        {
                            if (isSqlServer)
                            {
                                CreateViewsAndStoredProcedures();
                            }
                        }
                    }

                    // Verify all tables are present
                    if (!isImportSource && (this.VerifyAllTablesPresent() != TripleState.True))
                    {
                        throw new ApplicationException("The database does not contain all of the expected tables");
                    }

                    // This stays Unknown for an import source, so the rule migration that needs
                    // these tables never runs in import mode.
                    TripleState transportAgentTablesPresent = TripleState.Unknown;

                    if (!isImportSource)
                    {
                        transportAgentTablesPresent = IsTableDefined("Transport_Agent_Rules", block.ConvertedOperation);
                    }

                    // Now we can start the data migration bit
                    transactionResult = BeginTransaction(block.ConvertedOperation);

                    // Before 5.0, an OWA default signature of 0 is rewritten to -1 for every group
                    // and user. Only records whose value changed get a new modified time, but
                    // every record is saved again.
                    if (currentSettingsVersion < ApplicationSettings.Constants.SETTINGS_VERSION_500)
                    {
                        // Migrate users and group settings
                        TemplateCollection templates = LoadTemplates(true);
                        UserGroupCollection groups = LoadUserGroups();

                        if (groups != null)
                        {
                            foreach (UserGroup group in groups)
                            {
                                DeploymentData data = group.GetDeploymentData(templates);

                                if (data.OWADefaultSignature == DeploymentData.Constants.TEMPLATE_ID_NONE)
                                {
                                    data.OWADefaultSignature = DeploymentData.Constants.TEMPLATE_ID_DO_NOT_CHANGE;
                                    group.ModifiedDateTime = DateTime.Now;
                                }

                                group.SetDeploymentData(data);
                                this.SaveUserGroup(group);
                            }
                        }

                        var users = LoadUsers();

                        if (users != null)
                        {
                            foreach (User user in users)
                            {
                                DeploymentData data = user.GetDeploymentData(templates);

                                if (data.OWADefaultSignature == DeploymentData.Constants.TEMPLATE_ID_NONE)
                                {
                                    data.OWADefaultSignature = DeploymentData.Constants.TEMPLATE_ID_DO_NOT_CHANGE;
                                    user.ModifiedDateTime = DateTime.Now;
                                }

                                user.SetDeploymentData(data);
                                this.SaveUser(user);
                            }
                        }
                    }

                    // Make sure there's a record for everyone who has been flagged as a Mobile Device
                    if (currentSettingsVersion < ApplicationSettings.Constants.SETTINGS_VERSION_700 && !isImportSource)
                    {
                        // Loading and re-saving every deployment creates the records that the 7.0
                        // layout expects. Failure throws, which rolls back the transaction.
                        DeploymentStatusCollection deployments = this.LoadDeployments();

                        if (!SaveDeploymentCollection(deployments, false, true, true))
                        {
                            throw new ApplicationException("Failed to migrate deployment status information");
                        }
                    }

                    // Rules are only migrated when the old transport agent rule table existed
                    // before the upgrade began.
                    if (currentSettingsVersion < ApplicationSettings.Constants.SETTINGS_VERSION_800 && !isImportSource)
                    {
                        if (transportAgentTablesPresent == TripleState.True)
                        {
                            SignatureInjectionRuleCollection rules = this.LoadSignatureInjectionRules(true);

                            if (!this.SaveSignatureInjectionRuleCollection(rules, true))
                            {
                                // This rule-migration failure reuses the deployment status message
                                // text.
                                throw new ApplicationException("Failed to migrate deployment status information");
                            }
                        }
                    }

                    // Standard rules are only added to stores that already have rules. An empty
                    // rule set is left empty.
                    if (currentSettingsVersion < ApplicationSettings.Constants.SETTINGS_VERSION_900 && !isImportSource)
                    {
                        SignatureInjectionRuleCollection rules = this.LoadSignatureInjectionRules();

                        if (rules.Count > 0)
                        {
                            rules.AddStandardRules(false, true, this);
                        }
                    }

                    // As with the step above, a store with no rules gets no default rule.
                    if (currentSettingsVersion < ApplicationSettings.Constants.SETTINGS_VERSION_1000 && !isImportSource)
                    {
                        SignatureInjectionRuleCollection rules = this.LoadSignatureInjectionRules();

                        if (rules.Count > 0)
                        {
                            rules.EnsureDefaultRule(false);
                            this.SaveSignatureInjectionRuleCollection(rules);
                        }
                    }

                    // The settings are upgraded and saved inside the transaction. A true result
                    // here is the only path to a commit, so every failure before it rolls back.
                    settings.Upgrade(this);
                    result = this.SaveApplicationSettings(settings, SaveApplicationSettingsScope.All, false, false);
                }
                finally
                {
                    // Only the call that started the transaction may end it. If the transaction
                    // already existed, the outer caller still owns the commit or rollback.
                    if (transactionResult == BeginTransactionResult.NewTransactionStarted)
                    {
                        if (result)
                        {
                            CommitTransaction(block.ConvertedOperation);
                        }
                        else
                        {
                            RollbackTransaction(block.ConvertedOperation);
                        }
                        transactionResult = BeginTransactionResult.NotStarted;
                    }
                }

                // The table copies and drops run after the commit and outside any transaction. A
                // failure here throws, even though the settings are already saved at the new
                // version.
                if (currentSettingsVersion < ApplicationSettings.Constants.SETTINGS_VERSION_800 && !isImportSource)
                {
                    if (this.IsTableDefined("Transport_Agent_Signatures", block.ConvertedOperation) == TripleState.True)
                    {
                        block.WriteLine("Transferring data from 'Transport_Agent_Signatures' to 'Mobile_Device_Signatures'...");

                        using (DataChangeManager sourceManager = GetTableManager("Transport_Agent_Signatures", false))
                        using (DataChangeManager destinationManager = GetTableManager("Mobile_Device_Signatures", false))
                        {
                            // The static timestamp is set once before the copy. Every copied row
                            // with an empty WhenGeneratedUtc gets the same UTC time, through the
                            // callback that reads this field.
                            Store.sMobileDeviceSignatureWhenGeneratedUtc = DateTime.UtcNow;

                            sourceManager.CopyRows(destinationManager, UpgradeMobileDeviceSignatureRow);
                        }
                    }

                    if (this.IsTableDefined("User_Lookup", block.ConvertedOperation) == TripleState.True)
                    {
                        block.WriteLine("Transferring data from 'User_Lookup' to 'Email_Address_Lookup'...");

                        using (DataChangeManager sourceManager = this.GetTableManager("User_Lookup", false))
                        using (DataChangeManager destinationManager = this.GetTableManager("Email_Address_Lookup", false))
                        {
                            sourceManager.CopyRows(destinationManager, null);
                        }
                    }

                    // The old tables are dropped only after their rows have been copied to the new
                    // tables. Reversing this order would lose the data.
                    DeleteTable("Transport_Agent_Rules");
                    DeleteTable("Transport_Agent_Signatures");
                    DeleteTable("User_Lookup");
                }

                block.SetReturnValue(result);
            }

            return result;
        }

        /// <summary>
        /// This is the row callback for the mobile device signature copy. It only fills
        /// WhenGeneratedUtc when the target has that column and the copied value is DBNull;
        /// existing values are kept.
        /// </summary>
        private static void UpgradeMobileDeviceSignatureRow(DataRow sourceRow, DataRow targetRow)
        {
            if (targetRow.ContainsField("WhenGeneratedUtc") && (targetRow["WhenGeneratedUtc"] == DBNull.Value))
            {
                targetRow["WhenGeneratedUtc"] = Store.sMobileDeviceSignatureWhenGeneratedUtc;
            }
        }

        /// <summary>Loads a <see cref="UserDeployment"/> object for the specified Active Directory user.</summary>
        /// <param name="user">The <see cref="ADUser"/> object for which to load a <see cref="UserDeployment"/> object.</param>
        /// <returns>The <see cref="UserDeployment"/> object for the specified user; otherwise, <c>Null</c> if the object could not be loaded.</returns>
        public UserDeployment LoadUserDeployment(ADUser user)
        {
            Guard.NotNull(nameof(user), user);

            UserDeployment result = null;

            // Try to make the lookup by object ID first, if we have one
            if (result == null && user.Identifier != Guid.Empty)
            {
                result = LoadUserDeployment(user.Identifier);
            }

            // Fall back on using the distinguished name
            if (result == null)
            {
                result = LoadUserDeployment(user.DistinguishedName);
            }

            if (result != null)
            {
                // The AD user is attached only to a found record. A miss on both keys returns
                // null.
                result.SetUser(user);
            }

            return result;
        }

        /// <summary>Loads a <see cref="UserDeployment"/> object using the specified object ID.</summary>
        /// <param name="id">The Active Directory object ID of the user deployment record to be loaded.</param>
        /// <returns>The <see cref="UserDeployment"/> object that matches the specified parameters; otherwise, <c>Null</c>.</returns>
        internal UserDeployment LoadUserDeployment(Guid id)
        {
            // Guid.Empty is rejected as a missing argument, so the caller must supply a real
            // object id.
            if (id == Guid.Empty) throw new ArgumentNullException(nameof(id));

            UserDeployment result = null;

            using (AuditedBlock block = new AuditedBlock(new StoreOperation("LoadUserDeployment")))
            {
                try
                {
                    if (this.IsConnected)
                    {
                        String query = "SELECT * FROM User_Deployment WHERE ID = @p1";
                        // Rows are keyed by the string form of the id. SaveUserDeployment and
                        // DeleteUserDeployment use StringId against the same ID column.
                        String identifier = Utilities.ConvertGuidToId(id);

                        using (IDataReader reader = mConnection.OpenQueryRead(mCurrentTransaction, query, identifier))
                        {
                            if (reader != null)
                            {
                                // Only the first matching row is read. Any further rows with the
                                // same key are ignored.
                                if (reader.Read())
                                {
                                    result = new UserDeployment(reader);
                                }
                                else
                                {
                                    block.WriteLine("WARNING: No data returned by data reader");
                                }
                            }
                            else
                            {
                                block.WriteLine("ERROR: Failed to open data reader");
                            }
                        }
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
                    if (result != null)
                    {
                        block.SetMethodResult("Loaded user deployment record '{0}'", result.Identifier);
                    }
                    else
                    {
                        block.SetMethodResult("Failed to load deployment record for user '{0}'", id);
                    }
                }
            }

            return result;
        }

        /// <summary>Loads a <see cref="UserDeployment"/> object using the specified distinguished name.</summary>
        /// <param name="distinguishedName">The value of the distinguishedName attribute on the Active Directory user whose deployment information is to be loaded.</param>
        /// <returns>The <see cref="UserDeployment"/> object that matches the specified parameters; otherwise, <c>Null</c>.</returns>
        UserDeployment LoadUserDeployment(String distinguishedName)
        {
            Guard.NotNullEmptyOrWhitespace(nameof(distinguishedName), distinguishedName);

            UserDeployment result = null;

            using (AuditedBlock block = new AuditedBlock(new StoreOperation("LoadUserDeployment")))
            {
                try
                {
                    if (this.IsConnected)
                    {
                        String query = "SELECT * FROM User_Deployment WHERE DN = @p1";

                        using (IDataReader reader = mConnection.OpenQueryRead(mCurrentTransaction, query, distinguishedName))
                        {
                            if (reader != null)
                            {
                                if (reader.Read())
                                {
                                    result = new UserDeployment(reader);
                                }
                                else
                                {
                                    block.WriteLine("WARNING: No data returned by data reader");
                                }
                            }
                            else
                            {
                                block.WriteLine("ERROR: Failed to open data reader");
                            }
                        }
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
                    if (result != null)
                    {
                        block.SetMethodResult("Loaded user deployment record '{0}'", result.Identifier);
                    }
                    else
                    {
                        block.SetMethodResult("Failed to load deployment record for user '{0}'", distinguishedName);
                    }
                }
            }

            return result;
        }

        /// <summary>Saves the specified user deployment record to the underlying database table.</summary>
        /// <param name="deployment">The <see cref="UserDeployment"/> object to be saved.</param>
        /// <returns><c>True</c> if the record has been saved; otherwise, <c>False</c>.</returns>
        public Boolean SaveUserDeployment(UserDeployment deployment)
        {
            Guard.NotNull(nameof(deployment), deployment);

            Boolean result = false;

            using (AuditedBlock block = new AuditedBlock(new StoreOperation("SaveUserDeployment")))
            {
                try
                {
                    if (this.IsConnected)
                    {
                        String query = "SELECT * FROM User_Deployment WHERE ID = @p1";

                        using (DataChangeManager manager = mConnection.GetQueryManager(mCurrentTransaction, query, deployment.StringId))
                        {
                            result = deployment.Save(manager, SaveObjectMode.RecordSelected);
                        }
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
                    block.SetReturnValue(result);
                }
            }

            return result;
        }

        /// <summary>Deletes the specified User Deployment record from the underlying database table.</summary>
        /// <param name="deployment">The <see cref="UserDeployment"/> object to be deleted.</param>
        /// <returns>One of the <see cref="DeleteObjectResult"/> values indicating the status of the operation.</returns>
        internal DeleteObjectResult DeleteUserDeployment(UserDeployment deployment)
        {
            Guard.NotNull(nameof(deployment), deployment);

            DeleteObjectResult result = DeleteObjectResult.Error;

            using (AuditedBlock block = new AuditedBlock(new StoreOperation("DeleteUserDeployment")))
            {
                try
                {
                    if (IsConnected)
                    {
                        String deleteQuery = null;

                        // If the underlying database is Microsoft Access, we have to issue
                        // a different query to use the Wildcard mechanism for deleting records
                        if (mDatabaseType == DatabaseType.Access)
                        {
                            deleteQuery = "DELETE * FROM User_Deployment WHERE ID = @p1";
                        }
                        else
                        {
                            deleteQuery = "DELETE FROM User_Deployment WHERE ID = @p1";
                        }

                        result = GetDeleteObjectResult(mConnection.ExecuteQuery(mCurrentTransaction, deleteQuery, deployment.StringId));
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
                    block.SetReturnValue(result);
                }
            }

            return result;
        }

        /// <summary>Retrieves deployment information for a particular user, with the option of specifying which email address should take precedence(if the respective parameters don't relate to the same user).</summary>
        /// <param name="emailAddress">The user's primary SMTP email address.  This can be <c>Null</c>.</param>
        /// <param name="userPrincipalName">The user's User Principal Name (UPN).  This can be <c>Null</c>.</param>
        /// <param name="emailAddressTakesPrecedence">Indicates whether the email address takes precedence over the User Principal Name if they both relate to different users; specify <see cref="TripleState.Unknown"/> to throw an exception if ambiguous parameters are supplied.</param>
        /// <returns>A <see cref="DeploymentInformation"/> record for the user; otherwise, <c>Null</c> if the deployment information could not be retrieved.</returns>
        /// <remarks>When handling requests from clients (i.e. retrieving deployment information in order to generate a signature), the EmailAddress takes precedence over the User Principal Name.</remarks>
        public UserDeployment.DeploymentInformation GetDeploymentInformation(String emailAddress, String userPrincipalName, TripleState emailAddressTakesPrecedence)
        {
            // At least one key must be non-blank. Null checks below use != null, so whitespace
            // strings are still logged as supplied.
            if (String.IsNullOrWhiteSpace(emailAddress) && String.IsNullOrWhiteSpace(userPrincipalName))
            {
                throw new ArgumentNullException($"{nameof(emailAddress)} & {nameof(userPrincipalName)}");
            }

            UserDeployment.DeploymentInformation result = null;

            using (AuditedBlock block = new AuditedBlock(new StoreOperation("GetDeploymentInformation")))
            {
                try
                {
                    if ((emailAddress != null) && (userPrincipalName != null))
                    {
                        block.WriteLine("Looking up deployment information; email address = '{0}', User Principal Name = '{1}'", emailAddress, userPrincipalName);
                    }
                    else if (emailAddress != null)
                    {
                        block.WriteLine("Looking up deployment information for email address '{0}' (no User Principal Name supplied)", emailAddress);
                    }
                    else if (userPrincipalName != null)
                    {
                        block.WriteLine("Looking up deployment information for User Principal Name '{0}' (no email address supplied)", userPrincipalName);
                    }

                    // GetUserLookup resolves the address or UPN to a lookup record, applying
                    // emailAddressTakesPrecedence when they conflict. A null here leaves the
                    // result null.
                    LookupRecord lookup = GetUserLookup(emailAddress, userPrincipalName, emailAddressTakesPrecedence, block);

                    if (lookup != null)
                    {
                        // The lookup record's identifier is turned back into a Guid so the id
                        // overload can be reused. That overload throws if the Guid is empty.
                        Guid id = Utilities.ConvertIdToGuid(lookup.Identifier);

                        // Load the deployment record
                        UserDeployment deployment = LoadUserDeployment(id);

                        if (deployment != null)
                        {
                            // Extract the deployment information from the deployment record
                            String information = deployment.Information;

                            // A record with blank information returns null rather than an empty
                            // object.
                            if (!String.IsNullOrWhiteSpace(information))
                            {
                                result = UserDeployment.DeploymentInformation.Deserialise(information);
                            }
                            else
                            {
                                block.WriteLine("ERROR: There is no deployment information Xml store on the found deployment record");
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    block.HandleFrameworkException(ex);
                }
            }

            return result;
        }

        /// <summary>Gets deployment information for all active users.</summary>
        /// <returns>A collection of <see cref="UserDeployment.DeploymentInformation"/> objects; otherwise, <c>Null</c> if the deployment information could not be retrieved.</returns>
        public IList<UserDeployment.DeploymentInformation> GetActiveUserDeployments()
        {
            IList<UserDeployment.DeploymentInformation> result = null;

            using (AuditedBlock block = new AuditedBlock(new StoreOperation("GetActiveUserDeployments")))
            {
                try
                {
                    if (this.IsConnected)
                    {
                        // The list is created only once the store is connected, so null means no
                        // connection or a failure, while an empty list means there are no active
                        // users.
                        result = new List<UserDeployment.DeploymentInformation>();

                        // Load the deployment record
                        String query = "SELECT DeploymentInformation FROM User_Deployment WHERE Active = @p1";

                        using (IDataReader reader = mConnection.OpenQueryRead(mCurrentTransaction, query, true))
                        {
                            // This loop has no null check on the reader, unlike the other loaders.
                            while (reader.Read())
                            {
                                UserDeployment.DeploymentInformation deploymentInformation = UserDeployment.DeploymentInformation.Deserialise(reader.GetFieldValue<String>("DeploymentInformation"));

                                // Entries that deserialise to null are skipped, so the count can
                                // be lower than the number of active rows.
                                if (deploymentInformation != null)
                                {
                                    result.Add(deploymentInformation);
                                }
                            }
                        }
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
                    if (result != null)
                    {
                        block.SetMethodResult("Loaded {0} active deployment(s)", result.Count);
                    }
                }
            }

            return result;
        }

        /// <summary>Loads user group records from the underlying database.</summary>
        /// <param name="ruleBasedGroups">A <see cref="RuleBasedGroupCollection"/> containing details of the groups that should be synchronised with Active Directory distribution lists.</param>
        /// <returns>A <see cref="UserGroupCollection"/> containing the matching user group records; otherwise, <c>Null</c> if the records could not be loaded.</returns>
        public UserGroupCollection LoadUserGroups(RuleBasedGroupCollection ruleBasedGroups = null)
        {
            UserGroupCollection result = null;

            using (AuditedBlock block = new AuditedBlock(new StoreOperation("LoadUserGroups")))
            {
                try
                {
                    if (this.IsConnected)
                    {
                        String query = "SELECT * FROM User_Groups ORDER BY Name";

                        using (IDataReader reader = mConnection.OpenQueryRead(mCurrentTransaction, query))
                        {
                            if (reader != null)
                            {
                                result = new UserGroupCollection(reader, ruleBasedGroups);
                                // Rows come back ordered by Name but are then re-sorted by
                                // ordinal, so ordinal order is what callers see.
                                result.SortByOrdinal();
                            }
                            else
                            {
                                block.WriteLine("ERROR: Failed to open data reader");
                            }
                        }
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
                    if (result != null)
                    {
                        block.SetMethodResult("Loaded {0} record(s)", result.Count);
                    }
                }
            }

            return result;
        }

        #endregion
    }
}
