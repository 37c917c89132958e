/*
 * Describes one pending edit to a body string: replace Length characters starting at Index with
 * Content, optionally surrounded by newlines and with the neighbouring original text trimmed. The
 * static factories work out the range either from explicit numbers or from an HTML node's outer
 * start, inner start or end tag. They log what they will do and return null instead of throwing
 * when the range is invalid. EmailContentTransformationEngine collects these, rejects overlaps
 * with OverlapsWith and sizes its output with CalculateDelta.
 */
using HtmlAgilityPack;

namespace Evtalor.Common.Signatures.Injection
{
    public class EmailContentTransformation
    {
        /// <summary>
        /// Private so that instances come only from the factories; the guards here throw for a
        /// negative index or length, which the factories already filter out before calling.
        /// </summary>
        private EmailContentTransformation(string content, int index, int length,
            int newLinesBefore = 0, int newLinesAfter = 0, bool trimExtraneousWhitespace = false)
        {
            Guard.GreaterThanOrEqual(nameof(index), index, 0);
            Guard.GreaterThanOrEqual(nameof(length), length, 0);

            Content = content;
            Index = index;
            Length = length;
            NewLinesBefore = newLinesBefore;
            NewLinesAfter = newLinesAfter;
            TrimExtraneousWhitespace = trimExtraneousWhitespace;
        }

        public string Content { get; }

        public int Index { get; }

        public int Length { get; }

        /// <summary>
        /// Exclusive end: a transformation at 4 with length 2 covers positions 4 and 5, and
        /// EndIndex is 6.
        /// </summary>
        public int EndIndex => Index + Length;

        internal int NewLinesBefore { get; }

        internal int NewLinesAfter { get; }

        /// <summary>
        /// When set, the engine trims the original text in the gap before this edit, and also the
        /// tail after it if this is the last edit.
        /// </summary>
        internal bool TrimExtraneousWhitespace { get; }

        /// <summary>
        /// Ranges are half-open, so touching ranges don't overlap: 2..5 and 5..8 return false.
        /// Equal start indexes always overlap, even when both lengths are zero, so two insertions
        /// at the same index conflict.
        /// </summary>
        internal bool OverlapsWith(EmailContentTransformation other)
        {
            if (Index == other.Index)
            {
                return true; // obvious case
            }
            if (EndIndex <= other.Index)
            {
                return false; // ends before the start of the other
            }
            if (other.EndIndex <= Index)
            {
                return false; // other ends before the start of this
            }
            return true;
        }

        /// <summary>
        /// The change in string length this edit causes is the new content minus the replaced span
        /// plus the added newlines. E.g. content of 3 characters replacing 5, with one "&lt;br&gt;"
        /// before, gives 3 - 5 + 4 = 2.
        /// </summary>
        internal int CalculateDelta(string newline)
        {
            return Content.Length - Length + (NewLinesBefore * newline.Length) + (NewLinesAfter * newline.Length);
        }

        /// <summary>
        /// Length zero means a pure insertion at index, but that only changes the log message; the
        /// engine treats both cases alike. A negative index or length yields null and an error log
        /// rather than an exception.
        /// </summary>
        public static EmailContentTransformation? Build(
            string content,
            int index,
            int length,
            int newLinesBefore = 0,
            int newLinesAfter = 0,
            bool trimExtraneousWhitespace = false,
            string contentDescription = "content",
            OperationBase? parentOperation = null)
        {
            if (index >= 0 && length >= 0)
            {
                if (parentOperation is not null)
                {
                    if (length != 0)
                    {
                        parentOperation.Verbose("Replacing the {ContentDescription:l} at index {ReplaceIndex:#,##0} ({ReplaceLength:#,##0} characters)",
                            contentDescription, index, length);
                    }
                    else
                    {
                        parentOperation.Verbose("Inserting the {ContentDescription:l} at index {InsertIndex:#,##0}",
                            contentDescription, index);
                    }
                }
                return new EmailContentTransformation(content, index, length, newLinesBefore, newLinesAfter, trimExtraneousWhitespace);
            }
            if (parentOperation is not null)
            {
                parentOperation.Error("Unable to build the transformation for the {ContentDescription:l}; index = {Index:#,##0}, length = {Length:#,##0}",
                    contentDescription, index, length);
            }
            return null;
        }

        /// <summary>
        /// Covers the node's full outer HTML; a negative start or a zero outer length is rejected
        /// with null. Empty content turns the replacement into a removal.
        /// </summary>
        public static EmailContentTransformation? ReplaceWholeNode(HtmlNode node, string content,
            string nodeDescription = "node", OperationBase? parentOperation = null)
        {
            var index = node.OuterStartIndex;
            var length = node.GetOuterLength();
            if (index >= 0 && length > 0)
            {
                if (parentOperation is not null)
                {
                    if (content.Length != 0)
                    {
                        parentOperation.Verbose("Replacing the {NodeDescription:l} at index {NodeIndex:#,##0} ({NodeOuterLength:#,##0} characters)",
                            nodeDescription, index, length);
                    }
                    else
                    {
                        parentOperation.Verbose("Removing the {NodeDescription:l} at index {NodeIndex:#,##0} ({NodeOuterLength:#,##0} characters)",
                            nodeDescription, index, length);
                    }
                }
                return new EmailContentTransformation(content, index, length);
            }
            if (parentOperation is not null)
            {
                parentOperation.Error("Unable to replace the {NodeDescription:l}; index = {NodeIndex:#,##0}, length = {NodeOuterLength:#,##0}",
                    nodeDescription, index, length);
            }
            return null;
        }

        public static EmailContentTransformation? ReplaceOpeningTag(HtmlNode node, string content,
            string nodeDescription = "node", OperationBase? parentOperation = null)
        {
            var index = node.OuterStartIndex;
            // The opening tag span is the gap between the outer and inner start, e.g. a tag
            // starting at 10 whose inner content starts at 25 gives 15 characters.
            var length = node.InnerStartIndex - index;
            if (index >= 0 && length > 0)
            {
                if (parentOperation is not null)
                {
                    if (content.Length != 0)
                    {
                        parentOperation.Verbose("Replacing the opening tag of the {NodeDescription:l} at index {OpeningTagIndex:#,##0} ({OpeningTagLength:#,##0} characters)",
                            nodeDescription, index, length);
                    }
                    else
                    {
                        parentOperation.Verbose("Removing the opening tag of the {NodeDescription:l} at index {OpeningTagIndex:#,##0} ({OpeningTagLength:#,##0} characters)",
                            nodeDescription, index, length);
                    }
                }
                return new EmailContentTransformation(content, index, length);
            }
            if (parentOperation is not null)
            {
                parentOperation.Error("Unable to replace the opening tag of the {NodeDescription:l}; index = {OpeningTagIndex:#,##0}, length = {OpeningTagLength:#,##0}",
                    nodeDescription, index, length);
            }
            return null;
        }

        public static EmailContentTransformation? ReplaceClosingTag(HtmlNode node, string content,
            string nodeDescription = "node", OperationBase? parentOperation = null)
        {
            // Without an end node the index is -1, so the check below fails and null is returned.
            var index = node.EndNode is not null ? node.EndNode.OuterStartIndex : -1;
            // The span runs from the end node's start to the element's original end index.
            var length = node.GetOriginalEndIndex() - index;
            if (index >= 0 && length > 0)
            {
                if (parentOperation is not null)
                {
                    if (content.Length != 0)
                    {
                        parentOperation.Verbose("Replacing the closing tag of the {NodeDescription:l} at index {OpeningTagIndex:#,##0} ({OpeningTagLength:#,##0} characters)",
                            nodeDescription, index, length);
                    }
                    else
                    {
                        parentOperation.Verbose("Removing the closing tag of the {NodeDescription:l} at index {OpeningTagIndex:#,##0} ({OpeningTagLength:#,##0} characters)",
                            nodeDescription, index, length);
                    }
                }
                return new EmailContentTransformation(content, index, length);
            }
            if (parentOperation is not null)
            {
                parentOperation.Error("Unable to replace the closing tag of the {NodeDescription:l}; index = {OpeningTagIndex:#,##0}, length = {OpeningTagLength:#,##0}",
                    nodeDescription, index, length);
            }
            return null;
        }
    }
}
