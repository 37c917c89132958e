/*
 * Holds the outcome of locating a document's body content: the text, where it starts and how long
 * it is, and flags about head styles and the body element. Only code in this assembly can create
 * one.
 */
using System.Diagnostics.CodeAnalysis;

namespace Evtalor.Common.Signatures.Injection
{
    public class ExtractBodyContentResult
    {
        internal ExtractBodyContentResult(string? bodyContent, int startIndex, int length, bool headDefinesStyles, bool foundRealBodyElement, bool bodyElememtDefinedAttributes)
        {
            BodyContent = bodyContent;
            StartIndex = startIndex;
            Length = length;
            HeadDefinesStyles = headDefinesStyles;
            FoundRealBodyElement = foundRealBodyElement;
            BodyElememtDefinedAttributes = bodyElememtDefinedAttributes;
        }

        /// <summary>
        /// Success is true exactly when BodyContent is non-null, so after a caller tests Success it
        /// can read BodyContent without a null check.
        /// </summary>
        [MemberNotNullWhen(true, nameof(BodyContent))]
        public bool Success => BodyContent is not null;
        public string? BodyContent { get; }
        public int StartIndex { get; }
        public int Length { get; }
        /// <summary>
        /// This is the index just past the content: a StartIndex of 10 and a Length of 5 give 15.
        /// </summary>
        public int EndIndex => StartIndex + Length;
        public bool HeadDefinesStyles { get; }
        public bool FoundRealBodyElement { get; }
        public bool BodyElememtDefinedAttributes { get; }
    }
}
