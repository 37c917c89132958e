using System;
using System.Collections.Generic;
using Evtalor.ExchangeWebServices.Enumerations;
using Evtalor.ExchangeWebServices.Exceptions;
using Independentsoft.Exchange;
using Folder = Independentsoft.Exchange.Folder;

namespace Evtalor.ExchangeWebServices.Folders
{
    /// <summary>
    /// Describes the results of setting folder permissions via EWS
    /// </summary>
    public class SetFolderPermissionsResult
    {
        /// <summary>
        /// Used by the factory for a missing imported row, where no native folder exists.
        /// Exceptions stays null rather than an empty list, so callers must check for null.
        /// </summary>
        internal SetFolderPermissionsResult(ModifiedFolder modifiedFolder, EWSCallResult result)
        {
            Result = result;

            ModifiedFolder = modifiedFolder;
            Exceptions = null;
        }

        internal SetFolderPermissionsResult(Folder folder, DefaultFolder type, bool isPublicFolder, EWSCallResult result)
        {
            ModifiedFolder = new ModifiedFolder(folder, type, isPublicFolder);
            Result = result;
            Exceptions = null;
        }

        /// <summary>
        /// A single caught exception always yields ExceptionThrown, unless it is a
        /// NoEWSServersException, which is reported as NoEWSServersFound instead.
        /// </summary>
        internal SetFolderPermissionsResult(Folder folder, DefaultFolder type, bool isPublicFolder, Exception exception)
            : this(folder, type, isPublicFolder, EWSCallResult.ExceptionThrown)
        {
            Exceptions = new List<Exception>(1)
            {
                exception
            };

            // This check must run after the chained constructor has set Result, or that
            // constructor would overwrite the more specific value.
            if (exception is NoEWSServersException)
            {
                Result = EWSCallResult.NoEWSServersFound;
            }
        }

        /// <summary>
        /// Starts as Failure and becomes ExceptionThrown only when the list holds at least one
        /// exception. A null or empty list leaves Failure, and Exceptions keeps whatever was
        /// passed, null included.
        /// </summary>
        internal SetFolderPermissionsResult(Folder folder, DefaultFolder type, bool isPublicFolder, IList<Exception> exceptions)
            : this(folder, type, isPublicFolder, EWSCallResult.Failure)
        {
            Exceptions = exceptions;

            if (!exceptions.IsNullOrEmpty())
            {
                Result = EWSCallResult.ExceptionThrown;
            }
        }

        /// <summary>
        /// Gets the result of the SetFolderPermissions call
        /// </summary>
        public EWSCallResult Result { get; private set; }

        /// <summary>
        /// Gets the folder after the permission level has been set
        /// </summary>
        public ModifiedFolder ModifiedFolder { get; private set; }

        /// <summary>
        /// Gets any exceptions that were caught by the EWS library
        /// </summary>
        public IList<Exception> Exceptions { get; private set; }

        #region Factory Methods

        /// <summary>
        /// Creates a result indicating that Configuration Manager could not find the specified row (indicated by the ImportableFolder argument) in the source file, so the method could not attempt
        /// to add or modify any permissions
        /// </summary>
        /// <param name="folder">Native folder representing the missing row</param>
        /// <param name="isPublicFolder">Whether the folder belongs to the Public Folder root</param>
        /// <returns>A completed result indicating the failure to perform the operation</returns>
        public static SetFolderPermissionsResult FromMissingImported(ImportManager.ImportableFolder folder, bool isPublicFolder)
        {
            // No EWS call was made for a missing row, so the result is Failure and never
            // ExceptionThrown.
            var modifiedFolder = ModifiedFolder.FromMissingImported(folder, isPublicFolder);

            return new SetFolderPermissionsResult(modifiedFolder, EWSCallResult.Failure);
        }

        /// <summary>
        /// Creates a result indicating an exception was thrown at the EWS library level
        /// </summary>
        /// <param name="obj">EWS object the operation tried to complete on</param>
        /// <param name="folder">Native EWS folder the operation tried to complete on</param>
        /// <param name="isPublicFolder">Whether the folder belongs to the Public Folder root</param>
        /// <param name="ex">Exception that was caught at the EWS library level</param>
        /// <returns>A completed result indicating that an exception was thrown by the EWS library</returns>
        public static SetFolderPermissionsResult FromException(IEWSObject obj, Folder folder, bool isPublicFolder, Exception ex)
        {
            // Determine what default folder type this folder is for the given object
            var type = obj.DetermineDefaultFolderType(folder);

            // Goes through the single-exception constructor, so a NoEWSServersException turns into
            // NoEWSServersFound here as well.
            return new SetFolderPermissionsResult(folder, type, isPublicFolder, ex);
        }

        #endregion
    }
}
