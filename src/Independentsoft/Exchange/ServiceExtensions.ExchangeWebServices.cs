/*
 * Builds a one-line debugging summary of how a Service connects to Exchange Web Services and
 * writes it to an audit block. The bracketed part holds the mailbox address when a mailbox is
 * given, then the impersonated identity or 'no impersonation', then a credentials description from
 * the ICredentials AppendTo extension. A separate method passes the service's credentials and
 * OAuth token to the ICredentials ReportTo extension.
 */
using System;
using System.Net;
using System.Text;

using Independentsoft.Exchange;
using Evtalor.RuntimeSupport;
using System.Diagnostics.CodeAnalysis;


namespace Independentsoft.Exchange
   {
   /// <summary />
   public static partial class ServiceExtensions
      {
      /// <summary>
      /// Reports options related to connecting to the specified Exchange web service end-point.  Provided to facilitate debugging.
      /// </summary>
      /// <param name="service"></param>
      /// <param name="description"></param>
      /// <param name="mailbox"></param>
      /// <param name="auditedBlock"></param>
      public static void ReportConfiguration( this Service service, string description, Mailbox mailbox, AuditedBlock auditedBlock )
         {
         StringBuilder sb = new StringBuilder();

         if( mailbox != null )
            {
            if( sb.Length != 0 ) sb.Append( ", " );
            sb.Append( "mailbox = '" );
            sb.Append( mailbox.EmailAddress );
            sb.Append( "'" );
            }

         // A separator is needed only when the mailbox part was written, because impersonation
         // text always follows.
         if( sb.Length != 0 ) sb.Append( ", " );
         // The first non-blank value among principal name, primary SMTP address, SID and SMTP
         // address is shown, tagged with which one it was. If all four are blank the text is
         // '<unknown>'.
         if( service.ExchangeImpersonation != null )
            {
            sb.Append( "impersonation = " );
            if( !service.ExchangeImpersonation.PrincipalName.IsNullOrWhiteSpace() )
               {
               sb.Append( "'" );
               sb.Append( service.ExchangeImpersonation.PrincipalName );
               sb.Append( "' (UserPrincipalName)" );
               }
            else
            if( !service.ExchangeImpersonation.PrimarySmtpAddress.IsNullOrWhiteSpace() )
               {
               sb.Append( "'" );
               sb.Append( service.ExchangeImpersonation.PrimarySmtpAddress );
               sb.Append( "' (PrimarySmtpAddress)" );
               }
            else
            if( !service.ExchangeImpersonation.Sid.IsNullOrWhiteSpace() )
               {
               sb.Append( "'" );
               sb.Append( service.ExchangeImpersonation.Sid );
               sb.Append( "' (Sid)" );
               }
            else
            if( !service.ExchangeImpersonation.SmtpAddress.IsNullOrWhiteSpace() )
               {
               sb.Append( "'" );
               sb.Append( service.ExchangeImpersonation.SmtpAddress );
               sb.Append( "' (SmtpAddress)" );
               }
            else
               {
               sb.Append( "<unknown>" );
               }
            }
         else
            {
            sb.Append( "no impersonation" );
            }

         sb.AppendIfNotEmpty( ", ", false );
         // With an OAuth token present, its access token is passed to AppendTo. When that token is
         // non-blank, AppendTo writes '<OAuth Token>' instead of describing the credentials.
         if( service.OAuthToken != null )
            {
            service.Credentials.AppendTo( sb, service.OAuthToken.AccessToken );
            }
         else
            {
            service.Credentials.AppendTo( sb );
            }

         // Example shape: '<description> via Exchange Web Services at '<url>' (mailbox =
         // '<address>', no impersonation, no credentials specified)'.
         auditedBlock.WriteLine( "{0} via Exchange Web Services at '{1}' ({2})", description, service.Url, sb );
         }

      /// <summary>
      /// Reports the credentials being used to connecting to the specified Exchange web service end-point.  Provided to facilitate debugging.
      /// </summary>
      /// <param name="service"></param>
      /// <param name="auditedBlock"></param>
      /// <param name="prefix"></param>
      public static void ReportCredentialsTo( this Service service, AuditedBlock auditedBlock, string prefix )
         {
         // The ICredentials ReportTo writes nothing unless raw data logging is enabled, so this
         // call may produce no output.
         service.Credentials.ReportTo( auditedBlock, prefix, service.OAuthToken );
         }
      }
   }
