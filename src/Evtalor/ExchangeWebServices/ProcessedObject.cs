using Independentsoft.Exchange;
using Evtalor.ExchangeWebServices.Delegates;
using Evtalor.ExchangeWebServices.Enumerations;
using Evtalor.ExchangeWebServices.Folders;
using Evtalor.RuntimeSupport;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Rebex.Net;

namespace Evtalor.ExchangeWebServices
{
    /// <summary>
    /// Records one processed mailbox, mailbox folder or public folder and the single overall result
    /// of the operation on it, so that delegates, permissions, exports and import errors share one
    /// result type. Each public constructor fills in only the properties its source provides and
    /// leaves the rest at the defaults.
    /// </summary>
    public sealed class ProcessedObject : ImportManager.IImportResult
    {
        #region - Constructor(s) -

        /// <summary>Private constructor that sets the defaults shared by all public constructors.</summary>
        private ProcessedObject(OperationType operation)
        {
            // All public constructors chain here. The result starts as Failed, so a constructor
            // that returns early or never assigns Result still reports failure rather than
            // success.
            Operation = operation;

            DisplayName = null;
            ObjectType = ApplyToObjectType.Unknown;
            Result = OperationResult.Failed;
            DelegatesResult = null;
            PermissionsResult = null;
        }

        #endregion

        #region - General Mailbox Delegates & Permissions -

        /// <summary>Creates a new instance from a <see cref="EWSMailbox"/>, <see cref="ApplyDelegatesResult"/> and <see cref="ApplyPermissionsResult"/>.
        /// The arguments defined here can vary depending on what was successful and what failed.</summary>
        public ProcessedObject(OperationType operation, EWSMailbox mailbox, ApplyDelegatesResult delegatesResult, ApplyPermissionsResult permissionsResult)
            : this(operation)
        {
            ObjectType = ApplyToObjectType.Mailbox;
            DisplayName = mailbox.DirectoryUser.DisplayOrCommonName;
            DelegatesResult = delegatesResult;
            PermissionsResult = permissionsResult;

            // Collects one result per sub-operation (delegates first, then permissions), and these
            // are combined into one overall result below. A null sub-result adds nothing, so it
            // neither passes nor fails the overall result.
            List<OperationResult> operationResults = new List<OperationResult>();

            // Check the delegate application result, take it as the first operation
            // relating to security access.

            if (delegatesResult != null)
            {
                // EWSCallResult.None means the delegate call reported no error, so it counts as
                // success. Every value not matched below is treated as a plain failure.
                if (delegatesResult.Result == EWSCallResult.None)
                {
                    operationResults.Add(OperationResult.Success);
                }
                else if (delegatesResult.Result == EWSCallResult.ImpersonationError)
                {
                    operationResults.Add(OperationResult.ImpersonationError);
                }
                else if (delegatesResult.Result == EWSCallResult.NoEWSServersFound)
                {
                    operationResults.Add(OperationResult.NoEWSServersFound);
                }
                else if (delegatesResult.Result == EWSCallResult.Cancelled)
                {
                    operationResults.Add(OperationResult.Cancelled);
                }
                else
                {
                    operationResults.Add(OperationResult.Failed);
                }
            }

            // Ok, if a result was set inside PermissionsResult (i.e. not a top-level exception)
            // then use that.

            if (permissionsResult != null)
            {
                // The permissions result is already an OperationResult, so it is added without
                // translation. Its value can include SuccessWithErrors.
                operationResults.Add(permissionsResult.Result);
            }

            // Finally - check the properties and see what they imply

            if (operationResults.Count > 0)
            {
                // How the entries are combined depends on EnumHelper.CalculateOverallResult. With
                // two entries, the delegates result comes first and the permissions result second.
                Result = EnumHelper.CalculateOverallResult(operationResults);
            }
            else
            {
                // Make sure result is set, it shouldn't be possible for this to occur.
                Result = OperationResult.Failed;
            }
        }

        #endregion

        #region - General Folder Permissions -

        /// <summary>Creates a new instance from a <see cref="Folder"/> and the EWS folder permissions.</summary>
        public ProcessedObject(OperationType operation, Folder folder, bool isPublicFolder, string displayName, ApplyPermissionsResult permissionsResult)
            : this(operation)
        {
            // The folder object itself is not read. The object type comes from isPublicFolder, and
            // the display name is taken from the caller as given.
            ObjectType = isPublicFolder ? ApplyToObjectType.PublicFolder : ApplyToObjectType.MailboxFolder;
            DisplayName = displayName;

            // With a permissions result, the overall result is exactly that result. Without one,
            // the result is Failed.
            if (permissionsResult != null)
            {
                PermissionsResult = permissionsResult;
                Result = permissionsResult.Result;
                return;
            }

            Result = OperationResult.Failed;
        }

        #endregion

        #region - Throw Exception Results  -

        /// <summary>Creates a new instance from a <see cref="EWSMailbox"/> and an Exception.</summary>
        public ProcessedObject(OperationType operation, EWSMailbox mailbox, Exception ex)
            : this(operation)
        {
            // The mailbox and its DirectoryUser must not be null, because the display name is read
            // from them before anything else.
            ObjectType = ApplyToObjectType.Mailbox;
            DisplayName = mailbox.DirectoryUser.DisplayOrCommonName;

            Result = OperationResult.ExceptionThrown;
            ThrownException = ex;
        }

        /// <summary>Creates a new instance from a <see cref="Folder"/> and an Exception.</summary>
        public ProcessedObject(OperationType operation, Folder folder, bool isPublicFolder, string displayName, Exception ex)
            : this(operation)
        {
            ObjectType = isPublicFolder ? ApplyToObjectType.PublicFolder : ApplyToObjectType.MailboxFolder;
            DisplayName = displayName;

            Result = OperationResult.ExceptionThrown;
            ThrownException = ex;
        }

        #endregion

        #region - Set Folder Permissions Import -

        /// <summary>Create a new instance that results from setting folder permissions.
        /// This constructor should only be used for processing an <see cref="IImportManager"/>
        /// result.</summary>
        public ProcessedObject(SetFolderPermissionsResult result)
            : this(OperationType.SetPermissions)
        {
            // ModifiedFolder can be null. In that case the object type stays Unknown, the display
            // name becomes the literal "Unknown", and PermissionsResult and Error stay null.
            ModifiedFolder folder = result.ModifiedFolder;

            // If there was no modified folder captured by the permissions operation
            // but there are errors in the result object, those errors will be transferred by the main
            // RunProcessAsync() method into the ProcessedObject.Error filed and at that point,
            // our DisplayName would still be Unknown since folder is NULL. This may or may not be an issue.
            if (folder != null)
            {
                ObjectType = folder.IsPublicFolder ? ApplyToObjectType.PublicFolder : ApplyToObjectType.MailboxFolder;
                DisplayName = folder.DisplayName;
                PermissionsResult = ApplyPermissionsResult.FromResult(result);
                Error = folder.Error;
            }
            else
            {
                ObjectType = ApplyToObjectType.Unknown;
                DisplayName = "Unknown";
            }

            if (result.Result == EWSCallResult.None)
            {
                // A call that reported no error is downgraded to SuccessWithErrors when some
                // permissions were skipped or invalid. That only applies when a folder was
                // captured, so a null folder counts as plain success.
                if (folder != null && folder.HasSkippedOrInvalidPermissions)
                {
                    Result = OperationResult.SuccessWithErrors;
                }
                else
                {
                    Result = OperationResult.Success;
                }
            }
            else if (result.Result == EWSCallResult.ImpersonationError)
            {
                Result = OperationResult.ImpersonationError;
            }
            else if (result.Result == EWSCallResult.NoEWSServersFound)
            {
                Result = OperationResult.NoEWSServersFound;
            }
            else if (result.Result == EWSCallResult.Cancelled)
            {
                Result = OperationResult.Cancelled;
            }
            else
            {
                Result = OperationResult.Failed;
            }
        }

        #endregion

        #region - Export -

        /// <summary>Create a new instance that records the results of an export (not a manifest export).</summary>
        public ProcessedObject(ExportManager.ExportResult result)
            : this(OperationType.Exported)
        {
            // Introspect the result to get the display name and type if available
            if (result.ExportedObject is EWSMailbox)
            {
                ObjectType = ApplyToObjectType.Mailbox;
                DisplayName = ((EWSMailbox)result.ExportedObject).DirectoryUser.DisplayOrCommonName;
            }
            else if (result.ExportedObject is Folder)
            {
                // Every exported Folder is recorded as a public folder, whatever kind of folder it
                // is. An exported object that is neither a mailbox nor a folder keeps type Unknown
                // and a null display name.
                ObjectType = ApplyToObjectType.PublicFolder;
                DisplayName = ((Folder)result.ExportedObject).DisplayName;
            }

            // The export result is stored whatever its outcome, so failed exports keep their
            // details too.
            ExportResult = result;

            if (result.Result == EWSCallResult.None)
            {
                Result = OperationResult.Success;
            }
            else if (result.Result == EWSCallResult.ImpersonationError)
            {
                Result = OperationResult.ImpersonationError;
            }
            else if (result.Result == EWSCallResult.NoEWSServersFound)
            {
                Result = OperationResult.NoEWSServersFound;
            }
            else if (result.Result == EWSCallResult.Cancelled)
            {
                Result = OperationResult.Cancelled;
            }
            else
            {
                Result = OperationResult.Failed;
            }

        }

        #endregion

        #region Import -

        /// <summary>Create a new instance that records an import error</summary>
        public ProcessedObject(ImportManager.ImportObjectError error)
            : this(OperationType.Imported)
        {
            // Introspect the result to get the display name and type if available
            if (error.Object is ImportManager.ImportableMailbox)
            {
                ObjectType = ApplyToObjectType.Mailbox;
                DisplayName = ((ImportManager.ImportableMailbox)error.Object).DisplayName;
            }
            else if (error.Object is ImportManager.ImportablePublicFolder)
            {
                ObjectType = ApplyToObjectType.PublicFolder;
                DisplayName = ((ImportManager.ImportablePublicFolder)error.Object).DisplayName;
            }
            else if (error.Object is ImportManager.ImportableFolder)
            {
                // This check has to come after the ImportablePublicFolder check. If
                // ImportablePublicFolder derives from ImportableFolder, swapping the order would
                // record public folders as mailbox folders.
                ObjectType = ApplyToObjectType.MailboxFolder;
                DisplayName = ((ImportManager.ImportableFolder)error.Object).DisplayName;
            }

            if (error.ThrownException != null)
            {
                this.ThrownException = error.ThrownException;

                // A missing-server exception is reported as NoEWSServersFound, the same result the
                // other constructors give for that case. Any other exception becomes
                // ExceptionThrown.
                if (this.ThrownException is Exceptions.NoEWSServersException)
                {
                    Result = OperationResult.NoEWSServersFound;
                }
                else
                {
                    Result = OperationResult.ExceptionThrown;
                }
            }
            else
            {
                // An import error with no exception attached is still recorded as a failure.
                Result = OperationResult.Failed;
            }
        }


        #endregion

        #region - IImportResult Properties -

        /// <summary>
        /// Only an exact Success counts here. SuccessWithErrors, Cancelled and every other result
        /// count as unsuccessful.
        /// </summary>
        bool ImportManager.IImportResult.Success => this.Result == OperationResult.Success;

        #endregion

        #region - Properties -

        /// <summary>The type of operation that was performed for this result.</summary>
        public OperationType Operation { get; }

        /// <summary>The display name that represents the object.</summary>
        public string DisplayName { get; }

        /// <summary>The type of AD object to which the record refers.</summary>
        public ApplyToObjectType ObjectType { get; }

        /// <summary>The result of performing an operation on the parent object.</summary>
        public OperationResult Result { get; }

        /// <summary>The results of the EWS delegates operation.</summary>
        public ApplyDelegatesResult DelegatesResult { get; }

        /// <summary>The results of the EWS permissions operation.</summary>
        public ApplyPermissionsResult PermissionsResult { get; }

        /// <summary>The underlying EWS export data.</summary>
        public ExportManager.ExportResult ExportResult { get; }

        /// <summary>If populated, this is an extended error string that is passed on
        /// from the processing result object.</summary>
        public string Error { get; }

        /// <summary>If populated, an exception was thrown that caused the process
        /// of delegates or permissions to fail before the result set was
        /// attained.</summary>
        public Exception ThrownException { get; }

        #endregion
    }
}
