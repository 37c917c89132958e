/*
 * Helpers for a delegate's folder permission level. One tests whether the level allows copies of
 * meeting messages; the other writes an indented audit line naming the folder and the level.
 */
using System.Diagnostics.CodeAnalysis;


using Evtalor.ExchangeWebServices.Enumerations;
using Evtalor.RuntimeSupport;

using Independentsoft.Exchange;


namespace Independentsoft.Exchange
   {
   /// <summary />
   public static class DelegateFolderPermissionLevelExtensions
      {
      /// <summary />
      public static bool CanSetReceiveCopiesOfMeetingMessages( this DelegateFolderPermissionLevel level )
         {
         // Only Editor and Author qualify; every other level returns false.
         return( level == DelegateFolderPermissionLevel.Editor ||
                 level == DelegateFolderPermissionLevel.Author );
         }

      /// <summary />
      internal static void ReportTo( this DelegateFolderPermissionLevel level, AuditedBlock auditedBlock, string name, int indentLevel )
         {
         // indentLevel counts spaces. With 6 and the name 'Inbox', the line is '      - Inbox = '
         // followed by the level's English name.
         string indent = new string( ' ', indentLevel );

         string text = level.ToEnglishName();
         auditedBlock.WriteLine( "{0}- {1} = {2}", indent, name, text );
         }
      }
   }
