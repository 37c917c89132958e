/*
 * Reports whether a web exception carries an HTTP 401 Unauthorized response from either the Rebex
 * HTTP client or the framework's HttpWebResponse.
 */
using System.Net;
using System.Runtime.CompilerServices;

using Rebex.Net;


namespace System.Net
   {
   internal static class WebExceptionExtensions
      {
      internal static bool IsUnauthorisedError( this WebException exception )
         {
         bool isTraceback = false;

         // A null exception, a null response or any other response type leaves the result false.
         if( exception != null )
            {
            WebResponse webResponse = exception.Response;
            
            if( webResponse is Rebex.Net.HttpResponse rebex )
               {
               isTraceback = ( rebex.StatusCode == HttpStatusCode.Unauthorized );
               }
            else
            if( webResponse is HttpWebResponse httpWeb )
               {
               isTraceback = ( httpWeb.StatusCode == HttpStatusCode.Unauthorized );
               }
            }

         return( isTraceback );
         }
      }
   }
