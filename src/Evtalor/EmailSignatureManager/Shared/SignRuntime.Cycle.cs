/*
 * Runs the signature deployment cycle. It loads the templates and takes its users either from the
 * directory search in the settings or from a single given user. Each user's signatures are
 * deployed and generated on the calling thread or through a ThreadManager pool. The per-user
 * results are then folded into one overall result, and for a full run the users left inactive are
 * passed on to clean-up. Worker threads share the store, so every store read and write is wrapped
 * in lock(store). The static sDeploymentTracker is set at the start of a cycle, notified by each
 * user's step and cleared in the finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.Win32;
using Evtalor.Common;
using Evtalor.DataAccessShared;
using Evtalor.DataAccessShared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.ClientServer;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Models;
using Evtalor.EmailSignatureManager.Shared.Operations;
using Evtalor.ExchangeWebServices;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory;
using Evtalor.RuntimeSupport.ActiveDirectory.Enumerations;

namespace Evtalor.EmailSignatureManager.Shared
{
    /// <summary>
    /// The service's deployment cycle: the private steps of SignRuntime joined into one callable cycle.
    /// </summary>
    public static partial class SignRuntime
    {
        /// <summary>
        /// Deploys and generates signatures for every user found by the directory search in the settings, on
        /// <paramref name="threadCount"/> worker threads (0 = on this thread), then cleans up inactive users.
        /// </summary>
        public static TemplatesWorkResult DeployAndGenerateSignatures(Store store, ApplicationSettings signSettings, ushort threadCount)
        {
            // Passing null for the users selects the full run: a directory search, every user
            // marked inactive first, and clean-up afterwards.
            return DeployAndGenerateSignatures(store, signSettings, null, threadCount);
        }

        /// <summary>
        /// Deploys and generates signatures for one user, as the cycle does (no clean-up).
        /// </summary>
        public static TemplatesWorkResult DeployAndGenerateSignatures(Store store, ApplicationSettings signSettings, ADUser user)
        {
            // A single user skips the inactive marking and the clean-up, and runs on the calling
            // thread; the single-result rule below returns that user's own result unchanged.
            return DeployAndGenerateSignatures(store, signSettings, new ADUserCollection { user }, 0);
        }

        /// <summary>
        /// Shared implementation of both public overloads; users == null is what tells a full run
        /// apart from a given list.
        /// </summary>
        private static TemplatesWorkResult DeployAndGenerateSignatures(Store store, ApplicationSettings signSettings, ADUserCollection users, ushort threadCount)
        {
            Guard.NotNull(nameof(store), store);
            Guard.NotNull(nameof(signSettings), signSettings);

            // Every path reassigns this. With zero users the result is Success, because succeeded
            // (0) equals results.Count (0) and no user failed.
            TemplatesWorkResult returnResult = TemplatesWorkResult.Unknown;
            // Captured before users is replaced by the search result below, so it still reflects
            // what the caller passed.
            bool allUsers = users == null;

            using (AuditedBlock ab = new AuditedBlock(new DeploymentOperation("DeployAndGenerateSignatures")))
            {
                try
                {
                    // Paired with CleanUpAfterDeployment in the finally block, which runs even
                    // when a later step throws.
                    InitialiseForDeployment(ab);

                    TemplateCollection templatesInStore = store.LoadTemplates();
                    // A null template collection becomes an exception, which the catch below turns
                    // into ExceptionThrown for the whole cycle.
                    if (templatesInStore == null)
                        throw new NullReferenceException("Failed to load the templates from the store");

                    if (allUsers)
                    {
                        // The search configuration is deserialised from the settings on every
                        // call.
                        users = ActiveDirectoryUtilities.SearchForUsers(ADSearchConfiguration.Deserialise(signSettings.ADSearchConfiguration), null, null, false);
                        if (users == null)
                            throw new NullReferenceException("Failed to load the users from Active Directory");

                        // Every user is marked inactive before any are processed, so only users
                        // whose step reaches MarkUserActive become active again. Users that are
                        // not found, are cancelled, or throw stay inactive when clean-up runs.
                        lock (store)
                        {
                            store.MarkAllUsersInactive();
                        }
                    }

                    ab.WriteLine("Deploying and generating signatures for {0} user(s)", users.Count);

                    // Read once and handed to every user's step; a negative value is reported per
                    // user as MissingOrInvalidLicense.
                    int licenseLimit = LicensedMailboxes;
                    // Read once per cycle, so a registry change takes effect only on the next
                    // cycle.
                    RoamingSignaturesUpdateFlags roamingFlags = GetRoamingSignaturesUpdateFlags();

                    // Static so that the per-user step can report to it; that step uses ?. and so
                    // also works when no cycle has set it.
                    sDeploymentTracker = new ProgressTracker("Deploying and generating signatures");
                    sDeploymentTracker.SetTotalObjects(users.Count);
                    sDeploymentTracker.ProcessStarted();

                    List<object> results = new List<object>();

                    // A thread count of 0 processes the users one by one on the calling thread.
                    if (threadCount == 0)
                    {
                        foreach (ADUser user in users)
                        {
                            DeployToUserResult result = DeployAndGenerateUserSignatures(user, store, null, templatesInStore, signSettings, true,
                                licenseLimit, roamingFlags);
                            results.Add(result);

                            // A cancelled user ends the loop, and the remaining users are never
                            // processed. This early stop exists only in the single-thread path.
                            if (result.Result == TemplatesWorkResult.Cancelled)
                                break;
                        }
                    }
                    else
                    {
                        // All users are queued before Start. WaitToComplete blocks until the
                        // workers finish, and the outputs are gathered in whatever order
                        // GetOutputList returns them.
                        ThreadManager threadManager = new ThreadManager(ab);

                        foreach (ADUser user in users)
                            threadManager.AddToInputQueue(new UserDeploymentAndGenerationArgs(store, user, null, templatesInStore, signSettings, licenseLimit, roamingFlags));

                        threadManager.Start(new ThreadManager.DoWorkHandler(DeployAndGenerateUserSignaturesHandler), threadCount, "deploy and generate signatures");
                        threadManager.WaitToComplete();
                        results.AddRange(threadManager.GetOutputList());
                    }

                    List<ADUser> failedUsers = new List<ADUser>();
                    int succeeded = 0;

                    foreach (object e in results)
                    {
                        // An output that is not a DeployToUserResult counts as Failed but is not
                        // added to failedUsers, since it carries no user.
                        TemplatesWorkResult userResult = (e as DeployToUserResult)?.Result ?? TemplatesWorkResult.Failed;

                        // One cancelled user is enough to make the whole cycle Cancelled, whatever
                        // the others returned.
                        if (userResult == TemplatesWorkResult.Cancelled)
                            returnResult = TemplatesWorkResult.Cancelled;
                        else if ((userResult == TemplatesWorkResult.Success) || (userResult == TemplatesWorkResult.Skipped) || (userResult == TemplatesWorkResult.Excluded))
                            succeeded++;
                        else if (e is DeployToUserResult failed)
                            failedUsers.Add(failed.User);
                    }

                    sDeploymentTracker.ProcessFinished();

                    if (returnResult != TemplatesWorkResult.Cancelled)
                    {
                        // With exactly one result its own value passes through, such as Skipped or
                        // LicenseReachedOrExceeded. Otherwise, for example, 10 results with 7
                        // successes and 3 failures give SuccessWithErrors, and 0 successes give
                        // Failed.
                        if (results.Count == 1 && results[0] is DeployToUserResult single)
                            returnResult = single.Result;
                        else if (failedUsers.Count == 0 && succeeded == results.Count)
                            returnResult = TemplatesWorkResult.Success;
                        else if (succeeded > 0)
                            returnResult = TemplatesWorkResult.SuccessWithErrors;
                        else
                            returnResult = TemplatesWorkResult.Failed;

                        // Clean-up runs only for a full run, only when the service settings do not
                        // disable it, and only when no cancel is requested at this point; a
                        // cancelled cycle never reaches it.
                        if (allUsers && !ServiceSettings.GetDisableDeploymentCleanup() && !ShouldCancelProcessing(CancelProcessingOperation.BeforeInactiveRecordCleanUp, false))
                        {
                            CleanupInactiveUsersManager cleanup = new CleanupInactiveUsersManager(store, signSettings, null, null, failedUsers);

                            // A false return from Run turns the whole cycle into Cancelled,
                            // overriding the result computed above.
                            if (!cleanup.Run(threadCount))
                                returnResult = TemplatesWorkResult.Cancelled;

                            // The return value is discarded, so a cancel requested here does not
                            // change the result.
                            ShouldCancelProcessing(CancelProcessingOperation.AfterInactiveRecordCleanUp, false);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception, including the two NullReferenceExceptions thrown above, makes
                    // the cycle result ExceptionThrown.
                    ab.HandleFrameworkException(ex);

                    returnResult = TemplatesWorkResult.ExceptionThrown;
                }
                finally
                {
                    CleanUpAfterDeployment();
                    // Cleared so that later calls to the per-user step do not report to a finished
                    // cycle's tracker.
                    sDeploymentTracker = null;

                    ab.SetReturnValue(returnResult.ToEnglishName());
                }
            }

            return returnResult;
        }

        /// <summary>
        /// One user's part of the cycle: licence check, deployment data, the agent's log from the mailbox, mailbox/OWA
        /// deployment, mobile signature and the user's deployment status, recorded in the user's deployment log.
        /// </summary>
        private static DeployToUserResult DeployAndGenerateUserSignatures(ADUser user, Store store, DeploymentData deploymentData,
            TemplateCollection templatesInStore, ApplicationSettings signSettings, bool reportProgress, int licenseLimit,
            RoamingSignaturesUpdateFlags roamingFlags)
        {
            // The early cancel returns its own result; every other path overwrites this value
            // before the finally block reads it.
            TemplatesWorkResult returnResult = TemplatesWorkResult.Unknown;

            // Starts the user's deployment log, which GetDeploymentLog hands to the store below
            // and ReleaseDeploymentLog ends in the finally block.
            InitialiseDeploymentLog();

            // Exceptions handled while deploying to the user go into the user's deployment log.
            using (new DeploymentExceptionHandler())
            using (AuditedBlock ab = new AuditedBlock(new DeploymentOperation("DeployAndGenerateUserSignatures")))
            {
                try
                {
                    // The early return still runs the finally block, so the tracker counts a
                    // cancelled user as processed and not failed.
                    if (ShouldCancelProcessing(user, CancelProcessingOperation.BeforeUserProcessed, null, reportProgress))
                        return new DeployToUserResult(user, TemplatesWorkResult.Cancelled);

                    RecordInDeploymentLog(LogLineFlags.WriteToAll, "Deploying signatures to '{0}' ({1}).", user.DisplayOrCommonName, user.UserPrincipalName);

                    DeploymentStatus status;
                    UserDeployment deployment;
                    bool isLicensed;

                    // Both records are loaded in one lock so that another worker cannot write
                    // between the two reads.
                    lock (store)
                    {
                        status = store.LoadDeployment(user);
                        deployment = store.LoadUserDeployment(user);
                    }

                    // When no status is stored, a fresh one is built and true is passed to mark it
                    // as new.
                    DeploymentStatusManager statusManager = new DeploymentStatusManager(user, status ?? new DeploymentStatus(user), status == null);

                    if (deployment == null)
                        deployment = new UserDeployment(user);

                    // Licensing is checked against the store under the lock because other workers
                    // may be checking and writing at the same time.
                    lock (store)
                    {
                        isLicensed = statusManager.IsLicensed(store, licenseLimit);
                    }

                    // A caller-supplied deploymentData is used as is; the cycle always passes
                    // null, so the data is determined per user.
                    if (deploymentData == null)
                        deploymentData = DetermineDeploymentData(user, signSettings, store, templatesInStore);

                    // A user with no deployment is Skipped, which the cycle counts as a success,
                    // and is still written to the store and marked active.
                    if (deploymentData == null)
                    {
                        RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection, "No deployment is configured for the user.");
                        returnResult = TemplatesWorkResult.Skipped;
                    }
                    else
                    {
                        // The information is serialised into the deployment before GetEWSUser
                        // receives that deployment.
                        deployment.Information = new UserDeployment.DeploymentInformation(user, deploymentData).Serialise(true);

                        EWSUser ewsUser = signSettings.GetEWSUser(user, deployment);

                        // The log the agent left in the mailbox goes into the status as one submitted to the Client Access Service.
                        SubmitDeploymentLogRequest agentLog = ewsUser.ReadSubmitLogRequestFromMailbox(deployment);
                        if (agentLog != null)
                            statusManager.AdditionalDetails.Add(agentLog.ToDeploymentDetails());

                        // Deployment to the mailbox runs whether or not the user is licensed,
                        // because isLicensed is passed in. Its install results are only examined
                        // for licensed users.
                        List<TemplateInstallResultFlags> installResults = DeploySignaturesToUser(ewsUser, store, deployment, deploymentData,
                            templatesInStore, signSettings, isLicensed, roamingFlags);

                        if (!isLicensed)
                        {
                            // For unlicensed users the mobile signature is not generated. A
                            // negative limit reads as MissingOrInvalidLicense, any other limit as
                            // LicenseReachedOrExceeded.
                            returnResult = (licenseLimit < 0) ? TemplatesWorkResult.MissingOrInvalidLicense : TemplatesWorkResult.LicenseReachedOrExceeded;
                        }
                        else
                        {
                            DeploymentStatusResult mobileResult = GenerateMobileDeviceSignatureForUser(ewsUser, store, deployment, deploymentData,
                                templatesInStore, signSettings);

                            // Only an Outlook failure, an exception flag or a mobile error fail
                            // the user. A result of InstalledToOutlook | OWAInstallFailed alone
                            // still leads to Success, or to Excluded.
                            bool failed = (mobileResult == DeploymentStatusResult.Error) ||
                                installResults.Exists(e => e.HasFlag(TemplateInstallResultFlags.OutlookInstallFailed) || e.HasFlag(TemplateInstallResultFlags.ExceptionThrown));

                            if (failed)
                                returnResult = TemplatesWorkResult.Failed;
                            else if (deploymentData.IsExcluded)
                                returnResult = TemplatesWorkResult.Excluded;
                            else
                                returnResult = TemplatesWorkResult.Success;
                        }
                    }

                    // Reached for the Skipped, license, failure and success results. The exception
                    // path skips these store writes, so that user stays inactive in a full run.
                    statusManager.SetThisResult(returnResult);
                    deployment.Active = true;

                    // Status with its log, deployment, lookup records and active mark are written
                    // in one lock. CreateUserLookupRecordsFromExchange catches its own exceptions,
                    // so MarkUserActive runs even if the lookup records fail.
                    lock (store)
                    {
                        store.WriteFinishedDeploymentStatus(statusManager, GetDeploymentLog(), true);
                        store.SaveUserDeployment(deployment);
                        CreateUserLookupRecordsFromExchange(store, user);
                        store.MarkUserActive(user);
                    }

                    // The result is discarded; a cancel requested after the user leaves this
                    // user's result unchanged.
                    ShouldCancelProcessing(user, CancelProcessingOperation.AfterUserProcessed, null, reportProgress);
                }
                catch (Exception ex)
                {
                    ab.HandleFrameworkException(ex);
                    // The exception goes to the audit and also into the user's deployment log.
                    RecordInDeploymentLog(ex);

                    returnResult = TemplatesWorkResult.ExceptionThrown;
                }
                finally
                {
                    // Only ExceptionThrown and Failed count as failures for the tracker. License
                    // results, Skipped, Excluded and Cancelled count as processed without failure.
                    sDeploymentTracker?.NotifyObjectProcessed(user, true, returnResult == TemplatesWorkResult.ExceptionThrown || returnResult == TemplatesWorkResult.Failed);
                    ReleaseDeploymentLog();

                    ab.SetReturnValue(returnResult.ToEnglishName());
                }
            }

            return new DeployToUserResult(user, returnResult);
        }

        /// <summary>
        /// Writes the user's lookup records (user principal name and each e-mail address, to the user's id), active, so
        /// Store.GetUserLookup finds the user for the Client Access Service and the transport agent.
        /// </summary>
        private static CreateUserLookupRecordsResult CreateUserLookupRecordsFromExchange(Store store, ADUser user)
        {
            // Remains Failed only when an exception is caught below.
            CreateUserLookupRecordsResult returnResult = CreateUserLookupRecordsResult.Failed;

            using (AuditedBlock ab = new AuditedBlock(new DeploymentOperation("CreateUserLookupRecordsFromExchange")))
            {
                try
                {
                    List<UserIdentity> identities = user.GetIdentities(true, true);

                    // A user with no identities gets no lookup records at all.
                    if ((identities == null) || (identities.Count == 0))
                    {
                        returnResult = CreateUserLookupRecordsResult.NoIdentities;
                    }
                    else
                    {
                        // Every record written for this user carries the same packed data. The
                        // primary SMTP address falls back to user.Mail when no identity of that
                        // type exists.
                        SettingCollection data = new SettingCollection();
                        data.Add(LookupRecord.SETTING_NAME_PRIMARY_SMTP_ADDRESS,
                            identities.FirstOrDefault(e => e.Type == IdentityType.PrimarySMTPAddress)?.Identity ?? user.Mail);
                        data.Add(LookupRecord.SETTING_NAME_EMAIL_USAGE, user.GetEmailAddressUsage().Serialise());

                        foreach (UserIdentity e in identities)
                        {
                            bool isPrincipalName = e.Type == IdentityType.UserPrincipalName;
                            // A user principal name is used as it stands; every other identity is
                            // reduced to its mail address, and blank keys are skipped.
                            string key = isPrincipalName ? e.Identity : e.GetMailAddress();

                            if (!string.IsNullOrWhiteSpace(key))
                            {
                                WriteLookupRecord(store, isPrincipalName ? LookupRecord.UserPrincipalNameTableName : LookupRecord.EmailAddressTableName,
                                    isPrincipalName ? LookupRecord.SourceFieldNameUserPrincipalName : LookupRecord.SourceFieldNameEmailAddress,
                                    key.ToLowerInvariant(), user.Identifier.ConvertGuidToId(), data.PackToString());
                            }
                        }

                        // Success is reported even when some identities had blank keys and were
                        // skipped.
                        returnResult = CreateUserLookupRecordsResult.Success;
                    }
                }
                catch (Exception ex)
                {
                    // The exception is only audited; the result stays Failed, and the caller does
                    // not check it.
                    ab.HandleFrameworkException(ex);
                }
                finally
                {
                    ab.SetReturnValue(returnResult.ToEnglishName());
                }
            }

            return returnResult;
        }

        /// <summary>
        /// Inserts or updates one row located by its key field: an existing row is overwritten in
        /// place, a new row is added, then the change is committed. Active is set to true either
        /// way.
        /// </summary>
        private static void WriteLookupRecord(Store store, string tableName, string keyFieldName, string key, string id, string data)
        {
            using (DataChangeManager manager = store.GetTableManager(tableName))
            {
                manager.GetRowForObject(key, keyFieldName, SaveObjectMode.LocateRecord, out DataRow row, out bool isNew);

                row[keyFieldName] = key;
                row["ID"] = id;
                row["Active"] = true;
                row["Data"] = data;

                if (isNew)
                    manager.AddNewRowToTable(row);

                manager.CommitChanges(true);
            }
        }

        /// <summary>
        /// The "Remove Roaming Signatures" value of the service's registry key (none when missing).
        /// </summary>
        private static RoamingSignaturesUpdateFlags GetRoamingSignaturesUpdateFlags()
        {
            // A missing key, a missing value or any exception while reading all give RemoveNone.
            try
            {
                using (RegistryKeyEx key = RegistryKeyEx.OpenKey(RegistryHive.LocalMachine, DatabaseSettings.SERVICE_REGISTRY_PATH, false))
                {
                    if (key != null)
                        return (RoamingSignaturesUpdateFlags)key.GetValue<int>(ApplicationSettings.Constants.VALUE_NAME_REMOVE_ROAMING_SIGNATURES, 0);
                }
            }
            catch
            {
                // Ignored
            }

            return RoamingSignaturesUpdateFlags.RemoveNone;
        }
    }
}
