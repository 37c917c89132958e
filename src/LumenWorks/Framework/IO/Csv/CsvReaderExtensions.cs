/*
 * Turns rows of an import CSV into importable mailbox and public folder objects.
 * GetObjectFromRecord checks which column headers the file has to choose between four row shapes.
 * It then reads the current row through two GetCsvField overloads, which find a column by key in a
 * reference CsvWriter, parse the raw text by the column's data type, and either throw
 * MissingCsvFieldException or supply a default when the cell is empty. ReadUserId, ImportDelegate
 * and ImportPermission build the user, delegate and permission parts of a row; every call works on
 * the reader's current record, so the reader must already be on a row.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using LumenWorks.Framework.IO.Csv;

using Independentsoft.Exchange;

using Evtalor.RuntimeSupport.ActiveDirectory;

using Evtalor.Common;

using Evtalor.ExchangeWebServices;
using Evtalor.ExchangeWebServices.Delegates;
using Evtalor.ExchangeWebServices.Exceptions;
using Evtalor.ExchangeWebServices.Folders;
using static Evtalor.ExchangeWebServices.ImportManager;
using Evtalor.ExchangeWebServices.Enumerations;

using Evtalor.ThirdParty.ClassLibraries.Csv;


namespace LumenWorks.Framework.IO.Csv
   {
   internal static class CsvReaderExtensions
      {
      /// <summary>
      /// Returns whether the data passed is deemed to constitute an empty (i.e. blank) set of field values.
      /// </summary>
      /// <param name="reader"></param>
      /// <returns></returns>
      internal static bool IsEmptyRecord( this CsvReader reader )
         {
         // A record with zero fields stays empty and returns true. The first field that is
         // non-blank after trimming ends the scan with false; for example, fields '', '  ', 'x'
         // return false at the third field.
         bool isEmpty = true;

         // If any string is non-blank, not we have an non-empty record!
         for( int index = 0 ; index < reader.FieldCount ; index++ )
            {
            string val = reader[index];        // will also work for null strings
            if( val != null )
               {
               val = val.Trim();
               if( val.Length > 0 )
                  {
                  isEmpty = false;
                  break;
                  }
               }
            }

         return( isEmpty );
         }

      /// <summary>
      /// Converts the content of the reader's current data record from formatted strings to appropriate tyeped data.
      /// </summary>
      /// <param name="reader"></param>
      /// <param name="referenceWriter"></param>
      /// <returns></returns>
      internal static ImportableObject GetObjectFromRecord( this CsvReader reader, CsvWriter referenceWriter, bool importingUsingPaths, ADSearchConfiguration configuration )
         {
         // The presence of the FolderId column header, not any cell value, decides the row shape.
         // With that column, MailboxDistinguishedName decides between a private mailbox and a
         // public folder. Without it, MailboxAddress decides, and ids come from FolderEntryId,
         // with permissions read through SerialisablePermission.ImportLegacy.
         ImportableObject record = null;

         // If we have a folder ...
         CsvField folderIdField = referenceWriter.FieldFromKey( "FolderId" );
         if( reader.GetFieldIndex( folderIdField.Header ) != -1 )
            {
            // When importing by path, an empty FolderId cell is accepted and falls back to its
            // column type's default. FolderPath then becomes the required value, because the
            // FolderPath reads below pass importingUsingPaths as their throw flag.
            bool throwIfFolderIdMissing = !importingUsingPaths;

            string folderId = Convert.ToString( reader.GetCsvField( folderIdField, throwIfFolderIdMissing ) );

            // If we have a private folder ...
            CsvField principalNameField = referenceWriter.FieldFromKey( "MailboxDistinguishedName" );
            // A MailboxDistinguishedName column marks a private mailbox row. Its value and the
            // mailbox display name are both required (the display name uses the default throw
            // flag), while the mailbox address is optional.
            if( reader.GetFieldIndex( principalNameField.Header ) != -1 )
               {
               string principalName = Convert.ToString( reader.GetCsvField( principalNameField, true ) );
               string principalDisplayName = Convert.ToString( reader.GetCsvField( referenceWriter, "MailboxDisplayName" ) );

               string primarySmtpAddress = Convert.ToString( reader.GetCsvField( referenceWriter, "MailboxAddress", false ) );

               // The last constructor argument is false in this FolderId branch and true in the
               // branch without a FolderId column. The same holds for the folder objects built in
               // each branch.
               ImportableMailbox mailbox = new ImportableMailbox( principalDisplayName, principalName, primarySmtpAddress, false );

               // The literal '<Delegate>', matched ignoring case, marks a delegate row. Such a row
               // adds one delegate and the mailbox's meeting-request delivery setting instead of a
               // folder.
               if( string.Equals( folderId, "<Delegate>", StringComparison.OrdinalIgnoreCase ) )
                  {
                  DelegateUser delegateUser = reader.ImportDelegate( referenceWriter );
                  if( delegateUser != null )
                     {
                     string deliverMeetingRequestsString = Convert.ToString( reader.GetCsvField( referenceWriter, "DelegateDeliverMeetingRequests" ) );
                     // Every delegate row reads and sets this mailbox-wide value, and the
                     // DelegateDeliverMeetingRequests cell is required.
                     mailbox.DelegateSettings.DeliverMeetingRequests = DelegateSettings.DeserialiseDeliverMeetingRequests( deliverMeetingRequestsString );

                     mailbox.DelegateSettings.Delegates.Add( delegateUser );
                     }
                  }
               else
                  {
                  // Private folder rows require a display name; the path is required only when
                  // importing by path.
                  string folderDisplayName = Convert.ToString( reader.GetCsvField( referenceWriter, "FolderDisplayName", true ) );
                  string folderPath = Convert.ToString( reader.GetCsvField( referenceWriter, "FolderPath", importingUsingPaths ) );

                  ImportableFolder folder = new ImportableFolder( folderDisplayName, folderId, folderPath, false );

                  // If the CSV file has a permission specified, create and add it ...
                  SerialisablePermission sp = reader.ImportPermission( referenceWriter );
                  // ImportPermission reads the member and every permission column with the default
                  // throw flag. A row with any empty permission cell therefore throws rather than
                  // producing a partial permission.
                  if( sp != null )
                     {
                     folder.Permissions.Add( sp );
                     }

                  mailbox.Folders.Add( folder );
                  }

               // The returned mailbox holds at most one delegate or one folder, built from this
               // single row.
               record = mailbox;
               }
            else
               {
               // Without a MailboxDistinguishedName column the row is a public folder. Here the
               // display name is optional, unlike on private folder rows.
               string folderDisplayName = Convert.ToString( reader.GetCsvField( referenceWriter, "FolderDisplayName", false ) );
               string folderPath = Convert.ToString( reader.GetCsvField( referenceWriter, "FolderPath", importingUsingPaths ) );

               string publicFolderSource = Convert.ToString( reader.GetCsvField( referenceWriter, "PublicFolderSource" ) );
               // PublicFolderSource is required and must match one of three exact, case-sensitive
               // strings. Any other non-empty value leaves the server type Unknown; for example,
               // 'office 365' in lower case gives Unknown.
               EWSSettingsType serverType = EWSSettingsType.Unknown;
               if( publicFolderSource == "On-Premises" )
                  {
                  serverType = EWSSettingsType.OnPremises;
                  }
               else
               if( publicFolderSource == "Office 365" )
                  {
                  serverType = EWSSettingsType.Office365;
                  }
               else
               if( publicFolderSource == "Hosted Exchange" )
                  {
                  serverType = EWSSettingsType.Hosted;
                  }

               // The public folder is built from the display name, id, path and server type; the
               // '<Delegate>' marker is not checked on public folder rows.
               ImportablePublicFolder publicFolder = new ImportablePublicFolder( folderDisplayName, folderId, folderPath, serverType, false );

               // If the CSV file has a permission specified, create and add it ...
               SerialisablePermission sp = reader.ImportPermission( referenceWriter );
               if( sp != null )
                  {
                  publicFolder.Permissions.Add( sp );
                  }

               record = publicFolder;
               }
            }
         else
            {
            // If we have a private folder ...
            CsvField emailAddressField = referenceWriter.FieldFromKey( "MailboxAddress" );
            // In a file without a FolderId column, a MailboxAddress column means a mailbox row
            // identified by a required email address.
            if( reader.GetFieldIndex( emailAddressField.Header ) != -1 )
               {
               string email = Convert.ToString( reader.GetCsvField( emailAddressField, true ) );

               string principalDisplayName = Convert.ToString( reader.GetCsvField( referenceWriter, "MailboxDisplayName" ) );
               // No distinguished name exists in this shape, so null is passed for it and the
               // email address identifies the mailbox.
               ImportableMailbox mailbox = new ImportableMailbox( principalDisplayName, null, email, true );
                  {
                  string folderEntryId = Convert.ToString( reader.GetCsvField( referenceWriter, "FolderEntryId" ) );

                  string folderPath = Convert.ToString( reader.GetCsvField( referenceWriter, "FolderPath" ) );

                  // FolderPath serves as both the display name and the path, and FolderEntryId as
                  // the id. Both columns are read with the default throw flag, so both are
                  // required.
                  ImportableFolder folder = new ImportableFolder( folderPath, folderEntryId, folderPath, true );

                  // If the CSV file has a permission specified, create and add it ...
                  SerialisablePermission sp = SerialisablePermission.ImportLegacy( reader, referenceWriter, configuration );
                  if( sp != null )
                     {
                     folder.Permissions.Add( sp );
                     }

                  mailbox.Folders.Add( folder );
                  }

               record = mailbox;
               }
            else
               {
               // With neither FolderId nor MailboxAddress the row is a public folder whose server
               // type is fixed as on-premises. FolderPath is optional here; an empty path gives
               // its column type's default for both the name and the path.
               string folderEntryId = Convert.ToString( reader.GetCsvField( referenceWriter, "FolderEntryId" ) );

               string folderPath = Convert.ToString( reader.GetCsvField( referenceWriter, "FolderPath", false ) );

               ImportablePublicFolder publicFolder = new ImportablePublicFolder( folderPath, folderEntryId, folderPath, EWSSettingsType.OnPremises, true );

               // If the CSV file has a permission specified, create and add it ...
               SerialisablePermission sp = SerialisablePermission.ImportLegacy( reader, referenceWriter, configuration );
               if( sp != null )
                  {
                  publicFolder.Permissions.Add( sp );
                  }

               record = publicFolder;
               }
            }

         return( record );
         }

      /// <summary>
      /// Gets an object-typed value from the current data record from its field key known by the reference <see cref="CsvWriter"/> instance.
      /// </summary>
      /// <param name="reader"></param>
      /// <param name="key"></param>
      /// <param name="throwIfMissing"></param>
      /// <param name="referenceWriter"></param>
      /// <returns></returns>
      internal static object GetCsvField( this CsvReader reader, CsvWriter referenceWriter, string key, bool throwIfMissing = true )
         {
         object value = null;

         // The key is resolved to a column through the reference writer. An unknown key is treated
         // like an empty cell: it throws when throwIfMissing is true and returns null otherwise.
         // Callers pass the result through Convert.ToString or Convert.ToBoolean, which turn null
         // into an empty string and false.
         CsvField field = referenceWriter.FieldFromKey( key );
         if( field != null )
            {
            value = reader.GetCsvField( field, throwIfMissing );
            }
         else
            {
            if( throwIfMissing )
               {
               throw new MissingCsvFieldException( "The field '" + key + "' is empty in the import file", key, reader.CurrentRecordIndex );
               }
            }

         return( value );
         }

      /// <summary>
      /// Gets an object-typed value from the current data record from a supplied <see cref="CsvField"/> instance.
      /// </summary>
      /// <param name="reader"></param>
      /// <param name="field"></param>
      /// <param name="throwIfMissing"></param>
      /// <returns></returns>
      internal static object GetCsvField( this CsvReader reader, CsvField field, bool throwIfMissing )
         {
         Guard.NotNull( "reader", reader );
         Guard.NotNull( "field", field );

         object value = null;

         // For raw text fields ...
         string rawValue = reader[field.Header];
         // Only null or empty text counts as missing. Text made only of spaces counts as supplied:
         // it goes to the parser for typed columns or is returned unchanged for text columns.
         if( !string.IsNullOrEmpty( rawValue ) )
            {
            // Check the destination type and map the field to a data member ...
            if( field.DataType == typeof( bool ) )
               {
               // bool.Parse accepts only true or false, in any letter case, and int.Parse and
               // long.Parse use the current culture. Malformed text throws; for example, 'yes' in
               // a bool column or '12a' in an int column.
               value = bool.Parse( rawValue );
               }
            else
            if( field.DataType == typeof( Version ) )
               {
               value = new Version( rawValue );
               }
            else
            if( field.DataType == typeof( int ) )
               {
               value = int.Parse( rawValue );
               }
            else
            if( field.DataType == typeof( long ) )
               {
               value = long.Parse( rawValue );
               }
            else
               {
               // Any other data type, strings included, is returned as the raw cell text.
               value = rawValue;
               }
            }
         else
            {
            // If the field was not supplied ...
            if( throwIfMissing )
               {
               // The exception carries the field key and the reader's current record index, so the
               // failing row can be reported.
               throw new MissingCsvFieldException( "The field '" + field.Key + "' is empty in the import file", field.Key, reader.CurrentRecordIndex );
               }
            else
               {
               // Sensible values for omitted data ...
               if( field.DataType == typeof( bool ) )
                  {
                  // Defaults when an empty cell is allowed: false for bool, null for Version, 0
                  // for int and long, and an empty string for every other type.
                  value = false;
                  }
               else
               if( field.DataType == typeof( Version ) )
                  {
                  value = null;
                  }
               else
               if( field.DataType == typeof( int ) ||
                   field.DataType == typeof( long ) )
                  {
                  value = 0;
                  }
               else
                  {
                  value = string.Empty;
                  }
               }
            }

         return( value );
         }

      /// <summary>
      /// Creates a <see cref="UserId"/> instance from the current data record.
      /// </summary>
      /// <param name="reader"></param>
      /// <param name="referenceWriter"></param>
      /// <returns></returns>
      internal static UserId ReadUserId( this CsvReader reader, CsvWriter referenceWriter )
         {
         UserId user = null;

         // MemberSID is required and chooses the kind of user. Three exact, case-sensitive marker
         // strings select the default user, the anonymous user or an external user; any other text
         // is taken as a SID paired with a required primary SMTP address. The member display name
         // is optional in every case.
         string userSid = Convert.ToString( reader.GetCsvField( referenceWriter, "MemberSID" ) );
         string memberDisplayName = Convert.ToString( reader.GetCsvField( referenceWriter, "MemberDisplayName", false ) );

         if( userSid.Equals( "StandardUser.Default" ) )
            {
            user = new UserId
               {
               StandardUser = StandardUser.Default,
               DisplayName = memberDisplayName,
               };
            }
         else
         if( userSid.Equals( "StandardUser.Anonymous" ) )
            {
            user = new UserId
               {
               StandardUser = StandardUser.Anonymous,
               DisplayName = memberDisplayName,
               };
            }
         else
         if( userSid.Equals( "External.User" ) )
            {
            // External users are identified by the required ExternalIdentifier column instead of
            // by a SID or an address.
            string externalIdentity = Convert.ToString( reader.GetCsvField( referenceWriter, "ExternalIdentifier" ) );

            user = new UserId
               {
               DisplayName = memberDisplayName,
               ExternalUserIdentity = externalIdentity,
               };
            }
         else
            {
            string memberPrimarySmtpAddress = Convert.ToString( reader.GetCsvField( referenceWriter, "MemberPrimarySMTPAddress" ) );

            user = new UserId
               {
               DisplayName = memberDisplayName,
               PrimarySmtpAddress = memberPrimarySmtpAddress,
               Sid = userSid,
               };
            }

         return( user );
         }

      /// <summary>
      /// Creates a <see cref="DelegateUser"/> instance from the current data record.
      /// </summary>
      /// <param name="reader"></param>
      /// <param name="referenceWriter"></param>
      /// <returns></returns>
      internal static DelegateUser ImportDelegate( this CsvReader reader, CsvWriter referenceWriter )
         {
         DelegateUser delegateUser = null;

         // The user part is read first. Every delegate column below uses the default throw flag,
         // so an empty cell in any of them throws MissingCsvFieldException.
         UserId user = reader.ReadUserId( referenceWriter );
         if( user != null )
            {
            delegateUser = new DelegateUser
               {
               UserId = user,
               };

            string calendarFolderPermissionLevelString = Convert.ToString( reader.GetCsvField( referenceWriter, "DelegateCalendarFolderPermissionLevel" ) );
            // DelegateSettings.DeserialiseFolderLevel turns each stored level text back into the
            // enum value, and all six folders are decoded the same way.
            delegateUser.CalendarFolderPermissionLevel = DelegateSettings.DeserialiseFolderLevel( calendarFolderPermissionLevelString );

            string contactsFolderPermissionLevelString = Convert.ToString( reader.GetCsvField( referenceWriter, "DelegateContactsFolderPermissionLevel" ) );
            delegateUser.ContactsFolderPermissionLevel = DelegateSettings.DeserialiseFolderLevel( contactsFolderPermissionLevelString );

            string inboxFolderPermissionLevelString = Convert.ToString( reader.GetCsvField( referenceWriter, "DelegateInboxFolderPermissionLevel" ) );
            delegateUser.InboxFolderPermissionLevel = DelegateSettings.DeserialiseFolderLevel( inboxFolderPermissionLevelString );

            string journalFolderPermissionLevelString = Convert.ToString( reader.GetCsvField( referenceWriter, "DelegateJournalFolderPermissionLevel" ) );
            delegateUser.JournalFolderPermissionLevel = DelegateSettings.DeserialiseFolderLevel( journalFolderPermissionLevelString );

            string notesFolderPermissionLevelString = Convert.ToString( reader.GetCsvField( referenceWriter, "DelegateNotesFolderPermissionLevel" ) );
            delegateUser.NotesFolderPermissionLevel = DelegateSettings.DeserialiseFolderLevel( notesFolderPermissionLevelString );

            string tasksFolderPermissionLevelString = Convert.ToString( reader.GetCsvField( referenceWriter, "DelegateTasksFolderPermissionLevel" ) );
            delegateUser.TasksFolderPermissionLevel = DelegateSettings.DeserialiseFolderLevel( tasksFolderPermissionLevelString );

            // Convert.ToBoolean accepts a boxed bool from a bool-typed column as well as text such
            // as 'True'.
            delegateUser.ViewPrivateItems = Convert.ToBoolean( reader.GetCsvField( referenceWriter, "DelegateViewPrivateItems" ) );

            delegateUser.ReceiveCopiesOfMeetingMessages = Convert.ToBoolean( reader.GetCsvField( referenceWriter, "DelegateReceiveCopiesOfMeetingMessages" ) );
            }

         return( delegateUser );
         }

      /// <summary>
      /// Creates a <see cref="SerialisablePermission"/> instance from the current data record.
      /// </summary>
      /// <param name="reader"></param>
      /// <param name="referenceWriter"></param>
      /// <returns></returns>
      internal static SerialisablePermission ImportPermission( this CsvReader reader, CsvWriter referenceWriter )
         {
         SerialisablePermission permission = null;

         // Built the same way as a delegate: the user first, then each permission column, all of
         // them required.
         UserId user = reader.ReadUserId( referenceWriter );

         if( user != null )
            {
            permission = new SerialisablePermission
               {
               UserId = user,
               };

            permission.CanCreateItems = Convert.ToBoolean( reader.GetCsvField( referenceWriter, "PermissionCanCreateItems" ) );
            permission.CanCreateSubFolders = Convert.ToBoolean( reader.GetCsvField( referenceWriter, "PermissionCanCreateSubFolders" ) );

            string deleteItemsString = Convert.ToString( reader.GetCsvField( referenceWriter, "PermissionDeleteItems" ) );
            // DeleteItems and EditItems share one decoder, DeserialisePermissionAction, while
            // ReadItems uses DeserialiseReadAccess.
            permission.DeleteItems = SerialisablePermission.DeserialisePermissionAction( deleteItemsString );

            string editItemsString = Convert.ToString( reader.GetCsvField( referenceWriter, "PermissionEditItems" ) );
            permission.EditItems = SerialisablePermission.DeserialisePermissionAction( editItemsString );

            permission.IsFolderContact = Convert.ToBoolean( reader.GetCsvField( referenceWriter, "PermissionIsFolderContact" ) );
            permission.IsFolderOwner = Convert.ToBoolean( reader.GetCsvField( referenceWriter, "PermissionIsFolderOwner" ) );
            permission.IsFolderVisible = Convert.ToBoolean( reader.GetCsvField( referenceWriter, "PermissionIsFolderVisible" ) );

            string readItemsString = Convert.ToString( reader.GetCsvField( referenceWriter, "PermissionReadItems" ) );
            permission.ReadItems = SerialisablePermission.DeserialiseReadAccess( readItemsString );
            }

         return( permission );
         }
      }
   }
