/*
 * Describes a credentials object in words for logging; the shown code never writes an access
 * token's text. ReportTo writes one audit line, only when raw data logging is on. AppendTo adds
 * the same kind of description to a StringBuilder regardless of that setting, and BuildDescription
 * returns that text as a string. Both check, in order, for an OAuth token, the AcquireOAuthToken
 * type, a NetworkCredential (marshalled, with a user name, or without one), any other non-null
 * credentials by type name, and finally none.
 */
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Text;

using Independentsoft.Exchange;

using Rebex.Net;

using Evtalor.ExchangeWebServices;
using Evtalor.RuntimeSupport;

namespace System.Net
   {
   public static class ICredentialsExtensions
      {
      public static void ReportTo( this ICredentials credentials, AuditedBlock auditedBlock )
         {
         // Shortcut with no prefix and no OAuth token.
         credentials.ReportTo( auditedBlock, string.Empty, null );
         }

      public static void ReportTo( this ICredentials credentials, AuditedBlock auditedBlock, string prefix, OAuthToken authToken = null )
         {
         // With raw data logging off nothing is written at all, not even the 'No credentials
         // specified' line.
         if (ApplicationLog.RawDataLogging)
            {
            // A supplied token takes precedence over whatever credentials are set, and only a
            // placeholder is written for it.
            if( authToken != null )
               {
               auditedBlock.WriteLine( prefix + "Credentials: <OAuth Token>" );
               }
            else
            if( credentials is AcquireOAuthToken )
               {
               auditedBlock.WriteLine( prefix + "Credentials: <Acquire OAuth Token>" );
               }
            else
            if( credentials is NetworkCredential networkCredentials )
               {
               // Marshalled credentials are checked before the user name, so they are never
               // reported with a user name.
               if( networkCredentials.IsMarshalled() )
                  {
                  auditedBlock.WriteLine( prefix + "Credentials: <Marshalled Windows Credentials>" );
                  }
               else
               if( networkCredentials.HasUserName() )
                  {
                  string userName = networkCredentials.GetFullUserName( "<not specified>" );
                  string password = networkCredentials.GetObfuscatedPassword( "<not specified>" );

                  // The user name falls back to '<not specified>' when absent. The character count
                  // is the length of the password text the helper returns; for example, the
                  // fallback '<not specified>' reads as 15 characters.
                  auditedBlock.WriteLine( prefix + string.Format( "Credentials: User = '{0}', Password = '{1}' ({2} characters)", userName, password, password.Length ) );
                  }
               else
                  {
                  auditedBlock.WriteLine( prefix + "Credentials: <Private [Windows] credentials>" );
                  }
               }
            else
            if( credentials != null )
               {
               // Any other credentials type is named by its full type name, and none of its
               // contents are shown.
               Type type = credentials.GetType();
               auditedBlock.WriteLine( prefix + "Credentials: Using credentials of type '" + type.FullName + "'" );
               }
            else
               {
               // No credentials supplied and no supported access token.
               auditedBlock.WriteLine( prefix + "Credentials: No credentials specified" );
               }
            }
         }

      public static void AppendTo( this ICredentials credentials, StringBuilder sb, string accessToken = null )
         {
         // Unlike ReportTo, this method tests the token as a string. A token that
         // IsNullOrWhiteSpace reports as blank falls through to describing the credentials.
         if( !accessToken.IsNullOrWhiteSpace() )
            {
            sb.Append( "<OAuth Token>" );
            }
         else
         if( credentials is AcquireOAuthToken )
            {
            sb.Append( "<Acquire OAuth Token>" );
            }
         else
         if( credentials is NetworkCredential networkCredentials )
            {
            if( networkCredentials.IsMarshalled() )
               {
               sb.Append( "<Marshalled Windows Credentials>" );
               }
            else
               {
               if( networkCredentials.HasUserName() )
                  {
                  string userName = networkCredentials.GetFullUserName( "<not specified>" );
                  string password = networkCredentials.GetObfuscatedPassword( "<not specified>" );

                  // Here the password text is shown without its length, for example: user =
                  // '<name>', password = '<text>'.
                  sb.Append( "user = '" ).Append( userName ).Append( "'" );
                  sb.Append( ", password = '" ).Append( password ).Append( "'" );
                  }
               else
                  {
                  sb.Append( "<Private [Windows] Credentials>" );
                  }
               }
            }
         else
         if( credentials != null )
            {
            Type type = credentials.GetType();
            sb.Append( "using '" ).Append( type.FullName ).Append( "' credentials" );
            }
         else
            {
            // No credentials supplied and no supported access token.
            sb.Append( "no credentials specified" );
            }
         }

      /// <summary>
      /// Returns the AppendTo text from a fresh builder; for example, 'no credentials specified'
      /// for null credentials and no token.
      /// </summary>
      public static string BuildDescription( this ICredentials credentials, string accessToken )
         {
         StringBuilder sb = new StringBuilder();
         credentials.AppendTo( sb, accessToken );

         return( sb.ToString() );
         }
      }
   }
