/*
 * A list of folders awaiting new permissions that are sent to Exchange together. SetPermissions
 * tries each server from the settings in turn and uses the first one whose call completes without
 * throwing. Exceptions from earlier servers are kept and, if no server succeeds, returned in one
 * failure result for the first folder.
 */
using System;
using System.Collections.Generic;

using Independentsoft.Exchange;



using Evtalor.ExchangeWebServices.Enumerations;
using Evtalor.ExchangeWebServices.Operations;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.Enumerations;
using Evtalor.Common;

namespace Evtalor.ExchangeWebServices.Folders
{
  public class FolderWithNewPermissionsCollection : List<FolderWithNewPermissions>
  {
    public FolderWithNewPermissionsCollection() { }
    public FolderWithNewPermissionsCollection(int capacity) : base(capacity) { }
    public FolderWithNewPermissionsCollection(FolderWithNewPermissions folder) : base(1) { Add(folder); }

    public List<SetFolderPermissionsResult> SetPermissions(SetFolderPermissionsSettings settings)
    {
      Guard.NotNull(nameof(settings), settings);

      List<SetFolderPermissionsResult> returnValue = null;

      var operation = new EWSOperation(nameof(FolderWithNewPermissionsCollection) + "." + nameof(SetPermissions), recordEntryAndExit: true);
      using (var block = new AuditedBlock(operation, false, false, false))
      {
        if (this.Count == 0)
        {
          block.WriteLine("WARNING: This collection is empty; nothing to do...");
          returnValue = new List<SetFolderPermissionsResult>();
          return returnValue;
        }

        // When paging is on, a batch smaller than the page size is held back: null, not an empty
        // list, tells the caller nothing was sent yet. With PageSize 50, a collection of 49
        // returns null.
        if (settings.ApplyInPages && this.Count < settings.PageSize)
        {
          block.WriteLine("This collection has not reached the default page size; nothing to do...");
          returnValue = null;
          return returnValue;
        }

        var first = this[0];
        if (this.Count == 1)
        {
          block.WriteLine("Setting permissions on folder '{0}'...", first.DisplayName);
        }
        else
        {
          block.WriteLine("Setting permissions on {0:#,##0} folders...", this.Count);
        }

        try
        {
          List<Exception> exceptions = new List<Exception>();
          // Servers are tried in order; break stops at the first server whose call returns,
          // whatever it returned.
          foreach (EWSServer server in settings.Object.GetServers(true))
          {
            try
            {
              Service service = server.GetServiceForImpersonation(RequestServerVersion.Exchange2007_SP1, true);
              bool isOnPremises = server.SourceType == EWSSettingsType.OnPremises;
              returnValue = service.SetFolderPermissions(settings, this, isOnPremises, block);
              break;
            }
            catch (Exception error)
            {
              ApplicationLog.WriteFrameworkException(error, operation, ExceptionLogLevel.Error);
              WebExceptionWrapper.FromException(error)?.WriteExtendedDetails(rawDataLoggingOnly: false);
              exceptions.Add(error);

              // Move onto the next server if this one failed...
            }
          }

          // Reached when every server threw, when there were no servers, or when the call returned
          // null; the single result describes only the first folder.
          if (returnValue == null)
          {
            // We've failed to update the folder permissions at this point...
            returnValue = new List<SetFolderPermissionsResult>(1);
            SetFolderPermissionsResult result = new SetFolderPermissionsResult
            (
              first.FolderToUpdate, first.Type, first.IsPublicFolder, exceptions
            );
            returnValue.Add(result);
          }
        }
        catch (Exception error)
        {
          // We've failed to update the folder permissions at this point...
          ApplicationLog.WriteFrameworkException(error, operation, ExceptionLogLevel.Error);
          // Errors outside the per-server handling, such as from obtaining the server list, also
          // end in a single failure result for the first folder.
          returnValue = new List<SetFolderPermissionsResult>(1);
          SetFolderPermissionsResult result = new SetFolderPermissionsResult
          (
            first.FolderToUpdate, first.Type, first.IsPublicFolder, error
          );
          returnValue.Add(result);
        }
      }

      return returnValue;
    }
  }
}
