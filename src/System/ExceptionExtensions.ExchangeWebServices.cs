/*
 * Tests whether an exception, or any exception in its InnerException chain, is a
 * ServiceRequestException whose response code parses to ErrorFolderNotFound.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using Independentsoft.Exchange;

using Evtalor.Cryptography.Embedded;
using Evtalor.ExchangeWebServices.Exceptions;
using Evtalor.RuntimeSupport;


namespace System
   {
   public static partial class ExceptionExtensions
      {
      internal static bool IsFolderNotFoundError(this Exception exception)
         {
         bool folderNotFoundError = false;

         Exception e = exception;
         // The walk starts at the exception itself and stops at the first match or when the chain
         // ends; a null exception returns false. Exceptions of other types, or with an empty
         // response code, are skipped and their inner exceptions are examined.
         while( !folderNotFoundError && e != null )
            {
            if( e is ServiceRequestException sre && !sre.ResponseCode.IsNullOrEmpty() )
               {
               folderNotFoundError = ( EnumUtil.ParseResponseCode( sre.ResponseCode ) == ResponseCode.ErrorFolderNotFound );
               }

            if( !folderNotFoundError )
               {
               e = e.InnerException;
               }
            }

         return( folderNotFoundError );
         }
      }
   }
