/*
 * Extension methods on IEWSObject that work with folders over EWS: listing child folders, loading
 * a folder with its permissions, and converting folder ids between hex entry ids and EWS ids. Each
 * operation gets the object's servers from GetServers(true) and tries them in order, logging each
 * failure through ApplicationLog. Every operation runs inside an AuditedBlock tied to its own
 * EWSOperation, which collects progress lines and a final method result. Apart from the Guard
 * argument checks, failures are mostly logged and turned into a null or error result rather than
 * thrown.
 */
using System; 
using System.Collections.Generic;
using Independentsoft.Exchange;
using Evtalor.ExchangeWebServices.Enumerations;
using Evtalor.ExchangeWebServices.Exceptions;
using Evtalor.ExchangeWebServices.Folders;
using Evtalor.ExchangeWebServices.Mailboxes;
using Evtalor.ExchangeWebServices.Operations;
using Evtalor.ExchangeWebServices.Permissions;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.Enumerations;

namespace Evtalor.ExchangeWebServices
{
    using Common;

    #region IEWSObjectExtensions
    public static class IEWSObjectExtensions
    {
        /// <summary>
        /// Returns a GetFoldersResult in every case that reaches the catch blocks: the folders from
        /// the first server that answers, an ImpersonationError result, or an error result carrying
        /// the collected exceptions.
        /// </summary>
        public static GetFoldersResult GetChildFolders(this IEWSObject obj, Folder parentFolder, FindFoldersFlags flags = FindFoldersFlags.None)
        {
            Guard.NotNull("obj", obj);
            Guard.NotNull("parentFolder", parentFolder);

            GetFoldersResult result = null;

            EWSOperation operation = new EWSOperation(
                needAtom: true,
                name: "IEWSObject.GetChildFolders");

            using (AuditedBlock log = new AuditedBlock(operation))
            {
                // The flag check only picks the wording of the log line. The flags themselves are
                // passed unchanged to the service call.
                if (EnumHelper.IsFindingSubFolders(flags))
                    log.WriteLine("Fetching the child folders (including all sub-folders) of folder '{0}' for '{1}' ({2})...", parentFolder.DisplayName, obj.DisplayName, obj.DisplayType);
                else
					log.WriteLine("Fetching the child folders of folder '{0}' for '{1}' ({2})...", parentFolder.DisplayName, obj.DisplayName, obj.DisplayType);

				try
				{
					// If the object has no servers, this can raise NoEWSServersException, which
					// the outer catch turns into an error result.
					EWSServerCollection servers = obj.GetServers(true);
					var allExceptions = new List<Exception>();

					foreach (EWSServer server in servers)
					{
						// The service is obtained outside the inner try. If getting it throws, the
						// loop ends, the outer catch logs it as Critical, and no further servers
						// are tried.
						Service service = server.GetServiceForImpersonation(RequestServerVersion.Exchange2007_SP1, true);

						try
						{
							FindFoldersResult childFolders = service.GetChildFolders(parentFolder, flags);

							// Records the server and service that worked on the object before the
							// result is built.
							obj.SetLastUsedServer(server, service);

							result = new GetFoldersResult(obj, parentFolder, childFolders);
							// The loop stops at the first server that returns folders.
							break;
						}
						catch (Exception ex)
						{
							ApplicationLog.WriteFrameworkException(ex, operation, ExceptionLogLevel.Alarm);
                            
							// FromException gives null for exceptions that carry no web response.
							// Such exceptions are only added to the list, and the next server is
							// tried.
							WebExceptionWrapper wrapper = WebExceptionWrapper.FromException(ex);

							if (wrapper != null)
							{
								wrapper.WriteExtendedDetails();

								// An impersonation error ends the loop at once with a result that
								// has no folder. That exception is not added to allExceptions.
								if (wrapper.IsImpersonationError(service))
								{
									result = new GetFoldersResult(obj, null, EWSCallResult.ImpersonationError);
									break;
								}
							}

							allExceptions.Add(ex);
						}
					}

					// A null result here means every server failed without an impersonation error.
					// An empty server collection also gives a null result, in which case
					// allExceptions is empty.
					if (result == null)
						result = new GetFoldersResult(obj, parentFolder, allExceptions);
				}
				catch (NoEWSServersException noServerException)
				{
					ApplicationLog.WriteFrameworkException(noServerException, operation, ExceptionLogLevel.Alarm);
					result = new GetFoldersResult(obj, parentFolder, noServerException);
				}
				catch (Exception ex)
				{
					ApplicationLog.WriteFrameworkException(ex, operation, ExceptionLogLevel.Critical);
					result = new GetFoldersResult(obj, parentFolder, ex);
				}
				finally
				{
					// Each path above assigns result before this block runs. The log line is then
					// chosen by whether the call succeeded, carries exceptions, or has only a
					// result code.
					string errorResult = result.Result.ToEnglishName();
                    
					if (result.Result == EWSCallResult.Success)
                        log.SetMethodResult("Success => Loaded {0} child folder(s)", result.Folders.Count);
                    else if (result.Exceptions != null)
                        log.SetMethodResult("{0} => {1} exception(s)", errorResult, result.Exceptions.Count);
                    else
                        log.SetMethodResult(errorResult);
                }
            }

            return result;
        }

        /// <summary>
        /// Convenience overload that takes the folder's id and display name from an existing
        /// Folder.
        /// </summary>
        public static Folder GetFolderWithPermissions(this IEWSObject obj, Folder basis)
        {
            Guard.NotNull("obj", obj);
            Guard.NotNull("basis", basis);
            return GetFolderWithPermissions(obj, basis.FolderId, basis.DisplayName);
        }

        /// <summary>
        /// Returns the loaded folder from the first server that succeeds, or null if every server
        /// fails.
        /// </summary>
        public static Folder GetFolderWithPermissions(this IEWSObject obj, FolderId id, string displayName)
        {
            Guard.NotNull("obj", obj);
            Guard.NotNull("id", id);

            Folder result = null;

            EWSOperation operation = new EWSOperation(
                needAtom: true,
                name: "FolderPermissions.GetFolderWithPermissions");

            using (AuditedBlock log = new AuditedBlock(operation))
            {
                log.WriteLine("Loading folder '{0}' with permissions...", displayName);

                // Unlike the other methods, this call sits outside any try, so a
                // NoEWSServersException reaches the caller.
                EWSServerCollection servers = obj.GetServers(true);

                foreach (EWSServer server in servers)
                {
                    try
                    {
                        // Here the service is obtained inside the try, with false as the second
                        // argument. A failure to get a service therefore just moves on to the next
                        // server.
                        Service service = server.GetServiceForImpersonation(RequestServerVersion.Exchange2007_SP1, false);

                        result = service.GetFolderWithRetry(id, true);
                        obj.SetLastUsedServer(server, service);

                        log.WriteLine("Folder loaded with permissions:");
                        log.WriteLine(" => Display Name: {0}", result.DisplayName);
                        log.WriteLine(" => Class: {0}", result.FolderClass);
                        log.WriteLine(" => Child Folder Count: {0}", result.ChildFolderCount);
                        log.WriteLine(" => Is Hidden: {0}", result.IsHidden);
                        break;
                    }
                    catch (Exception ex)
                    {
                        // Every failure is logged as Critical and swallowed, so the caller only
                        // sees a null result.
                        ApplicationLog.WriteFrameworkException(ex, operation, ExceptionLogLevel.Critical);
                    }
                }

                if (result != null)
                    log.SetMethodResult("The folder was successfully loaded");
                else
                    log.SetMethodResult("ERROR: Failed to load the folder");
            }

            return result;
        }

        /// <summary>
        /// Converts a hex entry id into an EWS FolderId, or returns null if no server gives a
        /// usable conversion.
        /// </summary>
        public static FolderId GetFolderIdFromEntryId(this IEWSObject obj, string entryId, bool isPublicFolder)
        {
            Guard.NotNull("obj", obj);
            Guard.NotNullEmptyOrWhitespace("entryId", entryId);

            FolderId result = null;

            EWSOperation operation = new EWSOperation(
                needAtom: true,
                name: "IEWSObject.GetFolderIdFromEntryId");

            using (AuditedBlock log = new AuditedBlock(operation))
            {
                try
                {
                    EWSServerCollection servers = obj.GetServers(true);

                    // The loop has no break, so it tries every server. The last server whose
                    // conversion yields an id decides the result, and a later failure leaves an
                    // earlier value in place.
                    foreach (EWSServer server in servers)
                    {
                        Service service = null;
                        SourceId alternateId = null;

                        // Public folders are converted through AlternatePublicFolderId on an
                        // impersonation service. Mailbox folders need the mailbox's email address,
                        // which GetServiceAndMailbox supplies together with the service.
                        if (isPublicFolder)
                        {
                            service = server.GetServiceForImpersonation(RequestServerVersion.Exchange2007_SP1, true);
                            alternateId = new AlternatePublicFolderId(IdFormat.HexEntryId, entryId);
                        }
                        else
                        {
                            Mailbox mailbox;
                            server.GetServiceAndMailbox(true, out service, out mailbox);
                            alternateId = new AlternateId(IdFormat.HexEntryId, entryId, mailbox.EmailAddress);
                        }

                        try
                        {
                            // ThrowForAll turns any invalid response into an exception. The catch
                            // below logs it as Alarm and moves on to the next server.
                            ConvertIdResponse conversion = service.ConvertIdWithRetry(alternateId, IdFormat.EwsId)
                                .Validate<ConvertIdResponse>(
                                    service: service,
                                    action: InvalidResponseAction.ThrowForAll,
                                    auditedBlock: log);

                            // The Id field is preferred and FolderId is the fallback. If both are
                            // null, result keeps its previous value.
                            if (conversion.AlternateId.Id != null)
                                result = new FolderId(conversion.AlternateId.Id);
                            else if (conversion.AlternateId.FolderId != null)
                                result = new FolderId(conversion.AlternateId.FolderId);
                        }
                        catch (Exception ex)
                        {
                            ApplicationLog.WriteFrameworkException(ex, operation, ExceptionLogLevel.Alarm);
                        }
                    }
                }
                catch (NoEWSServersException noServerException)
                {
                    ApplicationLog.WriteFrameworkException(noServerException, operation, ExceptionLogLevel.Alarm);
                }
                catch (Exception ex)
                {
                    ApplicationLog.WriteFrameworkException(ex, operation, ExceptionLogLevel.Critical);
                }
            }

            return result;
        }

        /// <summary>
        /// The reverse of GetFolderIdFromEntryId: converts an EWS folder id into a hex entry id
        /// string, or returns null.
        /// </summary>
        public static string GetEntryIdFromFolderId(this IEWSObject obj, FolderId id, bool isPublicFolder)
        {
            Guard.NotNull("obj", obj);
            Guard.NotNull("id", id);

            string result = null;

            EWSOperation operation = new EWSOperation(
                needAtom: true,
                name: "IEWSObject.GetEntryIdFromFolderId");

            using (AuditedBlock log = new AuditedBlock(operation))
            {
                try
                {
                    EWSServerCollection servers = obj.GetServers(true);

                    // As with the entry id conversion, every server is tried with no break, and
                    // the last successful conversion wins.
                    foreach (EWSServer server in servers)
                    {
                        Service service = null;
                        SourceId inputAlternateId = null;

                        if (isPublicFolder)
                        {
                            service = server.GetServiceForImpersonation(RequestServerVersion.Exchange2007_SP1, true);
                            inputAlternateId = new AlternatePublicFolderId(IdFormat.EwsId, id.Id);
                        }
                        else
                        {
                            Mailbox mailbox;
                            server.GetServiceAndMailbox(true, out service, out mailbox);
                            inputAlternateId = new AlternateId(IdFormat.EwsId, id.Id, mailbox.EmailAddress);
                        }

                        try
                        {
                            ConvertIdResponse conversion = service.ConvertIdWithRetry(inputAlternateId, IdFormat.EntryId)
                                .Validate<ConvertIdResponse>(
                                    service: service,
                                    action: InvalidResponseAction.ThrowForAll,
                                    auditedBlock: log);

                            // The EntryId format comes back as base64, so it is decoded to bytes
                            // and written out as hex. For example, "AAE=" decodes to bytes 00 01
                            // and is written as "0001".
                            if (conversion.AlternateId.Id != null)
                                result = Convert.FromBase64String(conversion.AlternateId.Id).EncodeToHexString();
                            else if (conversion.AlternateId.FolderId != null)
                                result = Convert.FromBase64String(conversion.AlternateId.FolderId).EncodeToHexString();
                        }
                        catch (Exception ex)
                        {
                            ApplicationLog.WriteFrameworkException(ex, operation, ExceptionLogLevel.Alarm);
                        }
                    }
                }
                catch (NoEWSServersException noServerException)
                {
                    ApplicationLog.WriteFrameworkException(noServerException, operation, ExceptionLogLevel.Alarm);
                }
                catch (Exception ex)
                {
                    ApplicationLog.WriteFrameworkException(ex, operation, ExceptionLogLevel.Critical);
                }
            }

            return result;
        }

		/// <summary>
		/// Only an EWSMailbox can work out the default folder type. Any other object, or a null obj
		/// (which has no Guard check here), gives DefaultFolder.None.
		/// </summary>
		public static DefaultFolder DetermineDefaultFolderType(this IEWSObject obj, Folder folder)
		{
			var mailbox = obj as EWSMailbox;
			if (mailbox != null)
				return mailbox.DetermineDefaultFolderType(folder);

			return DefaultFolder.None;
		}
	}
    #endregion
}
