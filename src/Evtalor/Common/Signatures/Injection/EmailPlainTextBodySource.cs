/*
 * The separator index, the non-whitespace length and the optional checksum are all worked out once
 * in the constructor, so the properties only return stored values.
 */
using System;

namespace Evtalor.Common.Signatures.Injection
{
	/// <summary>
	/// A plain-text body: the text, the index of its first reply/forward separator (-1 if none) and its non-whitespace length.
	/// </summary>
	public class EmailPlainTextBodySource : EmailBodySourceBase, IEmailPlainTextContent
	{
		private readonly string _plainText;
		private readonly int _separatorIndex;
		private readonly int _nonWhitespaceLength;

		public EmailPlainTextBodySource(string plainText, int? checksumSampleSize = null)
		{
			Guard.NotNull(nameof(plainText), plainText);

			_plainText = plainText;
			_separatorIndex = PlainTextUtilities.GetIndexOfSeparator(plainText);
			// A null result from GetNonWhitespaceLength counts as 0.
			_nonWhitespaceLength = plainText.GetNonWhitespaceLength().GetValueOrDefault();
			// With no sample size this passes 0, so no checksum is computed.
			CalculateChecksum(checksumSampleSize.GetValueOrDefault());
		}

		public string PlainText => _plainText;

		public int SeparatorIndex => _separatorIndex;

		public override int NonWhitespaceLength => _nonWhitespaceLength;

		public override bool HasPlainTextContent => true;

		EmailPlainTextBodySource IEmailPlainTextContent.Source => this;

		public override void CalculateChecksum(int sampleSize)
		{
			// A zero or negative size skips the checksum and leaves _checksum at its current
			// value.
			if (sampleSize > 0)
			{
				_checksum = TextChecksumGenerator.GenerateFor(_plainText, sampleSize);
			}
		}

		internal void ThrowIfNotValidForInjection(InjectionEngineOptions options)
		{
			// Blank content is rejected only when the options do not allow injecting into blank
			// plain text.
			if (!options.InjectIntoBlankPlainTextContent && IsContentBlank)
			{
				throw new SourceNotValidForInjectionException("The plain-text body source is blank", this);
			}
		}
	}
}
