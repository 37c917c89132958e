/*
 * Stream helpers: copy what remains of a stream into an array, and write a string's encoded bytes,
 * optionally followed by the environment newline.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace System.IO
{
	public static class StreamExtensions
	{
		public static byte[] ToByteArray(this Stream stream)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				// Copies from the current position only.
				stream.CopyTo(ms);
				return ms.ToArray();
			}
		}

		/// <summary>
		/// ASCII turns non-ASCII characters into '?'.
		/// </summary>
		public static bool Write(this Stream stream, string str, bool writeNewLine = true)
			=> stream.Write(str, Encoding.ASCII, writeNewLine);

		public static bool Write(this Stream stream, string str, Encoding encoding, bool writeNewLine = true)
		{
			bool result = false;

			// Returns false only when nothing was written: an empty string and no newline.
			if (!str.IsNullOrEmpty())
			{
				var data = encoding.GetBytes(str);
				stream.Write(data, 0, data.Length);

				result = true;
			}

			if (writeNewLine)
			{
				var data = encoding.GetBytes(Environment.NewLine);
				foreach (var b in data)
				{
					var newLine = Convert.ToByte(b);
					stream.WriteByte(newLine);
				}

				result = true;
			}

			return result;
		}
	}
}
