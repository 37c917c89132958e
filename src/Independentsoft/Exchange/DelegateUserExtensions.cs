/*
 * Copies and reports delegate users. Clone builds a new DelegateUser carrying the source's user
 * id, its six folder permission levels and its two flags. ReportTo prints the user id, then each
 * of those settings one step deeper, using the folder-level ReportTo for the six folders.
 */
using System.Diagnostics.CodeAnalysis;

using Independentsoft.Exchange;
using Evtalor.ExchangeWebServices;
using Evtalor.RuntimeSupport;


namespace Independentsoft.Exchange
   {
   /// <summary />
   public static class DelegateUserExtensions
      {
      /// <summary />
      public static DelegateUser Clone( this DelegateUser basis )
         {
         // basis must not be null. Any DelegateUser property not listed in this initializer keeps
         // its default value in the copy.
         return( new DelegateUser( basis.UserId )
            {
            CalendarFolderPermissionLevel = basis.CalendarFolderPermissionLevel,
            ContactsFolderPermissionLevel = basis.ContactsFolderPermissionLevel,
            InboxFolderPermissionLevel = basis.InboxFolderPermissionLevel,
            JournalFolderPermissionLevel = basis.JournalFolderPermissionLevel,
            NotesFolderPermissionLevel = basis.NotesFolderPermissionLevel,
            ReceiveCopiesOfMeetingMessages = basis.ReceiveCopiesOfMeetingMessages,
            TasksFolderPermissionLevel = basis.TasksFolderPermissionLevel,
            ViewPrivateItems = basis.ViewPrivateItems,
            } );
         }

      /// <summary />
      internal static void ReportTo( this DelegateUser user, AuditedBlock auditedBlock, int indentLevel )
         {
         // Settings sit two spaces deeper than the user id line. For example, indentLevel 4 puts
         // the user id at 4 spaces and each '- Calendar = ...' line at 6.
         int subIndentLevel = indentLevel + 2;

         user.UserId.ReportTo( auditedBlock, indentLevel );
         user.CalendarFolderPermissionLevel.ReportTo( auditedBlock, "Calendar", subIndentLevel );
         user.ContactsFolderPermissionLevel.ReportTo( auditedBlock, "Contacts", subIndentLevel );
         user.InboxFolderPermissionLevel.ReportTo( auditedBlock, "Inbox", subIndentLevel );
         user.JournalFolderPermissionLevel.ReportTo( auditedBlock, "Journal", subIndentLevel );
         user.NotesFolderPermissionLevel.ReportTo( auditedBlock, "Notes", subIndentLevel );
         user.TasksFolderPermissionLevel.ReportTo( auditedBlock, "Tasks", subIndentLevel );

         string indent = new string( ' ', subIndentLevel );
         auditedBlock.WriteLine( "{0}- ReceiveCopiesOfMeetingMessages = {1}", indent, user.ReceiveCopiesOfMeetingMessages );
         auditedBlock.WriteLine( "{0}- ViewPrivateItems = {1}", indent, user.ViewPrivateItems );
         }
      }
   }
