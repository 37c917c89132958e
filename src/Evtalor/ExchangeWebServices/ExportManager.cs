/*
 * Exports folder permissions and delegate settings to an XML or CSV file, for one mailbox, for the
 * mailboxes behind a directory group or address list, or for a Public Folder and optionally its
 * child folders. Initialise must run first: it turns the object given to the constructor into a
 * list of mailboxes or a list of Public Folders and sets the progress total. ExportToXml or
 * ExportToCsv then resets the counters and walks that list, either inline or through a
 * ThreadManager. Each per-object ExportResult goes through RecordResult. Worker threads share the
 * counters under one lock object, lock the shared writer for each object, and poll the
 * ShouldCancel event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Xml;

using Independentsoft.Exchange;

using Evtalor.Common;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory;
using Evtalor.RuntimeSupport.Enumerations;
using Evtalor.RuntimeSupport.Operations;
using Evtalor.ExchangeWebServices.Delegates;
using Evtalor.ExchangeWebServices.Enumerations;
using Evtalor.ExchangeWebServices.Folders;
using Evtalor.ExchangeWebServices.Operations;
using Evtalor.ThirdParty.ClassLibraries.Csv;

namespace Evtalor.ExchangeWebServices
{
    /// <summary>
    /// Class used to manage the export process.
    /// </summary>
    public class ExportManager
    {
        // Private variables
        private readonly ProgressTracker mProgress = null;
        /// <summary>
        /// Set by Initialise. Public Folder child discovery and each Public Folder's permission
        /// reload go through this object.
        /// </summary>
        private IEWSObject mEWSObject = null;
        /// <summary>
        /// Passed to each EWSMailbox built from group or address list members. A single mailbox
        /// given directly is used as it stands and is not rebound to this environment.
        /// </summary>
        private EWSEnvironment mEnvironment = null;
        /// <summary>
        /// Filled by Initialise for the mailbox, group and address list cases and left null for
        /// Public Folders. The export methods choose the output layout by which of the two lists is
        /// non-null.
        /// </summary>
        private List<EWSMailbox> mMailboxesToExport = null;
        /// <summary>
        /// Filled only for Public Folder exports: the chosen folder comes first, followed by its
        /// children when they are requested. The whole list is also handed to ExportFolder so that
        /// each folder's path can be determined against the others.
        /// </summary>
        private List<Folder> mPublicFoldersToExport = null;
        /// <summary>
        /// Created by the first PrepareForExport and cleared, not replaced, on later exports. The
        /// Results property therefore returns the same list instance each time, and null before any
        /// export has started.
        /// </summary>
        private List<ExportManager.ExportResult> mExportResults = null;
        /// <summary>
        /// Guards the folders-read and folders-written counters, the success counter and the
        /// results list. Worker threads update all of these concurrently when an export runs on
        /// more than one thread.
        /// </summary>
        private readonly object mProgressTrackingLock = new object();

        /// <summary>
        /// Constructor (1).
        /// </summary>
        /// <param name="objectToExport"></param>
        /// <param name="displayName"></param>
        /// <param name="excludeSuccessfullyExportedObjects"></param>
        /// <param name="progress"></param>
        public ExportManager(object objectToExport, string displayName, bool excludeSuccessfullyExportedObjects, ProgressTracker progress = null)
        {
            // The object's type is not checked here. Initialise checks it later and throws for
            // anything other than a mailbox, directory group, address list or Public Folder.
            ObjectToExport = objectToExport;
            DisplayName = displayName;
            ExcludeSuccessfullyExportedObjects = excludeSuccessfullyExportedObjects;
            // When the caller supplies no tracker, a private one is created here and exposed
            // through the Progress property.
            mProgress = progress ?? new ProgressTracker("Initializing...");
        }

        /// <summary>
        /// Initialises the export manager being used for mailboxes.
        /// </summary>
        /// <param name="ewsObject"></param>
        /// <param name="environment"></param>
        /// <param name="filterConfiguration"></param>
        /// <param name="includeChildObjects"></param>
        public void Initialise(IEWSObject ewsObject, EWSEnvironment environment, ADFilteringConfiguration filterConfiguration, bool includeChildObjects)
        {
            // A successful call fills exactly one of the two export lists, chosen by the runtime
            // type of ObjectToExport. Calling it again replaces that list, because a new one is
            // allocated in every branch.
            ExportOperation op = new ExportOperation("ExportManager.Initialise");
            using (AuditedBlock b = new AuditedBlock(op))
            {
                // Cache the EWS object and environment
                mEWSObject = ewsObject;
                mEnvironment = environment;

                // A single mailbox is exported exactly as passed in, so no membership lookup or
                // progress message is needed.
                if (ObjectToExport is EWSMailbox singleMailbox)
                {
                    b.WriteLine("Exporting single mailbox '{0}'", singleMailbox.DirectoryUser.DisplayOrCommonName);
                    mMailboxesToExport = new List<EWSMailbox>(1);
                    mMailboxesToExport.Add(singleMailbox);
                }
                else if (ObjectToExport is ADGroup group)
                {
                    b.WriteLine("Exporting group '{0}'", group.DisplayOrCommonName);

                    // The status is set before the possibly slow member lookup. While the
                    // tracker's total is still zero, the message says that the members are being
                    // determined.
                    SetProgressCurrentOperation();
                    ADUserCollection members = group.GetMembers(filterConfiguration, includeChildObjects, false);
                    // The filter configuration and child-object flag passed to GetMembers decide
                    // which users appear. Each user becomes a new EWSMailbox bound to the cached
                    // environment.
                    mMailboxesToExport = new List<EWSMailbox>(members.Count);
                    foreach (ADUser user in members)
                    {
                        EWSMailbox mailbox = new EWSMailbox(user, mEnvironment);
                        mMailboxesToExport.Add(mailbox);
                    }
                }
                else if (ObjectToExport is AddressList addressList)
                {
                    b.WriteLine("Exporting address list '{0}'", addressList.DisplayOrCommonName);

                    SetProgressCurrentOperation();
                    // Address lists can hold more than users, so the capacity here is only an
                    // upper bound.
                    List<ADObjectBase> members = addressList.GetMembers(filterConfiguration, includeChildObjects, false);
                    mMailboxesToExport = new List<EWSMailbox>(members.Count);
                    foreach (ADObjectBase obj in members)
                    {
                        // Members that are not users are skipped. For example, an address list of
                        // 12 members that include 2 non-user objects yields 10 mailboxes, and the
                        // progress total becomes 10.
                        if (obj is ADUser user)
                        {
                            EWSMailbox mailbox = new EWSMailbox(user, mEnvironment);
                            mMailboxesToExport.Add(mailbox);
                        }
                    }
                }
                else if (ObjectToExport is Folder publicFolder)
                {
                    b.WriteLine("Exporting Public Folder '{0}'", publicFolder.DisplayName);
                    // The selected folder is always first in the list, so it is exported even when
                    // no children are requested.
                    mPublicFoldersToExport = new List<Folder>();
                    mPublicFoldersToExport.Add(publicFolder);
                    if (includeChildObjects)
                    {
                        SetProgressCurrentOperation();
                        // A missing or unsuccessful child lookup aborts Initialise with an
                        // exception instead of exporting only the parent. The list is left holding
                        // just the parent folder.
                        GetFoldersResult result = mEWSObject.GetChildFolders(publicFolder, FolderUtilities.BuildFindFolderFlags(true, true));
                        if (result != null && result.Result == EWSCallResult.Success)
                        {
                            mPublicFoldersToExport.AddRange(result.Folders);
                        }
                        else
                        {
                            if (result != null)
                            {
                                // The call result's English name is carried in the exception
                                // message.
                                string r = result.Result.ToEnglishName();
                                throw new ApplicationException("Failed to determine the child Public Folders to export: " + r);
                            }
                            else
                            {
                                throw new NullReferenceException("Failed to determine the child Public Folders to export");
                            }
                        }
                    }
                }
                else
                {
                    // Also reached when ObjectToExport is null, because every type test above
                    // fails for null.
                    throw new ApplicationException("Unsupported object type for export");
                }

                // Initialise the progress record
                int total = TotalObjectsToExport;
                // Counts only mailboxes or only folders, since just one list is filled.
                // SetProgressCurrentOperation compares this total with zero to decide whether
                // discovery is still under way.
                mProgress.SetTotalObjects(total);
            }
        }

        /// <summary>
        /// Exports generic xml containing mailboxes, Office 365 groups, or Public Folders.
        /// </summary>
        /// <param name="fileName">File in which to save the XML.</param>
        /// <param name="threadCount">Number of threads to use.</param>
        /// <param name="calledFromBackgroundWorker"></param>
        /// <returns></returns>
        public bool ExportToXml(string fileName, ushort threadCount, bool calledFromBackgroundWorker)
        {
            // Returns true only when the export ran to the end without cancellation. An exception
            // from preparation or writing still propagates, after the false return value has been
            // recorded in the audit block.
            bool exported = false;
            ExportOperation op = new ExportOperation("ExportManager.ExportToXml");
            using (AuditedBlock b = new AuditedBlock(op))
            {
                // PrepareForExport deletes any existing output file and clears results and
                // counters, so results from an earlier export on this instance are lost.
                try
                {
                    // Prepare for export
                    PrepareForExport(fileName);

                    // Tell the progress the process has started
                    mProgress.ProcessStarted();

                    // Trace that we are exporting
                    b.WriteLine("Exporting {0:#,##0} object(s) to XML file '{1}'...", TotalObjectsToExport, fileName);

                    /// Single thread export if number of threads is
                    /// - In the background worker thread then either 0 or 1
                    /// - In the foreground thread then 0
                    bool singleThread = false;
                    // A background caller treats one thread as single-threaded, while a foreground
                    // caller does so only for zero. For example, threadCount 1 from a background
                    // worker loops inline, but threadCount 1 from the foreground still goes
                    // through a ThreadManager with one worker.
                    if (calledFromBackgroundWorker)
                    {
                        singleThread = threadCount <= 1;
                    }
                    else
                    {
                        singleThread = threadCount == 0;
                    }

                    // One writer is shared by all workers. Every per-object write below locks on
                    // it, so each Mailbox or PublicFolder element is written whole and output from
                    // different threads cannot interleave inside it.
                    using (XmlWriter writer = XmlSerialisationUtilities.GetXmlWriter(fileName, Encoding.Unicode))
                    {
                        // Write the document and root element
                        writer.WriteStartDocument();
                        // Time and date come from the local clock and appear only in the leading
                        // XML comment, not in any element.
                        String exportedAtTime = DateTime.Now.FormatInEnglish("HH:mm");
                        String exportedAtDate = DateTime.Now.FormatInEnglish("dd MMM yyyy");
                        String exportComment = String.Format("Export generated at {0} on {1}", exportedAtTime, exportedAtDate);
                        writer.WriteComment(exportComment);
                        writer.WriteStartElement("Export");
                        // Under the root, the child list is Mailboxes or PublicFolders depending
                        // on which list Initialise filled. If neither list is set, only an empty
                        // root element is written.
                        writer.WriteAttributeString("Version", "2.0");

                        if (mMailboxesToExport != null)
                        {
                            writer.WriteStartElement("Mailboxes");
                            if (singleThread)
                            {
                                foreach (EWSMailbox mailbox in mMailboxesToExport)
                                {
                                    ExportManager.ExportResult result = ExportMailbox(writer, mailbox);
                                    RecordResult(result);
                                    // Cancellation is polled after each object, so the current
                                    // object is finished and recorded before the loop stops. The
                                    // closing elements are still written afterwards, which leaves
                                    // a well-formed but partial file.
                                    if (CheckForCancellation())
                                    {
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                // The handlers record their own results and always return null,
                                // which is why null results are disregarded. Workers run at the
                                // lowest thread priority.
                                ThreadManager manager = new ThreadManager(b);
                                manager.DisregardNullResults = true;
                                manager.UseLowestThreadPriority = true;

                                foreach (EWSMailbox mailbox in mMailboxesToExport)
                                {
                                    ExportManager.ExportMailboxArgs args = new ExportManager.ExportMailboxArgs(writer, mailbox);
                                    manager.AddToInputQueue(args);
                                }

                                // The whole input queue is filled before Start. The closing
                                // element is written only after WaitToComplete returns.
                                manager.Start(ExportMailboxHandler, threadCount, "export the mailboxes");
                                manager.WaitToComplete();
                            }
                            writer.WriteEndElement();
                        }
                        else if (mPublicFoldersToExport != null)
                        {
                            writer.WriteStartElement("PublicFolders");

                            if (singleThread)
                            {
                                foreach (Independentsoft.Exchange.Folder publicFolder in mPublicFoldersToExport)
                                {
                                    ExportManager.ExportResult result = ExportPublicFolder(writer, publicFolder);
                                    RecordResult(result);
                                    if (CheckForCancellation())
                                    {
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                ThreadManager manager = new ThreadManager(b);
                                manager.DisregardNullResults = true;
                                manager.UseLowestThreadPriority = true;

                                foreach (Independentsoft.Exchange.Folder publicFolder in mPublicFoldersToExport)
                                {
                                    ExportManager.ExportPublicFolderArgs args = new ExportManager.ExportPublicFolderArgs(writer, publicFolder);
                                    manager.AddToInputQueue(args);
                                }

                                manager.Start(ExportPublicFolderHandler, threadCount, "export the Public Folders");
                                manager.WaitToComplete();
                            }

                            writer.WriteEndElement();
                        }

                        writer.WriteEndElement();
                        writer.WriteEndDocument();
                    }

                    // A cancelled run leaves the partial file on disk but returns false and does
                    // not mark the progress as finished.
                    if (!WasCancelled)
                    {
                        mProgress.ProcessFinished();
                        exported = true;
                    }
                }
                finally
                {
                    b.SetReturnValue(exported);
                }
            }

            return exported;
        }

        /// <summary>
        /// Exports the mailbox.
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="mailbox"></param>
        /// <returns></returns>
        private ExportManager.ExportResult ExportMailbox(XmlWriter writer, EWSMailbox mailbox)
        {
            // Builds one Mailbox element from the mailbox's folder list and delegate settings, and
            // returns an ExportResult describing the outcome. Any exception raised inside the try
            // becomes a result that carries the exception instead of propagating.
            ExportManager.ExportResult result = null;

            ExportOperation op = new ExportOperation("ExportManager.ExportMailbox");
            using (AuditedBlock b = new AuditedBlock(op))
            {
                // Trace that we are exporting this mailbox
                b.WriteLine("Exporting mailbox '{0}'...", mailbox.DirectoryUser.DisplayName);

                try
                {
                    // Flag to continue processing
                    bool shouldContinueProcessing = true;

                    // Folders
                    GetFoldersResult foldersResult = null;
                    List<Folder> mailboxFolders = null;
                    // The flag is always true at this point. It only gates the delegate step
                    // below, and the cancellation check skips all remote calls once a cancel has
                    // been seen.
                    if (shouldContinueProcessing && !WasCancelled)
                    {
                        // Each found folder is reloaded with its permissions. ReloadFolders
                        // returns null if cancellation is seen part way through, and that later
                        // produces a Cancelled result.
                        foldersResult = mailbox.GetFolders(FolderUtilities.BuildFindFolderFlags(true, false));
                        if (foldersResult == null)
                        {
                            throw new NullReferenceException("The FolderUtilities.GetFolders() method returned null");
                        }

                        // Only NoEWSServersFound and ImpersonationError skip the delegate lookup.
                        // Any other failure leaves the folders null but still fetches the
                        // delegates, so the exceptions from both calls end up in the failure
                        // result.
                        switch (foldersResult.Result)
                        {
                            case EWSCallResult.Success:
                                mailboxFolders = ReloadFolders(foldersResult);
                                break;

                            case EWSCallResult.NoEWSServersFound:
                            case EWSCallResult.ImpersonationError:
                                shouldContinueProcessing = false;
                                break;
                        }
                    }

                    // Delegates
                    GetDelegatesResult delegatesResult = null;
                    DelegateSettings delegates = null;
                    if (shouldContinueProcessing && !WasCancelled)
                    {
                        delegatesResult = mailbox.GetDelegates();
                        if (delegatesResult == null)
                        {
                            throw new NullReferenceException("The EWSMailbox.GetDelegates() method returned null");
                        }

                        switch (delegatesResult.Result)
                        {
                            case EWSCallResult.Success:
                                delegates = new DelegateSettings(delegatesResult);
                                break;

                            case EWSCallResult.NoEWSServersFound:
                            case EWSCallResult.ImpersonationError:
                                shouldContinueProcessing = false;
                                break;
                        }
                    }

                    // Only write the mailbox if we can complete without cancellation
                    if (mailboxFolders != null && delegates != null)
                    {
                        // The element is written only when both parts loaded. For example, folders
                        // that load while delegates return ImpersonationError produce no element
                        // and an ImpersonationError result. The whole mailbox is written under one
                        // lock so that no other worker's output lands inside it.
                        lock (writer)
                        {
                            writer.WriteStartElement("Mailbox");
                            MailboxBasicDetails basicDetails = new MailboxBasicDetails(mailbox);
                            basicDetails.Write(writer);
                            writer.WriteStartElement("Folders");
                            foreach (Folder folder in mailboxFolders)
                            {
                                // Unknown is passed because only Public Folders carry a source.
                                // The full folder list lets each folder's path be resolved against
                                // its siblings.
                                ExportFolder(writer, folder, mailbox, EWSSettingsType.Unknown, mailboxFolders);
                            }
                            writer.WriteEndElement();
                            delegates.Serialise(writer, "Delegates");
                            writer.WriteEndElement();
                        }

                        result = new ExportManager.ExportResult(mailbox, EWSCallResult.Success);
                    }
                    else if (WasCancelled)
                    {
                        // Checked only after the success case, so a mailbox that finished loading
                        // is still written even if cancellation arrived in the meantime.
                        result = new ExportManager.ExportResult(mailbox, EWSCallResult.Cancelled);
                    }
                    else
                    {
                        // Neither cancelled nor complete: the failure result merges the folder and
                        // delegate call results, whichever of them were made.
                        result = new ExportManager.ExportResult(mailbox, foldersResult, delegatesResult);
                    }
                }
                catch (Exception e)
                {
                    // The exception is logged against this operation before being folded into the
                    // returned result.
                    ApplicationLog.WriteFrameworkException(e, op);

                    // Create a result with the exception
                    result = new ExportManager.ExportResult(mailbox, e);
                }
                finally
                {
                    // Guarantees that the caller and RecordResult always receive a non-null
                    // result, which then counts as Failure.
                    if (result == null)
                    {
                        result = new ExportManager.ExportResult(mailbox, EWSCallResult.Failure);
                    }

                    // The outcome is written into this mailbox's audit block before the block
                    // closes.
                    result.RecordInAuditedBlock(b);
                }
            }

            return result;
        }

        /// <summary>
        /// Exports the Public Folder.
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="folder"></param>
        /// <returns></returns>
        private ExportManager.ExportResult ExportPublicFolder(XmlWriter writer, Folder folder)
        {
            // Reloads the folder with its permissions and writes one PublicFolder element. The
            // returned result refers to the folder that was passed in, not to the reloaded copy.
            ExportManager.ExportResult result = null;

            ExportOperation op = new ExportOperation("ExportManager.ExportFolder");
            using (AuditedBlock b = new AuditedBlock(op))
            {
                // Trace that we are exporting this Public Folder
                b.WriteLine("Exporting Public Folder '{0}'...", folder.DisplayName);

                try
                {
                    // Determine the settings type of the EWS server being connected to
                    EWSSettingsType settingsType = EWSSettingsType.Unknown;
                    // Throws if the reload returns nothing; the catch below turns that into an
                    // ExceptionThrown result. A successful reload increments the folders-read
                    // counter.
                    Folder folderWithPermissions = ReloadFolder(mEWSObject, folder);
                    // Read after the reload. When no server is returned, the type stays Unknown
                    // and ExportFolder omits the Source attribute.
                    EWSServer lastUsedServer = mEWSObject.GetLastUsedServer();
                    if (lastUsedServer != null)
                    {
                        settingsType = lastUsedServer.SourceType;
                    }

                    lock (writer)
                    {
                        // The whole Public Folder list is passed so that DeterminePath can consult
                        // the other exported folders.
                        ExportFolder(writer, folderWithPermissions, null, settingsType, mPublicFoldersToExport);
                    }
                    // The result is Success only if the element was written without an exception.
                    result = new ExportManager.ExportResult(folder, EWSCallResult.Success);
                }
                catch (Exception e)
                {
                    ApplicationLog.WriteFrameworkException(e, op);

                    // Create a result with the exception
                    result = new ExportManager.ExportResult(folder, e);
                }
                finally
                {
                    if (result == null)
                    {
                        result = new ExportManager.ExportResult(folder, EWSCallResult.Failure);
                    }

                    result.RecordInAuditedBlock(b);
                }
            }

            return result;
        }

        /// <summary>
        /// Exports the folder.
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="folder"></param>
        /// <param name="mailbox"></param>
        /// <param name="publicFolderSource"></param>
        /// <param name="folders"></param>
        private void ExportFolder(XmlWriter writer, Folder folder, EWSMailbox mailbox, EWSSettingsType publicFolderSource, List<Folder> folders)
        {
            // Mailbox or Public Folder
            if (mailbox != null)
            {
                // Mailbox folders and Public Folders use different element names. A Public Folder
                // gets a Source attribute only when its server type is known.
                writer.WriteStartElement("Folder");
            }
            else
            {
                writer.WriteStartElement("PublicFolder");
                if (publicFolderSource != EWSSettingsType.Unknown)
                {
                    writer.WriteAttributeString("Source", publicFolderSource);
                }
            }
            // The end element is written in finally, so the nesting stays balanced even if a value
            // throws. The exception still reaches the caller's catch, and in that case the written
            // counter is not incremented.
            try
            {
                writer.WriteElementString("DisplayName", folder.DisplayName);
                writer.WriteElementString("Id", folder.FolderId.Id);
                // A blank class is omitted rather than written as an empty element; the same
                // applies to the path below.
                if (!string.IsNullOrWhiteSpace(folder.FolderClass))
                {
                    writer.WriteElementString("Class", folder.FolderClass);
                }

                // Determine the default folder type
                DefaultFolder defaultFolderType = (mailbox != null) ? mailbox.DetermineDefaultFolderType(folder, null) : DefaultFolder.None;
                // Default folder types are determined only for mailbox folders. Public Folders
                // always get None, so this element never appears for them.
                if (defaultFolderType != DefaultFolder.None)
                {
                    string type = defaultFolderType.ToEnglishName();
                    writer.WriteElementString("DefaultFolderType", type);
                }

                // Determine the path
                string path = folder.DeterminePath(folders, mailbox);
                // DeterminePath receives the mailbox, which is null for Public Folders, along with
                // the full folder list.
                if (!string.IsNullOrWhiteSpace(path))
                {
                    writer.WriteElementString("Path", path);
                }

                // Permissions
                SerialisablePermissionCollection permissions = folder.BuildPermissionsCollection();
                // The permissions are built from the folder as passed in. Callers pass folders
                // reloaded with permissions.
                permissions.Serialise(writer, "Permissions", true);
            }
            finally
            {
                writer.WriteEndElement();
            }

            // Tell the progress class that the folder has been recorded
            lock (mProgressTrackingLock)
            {
                // Counted only after the element completes. Progress messages report this counter.
                ++TotalFoldersWritten;
            }
        }

        /// <summary>
        /// Exports to CSV file.
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="threadCount"></param>
        /// <param name="calledFromBackgroundWorker"></param>
        /// <returns></returns>
        public bool ExportToCsv(string fileName, ushort threadCount, bool calledFromBackgroundWorker)
        {
            // Follows the same flow as ExportToXml, but creates a CSV writer suited to the list
            // type. Unlike the XML export, it throws when neither list is set, and it does so
            // after any existing file has already been deleted.
            bool exported = false;
            ExportOperation op = new ExportOperation("ExportManager.ExportToCsv");
            using (AuditedBlock b = new AuditedBlock(op))
            {
                try
                {
                    // Prepare for export
                    PrepareForExport(fileName);

                    // Tell the progress the process has started
                    mProgress.ProcessStarted();

                    // Trace that we are exporting
                    b.WriteLine("Exporting {0:#,##0} object(s) to CSV file '{1}'...", TotalObjectsToExport, fileName);

                    /// Single thread export if number of threads is
                    /// - In the background worker thread then either 0 or 1
                    /// - In the foreground thread then 0
                    bool singleThread = false;
                    // Same rule as the XML export: one thread counts as single-threaded only for a
                    // background caller.
                    if (calledFromBackgroundWorker)
                    {
                        singleThread = threadCount <= 1;
                    }
                    else
                    {
                        singleThread = threadCount == 0;
                    }

                    if (mMailboxesToExport != null)
                    {
                        // Flags false and false select the mailbox column set without the extra
                        // fields.
                        using (CsvWriter writer = GetCsvWriter(fileName, false, false))
                        {
                            if (singleThread)
                            {
                                foreach (EWSMailbox mailbox in mMailboxesToExport)
                                {
                                    ExportManager.ExportResult result = ExportMailbox(writer, mailbox);
                                    RecordResult(result);
                                    if (CheckForCancellation())
                                    {
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                ThreadManager manager = new ThreadManager(b);
                                manager.DisregardNullResults = true;
                                manager.UseLowestThreadPriority = true;

                                foreach (EWSMailbox mailbox in mMailboxesToExport)
                                {
                                    ExportManager.ExportMailboxArgs args = new ExportManager.ExportMailboxArgs(writer, mailbox);
                                    manager.AddToInputQueue(args);
                                }

                                manager.Start(ExportMailboxHandler, threadCount, "export the mailboxes");
                                manager.WaitToComplete();
                            }
                        }
                    }
                    else if (mPublicFoldersToExport != null)
                    {
                        // True selects the Public Folder column set.
                        using (CsvWriter writer = GetCsvWriter(fileName, true, false))
                        {
                            if (singleThread)
                            {
                                foreach (Folder publicFolder in mPublicFoldersToExport)
                                {
                                    ExportManager.ExportResult result = ExportPublicFolder(writer, publicFolder);
                                    RecordResult(result);
                                    if (CheckForCancellation())
                                    {
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                ThreadManager manager = new ThreadManager(b);
                                manager.DisregardNullResults = true;
                                manager.UseLowestThreadPriority = true;

                                foreach (Folder publicFolder in mPublicFoldersToExport)
                                {
                                    ExportManager.ExportPublicFolderArgs args = new ExportManager.ExportPublicFolderArgs(writer, publicFolder);
                                    manager.AddToInputQueue(args);
                                }

                                manager.Start(ExportPublicFolderHandler, threadCount, "export the Public Folders");
                                manager.WaitToComplete();
                            }
                        }
                    }
                    else
                    {
                        // Reached only when no list is set; a successful Initialise always fills
                        // one.
                        throw new ApplicationException("The export has not been initialised");
                    }

                    // As with XML, a cancelled run returns false and leaves the progress
                    // unfinished.
                    if (!WasCancelled)
                    {
                        mProgress.ProcessFinished();
                        exported = true;
                    }
                }
                finally
                {
                    b.SetReturnValue(exported);
                }
            }

            return exported;
        }

        /// <summary>
        /// Creates a CSV writer for export.
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="exportingPublicFolders"></param>
        /// <param name="includeAllFields"></param>
        /// <returns></returns>
        private static CsvWriter GetCsvWriter(string fileName, bool exportingPublicFolders, bool includeAllFields)
        {
            // Every field is quoted. The column set depends on whether Public Folders are exported
            // and whether all fields are included.
            return new CsvWriter(fileName).WithQuoteAll(true).AddExportFields(exportingPublicFolders, includeAllFields);
        }

        /// <summary>
        /// Creates a CSV writer for files containing export references.
        /// </summary>
        /// <returns></returns>
        internal static CsvWriter GetReferenceCsvWriter()
        {
            // Unlike GetCsvWriter, it takes no file name, uses the non-streamed writer, does not
            // switch on quoting for every field, and always asks for the mailbox column set with
            // all fields.
            return CsvWriter.GetNonStreamedWriter().AddExportFields(false, true);
        }

        /// <summary>
        /// Exports the mailbox.
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="mailbox"></param>
        /// <returns></returns>
        private ExportManager.ExportResult ExportMailbox(CsvWriter writer, EWSMailbox mailbox)
        {
            // Loads folders and delegates exactly as the XML overload does, but writes flat rows:
            // one per folder permission entry and one per delegate.
            ExportManager.ExportResult result = null;

            ExportOperation op = new ExportOperation("ExportManager.ExportMailbox");
            using (AuditedBlock b = new AuditedBlock(op))
            {
                // Trace that we are exporting this mailbox
                b.WriteLine("Exporting mailbox '{0}'...", mailbox.DirectoryUser.DisplayName);

                try
                {
                    // Flag to continue processing
                    bool shouldContinueProcessing = true;

                    // Folders
                    GetFoldersResult foldersResult = null;
                    List<Folder> mailboxFolders = null;
                    if (shouldContinueProcessing && !WasCancelled)
                    {
                        // The same stop rules apply: only NoEWSServersFound and ImpersonationError
                        // skip the delegate lookup.
                        foldersResult = mailbox.GetFolders(FolderUtilities.BuildFindFolderFlags(true, false));
                        if (foldersResult == null)
                        {
                            throw new NullReferenceException("The FolderUtilities.GetFolders() method returned null");
                        }

                        switch (foldersResult.Result)
                        {
                            case EWSCallResult.Success:
                                mailboxFolders = ReloadFolders(foldersResult);
                                break;

                            case EWSCallResult.NoEWSServersFound:
                            case EWSCallResult.ImpersonationError:
                                shouldContinueProcessing = false;
                                break;
                        }
                    }

                    // Delegates
                    GetDelegatesResult delegatesResult = null;
                    DelegateSettings delegates = null;
                    if (shouldContinueProcessing && !WasCancelled)
                    {
                        delegatesResult = mailbox.GetDelegates();
                        if (delegatesResult == null)
                        {
                            throw new NullReferenceException("The EWSMailbox.GetDelegates() method returned null");
                        }

                        switch (delegatesResult.Result)
                        {
                            case EWSCallResult.Success:
                                delegates = new DelegateSettings(delegatesResult);
                                break;

                            case EWSCallResult.NoEWSServersFound:
                            case EWSCallResult.ImpersonationError:
                                shouldContinueProcessing = false;
                                break;
                        }
                    }

                    // Only write the mailbox if we can complete without cancellation
                    if (mailboxFolders != null && delegates != null)
                    {
                        // Built once for the delegate rows. ExportFolder builds its own copy for
                        // every permission row it writes.
                        MailboxBasicDetails basicDetails = new MailboxBasicDetails(mailbox);
                        lock (writer)
                        {
                            foreach (Folder folder in mailboxFolders)
                            {
                                ExportFolder(writer, folder, mailbox, EWSSettingsType.Unknown, mailboxFolders);
                            }
                            // All of one mailbox's folder and delegate rows are written under a
                            // single writer lock, so they stay contiguous in the file.
                            // DeliverMeetingRequests is a mailbox-wide setting and is repeated on
                            // every delegate row.
                            foreach (DelegateUser user in delegates.Delegates)
                            {
                                ExportDelegate(writer, basicDetails, user, delegates.DeliverMeetingRequests);
                            }
                        }

                        // Success is reported even for a mailbox with no permission entries and no
                        // delegates, which adds no rows to the file.
                        result = new ExportManager.ExportResult(mailbox, EWSCallResult.Success);
                    }
                    else if (WasCancelled)
                    {
                        result = new ExportManager.ExportResult(mailbox, EWSCallResult.Cancelled);
                    }
                    else
                    {
                        // The exceptions and impersonation errors from both calls decide which
                        // failure result is recorded.
                        result = new ExportManager.ExportResult(mailbox, foldersResult, delegatesResult);
                    }
                }
                catch (Exception e)
                {
                    ApplicationLog.WriteFrameworkException(e, op);

                    // Create a result with the exception
                    result = new ExportManager.ExportResult(mailbox, e);
                }
                finally
                {
                    if (result == null)
                    {
                        result = new ExportManager.ExportResult(mailbox, EWSCallResult.Failure);
                    }

                    result.RecordInAuditedBlock(b);
                }
            }

            return result;
        }

        /// <summary>
        /// Exports the Public Folder.
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="folder"></param>
        /// <returns></returns>
        private ExportManager.ExportResult ExportPublicFolder(CsvWriter writer, Folder folder)
        {
            // Mirrors the XML overload, but writes the reloaded folder's permission rows instead
            // of an element.
            ExportManager.ExportResult result = null;

            ExportOperation op = new ExportOperation("ExportManager.ExportFolder");
            using (AuditedBlock b = new AuditedBlock(op))
            {
                // Trace that we are exporting this Public Folder
                b.WriteLine("Exporting Public Folder '{0}'...", folder.DisplayName);

                try
                {
                    // Determine the settings type of the EWS server being connected to
                    EWSSettingsType settingsType = EWSSettingsType.Unknown;
                    // The reload supplies the permissions; the original folder is what the result
                    // records.
                    var folderWithPermissions = ReloadFolder(mEWSObject, folder);
                    EWSServer lastUsedServer = mEWSObject.GetLastUsedServer();
                    if (lastUsedServer != null)
                    {
                        settingsType = lastUsedServer.SourceType;
                    }

                    lock (writer)
                    {
                        // The Public Folder list is passed so that paths can be determined against
                        // the other exported folders.
                        ExportFolder(writer, folderWithPermissions, null, settingsType, mPublicFoldersToExport);
                    }

                    result = new ExportManager.ExportResult(folder, EWSCallResult.Success);
                }
                catch (Exception e)
                {
                    ApplicationLog.WriteFrameworkException(e, op);

                    // Create a result with the exception
                    result = new ExportManager.ExportResult(folder, e);
                }
                finally
                {
                    if (result == null)
                    {
                        result = new ExportManager.ExportResult(folder, EWSCallResult.Failure);
                    }

                    result.RecordInAuditedBlock(b);
                }
            }

            return result;
        }

        /// <summary>
        /// Exports the folder.
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="folder"></param>
        /// <param name="mailbox"></param>
        /// <param name="publicFolderSource"></param>
        /// <param name="folders"></param>
        private void ExportFolder(CsvWriter writer, Folder folder, EWSMailbox mailbox, EWSSettingsType publicFolderSource, List<Folder> folders)
        {
            // Writes one record per permission entry, each repeating the mailbox or source columns
            // and the folder columns. A folder with three entries yields three rows that differ
            // only in their permission fields. A folder with no entries writes no rows but still
            // counts as written.
            SerialisablePermissionCollection permissions = folder.BuildPermissionsCollection();
            foreach (SerialisablePermission p in permissions)
            {
                // FinishRecord is in finally so that a started record is always closed, even when
                // a field throws. The exception then leaves the loop and skips the written
                // counter.
                writer.StartRecord();
                try
                {
                    // Mailbox or Public Folder
                    if (mailbox != null)
                    {
                        // Mailbox identity columns are recomputed for each row, so every
                        // permission row is self-contained.
                        MailboxBasicDetails basicDetails = new MailboxBasicDetails(mailbox);
                        basicDetails.Write(writer);
                    }
                    else
                    {
                        // Unknown, or any other server type, leaves the PublicFolderSource column
                        // unset.
                        if (publicFolderSource == EWSSettingsType.OnPremises)
                        {
                            writer.SetFieldValue("PublicFolderSource", "On-Premises");
                        }
                        else if (publicFolderSource == EWSSettingsType.Office365)
                        {
                            writer.SetFieldValue("PublicFolderSource", "Office 365");
                        }
                        else if (publicFolderSource == EWSSettingsType.Hosted)
                        {
                            writer.SetFieldValue("PublicFolderSource", "Hosted Exchange");
                        }
                    }
                    // Folder columns are the same for every row of this folder. The class, default
                    // type and path are set only when they have a value.
                    writer.SetFieldValue("FolderDisplayName", folder.DisplayName);
                    writer.SetFieldValue("FolderId", folder.FolderId.Id);
                    if (!string.IsNullOrWhiteSpace(folder.FolderClass))
                    {
                        writer.SetFieldValue("FolderClass", folder.FolderClass);
                    }

                    // Determine the default folder type
                    DefaultFolder defaultFolderType = (mailbox != null) ? mailbox.DetermineDefaultFolderType(folder, null) : DefaultFolder.None;
                    if (defaultFolderType != DefaultFolder.None)
                    {
                        string type = defaultFolderType.ToEnglishName();
                        writer.SetFieldValue("FolderDefaultType", type);
                    }

                    // Determine the path
                    string path = folder.DeterminePath(folders, mailbox);
                    if (!string.IsNullOrWhiteSpace(path))
                    {
                        writer.SetFieldValue("FolderPath", path);
                    }

                    // The permission entry fills its own columns last, after the shared columns
                    // have been set.
                    p.Export(writer);
                }
                finally
                {
                    writer.FinishRecord();
                }
            }

            // Tell the progress class that the folder has been recorded
            lock (mProgressTrackingLock)
            {
                ++TotalFoldersWritten;
            }
        }

        /// <summary>
        /// Exports the delegate.
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="mailbox"></param>
        /// <param name="delegateUser"></param>
        /// <param name="requests"></param>
        private static void ExportDelegate(CsvWriter writer, MailboxBasicDetails mailbox, DelegateUser delegateUser, DeliverMeetingRequests requests)
        {
            // Delegate rows share the mailbox columns with folder rows and carry the delegate's
            // identity and settings in dedicated columns.
            writer.StartRecord();
            try
            {
                mailbox.Write(writer);
                delegateUser.UserId.Write(writer);
                // A fixed marker takes the place of a folder identifier, so delegate rows can be
                // told apart from folder permission rows.
                writer.SetFieldValue("FolderId", "<Delegate>");
                // Each of the six folder permission levels is turned into text by the same
                // DelegateSettings helper.
                writer.SetFieldValue("DelegateCalendarFolderPermissionLevel", DelegateSettings.SerialiseFolderLevel(delegateUser.CalendarFolderPermissionLevel));
                writer.SetFieldValue("DelegateContactsFolderPermissionLevel", DelegateSettings.SerialiseFolderLevel(delegateUser.ContactsFolderPermissionLevel));
                writer.SetFieldValue("DelegateInboxFolderPermissionLevel", DelegateSettings.SerialiseFolderLevel(delegateUser.InboxFolderPermissionLevel));
                writer.SetFieldValue("DelegateJournalFolderPermissionLevel", DelegateSettings.SerialiseFolderLevel(delegateUser.JournalFolderPermissionLevel));
                writer.SetFieldValue("DelegateNotesFolderPermissionLevel", DelegateSettings.SerialiseFolderLevel(delegateUser.NotesFolderPermissionLevel));
                writer.SetFieldValue("DelegateTasksFolderPermissionLevel", DelegateSettings.SerialiseFolderLevel(delegateUser.TasksFolderPermissionLevel));
                writer.SetFieldValue("DelegateViewPrivateItems", delegateUser.ViewPrivateItems);
                writer.SetFieldValue("DelegateReceiveCopiesOfMeetingMessages", delegateUser.ReceiveCopiesOfMeetingMessages);
                // The mailbox-wide meeting request setting passed in by the caller, repeated on
                // each delegate row.
                writer.SetFieldValue("DelegateDeliverMeetingRequests", DelegateSettings.SerialiseDeliverMeetingRequests(requests));
            }
            finally
            {
                writer.FinishRecord();
            }
        }

        /// <summary>
        /// Prepares for an export operation.
        /// </summary>
        /// <param name="fileName"></param>
        private void PrepareForExport(string fileName)
        {
            // Delete the export file if it already exists
            FileInfo exportFile = new FileInfo(fileName);
            // An existing file is deleted; otherwise the parent directory is created if it is
            // missing. Only one branch is needed, because an existing file implies that its
            // directory exists.
            if (exportFile.Exists)
            {
                FileUtilities.DeleteFile(fileName, true, null);
            }
            else if (!exportFile.Directory.Exists)
            {
                // Create the directory if it does not exist
                exportFile.Directory.Create();
            }

            // The results list is kept rather than replaced, so references obtained from Results
            // see the new export's entries.
            if (mExportResults == null)
            {
                // First time exporting
                mExportResults = new List<ExportManager.ExportResult>();
            }
            else
            {
                // Subsequent export - clear the previous results
                mExportResults.Clear();
            }
            // The counters and the cancellation flag are reset so that a repeated export on this
            // instance starts from zero. The progress tracker itself is not reset here.
            SuccessfullyExportedObjects = 0;
            TotalFoldersRead = 0;
            TotalFoldersWritten = 0;
            WasCancelled = false;
        }

        /// <summary>
        /// Reloads the folders.
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        private List<Folder> ReloadFolders(GetFoldersResult result)
        {
            // Accepts only a successful result. The folders are reloaded through the EWS object
            // that produced the result.
            Guard.NotNull(nameof(result), result);

            // A failed result is a caller error, so it is rejected with an argument exception
            // instead of producing an empty list.
            if (result.Result != EWSCallResult.Success)
            {
                throw new ArgumentException($"The {nameof(GetFoldersResult)}.Result property is not {nameof(EWSCallResult)}.{nameof(EWSCallResult.Success)}", nameof(result));
            }
            // GetAllFolders expands the result into the flat list that is reloaded one folder at a
            // time below.
            List<Folder> folders = result.GetAllFolders();

            return ReloadFolders(result.Object, folders);
        }

        /// <summary>
        /// Returns the reloaded folders in the same order as basis, or null when cancellation is
        /// detected after any folder. For example, with ten folders and a cancel requested while
        /// the third loads, the check after the third returns true and the caller receives null,
        /// not three folders.
        /// </summary>
        private List<Folder> ReloadFolders(IEWSObject obj, IList<Folder> basis)
        {
            Guard.NotNull(nameof(obj), obj);
            Guard.NotNull(nameof(basis), basis);

            List<Folder> collection = new List<Folder>(basis.Count);
            foreach (Folder basisFolder in basis)
            {
                Folder folder = ReloadFolder(obj, basisFolder);
                collection.Add(folder);
                // Reloaded folders are already counted as read before the list is discarded, so
                // the read counter can exceed the folders written.
                if (CheckForCancellation())
                {
                    collection.Clear();
                    collection = null;
                    break;
                }
            }

            return collection;
        }

        /// <summary>
        /// Throws rather than returning null, so callers get either a folder carrying permissions
        /// or an exception.
        /// </summary>
        private Folder ReloadFolder(IEWSObject obj, Folder basis)
        {
            Guard.NotNull(nameof(obj), obj);
            Guard.NotNull(nameof(basis), basis);

            Folder folder = obj.GetFolderWithPermissions(basis);
            if (folder != null)
            {
                // Workers reload folders concurrently, so the counter increment needs the shared
                // lock.
                lock (mProgressTrackingLock)
                {
                    ++TotalFoldersRead;
                }
                return folder;
            }
            else
            {
                throw new ApplicationException("Failed to loaded folder '" + basis.DisplayName + "' using EWS object '" + obj.DisplayName + "'");
            }
        }

        /// <summary>
        /// Export thread handler for a mailbox.
        /// </summary>
        /// <param name="manager"></param>
        /// <param name="input"></param>
        /// <returns></returns>
        private Object ExportMailboxHandler(ThreadManager manager, Object input)
        {
            // Runs on a ThreadManager worker. The writer's type chooses the overload, and a writer
            // of any other type produces no result, so nothing is recorded.
            if (input is ExportManager.ExportMailboxArgs emArgs)
            {
                ExportManager.ExportResult result = null;
                if (emArgs.Writer is XmlWriter xmlWriter)
                {
                    result = ExportMailbox(xmlWriter, emArgs.Mailbox);
                }
                else if (emArgs.Writer is CsvWriter csvWriter)
                {
                    result = ExportMailbox(csvWriter, emArgs.Mailbox);
                }
                if (result != null)
                {
                    RecordResult(result);
                }
                // Each worker polls cancellation after its own object and, when asked, tells the
                // manager to cancel.
                if (CheckForCancellation())
                {
                    manager.Cancel();
                }
            }
            // Always null; the result has already been recorded directly.
            return null;
        }

        /// <summary>
        /// Export thread handler for a Public Folder.
        /// </summary>
        /// <param name="manager"></param>
        /// <param name="input"></param>
        /// <returns></returns>
        private Object ExportPublicFolderHandler(ThreadManager manager, Object input)
        {
            // Same pattern as ExportMailboxHandler, for Public Folders.
            if (input is ExportManager.ExportPublicFolderArgs epfArgs)
            {
                ExportManager.ExportResult result = null;
                if (epfArgs.Writer is XmlWriter xmlWriter)
                {
                    result = ExportPublicFolder(xmlWriter, epfArgs.Folder);
                }
                else if (epfArgs.Writer is CsvWriter csvWriter)
                {
                    result = ExportPublicFolder(csvWriter, epfArgs.Folder);
                }
                if (result != null)
                {
                    RecordResult(result);
                }
                if (CheckForCancellation())
                {
                    manager.Cancel();
                }
            }
            return null;
        }

        /// <summary>
        /// Records the result.
        /// </summary>
        /// <param name="result"></param>
        private void RecordResult(ExportManager.ExportResult result)
        {
            // Successes are counted, and they are added to Results only when successes are not
            // excluded. Every non-null failure, including Cancelled, is always added. With
            // exclusion on, two successes and one ImpersonationError leave
            // SuccessfullyExportedObjects at 2 and Results holding one entry.
            bool successfullyExported = (result != null) && (result.Result == EWSCallResult.Success);
            lock (mProgressTrackingLock)
            {
                if (successfullyExported)
                {
                    ++SuccessfullyExportedObjects;
                    if (!ExcludeSuccessfullyExportedObjects)
                    {
                        mExportResults.Add(result);
                    }
                }
                else if (result != null)
                {
                    mExportResults.Add(result);
                }
            }

            // Progress is notified under its own lock, separate from the counter lock. A null
            // result is still notified, as a failure.
            lock (mProgress)
            {
                bool failed = !successfullyExported;
                mProgress.NotifyObjectProcessed(result, true, failed);
            }
        }

        /// <summary>
        /// Sets the current operation message to display in the progress user interface.
        /// </summary>
        public void SetProgressCurrentOperation()
        {
            // Composes the status text from the object type, whether the progress total is known,
            // whether the progress has finished, and the two folder counters. Each message has two
            // lines separated by a line-break tag.
            string current = null;

            // Format the folder count messages
            string foldersRead = null;
            string foldersWritten = null;
            // Zero and one get words; larger counts use grouped digits, so 1234 becomes "1,234
            // folders read".
            if (TotalFoldersRead == 0)
            {
                foldersRead = "No folders read";
            }
            else if (TotalFoldersRead == 1)
            {
                foldersRead = "One folder read";
            }
            else
            {
                foldersRead = string.Format("{0:#,##0} folders read", TotalFoldersRead);
            }
            if (TotalFoldersWritten == 0)
            {
                foldersWritten = "No folders written";
            }
            else if (TotalFoldersWritten == 1)
            {
                foldersWritten = "One folder written";
            }
            else
            {
                foldersWritten = string.Format("{0:#,##0} folders written", TotalFoldersWritten);
            }

            // A single mailbox and a Public Folder share one family of messages. Any type other
            // than the four handled ones leaves the message null.
            if (ObjectToExport is EWSMailbox || ObjectToExport is Independentsoft.Exchange.Folder)
            {
                bool publicFolder = ObjectToExport is Independentsoft.Exchange.Folder;
                string description = publicFolder ? "Public Folder" : "mailbox";

                // For a Public Folder, a zero total means its children are still being looked up
                // in Initialise. A single mailbox never shows this message.
                if (publicFolder && mProgress.TotalObjects == 0)
                {
                    current = "Determining child folders of " + description + " '" + DisplayName + "'...<br>Please wait...";
                }
                else if (!mProgress.HasFinished)
                {
                    current = "Exporting " + description + " '" + DisplayName + "'...<br>" + foldersRead + ", " + foldersWritten + "...";
                }
                else
                {
                    current = "Completed export of " + description + " '" + DisplayName + "'.<br>" + foldersRead + ", " + foldersWritten + ".";
                }
            }
            else if (ObjectToExport is ADGroup || ObjectToExport is AddressList)
            {
                string description = (ObjectToExport is AddressList) ? "address list" : "group";
                // A zero total means Initialise is still expanding members.
                if (mProgress.TotalObjects == 0)
                {
                    current = "Determining members of " + description + " '" + DisplayName + "'...<br>Please wait...";
                }
                else if (!mProgress.HasFinished)
                {
                    // For example, 40 of 250 mailboxes done with 1,234 folders read and 1,200
                    // written reads "40 of 250 mailboxes processed, 1,234 folders read, 1,200
                    // folders written...".
                    current = string.Format("Exporting {0} '{1}'...<br>{2:#,##0} of {3:#,##0} mailboxes processed, {4}, {5}...", description, DisplayName, mProgress.ObjectsCompleted, mProgress.TotalObjects, foldersRead, foldersWritten);
                }
                else
                {
                    current = string.Format("Completed export of {0} '{1}'.<br>{2:#,##0} mailboxes processed, {3}, {4}.", description, DisplayName, mProgress.ObjectsCompleted, foldersRead, foldersWritten);
                }
            }

            // Set even when null, which clears any earlier message.
            mProgress.CurrentOperation = current;
        }

        /// <summary>
        /// Checks to see if the user would like to cancel the export.
        /// </summary>
        /// <returns></returns>
        protected bool CheckForCancellation()
        {
            // Raises ShouldCancel with Cancel initially false; a subscriber requests cancellation
            // by setting it to true. With no subscribers, the answer is always false.
            CancelEventArgs e = new CancelEventArgs(false);
            OnShouldCancel(e);
            // Overwritten on every check, so the flag reflects only the most recent answer.
            WasCancelled = e.Cancel;
            return WasCancelled;
        }

        /// <summary>
        /// Event args for mailbox export.
        /// </summary>
        private class ExportMailboxArgs
        {
            /// <summary>
            /// Queue item pairing the shared writer with one mailbox. The writer is typed as object
            /// so that one handler serves both XML and CSV writers.
            /// </summary>
            internal ExportMailboxArgs(Object writer, EWSMailbox mailbox)
            {
                Writer = writer;
                Mailbox = mailbox;
            }

            /// <summary>
            /// The writer.
            /// </summary>
            public object Writer
            {
                get;
            }

            /// <summary>
            /// The mailbox.
            /// </summary>
            public EWSMailbox Mailbox
            {
                get;
            }
        }

        /// <summary>
        /// Event args for Public Folder export.
        /// </summary>
        private class ExportPublicFolderArgs
        {
            /// <summary>
            /// Queue item pairing the shared writer with one Public Folder, dispatched by writer
            /// type in ExportPublicFolderHandler.
            /// </summary>
            internal ExportPublicFolderArgs(Object writer, Folder folder)
            {
                Writer = writer;
                Folder = folder;
            }

            /// <summary>
            /// The writer.
            /// </summary>
            public object Writer
            {
                get;
            }

            /// <summary>
            /// The folder.
            /// </summary>
            public Folder Folder
            {
                get;
            }
        }

        /// <summary>
        /// Result of an export operation.
        /// </summary>
        public class ExportResult
        {
            /// <summary>
            /// Constructor (1).
            /// </summary>
            /// <param name="obj"></param>
            /// <param name="result"></param>
            internal ExportResult(Object obj, EWSCallResult result)
            {
                // The exception list stays null until one is added, so HasExceptions is false for
                // results built only here.
                ExportedObject = obj;
                Result = result;
                Exceptions = null;
            }

            /// <summary>
            /// Constructor (2).
            /// </summary>
            /// <param name="obj"></param>
            /// <param name="exception"></param>
            internal ExportResult(Object obj, Exception exception)
                : this(obj, EWSCallResult.Failure)
            {
                // A null exception leaves the result as Failure. Otherwise the result becomes
                // ExceptionThrown, or NoEWSServersFound when the exception is a
                // NoEWSServersException.
                if (AddException(exception))
                {
                    Result = EWSCallResult.ExceptionThrown;
                    if (exception is Exceptions.NoEWSServersException)
                    {
                        Result = EWSCallResult.NoEWSServersFound;
                    }
                }
            }

            /// <summary>
            /// Constructor (3).
            /// </summary>
            /// <param name="obj"></param>
            /// <param name="foldersResult"></param>
            /// <param name="delegatesResult"></param>
            internal ExportResult(Object obj, GetFoldersResult foldersResult, GetDelegatesResult delegatesResult)
                : this(obj, EWSCallResult.Failure)
            {
                // Starts as Failure and merges two call results, either of which may be null.
                // Folders failing with ImpersonationError while delegates were never fetched gives
                // ImpersonationError. If neither call reports ImpersonationError and neither
                // carries exceptions, the result stays Failure.
                bool exceptions = false;
                bool impersonationError = false;
                if (foldersResult != null)
                {
                    exceptions |= AddExceptions(foldersResult.Exceptions);
                    impersonationError |= (foldersResult.Result == EWSCallResult.ImpersonationError);
                }
                if (delegatesResult != null)
                {
                    exceptions |= AddExceptions(delegatesResult.Exceptions);
                    impersonationError |= (delegatesResult.Result == EWSCallResult.ImpersonationError);
                }

                // An impersonation error in either call outranks any exceptions collected.
                if (impersonationError)
                {
                    Result = EWSCallResult.ImpersonationError;
                }
                else if (exceptions)
                {
                    Result = EWSCallResult.ExceptionThrown;
                    // Any NoEWSServersException among the collected exceptions turns the result
                    // into NoEWSServersFound. For example, two exceptions where only the second is
                    // of that type still give NoEWSServersFound.
                    foreach (Exception e in Exceptions)
                    {
                        if (e is Exceptions.NoEWSServersException)
                        {
                            Result = EWSCallResult.NoEWSServersFound;
                            break;
                        }
                    }
                }
            }

            /// <summary>
            /// The exported object.
            /// </summary>
            public Object ExportedObject
            {
                get;
            }

            /// <summary>
            /// The result.
            /// </summary>
            public EWSCallResult Result
            {
                get;
            }

            /// <summary>
            /// The exceptions.
            /// </summary>
            public IList<Exception> Exceptions
            {
                get;
                private set;
            }

            /// <summary>
            /// True if an exception has been thrown.
            /// </summary>
            public bool HasExceptions
            {
                get
                {
                    // False while the exception list is still null, which is the case until the
                    // first non-null exception is added.
                    return Exceptions.NotNullNorEmpty();
                }
            }

            /// <summary>
            /// Adds exceptions to the record.
            /// </summary>
            /// <param name="exceptions"></param>
            /// <returns></returns>
            private bool AddExceptions(IEnumerable<Exception> exceptions)
            {
                // True if at least one exception was added. A null sequence and null entries are
                // skipped.
                bool added = false;
                if (exceptions != null)
                {
                    foreach (Exception exception in exceptions)
                    {
                        added |= AddException(exception);
                    }
                }
                return added;
            }

            /// <summary>
            /// Adds an exception to the record.
            /// </summary>
            /// <param name="ex"></param>
            /// <returns></returns>
            private bool AddException(Exception ex)
            {
                // The list is created on first use; a null exception changes nothing and returns
                // false.
                bool added = false;
                if (ex != null)
                {
                    if (Exceptions == null)
                    {
                        Exceptions = new List<Exception>();
                    }
                    Exceptions.Add(ex);
                    added = true;
                }
                return added;
            }

            /// <summary>
            /// Records to the auditable block.
            /// </summary>
            /// <param name="auditedBlock"></param>
            internal void RecordInAuditedBlock(AuditedBlock auditedBlock)
            {
                // With raw data logging on, only the result name is set as the block's return
                // value. Otherwise, a success writes one line, exceptions are listed one message
                // per line under a heading, and a failure with no exceptions writes its result
                // name.
                string result = Result.ToEnglishName();
                if (!ApplicationLog.RawDataLogging)
                {
                    if (Result == EWSCallResult.Success)
                    {
                        auditedBlock.WriteLine("The export successfully completed");
                        return;
                    }

                    // Write information to the auditable block about the outcome of the test
                    if (HasExceptions)
                    {
                        // The heading is singular for one exception; for example, three exceptions
                        // give "There were 3 exceptions".
                        if (Exceptions.Count == 1)
                        {
                            auditedBlock.WriteLine("There was one exception during the export (result = {0}):", result);
                        }
                        else
                        {
                            auditedBlock.WriteLine("There were {0:#,##0} exceptions during the export (result = {1}):", Exceptions.Count, result);
                        }
                        foreach (Exception exception in Exceptions)
                        {
                            auditedBlock.WriteLine("  => {0}", exception.Message);
                        }
                    }
                    else
                    {
                        auditedBlock.WriteLine("The export failed: {0}", result);
                        return;
                    }
                }
                else
                {
                    auditedBlock.SetReturnValue(result);
                }
            }
        }

        private class MailboxBasicDetails
        {
            /// <summary>
            /// The identity values are captured once, when the object is constructed. Address and
            /// HomeServer are filled only when the mailbox's last used server is on-premises.
            /// </summary>
            internal MailboxBasicDetails(EWSMailbox mailbox)
            {
                DisplayName = mailbox.DirectoryUser.DisplayOrCommonName;
                DistinguishedName = mailbox.DirectoryUser.DistinguishedName;
                PrimarySMTPAddress = mailbox.GetPrimarySMTPAddress();
                EWSServer server = mailbox.GetLastUsedServer();
                // For Office 365, hosted, unknown or no server, Address and HomeServer stay null.
                if (server != null && server.SourceType == EWSSettingsType.OnPremises)
                {
                    Address = mailbox.DirectoryUser.LegacyExchangeDistinguishedName;
                    HomeServer = mailbox.DirectoryUser.GetHomeServer();
                }
                else
                {
                    Address = null;
                    HomeServer = null;
                }
            }

            public string DisplayName
            {
                get;
            }

            public string DistinguishedName
            {
                get;
            }

            public string PrimarySMTPAddress
            {
                get;
            }

            public string Address
            {
                get;
            }

            public string HomeServer
            {
                get;
            }

            /// <summary>
            /// Writes to the XML file.
            /// </summary>
            /// <param name="writer"></param>
            internal void Write(XmlWriter writer)
            {
                // Display name and distinguished name are always written. The three values that
                // can be absent use the overload with an extra flag.
                writer.WriteElementString("DisplayName", DisplayName);
                writer.WriteElementString("DN", DistinguishedName);
                writer.WriteElementString("Email", PrimarySMTPAddress, true);
                writer.WriteElementString("Address", Address, true);
                writer.WriteElementString("HomeServer", HomeServer, true);
            }

            /// <summary>
            /// Writes the the CSV file.
            /// </summary>
            /// <param name="writer"></param>
            internal void Write(CsvWriter writer)
            {
                // Display name and distinguished name are always set. Blank optional values leave
                // their columns unset.
                writer.SetFieldValue("MailboxDisplayName", DisplayName);
                writer.SetFieldValue("MailboxDistinguishedName", DistinguishedName);
                if (!string.IsNullOrWhiteSpace(PrimarySMTPAddress))
                {
                    writer.SetFieldValue("MailboxPrimarySMTPAddress", PrimarySMTPAddress);
                }
                if (!string.IsNullOrWhiteSpace(Address))
                {
                    writer.SetFieldValue("MailboxAddress", Address);
                }
                if (!string.IsNullOrWhiteSpace(HomeServer))
                {
                    writer.SetFieldValue("HomeServer", HomeServer);
                }
            }
        }

        #region Events

        /// <summary>
        /// Called when something has wanted to cancel.
        /// </summary>
        public event CancelEventHandler ShouldCancel;

        /// <summary>
        /// Called when something has wanted to cancel.
        /// </summary>
        /// <param name="e"></param>
        protected void OnShouldCancel(CancelEventArgs e)
        {
            // With no subscribers nothing runs, and the event args keep Cancel false.
            ShouldCancel?.Invoke(this, e);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Object to export.
        /// </summary>
        public Object ObjectToExport
        {
            // Fixed at construction. Initialise and SetProgressCurrentOperation both branch on its
            // runtime type.
            get;
        }

        /// <summary>
        /// Display name.
        /// </summary>
        public string DisplayName
        {
            get;
        }

        /// <summary>
        /// Returns the total number of objects to export.
        /// </summary>
        public int TotalObjectsToExport
        {
            get
            {
                // Sums both lists, though Initialise fills at most one of them. The total is zero
                // before Initialise.
                int count = 0;
                if (mMailboxesToExport != null)
                {
                    count += mMailboxesToExport.Count;
                }
                if (mPublicFoldersToExport != null)
                {
                    count += mPublicFoldersToExport.Count;
                }
                return count;
            }
        }

        /// <summary>
        /// Returns the total number of objects exported successfully.
        /// </summary>
        public int SuccessfullyExportedObjects
        {
            // Reset by PrepareForExport and incremented in RecordResult, whether or not successes
            // are kept in Results.
            get;
            private set;
        }

        /// <summary>
        /// Flag indicating whether to exclude successfully exported objects.
        /// </summary>
        public bool ExcludeSuccessfullyExportedObjects
        {
            // Set only by the constructor. It decides whether successful results are kept in
            // Results; it does not affect the success counter.
            get;
            private set;
        }

        /// <summary>
        /// Provides progress through the export.
        /// </summary>
        public ProgressTracker Progress
        {
            get
            {
                // The tracker passed to the constructor, or the one created there.
                return mProgress;
            }
        }

        /// <summary>
        /// Folders read.
        /// </summary>
        internal int TotalFoldersRead
        {
            // Counts folders reloaded with permissions, including those whose mailbox later failed
            // or was cancelled.
            get;
            private set;
        }

        /// <summary>
        /// Folders written.
        /// </summary>
        internal int TotalFoldersWritten
        {
            // Counts folders whose output completed. In CSV, a folder counts once however many
            // rows it produced.
            get;
            private set;
        }

        /// <summary>
        /// Export results.
        /// </summary>
        public IList<ExportResult> Results
        {
            get
            {
                // Null before the first export. Whether successes appear depends on
                // ExcludeSuccessfullyExportedObjects.
                return mExportResults;
            }
        }

        /// <summary>
        /// Returns true of the export was cancelled.
        /// </summary>
        public bool WasCancelled
        {
            // Holds the answer from the latest CheckForCancellation call and is reset to false by
            // PrepareForExport.
            get;
            private set;
        }

        #endregion
    }
}
