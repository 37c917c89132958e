using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;

namespace System.Text
{
	public static class StringBuilderExtensions
	{
		public static void Append(this StringBuilder sb, DateTime value, string format)
		{
			if (!format.IsNullOrWhiteSpace())
			{
				string valueAsText = value.ToString(format);
				sb.Append(valueAsText);
			}
			else
			{
				sb.Append(value);
			}
		}

		/// <summary>
		/// Appends a new line to the supplied <see cref="StringBuilder"/>, if there is already something in the content
		/// </summary>
		/// <param name="sb">A <see cref="StringBuilder"/></param>
		/// <param name="when">A <see cref="bool"/> value indicating that whether to append a new line if <see cref="StringBuilder.Length"/> is greater than zero</param>
		/// <returns>The supplied<see cref="StringBuilder"/> instance</returns>
		public static StringBuilder AppendLineIfNotEmpty(this StringBuilder sb, bool when = true)
		{
			if (sb.Length > 0 && when)
			{
				sb.AppendLine();
			}
			return sb;
		}

		public static StringBuilder AppendIfNotEmpty(this StringBuilder sb, object value, bool withNewLine = false)
		{
			if (sb.Length > 0)
			{
				sb.Append(value);
				if (withNewLine)
				{
					sb.AppendLine();
				}
			}
			return sb;
		}

		public static StringBuilder AppendIf(this StringBuilder sb, object value, bool when)
		{
			if (when)
				sb.Append(value);

			return sb;
		}

		public static byte[] ToByteArray(this StringBuilder sb, Encoding encoding, bool withPreamble = false)
		{
			string s = sb.ToString();

			var bytes = encoding.GetBytes(s);
			if (!withPreamble)
				return bytes;

			return encoding.GetPreamble().Concat(bytes).ToArray();
		}
	}
}
