using System;

namespace Evtalor.Common.Signatures.Injection;

public partial class TextChecksumGenerator
{
	/// <summary>
	/// Adds the words of the text until the sample is full; null adds nothing.
	/// </summary>
	public TextChecksumGenerator Add(string? text)
	{
		Guard.NotDisposed(this);
		if (text != null)
		{
			Add(text.AsSpan());
		}
		return this;
	}
}
