/*
 * Carries a parse failure together with its position, given as a character offset and as a line
 * and column pair; the text returned by ToString includes the line and column.
 */
using System;

namespace Independentsoft.Json.Parser
{
	/// <summary>
	/// The exception that is thrown when an error occurs while JSON parsing.
	/// </summary>
	public class JsonParseException : Exception
	{
		private string message;
		private int offset;
		private int line;
		private int column;

		public JsonParseException(string message, int offset, int line, int column)
		{
			this.message = message + " at " + line + ":" + column;
			this.offset = offset;
			this.line = line;
			this.column = column;
		}

		/// <summary>
		/// Gets the Exception message.
		/// </summary>
		public override String ToString()
		{
			if (message != null)
			{
				return message;
			}
			else
			{
				return base.ToString();
			}
		}

		/// <summary>
		/// Gets the exception inlocation attribute offset.
		/// </summary>
		public int getOffset()
		{
			return offset;
		}

		/// <summary>
		/// Gets the exception inlocation attribute line.
		/// </summary>
		public int getLine()
		{
			return line;
		}

		/// <summary>
		/// Gets the exception inlocation attribute column.
		/// </summary>
		public int getColumn()
		{
			return column;
		}
	}
}
