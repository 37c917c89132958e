/*
 * Helpers for finding folders and applying permissions through Exchange Web Services.
 * GetShapeForFolders chooses the folder properties to request. GetFolderFromPath walks a path of
 * display names one level at a time, asking the result's object for child folders. When an update
 * fails because a user identifier is invalid, HandleInvalidUserIdentifier pulls the offending
 * UserId from the error XML, removes it and retries, repeating while the same error recurs. Two
 * static events, both raised with a null sender, let callers cancel permissions before they are
 * applied and be told once they have been applied.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Independentsoft.Exchange;
using Evtalor.ExchangeWebServices.Enumerations;
using Evtalor.RuntimeSupport;
using Evtalor.Common;
using Evtalor.ExchangeWebServices.Operations;
using System.Xml;

namespace Evtalor.ExchangeWebServices.Folders
{
  public static class FolderUtilities
  {
    #region Constants and Fields
    /// <summary>
    /// MAPI property tags as number and type pairs; the additional-entry-ids tag is the only
    /// multi-valued one.
    /// </summary>
    internal class PropertyTags
    {
      internal static PropertyTag PidTagEntryId = new PropertyTag(0x0FFF, MapiPropertyType.Binary);
      internal static PropertyTag PidTagIpmAppointmentEntryId = new PropertyTag(0x36D0, MapiPropertyType.Binary);
      internal static PropertyTag PidTagIpmContactEntryId = new PropertyTag(0x36D1, MapiPropertyType.Binary);
      internal static PropertyTag PidTagIpmDraftsEntryId = new PropertyTag(0x36D7, MapiPropertyType.Binary);
      internal static PropertyTag PidTagIpmJournalEntryId = new PropertyTag(0x36D2, MapiPropertyType.Binary);
      internal static PropertyTag PidTagIpmNoteEntryId = new PropertyTag(0x36D3, MapiPropertyType.Binary);
      internal static PropertyTag PidTagIpmOutboxEntryId = new PropertyTag(0x35E2, MapiPropertyType.Binary);
      internal static PropertyTag PidTagIpmSentMailEntryId = new PropertyTag(0x35E4, MapiPropertyType.Binary);
      internal static PropertyTag PidTagIpmSubtreeEntryId = new PropertyTag(0x35E0, MapiPropertyType.Binary);
      internal static PropertyTag PidTagIpmTaskEntryId = new PropertyTag(0x36D4, MapiPropertyType.Binary);
      internal static PropertyTag PidTagIpmWastebasketEntryId = new PropertyTag(0x35E3, MapiPropertyType.Binary);
      internal static PropertyTag PidTagAdditionalRenEntryIds = new PropertyTag(0x36D8, MapiPropertyType.MultipleBinary);
      internal static PropertyTag PidTagAdditionalRenEntryIdsEx = new PropertyTag(0x36D9, MapiPropertyType.Binary);
    }

    /// <summary>
    /// The default user name used by Exchange when 'StandardUser' returns 'Default'.
    /// </summary>
    public class Constants
    {
      public const string DEFAULT_USER_NAME = "Default";
      public const string ANONYMOUS_USER_NAME = "Anonymous";

      /// <summary>
      /// Prefix that GetAddressFromAddressBookEntryId compares against an upper-cased entry id, so
      /// it must stay in upper case.
      /// </summary>
      internal const string ADDRESS_BOOK_ENTRY_ID_HEADER = "00000000DCA740C8C042101AB4B908002B2FE18201000000";
    }

    #endregion Constants and Fields

    static FolderUtilities()
    {
      // The flag starts as true for the whole process; callers may change it at any time through
      // the static property.
      IgnoreHiddenFolders = true;
    }

    #region Properties

    public static bool IgnoreHiddenFolders { get; set; }

    #endregion Properties

    #region Methods

    /// <summary>
    /// Always requests the id, class, display name, distinguished id, child count, hidden flag,
    /// entry id and parent id. ParentId and FolderId are what FindParentFolder and DeterminePath
    /// rely on. The permission set is fetched only on request, and GetExistingPermissions finds
    /// nothing without it.
    /// </summary>
    internal static FolderShape GetShapeForFolders(bool includePermissions)
    {
      List<PropertyPath> properties = new List<PropertyPath>();
      properties.Add(FolderPropertyPath.FolderId);
      properties.Add(FolderPropertyPath.FolderClass);
      properties.Add(FolderPropertyPath.DisplayName);
      properties.Add(FolderPropertyPath.DistinguishedFolderId);
      properties.Add(FolderPropertyPath.ChildFolderCount);
      properties.Add(FolderPropertyPath.IsHidden);
      properties.Add(FolderPropertyPath.EntryId);
      properties.Add(FolderPropertyPath.ParentId);
      if (includePermissions)
        properties.Add(FolderPropertyPath.PermissionSet);

      return new FolderShape(properties);
    }

    /// <summary>
    /// Returns the folder reached by matching pathComponents from index onward, one component per
    /// level, with names compared case-insensitively. A failed call, or an index past the end,
    /// gives null. Only the first folder whose name matches is followed; if its children do not
    /// hold the rest of the path, the result is null and later siblings with the same name are not
    /// tried. For ["Inbox", "Projects"] at index 0, Inbox is matched, its children are fetched, and
    /// Projects is returned from the nested call.
    /// </summary>
    internal static Folder GetFolderFromPath(GetFoldersResult result, string[] pathComponents, int index)
    {
      Folder returnValue = null;

      if (result != null && result.Result == EWSCallResult.Success && index < pathComponents.Length)
      {
        string component = pathComponents[index];
        bool isLastComponent = index == (pathComponents.Length - 1);

        foreach (Folder folder in result.Folders)
        {
          // Skip folders whose name doesn't match this path component...
          if (!string.Equals(component, folder.DisplayName, StringComparison.OrdinalIgnoreCase))
            continue;

          // If this really is the last component, then return the folder...
          if (isLastComponent)
          {
            returnValue = folder;
            break;
          }


          // Recurse into the child folders of this folder...
          GetFoldersResult children = result.Object.GetChildFolders(folder, FindFoldersFlags.None);
          returnValue = GetFolderFromPath(children, pathComponents, index + 1);
          break;
        }
      }

      return returnValue;
    }

    /// <summary>
    /// Removes the invalid user named in xmlMessage from the folder's pending permissions and sends
    /// the update again through UpdateFolderWithRetry. If the server reports another invalid user,
    /// the method calls itself with the new XML message, so each pass strips one identifier. This
    /// continues until the update succeeds, fails for another reason, or the identifier cannot be
    /// found or removed. Those last two cases return a CustomFailureResponse with
    /// ErrorInvalidUserInfo without calling the server.
    /// </summary>
    internal static FolderInfoResponse HandleInvalidUserIdentifier(Service service, bool isOnPremises,
      ModifiedFolder folder, string xmlMessage, bool recordEntryAndExit)
    {
      FolderInfoResponse returnValue = null;
      using (var block = new AuditedBlock(new EWSOperation("FolderPermissions.HandleInvalidUserIdentifier", recordEntryAndExit), false, false, false))
      {
        if (string.IsNullOrEmpty(xmlMessage))
        {
          block.WriteLine("Handling invalid user identifier on folder '{0}'; XML message is not defined...", folder.DisplayName);
        }
        else
        {
          block.WriteLine("Handling invalid user identifier on folder '{0}'; the XML message is:", folder.DisplayName);
          block.WriteLine("\t" + xmlMessage);
        }

        #region Parse the XML message looking for 'UserId'.

        UserId identifier = ExtractUserIdentifier(xmlMessage);
        if (folder.RemoveInvalidUserIdentifier(identifier))
        {
          FolderChange change = folder.BuildFolderChange(isOnPremises);
          string name = identifier.GetDisplayName(includeEmailAddress: true);
          block.WriteLine("Applying the permissions to the folder with invalid identifier '{0}' removed...", name);
          returnValue = service.UpdateFolderWithRetry(folder.Folder, change);
          if (returnValue.ResponseCode == ResponseCode.NoError)
          {
            block.WriteLine("The permissions were successfully applied");
          }
          else
          {
            if (returnValue.ResponseCode == ResponseCode.ErrorInvalidUserInfo)
            {
              block.WriteLine("There is another invalid identifier in the permissions...");
              // Nested calls pass false for recordEntryAndExit, so only the outermost call asks
              // for it.
              returnValue = HandleInvalidUserIdentifier(service, isOnPremises, folder, returnValue.XmlMessage, recordEntryAndExit: false);
            }
            else
            {
              string error = EnumUtil.ParseResponseCode(returnValue.ResponseCode);
              block.WriteLine("ERROR: Unable to handle invalid user identifier '{0}'; the response from EWS was: {1}", name, error);
            }
          }
        }
        else
        {
          string name, reason;
          if (identifier != null)
          {
            name = identifier.GetDisplayName(includeEmailAddress: true);
            reason = $"Failed to remove invalid identifier '{name}' from the permissions to be applied to the folder";
            returnValue = new CustomFailureResponse(folder.Folder, reason, ResponseCode.ErrorInvalidUserInfo);
            block.WriteLine("ERROR: Unable to handle invalid user identifier '{0}' because it was not present in the permissions to be applied", name);
          }
          else
          {
            reason = $"Unable to determine the identifier for the invalid user in the permissions";
            returnValue = new CustomFailureResponse(folder.Folder, reason, ResponseCode.ErrorInvalidUserInfo);
            block.WriteLine($"ERROR: Unable to handle the invalid user identifier because it could not be determined from the XML message");
          }
        }

        #endregion Parse the XML message looking for 'UserId'.
      }

      return returnValue;
    }

    /// <summary>
    /// Reads forward through the XML and deserialises the first UserId element that yields a value;
    /// returns null when no such element exists.
    /// </summary>
    private static UserId ExtractUserIdentifier(string xml)
    {
      UserId returnValue = null;
      using (XmlReader reader = XmlSerialisationUtilities.GetXmlReaderForString(xml, includesXmlDeclaration: false))
      {
        bool cont = reader.Read();
        while (cont)
        {
          if (reader.NodeType == XmlNodeType.Element && reader.LocalName == "UserId")
          {
            returnValue = UserId.Deserialise(reader);
          }

          if (returnValue != null)
            break;

          cont = reader.Read();
        }
      }

      return returnValue;
    }

    /// <summary>
    /// Turns an address book entry id into text. After the shared header and the next 8 hex digits,
    /// each pair of hex digits becomes one character and pairs equal to 00 are dropped. For
    /// example, a tail of 410042 gives the characters with codes 0x41 and 0x42. An id not starting
    /// with the header, compared after upper-casing, returns null.
    /// </summary>
    internal static string GetAddressFromAddressBookEntryId(string entryId)
    {
      Guard.NotNullEmptyOrWhitespace(nameof(entryId), entryId);

      string returnValue = null;
      string source = entryId.ToUpperInvariant();
      if (!string.IsNullOrEmpty(source) && source.StartsWith(Constants.ADDRESS_BOOK_ENTRY_ID_HEADER))
      {
        string hexAddress = source.Substring(Constants.ADDRESS_BOOK_ENTRY_ID_HEADER.Length + 8);
        StringBuilder builder = new StringBuilder(hexAddress.Length / 2);
        for (int index = 0; index < hexAddress.Length; index += 2)
        {
          int ascii = Convert.ToInt32(hexAddress.Substring(index, 2), fromBase: 16);
          if (ascii == 0)
            continue;

          char character = (char)ascii;
          builder.Append(character);
        }
        returnValue = builder.ToString();
      }

      return returnValue;
    }

    #region Events

    /// <summary>
    /// Passed to PermissionsApplying handlers; a handler sets Cancel to stop permissions being
    /// applied to Folder.
    /// </summary>
    public class CancellableFolderPermissionsEventArgs : EventArgs
    {
      internal CancellableFolderPermissionsEventArgs(Folder folder, bool isPublicFolder)
      {
        this.Folder = folder;
        this.IsPublicFolder = isPublicFolder;
        this.Cancel = false;
      }

      public Folder Folder { get; }
      public bool IsPublicFolder { get; }
      public bool Cancel { get; set; }
    }

    public delegate void CancellableFolderPermissionsEventHandler(object sender, CancellableFolderPermissionsEventArgs args);

    public static event CancellableFolderPermissionsEventHandler PermissionsApplying;

    private static void OnPermissionsApplying(CancellableFolderPermissionsEventArgs args)
    {
      PermissionsApplying?.Invoke(null, args);
    }

    /// <summary>
    /// Passed to PermissionsApplied handlers, carrying the modified folder, whether it came first
    /// in its batch, and a caller-supplied tag.
    /// </summary>
    public class FolderPermissionsEventArgs : EventArgs
    {
      internal FolderPermissionsEventArgs(ModifiedFolder folder, bool isFirst, object tag)
      {
        this.Folder = folder;
        this.IsFirstInBatch = isFirst;
        this.Tag = tag;
      }

      public ModifiedFolder Folder { get; }

      public bool IsFirstInBatch { get; }

      public object Tag { get; }
    }

    public delegate void FolderPermissionsEventHandler(object sender, FolderPermissionsEventArgs args);

    public static event FolderPermissionsEventHandler PermissionsApplied;

    internal static void OnPermissionsApplied(FolderPermissionsEventArgs args)
    {
      PermissionsApplied?.Invoke(null, args);
    }

    #endregion Events

    /// <summary>
    /// Extension on the include-subfolders flag. Deep traversal is added only when subfolders are
    /// wanted and isPublicFolder is explicitly false. (true, false) gives IncludSubFolders and
    /// CanUseDeepTraversal; (true, null) or (true, true) gives IncludSubFolders alone; false gives
    /// None.
    /// </summary>
    public static FindFoldersFlags BuildFindFolderFlags(
      this bool includeSubFolders, bool? isPublicFolder = null)
    {
      FindFoldersFlags findFlags = FindFoldersFlags.None;
      if (includeSubFolders)
      {
        findFlags |= FindFoldersFlags.IncludSubFolders;
        if (isPublicFolder.HasValue && !isPublicFolder.Value)
          findFlags |= FindFoldersFlags.CanUseDeepTraversal;
      }
      return findFlags;
    }

    /// <summary>
    /// All handlers share one args object, so each sees Cancel as left by earlier handlers, and the
    /// value after the last one decides.
    /// </summary>
    internal static bool ShouldCancelApplyPermissions(Folder folder, bool isPublicFolder)
    {
      var eventArgs = new CancellableFolderPermissionsEventArgs(folder, isPublicFolder);
      OnPermissionsApplying(eventArgs);
      return eventArgs.Cancel;
    }

    #endregion Methods
  }
}
