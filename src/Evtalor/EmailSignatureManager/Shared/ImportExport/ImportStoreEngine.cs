using Evtalor.Common;
using Evtalor.DataAccessShared;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.RuntimeSupport;
using System;
using System.Data;

namespace Evtalor.EmailSignatureManager.Shared.ImportExport
{
    /// <summary>
    /// The core functionality to for efficiently importing the contents of one Email Signature Manager
    /// store to another whilst maintaining/resolving all of the relationships between the different objects.
    /// </summary>
    public class ImportStoreEngine
    {
        private readonly Store _targetStore;
        private readonly ImportStoreSettings _settings;

        /// <summary>
        /// Initialises a new instance of ImportStoreEngine.
        /// </summary>
        public ImportStoreEngine(Store targetStore, ImportStoreSettings settings)
        {
            Guard.NotNull("targetStore", targetStore);
            Guard.NotNull("settings", settings);

            this._targetStore = targetStore;
            this._settings = settings;
        }

        /// <summary>
        /// Performs the import operation specified in the constructor.
        /// </summary>
        /// <param name="parentOperation">The parent operation to use for logging.</param>
        /// <returns>The result of the method.</returns>
        public ImportStoreResult Import(OperationBase parentOperation)
        {
            ImportStoreResult result = null;
            using (var operation = new ImportExportOperation("ImportStoreEngine", "Import", parentOperation))
            using (var handler = new GenericExceptionHandler())
            {
                // Tracks whether this method owns an open transaction. The finally block rolls
                // back only while it equals NewTransactionStarted, so it must be reset after a
                // successful commit or rollback.
                var transactionResult = BeginTransactionResult.NotStarted;
                try
                {
                    // ensure the target store is whole, and upgrade if required
                    ValidateTargetStore(operation);

                    // Build returns null when the import database can't be opened. The failure is
                    // then recorded in result, and every later step is skipped because each one
                    // runs only while result is still null.
                    using (var manager = ImportStoreManager.Build(this._settings, handler, operation))
                    {
                        // Determine whether the we've connected to the import database
                        if (manager != null)
                        {
                            // validate the data structure (don't miss out tables, even if they're empty!)
                            result = manager.Validate(operation);
                        }
                        else
                        {
                            operation.Error("Failed to connect to the specified import database");
                            result = new ImportStoreResult(ImportStoreResultCode.OpenImportDatabaseFailed, this._settings, handler.LastExcepton);
                        }

                        // A null result means that no step has failed yet. Each step below runs
                        // only if every step before it left result null, so the first failure wins
                        // and stops the chain.
                        if (result == null)
                        {
                            // start the transaction
                            transactionResult = this._targetStore.BeginTransaction(operation);
                            // An ExistingTransaction result is treated as a failure. A transaction
                            // this method did not start could not be committed or rolled back here
                            // as a single unit.
                            if (transactionResult == BeginTransactionResult.NewTransactionStarted)
                            {
                                // good - we started a transaction
                            }
                            else
                            {
                                result = new ImportStoreResult(ImportStoreResultCode.FailedToStartTransaction, this._settings, handler.LastExcepton);
                            }
                        }

                        // The following steps may seem peculiar, and they are, but they're a work-around to prevent deadlocks in SQL Server.
                        // It appears that were the previous behaviour of interleaving Read/Delete/Insert operations, deadlocks could sometimes occur.

                        // step 1: load import data (all reads)
                        if (result == null)
                        {
                            // Every read from the source runs before any delete or insert on the
                            // target. Interleaving reads, deletes and inserts inside the
                            // transaction could deadlock on SQL Server.
                            result = manager.LoadImportData(operation);
                        }

                        // step 2: delete all table contents from target store (all deletes)
                        if (result == null)
                        {
                            // The target is emptied inside the same transaction. A later failure
                            // therefore restores the original data through the rollback in the
                            // finally block.
                            result = this.DeleteAllDataInTargetStore(handler, operation);
                        }

                        // step 3: import all data (all new inserts)
                        if (result == null)
                        {
                            result = this.ImportDataFrom(manager, handler, operation);
                        }

                        // if everything went well, commit the transaction
                        if (result == null)
                        {
                            operation.Debug("Import has successfully completed; committing the changes to the target store");

                            // If the commit returns false, result stays null and transactionResult
                            // stays NewTransactionStarted. The finally block then attempts a
                            // rollback and reports Unknown.
                            if (this._targetStore.CommitTransaction(operation))
                            {
                                // Resetting this stops the finally block from rolling back a
                                // transaction that has already been committed.
                                transactionResult = BeginTransactionResult.NotStarted;
                                result = new ImportStoreResult(ImportStoreResultCode.Success, this._settings);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from ValidateTargetStore end up here as ExceptionThrown, because
                    // it reports problems by throwing ImportException rather than returning a
                    // result.
                    operation.HandleException(ex, "An unexpected exception occurred importing the database");
                    result = new ImportStoreResult(ImportStoreResultCode.ExceptionThrown, this._settings, ex);
                }
                finally
                {
                    // if the transaction is still pending, roll-back
                    if (transactionResult == BeginTransactionResult.NewTransactionStarted)
                    {
                        operation.Warning("A failure occurred during the import; performing a roll-back on the target store");
                        if (this._targetStore.RollbackTransaction(operation))
                        {
                            transactionResult = BeginTransactionResult.NotStarted;
                        }
                    }

                    // Any path that set no result, such as a failed commit, is reported as
                    // Unknown. The log line below can therefore rely on result being non-null.
                    if (result == null)
                    {
                        result = new ImportStoreResult(ImportStoreResultCode.Unknown, this._settings, handler.LastExcepton);
                    }

                    operation.Information("Import result: " + result.ResultCode.ToEnglishName());
                }
            }

            return result;
        }

        #region Helper Methods

        /// <summary>
        /// Ensures that the target store is present, contains all of the expected tables and is up-to-date.
        /// </summary>
        private void ValidateTargetStore(ImportExportOperation parentOperation)
        {
            using (var operation = new ImportExportOperation("ImportStoreEngine", "ValidateTargetStore", parentOperation))
            {
                // A null settings object is treated as an unusable target store.
                var settings = this._targetStore.LoadApplicationSettings();
                if (settings == null)
                {
                    throw new ImportException("Failed to load the settings for the target store");
                }

                // An upgrade is attempted before the table check so that the check runs against
                // the current schema. A store at a newer version than this code supports is
                // rejected outright.
                if (settings.IsUpgradeRequired)
                {
                    // upgrade it to the latest version
                    operation.RawData("Upgrading the target store prior to import...");
                    if (this._targetStore.Upgrade(settings, upgradeSilently: false))
                    {
                        operation.RawData("The target store was successfully upgraded");
                    }
                    else
                    {
                        throw new ImportException("Failed to upgrade the target store prior to import");
                    }
                }
                else if (settings.IsNewerVersion)
                {
                    throw new ImportException("The target store is at a new version; import is not possible");
                }

                // once we're certain the store is at the right version, check that all of the tables are present
                if (this._targetStore.VerifyAllTablesPresent() != Evtalor.RuntimeSupport.Enumerations.TripleState.True)
                {
                    throw new ImportException("This store does not contain all of the expected tables");
                }
            }
        }

        /// <summary>
        /// Deletes all data in the all of the tables in the target store, based on the user-specified settings.
        /// </summary>
        private ImportStoreResult DeleteAllDataInTargetStore(GenericExceptionHandler handler, ImportExportOperation parentOperation)
        {
            ImportStoreResult result = null;

            using (var operation = new SharedOperation("ImportStoreEngine", "DeleteAllDataInTargetStore", parentOperation))
            {
                try
                {
                    // Failures may be reported through the shared handler rather than thrown, so
                    // LastExcepton is checked after the call. Any exception that handler recorded
                    // earlier in the import would also trip this check.
                    this._targetStore.DeleteAllTableContents();

                    if (handler.LastExcepton != null)
                    {
                        result = new ImportStoreResult(ImportStoreResultCode.DeleteExistingDataFailed, this._settings, handler.LastExcepton);
                    }
                }
                catch (Exception ex)
                {
                    operation.HandleException(ex, "An unexpected exception occurred deleting all data in the target store");
                    result = new ImportStoreResult(ImportStoreResultCode.DeleteExistingDataFailed, this._settings, ex);
                }
            }

            return result;
        }

        /// <summary>
        /// Imports the data in the specified data set to this Store instance using the specified settings.
        /// </summary>
        private ImportStoreResult ImportDataFrom(ImportStoreManager source, GenericExceptionHandler handler, ImportExportOperation parentOperation)
        {
            ImportStoreResult result = null;

            using (var operation = new ImportExportOperation("ImportStoreEngine", "ImportDataFrom", parentOperation))
            {
                try
                {
                    // Import the data sources before the templates, as this is needed for the
                    // template definition requirement detection to work properly during template import.

                    var useSQL = this._targetStore.IsSQLServer();
                    source.PrepareSettingsForImport(useSQL);

                    // A null collection means that record type was not loaded, and its table is
                    // simply left empty after the delete step.
                    if (source.DataSources != null)
                    {
                        using (var dataChangeManager = this._targetStore.GetTableManager("Data_Sources", throwExceptionOnError: false))
                        {
                            // Each table gets its own change manager. CommitOrThrowImportException
                            // throws on failure, which skips every later table and reaches the
                            // catch block below.
                            var importResult = source.DataSources.Import(dataChangeManager);
                            dataChangeManager.CommitOrThrowImportException(importResult, "Data Sources");
                        }
                    }

                    // Templates are imported after data sources and receive the imported data
                    // sources so they can resolve their links to them. Reordering these steps
                    // would break those links.
                    if (source.Templates != null)
                    {
                        using (var dataChangeManager = this._targetStore.GetTableManager("Templates", throwExceptionOnError: false))
                        {
                            var importResult = source.Templates.Import(dataChangeManager, source.DataSources);
                            dataChangeManager.CommitOrThrowImportException(importResult, "Templates");
                        }
                    }

                    // Groups and users both take the imported templates so they can link to the
                    // templates' new records, so both must come after the template import.
                    if (source.Groups != null)
                    {
                        using (var dataChangeManager = this._targetStore.GetTableManager("User_Groups", throwExceptionOnError: false))
                        {
                            var importResult = source.Groups.Import(dataChangeManager, source.Templates);
                            dataChangeManager.CommitOrThrowImportException(importResult, "User Groups");
                        }
                    }

                    if (source.RuleBasedGroups != null)
                    {
                        using (var dataChangeManager = this._targetStore.GetTableManager("Rule_Based_Groups", throwExceptionOnError: false))
                        {
                            var importResult = source.RuleBasedGroups.Import(dataChangeManager);
                            dataChangeManager.CommitOrThrowImportException(importResult, "Rule-Based Groups");
                        }
                    }

                    if (source.Users != null)
                    {
                        using (var dataChangeManager = this._targetStore.GetTableManager("Users", throwExceptionOnError: false))
                        {
                            var importResult = source.Users.Import(dataChangeManager, source.Templates);
                            dataChangeManager.CommitOrThrowImportException(importResult, "Users");
                        }
                    }

                    if (source.Exclusions != null)
                    {
                        using (var dataChangeManager = this._targetStore.GetTableManager("Deployment_Exclusions", throwExceptionOnError: false))
                        {
                            var importResult = source.Exclusions.Import(dataChangeManager);
                            dataChangeManager.CommitOrThrowImportException(importResult, "Deployment Exclusions");
                        }
                    }

                    if (source.Deployments != null)
                    {
                        using (var dataChangeManager = this._targetStore.GetTableManager("Statuses", throwExceptionOnError: false))
                        {
                            var importResult = source.Deployments.Import(dataChangeManager);
                            dataChangeManager.CommitOrThrowImportException(importResult, "Deployment Status Records");
                        }
                    }

                    if (source.InjectionRules != null)
                    {
                        using (var dataChangeManager = this._targetStore.GetTableManager("Signature_Injection_Rules", throwExceptionOnError: false))
                        {
                            var importResult = source.InjectionRules.Import(dataChangeManager);
                            dataChangeManager.CommitOrThrowImportException(importResult, "Signature Injection Rules");
                        }
                    }

                    if (source.PermissionsRoles != null)
                    {
                        using (var dataChangeManager = this._targetStore.GetTableManager("Permission_Roles", throwExceptionOnError: false))
                        {
                            var importResult = source.PermissionsRoles.Import(dataChangeManager);
                            dataChangeManager.CommitOrThrowImportException(importResult, "Permissions Roles");
                        }
                    }

                    // User and group permissions link to the imported roles, so roles must be
                    // imported first.
                    if (source.UserPermissions != null)
                    {
                        using (var dataChangeManager = this._targetStore.GetTableManager("User_Permissions", throwExceptionOnError: false))
                        {
                            var importResult = source.UserPermissions.Import(dataChangeManager, source.PermissionsRoles);
                            dataChangeManager.CommitOrThrowImportException(importResult, "User Permissions");
                        }
                    }

                    if (source.GroupPermissions != null)
                    {
                        using (var dataChangeManager = this._targetStore.GetTableManager("Group_Permissions", throwExceptionOnError: false))
                        {
                            var importResult = source.GroupPermissions.Import(dataChangeManager, source.PermissionsRoles);
                            dataChangeManager.CommitOrThrowImportException(importResult, "Groups Permissions");
                        }
                    }

                    // Update the send-on-behalf settings
                    source.UpdateSendOnBehalOfSettings();

                    // If we're *not* importing the EWS Environment details, reset the settings in the
                    // target store so that the import process doesn't overwrite them and result in a server/client connection failure.
                    if (!this._settings.Types.HasFlag(ImportDataTypes.EWSEnvironment))
                    {
                        source.ResetEWSEnvironment();
                    }

                    // Settings are always imported, unlike the other tables, and they run last so
                    // that the send-on-behalf and EWS adjustments above are already applied.
                    using (var dataChangeManager = this._targetStore.GetTableManager("Settings", throwExceptionOnError: false))
                    {
                        var importResult = source.Settings.Import(dataChangeManager);
                        dataChangeManager.CommitOrThrowImportException(importResult, "Application Settings");
                    }

                    // check for any failures throughout the import, and flag any errors that may have occurred
                    if (handler.LastExcepton != null)
                    {
                        result = new ImportStoreResult(ImportStoreResultCode.ImportDataFailed, this._settings, handler.LastExcepton);
                    }
                }
                catch (Exception ex)
                {
                    operation.HandleException(ex, "An unexpected exception occurred import the data from the source store");
                    result = new ImportStoreResult(ImportStoreResultCode.ImportDataFailed, this._settings, ex);
                }
            }

            return result;
        }

        #endregion
    }
}
