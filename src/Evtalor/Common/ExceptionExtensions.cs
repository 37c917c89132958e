/*
 * Formats exceptions as text and searches their inner chains. WriteTo unwraps an
 * AggregateException that holds a single exception, and gives each member of a larger aggregate a
 * numbered banner. It then writes every exception of each InnerException chain with its type,
 * message, native error details and stack trace. ReportToConsole prints that text in red.
 * GetMessageForError asks the Windows FormatMessage API for the system text of an error code.
 * SelfOrInnerAs walks aggregates and inner exceptions to find the first exception of a given type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;

namespace Evtalor.Common
{
	public static class ExceptionExtensions
	{
		#region Formatting

		/// <summary>
		/// Displays the details of the specified exception, including any inner exceptions and call stacks, on the console in red.
		/// </summary>
		/// <param name="ex">The exception whose details are to be displayed.</param>
		/// <param name="title">An optional title to display above the exception details.</param>
		public static void ReportToConsole(this Exception ex, string title = null)
		{
			// A null exception prints nothing, not even the blank line.
			if (ex != null)
			{
				Console.WriteLine();
				Console.ForegroundColor = ConsoleColor.Red;

				if (!string.IsNullOrWhiteSpace(title))
				{
					Console.WriteLine(title);
					Console.WriteLine();
				}
				var errorText = new StringBuilder();
				// The builder starts empty, so WriteTo puts no break before the first exception;
				// Trim removes the trailing line break.
				Console.WriteLine(ex.WriteTo(errorText).ToString().Trim());

				if (!string.IsNullOrWhiteSpace(title))
				{
					// The closing rule matches the title's length; a 12-character title gets 12
					// '#' characters.
					var underline = new string('#', title.Length);
					Console.WriteLine();
					Console.WriteLine(underline);
					Console.WriteLine();
				}

				Console.ResetColor();
			}
		}

		public static StringBuilder WriteTo(this Exception ex, StringBuilder sb, bool breaksBetweenExceptions = true)
		{
			// An aggregate that holds exactly one exception is written as that exception alone,
			// without a banner.
			var errorEx = ex.GetFirstSalientException();
			if (errorEx is AggregateException aggregateEx)
			{
				var aggregateExNumber = 0;
				foreach (var subEx in aggregateEx.InnerExceptions)
				{
					// With breaks enabled, a blank line separates blocks only once the builder
					// holds text, so the output never starts with one.
					if (breaksBetweenExceptions && (sb.Length > 0))
						sb.AppendLine();

					// Counts use thousands separators, giving e.g. "Aggregate Exception 2 of 3",
					// framed above and below by '=' rules of the same length.
					var banner = $"Aggregate Exception {++aggregateExNumber:#,##0} of {aggregateEx.InnerExceptions.Count:#,##0}";
					var underline = new string('=', banner.Length);

					sb.AppendLine(underline);
					sb.AppendLine(banner);
					sb.AppendLine(underline);

					// Each member's chain is written in full, but a member that is itself an
					// AggregateException is followed only through its InnerException property.
					WriteSelfAndInnerExceptions(subEx, sb, breaksBetweenExceptions);
				}
			}
			else
			{
				WriteSelfAndInnerExceptions(errorEx, sb, breaksBetweenExceptions);
			}

			return sb;
		}

		internal static Exception GetFirstSalientException(this Exception ex)
		{
			var errorEx = ex;
			if (ex is AggregateException aggregateEx)
				errorEx = aggregateEx.GetSoleExceptionOrSelf();

			return (errorEx);
		}

		private static Exception GetSoleExceptionOrSelf(this AggregateException ex)
		{
			// A null aggregate, or one with zero or several members, is returned unchanged.
			if ((ex != null) && (ex.InnerExceptions != null) && (ex.InnerExceptions.Count == 1))
				return (ex.InnerExceptions[0]);

			return (ex);
		}

		private static void WriteSelfAndInnerExceptions(this Exception ex, StringBuilder sb, bool breaksBetweenExceptions = true)
		{
			var nextEx = ex;
			// Numbering restarts at 1 for every chain, so each aggregate member counts its own
			// exceptions from 1.
			var exNumber = 0;

			while (nextEx != null)
			{
				if (breaksBetweenExceptions && (sb.Length > 0))
					sb.AppendLine();

				sb.Append("Exception #");
				sb.Append(++exNumber);
				sb.Append(" (");
				sb.Append(nextEx.GetType().FullName);
				sb.Append("): ");
				sb.AppendLine(nextEx.Message);

				var nativeErrorCode = 0;
				var hresult = 0;
				// COMException supplies only its ErrorCode; Win32Exception supplies both the
				// native code and, through ErrorCode, the HRESULT.
				if (nextEx is COMException comEx)
				{
					nativeErrorCode = comEx.ErrorCode;
				}
				else if (nextEx is Win32Exception win32Ex)
				{
					nativeErrorCode = win32Ex.NativeErrorCode;
					hresult = win32Ex.ErrorCode;
				}

				// A zero code counts as absent and adds no lines.
				if (nativeErrorCode != 0)
				{
					sb.Append("   Error Code: 0x");
					// Each code is shown in hex and decimal; 5 prints as "0x00000005 (5)".
					sb.Append(nativeErrorCode.ToString("X8"));
					sb.Append(" (");
					sb.Append(nativeErrorCode.ToString("D"));
					sb.AppendLine(")");

					sb.Append("   Error Description: ");
					var messageForError = ExceptionExtensions.GetMessageForError(nativeErrorCode);
					sb.AppendLine(messageForError);
				}

				if (hresult != 0)
				{
					sb.Append("   HRESULT: 0x");
					sb.Append(hresult.ToString("X8"));
					sb.Append(" (");
					sb.Append(hresult.ToString("D"));
					sb.AppendLine(")");
				}

				if (!string.IsNullOrWhiteSpace(nextEx.StackTrace))
					sb.AppendLine(nextEx.StackTrace);
				else
					sb.AppendLine("   <No Stack Trace>");

				nextEx = nextEx.InnerException;
			}
		}

		public static string FirstLineOfStackTrace(this Exception ex)
		{
			string firstLine = null;
			if ((ex != null) && (!string.IsNullOrWhiteSpace(ex.StackTrace)))
			{
				// A blank first line is returned as null, as is a null exception or an empty stack
				// trace.
				firstLine = ex.StackTrace.FirstLine(true);
				if (string.IsNullOrWhiteSpace(firstLine))
					firstLine = null;
			}
			return (firstLine);
		}

		#endregion
		#region Context data

		internal static IDictionary<string, object> BuildContextData(this Exception ex, IDictionary<string, object> supplementaryContextData)
		{
			// Type and ErrorMessage are written first, so supplementary entries with the same keys
			// replace them.
			var allContextData = new Dictionary<string, object>();
			allContextData["Type"] = ex.GetType().FullName;
			allContextData["ErrorMessage"] = ex.Message;

			if (supplementaryContextData != null)
			{
				foreach (var item in supplementaryContextData)
				{
					allContextData[item.Key] = item.Value;
				}
			}

			return (allContextData);
		}

		#endregion
		#region Specific exception handling

		public static TExceptionType SelfOrInnerAs<TExceptionType>(this Exception ex) where TExceptionType : Exception
		{
			TExceptionType expectedEx = null;
			// The search is depth first: the exception itself, then each aggregate member in
			// order, else the InnerException chain. The first match wins, and a null exception or
			// no match gives null.
			if (ex is TExceptionType expectedExFromCast)
			{
				expectedEx = expectedExFromCast;
			}
			else if (ex is AggregateException aggregateEx)
			{
				foreach (var innerEx in aggregateEx.InnerExceptions)
				{
					expectedEx = SelfOrInnerAs<TExceptionType>(innerEx);
					if (expectedEx != null)
						break;
				}
			}
			else if (ex != null)
			{
				expectedEx = SelfOrInnerAs<TExceptionType>(ex.InnerException);
			}

			return (expectedEx);
		}

		public static bool SelfOrInnerIs<TExceptionType>(this Exception ex) where TExceptionType : Exception
		{
			return (ex.SelfOrInnerAs<TExceptionType>() != null);
		}

		/// <summary>
		/// Gets an error message from Windows for the specified error code.
		/// </summary>
		/// <param name="errorCode">The Windows error code.</param>
		/// <returns>The associated Windows error message.</returns>
		public static string GetMessageForError(int errorCode)
		{
			// NB: Not all Windows error codes will be valid converted into a UInt32.
			// For example, Win32Exception.NativeErrorCode promisses to return a HRESULT, which are defined as a *signed* 32-bit value.  The sign bit is used to indicate success or failure.  

			if (errorCode < 0)
				return (string.Format("<Message not available for error 0x{0:X8}>", errorCode));
			else
				return (GetMessageForError(Convert.ToUInt32(errorCode)));
		}

		/// <summary>
		/// Gets an error message from Windows for the specified error code.
		/// </summary>
		/// <param name="errorCode">The Windows error code.</param>
		/// <returns>The associated Windows error message.</returns>
		public static string GetMessageForError(uint errorCode)
		{
			// FROM_SYSTEM looks the code up in the system message table, and IGNORE_INSERTS leaves
			// placeholders such as %1 as they are, since no arguments are passed.
			var flagsToDecipherMessages = (FORMAT_MESSAGE_FROM_SYSTEM | FORMAT_MESSAGE_IGNORE_INSERTS);
			var callSize = FORMAT_MESSAGE_FROM_SYSTEM;

			var pInvokeErrorMessage = new StringBuilder(Convert.ToInt32(callSize));

			var pResult = FormatMessage(
				flagsToDecipherMessages, IntPtr.Zero,
				errorCode, LANG_SYSTEM_DEFAULT,
				pInvokeErrorMessage, callSize, IntPtr.Zero);

			// FormatMessage returns the number of characters written, or zero when it fails.
			if (pResult != 0)
			{
				// System messages end with a line break, which is removed here.
				var message = pInvokeErrorMessage.TrimNulls();
				if (message.EndsWith(Environment.NewLine))
					message = message.Substring(0, message.Length - Environment.NewLine.Length);
				return message;
			}
			else
			{
				return (string.Format("Call to FormatMessage() failed; error code was 0x{0:X}", errorCode));
			}
		}

		[DllImport("kernel32.dll")]
		private static extern uint FormatMessage(
			uint dwFlags, IntPtr lpSource,
			uint dwMessageId, uint dwLanguageId,
			StringBuilder lpBuffer, uint nSize,
			IntPtr Arguments);
		private const uint FORMAT_MESSAGE_IGNORE_INSERTS = 0x00000200;
		private const uint FORMAT_MESSAGE_FROM_SYSTEM = 0x00001000;
		private const uint LANG_SYSTEM_DEFAULT = 0x800;
		private const uint LANG_USER_DEFAULT = 0x400;

		#endregion
	}
}
