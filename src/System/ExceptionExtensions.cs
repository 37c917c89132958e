namespace System
{
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Diagnostics.CodeAnalysis;
	using System.Runtime.InteropServices;
	using System.Text;
	using Evtalor.Common;

	public static partial class ExceptionExtensions
	{
        /// <summary>
        /// Report the exception message to the console.
        /// </summary>
        /// <param name="ex">
        /// The exception type.
        /// </param>
        /// <param name="title">
        /// An optional title to add to the console output.
        /// </param>
        public static void ReportToConsole( this Exception ex, string? title = null )
        {
            if ( ex != null )
            {
                Console.WriteLine();
                Console.ForegroundColor = ConsoleColor.Red;

                if ( !title.IsNullOrWhiteSpace() )
                {
                    Console.WriteLine( title );
                    Console.WriteLine();
                }

                StringBuilder sb = new StringBuilder();
                var text = ex.WriteTo( sb ).ToString().Trim();
                Console.WriteLine( text );

                if ( !title.IsNullOrWhiteSpace() )
                {
                    var titleDecoration = new string( '#', title!.Length );
                    Console.WriteLine();
                    Console.WriteLine( titleDecoration );
                    Console.WriteLine();
                }

                Console.ResetColor();
            }
        }


        public static StringBuilder WriteTo( this Exception ex, StringBuilder sb, bool breaksBetweenExceptions = true )
        {
            var innerException = ex.GetSingleInnerException();
            if ( innerException != null )
            {
                innerException.WriteSelfAndInnerExceptions( sb, breaksBetweenExceptions );
            }
            else if ( ex is not AggregateException aggregateException )
            {
                ex.WriteSelfAndInnerExceptions( sb, breaksBetweenExceptions );
            }
            else
            {
                int aggCounter = 0;
                foreach ( var aggEx in aggregateException.InnerExceptions )
                {
                    sb.AppendLineIfNotEmpty( breaksBetweenExceptions );

                    string header = string.Format( "Aggregate Exception {0:#,##0} of {1:#,##0}", ++aggCounter, aggregateException.InnerExceptions.Count );
                    var divider = new string( '=', header.Length );
                    sb.AppendLine( divider );
                    sb.AppendLine( header );
                    sb.AppendLine( divider );
                    aggEx.WriteSelfAndInnerExceptions( sb, breaksBetweenExceptions );
                }
            }

            return sb;
        }


        /// <summary>
        /// If passed an exception of <see cref="AggregateException"/> type,  only returns a non-null value when the aggregrate
        /// only has a single exception to report.
        /// </summary>
        /// <param name="ex">
        /// The exception to test for multiples.
        /// </param>
        /// <returns>
        /// The single contained exception, or <c>null</c>.
        /// </returns>
		private static Exception? GetSingleInnerException( this Exception ex )
        {
            if ( ex is AggregateException aggregateException && (aggregateException.InnerExceptions.Count == 1) )
            {
                return aggregateException.InnerExceptions[0];
            }

            return null;
        }


        /// <summary>
        /// Write exceptions to the specified <see cref="StringBuilder"/> instance, with each new line being the inner exception until the last one is encountered.
        /// </summary>
        /// <param name="ex">
        /// The initial instance of an <see cref="Exception"/> object.
        /// </param>
        /// <param name="sb">
        /// The string builder to write to.
        /// </param>
        /// <param name="breaksBetweenExceptions">
        /// Specify start break behaviour.  If <see langword="true"/>, always insert line breaks between the exceptions.
        /// If <see langword="false" />, then insert a single line only if the string builder instance is not empty.
        /// </param>
        private static void WriteSelfAndInnerExceptions( this Exception ex, StringBuilder sb, bool breaksBetweenExceptions = true )
        {
            int counter = 0;
            Exception? handlingException = ex;
            while ( handlingException != null )
            {
                sb.AppendLineIfNotEmpty( breaksBetweenExceptions );
                sb.Append( "Exception #" );
                sb.Append( ++counter );
                sb.Append( " (" );
                sb.Append( handlingException.GetType().FullName );
                sb.Append( "): " );
                sb.AppendLine( handlingException.Message );
                int nativeErrorCode = 0;
                int errorCode = 0;
                if ( handlingException is COMException comEx )
                {
                    // This is generally the HRESULT of the exception.
                    nativeErrorCode = comEx.ErrorCode;
                }
                else if ( handlingException is Win32Exception win32Ex )
                {
                    // This is a LastWin32Error code, or one provided by the COM native method caller.
                    nativeErrorCode = win32Ex.NativeErrorCode;
                    errorCode = win32Ex.ErrorCode;
                }

                if ( nativeErrorCode != 0 )
                {
                    sb.Append( "   Error Code: 0x" );
                    sb.Append( nativeErrorCode.ToString( "X8" ) );
                    sb.Append( " (" );
                    sb.Append( nativeErrorCode.ToString( "D" ) );
                    sb.AppendLine( ")" );

                    sb.Append( "   Error Description: " );
                    var errorDescription = ExceptionHelpers.GetMessageForError( nativeErrorCode );
                    sb.AppendLine( errorDescription );
                }

                if ( errorCode != 0 )
                {
                    sb.Append( "   HRESULT: 0x" );
                    sb.Append( errorCode.ToString( "X8" ) );
                    sb.Append( " (" );
                    sb.Append( errorCode.ToString( "D" ) );
                    sb.AppendLine( ")" );
                }

                if ( !handlingException.StackTrace.IsNullOrWhiteSpace() )
                {
                    sb.AppendLine( handlingException.StackTrace );
                }
                else
                {
                    sb.AppendLine( "   <No Stack Trace>" );
                }

                handlingException = handlingException.InnerException;
            }
        }


        /// <summary>
        /// Gets the first line of an exception's stack trace.
        /// </summary>
        /// <param name="ex">
        /// The exception.
        /// </param>
        /// <returns>
        /// First line of text or null.
        /// </returns>
        public static string? FirstLineOfStackTrace( this Exception? ex )
        {
            string? text = null;
            if ( ex != null && !ex.StackTrace.IsNullOrWhiteSpace() )
            {
                text = ex.StackTrace.FirstLine( trim: true );
                if ( text.IsNullOrWhiteSpace() )
                {
                    text = null;
                }
            }

            return text;
        }


        /// <summary>
        /// Build a collection of key value pairs detailing the context of the exception, for error reporting.
        /// </summary>
        /// <param name="ex">
        /// The exception for which to gather context for reporting.
        /// </param>
        /// <param name="description">
        /// A description of the error condition.
        /// </param>
        /// <param name="supplementaryContextData">
        /// Optional key-value pairs of additional text data to include in the error report.
        /// </param>
        /// <returns>
        /// An instance of <see cref="Dictionary{TKey,TValue}"/> containing all of the data.
        /// </returns>
        [return: NotNullIfNotNull( "ex" )]
        public static IDictionary<string, object>? BuildContextData( this Exception? ex, string? description = null, IDictionary<string, object>? supplementaryContextData = null )
        {
            if ( ex != null )
            {
                Dictionary<string, object> result = new Dictionary<string, object>
            {
                {"ErrorMessage", ex.BuildCombinedErrorMessage()}
            };

                var exType = ex.GetType().FullName;
                if ( exType != null )
                {
                    result["Type"] = exType;
                }

                if ( ex.StackTrace != null )
                {
                    result["StackTrace"] = ex.StackTrace;
                }

                if ( description != null )
                {
                    result["Description"] = description;
                }

                return result.Add( supplementaryContextData );
            }

            return null;
        }


        /// <summary>
        /// Builds a string containing the top level description combined with the inner message.
        /// </summary>
        /// <param name="ex">Exception to build the string for.</param>
        /// <returns></returns>
        [return: NotNullIfNotNull( "ex" )]
        public static string? BuildCombinedErrorMessage( this Exception? ex )
        {
            if ( ex == null )
            {
                return null;
            }

            if (ex.InnerException is null || ex is AggregateException)
            {
                return ex.Message.Trim();
            }

            return ex.Message.Trim() + ": " + ex.InnerException.Message.Trim();
        }

        /// <summary>
        /// Return an instance of an error exception type found in the exception or one of its decendant exceptions.
        /// </summary>
        /// <remarks>
        /// The code from <see href="https://stackoverflow.com/questions/1365131/can-i-use-isinst-with-reflection/1365206#1365206">this answer</see>
        /// is used to know the actual type for instance and the second method snippet is used to test if an instance of an inner exception
        /// is a (known) type of derivative.
        /// </remarks>
        public static TExceptionType? SelfOrInnerAs<TExceptionType>( this Exception? ex )
            where TExceptionType : Exception
        {
            TExceptionType? result = default(TExceptionType);
            if ( ex is TExceptionType exceptionType )
            {
                result = exceptionType;
            }
            else if ( ex is AggregateException aggregateException )
            {
                foreach ( var innerException in aggregateException.InnerExceptions )
                {
                    result = innerException.SelfOrInnerAs<TExceptionType>();
                    if ( result != null )
                    {
                        break;
                    }
                }
            }
            else if ( ex != null )
            {
                result = ex.InnerException.SelfOrInnerAs<TExceptionType>();
            }

            return result;
        }

        /// <summary>
        /// Returns a value indicating whether the exception or one of its inner exceptions are a given exception type.
        /// </summary>
        /// <remarks>
        /// The code from <see href="https://stackoverflow.com/questions/1365131/can-i-use-isinst-with-reflection/1365206#1365206">this answer</see>
        /// is used to know the actual type for instance and the second method snippet is used to test if an instance of an inner exception
        /// is a (known) type of derivative.
        /// </remarks>
        public static bool SelfOrInnerIs<TExceptionType>( this Exception? ex )
            where TExceptionType : Exception
        {
            var result = ex.SelfOrInnerAs<TExceptionType>();
            return result != null;
        }
    }
}
