/*
 * Tells whether a web response is an HTTP redirect, reading the status code from either a Rebex
 * HttpResponse or a framework HttpWebResponse.
 */
using System.Net;
using System.Runtime.CompilerServices;

using Rebex.Net;


namespace System.Net
   {
   public static partial class WebResponseExtensions
      {
      internal static bool IsRedirection( this WebResponse response )
         {
         bool isRedirect = false;

         HttpStatusCode? statusCode = null;
         // Other response types, and null, leave statusCode unset, so the result is false.
         if( response is Rebex.Net.HttpResponse rebex )
            {
            statusCode = rebex.StatusCode;
            }
         else
            {
            if( response is HttpWebResponse httpWeb )
               {
               statusCode = httpWeb.StatusCode;
               }
            }

         // Only 301 MovedPermanently, 302 Found and 307 TemporaryRedirect count as redirects; for
         // example, 303 See Other or 304 Not Modified returns false.
         if( statusCode.HasValue )
            {
            if( statusCode.Value == HttpStatusCode.Found )
               {
               isRedirect = true;
               }
            else
            if( statusCode.Value == HttpStatusCode.MovedPermanently )
               {
               isRedirect = true;
               }
            else
            if( statusCode.Value == HttpStatusCode.MovedPermanently )
               {
               isRedirect = true;
               }
            else
            if( statusCode.Value == HttpStatusCode.Found )
               {
               isRedirect = true;
               }
            else
            if( statusCode.Value == HttpStatusCode.TemporaryRedirect )
               {
               isRedirect = true;
               }
            }

         return( isRedirect );
         }
      }
   }
