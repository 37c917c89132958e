using Evtalor.Common;

namespace Evtalor.EmailSignatureManager.Shared.Parsing
{
	/// <summary>
	/// One field tag whose value has been resolved, noting whether the field names the user.
	/// </summary>
	public class ResolvedField
	{
		/// <summary>
		///	Initialises a new instance of the ResolvedField class.
		/// </summary>
		/// <param name="name">The name of the template field that was resolved.</param>
		/// <param name="value">The value that was resolved for the field.</param>
		public ResolvedField (string name, string value, ParseEngine engine)
		{
			// Blank names are rejected because the name-field lookup runs on this name.
			Guard.NotNullEmptyOrWhitespace("name", name);

			this.Name = name;
			this.Value = value;
      // Worked out once here so the collection can count name fields as fields are added.
      this.IsNameField = Tokens.IsNameField(name);
		}

		// properties...

		/// <summary>
		///	Gets the name of the template field that was resolved.
		/// </summary>
		public string Name { get; }

		/// <summary>
		///	Gets the value that was resolved for the field.
		/// </summary>
		public string Value { get; }

    /// <summary>
    /// Gets whether or not the resolved field is a key for the user
    /// (ie. their name in one way or another)
    /// </summary>
    public bool IsNameField { get; }
	}
}
