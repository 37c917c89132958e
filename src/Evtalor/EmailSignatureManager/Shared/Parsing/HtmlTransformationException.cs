using System;

namespace Evtalor.EmailSignatureManager.Shared.Parsing
{
	/// <summary>
	/// Defines a custom exception for HTML transformations
	/// </summary>
	public class HtmlTransformationException : Exception
	{
		/// <summary>
		/// Creates a new <see cref="HtmlTransformationException"/>
		/// </summary>
		/// <param name="message">
		/// The message for the <see cref="HtmlTransformationException"/>
		/// </param>
		internal HtmlTransformationException(string message) : base(message) { }

		/// <summary>
		/// Creates a new <see cref="HtmlTransformationException"/>
		/// </summary>
		/// <param name="message">
		/// The message for the <see cref="HtmlTransformationException"/>
		/// </param>
		/// <param name="innerException">
		/// The InnerException for the <see cref="HtmlTransformationException"/>
		/// </param>
		internal HtmlTransformationException(string message, Exception innerException) : base(message, innerException) { }
	}
}
