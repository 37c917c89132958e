/*
 * Turns a numeric Windows error code into the system's message text through kernel32
 * FormatMessage. The signed overload handles negative codes itself and forwards the rest to the
 * unsigned overload, which reads the system message table in the system default language and
 * strips trailing nulls and one trailing newline.
 */
using System.Runtime.InteropServices;

namespace System
{
	public static class ExceptionHelpers
	{
		#region WindowsErrorCodes

		// https://www.pinvoke.net/default.aspx/kernel32.formatmessage
		// https://devblogs.microsoft.com/oldnewthing/20060818-00/?p=29973
		// https://stackoverflow.com/questions/115430/get-error-message-from-system-error-code

		[DllImport("kernel32.dll")]
		private static extern uint FormatMessage(
			uint dwFlags,
			IntPtr lpSource,
			uint dwMessageId,
			uint dwLanguageId,
			System.Text.StringBuilder lpBuffer,
			uint nSize,
			IntPtr Arguments);

		// Create constant values to make things easier.
		private const uint FORMAT_MESSAGE_IGNORE_INSERTS = 0x00000200;
		private const uint FORMAT_MESSAGE_FROM_SYSTEM = 0x00001000;
		private const uint LANG_SYSTEM_DEFAULT = 2048;
		private const uint LANG_USER_DEFAULT = 1024;

		public static string GetMessageForError(int errorCode)
		{
			if (errorCode < 0)
			{
				// The int is printed in two's-complement hex, so -1 appears as 0xFFFFFFFF.
				return string.Format("<Message not available for error 0x{0:X8}>", errorCode);
			}

			// Safe only because negative values returned above; Convert.ToUInt32 throws on them.
			uint err = Convert.ToUInt32(errorCode);
			return GetMessageForError(err);
		}

		public static string GetMessageForError(uint errorCode)
		{
			// Insert sequences such as %1 stay literal because no Arguments are supplied, and the
			// text comes from the system table, so lpSource is IntPtr.Zero.
			uint dwFlags = FORMAT_MESSAGE_IGNORE_INSERTS |
				FORMAT_MESSAGE_FROM_SYSTEM;

			uint dwLanguageId = LANG_SYSTEM_DEFAULT;
			// The same value sets the builder's capacity and the size FormatMessage is told,
			// keeping the two in step.
			const uint nSize = 4096;

			System.Text.StringBuilder sb = new System.Text.StringBuilder(Convert.ToInt32(nSize));

			uint result = FormatMessage(
				dwFlags,
				IntPtr.Zero,
				errorCode,
				dwLanguageId,
				sb,
				nSize,
				IntPtr.Zero);

			// FormatMessage returns the number of characters stored, or 0 on failure.
			if (result != 0)
			{
				string message = sb.ToString().TrimNulls();

				// Sometimes messages end in a carriage return - let's kill that off
				if (message.EndsWith(System.Environment.NewLine))
				{
					message = message.Substring(0, message.Length - System.Environment.NewLine.Length);
				}

				return message;
			}

			return string.Format("Call to FormatMessage() failed; error code was 0x{0:X}", errorCode);
		}

		#endregion // WindowsErrorCodes
	}
}
