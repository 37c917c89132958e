/*
 * Wraps an Exchange Web Services service with folder operations: fetching a mailbox's calendar or
 * settings folders, listing child folders, and applying permission changes to batches of folders.
 * Child-folder listing goes through the public GetChildFolders to the internal FindChildFolders,
 * which chooses deep or shallow traversal from the flags and reads each level in pages of 100
 * through the private paged overload and FindFolderWithRetry. Permission changes go from
 * SetCalendarFolderPermissions to SetFolderPermissions, which builds one change per folder and
 * sends them through UpdateFolders in pages. Results are matched back to folders by list index.
 * Progress is written to an optional AuditedBlock, and cancellation checks can cut either flow
 * short.
 */
using Independentsoft.Exchange;
using Evtalor.ExchangeWebServices.Enumerations;
using Evtalor.ExchangeWebServices.Operations;
using Evtalor.RuntimeSupport;
using System;
using System.Collections.Generic;
using System.Linq;
using Evtalor.Common;

namespace Evtalor.ExchangeWebServices.Folders
{
    /// <summary>
    /// Provides extension methods for Exchange <see cref="Service"/> instances.
    /// </summary>
    public static class ServiceExtensions
    {
        /// <summary>
        /// Retrieves the calendar folder of the specified mailbox from the Exchange service.
        /// </summary>
        public static CalendarFolder GetCalendarFolder(this Service service, Mailbox mailbox, bool includePermissions = false)
        {
            // Permissions are included in the requested shape only when includePermissions is
            // true.
            FolderShape shape = FolderUtilities.GetShapeForFolders(includePermissions);
            FolderId id = new StandardFolderId(StandardFolder.Calendar, mailbox);
            // The "as" cast yields null instead of throwing when the retrieved folder is not a
            // CalendarFolder.
            return service.GetFolderWithRetry(id, shape) as CalendarFolder;
        }

        /// <summary>
        /// Gets the child folders of the specified folder.
        /// </summary>
        /// <returns>The discovered folders, permissions are not included.</returns>
        public static FindFoldersResult GetChildFolders(this Service service, Folder parentFolder, FindFoldersFlags flags = FindFoldersFlags.None)
        {
            Guard.NotNull(nameof(service), service);
            Guard.NotNull(nameof(parentFolder), parentFolder);

            // Permissions are never requested here, whatever the flags say; internal callers that
            // need another shape call FindChildFolders directly with their own.
            FolderShape shape = FolderUtilities.GetShapeForFolders(false);
            return FindChildFolders(service, parentFolder, shape, flags);
        }

        /// <summary>
        /// Deep traversal fetches the whole subtree in one paged query. Shallow traversal fetches
        /// one level and, when subfolders are wanted, calls itself on each child. Each recursive
        /// call opens its own AuditedBlock.
        /// </summary>
        internal static FindFoldersResult FindChildFolders(this Service service, Folder folder, FolderShape shape, FindFoldersFlags flags)
        {
            Guard.NotNull(nameof(service), service);
            Guard.NotNull(nameof(folder), folder);

            FindFoldersResult results = null;

            EWSOperation operation = new EWSOperation("Service.FindChildFolders");
            using (var auditedBlock = new AuditedBlock(operation))
            {
                if (EnumHelper.UseDeepTraversal(flags))
                {
                    //
                    // Deep traversal to find subfolders, which makes all recursion redundant
                    // Elements are guaranteed to arrive in no particular order in this case
                    auditedBlock.WriteLine("Finding all child folders of folder '{0}' using deep traversal...",
                        folder.DisplayName);

                    // With deep traversal the server returns every descendant, so no recursion
                    // follows and the result order is not defined.
                    results = FindChildFolders(service, folder.FolderId, shape, flags, 100, auditedBlock);
                }
                else
                {
                    //
                    // Shallow traversal, which means that we must perform the recursion
                    // manually to descend in the folder hierarchy. Elements 
                    // arrive in a defined order on each level based on folder naming (display name etc.)
                    bool includesSubfolders = EnumHelper.IsFindingSubFolders(flags);
                    // The hidden-folder flag is read once and passed to every result constructor
                    // and AddRange call, so each level applies the same rule.
                    bool alwaysAddHiddenFolders = EnumHelper.AlwaysAddHiddenFolders(flags);
                    if (includesSubfolders)
                    {
                        auditedBlock.WriteLine("Finding all child folders of folder '{0}' using shallow traversal...",
                            folder.DisplayName);
                    }
                    else
                    {
                        auditedBlock.WriteLine("Finding top-level child folders of folder '{0}' using shallow traversal...",
                            folder.DisplayName);
                    }

                    // Only the direct children are read here, paged 100 at a time; descendants
                    // come from the recursion below.
                    var rootFolders = FindChildFolders(service, folder.FolderId, shape, flags, 100, auditedBlock);
                    if (rootFolders.Result == EWSCallResult.Success)
                    {
                        // The top-level list is copied into a new result so that descendant
                        // folders can be appended to it without changing rootFolders.
                        results = new FindFoldersResult(rootFolders, alwaysAddHiddenFolders, auditedBlock);

                        if (includesSubfolders)
                        {
                            //
                            // Recurse through each folder
                            foreach (Folder childFolder in rootFolders)
                            {
                                // The descendants of each child are appended after the whole first
                                // level. For example, with root children B and C, and D under B,
                                // the result is B, C, D, followed by C's descendants.
                                var descendantFolders = FindChildFolders(service, childFolder, shape, flags);
                                if (descendantFolders.Result == EWSCallResult.Success)
                                {
                                    results.AddRange(descendantFolders, alwaysAddHiddenFolders, auditedBlock);
                                }
                                else if (descendantFolders.Result == EWSCallResult.Cancelled)
                                {
                                    // A cancelled sub-search discards everything gathered so far
                                    // and skips the remaining children; the caller receives only a
                                    // Cancelled result.
                                    results = new FindFoldersResult(EWSCallResult.Cancelled);
                                    break;
                                }
                                else
                                {
                                    //
                                    // There should be no cases where a sub-request returns NotFound at its level,
                                    // as this would have been handled above recursively at the parent level. The
                                    // top-level NotFound result is handled outside the condition if-else
                                    throw new ApplicationException("Unexpected result from FolderUtilities.FindFolders(): " +
                                        descendantFolders.Result.ToEnglishName());
                                }
                            }
                        }
                    }
                    else
                    {
                        // A top-level result that is not Success is returned unchanged, so its
                        // status reaches the caller as is.
                        results = rootFolders;
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Reads all matches by walking an indexed page view until the server reports the last
        /// item. For example, 250 folders with pageSize 100 take requests at offsets 0, 100 and
        /// 200, and the third response includes the last item. When a cancellation is detected, the
        /// folders collected so far are dropped and a Cancelled result is returned.
        /// </summary>
        private static FindFoldersResult FindChildFolders(this Service service, FolderId id,     //-V3022 ('service' argument is of the same type as the target object 'this' parameter of the method)
            FolderShape shape, FindFoldersFlags flags, int pageSize = 100, AuditedBlock auditedBlock = null)
        {
            List<Folder> folders = new List<Folder>();
            int currentOffset = 0;
            bool complete = false;
            bool cancel = false;
            while (!complete && !cancel)
            {
                // A new view is built on each pass because only the offset changes; the page size
                // stays fixed.
                IndexedPageView view = new IndexedPageView(currentOffset, IndexBasePoint.Beginning, pageSize);

                if (auditedBlock != null)
                {
                    // The logged range uses the requested page size, not the number of folders
                    // returned, so the last page can report an upper bound beyond the real count.
                    auditedBlock.WriteLine("Reading folders {0:#,##0} to {1:#,##0}...",
                        currentOffset, (currentOffset + view.MaxEntriesReturned - 1));
                }

                // Each page is validated before its folders are used, and auditedBlock is passed
                // along so the validation can write to the same log.
                FindFolderResponse response = service
                    .FindFolderWithRetry(id, shape, view, flags)
                    .Validate(service, InvalidResponseAction.ThrowForAll, auditedBlock);

                folders.AddRange(response.Folders); //-V3157 ('Folders' is null)

                // This flag is the only way the loop finishes normally; a server that never sets
                // it keeps the loop running until a cancellation is detected.
                if (response.IncludesLastItemInRange)       // -V3037
                {
                    complete = true;
                }
                else
                {
                    // The next offset comes from the server's response rather than from
                    // currentOffset plus pageSize.
                    currentOffset = response.IndexedPagingOffset;

                    // Cancellation is checked only between pages. A search that finishes on its
                    // first page is never reported as cancelled.
                    cancel = EWSUtilities.ShouldCancelOperation(EWSCancellableOperation.FindFolders, auditedBlock);
                }
            }

            if (!cancel)
            {
                if (auditedBlock != null)
                {
                    if (folders.Count == 0)
                    {
                        auditedBlock.WriteLine("No folders found");
                    }
                    else if (folders.Count == 1)
                    {
                        auditedBlock.WriteLine("Found one folder");
                    }
                    else
                    {
                        auditedBlock.WriteLine("Found {0:#,##0} folders", folders.Count);
                    }
                }

                // The hidden-folder rule is derived from the same flags as the search itself, so
                // recursive and direct callers filter alike.
                bool alwaysAddHiddenFolders = EnumHelper.AlwaysAddHiddenFolders(flags);

                return new FindFoldersResult(folders, alwaysAddHiddenFolders, auditedBlock);
            }
            else
            {
                return new FindFoldersResult(EWSCallResult.Cancelled);
            }
        }

        /// <summary>
        /// Builds one ModifiedFolder and one FolderChange per input, in input order. The same index
        /// then identifies the folder, its change and its server response all the way through
        /// UpdateFolders and back.
        /// </summary>
        internal static List<SetFolderPermissionsResult> SetFolderPermissions(this Service service, //-V3022
            SetFolderPermissionsSettings settings, IList<FolderWithNewPermissions> folders, bool isOnPremises, AuditedBlock auditedBlock)
        {
            Guard.NotNull(nameof(service), service);
            Guard.NotNull(nameof(settings), settings);
            Guard.NotNull(nameof(folders), folders);

            List<SetFolderPermissionsResult> results = null;
            // Empty input returns an empty list without calling the service.
            if (folders.Count == 0)
            {
                auditedBlock?.WriteLine("WARNING: Empty collection of folders was supplied; nothing to do...");

                results = new List<SetFolderPermissionsResult>();
                return results;
            }

            List<ModifiedFolder> modifiedFolders = new List<ModifiedFolder>();
            List<FolderChange> changes = new List<FolderChange>();
            bool cancel = false;

            foreach (FolderWithNewPermissions toUpdate in folders)
            {
                ModifiedFolder modifiedFolder = new ModifiedFolder(toUpdate.FolderToUpdate, toUpdate.Type, toUpdate.IsPublicFolder,
                    toUpdate.PermissionsToApply, service);
                modifiedFolders.Add(modifiedFolder);

                // The change is built before the cancellation check, so the folder that triggers a
                // cancel has already been added to both lists when the loop breaks.
                FolderChange change = modifiedFolder.BuildFolderChange(isOnPremises);
                changes.Add(change);

                // Cancellation is checked once per folder, using that folder and whether it is a
                // public folder.
                cancel = FolderUtilities.ShouldCancelApplyPermissions(modifiedFolder.Folder, modifiedFolder.IsPublicFolder);
                if (cancel)
                {
                    break;
                }

                // Applied and skipped permissions are reported only when at least one exists; the
                // count picks the singular or plural heading.
                if (auditedBlock != null)
                {
                    if (modifiedFolder.AppliedPermissions != null)
                    {
                        if (modifiedFolder.AppliedPermissions.Count == 1)
                        {
                            string heading = "Applying one permission to folder '" + modifiedFolder.DisplayName + "'";
                            modifiedFolder.AppliedPermissions.Report(heading, auditedBlock);
                        }
                        else if (modifiedFolder.AppliedPermissions.Count > 1)
                        {
                            string heading = string.Format("Applying {0} permissions to folder '{1}'",
                                modifiedFolder.AppliedPermissions.Count, modifiedFolder.DisplayName);
                            modifiedFolder.AppliedPermissions.Report(heading, auditedBlock);
                        }
                    }

                    if (modifiedFolder.SkippedPermissions != null)
                    {
                        if (modifiedFolder.SkippedPermissions.Count == 1)
                        {
                            string heading = "WARNING: Skipped one permission on folder '" + modifiedFolder.DisplayName + "'";
                            modifiedFolder.SkippedPermissions.Report(heading, auditedBlock);
                        }
                        else if (modifiedFolder.SkippedPermissions.Count > 1)
                        {
                            string heading = string.Format("WARNING: Skipped {0} permissions on folder '{1}'",
                                modifiedFolder.SkippedPermissions.Count, modifiedFolder.DisplayName);
                            modifiedFolder.SkippedPermissions.Report(heading, auditedBlock);
                        }
                    }
                }
            }

            // On cancellation no update is sent. A single Cancelled result is built from
            // folders[0], whichever folder triggered the cancel, so callers that read element 0
            // always find one.
            if (cancel)
            {
                auditedBlock?.WriteLine("WARNING: Setting folder permissions has been cancelled (initialising collections)");

                results = new List<SetFolderPermissionsResult>(1);
                FolderWithNewPermissions toUpdate = folders[0];
                SetFolderPermissionsResult result = new SetFolderPermissionsResult(toUpdate.FolderToUpdate, toUpdate.Type,
                    toUpdate.IsPublicFolder, EWSCallResult.Cancelled);
                results.Add(result);
                return results;
            }

            auditedBlock?.WriteLine("Calling service {0} with {1:#,##0} folder change(s)...", service.Url, changes.Count);

            // The page size comes from settings, and true marks this as a permission update, which
            // turns on the permission-specific error handling in UpdateFolderWithRetry.
            IList<FolderInfoResponse> responses = UpdateFolders(service, modifiedFolders, changes, settings.PageSize,
                true, isOnPremises, auditedBlock);

            if (responses == null)
            {
                throw new NullReferenceException("The Service.UpdateFolders() method returned null");
            }

            auditedBlock?.WriteLine("Received {0:#,##0} response(s) from the service", responses.Count);

            // One result is produced per modified folder, even when the service returned fewer
            // responses.
            results = new List<SetFolderPermissionsResult>(modifiedFolders.Count);
            for (int i = 0; i < modifiedFolders.Count; i++)
            {
                ModifiedFolder modifiedFolder = modifiedFolders[i];

                SetFolderPermissionsResult result = null;

                // Responses are paired with folders by position. A folder beyond the last response
                // is marked skipped and reported as Cancelled, as happens after UpdateFolders
                // stops early on a repeated timeout.
                if (i < responses.Count)
                {
                    //
                    // Process results...
                    FolderInfoResponse response = responses[i];
                    modifiedFolder.UpdateFromResponse(response, auditedBlock);

                    // Only the folder at index 0 is flagged as primary in the event, so the order
                    // of the input list decides which folder is primary.
                    bool primaryFolder = (i == 0);
                    FolderUtilities.OnPermissionsApplied(
                        new FolderUtilities.FolderPermissionsEventArgs(modifiedFolder, primaryFolder, settings.Tag));

                    // A folder that got a response but did not fully succeed is reported as
                    // PartialSuccess rather than as a failure.
                    EWSCallResult callResult = modifiedFolder.Success ? EWSCallResult.Success : EWSCallResult.PartialSuccess;
                    result = new SetFolderPermissionsResult(modifiedFolder, callResult);
                }
                else
                {
                    //
                    // We were cancelled - mark folders as processed...
                    modifiedFolder.MarkSkipped();
                    result = new SetFolderPermissionsResult(modifiedFolder, EWSCallResult.Cancelled);
                }

                results.Add(result);
            }

            //
            // Report information in current transaction
            EWSTransaction.GetCurrent()?.Add(modifiedFolders);

            return results;
        }

        /// <summary>
        /// Replaces the permissions on the specified folder.
        /// </summary>
        /// <param name="folder">The folder to update.</param>
        /// <param name="permissions">The permissions to apply.</param>
        /// <param name="isOnPremises">If the service instance belongs to on-premises server</param>
        internal static SetFolderPermissionsResult SetCalendarFolderPermissions(this Service service, CalendarFolder folder,
            IList<CalendarPermission> permissions, bool isOnPremises)
        {
            SetFolderPermissionsResult results = null;

            const string operation = "Service.SetCalendarFolderPermissions";
            using (var auditedBlock = new AuditedBlock(new EWSOperation(operation)))
            {
                // The single folder is wrapped with the Calendar default-folder type, and default
                // settings supply the page size.
                FolderWithNewPermissions folderToUpdate = new FolderWithNewPermissions(folder, permissions, DefaultFolder.Calendar);
                var foldersToUpdate = new List<FolderWithNewPermissions>(1);
                foldersToUpdate.Add(folderToUpdate);
                //
                // Setup parameters
                SetFolderPermissionsSettings settings = new SetFolderPermissionsSettings();
                // Indexing [0] is valid because the list holds exactly one folder:
                // SetFolderPermissions then returns either the single cancelled entry or one entry
                // per folder.
                results = service.SetFolderPermissions(settings, foldersToUpdate, isOnPremises, auditedBlock)[0];
            }

            return results;
        }

        /// <summary>
        /// Updates the specified folders.
        /// </summary>
        /// <param name="service">The Exchange Service to perform the operation via.</param>
        /// <param name="folders">The collection of folders to update.</param>
        /// <param name="changes">The collection of changes to be applied to the folders.</param>
        /// <param name="pageSize">The page size (maximum number of folders) that may be sent in one SOAP call to
        /// prevent timeouts when updating a large number of folders.</param>
        /// <param name="isSetPermissions">True if we are updating folder permissions, false otherwise.</param>
        internal static IList<FolderInfoResponse> UpdateFolders(this Service service, IList<ModifiedFolder> folders, IList<FolderChange> changes, int pageSize, bool isSetPermissions, bool isOnPremises, AuditedBlock auditedBlock)
        {
            IList<FolderInfoResponse> responses = null;

            // A page size of zero sends every change in a single request, with no paging and no
            // timeout recovery.
            if (pageSize != 0)
            {
                responses = new List<FolderInfoResponse>(changes.Count);

                int current = 0;
                // -1 means no timeout has happened yet. The variable then holds the index of the
                // last folder that timed out, to tell a first timeout from a repeat.
                int lastTimeoutCurrent = -1;
                bool cancel = false;
                while (current < changes.Count && !cancel)
                {
                    List<ModifiedFolder> foldersPage = new List<ModifiedFolder>(pageSize);
                    List<FolderChange> changesPage = new List<FolderChange>(pageSize);
                    // folders and changes are read with the same index, so both lists must be the
                    // same length and in the same order.
                    for (int i = current; i < changes.Count && changesPage.Count < pageSize; i++)
                    {
                        ModifiedFolder folder = folders[i];
                        foldersPage.Add(folder);

                        FolderChange change = changes[i];
                        changesPage.Add(change);
                    }

                    if (auditedBlock != null)
                    {
                        if (changesPage.Count == 1)
                        {
                            auditedBlock.WriteLine("Updating single folder...");
                        }
                        else
                        {
                            auditedBlock.WriteLine("Updating folders {0:#,##0} to {1:#,##0}...",
                                current, (current + changesPage.Count - 1));
                        }
                    }

                    IList<FolderInfoResponse> partialResponses = service
                        .UpdateFolderWithRetry(foldersPage, changesPage, isSetPermissions, isOnPremises);

                    //
                    // Check for server timeouts...
                    for (int i = 0; i < partialResponses.Count; i++)
                    {
                        FolderInfoResponse response = partialResponses[i];
                        const int serverTimeoutException = 360;
                        // Only a response code with the numeric value 360, named as a server
                        // timeout here, triggers the resume logic; every other code is kept as a
                        // normal response.
                        if ((int)response.ResponseCode != serverTimeoutException)
                        {
                            responses.Add(response);
                            // current moves forward only for each response actually kept, so the
                            // next page always starts at the first folder with no response yet.
                            current++;
                        }
                        else
                        {
                            // On the first timeout at an index, the code waits two seconds,
                            // records the index and breaks. The next page then starts at that
                            // folder and re-sends the responses after it. For example, with
                            // pageSize 50 and a timeout at response 10, responses 0–9 are kept and
                            // the next page covers folders 10–59.
                            if (current != lastTimeoutCurrent)
                            {
                                //
                                // The current folder caused a timeout. Assume that this is a transient/correctable
                                // error - resume from this folder. If we timeout again on the same
                                // folder we will abort
                                auditedBlock?.WriteLine("ERROR: A timeout has occurred processing folder {0:#,##0}; the update process will be resumed from this folder",
                                    current);
                                System.Threading.Thread.Sleep(2000);

                                lastTimeoutCurrent = current;

                                break;
                            }
                            else
                            {
                                auditedBlock?.WriteLine(
                                    "ERROR: A second timeout has occurred processing folder {0:#,##0}; the update process will be aborted",
                                    current);

                                // On a second timeout at the same folder, that response is kept
                                // and the batch is stopped. The rest of this page's responses are
                                // still processed, but no further pages are sent.
                                responses.Add(response);
                                current++;

                                cancel = true;
                            }
                        }
                    }
                }
            }
            else
            {
                // In this branch, responses are returned exactly as the single retrying call
                // produced them, without the timeout check.
                responses = service.UpdateFolderWithRetry(folders, changes, isSetPermissions, isOnPremises);
            }

            return responses;
        }

        /// <summary>
        /// Retrieves the roaming settings root folder.
        /// </summary>
        public static Folder GetRoamingSettingsRootFolder(this Service service, Mailbox mailbox)
        {
            Guard.NotNull(nameof(service), service);
            Guard.NotNull(nameof(mailbox), mailbox);

            const string operation = "Service.GetRoamingSettingsRootFolder";
            using (new AuditedBlock(new EWSOperation(operation)))
            {
                //
                // This folder is a hidden child folder of the root of the user's mailbox.
                FolderId id = new StandardFolderId(StandardFolder.Root, mailbox);
                // The root folder is read with a plain GetFolder call, not through the retry
                // wrapper used elsewhere in this class.
                Folder rootFolder = service.GetFolder(id);

                // The flag limits the child search to the roaming settings folder, and the default
                // shallow traversal means only direct children of the root are searched.
                FindFoldersResult folders = service.GetChildFolders(rootFolder, FindFoldersFlags.OpenRoamingSettingsRootFolder);
                if (folders.Result == EWSCallResult.Success)
                {
                    // Returns null both when no matching folder is found and, through the
                    // fall-through below, when the search does not succeed.
                    return folders.FirstOrDefault();
                }
            }

            return null;
        }

        /// <summary>
        /// Retrieves the Outlook Account Cloud Settings folder.
        /// </summary>
        public static Folder GetOutlookAccountCloudSettings(this Service service, Mailbox mailbox)
        {
            Guard.NotNull(nameof(service), service);
            Guard.NotNull(nameof(mailbox), mailbox);

            const string operation = "Service.GetOutlookAccountCloudSettings";
            using (new AuditedBlock(new EWSOperation(operation)))
            {
                //
                // This folder is a hidden child folder of the root of the user's mailbox.
                FolderId id = new StandardFolderId(StandardFolder.Root, mailbox);
                Folder rootFolder = service.GetFolder(id);

                // The flag limits the child search to the cloud settings folder. As with the
                // roaming settings lookup, a search that fails or finds no match returns null.
                FindFoldersResult folders = service.GetChildFolders(rootFolder, FindFoldersFlags.OpenOutlookAccountCloudSettings);
                if (folders.Result == EWSCallResult.Success)
                {
                    return folders.FirstOrDefault();
                }
            }

            return null;
        }
    }
}
