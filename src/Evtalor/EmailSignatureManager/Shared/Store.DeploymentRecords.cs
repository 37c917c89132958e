namespace Evtalor.EmailSignatureManager.Shared
{
    using NodaTime;
    using Evtalor.Common;
    using Evtalor.DataAccessShared;
    using Evtalor.DataAccessShared.Enumerations;
    using Evtalor.EmailSignatureManager.Shared.Enumerations;
    using Evtalor.EmailSignatureManager.Shared.Models;
    using Evtalor.EmailSignatureManager.Shared.Operations;
    using Evtalor.RuntimeSupport;
    using Evtalor.Common.Singleton;
    using Evtalor.RuntimeSupport.ActiveDirectory;
    using Evtalor.RuntimeSupport.ActiveDirectory.Enumerations;
    using Evtalor.RuntimeSupport.Enumerations;
    using Evtalor.RuntimeSupport.Operations;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Text;

    public partial class Store : IDisposableWithState, IDisposable
    {
        /// <summary>
        /// Counts rows in Statuses, optionally leaving out the row whose ID equals excludeId and
        /// keeping only rows whose Result is one of includeResults. The WHERE clause is assembled
        /// from these optional conditions; with neither filter the query is a plain count of the
        /// whole table. The value is -1 when there is no connection or the query throws, so callers
        /// must tell -1 apart from a real count of zero.
        /// </summary>
        internal int GetDeploymentRecordCount(Guid excludeIdentifer, string excludeId, params DeploymentStatusResult[] includeResults)
        {
            int num = -1;
            using (AuditedBlock auditedBlock = new AuditedBlock(new StoreOperation("GetDeploymentRecordCount")))
            {
                try
                {
                    if (this.IsConnected)
                    {
                        string str = "SELECT COUNT(*) FROM Statuses";
                        StringBuilder stringBuilder = new StringBuilder();
                        List<object> objs = new List<object>();
                        // num1 counts the placeholders issued so far and is incremented before
                        // each use, so the names run @p1, @p2 and so on in the same order that
                        // values are added to objs, which is how each placeholder is paired with
                        // its value.
                        int num1 = 0;
                        // A null, empty or whitespace excludeId adds no condition, so no row is
                        // excluded.
                        if (!string.IsNullOrWhiteSpace(excludeId))
                        {
                            stringBuilder.AppendIfNotEmpty(" AND ", false);
                            StringBuilder stringBuilder1 = stringBuilder;
                            int num2 = num1 + 1;
                            num1 = num2;
                            stringBuilder1.Append(string.Concat("ID <> @p", num2));
                            objs.Add(excludeId);
                        }
                        // A null or empty includeResults leaves the Result column unfiltered
                        // rather than matching nothing.
                        if (includeResults != null && (int)includeResults.Length != 0)
                        {
                            stringBuilder.AppendIfNotEmpty(" AND ", false);
                            stringBuilder.Append("Result IN (");
                            for (int i = 0; i < (int)includeResults.Length; i++)
                            {
                                DeploymentStatusResult deploymentStatusResult = includeResults[i];
                                // The comma goes before every value except the first, giving a
                                // list such as Result IN (@p2, @p3).
                                stringBuilder.AppendIf(", ", i != 0);
                                stringBuilder.Append("@p");
                                StringBuilder stringBuilder2 = stringBuilder;
                                int num3 = num1 + 1;
                                num1 = num3;
                                stringBuilder2.Append(num3);
                                // Each enum value is bound as its integer value, so the Result
                                // column is compared as a number.
                                objs.Add(Convert.ToInt32(deploymentStatusResult));
                            }
                            stringBuilder.Append(")");
                        }
                        // Example: excludeId "X" with two results gives SELECT COUNT(*) FROM
                        // Statuses WHERE ID <> @p1 AND Result IN (@p2, @p3), bound to "X" and the
                        // two integer values.
                        if (stringBuilder.Length != 0)
                        {
                            str = string.Concat(str, " WHERE ", stringBuilder.ToString());
                        }
                        object[] objArray = null;
                        // Values are passed only when at least one placeholder was written and the
                        // count of names matches the count of values; with no filters objArray
                        // stays null and the unfiltered count runs without parameters.
                        if (num1 > 0 && num1 == objs.Count)
                        {
                            objArray = objs.ToArray();
                        }
                        num = this.mConnection.ExecuteQueryScalar<int>(this.mCurrentTransaction, str, objArray);
                    }
                    else
                    {
                        auditedBlock.WriteLine("ERROR: No database connection", new object[0]);
                    }
                }
                catch (Exception exception)
                {
                    auditedBlock.HandleFrameworkException(exception);
                }
                finally
                {
                    // Recording the return value in finally means the audit shows -1 on the
                    // failure paths as well as the real count on success.
                    auditedBlock.SetReturnValue(num);
                }
            }
            return num;
        }

        /// <summary>
        /// Gives the 1-based position of the record with the given id among Statuses rows in ID
        /// order, counting only rows whose Result is in includeResults when any are given. It
        /// returns 0 when no row has that id, and -1 when more than one row has it, when there is
        /// no connection or when a query throws.
        /// </summary>
        internal int GetDeploymentRecordPosition(Guid identifer, string id, params DeploymentStatusResult[] includeResults)
        {
            // A blank id is rejected before the audit block opens, so this reaches the caller as
            // an exception rather than as -1.
            if (string.IsNullOrWhiteSpace(id))
            {
                throw new ArgumentNullException("id");
            }
            int num = -1;
            using (AuditedBlock auditedBlock = new AuditedBlock(new StoreOperation("GetDeploymentRecordPosition")))
            {
                try
                {
                    if (!this.IsConnected)
                    {
                        auditedBlock.WriteLine("ERROR: No database connection", new object[0]);
                    }
                    else
                    {
                        // The first query confirms that id matches exactly one row; this check
                        // ignores includeResults, so the target itself may have any Result.
                        int num1 = this.mConnection.ExecuteQueryScalar<int>(this.mCurrentTransaction, "SELECT COUNT(*) FROM Statuses WHERE ID = @p1", new object[] { id });
                        if (num1 != 1)
                        {
                            // Zero matching rows gives 0; two or more give -1.
                            num = (num1 != 0 ? -1 : 0);
                        }
                        else
                        {
                            StringBuilder stringBuilder = new StringBuilder();
                            List<object> objs = new List<object>();
                            int num2 = 0;
                            // Rows with a smaller ID come before the target; the order is whatever
                            // comparison the database applies to the ID column.
                            stringBuilder.Append("ID < @p1");
                            objs.Add(id);
                            // @p1 is taken by id, so the Result placeholders that follow start at
                            // @p2.
                            num2++;
                            if (includeResults != null && (int)includeResults.Length != 0)
                            {
                                stringBuilder.AppendIfNotEmpty(" AND ", false);
                                stringBuilder.Append("Result IN (");
                                for (int i = 0; i < (int)includeResults.Length; i++)
                                {
                                    DeploymentStatusResult deploymentStatusResult = includeResults[i];
                                    stringBuilder.AppendIf(", ", i != 0);
                                    stringBuilder.Append("@p");
                                    StringBuilder stringBuilder1 = stringBuilder;
                                    int num3 = num2 + 1;
                                    num2 = num3;
                                    stringBuilder1.Append(num3);
                                    objs.Add(Convert.ToInt32(deploymentStatusResult));
                                }
                                stringBuilder.Append(")");
                            }
                            string str = "SELECT COUNT(*) FROM Statuses";
                            if (stringBuilder.Length != 0)
                            {
                                str = string.Concat(str, " WHERE ", stringBuilder.ToString());
                            }
                            object[] objArray = null;
                            if (num2 <= 0 || num2 != objs.Count)
                            {
                                num1 = this.mConnection.ExecuteQueryScalar<int>(this.mCurrentTransaction, str, objArray);
                                num = num1 + 1;
                            }
                            else
                            {
                                // Adding one turns the count of earlier rows into a position: with
                                // IDs a, b and c and id c, two rows come before it and the result
                                // is 3.
                                objArray = objs.ToArray();
                                num1 = this.mConnection.ExecuteQueryScalar<int>(this.mCurrentTransaction, str, objArray);
                                num = num1 + 1;
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    auditedBlock.HandleFrameworkException(exception);
                }
                finally
                {
                    auditedBlock.SetReturnValue(num);
                }
            }
            return num;
        }

        /// <summary>
        /// Loads every deployment record in the default order, with safeMode off.
        /// </summary>
        public DeploymentStatusCollection LoadDeployments()
        {
            return this.LoadDeployments(false, false);
        }

        /// <summary>
        /// Loads deployment records from status files or from the Statuses table, chosen by
        /// mUseStatusFiles. It returns null when the file list is null, when there is no connection
        /// in database mode, when the reader cannot be opened or when an exception escapes;
        /// otherwise it returns a collection, which may be empty. safeMode is used only on the
        /// database path, where it goes to the collection's reader constructor.
        /// </summary>
        public DeploymentStatusCollection LoadDeployments(bool orderByName, bool safeMode)
        {
            DeploymentStatusCollection deploymentStatusCollection = null;
            // The operation is held in a variable so that the per-file catch below logs against
            // the same operation as the audited block.
            StoreOperation storeOperation = new StoreOperation("LoadDeployments");
            using (AuditedBlock auditedBlock = new AuditedBlock(storeOperation))
            {
                try
                {
                    if (this.mUseStatusFiles)
                    {
                        // GetMostRecentFiles is called with an empty result filter and yields one
                        // file per Guid key.
                        Dictionary<Guid, Store.DeploymentStatusFileInfo> mostRecentFiles = this.GetMostRecentFiles(false, new DeploymentStatusResult[0]);
                        if (mostRecentFiles != null)
                        {
                            deploymentStatusCollection = new DeploymentStatusCollection(mostRecentFiles.Count);
                            foreach (KeyValuePair<Guid, Store.DeploymentStatusFileInfo> mostRecentFile in mostRecentFiles)
                            {
                                Store.DeploymentStatusFileInfo value = mostRecentFile.Value;
                                // Each file has its own try, so a file that throws while loading
                                // is logged and skipped while the remaining files still load.
                                try
                                {
                                    DeploymentStatus deploymentStatus = DeploymentStatus.DeserialiseFromFile(value.FilePath);
                                    // A null from deserialisation is logged with the file path and
                                    // that record is left out of the collection.
                                    if (deploymentStatus == null)
                                    {
                                        auditedBlock.WriteLine("ERROR: Failed to deserialise deployment status from file '{0}'", new object[] { value.FilePath });
                                    }
                                    else
                                    {
                                        deploymentStatusCollection.Add(deploymentStatus);
                                        // The per-record line naming the loaded record is written
                                        // only when raw data logging is on.
                                        if (!ApplicationLog.RawDataLogging)
                                        {
                                            continue;
                                        }
                                        string format = "Loaded deployment record for '{0}' ({1}) from file '{2}'";
                                        object[] args = new object[] { deploymentStatus.Name, deploymentStatus.Id, deploymentStatus.SerialisationFileName };
                                        auditedBlock.WriteLine(format, args);
                                    }
                                }
                                catch (Exception exception)
                                {
                                    ApplicationLog.WriteFrameworkException(exception, storeOperation, ExceptionLogLevel.Error);
                                }
                            }
                            // The file path has no ORDER BY, so orderByName is served by calling
                            // Sort on the collection; without it the records keep the dictionary's
                            // enumeration order.
                            if (orderByName)
                            {
                                deploymentStatusCollection.Sort();
                            }
                        }
                    }
                    else if (this.IsConnected)
                    {
                        string query = "SELECT * FROM Statuses ORDER BY ";
                        // Example: orderByName true gives SELECT * FROM Statuses ORDER BY Name;
                        // false orders by ID.
                        query = (!orderByName ? string.Concat(query, "ID") : string.Concat(query, "Name"));
                        using (IDataReader dataReader = this.mConnection.OpenQueryRead(this.mCurrentTransaction, query, new object[0]))
                        {
                            if (dataReader != null)
                            {
                                // The reader is disposed when the using block ends, so the
                                // collection has to take all rows from it during construction.
                                deploymentStatusCollection = new DeploymentStatusCollection(dataReader, safeMode);
                            }
                            else
                            {
                                auditedBlock.WriteLine("ERROR: Failed to open data reader", new object[0]);
                            }
                        }
                    }
                    else
                    {
                        auditedBlock.WriteLine("ERROR: No database connection", new object[0]);
                    }
                }
                catch (Exception exception)
                {
                    auditedBlock.HandleFrameworkException(exception);
                }
                finally
                {
                    // The count is logged only for a non-null collection, so failure paths leave
                    // no result line.
                    if (deploymentStatusCollection != null)
                    {
                        int count = deploymentStatusCollection.Count;
                        auditedBlock.SetMethodResult("Loaded {0} record(s)", new object[] { count });
                    }
                }
            }
            return deploymentStatusCollection;
        }

        /// <summary>
        /// Writes one deployment record to Statuses by selecting the row whose ID equals
        /// deployment.Id and having the deployment save itself into that selection. It returns
        /// false when there is no connection or the save throws; on success it calls
        /// OnDeploymentStatusSaved with the deployment.
        /// </summary>
        public bool SaveDeployment(DeploymentStatus deployment)
        {
            if (deployment == null)
            {
                throw new ArgumentNullException("deployment");
            }
            bool saved = false;
            using (AuditedBlock auditedBlock = new AuditedBlock(new StoreOperation("SaveDeployment")))
            {
                try
                {
                    if (this.IsConnected)
                    {
                        string query = "SELECT * FROM Statuses WHERE ID = @p1";
                        // The query manager covers only the row for this Id, so the save works
                        // against that record alone; it is disposed as soon as Save returns.
                        using (DataChangeManager queryManager = this.mConnection.GetQueryManager(this.mCurrentTransaction, query, new object[] { deployment.Id }))
                        {
                            saved = deployment.Save(queryManager, SaveObjectMode.RecordSelected, true, false);
                        }
                    }
                    else
                    {
                        auditedBlock.WriteLine("ERROR: No database connection", new object[0]);
                    }
                    // The event is raised inside the try block, so an exception thrown by a
                    // handler is logged here, but saved stays true.
                    if (saved)
                    {
                        this.OnDeploymentStatusSaved(deployment);
                    }
                }
                catch (Exception exception)
                {
                    auditedBlock.HandleFrameworkException(exception);
                }
                finally
                {
                    auditedBlock.SetReturnValue(saved);
                }
            }
            return saved;
        }

        /// <summary>
        /// Saves a whole collection through a manager over the full Statuses table, passing
        /// forceSaveToDatabase and markAllAsActive straight to the collection's Save. It returns
        /// false when there is no connection or the save throws, and raises no saved notification.
        /// </summary>
        private bool SaveDeploymentCollection(DeploymentStatusCollection collection, bool skipMissingUsers, bool forceSaveToDatabase, bool markAllAsActive)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }
            bool saved = false;
            using (AuditedBlock auditedBlock = new AuditedBlock(new StoreOperation("SaveDeploymentCollection")))
            {
                try
                {
                    if (this.IsConnected)
                    {
                        // The table manager spans all of Statuses rather than one selected row,
                        // since the collection may write many records in one pass.
                        using (DataChangeManager tableManager = this.GetTableManager("Statuses", false))
                        {
                            saved = collection.Save(tableManager, forceSaveToDatabase, markAllAsActive);
                        }
                    }
                    else
                    {
                        auditedBlock.WriteLine("ERROR: No database connection", new object[0]);
                    }
                }
                catch (Exception exception)
                {
                    auditedBlock.HandleFrameworkException(exception);
                }
                finally
                {
                    auditedBlock.SetReturnValue(saved);
                }
            }
            return saved;
        }

        /// <summary>
        /// Deletes the Statuses row whose ID equals deployment.Id and turns what ExecuteQuery
        /// returns into a DeleteObjectResult via GetDeleteObjectResult. The result starts as Error
        /// and stays Error when there is no connection or the delete throws.
        /// </summary>
        public DeleteObjectResult DeleteDeployment(DeploymentStatus deployment)
        {
            if (deployment == null)
            {
                throw new ArgumentNullException("deployment");
            }
            DeleteObjectResult deleteObjectResult = DeleteObjectResult.Error;
            using (AuditedBlock auditedBlock = new AuditedBlock(new StoreOperation("DeleteDeployment")))
            {
                try
                {
                    if (this.IsConnected)
                    {
                        string query = null;
                        // Access is given the DELETE * FROM form and other database types the
                        // plain DELETE FROM form; both target the same row by ID.
                        query = (this.mDatabaseType != DatabaseType.Access ? "DELETE FROM Statuses WHERE ID = @p1" : "DELETE * FROM Statuses WHERE ID = @p1");
                        deleteObjectResult = this.GetDeleteObjectResult(this.mConnection.ExecuteQuery(this.mCurrentTransaction, query, new object[] { deployment.Id }));
                    }
                    else
                    {
                        auditedBlock.WriteLine("ERROR: No database connection", new object[0]);
                    }
                }
                catch (Exception exception)
                {
                    auditedBlock.HandleFrameworkException(exception);
                }
                finally
                {
                    auditedBlock.SetReturnValue(deleteObjectResult);
                }
            }
            return deleteObjectResult;
        }

        /// <summary>
        /// Prepares a deployment for a user: it loads the user's existing record or, when none
        /// exists and createNewDeployment is set, creates, activates and saves a new one. The
        /// returned manager carries newStarted, which is true only when the record was created
        /// here. It returns null when no record exists and createNewDeployment is false.
        /// </summary>
        internal DeploymentStatusManager WriteStartingDeploymentStatus(ADUser user, bool createNewDeployment = true)
        {
            bool newStarted = false;
            DeploymentStatus deploymentStatus = this.LoadDeployment(user);
            if (deploymentStatus == null && createNewDeployment)
            {
                // The new record is written with Result OK, an in-progress message and
                // WhenDeployed set to local time from DateTime.Now, before any deployment work has
                // run.
                deploymentStatus = new DeploymentStatus(user)
                {
                    ServiceResult = { Text = "First time deployment for this user is in progress.", Result = DeploymentStatusResult.OK, WhenDeployed = DateTime.Now },
                    Active = true
                };
                // Saving here puts the record in Statuses before the manager is returned, and a
                // successful save raises the saved notification.
                this.SaveDeployment(deploymentStatus);
                newStarted = true;
            }
            if (deploymentStatus != null)
            {
                return new DeploymentStatusManager(user, deploymentStatus, newStarted);
            }
            return null;
        }

        /// <summary>
        /// Completes a deployment by writing the manager's result, a composed log and any extra
        /// details into the user's stored record, then saving it with SaveDeployment and returning
        /// that save's result. The record is reloaded rather than taken from the manager, and a
        /// fresh DeploymentStatus for the user is used when none is stored.
        /// </summary>
        internal bool WriteFinishedDeploymentStatus(DeploymentStatusManager manager, string recordedDeploymentLog, bool isActive)
        {
            // manager must not be null; it is dereferenced with no check.
            ADUser user = manager.User;
            DeploymentStatusResult thisResult = manager.ThisResult;
            DeploymentStatus deploymentStatus = this.LoadDeployment(user) ?? new DeploymentStatus(user);
            // The log opens with the executable title and version, so title T and version V give
            // "T vV." followed by a blank line.
            string log = string.Format("{0} v{1}.", ApplicationDetails.ExecutableTitle, ApplicationDetails.ExecutableVersion);
            log = string.Concat(log, Environment.NewLine, Environment.NewLine);
            // When no recorded log is supplied, a warning and the readable name of the result
            // follow the header instead, so the stored log always says how the run ended.
            if (string.IsNullOrWhiteSpace(recordedDeploymentLog))
            {
                log = string.Concat(log, "WARNING: Full deployment log is not available.");
                log = string.Concat(log, Environment.NewLine, Environment.NewLine);
                log = string.Concat(log, "Result: ", thisResult.ToEnglishName(false), ".");
            }
            else
            {
                log = string.Concat(log, recordedDeploymentLog);
            }
            // SetAfterDeployment records this run's result and the composed log on the service
            // section of the record.
            deploymentStatus.ServiceResult.SetAfterDeployment(thisResult, log);
            // Active comes from the caller and is applied to reloaded and newly made records
            // alike.
            deploymentStatus.Active = isActive;
            // Each additional detail is copied into the section that matches its Source; sources
            // with no case are skipped. The copies run after SetAfterDeployment, so a Service
            // detail is the last thing written into ServiceResult before the save.
            foreach (DeploymentStatusDetails additionalDetail in manager.AdditionalDetails)
            {
                switch (additionalDetail.Source)
                {
                    case DeploymentStatusDetailsSource.Agent:
                        {
                            additionalDetail.CopyTo(deploymentStatus.AgentResult, true);
                            continue;
                        }
                    case DeploymentStatusDetailsSource.Injection:
                        {
                            additionalDetail.CopyTo(deploymentStatus.InjectionResult, true);
                            continue;
                        }
                    case DeploymentStatusDetailsSource.Service:
                        {
                            additionalDetail.CopyTo(deploymentStatus.ServiceResult, true);
                            continue;
                        }
                    case DeploymentStatusDetailsSource.Sign:
                        {
                            additionalDetail.CopyTo(deploymentStatus.SignDeployment, true);
                            continue;
                        }
                    default:
                        {
                            continue;
                        }
                }
            }
            return this.SaveDeployment(deploymentStatus);
        }

        /// <summary>
        /// Reads the UseStatusFiles row from Settings and converts its Value with
        /// ConvertArgToBoolean, passing false as the fallback. It returns false when there is no
        /// connection or the query throws, so the database path is what callers get on failure.
        /// </summary>
        private bool UsingStatusFiles()
        {
            bool useStatusFiles = false;
            using (AuditedBlock auditedBlock = new AuditedBlock(new StoreOperation("UsingStatusFiles")))
            {
                try
                {
                    if (this.IsConnected)
                    {
                        string query = "SELECT Value FROM Settings WHERE Setting = @p1";
                        useStatusFiles = Utilities.ConvertArgToBoolean(this.mConnection.ExecuteQueryScalar<string>(this.mCurrentTransaction, true, query, new object[] { "UseStatusFiles" }), false);
                    }
                    else
                    {
                        auditedBlock.WriteLine("ERROR: No database connection", new object[0]);
                    }
                }
                catch (Exception exception)
                {
                    auditedBlock.HandleFrameworkException(exception);
                }
                finally
                {
                    auditedBlock.SetReturnValue(useStatusFiles);
                }
            }
            return useStatusFiles;
        }

        /// <summary>
        /// Loads every row of Deployment_Exclusions ordered by Name. It returns null when there is
        /// no connection, the reader cannot be opened or an exception escapes, and otherwise a
        /// collection that may be empty.
        /// </summary>
        public DeploymentExclusionCollection LoadExclusions()
        {
            DeploymentExclusionCollection deploymentExclusionCollection = null;
            using (AuditedBlock auditedBlock = new AuditedBlock(new StoreOperation("LoadExclusions")))
            {
                try
                {
                    if (this.IsConnected)
                    {
                        string query = "SELECT * FROM Deployment_Exclusions ORDER BY Name";
                        using (IDataReader dataReader = this.mConnection.OpenQueryRead(this.mCurrentTransaction, query, new object[0]))
                        {
                            if (dataReader != null)
                            {
                                // The reader is disposed when the using block ends, so the
                                // collection has to read all rows during construction.
                                deploymentExclusionCollection = new DeploymentExclusionCollection(dataReader);
                            }
                            else
                            {
                                auditedBlock.WriteLine("ERROR: Failed to open data reader", new object[0]);
                            }
                        }
                    }
                    else
                    {
                        auditedBlock.WriteLine("ERROR: No database connection", new object[0]);
                    }
                }
                catch (Exception exception)
                {
                    auditedBlock.HandleFrameworkException(exception);
                }
                finally
                {
                    if (deploymentExclusionCollection != null)
                    {
                        int count = deploymentExclusionCollection.Count;
                        auditedBlock.SetMethodResult("Loaded {0} record(s)", new object[] { count });
                    }
                }
            }
            return deploymentExclusionCollection;
        }

        /// <summary>
        /// Writes one exclusion the same way SaveDeployment writes a deployment, selecting the row
        /// by Id and saving into that selection, but raises no notification. It returns false on no
        /// connection or when the save throws.
        /// </summary>
        public bool SaveExclusion(DeploymentExclusion exclsuion)
        {
            if (exclsuion == null)
            {
                throw new ArgumentNullException("exclsuion");
            }
            bool saved = false;
            using (AuditedBlock auditedBlock = new AuditedBlock(new StoreOperation("SaveExclusion")))
            {
                try
                {
                    if (this.IsConnected)
                    {
                        string query = "SELECT * FROM Deployment_Exclusions WHERE ID = @p1";
                        using (DataChangeManager queryManager = this.mConnection.GetQueryManager(this.mCurrentTransaction, query, new object[] { exclsuion.Id }))
                        {
                            saved = exclsuion.Save(queryManager, SaveObjectMode.RecordSelected, true, false);
                        }
                    }
                    else
                    {
                        auditedBlock.WriteLine("ERROR: No database connection", new object[0]);
                    }
                }
                catch (Exception exception)
                {
                    auditedBlock.HandleFrameworkException(exception);
                }
                finally
                {
                    auditedBlock.SetReturnValue(saved);
                }
            }
            return saved;
        }

        /// <summary>
        /// Saves the collection with forceSaveAll off.
        /// </summary>
        public bool SaveExclusions(DeploymentExclusionCollection collection)
        {
            return this.SaveExclusions(collection, false);
        }

        /// <summary>
        /// Saves the collection through a manager over the whole Deployment_Exclusions table,
        /// passing forceSaveAll to the collection's Save. It returns false when there is no
        /// connection or the save throws.
        /// </summary>
        public bool SaveExclusions(DeploymentExclusionCollection collection, bool forceSaveAll)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }
            bool saved = false;
            using (AuditedBlock auditedBlock = new AuditedBlock(new StoreOperation("SaveExclusions")))
            {
                try
                {
                    if (this.IsConnected)
                    {
                        using (DataChangeManager tableManager = this.GetTableManager("Deployment_Exclusions", false))
                        {
                            saved = collection.Save(tableManager, forceSaveAll);
                        }
                    }
                    else
                    {
                        auditedBlock.WriteLine("ERROR: No database connection", new object[0]);
                    }
                }
                catch (Exception exception)
                {
                    auditedBlock.HandleFrameworkException(exception);
                }
                finally
                {
                    auditedBlock.SetReturnValue(saved);
                }
            }
            return saved;
        }

        /// <summary>
        /// Deletes the Deployment_Exclusions row whose ID equals exclusion.Id and maps the query's
        /// return through GetDeleteObjectResult. The result stays Error when there is no connection
        /// or the delete throws.
        /// </summary>
        public DeleteObjectResult DeleteExclusion(DeploymentExclusion exclusion)
        {
            if (exclusion == null)
            {
                throw new ArgumentNullException("exclusion");
            }
            DeleteObjectResult deleteObjectResult = DeleteObjectResult.Error;
            using (AuditedBlock auditedBlock = new AuditedBlock(new StoreOperation("DeleteExclusion")))
            {
                try
                {
                    if (this.IsConnected)
                    {
                        string query = null;
                        // Access is given the DELETE * FROM form and other database types the
                        // plain DELETE FROM form.
                        query = (this.mDatabaseType != DatabaseType.Access ? "DELETE FROM Deployment_Exclusions WHERE ID = @p1" : "DELETE * FROM Deployment_Exclusions WHERE ID = @p1");
                        deleteObjectResult = this.GetDeleteObjectResult(this.mConnection.ExecuteQuery(this.mCurrentTransaction, query, new object[] { exclusion.Id }));
                    }
                    else
                    {
                        auditedBlock.WriteLine("ERROR: No database connection", new object[0]);
                    }
                }
                catch (Exception exception)
                {
                    auditedBlock.HandleFrameworkException(exception);
                }
                finally
                {
                    auditedBlock.SetReturnValue(deleteObjectResult);
                }
            }
            return deleteObjectResult;
        }

        /// <summary>
        /// Deletes each exclusion in turn through DeleteExclusion, which opens its own audited
        /// block and catches its own errors. Every item is tried even after one fails; the result
        /// is false if any delete returned Error and true otherwise, including for an empty
        /// collection. Results other than Error count as success.
        /// </summary>
        public bool DeleteExclusions(DeploymentExclusionCollection collection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }
            bool result = false;
            using (AuditedBlock auditedBlock = new AuditedBlock(new StoreOperation("DeleteExclusions")))
            {
                try
                {
                    bool deleted = true;
                    foreach (DeploymentExclusion deploymentExclusion in collection)
                    {
                        if (this.DeleteExclusion(deploymentExclusion) != DeleteObjectResult.Error)
                        {
                            continue;
                        }
                        deleted = false;
                    }
                    result = deleted;
                }
                catch (Exception exception)
                {
                    auditedBlock.HandleFrameworkException(exception);
                }
                finally
                {
                    auditedBlock.SetReturnValue(result);
                }
            }
            return result;
        }

        /// <summary>
        /// Finds the pre-generated mobile device signature for an email address. The address is
        /// resolved with GetUserLookup; when a record is found, its identifier is used to load the
        /// user's deployment information and to select the matching Mobile_Device_Signatures row.
        /// When no lookup record is found, a result holding only the address is returned.
        /// </summary>
        public LookupMobileDeviceSignatureResult GetMobileDeviceSignature(string emailAddress)
        {
            // A null, empty or whitespace address is rejected before the audit block opens.
            Guard.NotNullEmptyOrWhitespace("emailAddress", emailAddress, null);
            LookupMobileDeviceSignatureResult lookupMobileDeviceSignatureResult = null;
            using (AuditedBlock auditedBlock = new AuditedBlock(new StoreOperation("GetMobileDeviceSignature")))
            {
                try
                {
                    auditedBlock.WriteLine("Looking up pre-generated mobile device signature for address '{0}'", new object[] { emailAddress });
                    EmailSignatureManager.Shared.Models.LookupRecord userLookup = this.GetUserLookup(emailAddress, null, TripleState.True, auditedBlock);
                    if (userLookup != null)
                    {
                        lookupMobileDeviceSignatureResult = new LookupMobileDeviceSignatureResult(userLookup);
                        // Identifier is converted to a Guid for LoadUserDeployment, while the
                        // signature query below binds Identifier as it is.
                        Guid guid = Utilities.ConvertIdToGuid(lookupMobileDeviceSignatureResult.Identifier);
                        UserDeployment userDeployment = this.LoadUserDeployment(guid);
                        // Deployment information is set before the signature lookup, so it is
                        // present even when no signature row exists.
                        lookupMobileDeviceSignatureResult.SetDeploymentInformation(userDeployment);
                        string query = "SELECT * FROM Mobile_Device_Signatures WHERE ID = @p1";
                        using (DataChangeManager queryManager = this.mConnection.GetQueryManager(this.mCurrentTransaction, query, new object[] { lookupMobileDeviceSignatureResult.Identifier }))
                        {
                            // Anything other than exactly one row, whether none or duplicates,
                            // leaves the result without a signature and only writes a log line.
                            if (queryManager.Table.Rows.Count != 1)
                            {
                                auditedBlock.WriteLine("No signature was found for identity '{0}'", new object[] { lookupMobileDeviceSignatureResult.Identifier });
                            }
                            else
                            {
                                DataRow row = queryManager.Table.Rows[0];
                                lookupMobileDeviceSignatureResult.LoadSignatureFromRow(row);
                                auditedBlock.WriteLine("Found signature '{0}' for identity {1}", new object[] { lookupMobileDeviceSignatureResult.Signature.Name, lookupMobileDeviceSignatureResult.Identifier });
                            }
                        }
                    }
                    else
                    {
                        lookupMobileDeviceSignatureResult = new LookupMobileDeviceSignatureResult(emailAddress);
                    }
                }
                catch (Exception exception)
                {
                    // If an exception is thrown after the result is created, the partly filled
                    // result is still returned; null comes back only when the throw happens before
                    // that.
                    auditedBlock.HandleFrameworkException(exception);
                }
            }
            return lookupMobileDeviceSignatureResult;
        }

        /// <summary>
        /// Looks up the signature row by the user's Identifier converted with ConvertGuidToId. It
        /// returns null unless exactly one row matches or when the query throws; deployment
        /// information is added only when loadDeploymentInformation is set and a signature was
        /// found.
        /// </summary>
        internal LookupMobileDeviceSignatureResult GetMobileDeviceSignature(ADUser user, bool loadDeploymentInformation)
        {
            // A null user is rejected before the audit block opens.
            Guard.NotNull("user", user, null);
            LookupMobileDeviceSignatureResult lookupMobileDeviceSignatureResult = null;
            using (AuditedBlock auditedBlock = new AuditedBlock(new StoreOperation("GetMobileDeviceSignature")))
            {
                try
                {
                    auditedBlock.WriteLine("Looking up pre-generated mobile device signature for user '{0}'", new object[] { user.DistinguishedName });
                    string query = "SELECT * FROM Mobile_Device_Signatures WHERE ID = @p1";
                    string id = Utilities.ConvertGuidToId(user.Identifier);
                    using (DataChangeManager queryManager = this.mConnection.GetQueryManager(this.mCurrentTransaction, query, new object[] { id }))
                    {
                        if (queryManager.Table.Rows.Count != 1)
                        {
                            auditedBlock.WriteLine("No signature was found for identity '{0}'", new object[] { user.Identifier });
                        }
                        else
                        {
                            DataRow row = queryManager.Table.Rows[0];
                            lookupMobileDeviceSignatureResult = new LookupMobileDeviceSignatureResult(user, row);
                            auditedBlock.WriteLine("Found signature '{0}' for identity {1}", new object[] { lookupMobileDeviceSignatureResult.Signature.Name, lookupMobileDeviceSignatureResult.Identifier });
                            if (loadDeploymentInformation)
                            {
                                // The deployment load runs only after a signature row is found, so
                                // a user without one never reaches it.
                                UserDeployment userDeployment = this.LoadUserDeployment(user);
                                lookupMobileDeviceSignatureResult.SetDeploymentInformation(userDeployment);
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    auditedBlock.HandleFrameworkException(exception);
                }
            }
            return lookupMobileDeviceSignatureResult;
        }

        /// <summary>
        /// Looks up the signature row keyed directly by identifier, adding no deployment
        /// information. It returns null unless exactly one row matches, and also when the query
        /// throws.
        /// </summary>
        internal LookupMobileDeviceSignatureResult GetMobileDeviceSignature(Guid identifier)
        {
            LookupMobileDeviceSignatureResult lookupMobileDeviceSignatureResult = null;
            using (AuditedBlock auditedBlock = new AuditedBlock(new StoreOperation("GetMobileDeviceSignature")))
            {
                try
                {
                    auditedBlock.WriteLine("Looking up pre-generated mobile device signature for identity '{0}'", new object[] { identifier });
                    string query = "SELECT * FROM Mobile_Device_Signatures WHERE ID = @p1";
                    // ConvertGuidToId is the same conversion the ADUser overload applies, so both
                    // overloads bind the same ID for the same identity.
                    string id = Utilities.ConvertGuidToId(identifier);
                    using (DataChangeManager queryManager = this.mConnection.GetQueryManager(this.mCurrentTransaction, query, new object[] { id }))
                    {
                        if (queryManager.Table.Rows.Count != 1)
                        {
                            auditedBlock.WriteLine("No signature was found for identity '{0}'", new object[] { identifier });
                        }
                        else
                        {
                            DataRow row = queryManager.Table.Rows[0];
                            lookupMobileDeviceSignatureResult = new LookupMobileDeviceSignatureResult(identifier, row);
                            auditedBlock.WriteLine("Found signature '{0}' for identity {1}", new object[] { lookupMobileDeviceSignatureResult.Signature.Name, identifier });
                        }
                    }
                }
                catch (Exception exception)
                {
                    auditedBlock.HandleFrameworkException(exception);
                }
            }
            return lookupMobileDeviceSignatureResult;
        }
    }
}
