/*
 * Reports a collection of delegate users or user ids to an audit block: a count line worded for
 * zero, one or many, then each entry indented by four spaces. Only List<DelegateUser> and
 * List<UserId> are counted. Any other non-null collection gets an error line and nothing else.
 */
using System.Collections;

using Evtalor.RuntimeSupport;

using Independentsoft.Exchange;


namespace System.Collections
   {
   /// <summary />
   public static partial class IEnumerableExtensions
      {
      /// <summary />
      internal static void ReportTo( this IEnumerable users, AuditedBlock auditedBlock, string verb, bool reportPermissions = true )
         {
         int count = 0;

         if( users is System.Collections.Generic.List<DelegateUser> list )
            {
            count = list.Count;
            }
         else
         if( users is System.Collections.Generic.List<UserId> userIds )
            {
            count = userIds.Count;
            }
         else
         if( users != null )
            {
            // The accepted types are checked as concrete lists, so an array or any other
            // IEnumerable of the same items stops here.
            auditedBlock.WriteLine( "ERROR: Invalid collection type supplied to the ReportDelegateUsers() method!" );
            return;
            }

         // Report the delegate users ...
         if( count <= 0 )
            {
            // A null collection reaches this point with count 0 and is reported as having no
            // delegates, so the loop below never runs on null.
            auditedBlock.WriteLine( "  - There are no delegates to be {0}", verb );
            }
         else
            {
            if( count == 1 )
               {
               auditedBlock.WriteLine( "  - There is one delegate to be {0}:", verb );
               }
            else
               {
               auditedBlock.WriteLine( "  - There are {0} delegates to be {1}:", count, verb );
               }

            // The items may be either DelegateUser or UserId instances ...
            foreach( object obj in users )
               {
               // DelegateUser entries also print their folder permissions unless reportPermissions
               // is false, in which case only their user id line is written. UserId entries always
               // print just the id.
               if( obj is DelegateUser du )
                  {
                  if( reportPermissions )
                     {
                     du.ReportTo( auditedBlock, 4 );
                     }
                  else
                     {
                     du.UserId.ReportTo( auditedBlock, 4 );
                     }
                  }
               else
               if( obj is UserId userId )
                  {
                  userId.ReportTo( auditedBlock, 4 );
                  }
               }
            }
         }
      }
   }
