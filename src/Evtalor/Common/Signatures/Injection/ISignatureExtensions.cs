namespace Evtalor.Common.Signatures.Injection
{
	/// <summary>
	/// Extends signatures with new actions or behaviours
	/// </summary>
	public static class ISignatureExtensions
	{
		/// <summary>
		/// Embeds external images in the signature body and returns a new signature whose <see cref="ISignature.Html"/> is updated and correct for embeds, in the same format as <see cref="ISignature.EmbeddedImages"/> but with no images.
		/// </summary>
		/// <param name="signature">The signature whose images are to be embedded</param>
		/// <param name="loader">The object that will retrieve remote images to embed</param>
		/// <param name="parentOperation">An optional parent for logging and diagnostic purposes</param>
		/// <returns>A new signature if the source signature is actually a <see cref="SignatureDefinition"/>, otherwise it returns the source signature.</returns>
		public static ISignature EmbedImages(this ISignature signature, IEmbeddedImageLoader loader, OperationBase parentOperation)
		{
			// Disposing the operation when the using block ends also covers the early return.
			using (var operation = new InjectionOperation(nameof(ISignature), nameof(ISignatureExtensions.EmbedImages), parentOperation))
			{
				// Only a SignatureDefinition that reports it can embed images is rebuilt; any
				// other signature is returned unchanged.
				if (signature is SignatureDefinition impl && impl.CanEmbedImages)
				{
					return loader.EmbedImagesInto(impl.Html, impl.ImagesToEmbed, operation)
						.Build(signature);
				}
				return signature;
			}
		}

		/// <summary>
		/// Extracts just the content of the body tag for the signature's <see cref="ISignature.Html"/> property, options as needed.
		/// </summary>
		/// <param name="signature">The source signature</param>
		/// <param name="additionalOptions">Extraction options added to the defaults</param>
		/// <param name="parentOperation">An optional logging and diagnostics parent</param>
		/// <returns>The extracted content, if any</returns>
		/// <exception cref="InvalidSignatureContentException">If the signature's HTML contains a meta tag</exception>
		internal static string GetHtmlContent(this ISignature signature, ExtractBodyContentOptions additionalOptions, OperationBase parentOperation)
		{
			// A null Html gives a null result instead of an error, so callers must handle a
			// missing body.
			if (!(signature.Html is null))
			{
				// These default flags are always applied, and the caller's options can only add to
				// them, never remove them.
				var options =
					ExtractBodyContentOptions.EnsureFullyEncoded
					| ExtractBodyContentOptions.ReturnOriginalOnFailure
					| additionalOptions;
				try
				{
					var result = HtmlUtilities.ExtractBodyContentHtml(signature.Html, options, parentOperation);
					return result.BodyContent;
				}
				catch (BodyHtmlContainsMetaTagsException ex)
				{
					// The library exception is wrapped so the caller gets the failing HTML along
					// with a signature-specific error.
					throw new InvalidSignatureContentException("The signature HTML contains invalid <meta> tags", signature.Html, ex);
				}
			}
			return null;
		}
	}
}
