/*
 * Maps each calendar permission level to a rank so that, when permissions for the same user come
 * from several sources, the one with the highest rank wins.
 */
using Evtalor.ExchangeWebServices.Enumerations;

using Independentsoft.Exchange;


namespace Independentsoft.Exchange
   {
   /// <summary />
   public static class CalendarPermissionLevelExtensions
      {
      /// <summary />
      public static short GetPrecedence( this CalendarPermissionLevel level )
         {
         // Used when comparing permissions from multiple sources, the highest value takes precedent...

         switch( (CalendarPermissionLevel) level )
            {
            // Ranks run from Owner at 10 down to FreeBusyTimeOnly at 1. For example, an Editor
            // grant (9) outranks a Reviewer grant (6). Custom sits at 2, above only
            // FreeBusyTimeOnly among the listed levels.
            case CalendarPermissionLevel.Owner:
               return( 10 );

            case CalendarPermissionLevel.Editor:
               return( 9 );

            case CalendarPermissionLevel.PublishingEditor:
               return( 8 );

            case CalendarPermissionLevel.Author:
               return( 7 );

            case CalendarPermissionLevel.Reviewer:
               return( 6 );

            case CalendarPermissionLevel.Contributor:
               return( 5 );

            case CalendarPermissionLevel.FreeBusyTimeWithSubjectAndLocation:
               return( 4 );

            case CalendarPermissionLevel.NonEditingAuthor:
               return( 3 );

            case CalendarPermissionLevel.Custom:
               return( 2 );

            case CalendarPermissionLevel.FreeBusyTimeOnly:
               return( 1 );

            // Any level not listed above ranks 0, so it loses to every listed level.
            default:
               return( 0 );
            }
         }
      }
   }
