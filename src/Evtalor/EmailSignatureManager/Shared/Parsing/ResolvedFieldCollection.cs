using System.Collections.Generic;

namespace Evtalor.EmailSignatureManager.Shared.Parsing
{
	/// <summary>
	/// Resolved fields, with a running count of those that name the user.
	/// </summary>
	public class ResolvedFieldCollection : List<ResolvedField>
	{
    /// <summary>
    /// Initialises a new instance of the <see cref="ResolvedFieldCollection"/> class.
    /// </summary>
    public ResolvedFieldCollection()
    {
      this.NameFieldCount = 0;
    }

		/// <summary>
		/// Adds the specified <see cref="ResolvedField"/> to the collection.
		/// </summary>
		/// <param name="field">The <see cref="ResolvedField"/> to add to the collection.</param>
		public void Add (ResolvedField field)
		{
			// Null fields are dropped quietly and leave the count as it was.
			if (field != null)
			{
				base.Add(field);

				if (field.IsNameField)
				{
					this.NameFieldCount++;
				}
			}
		}

    /// <summary>
    /// Only this Add overload updates the count; fields added through other List members are not
    /// counted.
    /// </summary>
    public int NameFieldCount { get; private set; }
	}
}
