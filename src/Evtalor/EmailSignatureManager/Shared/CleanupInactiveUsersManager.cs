/*
 * Works through the store's inactive lookup records, either one after another on the calling
 * thread or spread over a ThreadManager, and decides for each one whether to delete the lookup
 * record, delete the matching user deployment, or mark the user active again. An inactive
 * deployment is kept when the user or group that chose it failed to load from the directory, or
 * when the user had a deployment failure in the last 7 days. In those two cases the user's stored
 * service result is rewritten with a warning header. Clean-ups that should be retried later wait
 * until the record is 7 days old. Every store call runs under a lock on _store and every progress
 * update under a lock on _tracker, so worker threads can share one instance. Run starts and
 * finishes the tracker around the whole pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Evtalor.Common;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Models;
using Evtalor.EmailSignatureManager.Shared.Operations;
using Evtalor.ExchangeWebServices;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory;
using Evtalor.RuntimeSupport.Enumerations;

namespace Evtalor.EmailSignatureManager.Shared
{
    internal class CleanupInactiveUsersManager
    {
        // MEMBERS =====================================================================================================

        private readonly Store _store;
        private readonly ApplicationSettings _signSettings;
        /// <summary>
        /// Users that failed to load from the directory during deployment; may be null, which
        /// switches off the user-source check in DidDirectoryObjectLoadFail.
        /// </summary>
        private readonly List<User> _loadFailedUsers;
        /// <summary>
        /// Groups that failed to load during deployment; null switches off the group-source check.
        /// </summary>
        private readonly List<UserGroup> _loadFailedGroups;
        /// <summary>
        /// Users whose deployment failed; may be null, which switches off the check in
        /// DidTransitoryFailureOccur.
        /// </summary>
        private readonly List<ADUser> _failedUsers;
        private readonly ProgressTracker _tracker;

        /// <summary>
        /// Read once in the constructor and never null afterwards, so Run can enumerate it without
        /// a check.
        /// </summary>
        private List<LookupRecord> _inactiveRecords;

        // CONSTRUCTORS ================================================================================================

        internal CleanupInactiveUsersManager(Store store, ApplicationSettings signSettings,
            List<User> loadFailedUsers, List<UserGroup> loadFailedGroups, List<ADUser> failedUsers)
        {
            // Only store and signSettings are required; the three failure lists may be null
            // because every use of them checks for null first.
            Guard.NotNull("store", store);
            Guard.NotNull("signSettings", signSettings);

            _store = store;
            _signSettings = signSettings;

            _loadFailedUsers = loadFailedUsers;
            _loadFailedGroups = loadFailedGroups;
            _failedUsers = failedUsers;
            // A null answer from the store becomes an empty list, so Run then does nothing and
            // returns true.
            _inactiveRecords = store.GetInactiveUserLookups() ?? new List<LookupRecord>();

            _tracker = new ProgressTracker("Cleaning-up old users");
        }

        // PUBLIC METHODS ==============================================================================================

        internal bool Run(ushort threadCount)
        {
            bool retVal;

            _tracker.ProcessStarted();

            using (AuditedBlock operation = new AuditedBlock(new DeploymentOperation("CleanupInactiveUsersManager.Run")))
            {
                // True means the pass was not cancelled; records that fail or throw are counted as
                // errors by the tracker but do not make Run return false.
                retVal = true;

                // A thread count of zero runs every record on the calling thread and stops at the
                // first Cancelled result, leaving the remaining records untouched.
                if (threadCount == 0)
                {
                    foreach (LookupRecord record in _inactiveRecords)
                    {
                        TemplatesWorkResult workResult = CleanupInactiveUser(record);
                        if (workResult == TemplatesWorkResult.Cancelled)
                        {
                            retVal = false;
                            break;
                        }
                    }
                }
                else
                {
                    // The whole queue is filled before Start, and WaitToComplete blocks until the
                    // workers finish or the handler calls Cancel.
                    ThreadManager threadManager = new ThreadManager(operation);

                    foreach (LookupRecord record in _inactiveRecords)
                        threadManager.AddToInputQueue(record);

                    threadManager.Start(new ThreadManager.DoWorkHandler(CleanupInactiveUserHandler), threadCount, "clean-up inactive users");
                    threadManager.WaitToComplete();

                    // Outputs are checked only after all workers have finished; any Cancelled
                    // result makes Run return false, and outputs of other types are ignored.
                    foreach (object result in threadManager.GetOutputList())
                    {
                        if (result is TemplatesWorkResult)
                        {
                            TemplatesWorkResult workResult = (TemplatesWorkResult)result;
                            if (workResult == TemplatesWorkResult.Cancelled)
                            {
                                retVal = false;
                                break;
                            }
                        }
                    }
                }
            }

            _tracker.ProcessFinished();
            return retVal;
        }

        // PRIVATE METHODS =============================================================================================

        private TemplatesWorkResult CleanupInactiveUser(LookupRecord basis)
        {
            // Unknown is replaced on every path through the try block; if it were left, the
            // finally block would count it as an error.
            TemplatesWorkResult retVal = TemplatesWorkResult.Unknown;

            using (AuditedBlock operation = new AuditedBlock(new DeploymentOperation("CleanupInactiveUsersManager.CleanupInactiveUser")))
            {
                try
                {
                    // Checked before any store work; returning Cancelled here also skips the
                    // counting in finally, so the record is not reported as completed.
                    if (SignRuntime.ShouldCancelProcessing(CancelProcessingOperation.BeforeInactiveRecordCleanUp, false))
                    {
                        operation.WriteLine("Clean-up has been cancelled.");

                        retVal = TemplatesWorkResult.Cancelled;
                        return retVal;
                    }

                    operation.WriteLine("Cleaning-up inactive lookup record '{0}' ({1})",
                        basis.ResolvedLookupValue, basis.Source.ToEnglishName());

                    UserDeployment deployment = null;
                    // The store is shared by all worker threads, so each load, delete and save is
                    // serialized on it.
                    lock (_store)
                    {
                        // The lookup identifier is converted to a Guid, and that Guid is the key
                        // used to load the deployment.
                        Guid identifier = Utilities.ConvertIdToGuid(basis.Identifier);
                        deployment = _store.LoadUserDeployment(identifier);
                    }

                    if (deployment != null)
                    {
                        // NOTE: This case should never occur (the Lookup Table Age setting on the Options tab should never be
                        // less than the Active System Inactivity setting on the Users and Groups tab). However, for the sake
                        // of robustness we may as well handle the case anyway
                        if (deployment.Active)
                        {
                            operation.WriteLine("The matching deployment record for the lookup record is active; " +
                                "the lookup record will be deleted but the deployment record will be preserved");
                            lock (_store)
                            {
                                // Any result other than Error counts as success, so a record that
                                // is already gone is not reported as a failure.
                                if (_store.DeleteLookupRecord(basis) != DeleteObjectResult.Error)
                                    retVal = TemplatesWorkResult.Success;
                                else
                                    retVal = TemplatesWorkResult.Failed;
                            }
                        }
                        else
                        {
                            // True means the inactive deployment should be removed; false means it
                            // is kept for now.
                            bool deleteDeployment = DetermineDeleteDeployment(deployment);
                            ADUser user = deployment.GetUser();

                            if (deleteDeployment)
                            {
                                lock (_store)
                                {
                                    if (_store.DeleteUserDeployment(deployment) != DeleteObjectResult.Error)
                                        retVal = TemplatesWorkResult.Success;
                                    else
                                        retVal = TemplatesWorkResult.Failed;
                                }
                            }
                            else if (user != null)
                            {
                                lock (_store)
                                {
                                    retVal = _store.MarkUserActive(user) ? TemplatesWorkResult.Success : TemplatesWorkResult.Failed;
                                }
                            }
                            else
                                retVal = TemplatesWorkResult.Skipped;
                        }
                    }
                    else
                    {
                        operation.WriteLine("Failed to load deployment record for the lookup record; the record will be deleted");
                        // A missing deployment is not itself counted as an error; only a failed
                        // delete raises the error total.
                        lock (_store)
                        {
                            if (_store.DeleteLookupRecord(basis) != DeleteObjectResult.Error)
                                retVal = TemplatesWorkResult.Success;
                            else
                                retVal = TemplatesWorkResult.Failed;
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Must never throw
                    operation.HandleFrameworkException(exception);
                    // ExceptionThrown is counted as an error in finally, and processing goes on
                    // with the next record.
                    retVal = TemplatesWorkResult.ExceptionThrown;
                }
                finally
                {
                    // Counting is skipped only for a cancellation found before the work started; a
                    // result that becomes Cancelled below has already been counted.
                    if (retVal != TemplatesWorkResult.Cancelled)
                    {
                        bool cancelRequested;

                        lock (_tracker)
                        {
                            _tracker.IncrementObjectsCompleted();
                            
                            // Only Success and Skipped avoid the error count; Failed,
                            // ExceptionThrown and Unknown all increase it.
                            switch (retVal)
                            {
                                case TemplatesWorkResult.Success:
                                case TemplatesWorkResult.Skipped:
                                    break;

                                default:
                                    _tracker.IncrementErrorsEncountered();
                                    break;
                            }

                            // Asked inside the tracker lock, right after the counts are updated,
                            // so the cancel check sees this record's progress.
                            cancelRequested = SignRuntime.ShouldCancelProcessing(CancelProcessingOperation.AfterInactiveRecordCleanUp, true);
                        }

                        if (cancelRequested)
                        {
                            operation.WriteLine("Clean-up has been cancelled.");
                            // A record whose work is finished can still report Cancelled; Run then
                            // stops its sequential loop, or the handler cancels the thread
                            // manager.
                            retVal = TemplatesWorkResult.Cancelled;
                        }
                    }
                    operation.SetReturnValue(retVal.ToEnglishName());
                }
            }
            return retVal;
        }

        /// <summary>
        /// Returns true when the inactive deployment should be deleted. A user left unchecked
        /// because of a directory load failure or a recent failure keeps false. Every path that
        /// reaches the mailbox step sets true, whatever the mailbox result, and only the
        /// retry-later age test can turn it back to false.
        /// </summary>
        private bool DetermineDeleteDeployment(UserDeployment deployment)
        {
            bool retVal = false;

            using (AuditedBlock operation = new AuditedBlock(new DeploymentOperation("CleanupInactiveUsersManager.DetermineDeleteDeployment")))
            {
                bool retryLater = false;

                ADUser user = deployment.GetUser();
                if (user != null)
                {
                    bool checkUser = true;

                    operation.WriteLine("Determining if inactive deployment record for '{0}' ('{1}') should be cleaned-up...",
                        user.DisplayOrCommonName, user.DistinguishedName);

                    if (checkUser)
                    {
                        try
                        {
                            // A deserialisation error is logged and checkUser stays true, so the
                            // record carries on to the next test instead of being preserved.
                            UserDeployment.DeploymentInformation deploymentInfo = UserDeployment.DeploymentInformation.Deserialise(deployment.Information);
                            if (DidDirectoryObjectLoadFail(deploymentInfo, operation))
                            {
                                checkUser = false;
                                // The user's stored result is rewritten with a warning; retVal
                                // stays false, so the deployment is preserved.
                                ReportDirectoryLoadFailed(user);
                            }
                        }
                        catch (Exception exception)
                        {
                            // Must never throw
                            operation.HandleFrameworkException(exception);
                        }
                    }

                    if (checkUser)
                    {
                        try
                        {
                            if (DidTransitoryFailureOccur(deployment, operation))
                            {
                                checkUser = false;
                                // As above, retVal stays false and the deployment is kept.
                                ReportTransitoryFailureOccurred(user);
                            }
                        }
                        catch (Exception exception)
                        {
                            // Must never throw
                            operation.HandleFrameworkException(exception);
                        }
                    }

                    if (checkUser)
                    {
                        operation.WriteLine("Cleaning-up inactive deployment record for '{0}' ('{1}')...",
                            user.DisplayOrCommonName, user.DistinguishedName);

                        // The mailbox user is built from the settings and the deployment so that
                        // hidden items can be removed from that mailbox before the record goes.
                        EWSUser ewsUser = _signSettings.GetEWSUser(user, deployment);
                        TemplatesWorkResult workResult = RemoveHiddenItemsFromMailbox(ewsUser, operation);
                        if (workResult == TemplatesWorkResult.Success)
                        {
                            retVal = true;
                            retryLater = false;
                        }
                        else if (user.IsDisabled)
                        {
                            retVal = true;
                            retryLater = false;
                        }
                        else
                        {
                            // An enabled account whose mailbox clean-up failed is deleted only
                            // once the record is old enough; see the age test below.
                            retVal = true;
                            retryLater = true;
                        }
                    }
                }
                else
                {
                    operation.WriteLine("Unable to load the domain account for '{0}' ({1}) from Active Directory",
                        deployment.Name, deployment.DistinguishedName);
                    // With no directory account, deletion waits for the same 7-day age test.
                    retVal = true;
                    retryLater = true;
                }

                if (retVal && retryLater)
                {
                    // Example: a record modified 3 days ago gives 3 < 7, so retVal becomes false
                    // and the caller marks the user active; at 10 days the deployment is deleted.
                    TimeSpan timeElapsed = DateTime.Now - deployment.ModifiedDateTime;
                    if (timeElapsed.TotalDays < 7)
                    {
                        operation.WriteLine("NOTE: Deployment record for '{0}' ({1}) is not sufficiently aged for deletion",
                            deployment.Name, deployment.DistinguishedName);
                        retVal = false;
                    }
                }
            }
            return retVal;
        }

        private bool DidDirectoryObjectLoadFail(UserDeployment.DeploymentInformation info, AuditedBlock reportTo)
        {
            bool retVal = false;

            // A missing info object or a blank source id gives false, and so does any source type
            // other than User or Group.
            if ((info != null) && (!string.IsNullOrWhiteSpace(info.DeploymentDataSourceId)))
            {
                if (info.DeploymentDataSource == DeploymentDataSource.User && _loadFailedUsers != null)
                {
                    reportTo.WriteLine("The user's deployment was originally specified by user '{0}' ({1})",
                        info.DeploymentDataSourceName, info.DeploymentDataSourceId);

                    // Ids are compared as Guids, so two strings that convert to the same Guid
                    // match even if their text differs.
                    Guid id = Utilities.ConvertIdToGuid(info.DeploymentDataSourceId);
                    foreach (User user in _loadFailedUsers)
                    {
                        Guid accountId = Utilities.ConvertIdToGuid(user.Id);
                        if (id == accountId)
                        {
                            reportTo.WriteLine("The record matches a user that failed to load from Active Directory during deployment; this record will be preserved");
                            
                            retVal = true;
                            break;
                        }
                    }
                }
                else if (info.DeploymentDataSource == DeploymentDataSource.Group && _loadFailedGroups != null)
                {
                    reportTo.WriteLine("The user's deployment was originally specified by group '{0}' ({1})",
                        info.DeploymentDataSourceName, info.DeploymentDataSourceId);

                    Guid id = Utilities.ConvertIdToGuid(info.DeploymentDataSourceId);
                    foreach (UserGroup group in _loadFailedGroups)
                    {
                        Guid accountId = Utilities.ConvertIdToGuid(group.Id);
                        if (id == accountId)
                        {
                            reportTo.WriteLine("The record matches a group that failed to load from Active Directory during deployment; this record will be preserved");
                            
                            retVal = true;
                            break;
                        }
                    }
                }
            }
            return retVal;
        }

        private bool DidTransitoryFailureOccur(UserDeployment deployment, AuditedBlock reportTo)
        {
            bool retVal = false;

            ADUser user = deployment.GetUser();
            // The failure list protects a user only within 7 days of the deployment's last change;
            // after that a recorded failure no longer keeps the record.
            TimeSpan daysSinceDeployment = DateTime.Now - deployment.ModifiedDateTime;

            if (user != null && _failedUsers != null && daysSinceDeployment.TotalDays < 7)
            {
                foreach (var failedUser in _failedUsers)
                {
                    // Users are matched by directory identifier, and the first match ends the
                    // search.
                    if (user.Identifier.Equals(failedUser.Identifier))
                    {
                        reportTo.WriteLine("A deployment error occurred for user '{0}' failed; their deployment record will be preserved",
                            user.DisplayOrCommonName);
                        retVal = true;
                        break;
                    }
                }
            }
            return retVal;
        }

        private TemplatesWorkResult RemoveHiddenItemsFromMailbox(EWSUser ewsUser, AuditedBlock reportTo)
        {
            TemplatesWorkResult retVal = TemplatesWorkResult.Unknown;
            // Without mailbox access nothing is tried and Success is returned, so the caller
            // deletes the deployment.
            if (!ewsUser.NoMailboxAccess)
            {
                bool retryToEnd = true;

                while (retryToEnd)
                {
                    retVal = ewsUser.RemoveHiddenItemsFromMailbox(null);

                    // Only a failure made through cached servers can lead to a retry; every other
                    // result ends the loop.
                    if (retVal == TemplatesWorkResult.Failed && ewsUser.UsingCachedServers)
                    {
                        // Example: servers cached 5 hours ago fail, so the loop stops with Failed;
                        // cached 30 hours ago, the cache is cleared and the removal runs again.
                        if ((DateTime.UtcNow - ewsUser.WhenCachedUtc).TotalHours < 24)
                        {
                            reportTo.WriteLine("Remove hidden items has failed using cached servers; cache data is less than 24 hours old, so not retrying");
                            retryToEnd = false;
                        }
                        else
                        {
                            reportTo.WriteLine("Remove hidden items has failed using cached servers; will retry using EWS configuration...");
                            // The loop goes on for as long as each failure still comes through
                            // cached servers that are at least 24 hours old.
                            ewsUser.ClearCachedServers();
                        }
                    }
                    else
                        retryToEnd = false;
                }
            }
            else
            {
                reportTo.WriteLine("Unable to remove any hidden items on the user's mailbox as there is no impersonation account");
                retVal = TemplatesWorkResult.Success;
            }
            return retVal;
        }

        /// <summary>
        /// Rewrites the user's stored service result so that it opens with a directory-load warning
        /// and keeps the earlier result below it, then marks it Skipped and saves it. The result is
        /// true only when the save succeeds, and errors are logged rather than thrown.
        /// </summary>
        private bool ReportDirectoryLoadFailed(ADUser directoryUser)
        {
            bool retVal = false;
            try
            {
                lock (_store)
                {
                    // Loading and saving happen under the same store lock, so no other worker can
                    // change the status between the two calls.
                    DeploymentStatus deploymentStatus = _store.LoadDeployment(directoryUser);
                    
                    if ((deploymentStatus != null) && (deploymentStatus.HasServiceResult))
                    {
                        string serviceResult = deploymentStatus.ServiceResult.Text;

                        if (serviceResult != null)
                        {
                            // An earlier warning is stripped first, so running again does not
                            // stack one header on top of another.
                            serviceResult = RemoveWarningHeader(serviceResult);

                            StringBuilder sb = new StringBuilder();

                            sb.Append("WARNING: An error occurred for this user, which was caused by a failure to load the domain account ");
                            sb.AppendLine("information (for example, because the domain controller was temporarily unavailable).");
                            sb.AppendLine("");
                            sb.AppendLine("All previous deployed and generated signatures have been preserved.");
                            sb.AppendLine("");
                            sb.AppendLine("The result from the last successfully completed deployment and generation cycle is recorded below:");
                            // The footer separates the new warning from the earlier result;
                            // RemoveWarningHeader looks for it on the next run.
                            sb.Append(ReportFooter);
                            sb.Append(serviceResult);

                            serviceResult = sb.ToString();
                        }

                        // Runs even when Text is null, in which case the status is set to Skipped
                        // with a null result.
                        deploymentStatus.ServiceResult.SetAfterDeployment(DeploymentStatusResult.Skipped, serviceResult);
                        retVal = _store.SaveDeployment(deploymentStatus);
                    }
                }
            }
            catch (Exception exception)
            {
                // This message isn't critical; must never throw
                ApplicationLog.WriteFrameworkException(exception, ExceptionLogLevel.ExceptionOnly);
            }
            return retVal;            
        }

        /// <summary>
        /// Works like ReportDirectoryLoadFailed but writes a warning about a possible transitory
        /// error.
        /// </summary>
        private bool ReportTransitoryFailureOccurred(ADUser directoryUser)
        {
            bool retVal = false;
            try
            {
                lock (_store)
                {
                    DeploymentStatus deploymentStatus = _store.LoadDeployment(directoryUser);

                    if ((deploymentStatus != null) && (deploymentStatus.HasServiceResult))
                    {
                        string serviceResult = deploymentStatus.ServiceResult.Text;

                        if (serviceResult != null)
                        {
                            serviceResult = RemoveWarningHeader(serviceResult);

                            StringBuilder sb = new StringBuilder();

                            sb.Append("WARNING: An error occurred for this user, which may have been caused by a transitory error ");
                            sb.AppendLine("(for example, because the database was temporarily unavailable).");
                            sb.AppendLine("");
                            sb.AppendLine("All previous deployed and generated signatures have been preserved.");
                            sb.AppendLine("");
                            sb.AppendLine("The result from the last successfully completed deployment and generation cycle is recorded below:");
                            sb.Append(ReportFooter);
                            sb.Append(serviceResult);

                            serviceResult = sb.ToString();
                        }

                        deploymentStatus.ServiceResult.SetAfterDeployment(DeploymentStatusResult.Skipped, serviceResult);
                        retVal = _store.SaveDeployment(deploymentStatus);
                    }
                }
            }
            catch (Exception exception)
            {
                // This message isn't critical; must never throw
                ApplicationLog.WriteFrameworkException(exception, ExceptionLogLevel.ExceptionOnly);
            }

            return retVal;
        }

        /// <summary>
        /// Example: "WARNING: ..." + ReportFooter + "previous result" gives "previous result". The
        /// prefix test ignores case; text without the prefix, or without the footer, is returned
        /// unchanged. Only the first footer counts, so anything after it is kept.
        /// </summary>
        private static string RemoveWarningHeader(string text)
        {
            string retVal = text;

            if (text.StartsWith("WARNING", StringComparison.OrdinalIgnoreCase))
            {
                int startOfGoodBit = text.IndexOf(ReportFooter);
                if (startOfGoodBit != -1)
                    retVal = text.Substring(startOfGoodBit + ReportFooter.Length);
            }

            return retVal;
        }

        private object CleanupInactiveUserHandler(ThreadManager manager, object obj)
        {
            // An item that is not a LookupRecord gives Failed without reaching
            // CleanupInactiveUser, so the tracker does not count it.
            LookupRecord basis = obj as LookupRecord;
            if (basis != null)
            {
                TemplatesWorkResult workResult = CleanupInactiveUser(basis);
                if (workResult == TemplatesWorkResult.Cancelled)
                    manager.Cancel();

                return workResult;
            }

            return TemplatesWorkResult.Failed;
        }

        // PUBLIC PROPERTIES ===========================================================================================

        internal ProgressTracker Tracker => _tracker;

        /// <summary>
        /// Written after the warning and searched for by RemoveWarningHeader, so the two must stay
        /// the same string.
        /// </summary>
        private static string ReportFooter => Environment.NewLine + "############################################" + Environment.NewLine + Environment.NewLine;
    }
}
