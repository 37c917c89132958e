/*
 * Reads an exported permissions file in XML or CSV form and turns each entry into an importable
 * mailbox or Public Folder. It then applies that entry's folder permissions and delegates through
 * Exchange Web Services and records one result per object. Callers construct it, call Initialise
 * to supply the environment and Public Folder access, then call RunImport and then CompleteImport.
 * RunImport first counts the file's objects to size the progress tracker, then streams the file a
 * second time. Each object goes to Process, which imports it inline or hands it to a capped set of
 * worker threads fed by a bounded queue. Counters and results are shared across threads under
 * mProgressTrackingLock; the queue and thread table are guarded by mLockObject.
 */
using Evtalor.ExchangeWebServices.Enumerations;
using Evtalor.ExchangeWebServices.Folders;
using Evtalor.ExchangeWebServices.Operations;
using Evtalor.ExchangeWebServices.Delegates;
using Evtalor.ExchangeWebServices.Exceptions;

using Independentsoft.Exchange;

using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory;
using Evtalor.RuntimeSupport.Operations;
using Evtalor.RuntimeSupport.Enumerations;

using Evtalor.ThirdParty.ClassLibraries.Csv;

using System;
using System.ComponentModel;
using System.Xml;
using System.IO;
using System.Threading;
using System.Collections.Generic;

using LumenWorks.Framework.IO.Csv;

namespace Evtalor.ExchangeWebServices
{
    public partial class ImportManager
    {
        // Fields

        private readonly PermissionsUpdateMode mMode;

        /// <summary>
        /// Set by Initialise and used to open each mailbox, so Initialise must run before
        /// RunImport.
        /// </summary>
        private EWSEnvironment mEnvironment;

        /// <summary>
        /// There is one access object per Public Folder source. A null value means that source is
        /// not configured, and Import(ImportablePublicFolder) throws for any folder from it.
        /// </summary>
        private PublicFolderAccess mOnPremisesPublicFolders;
        private PublicFolderAccess mOffice365PublicFolders;
        private PublicFolderAccess mHostedExchangePublicFolders;

        /// <summary>
        /// Passed to every deserialiser and to the legacy-address lookup in
        /// Import(ImportableMailbox).
        /// </summary>
        private ADSearchConfiguration mConfiguration;

        /// <summary>
        /// The requested thread count. It caps the number of live worker threads and sets the queue
        /// threshold at five items per thread.
        /// </summary>
        private ushort mThreadsToUse;

        /// <summary>
        /// Created only when RunImport decides to run asynchronously. A null mImportThreads is how
        /// Process and CompleteImport tell a synchronous run from an asynchronous one.
        /// </summary>
        private Queue<ImportableObject> mImportQueue;

        /// <summary>
        /// Keyed by managed thread id. Each worker removes its own entry, so an empty table means
        /// no import is still running.
        /// </summary>
        private Dictionary<int, Thread> mImportThreads;

        /// <summary>
        /// Replaced by a new list on every RunImport, so results from an earlier run stay on the
        /// old list.
        /// </summary>
        private List<IImportResult> mImportResults;

        private readonly ProgressTracker mProgress;

        /// <summary>
        /// Guards mImportQueue and mImportThreads. The counters and mImportResults use
        /// mProgressTrackingLock instead.
        /// </summary>
        private readonly object mLockObject = new object();

        private readonly object mProgressTrackingLock = new object();


        // Events

        public event CancelEventHandler ShouldCancel;


        // Properties

        public string FileName { get; }

        /// <summary>
        /// Chosen in the constructor from the file extension alone; the file's content is not
        /// inspected.
        /// </summary>
        public ExportFileFormat FileFormat { get; }

        /// <summary>
        /// Decides which identifier the deserialisers require and how folders are looked up in
        /// Exchange.
        /// </summary>
        public bool ImportUsingPaths { get; }


        /// <summary>
        /// Exposes the live list. During an asynchronous run, worker threads keep adding to it
        /// until CompleteImport has waited for them.
        /// </summary>
        public IList<IImportResult> Results => mImportResults;

        /// <summary>
        /// Counts every object that reached RecordResult, whether it succeeded or not. Objects
        /// skipped by a limit, or dropped while waiting for queue space after cancellation, are not
        /// counted.
        /// </summary>
        public int TotalObjectsProcessed { get; private set; }

        /// <summary>
        /// Counted for every success, even when ExcludeSuccessfullyImportedObjects keeps the result
        /// out of Results.
        /// </summary>
        public int SuccessfullyImportedObjects { get; private set; }

        /// <summary>
        /// When true, successes are only counted, so Results holds only error and failed results.
        /// </summary>
        public bool ExcludeSuccessfullyImportedObjects { get; private set; }

        public ProgressTracker Progress => mProgress;


        /// <summary>
        /// Incremented in Process as each object is read, before the limit checks, so these totals
        /// include objects a limit then skipped.
        /// </summary>
        internal int TotalMailboxesRead { get; private set; }

        internal int TotalMailboxFoldersRead { get; private set; }

        internal int TotalPublicFoldersRead { get; private set; }

        /// <summary>
        /// Used only for the status text built by SetProgressCurrentOperation.
        /// </summary>
        internal int TotalFoldersRead
            => TotalMailboxFoldersRead + TotalPublicFoldersRead;

        /// <summary>
        /// Counted from the FolderUtilities.PermissionsApplied event. RunImport subscribes to that
        /// event and CompleteImport unsubscribes.
        /// </summary>
        internal int TotalFoldersPermissionsApplied { get; private set; }


        /// <summary>
        /// A value of -1 means no limit. Otherwise, every object of that type read after the first
        /// N is skipped and the matching flag is set.
        /// </summary>
        public int MailboxLimit { get; private set; }

        public bool WasMailboxLimitReached { get; private set; }

        public int PublicFolderLimit { get; private set; }

        public bool WasPublicFolderLimitReached { get; private set; }


        /// <summary>
        /// Set by SetTotalObjects from the XML version attribute or from the CSV header columns.
        /// </summary>
        public bool IsLegacy { get; private set; }

        /// <summary>
        /// Holds the answer of the most recent cancellation poll rather than a latched flag.
        /// </summary>
        public bool WasCancelled { get; private set; }


        // Methods

        public ImportManager(string importFileName, PermissionsUpdateMode mode,
            bool importUsingPaths, bool excludeSuccessfullyImportedObjects,
            ProgressTracker progress = null)
        {
            // The file is not opened here; RunImport reads it twice.
            FileName = importFileName;
            ImportUsingPaths = importUsingPaths;

            ExcludeSuccessfullyImportedObjects = excludeSuccessfullyImportedObjects;

            IsLegacy = false;

            // The extension match ignores case, so "perms.XML" is treated as XML. Any other
            // extension gives Unknown, and RunImport later throws.
            string extension = Path.GetExtension(FileName);
            if (String.Equals(extension, ".xml", StringComparison.OrdinalIgnoreCase))
            {
                FileFormat = ExportFileFormat.XML;
            }
            else if (String.Equals(extension, ".csv", StringComparison.OrdinalIgnoreCase))
            {
                FileFormat = ExportFileFormat.CSV;
            }
            else
            {
                FileFormat = ExportFileFormat.Unknown;
            }

            // Used both when calculating new folder permissions and, converted, as the delegate
            // update mode.
            mMode = mode;

            // A tracker always exists after construction, so the rest of the class uses mProgress
            // without null checks.
            mProgress = progress ?? new ProgressTracker("Initializing...");
        }


        /// <summary>
        /// Builds a Public Folder access object for each configured source and keeps the
        /// environment and search configuration. It must be called before RunImport, and calling it
        /// again replaces every value.
        /// </summary>
        public void Initialise(EWSEnvironment environment,
            PublicFolderAccessConfiguration onPremisesPublicFolderAccess,
            PublicFolderAccessConfiguration offPremisesPublicFolderAccess,
            ADSearchConfiguration configuration)
        {
            mEnvironment = environment;

            mConfiguration = configuration;

            // On-premises access needs both an access configuration and on-premises settings in
            // the environment; otherwise it is cleared.
            if (onPremisesPublicFolderAccess != null && environment.OnPremisesSettings != null)
            {
                mOnPremisesPublicFolders = onPremisesPublicFolderAccess.BuildAccessObject(environment.OnPremisesSettings, true);
            }
            else
            {
                mOnPremisesPublicFolders = null;
            }

            // One off-premises configuration serves both Office 365 and Hosted. Each source gets
            // an access object only when the environment has settings for it.
            if (offPremisesPublicFolderAccess != null)
            {
                if (environment.Office365Settings != null)
                {
                    mOffice365PublicFolders = offPremisesPublicFolderAccess.BuildAccessObject(environment.Office365Settings, true);
                }
                else
                {
                    mOffice365PublicFolders = null;
                }

                if (environment.HostedSettings != null)
                {
                    mHostedExchangePublicFolders = offPremisesPublicFolderAccess.BuildAccessObject(environment.HostedSettings, true);
                }
                else
                {
                    mHostedExchangePublicFolders = null;
                }
            }
            else
            {
                // Without an off-premises configuration, both off-premises sources are cleared,
                // even if the environment has settings for them.
                mOffice365PublicFolders = null;
                mHostedExchangePublicFolders = null;
            }
        }


        /// <summary>
        /// Returns true only when the file held at least one countable object and the run was not
        /// cancelled. In asynchronous mode it returns once every object has been started or queued.
        /// Callers must then call CompleteImport to wait for the workers, remove the event handler
        /// and finish progress.
        /// </summary>
        public bool RunImport(ushort threadCount, int mailboxLimit, int publicFolderLimit, bool calledFromBackgroundWorker)
        {
            bool success = false;

            // The audited block records the returned value through SetReturnValue in the finally
            // clause, including when an exception escapes.
            using (AuditedBlock block = new AuditedBlock(new ImportOperation("ImportManager.RunImport")))
            {
                block.WriteLine("Importing file '{0}'...", FileName);

                // Reset everything because the object can be used multiple times

                mImportResults = new List<IImportResult>();

                // Every counter and limit flag restarts, so a reused manager reports only the
                // current run.
                TotalMailboxesRead = 0;
                TotalMailboxFoldersRead = 0;
                TotalPublicFoldersRead = 0;
                TotalObjectsProcessed = 0;
                SuccessfullyImportedObjects = 0;
                TotalFoldersPermissionsApplied = 0;

                MailboxLimit = mailboxLimit;
                WasMailboxLimitReached = false;
                PublicFolderLimit = publicFolderLimit;
                WasPublicFolderLimitReached = false;

                IsLegacy = false;

                WasCancelled = false;

                // Register to receive progress updates

                FolderUtilities.PermissionsApplied +=
                    new FolderUtilities.FolderPermissionsEventHandler(FolderPermissions_PermissionsApplied);

                // The PermissionsApplied handler was just added. CompleteImport removes it, so
                // each RunImport should be followed by CompleteImport, or every folder would be
                // counted once per subscription.
                bool runSynchronously;

                // With threadCount 0 the import runs inline in both cases. With threadCount 1 it
                // runs inline under a BackgroundWorker but starts one worker thread otherwise.
                if (calledFromBackgroundWorker)
                {
                    // When called from the BackgroundWorker object then we only want to
                    // run the import asynchronously if the thread count is greater than 1

                    runSynchronously = (threadCount <= 1);
                }
                else
                {
                    // When called from the 'Export.exe' application then we want
                    // to run asynchronously by default (i.e. thread count default is 0)

                    runSynchronously = (threadCount == 0);
                }

                mThreadsToUse = threadCount;

                // Only asynchronous runs create the queue and thread table and enable log caching.
                // CompleteImport undoes all three.
                if (!runSynchronously)
                {
                    // Create the queue and list used to track the worker threads

                    mImportQueue = new Queue<ImportableObject>();

                    mImportThreads = new Dictionary<int, Thread>();

                    // Turn on caching in the log file so that when writing log statements from
                    // other threads they are cached and written to the file at the end

                    ApplicationLog.EnableOutputCaching();
                }

                try
                {
                    // The process is started before SetTotalObjects runs, so TotalObjects reads 0
                    // during counting; SetProgressCurrentOperation relies on this to show the
                    // parsing message.
                    mProgress.ProcessStarted();

                    // Initialise the progress tracker's total from the file

                    SetTotalObjects();

                    // Determine the import file format based upon the extension

                    if (FileFormat == ExportFileFormat.XML)
                    {
                        // This second pass over the file imports each object as soon as it has
                        // been parsed.
                        using (XmlReader reader = XmlSerialisationUtilities.GetXmlReader(FileName))
                        {
                            bool read = reader.Read();

                            while (read)
                            {
                                // Set when a deserialiser has consumed the element. The
                                // deserialiser has already moved the reader past that element, so
                                // another Read would skip the following node.
                                bool objectProcessed = false;

                                if (reader.NodeType == XmlNodeType.Element)
                                {
                                    string elementName = reader.Name;

                                    switch (elementName)
                                    {
                                        case "Mailbox":
                                            {
                                                // Mailbox elements are always parsed in the current
                                                // format and AddressEntry elements in the legacy
                                                // format, whatever IsLegacy says.
                                                ImportableMailbox mailbox = ImportableMailbox.Deserialise(
                                                    reader, false, ImportUsingPaths, mConfiguration);

                                                Process(mailbox);

                                                objectProcessed = true;
                                                break;
                                            }
                                        case "AddressEntry":
                                            {
                                                ImportableMailbox mailbox = ImportableMailbox.Deserialise(
                                                    reader, true, ImportUsingPaths, mConfiguration);

                                                Process(mailbox);

                                                objectProcessed = true;
                                                break;
                                            }
                                        case "PublicFolder":
                                            {
                                                // A Public Folder decides its own legacy status from
                                                // its children, so no format flag is passed.
                                                ImportablePublicFolder folder = ImportablePublicFolder.Deserialise(
                                                    reader, mConfiguration, ImportUsingPaths);

                                                Process(folder);

                                                objectProcessed = true;
                                                break;
                                            }

                                            // NOTE: No Distribution List or Distribution Group support
                                    }
                                }

                                // Checked after each element, so a cancellation polled during
                                // Process stops parsing. Objects already handed to worker threads
                                // still finish.
                                if (WasCancelled)
                                {
                                    break;
                                }

                                if (!objectProcessed)
                                {
                                    read = reader.Read();
                                }
                            }
                        }
                    }
                    else if (FileFormat == ExportFileFormat.CSV)
                    {
                        // CSV columns are mapped through the same reference writer the export
                        // uses, so the headers resolve to the same fields.
                        CsvWriter writer = ExportManager.GetReferenceCsvWriter();

                        using (StreamReader reader = new StreamReader(FileName))
                        {
                            using (CsvReader csv = new CsvReader(reader, true))
                            {
                                // Blank lines are ignored here and in the counting pass, so the
                                // two record counts agree.
                                csv.SkipEmptyLines = true;

                                ImportableObject batchedObject = null;

                                // Consecutive records for the same object are merged before
                                // processing, and only adjacent records merge. For example, rows
                                // A, A, B, A give three objects: A from two rows, then B, then A
                                // again.
                                while (csv.ReadNextRecord() && !WasCancelled)
                                {
                                    ImportableObject obj = csv.GetObjectFromRecord(
                                        writer, ImportUsingPaths, mConfiguration);

                                    // Records that produce no object are ignored and do not break
                                    // the current batch.
                                    if (obj != null)
                                    {
                                        // Allow for the merging of objects that would
                                        // have had multiple entries in the XML format

                                        if (batchedObject == null)
                                        {
                                            batchedObject = obj;
                                        }
                                        else if (obj.IsEqualTo(batchedObject))
                                        {
                                            // Merge raises the batched object's ProgressIncrement
                                            // for mailboxes and Public Folders. Progress therefore
                                            // advances by the number of rows consumed, which
                                            // matches the record total from SetTotalObjects.
                                            batchedObject.Merge(obj);
                                        }
                                        else
                                        {
                                            // Process the completed object

                                            Process(batchedObject);

                                            // The new record starts the next batch only after the
                                            // previous batch has been processed.
                                            batchedObject = obj;
                                        }

                                        if (WasCancelled)
                                        {
                                            break;
                                        }
                                    }
                                }

                                // Process the final object in the file

                                if (batchedObject != null)
                                {
                                    // The last batch has no following record to flush it, so it is
                                    // processed here unless the run was cancelled.
                                    if (!WasCancelled)
                                    {
                                        Process(batchedObject);
                                    }

                                    batchedObject = null;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Reached for the Unknown format; the finally clause still records false.
                        throw new ApplicationException("Unsupported import file format");
                    }

                    // Set the success status

                    if (!WasCancelled)
                    {
                        // An empty file gives TotalObjects 0 and so returns false. In asynchronous
                        // mode this is set before the workers finish, so it says nothing about
                        // whether each object succeeded.
                        success = (mProgress.TotalObjects != 0);
                    }
                }
                finally
                {
                    block.SetReturnValue(success);
                }
            }

            return success;
        }


        /// <summary>
        /// Makes a counting pass over the file, sets the tracker's total and decides IsLegacy; it
        /// has no other side effects. RunImport calls it before the import pass.
        /// </summary>
        private void SetTotalObjects()
        {
            using (AuditedBlock block = new AuditedBlock(new ImportOperation("ImportManager.SetTotalObjects")))
            {
                if (FileFormat == ExportFileFormat.XML)
                {
                    block.WriteLine("Determining object count...");

                    int total = 0;

                    Version version = null;

                    using (XmlReader reader = XmlSerialisationUtilities.GetXmlReader(FileName))
                    {
                        bool read = reader.Read();

                        while (read)
                        {
                            bool runRead = true;

                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                switch (reader.Name)
                                {
                                    // The version comes from the Export element's Version
                                    // attribute. Text that is not a valid version string makes the
                                    // Version constructor throw, which aborts RunImport.
                                    case "Export":
                                        {
                                            string versionText = reader.GetAttribute("Version");

                                            if (!String.IsNullOrWhiteSpace(versionText))
                                            {
                                                version = new Version(versionText);
                                            }
                                            break;
                                        }
                                    // Skip jumps past the whole element, including its child
                                    // folders, so nested elements are never counted. runRead is
                                    // cleared because Skip has already advanced the reader.
                                    case "Mailbox":
                                        {
                                            total++;

                                            reader.Skip();

                                            runRead = false;
                                            break;
                                        }
                                    case "PublicFolder":
                                        {
                                            total++;

                                            reader.Skip();

                                            runRead = false;
                                            break;
                                        }
                                    case "AddressEntry":
                                        {
                                            total++;

                                            reader.Skip();

                                            runRead = false;
                                            break;
                                        }

                                        // NOTE: No distribution list or distribution group support
                                }
                            }

                            // Read is called only when nothing advanced the reader in this
                            // iteration, so no node is passed over.
                            if (runRead)
                            {
                                read = reader.Read();
                            }
                        }
                    }

                    block.WriteLine("There are {0:#,##0} object(s) in the import file", total);

                    // For XML, each counted element is later processed with a ProgressIncrement of
                    // 1, so the total and the increments line up.
                    mProgress.SetTotalObjects(total);

                    // For example, Version "1.2" has Major 1 and so is legacy, while "2.0" is not.
                    // A file with no Version attribute is treated as legacy.
                    if (version != null)
                    {
                        IsLegacy = (version.Major <= 1);

                        if (IsLegacy)
                        {
                            block.WriteLine("WARNING: Importing a legacy format file (v{0})", version);
                        }
                        else
                        {
                            block.WriteLine("File format: v{0}", version);
                        }
                    }
                    else
                    {
                        IsLegacy = true;

                        block.WriteLine("WARNING: The version attribute was not found in the file");
                    }
                }
                else if (FileFormat == ExportFileFormat.CSV)
                {
                    block.WriteLine("Determining record count...");

                    int total = 0;

                    CsvWriter writer = ExportManager.GetReferenceCsvWriter();

                    bool legacy = false;

                    using (StreamReader reader = new StreamReader(FileName))
                    {
                        using (CsvReader csv = new CsvReader(reader, true))
                        {
                            // A CSV file is legacy when its header contains the column for the
                            // FolderEntryId field.
                            CsvField folderEntryIdField = writer.FieldFromKey("FolderEntryId");

                            legacy = (csv.GetFieldIndex(folderEntryIdField.Header) != -1);

                            csv.SkipEmptyLines = true;

                            // Counts raw records, not merged objects. Merged objects make up the
                            // difference through ProgressIncrement.
                            while (csv.ReadNextRecord())
                            {
                                total++;
                            }
                        }
                    }

                    block.WriteLine("There are {0:#,##0} record(s) in the import file", total);

                    mProgress.SetTotalObjects(total);

                    IsLegacy = legacy;

                    if (IsLegacy)
                    {
                        block.WriteLine("WARNING: Importing a legacy format file");
                    }
                }
            }
        }


        /// <summary>
        /// Counts the object and applies the mailbox and Public Folder limits. It then imports the
        /// object inline, starts a new worker thread with it, or queues it, depending on the run
        /// mode and how many workers are alive.
        /// </summary>
        private void Process(ImportableObject obj)
        {
            lock (mProgressTrackingLock)
            {
                // Increment the total read from the file for this type

                if (obj is ImportableMailbox importableMailbox)
                {
                    TotalMailboxesRead++;
                    // A mailbox's folder count is added for every mailbox read, including one the
                    // limit then skips.
                    TotalMailboxFoldersRead += importableMailbox.Folders.Count;
                }
                else if (obj is ImportablePublicFolder)
                {
                    TotalPublicFoldersRead++;
                }

                // Now check if the limit has been reached //

                if (obj is ImportableMailbox)
                {
                    // With MailboxLimit 2, the first two mailboxes pass. The third makes
                    // TotalMailboxesRead 3, sets WasMailboxLimitReached and returns. Skipped
                    // objects never reach RecordResult, so progress does not advance for them, and
                    // the file keeps being read.
                    if (MailboxLimit != -1 && TotalMailboxesRead > MailboxLimit)
                    {
                        WasMailboxLimitReached = true;
                        return;
                    }
                }
                else if (obj is ImportablePublicFolder)
                {
                    if (PublicFolderLimit != -1 && TotalPublicFoldersRead > PublicFolderLimit)
                    {
                        WasPublicFolderLimitReached = true;
                        return;
                    }
                }
            }

            // Now either run it or queue it

            if (mImportThreads != null)
            {
                // True when the object went straight to a new thread. False means every worker
                // slot is taken and the object must be queued.
                bool queue = false;

                lock (mLockObject)
                {
                    // Check if the maximum number of threads has been reached

                    if (mImportThreads.Count < mThreadsToUse)
                    {
                        // Start up another worker thread

                        Thread thread = new Thread(RunImportThread)
                        {
                            IsBackground = true,

                            Name = String.Format("Import Manager => Thread {0}", mImportThreads.Count + 1),

                            Priority = ThreadPriority.Lowest
                        };

                        // Registered under the lock before the thread starts, so the next caller's
                        // count already includes it and the thread's own removal by id finds the
                        // entry.
                        mImportThreads.Add(thread.ManagedThreadId, thread);

                        // The object becomes the thread's first item; RunImportThread then keeps
                        // draining the queue.
                        thread.Start(obj);

                        // Set flag saying the queue was not used, so we're done

                        queue = true;
                    }
                }

                // Queuing happens outside mLockObject because AddToImportQueue may wait for space
                // and takes that lock on each attempt.
                if (!queue)
                {
                    // Queue item up to be processed by worker threads

                    AddToImportQueue(obj);
                }
            }
            else
            {
                // In synchronous mode the import runs on the reading thread before the next object
                // is parsed.
                Import(obj);
            }
        }


        /// <summary>
        /// Imports one object and turns any exception into an ImportObjectError, so one bad object
        /// never stops the run. It then records the result and polls for cancellation. Worker
        /// threads and the synchronous path both come through here.
        /// </summary>
        private void Import(ImportableObject obj)
        {
            ImportOperation operation = new ImportOperation("ImportManager.Import");

            // The audited block scopes log output per object; the exception is logged against the
            // same operation.
            using (AuditedBlock block = new AuditedBlock(operation, false, false, true))
            {
                block.WriteLine("Importing {0} '{1}'...", obj.DisplayType, obj.DisplayName);

                IImportResult result = null;

                try
                {
                    if (obj is ImportableMailbox mailbox)
                    {
                        result = Import(mailbox);
                    }
                    else if (obj is ImportablePublicFolder publicFolder)
                    {
                        result = Import(publicFolder);
                    }
                    else
                    {
                        // Any type other than a mailbox or Public Folder is rejected here and
                        // recorded as an error.
                        throw new ApplicationException("Object '" + obj.DisplayName +
                            "' (" + obj.DisplayType + ") is not importable");
                    }
                }
                catch (Exception ex)
                {
                    ApplicationLog.WriteFrameworkException(ex, operation);

                    result = new ImportObjectError(obj, ex);
                }

                // Runs for successes and failures alike, so each object that reaches Import is
                // counted exactly once.
                RecordResult(obj, result);

                // Check if the any operations have been cancelled

                CheckForCancellation();
            }
        }


        /// <summary>
        /// Resolves the mailbox's directory account and connects over EWS, then applies delegates
        /// when present. It then calculates and sets permissions for each listed folder. Per-folder
        /// problems become entries in the result; account or lookup failures throw to
        /// Import(ImportableObject).
        /// </summary>
        private ProcessedObject Import(ImportableMailbox mailbox)
        {
            // We need to 'load' the mailbox as an ADUser object - preferably via the DN (mailbox.DistinguishedName),
            // but we can also load via the address (mailbox.Address) in the fallback case

            ADUser account = null;

            // The distinguished name takes priority; the legacy address is used only when no DN is
            // present.
            if (!String.IsNullOrWhiteSpace(mailbox.DistinguishedName))
            {
                account = ADUser.GetUserFromDistinguishedName(mailbox.DistinguishedName);

                if (account == null)
                {
                    throw new ApplicationException("Failed to load account for mailbox '" + mailbox.DisplayName +
                        "' using distinguished name '" + mailbox.DistinguishedName + "'");
                }
            }
            else if (!String.IsNullOrWhiteSpace(mailbox.Address))
            {
                // The address is resolved as a legacy DN and must be a user. Any other object
                // type, or no match, throws.
                ADDomainObjectBase obj = ActiveDirectoryUtilities.GetObjectFromLegacyDN(mailbox.Address, mConfiguration);

                if (obj is ADUser user)
                {
                    account = user;
                }
                else
                {
                    throw new ApplicationException("Failed to load account for mailbox '" + mailbox.DisplayName +
                        "' using legacy address '" + mailbox.Address + "'");
                }
            }
            else
            {
                throw new ApplicationException("Unable to import mailbox '" + mailbox.DisplayName +
                    "' as there is no information to load their account from the domain");
            }

            // Connect to the specified mailbox

            EWSMailbox ewsMailbox = new EWSMailbox(account, mEnvironment);

            // Scopes the EWS work for this mailbox; the result is built and returned inside this
            // scope.
            using (EWSTransaction.Create(ewsMailbox))
            {
                ApplyDelegatesResult delegatesResult = null;

                ApplyPermissionsResult permissionsResult = null;

                // Update the mailbox's delegates (if any are configured)

                if (mailbox.DelegateSettings != null)
                {
                    // The delegate update mode is derived from the same permissions mode the
                    // folders use.
                    DelegatesUpdateMode mode = EnumConvert.ToDelegatesUpdateMode(mMode);

                    delegatesResult = ewsMailbox.ApplyDelegates(mailbox.DelegateSettings, mode);
                }

                // Initialise the EWS service ready for the folders to be processed

                GetFoldersResult result = ewsMailbox.InitialiseForImport(ImportUsingPaths);

                // Folders are processed only after a successful initialisation. The other branches
                // wrap the failure in the permissions result, so the mailbox still yields a
                // ProcessedObject.
                if (result.Result == EWSCallResult.Success)
                {
                    // Process the folders in the import file

                    SetFolderPermissionsSettings permissionsSettings = new SetFolderPermissionsSettings(ewsMailbox);
                    // Collects folders with calculated permissions; SetPermissions writes them all
                    // together after every lookup has finished.
                    FolderWithNewPermissionsCollection folders = new FolderWithNewPermissionsCollection(mailbox.Folders.Count);
                    // Holds folders that failed before any write; these entries are appended after
                    // the write results.
                    List<SetFolderPermissionsResult> entryList = new List<SetFolderPermissionsResult>();

                    // Process each of the folders to be imported, loading the folder from Exchange and comparing 
                    // the existing permissions to the imported permissions, calculating the changes required.

                    foreach (ImportableFolder folderInfo in mailbox.Folders)
                    {
                        Independentsoft.Exchange.Folder folder = null;

                        // Note: We always prefer the Folder 'Path' as the Folder Id can change

                        if (ImportUsingPaths)
                        {
                            // Use the 'Path' to find the folder

                            folder = ewsMailbox.GetFolderWithPermissions(folderInfo.Path);
                        }
                        else if (!String.IsNullOrWhiteSpace(folderInfo.Id))
                        {
                            // Use the Folder 'Id' to find the mailbox folder

                            FolderId folderId = new FolderId(folderInfo.Id);

                            folder = ewsMailbox.GetFolderWithPermissions(folderId, folderInfo.DisplayName);
                        }
                        else if (!String.IsNullOrWhiteSpace(folderInfo.EntryId))
                        {
                            // Convert the pre-v15.0 Folder 'EntryId' to a Folder Id

                            FolderId folderId = ewsMailbox.GetFolderIdFromEntryId(folderInfo.EntryId, false);

                            // A null id leaves folder null, and the folder is then recorded as
                            // missing rather than thrown.
                            if (folderId != null)
                            {
                                folder = ewsMailbox.GetFolderWithPermissions(folderId, folderInfo.DisplayName);
                            }

                            // NOTE: Do not throw an exception if there is no Folder Id because it
                            //       simply means it was a folder that has been deliberately
                            //       excluded from the share report (from an unsupported type)
                        }
                        else
                        {
                            // Folder Id is missing so we cannot import the folder

                            throw new ApplicationException("Unable to import mailbox folder '" + folderInfo.DisplayName +
                                "' as there is no information to load it from Exchange");
                        }

                        if (folder != null)
                        {
                            try
                            {
                                // Calculate the new permission collection

                                IList<CalendarPermission> permissions = folder.CalculateNewPermissions(folderInfo.Permissions, mMode);

                                // Determine the 'default folder' type

                                DefaultFolder defaultFolderType = ewsMailbox.DetermineDefaultFolderType(folder);

                                // NOTE: There is no attempt made to remap the folder to its parent's default folder type

                                FolderWithNewPermissions entry = new FolderWithNewPermissions(folder, permissions, defaultFolderType, false);

                                folders.Add(entry);
                            }
                            catch (Exception ex)
                            {
                                // A failure in one folder is logged and recorded against that
                                // folder, and the loop continues with the next folder.
                                ApplicationLog.WriteFrameworkException(ex);

                                SetFolderPermissionsResult entry = SetFolderPermissionsResult
                                    .FromException(ewsMailbox, folder, false, ex);

                                entryList.Add(entry);
                            }
                        }
                        else
                        {
                            // The folder that was supposed to be imported does not exist

                            SetFolderPermissionsResult entry = SetFolderPermissionsResult
                                .FromMissingImported(folderInfo, false);

                            // A missing folder gives an entry in the result, not an exception, so
                            // the mailbox can still succeed overall.
                            entryList.Add(entry);
                        }
                    }

                    // Set the new permissions on the mailbox folders

                    List<SetFolderPermissionsResult> entries = folders.SetPermissions(permissionsSettings);

                    // The final list holds the write results first, then the failures from before
                    // the write.
                    entries.AddRange(entryList);

                    permissionsResult = new ApplyPermissionsResult(ewsMailbox, entries);
                }
                else if (result.Result == EWSCallResult.ImpersonationError)
                {
                    // Failed to impersonate the mailbox

                    permissionsResult = new ApplyPermissionsResult(ewsMailbox,
                        OperationResult.ImpersonationError, result.Exceptions);
                }
                else if (result.Result == EWSCallResult.NoEWSServersFound)
                {
                    // Failed to impersonate the mailbox because no EWS servers were found in the AD

                    permissionsResult = new ApplyPermissionsResult(ewsMailbox,
                        OperationResult.NoEWSServersFound, result.Exceptions);
                }
                else
                {
                    // Any other call result keeps only the exceptions.
                    permissionsResult = new ApplyPermissionsResult(ewsMailbox, result.Exceptions);
                }

                // Both results go into one ProcessedObject; a null delegate result means delegates
                // were not configured.
                return new ProcessedObject(OperationType.Imported, ewsMailbox, delegatesResult, permissionsResult);
            }
        }


        /// <summary>
        /// Picks the access object for the folder's source and loads the folder by path, id or
        /// entry id. It then calculates the new permissions and writes them. An unconfigured source
        /// or a missing folder throws, and Import(ImportableObject) records that as an error.
        /// </summary>
        private ProcessedObject Import(ImportablePublicFolder publicFolder)
        {
            // Determine which Public Folder access object should be used

            PublicFolderAccess folderAccess = null;

            if (publicFolder.Source == EWSSettingsType.OnPremises)
            {
                if (mOnPremisesPublicFolders != null)
                {
                    folderAccess = mOnPremisesPublicFolders;
                }
                else
                {
                    throw new ApplicationException("Unable to import Public Folder '" + publicFolder.DisplayName +
                        "' because On-Premises Public Folder access has not been configured");
                }
            }
            else if (publicFolder.Source == EWSSettingsType.Office365)
            {
                if (mOffice365PublicFolders != null)
                {
                    folderAccess = mOffice365PublicFolders;
                }
                else
                {
                    throw new ApplicationException("Unable to import Public Folder '" + publicFolder.DisplayName +
                        "' because Office 365 Public Folder access has not been configured");
                }
            }
            else if (publicFolder.Source == EWSSettingsType.Hosted)
            {
                if (mHostedExchangePublicFolders != null)
                {
                    folderAccess = mHostedExchangePublicFolders;
                }
                else
                {
                    throw new ApplicationException("Unable to import Public Folder '" + publicFolder.DisplayName +
                        "' because Hosted Exchange Public Folder access has not been configured");
                }
            }
            else
            {
                // This catches Unknown, the value a PublicFolder element without a recognised
                // Source attribute gets.
                throw new ApplicationException("Unsupported Public Folder source");
            }

            // Check if 'Path' is being used

            if (ImportUsingPaths)
            {
                // Ensure the object is ready for folder look ups to be performed

                lock (folderAccess)
                {
                    // The access object is shared by every worker thread, so its lookup setup is
                    // serialised on the object itself.
                    folderAccess.InitialiseFolderLookup();
                }
            }

            // Load the mailbox folder object from Exchange

            Independentsoft.Exchange.Folder folder = null;

            // Note: We always prefer the folder 'Path' as the folder Id may change (e.g. across Exchange versions)

            if (ImportUsingPaths)
            {
                // Use the 'Path' to find the Public Folder

                folder = folderAccess.GetFolderWithPermissions(publicFolder.Path);
            }
            else if (!String.IsNullOrWhiteSpace(publicFolder.Id))
            {
                // Use the Folder 'Id' to find the Public Folder

                FolderId folderId = new FolderId(publicFolder.Id);

                folder = folderAccess.GetFolderWithPermissions(folderId, publicFolder.DisplayName);
            }
            else if (!String.IsNullOrWhiteSpace(publicFolder.EntryId))
            {
                // Convert the pre-v15.0 folder 'EntryId' to a folder Id

                FolderId folderId = folderAccess.GetFolderIdFromEntryId(publicFolder.EntryId, true);

                // Unlike mailbox folders, a null id here reaches the throw below because folder
                // stays null.
                if (folderId != null)
                {
                    folder = folderAccess.GetFolderWithPermissions(folderId, publicFolder.DisplayName);
                }

                // NOTE: Do not throw an exception if there is no Folder Id because it
                //       simply means it was a Public Folder that has been deliberately
                //       excluded from the share report (from an unsupported type)
            }
            else
            {
                throw new ApplicationException("Unable to import Public Folder '" + publicFolder.DisplayName +
                    "' as there is no information to load it from Exchange");
            }

            if (folder == null)
            {
                throw new ApplicationException("Public Folder '" + publicFolder.DisplayName +
                    "' does not exist or could not be loaded");
            }

            // Connect to the root Public Folder

            using (EWSTransaction.Create(folder))
            {
                ApplyPermissionsResult permissionsResult = null;

                try
                {
                    // Writes go through the same access object that was used for the lookup.
                    SetFolderPermissionsSettings settings = new SetFolderPermissionsSettings(folderAccess);

                    // Calculate the new folder permissions for the folder

                    IList<CalendarPermission> permissions = folder.CalculateNewPermissions(publicFolder.Permissions, mMode);

                    // Public Folders pass DefaultFolder.None and true, where mailbox folders pass
                    // their detected default folder type and false.
                    FolderWithNewPermissions entry = new FolderWithNewPermissions(folder, permissions, DefaultFolder.None, true);

                    permissionsResult = ApplyPermissionsResult.FromResult(entry.SetPermissions(settings));
                }
                catch (Exception ex)
                {
                    ApplicationLog.WriteFrameworkException(ex);

                    // A failure while calculating or writing is logged and becomes the result
                    // instead of being thrown, so the folder is still recorded with its error.
                    permissionsResult = ApplyPermissionsResult.FromResult(SetFolderPermissionsResult.FromException(folderAccess, folder, true, ex));
                }

                return new ProcessedObject(OperationType.Imported, folder, true, publicFolder.DisplayName, permissionsResult);
            }
        }


        /// <summary>
        /// Imports its first object, then keeps pulling from the queue until the queue is empty or
        /// the run is cancelled, and removes itself under the same lock, so an item queued after
        /// that goes to a new thread.
        /// </summary>
        private void RunImportThread(object param)
        {
            // param is the object Process passed to Thread.Start.
            ImportableObject obj = param as ImportableObject;

            while (obj != null)
            {
                Import(obj);

                // Choosing the next item and removing the thread happen under the same lock that
                // Process holds when it counts live threads.
                lock (mLockObject)
                {
                    // Check if the queue isn't empty and there hasn't been a cancellation

                    if (mImportQueue.Count > 0 && !WasCancelled)
                    {
                        // Pull an item off the queue to be processed

                        obj = mImportQueue.Dequeue();
                    }
                    else
                    {
                        // No more items to process

                        obj = null;

                        // Removed in the same locked step that finds the queue empty. Process then
                        // sees a free slot and starts a new thread for its next object.
                        mImportThreads.Remove(Thread.CurrentThread.ManagedThreadId);
                    }
                }
            }

            // Remove the current thread from the list being tracked

            lock (mLockObject)
            {
                // This second removal also covers the case where the loop never ran.
                // Dictionary.Remove returns false without error when the id has already gone.
                int id = Thread.CurrentThread.ManagedThreadId;

                mImportThreads.Remove(id);
            }
        }


        /// <summary>
        /// Blocks the reading thread until the queue has room, so parsing never runs more than a
        /// fixed number of objects ahead of the workers.
        /// </summary>
        private void AddToImportQueue(ImportableObject obj)
        {
            if (mImportQueue == null)
            {
                throw new ApplicationException("The import queue has not been initialised");
            }

            bool queuedOK = false;

            // For example, 4 threads give a threshold of 20 queued objects.
            int threshold = (mThreadsToUse * 5);

            // If a cancellation is seen while waiting, the loop ends and the object is dropped
            // without a result.
            while (!queuedOK && !WasCancelled)
            {
                lock (mLockObject)
                {
                    // Check that the queue hasn't gone over the threshold, which is
                    // five times the amount of worker threads being used

                    if (mImportQueue.Count < threshold)
                    {
                        mImportQueue.Enqueue(obj);

                        queuedOK = true;
                    }
                }

                // Polls every 250 ms. Workers that import an object also poll for cancellation, so
                // the wait can end from either side.
                if (!queuedOK)
                {
                    // Allow time for the queue to be emptied down
                    // by the worker threads

                    Thread.Sleep(250);

                    // Check if the any operations have been cancelled

                    CheckForCancellation();
                }
            }
        }


        /// <summary>
        /// Finishes a run. In asynchronous mode it logs the queue state, flushes cached log output,
        /// and polls every 250 ms until every worker has removed itself; it then releases the queue
        /// and thread table and turns log caching off. In every mode it unsubscribes the folder
        /// event and marks progress finished unless the run was cancelled.
        /// </summary>
        public void CompleteImport()
        {
            if (mImportThreads != null)
            {
                using (AuditedBlock block = new AuditedBlock(new ImportOperation("ImportManager.CompleteImport"), false, false, true))
                {
                    // The last thing to do here is to wait until all threads have
                    // dried up - i.e. the queue is empty and all threads are
                    // complete, and thus removed from the list

                    int queued = 0;

                    // Output the initial log statement

                    lock (mLockObject)
                    {
                        string comment = null;

                        // The count is only logged. The wait below is on the thread table, because
                        // workers empty the queue before they remove themselves.
                        queued = mImportQueue.Count;

                        if (queued == 0)
                        {
                            comment = "the import queue is empty";
                        }
                        else if (queued == 1)
                        {
                            comment = "there is one object on the import queue";
                        }
                        else
                        {
                            comment = $"there are {queued:#,##0} objects on the import queue";
                        }

                        if (mImportThreads.Count == 0)
                        {
                            block.WriteLine("All threads have fininshed; {0}", comment);
                        }
                        else if (mImportThreads.Count == 1)
                        {
                            block.WriteLine("Waiting for one thread to finish; {0}", comment);
                        }
                        else
                        {
                            block.WriteLine("Waiting for {0:#,##0} threads to finish; {1}", mImportThreads.Count, comment);
                        }
                    }

                    // Now wait until the threads are finished

                    ApplicationLog.WriteCachedOutput();

                    // Cached log lines are flushed before the wait, so the lines logged so far
                    // appear while the workers are still running.
                    bool threadsFinished = false;

                    while (!threadsFinished)
                    {
                        Thread.Sleep(250);

                        lock (mLockObject)
                        {
                            // Workers remove themselves only when the queue is empty, so zero
                            // entries means no object is still being imported.
                            threadsFinished = (mImportThreads.Count == 0);
                        }
                    }

                    // Clean up references no longer needed

                    mImportThreads = null;
                    mImportQueue.Clear();
                    mImportQueue = null;
                }

                // Matches EnableOutputCaching in RunImport and is reached only for asynchronous
                // runs, the only runs that enabled it.
                ApplicationLog.DisableOutputCaching();
            }

            // Clean up the event handler

            FolderUtilities.PermissionsApplied -=
                new FolderUtilities.FolderPermissionsEventHandler(FolderPermissions_PermissionsApplied);

            // Set the final progress state

            if (mProgress != null && !WasCancelled)
            {
                // A cancelled run is left without the finished state.
                mProgress.ProcessFinished();
            }
        }


        /// <summary>
        /// Updates the counters and the result list under one lock, then advances the progress
        /// tracker by the object's ProgressIncrement under a lock on the tracker itself.
        /// </summary>
        private void RecordResult(ImportableObject obj, IImportResult result)
        {
            // Record the result for the object

            lock (mProgressTrackingLock)
            {
                // Record all seen objects

                TotalObjectsProcessed++;

                // Successful results are only recorded when they are not being excluded

                if (result != null && result.Success)
                {
                    SuccessfullyImportedObjects++;

                    if (!ExcludeSuccessfullyImportedObjects)
                    {
                        mImportResults.Add(result);
                    }
                }
                else if (result != null)
                {
                    // Failed results are always kept, whatever ExcludeSuccessfullyImportedObjects
                    // says.
                    mImportResults.Add(result);
                }
            }

            // Update the progress

            lock (mProgress)
            {
                // For example, a CSV mailbox built from three rows has ProgressIncrement 3, so it
                // moves progress by three records.
                mProgress.IncrementObjectsCompleted(obj.ProgressIncrement);

                // A null result counts as an error but is not added to Results.
                if (result == null || !result.Success)
                {
                    mProgress.IncrementErrorsEncountered();
                }
            }
        }


        /// <summary>
        /// Builds the two-line status text, with "&lt;br&gt;" between the lines, from the current
        /// counters. It sets only CurrentOperation and reads the counters without taking their
        /// locks.
        /// </summary>
        public void SetProgressCurrentOperation()
        {
            string message = null;

            // A total of zero also occurs after counting an empty file, in which case the parsing
            // message stays.
            if (mProgress.TotalObjects == 0)
            {
                // Still parsing the import file, identifying how many
                // objects are inside it - just show this operation

                message = "Parsing import file '" + FileName + "'...<br>Please wait...";
            }
            else
            {
                string objectsCompleted = null;
                string foldersRead = null;
                string foldersUpdated = null;

                // Each count is worded for zero, one and many, with thousands separators above
                // one, for example "1,234 objects completed".
                if (TotalObjectsProcessed == 0)
                {
                    objectsCompleted = "No objects completed";
                }
                else if (TotalObjectsProcessed == 1)
                {
                    objectsCompleted = "One object completed";
                }
                else
                {
                    objectsCompleted = $"{TotalObjectsProcessed:#,##0} objects completed";
                }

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
                    foldersRead = $"{TotalFoldersRead:#,##0} folders read";
                }

                if (TotalFoldersPermissionsApplied == 0)
                {
                    foldersUpdated = "No folders updated";
                }
                else if (TotalFoldersPermissionsApplied == 1)
                {
                    foldersUpdated = "One folder updated";
                }
                else
                {
                    foldersUpdated = $"{TotalFoldersPermissionsApplied:#,##0} folders updated";
                }

                // Only the file name is shown, without its directory.
                string displayName = Path.GetFileName(FileName);

                // The closing wording depends on whether CompleteImport has marked the tracker
                // finished.
                if (mProgress.HasFinished)
                {
                    message = "Completed import of file '" + displayName + "'.<br>" +
                        objectsCompleted + ", " + foldersRead + ", " + foldersUpdated + ".";
                }
                else
                {
                    message = "Importing file '" + displayName + "'...<br>" +
                        objectsCompleted + ", " + foldersRead + ", " + foldersUpdated + "...";
                }
            }

            mProgress.CurrentOperation = message;
        }


        private bool CheckForCancellation()
        {
            // The arguments start as false, so with no handler, or no handler setting Cancel,
            // WasCancelled becomes false again.
            CancelEventArgs args = new CancelEventArgs(false);

            OnShouldCancel(args);

            WasCancelled = args.Cancel;

            return WasCancelled;
        }


        private void FolderPermissions_PermissionsApplied(object sender, FolderUtilities.FolderPermissionsEventArgs args)
        {
            // Raised once per folder whose permissions are applied, possibly from worker threads,
            // so the increment is locked.
            lock (mProgressTrackingLock)
            {
                TotalFoldersPermissionsApplied++;
            }
        }


        /// <summary>
        /// With no subscribers the arguments stay unchanged, and the run is never cancelled.
        /// </summary>
        protected void OnShouldCancel(CancelEventArgs e)
        {
            ShouldCancel?.Invoke(this, e);
        }
    }
}
