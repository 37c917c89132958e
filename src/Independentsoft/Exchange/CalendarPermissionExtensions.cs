/*
 * Writes a readable audit of calendar folder permissions: one header line with the caller's
 * description, then one line per permission. Each line is built in a StringBuilder from the user's
 * display name, an optional bracketed address and SID, and the level, read, edit and delete
 * settings as English names. Boolean rights are added only when they are set.
 */
using System.Text;
using System.Collections.Generic;

using Evtalor.ExchangeWebServices;
using Evtalor.ExchangeWebServices.Enumerations;

using Independentsoft.Exchange;
using Evtalor.RuntimeSupport;


namespace Independentsoft.Exchange
   {
   /// <summary />
   internal static class CalendarPermissionExtensions
      {
      /// <summary />
      internal static void Report( this IEnumerable<CalendarPermission> permissions, string description, AuditedBlock auditedBlock )
         {
         // Either argument being null ends the call silently, so not even the header line is
         // written.
         if( permissions == null ) return;
         if( auditedBlock == null ) return;

         auditedBlock.WriteLine( "{0}:", description );

         foreach( CalendarPermission permission in permissions )
            {
            StringBuilder sb = new StringBuilder( permission.UserId.GetDisplayName( false ) );
            bool isPrimarySmtpAddress = !string.IsNullOrWhiteSpace( permission.UserId.PrimarySmtpAddress );
            bool isSid = !string.IsNullOrWhiteSpace( permission.UserId.Sid );
            // The bracket is added only when a primary SMTP address or a SID is non-blank. With
            // both it reads '(address, sid)', with one it holds just that value, and with neither
            // nothing follows the display name.
            if( isPrimarySmtpAddress ||
                isSid )
               {
               sb.Append( " (" );
               if( isPrimarySmtpAddress )
                  {
                  sb.Append( permission.UserId.PrimarySmtpAddress );
                  if( isSid )
                     {
                     sb.Append( ", " );
                     }
                  }
               if( isSid )
                  {
                  sb.Append( permission.UserId.Sid );
                  }
               sb.Append( ")" );
               }

            sb.Append( ": " );

            string levelString = permission.Level.ToEnglishName( true );
            sb.Append( "Level = " );
            sb.Append( levelString );

            string readItemsString = permission.ReadItems.ToEnglishName( true );
            sb.Append( ", Read = " );
            sb.Append( readItemsString );

            // Boolean rights appear only when true, so a missing phrase in the line means the
            // right is false.
            if( permission.CanCreateItems )
               {
               sb.Append( ", Create Items" );
               }

            if( permission.CanCreateSubFolders )
               {
               sb.Append( ", Create Sub-folders" );
               }

            string editItemsString = permission.EditItems.ToEnglishName( true );
            sb.Append( ", Edit = " );
            sb.Append( editItemsString );

            string deleteItemsString = permission.DeleteItems.ToEnglishName( true );
            sb.Append( ", Delete = " );
            sb.Append( deleteItemsString );

            if( permission.IsFolderOwner )
               {
               sb.Append( ", Folder Owner" );
               }
            if( permission.IsFolderContact )
               {
               sb.Append( ", Folder Contact" );
               }
            if( permission.IsFolderVisible )
               {
               sb.Append( ", Folder Visible" );
               }

            // Each line is indented under the header, for example '  => <name> (<sid>): Level =
            // ..., Read = ..., Edit = ..., Delete = ...' when no boolean right is set.
            auditedBlock.WriteLine( "  => {0}", sb );
            }
         }
      }
   }
