/*
 * Reads a user's mailbox folder tree over the web services connection, stores the entry ids of the
 * standard folders, and reads or replaces the mailbox's delegates. Each public operation gets the
 * known servers from the base class, tries them in order until one answers, records that server as
 * last used, and folds any failures into a result object while an audited block logs the outcome.
 * GetFolders passes the entry ids it fetches to SetExtendedProperties, which fills the folder-id
 * fields that DetermineDefaultFolderType later compares against. InitialiseForImport must run with
 * paths enabled before GetFolderFromPath or the path-based GetFolderWithPermissions can find
 * anything.
 */
using System;
using System.Collections.Generic;
using Evtalor.ExchangeWebServices.Delegates;
using Evtalor.ExchangeWebServices.Enumerations;
using Evtalor.ExchangeWebServices.Exceptions;
using Evtalor.ExchangeWebServices.Folders;
using Evtalor.ExchangeWebServices.Operations;
using Independentsoft.Exchange;
using ExchangeFolder = Independentsoft.Exchange.Folder;
using Evtalor.Common;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.Enumerations;
using Evtalor.RuntimeSupport.Operations;
using Evtalor.RuntimeSupport.ActiveDirectory;

namespace Evtalor.ExchangeWebServices
{
  /// <summary>
  /// Object that represents an Exchange Web Services connection to a mailbox.
  /// </summary>
  public class EWSMailbox : EWSUser, IEWSObject
  {
    /// <summary>
    /// Type codes matched by SetExtendedProperties against the two-byte type field of each entry in
    /// the additional entry id blob; a code not listed here is skipped.
    /// </summary>
    private class Constants
    {
      // The ExtendedProperty constants

      internal const int RSF_PID_RSS_SUBSCRIPTION = 0x8001; // http://msdn2.microsoft.com/en-us/library/cc841924.aspx
      internal const int RSF_PID_SEND_AND_TRACK = 0x8002; // http://msdn2.microsoft.com/en-us/library/cc841939.aspx
      internal const int RSF_PID_TODO_SEARCH = 0x8004; // http://msdn2.microsoft.com/en-us/library/cc841030.aspx
      internal const int RSF_PID_CONV_ACTIONS = 0x8006; // http://msdn2.microsoft.com/en-us/library/cc841950.aspx
      internal const int RSF_PID_SUGGESTED_CONTACTS = 0x8008; // http://msdn2.microsoft.com/en-us/library/cc841255.aspx
      internal const int RSF_PID_CONTACT_SEARCH = 0x8009; // http://msdn2.microsoft.com/en-us/library/cc841224.aspx
      internal const int RSF_PID_BUDDYLIST_PDLS = 0x800A; // http://msdn2.microsoft.com/en-us/library/cc841420.aspx
      internal const int RSF_PID_BUDDYLIST_CONTACTS = 0x800B; // http://msdn2.microsoft.com/en-us/library/cc842190.aspx
    }

    #region EWSMailbox Fields

    /// <summary>
    /// Maps a lower-cased folder path to its folder; built only by InitialiseForImport when loading
    /// by paths, and null until then.
    /// </summary>
    private Dictionary<string, ExchangeFolder> mFolderLookup;
    /// <summary>
    /// Entry ids of the standard folders as base64 strings, set by SetExtendedProperties and
    /// compared by LookupDefaultFolderFromEntryId; a field stays null when the server did not
    /// return that id.
    /// </summary>
    private string mInboxFolderId;
    private string mCalendarFolderId;
    private string mContactsFolderId;
    private string mDraftsFolderId;
    private string mJournalFolderId;
    private string mNotesFolderId;
    private string mOutboxFolderId;
    private string mSentMailFolderId;
    private string mRootFolderId;
    private string mTasksFolderId;
    private string mDeletedItemsFolderId;
    /// <summary>
    /// Filled by position from the multi-valued additional entry id property, so each field depends
    /// on the order of its values.
    /// </summary>
    private string mConflictsFolderId;
    private string mSyncIssuesFolderId;
    private string mLocalFailuresFolderId;
    private string mServerFailuresFolderId;
    private string mJunkEmailItemsFolderId;
    /// <summary>
    /// Filled by parsing the binary additional entry id blob; each holds the base64 of one entry's
    /// data bytes.
    /// </summary>
    private string mRSSSubscriptionsFolderId;
    private string mTrackedMailProcessingFolderId;
    private string mToDoSearchFolderId;
    private string mConversationActionSettingsFolderId;
    private string mSuggestedContactsFolderId;
    private string mContactsSearchFolderId;
    private string mInstantMessagingContactListsFolderId;
    private string mInstantMessagingContactsFolderId;

    #endregion

    #region EWSMailbox Constructor

    /// <summary>
    /// Constructs an EWSMailbox using a directory object.
    /// </summary>
    /// <param name="user">The directory object for the user.</param>
    /// <param name="environment">The EWS environment for the user.</param>
    public EWSMailbox(ADUser user, EWSEnvironment environment)
      : base(user, environment)
    {
    }

    #endregion

    #region EWSMailbox Folder Methods

    /// <summary>
    /// Gets the folders for the mailbox.
    /// </summary>
    /// <param name="flags">The flags indicating what to get.</param>
    /// <returns>The result of the of the get folders operation.</returns>
    public GetFoldersResult GetFolders(FindFoldersFlags flags = FindFoldersFlags.None)
    {
      // The mailbox root is the starting point, so the result covers the primary mailbox and not
      // the archive.
      return GetFolders(StandardFolder.MailboxRoot, flags);
    }

    /// <summary>
    /// Gets the archive folders for a mailbox.
    /// </summary>
    /// <param name="flags">The flags indicating what to get.</param>
    /// <returns>The result of the of the get folders operation.</returns>
    public GetFoldersResult GetArchiveFolders(FindFoldersFlags flags = FindFoldersFlags.None)
    {
      // Same path as GetFolders, but rooted at the online archive.
      return GetFolders(StandardFolder.ArchiveRoot, flags);
    }

    /// <summary>
    /// Tries each server in turn: the first one that lists the child folders and returns the
    /// standard folders ends the loop and becomes the last used server. A cancel or an
    /// impersonation error also ends the loop at once, while any other exception is kept so the
    /// next server can be tried. If no server succeeds, the result carries every collected
    /// exception.
    /// </summary>
    private GetFoldersResult GetFolders(StandardFolder rootStandardFolder, FindFoldersFlags flags)
    {
      GetFoldersResult result = null;
      EWSOperation operation = new EWSOperation("EWSMailbox.GetFolders", true);

      using (AuditedBlock block = new AuditedBlock(operation))
      {
        // Used only in the log line, so the audit shows whether the archive or the primary root
        // was read.
        string folderType = (rootStandardFolder == StandardFolder.ArchiveRoot) ? "archive root" : "root";

        // The flags decide whether FindChildFolders walks the whole tree or one level, and the log
        // text follows the same choice.
        if (flags.IsFindingSubFolders())
        {
          block.WriteLine("Fetching the {0} folder and all sub-folders for mailbox '{1}'...", folderType, this.DirectoryUser.DisplayOrCommonName);
        }
        else
        {
          block.WriteLine("Fetching the {0} folder and immediate sub-folders for mailbox '{1}'...", folderType, this.DirectoryUser.DisplayOrCommonName);
        }

        try
        {
          // An exception thrown here, such as NoEWSServersException, skips the loop and is handled
          // by the outer catch blocks.
          EWSServerCollection servers = GetServers(true);
          List<Exception> exceptions = new List<Exception>();

          foreach (EWSServer server in servers)
          {
            Service service;
            Mailbox exchangeMailbox;
            // This call sits outside the inner try, so an exception from it ends the whole
            // operation through the outer catch instead of moving on to the next server.
            server.GetServiceAndMailbox(true, out service, out exchangeMailbox);

            try
            {
              var folderSpecifier = new ExchangeFolder(rootStandardFolder, exchangeMailbox);
              // The same shape object is reused below; the entry id properties are added only
              // after FindChildFolders, so the tree walk does not request them for every child
              // folder.
              var properties = FolderUtilities.GetShapeForFolders(false);

              // Passes the flags straight through, so their sub-folder choice decides how deep the
              // returned tree goes.
              FindFoldersResult findFoldersResult = service.FindChildFolders(folderSpecifier, properties, flags);
              // A cancel breaks out without trying other servers; any other non-success result is
              // turned into an exception so the catch can record it and move on to the next
              // server.
              if (findFoldersResult.Result == EWSCallResult.Cancelled)
              {
                result = new GetFoldersResult(this, null, EWSCallResult.Cancelled);
                break;
              }
              else if (findFoldersResult.Result != EWSCallResult.Success)
              {
                throw new ApplicationException("Unexpected result from FolderUtilities.FindFolders(): " + findFoldersResult.Result.ToEnglishName());
              }

              // These six properties, read from the returned folders, carry the entry ids of the
              // calendar, contacts, drafts, journal, notes and tasks folders that
              // SetExtendedProperties stores.
              properties.PropertyPaths.Add(FolderUtilities.PropertyTags.PidTagIpmAppointmentEntryId);
              properties.PropertyPaths.Add(FolderUtilities.PropertyTags.PidTagIpmContactEntryId);
              properties.PropertyPaths.Add(FolderUtilities.PropertyTags.PidTagIpmDraftsEntryId);
              properties.PropertyPaths.Add(FolderUtilities.PropertyTags.PidTagIpmJournalEntryId);
              properties.PropertyPaths.Add(FolderUtilities.PropertyTags.PidTagIpmNoteEntryId);
              properties.PropertyPaths.Add(FolderUtilities.PropertyTags.PidTagIpmTaskEntryId);

              // The plain list is read by position and the extended form is a binary blob parsed
              // entry by entry in SetExtendedProperties.
              properties.PropertyPaths.Add(FolderUtilities.PropertyTags.PidTagAdditionalRenEntryIds);
              properties.PropertyPaths.Add(FolderUtilities.PropertyTags.PidTagAdditionalRenEntryIdsEx);

              List<FolderId> folderIds = new List<FolderId>();
              // The order of this list is relied on below: index 0 is the root, then inbox,
              // outbox, sent items and deleted items. Inserting or reordering an id would assign
              // entry ids to the wrong folders.
              folderIds.Add(new StandardFolderId(rootStandardFolder));
              folderIds.Add(new StandardFolderId(StandardFolder.Inbox));
              folderIds.Add(new StandardFolderId(StandardFolder.Outbox));
              folderIds.Add(new StandardFolderId(StandardFolder.SentItems));
              folderIds.Add(new StandardFolderId(StandardFolder.DeletedItems));

              IList<FolderInfoResponse> folders = service.GetFolders(folderIds, properties);

              // Each response is assumed to hold one folder; an empty response would throw here
              // and be caught as a failure of this server.
              ExchangeFolder rootExchangeFolder = folders[0].Folders[0];
              ExchangeFolder inboxExchangeFolder = folders[1].Folders[0];
              ExchangeFolder outboxExchangeFolder = folders[2].Folders[0];
              ExchangeFolder sentMailExchangeFolder = folders[3].Folders[0];
              ExchangeFolder deletedItemsExchangeFolder = folders[4].Folders[0];

              // The inbox's own property list becomes the single input to SetExtendedProperties,
              // so its own entry id is stored as the inbox id.
              ExtendedPropertyList inboxProperties = inboxExchangeFolder.ExtendedProperties;

              // The entry ids of the root, outbox, sent items and deleted items folders are added
              // to the inbox's list under the tags SetExtendedProperties expects, so one pass
              // stores every standard folder id.
              inboxProperties.Add(new ExtendedProperty(FolderUtilities.PropertyTags.PidTagIpmSubtreeEntryId, rootExchangeFolder.EntryId));
              inboxProperties.Add(new ExtendedProperty(FolderUtilities.PropertyTags.PidTagIpmOutboxEntryId, outboxExchangeFolder.EntryId));
              inboxProperties.Add(new ExtendedProperty(FolderUtilities.PropertyTags.PidTagIpmSentMailEntryId, sentMailExchangeFolder.EntryId));
              inboxProperties.Add(new ExtendedProperty(FolderUtilities.PropertyTags.PidTagIpmWastebasketEntryId, deletedItemsExchangeFolder.EntryId));
              SetExtendedProperties(inboxProperties);

              // Built from the root folder and the tree found earlier, so the result's folder
              // count reflects FindChildFolders.
              result = new GetFoldersResult(this, rootExchangeFolder, findFoldersResult);

              // Remembers which server answered; only a successful attempt reaches this line.
              SetLastUsedServer(server, service);
              break;
            }
            catch (Exception ex)
            {
              ApplicationLog.WriteFrameworkException(ex, operation);

              WebExceptionWrapper webException = WebExceptionWrapper.FromException(ex);
              if (webException != null)
              {
                webException.WriteExtendedDetails(true);

                // An impersonation failure stops the loop instead of trying further servers, and
                // is reported as its own result rather than as a list of exceptions.
                if (webException.IsImpersonationError(service))
                {
                  result = new GetFoldersResult(this, null, EWSCallResult.ImpersonationError);
                  break;
                }
              }

              exceptions.Add(ex);
            }
          }

          // Still null only when every server threw a non-impersonation exception, or when there
          // were no servers to loop over, in which case the exception list is empty.
          if (result == null)
          {
            result = new GetFoldersResult(this, null, exceptions);
          }
        }
        catch (NoEWSServersException ex)
        {
          ApplicationLog.WriteFrameworkException(ex, operation);
          result = new GetFoldersResult(this, null, ex);
        }
        catch (Exception ex)
        {
          // Logged at a lower level than the per-server exceptions above, and ends the call with a
          // result holding just this exception.
          ApplicationLog.WriteFrameworkException(ex, operation, ExceptionLogLevel.ErrorButNotSevere);
          result = new GetFoldersResult(this, null, ex);
        }
        finally
        {
          // Every path above assigns result before this runs, so it is never null here.
          string resultString = EnumFormat.ToEnglishName(result.Result);

          if (result.Result == EWSCallResult.Success)
          {
            // The success summary includes the number of folders loaded; a failure with collected
            // exceptions includes their count instead.
            block.SetMethodResult("Success => Loaded {0} folder(s)", result.Folders.Count);
          }
          else if (result.Exceptions != null)
          {
            block.SetMethodResult("{0} => {1} exception(s)", resultString, result.Exceptions.Count);
          }
          else
          {
            block.SetMethodResult(resultString);
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Looks the path up in the import lookup, so InitialiseForImport must already have run with
    /// paths enabled. A path not in the lookup returns null; a null, empty or whitespace path is
    /// rejected by the guard.
    /// </summary>
    public ExchangeFolder GetFolderWithPermissions(string path)
    {
      Guard.NotNullEmptyOrWhitespace("path", path);

      ExchangeFolder exchangeFolder = GetFolderFromPath(path);
      if (exchangeFolder != null)
      {
        // Hands the resolved folder to the overload that takes a folder.
        return this.GetFolderWithPermissions(exchangeFolder);
      }

      return null;
    }

    /// <summary>
    /// Reads the folder tree and, when loading by paths, indexes every folder by its lower-cased
    /// path for GetFolderFromPath. The folder list is cleared before returning, so callers get the
    /// call result but not the folders.
    /// </summary>
    internal GetFoldersResult InitialiseForImport(bool loadingUsingPaths)
    {
      // The flags are built from the same choice, so loading by paths requests a tree deep enough
      // for the lookup.
      GetFoldersResult exchangeFolders = GetFolders(loadingUsingPaths.BuildFindFolderFlags(false));

      if (loadingUsingPaths == true)
      {
        List<ExchangeFolder> folders = exchangeFolders.GetAllFolders();
        if (folders != null)
        {
          // Sized to the folder count because each folder adds one entry.
          mFolderLookup = new Dictionary<string, ExchangeFolder>(folders.Count);
          foreach (ExchangeFolder folder in folders)
          {
            // Paths are lower-cased so that, for example, "Inbox/Projects" and "inbox/projects"
            // give the same key. Two folders whose paths differ only in case produce the same key,
            // and Add then throws an ArgumentException.
            string path = folder.DeterminePath(folders, this).ToLowerInvariant();
            mFolderLookup.Add(path, folder);
          }
        }
      }

      // The folders themselves are not kept; only the lookup above is needed for the import.

      exchangeFolders.Folders.Clear();

      // Folders is now empty; the standard folder ids stored by GetFolders and the path lookup
      // remain on this object.
      return exchangeFolders;
    }

    /// <summary>
    /// Lower-cases the path to match the keys built in InitialiseForImport and returns null when
    /// the path is not found. It throws if the lookup was never built.
    /// </summary>
    internal ExchangeFolder GetFolderFromPath(string path)
    {
      string pathLower = path.ToLowerInvariant();
      ExchangeFolder folder;

      mFolderLookup.TryGetValue(pathLower, out folder);

      return folder;
    }

    #endregion

    #region EWSMailbox Delegates Methods

    /// <summary>
    /// Uses the same server loop as GetFolders: the first server that returns a response that
    /// passes validation wins, an impersonation error stops the loop, and other exceptions are
    /// collected for the final result.
    /// </summary>
    public GetDelegatesResult GetDelegates()
    {
      GetDelegatesResult result = null;
      EWSOperation operation = new EWSOperation("EWSMailbox.GetDelegates", true);

      using (AuditedBlock block = new AuditedBlock(operation))
      {
        block.WriteLine("Fetching the delegates for user '{0}'...", this.DirectoryUser.DisplayOrCommonName);

        try
        {
          EWSServerCollection servers = GetServers(true);
          List<Exception> exceptions = new List<Exception>();

          foreach (EWSServer server in servers)
          {
            Service service;
            Mailbox exchangeMailbox;
            server.GetServiceAndMailbox(true, out service, out exchangeMailbox);

            try
            {
              // Validate is told to throw for any invalid response, so a bad answer becomes an
              // exception, is caught below and leads to the next server.
              DelegateResponse response = service.GetDelegateWithRetry(exchangeMailbox).Validate(service, InvalidResponseAction.ThrowForAll, block);
              // Set only after validation passes, so a server that answered badly is never
              // recorded as last used.
              SetLastUsedServer(server, service);

              result = new GetDelegatesResult(this, response);
              break;
            }
            catch (Exception ex)
            {
              ApplicationLog.WriteFrameworkException(ex, operation);

              WebExceptionWrapper webException = WebExceptionWrapper.FromException(ex);
              if (webException != null)
              {
                webException.WriteExtendedDetails(true);

                if (webException.IsImpersonationError(service))
                {
                  result = new GetDelegatesResult(this, EWSCallResult.ImpersonationError);
                  break;
                }
              }

              exceptions.Add(ex);
            }
          }

          if (result == null)
          {
            // Reached only when no server produced a result; it carries every exception from the
            // attempts, which is empty if there were no servers.
            result = new GetDelegatesResult(this, exceptions);
          }
        }
        catch (NoEWSServersException ex)
        {
          ApplicationLog.WriteFrameworkException(ex, operation);
          result = new GetDelegatesResult(this, ex);
        }
        catch (Exception ex)
        {
          ApplicationLog.WriteFrameworkException(ex, operation, ExceptionLogLevel.ErrorButNotSevere);
          result = new GetDelegatesResult(this, ex);
        }
        finally
        {
          string resultString = EnumFormat.ToEnglishName(result.Result);

          if (result.Result == EWSCallResult.Success)
          {
            // On success the log reports how many delegates were read.
            block.SetMethodResult("Success => Loaded {0} delegate(s)", result.Delegates.Count);
          }
          else if (result.Exceptions != null)
          {
            block.SetMethodResult("{0} => {1} exception(s)", resultString, result.Exceptions.Count);
          }
          else
          {
            block.SetMethodResult(resultString);
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Reads the current delegates, works out the changes that the settings and mode require
    /// against them, then sends those changes, all on the same server. Overwrite is the default
    /// mode.
    /// </summary>
    public ApplyDelegatesResult ApplyDelegates(DelegateSettings settings, DelegatesUpdateMode mode = DelegatesUpdateMode.Overwrite)
    {
      Guard.NotNull("settings", settings);

      ApplyDelegatesResult result = null;
      EWSOperation operation = new EWSOperation("EWSMailbox.ApplyDelegates", true);

      using (AuditedBlock block = new AuditedBlock(operation))
      {
        block.WriteLine("Applying the delegates for user '{0}'...", this.DirectoryUser.DisplayName);

        try
        {
          EWSServerCollection servers = GetServers(true);
          List<Exception> exceptions = new List<Exception>();

          foreach (EWSServer server in servers)
          {
            Service service;
            Mailbox exchangeMailbox;
            server.GetServiceAndMailbox(true, out service, out exchangeMailbox);

            try
            {
              // The current delegates must be read first because CalculateChanges compares the
              // requested settings with them.
              DelegateResponse response = service.GetDelegateWithRetry(exchangeMailbox).Validate(service, InvalidResponseAction.ThrowForAll, block);
              SetLastUsedServer(server, service);

              // The mailbox's email addresses are passed to the change calculation together with
              // the current delegate responses.
              List<string> emailAddresses = GetEmailAddresses();
              DelegateSettings.DelegateChanges changes = settings.CalculateChanges(exchangeMailbox, response.DelegateUserResponses, mode, emailAddresses);
              // True only when the server's source type is on-premises; every other source type
              // passes false to the apply call.
              bool removingForAllUsers = (server.SourceType == EWSSettingsType.OnPremises);

              EWSCallResult callResult = service.ApplyDelegatesWithRetry(exchangeMailbox, changes, settings.DeliverMeetingRequests, removingForAllUsers);
              // Success and cancel end the loop; any other result moves on to the next server
              // without recording an exception.
              if (callResult == EWSCallResult.Success)
              {
                result = new ApplyDelegatesResult(this, changes);
                break;
              }
              if (callResult == EWSCallResult.Cancelled)
              {
                result = new ApplyDelegatesResult(this, EWSCallResult.Cancelled);
                break;
              }
            }
            catch (Exception ex)
            {
              ApplicationLog.WriteFrameworkException(ex, operation);

              WebExceptionWrapper webException = WebExceptionWrapper.FromException(ex);
              if (webException != null)
              {
                webException.WriteExtendedDetails(true);

                if (webException.IsImpersonationError(service))
                {
                  result = new ApplyDelegatesResult(this, EWSCallResult.ImpersonationError);
                  break;
                }
                // This error also ends the loop, and gives a Failure result whose extra flag marks
                // it as this case.
                if (webException.IsOwnerAddedAsDelegateError())
                {
                  result = new ApplyDelegatesResult(this, EWSCallResult.Failure, true);
                  break;
                }
              }

              exceptions.Add(ex);
            }
          }

          if (result == null)
          {
            // Still null when every server failed or returned a result other than success or
            // cancel.
            result = new ApplyDelegatesResult(this, exceptions);
          }
        }
        catch (NoEWSServersException ex)
        {
          ApplicationLog.WriteFrameworkException(ex, operation);
          result = new ApplyDelegatesResult(this, ex);
        }
        catch (Exception ex)
        {
          ApplicationLog.WriteFrameworkException(ex, operation, ExceptionLogLevel.ErrorButNotSevere);
          result = new ApplyDelegatesResult(this, ex);
        }
        finally
        {
          string resultString = EnumFormat.ToEnglishName(result.Result);

          if (result.Result == EWSCallResult.Success)
          {
            // No count is logged here, unlike the folder and delegate reads.
            block.SetMethodResult("Success");
          }
          else if (result.Exceptions != null)
          {
            block.SetMethodResult("{0} => {1} exception(s)", resultString, result.Exceptions.Count);
          }
          else
          {
            block.SetMethodResult(resultString);
          }
        }
      }

      return result;
    }

    #endregion

    #region EWSMailbox Extended Properties Methods

    /// <devdoc>
    /// 
    /// See https://msdn.microsoft.com/en-us/library/ee237396.aspx
    /// 
    /// "Additional Folder PropTags" (PtypBinary) https://msdn.microsoft.com/en-us/library/ee237364.aspx
    /// 
    /// To be used in conjunction with PidTagAdditionalRenEntryIds - for this we need the array of values arriving 
    /// back in the correct order, else we may not get the correct additional entry identifiers.
    /// 
    /// </devdoc>
    internal void SetExtendedProperties(ExtendedPropertyList properties)
    {
      // Each property is matched to one field by its path; later matches for the same path
      // overwrite earlier ones, and unknown paths are ignored.
      foreach (ExtendedProperty property in properties)
      {
        // The list passed in comes from the inbox folder, so the folder's own entry id is stored
        // as the inbox id.
        if (property.PropertyPath.IsEqual(FolderUtilities.PropertyTags.PidTagEntryId))
        {
          mInboxFolderId = property.Value;
        }
        else if (property.PropertyPath.IsEqual(FolderUtilities.PropertyTags.PidTagIpmAppointmentEntryId))
        {
          mCalendarFolderId = property.Value;
        }
        else if (property.PropertyPath.IsEqual(FolderUtilities.PropertyTags.PidTagIpmContactEntryId))
        {
          mContactsFolderId = property.Value;
        }
        else if (property.PropertyPath.IsEqual(FolderUtilities.PropertyTags.PidTagIpmDraftsEntryId))
        {
          mDraftsFolderId = property.Value;
        }
        else if (property.PropertyPath.IsEqual(FolderUtilities.PropertyTags.PidTagIpmJournalEntryId))
        {
          mJournalFolderId = property.Value;
        }
        else if (property.PropertyPath.IsEqual(FolderUtilities.PropertyTags.PidTagIpmNoteEntryId))
        {
          mNotesFolderId = property.Value;
        }
        else if (property.PropertyPath.IsEqual(FolderUtilities.PropertyTags.PidTagIpmOutboxEntryId))
        {
          mOutboxFolderId = property.Value;
        }
        else if (property.PropertyPath.IsEqual(FolderUtilities.PropertyTags.PidTagIpmSentMailEntryId))
        {
          mSentMailFolderId = property.Value;
        }
        else if (property.PropertyPath.IsEqual(FolderUtilities.PropertyTags.PidTagIpmSubtreeEntryId))
        {
          mRootFolderId = property.Value;
        }
        else if (property.PropertyPath.IsEqual(FolderUtilities.PropertyTags.PidTagIpmTaskEntryId))
        {
          mTasksFolderId = property.Value;
        }
        else if (property.PropertyPath.IsEqual(FolderUtilities.PropertyTags.PidTagIpmWastebasketEntryId))
        {
          mDeletedItemsFolderId = property.Value;
        }
        else if (property.PropertyPath.IsEqual(FolderUtilities.PropertyTags.PidTagAdditionalRenEntryIds))
        {
          // Values are read by position: 0 conflicts, 1 sync issues, 2 local failures, 3 server
          // failures, 4 junk email. At least five values are needed, and fewer throw an
          // out-of-range exception.
          if (property.Values != null)
          {
            mConflictsFolderId = property.Values[0];
            mSyncIssuesFolderId = property.Values[1];
            mLocalFailuresFolderId = property.Values[2];
            mServerFailuresFolderId = property.Values[3];
            mJunkEmailItemsFolderId = property.Values[4];
          }
        }
        else if (property.PropertyPath.IsEqual(FolderUtilities.PropertyTags.PidTagAdditionalRenEntryIdsEx))
        {
          // The binary value arrives as base64 and is turned into upper-case hex, two characters
          // per byte, so positions below count hex characters and are halved to get byte offsets.
          byte[] data = Convert.FromBase64String(property.Value);
          string dataHex = BitConverter.ToString(data).Replace("-", "");

          // Each entry is read as a two-byte type, four bytes that are skipped, a two-byte size
          // and then that many data bytes. Parsing stops once fewer than nine hex characters
          // remain.
          int pos = 0;
          while (pos + 8 < dataHex.Length)
          {
            string dataTypeHex = dataHex.Substring(pos, 4);
            // The two bytes are swapped because they are stored little-endian. For example, hex
            // "0180" becomes "8001", which matches RSF_PID_RSS_SUBSCRIPTION.
            dataTypeHex = dataTypeHex.Substring(2, 2) + dataTypeHex.Substring(0, 2);
            int dataType = Convert.ToInt32(dataTypeHex, 16);
            // Twelve hex characters move past the two type bytes and the four bytes after them, to
            // the start of the size field.
            pos += 12;

            string dataSizeHex = dataHex.Substring(pos, 4);
            dataSizeHex = dataSizeHex.Substring(2, 2) + dataSizeHex.Substring(0, 2);
            // The byte count is doubled into hex characters. For example, size bytes "2E00" swap
            // to "002E", which is 46 bytes, so dataSize is 92.
            int dataSize = Convert.ToInt32(dataSizeHex, 16) * 2;
            pos += 4;

            // Converts the hex position and length back into a byte offset and byte count; in the
            // example, 92 hex characters become 46 bytes.
            int startIndex = pos / 2;
            int dataLength = dataSize / 2;

            // The entry's data bytes are re-encoded as base64 so they can be compared with entry
            // ids held as base64 strings.
            string finalBase64 = Convert.ToBase64String(data.GetBytes(startIndex, dataLength));
            pos += dataSize;

            // An entry whose type is not one of the known constants is skipped, and parsing
            // continues with the next entry.
            switch (dataType)
            {
              case Constants.RSF_PID_RSS_SUBSCRIPTION:
                mRSSSubscriptionsFolderId = finalBase64;
                break;
              case Constants.RSF_PID_SEND_AND_TRACK:
                mTrackedMailProcessingFolderId = finalBase64;
                break;
              case Constants.RSF_PID_TODO_SEARCH:
                mToDoSearchFolderId = finalBase64;
                break;
              case Constants.RSF_PID_CONV_ACTIONS:
                mConversationActionSettingsFolderId = finalBase64;
                break;
              case Constants.RSF_PID_SUGGESTED_CONTACTS:
                mSuggestedContactsFolderId = finalBase64;
                break;
              case Constants.RSF_PID_CONTACT_SEARCH:
                mContactsSearchFolderId = finalBase64;
                break;
              case Constants.RSF_PID_BUDDYLIST_PDLS:
                mInstantMessagingContactListsFolderId = finalBase64;
                break;
              case Constants.RSF_PID_BUDDYLIST_CONTACTS:
                mInstantMessagingContactsFolderId = finalBase64;
                break;
            }
          }
        }
      }
    }

    /// <summary>
    /// Tries three sources in order: the folder's own standard-folder marker, then a match of its
    /// entry id against the stored ids, then the type of its parent. For example, a folder under
    /// the inbox with neither marker nor matching id is reported as Inbox.
    /// </summary>
    public DefaultFolder DetermineDefaultFolderType(ExchangeFolder folder, IList<ExchangeFolder> deriveFrom = null)
    {
      Guard.NotNull("folder", folder);

      DefaultFolder folderType = folder.StandardFolder.ToDefaultFolder();
      if (folderType == DefaultFolder.None)
      {
        // Gives None until SetExtendedProperties has stored ids, which happens in GetFolders.
        folderType = LookupDefaultFolderFromEntryId(folder.EntryId);
      }
      if (folderType == DefaultFolder.None)
      {
        // The parent is looked up among deriveFrom, and the walk goes up one level at a time. It
        // stops at the first level that gives a type, or when no parent is found.
        ExchangeFolder parentFolder = folder.FindParentFolder(deriveFrom);
        if (parentFolder != null)
        {
          folderType = this.DetermineDefaultFolderType(parentFolder, deriveFrom);
        }
      }

      return folderType;
    }

    private DefaultFolder LookupDefaultFolderFromEntryId(string entryId)
    {
      // Stays None for a null, empty or whitespace id. The check also means a null field can never
      // match, so standard folders the server did not report are simply skipped.
      DefaultFolder result = DefaultFolder.None;
      if (string.IsNullOrWhiteSpace(entryId) == false)
      {
        // The first field that matches wins, so if two fields hold the same id, the one earlier in
        // this chain decides the type.
        if (entryId == this.mInboxFolderId)
        {
          result = DefaultFolder.Inbox;
        }
        else if (entryId == this.mCalendarFolderId)
        {
          result = DefaultFolder.Calendar;
        }
        else if (entryId == this.mContactsFolderId)
        {
          result = DefaultFolder.Contacts;
        }
        else if (entryId == this.mDraftsFolderId)
        {
          result = DefaultFolder.Drafts;
        }
        else if (entryId == this.mJournalFolderId)
        {
          result = DefaultFolder.Journal;
        }
        else if (entryId == this.mNotesFolderId)
        {
          result = DefaultFolder.Notes;
        }
        else if (entryId == this.mOutboxFolderId)
        {
          result = DefaultFolder.Outbox;
        }
        else if (entryId == this.mSentMailFolderId)
        {
          result = DefaultFolder.SentItems;
        }
        else if (entryId == this.mRootFolderId)
        {
          result = DefaultFolder.MailboxRoot;
        }
        else if (entryId == this.mTasksFolderId)
        {
          result = DefaultFolder.Tasks;
        }
        else if (entryId == this.mDeletedItemsFolderId)
        {
          result = DefaultFolder.DeletedItems;
        }
        else if (entryId == this.mConflictsFolderId)
        {
          result = DefaultFolder.Conflicts;
        }
        else if (entryId == this.mSyncIssuesFolderId)
        {
          result = DefaultFolder.SyncIssues;
        }
        else if (entryId == this.mLocalFailuresFolderId)
        {
          result = DefaultFolder.LocalFailures;
        }
        else if (entryId == this.mServerFailuresFolderId)
        {
          result = DefaultFolder.ServerFailures;
        }
        else if (entryId == this.mJunkEmailItemsFolderId)
        {
          result = DefaultFolder.JunkEmail;
        }
        else if (entryId == this.mRSSSubscriptionsFolderId)
        {
          result = DefaultFolder.RSSFeeds;
        }
        else if (entryId == this.mTrackedMailProcessingFolderId)
        {
          // ignored (otherwise will be imported as an inbox sub folder)
        }
        else if (entryId == this.mToDoSearchFolderId)
        {
          result = DefaultFolder.ToDoSearch;
        }
        else if (entryId == this.mConversationActionSettingsFolderId)
        {
          result = DefaultFolder.ConversationActionSettings;
        }
        else if (entryId == this.mSuggestedContactsFolderId)
        {
          result = DefaultFolder.SuggestedContacts;
        }
      }

      // None here lets DetermineDefaultFolderType go on to check the parent folder.
      return result;
    }

    /// <summary>
    /// Implemented explicitly, so the value is only reachable through an IEWSObject reference.
    /// </summary>
    string IEWSObject.DisplayType => nameof(EWSMailbox);

    #endregion
  }
}
