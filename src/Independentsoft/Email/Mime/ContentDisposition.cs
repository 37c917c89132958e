/*
 * Holds a disposition type and a list of name-value parameters, set directly or parsed from a
 * header value, and writes them back as a header string. Parsing splits on semicolons and first
 * rejoins a quoted value that a semicolon cut apart. It then takes the first piece as the type and
 * every later piece with an equals sign as a parameter.
 */
namespace Independentsoft.Email.Mime
{
	/// <summary>
	/// Specifies how part of the Multipurpose Internet Mail Extensions (MIME) body of a mail message is presented.
	/// </summary>
	public class ContentDisposition
	{
		/// <summary>
		/// Kept when no type is given or the parsed string is null.
		/// </summary>
		private ContentDispositionType type = ContentDispositionType.Inline;
		private ParameterList parameters = new ParameterList();

		public ContentDisposition()
		{
		}
		/// <summary>
		/// Initializes a new instance of the ContentDisposition class with the specified disposition type.
		/// </summary>
		/// <param name="type">The disposition type.</param> 
		public ContentDisposition(ContentDispositionType type)
		{
			this.type = type;
		}

		/// <summary>
		/// Initializes a new instance of the ContentDisposition class with the specified string.
		/// </summary>
		/// <param name="contentDisposition">Content disposition string</param> 
		public ContentDisposition(string contentDisposition)
		{
			Parse(contentDisposition);
		}

		private void Parse(string contentDisposition)
		{
			if (contentDisposition != null)
			{
				string[] data = contentDisposition.Split(';');

				// Joins a piece with the next when each has a quote after its first character and
				// no closing quote, e.g. attachment; filename="a;b.txt" splits into attachment,
				// filename="a and b.txt", and the last two become filename="a;b.txt" plus an empty
				// piece.
				for (int i = 0; i < data.Length - 1; i++)
				{
					int startIndex = data[i].IndexOf("\"");

					if (startIndex > -1)
					{
						int endIndex = data[i].IndexOf("\"", startIndex + 1);

						int startIndex2 = data[i + 1].IndexOf("\"");

						if (startIndex2 > -1)
						{
							int endIndex2 = data[i + 1].IndexOf("\"", startIndex2 + 1);

							if (startIndex > 0 && endIndex == -1 && startIndex2 > 0 && endIndex2 == -1)
							{
								data[i] = data[i] + ";" + data[i + 1];
								data[i + 1] = "";
							}
						}
					}
				}

				if (data.Length > 0)
				{
					this.type = EnumUtil.ParseContentDispositionType(data[0]);
				}

				for (int i = 1; i < data.Length; i++)
				{
					data[i] = data[i].Trim();

					// Skips the pieces emptied by the rejoin step and blank pieces from doubled or
					// trailing semicolons.
					if (data[i].Length > 0)
					{
						// Splits at the first equals sign only, so a value may itself contain one;
						// pieces with no equals sign are dropped.
						int equalCharIndex = data[i].IndexOf("=");

						if (equalCharIndex > -1)
						{
							string name = data[i].Substring(0, equalCharIndex);
							string val = data[i].Substring(equalCharIndex + 1);

							name = name.Trim();

							// Strips quotes and spaces from both ends, turning "a;b.txt" into
							// a;b.txt.
							val = val.Trim('"', ' ');

							Parameter parameter = new Parameter(name, val);
							parameters.Add(parameter);
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		public override string ToString()
		{
			string value = EnumUtil.ParseContentDispositionType(this.type);

			for (int i = 0; i < parameters.Count; i++)
			{
				// Skips parameters missing a name or value, and writes values as stored, quoting
				// those with a space or semicolon, e.g. attachment; filename=a.txt.
				if (parameters[i].Name != null && parameters[i].Value != null)
				{
					string paramValue = parameters[i].Value;

					if (paramValue.IndexOfAny(new char[] { ' ', ';' }) > -1)
					{
						paramValue = "\"" + paramValue + "\"";
					}

					value += "; " + parameters[i].Name + "=" + paramValue;
				}
			}
	
			return value;
		}

		/// <summary>
		/// Gets or sets the disposition type.
		/// </summary>
		public ContentDispositionType Type
		{
			get { return type; }
			set { type = value; }
		}

		/// <summary>
		/// Gets the disposition parameters.
		/// </summary>
		public ParameterList Parameters
		{
			// Returns the live list, so callers add or remove parameters through it.
			get { return parameters; }
		}
	}
}
