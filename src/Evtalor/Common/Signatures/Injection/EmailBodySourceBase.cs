/*
 * Base for parsed email body sources: subclasses report their non-whitespace length, from which
 * blankness follows, and fill the checksum through CalculateChecksum, while every content-type
 * flag defaults to false.
 */
namespace Evtalor.Common.Signatures.Injection
{
    public abstract class EmailBodySourceBase : IEmailContent
    {
        protected byte[]? _checksum = null;

        protected EmailBodySourceBase() { }

        public byte[]? Checksum => _checksum;

        public abstract int NonWhitespaceLength { get; }

        public virtual bool IsContentBlank => NonWhitespaceLength == 0;

        public virtual bool HasHtmlContent => false;

        public virtual bool HasPlainTextContent => false;

        bool IEmailContent.IsDigitallySigned => false;

        bool IEmailContent.HasRtfContent => false;

        public abstract void CalculateChecksum(int sampleSize);
    }
}
