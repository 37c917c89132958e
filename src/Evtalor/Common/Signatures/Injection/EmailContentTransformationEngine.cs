/*
 * Applies a batch of non-overlapping edits to one body string. It is built from an HTML or
 * plain-text source, which fixes the newline text used for NewLinesBefore and NewLinesAfter. Add
 * and RemoveExcessiveNewLines queue transformations, which are checked against the current content
 * and kept sorted by index. Transform then rebuilds the string in one pass, stores it as the new
 * current content and clears the queue. Indexes of edits added after a Transform therefore refer
 * to the rebuilt string, not the original.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Evtalor.Common.Signatures.Injection
{
    public class EmailContentTransformationEngine
    {
        private readonly string _originalContent;
        private readonly bool _contentIsBlank;
        private readonly EmailBodySourceBase _source;
        private string _currentContent;
        private readonly string _newLine; // NB: needs to match the parent source:
        /// <summary>
        /// Sorted by Index only, so Transform can walk the edits left to right; the comparer treats
        /// equal indexes as the same element, which Add's overlap check prevents from arising.
        /// </summary>
        private readonly SortedSet<EmailContentTransformation> _transformations = new(ByTransformationIndex.Instance);

        internal EmailContentTransformationEngine(EmailHtmlBodySource source)
        {
            _originalContent = source.Html;
            _contentIsBlank = source.IsContentBlank;
            _currentContent = _originalContent;
            // In HTML a line break is written as a br element.
            _newLine = "<br>";
            _source = source;
        }

        internal EmailContentTransformationEngine(EmailPlainTextBodySource source)
        {
            _originalContent = source.PlainText;
            _contentIsBlank = source.IsContentBlank;
            _currentContent = _originalContent;
            _newLine = Environment.NewLine;
            _source = source;
        }

        internal string OriginalContent => _originalContent;

        internal string CurrentContent => _currentContent;

        /// <summary>
        /// Both ends are checked against the current content, so an insertion at the very end
        /// (Index equal to the length, Length zero) is allowed. Overlap is tested against every
        /// queued edit in turn, and any failure throws and leaves the queue unchanged.
        /// </summary>
        public EmailContentTransformationEngine Add(EmailContentTransformation transformation)
        {
            Guard.NotNull(nameof(transformation), transformation);

            if (transformation.Index > _currentContent.Length)
            {
                throw new ArgumentException("The index of the transformation is not valid", nameof(transformation));
            }
            if (transformation.EndIndex > _currentContent.Length)
            {
                throw new ArgumentException("The length of the transformation is not valid", nameof(transformation));
            }
            var reject = _transformations.Any(c => c.OverlapsWith(transformation));
            if (reject)
            {
                throw new InvalidOperationException("The given transformation overlaps with an existing transformation");
            }

            _transformations.Add(transformation);
            return this;
        }

        /// <summary>
        /// A null sequence is ignored, but null elements are passed on unfiltered. Edits queued
        /// before a throwing element stay queued.
        /// </summary>
        public EmailContentTransformationEngine Add(IEnumerable<EmailContentTransformation?>? transformations)
        {
            if (transformations is not null)
            {
                foreach (var transformation in transformations)
                {
                    Add(transformation!);
                }
            }
            return this;
        }

        /// <summary>
        /// Finds runs of whitespace that contain three or more '\n' characters and queues a
        /// replacement of each whole run, spaces included, with replaceCount newlines. A run is
        /// closed only by a later non-whitespace character, so whitespace at the very end of the
        /// content is never replaced. The edits are only queued; Transform applies them.
        /// </summary>
        public EmailContentTransformationEngine RemoveExcessiveNewLines(int replaceCount = 2, OperationBase? parentOperation = null)
        {
            int index = -1;
            bool hasLF = false;
            int count = 0;
            string? newLines = null;

            for (var i = 0; i < _currentContent.Length; i++)
            {
                var ch = _currentContent[i];
                if (ch == '\r')
                {
                    if (index == -1)
                    {
                        index = i;
                    }
                    // Any '\r' in the run makes the replacement use "\r\n" pairs; the '\r' itself
                    // is not counted.
                    hasLF = true;
                }
                if (ch == '\n')
                {
                    if (index == -1)
                    {
                        index = i;
                    }
                    ++count;
                }
                else if (index != -1 && !ch.IsWhiteSpace())
                {
                    // Whitespace block has ended:
                    if (count >= 3)
                    {
                        // Block has excessive newlines:
                        if (newLines == null)
                        {
                            // The newline form is chosen from the first excessive run and reused
                            // for all later runs.
                            if (hasLF)
                            {
                                newLines = string.Concat(Enumerable.Repeat("\r\n", replaceCount));
                            }
                            else
                            {
                                newLines = new string('\n', replaceCount);
                            }
                        }

                        // Example: "a\n\n\n\nb" has a run at 1 with length 4 and count 4; with the
                        // default replaceCount it is replaced by "\n\n", giving "a\n\nb".
                        var length = i - index;
                        // If a queued edit already overlaps this run, Add throws
                        // InvalidOperationException.
                        var transformation = EmailContentTransformation.Build(newLines, index, length, contentDescription: "excessive new lines", parentOperation: parentOperation);
                        if (transformation != null)
                        {
                            Add(transformation);
                        }
                    }

                    // Reset block:
                    index = -1;
                    count = 0;
                    hasLF = false;
                }
            }

            return this;
        }

        /// <summary>
        /// With nothing queued, the current content is returned as is. Example with trimming: take
        /// "ab  XY  cd" and an edit at 4, length 2, content "Z", with trimming on. The gap "ab  "
        /// becomes "ab", then "Z" is added, then the tail "  cd" becomes "cd", giving "abZcd".
        /// </summary>
        public string Transform()
        {
            if (_transformations.Count != 0)
            {
                var requiredLength = CalculateRequiredLength();
                var content = new StringBuilder(requiredLength);

                var pos = 0;
                bool trim = false;
                int length;
                foreach (var transformation in _transformations)
                {
                    // Append the content preceding the transformation:
                    length = transformation.Index - pos;
                    trim = transformation.TrimExtraneousWhitespace;
                    if (!trim)
                    {
                        content.Append(_currentContent, pos, length);
                    }
                    else
                    {
                        // Trimming affects only original text; the new content and added newlines
                        // are appended untrimmed.
                        var extra = _currentContent.Substring(pos, length).Trim();
                        content.Append(extra);
                    }
                    pos = transformation.EndIndex;

                    // Add any leading new lines:
                    for (var i = 0; i < transformation.NewLinesBefore; i++)
                    {
                        content.Append(_newLine);
                    }

                    // Append the new content:
                    content.Append(transformation.Content);

                    // Add any trailing new lines:
                    for (var i = 0; i < transformation.NewLinesAfter; i++)
                    {
                        content.Append(_newLine);
                    }
                }

                // Append the remainder original content, if any:
                length = _currentContent.Length - pos;
                if (length > 0)
                {
                    // trim still holds the flag of the last transformation, so that flag alone
                    // decides whether the tail is trimmed.
                    if (!trim)
                    {
                        content.Append(_currentContent, pos, length);
                    }
                    else
                    {
                        var extra = _currentContent.Substring(pos, length).Trim();
                        content.Append(extra);
                    }
                }

                _currentContent = content.ToString();
                // Clearing the queue makes a second Transform call return the same string without
                // applying the edits again.
                _transformations.Clear();
            }
            return _currentContent;
        }

        /// <summary>
        /// Returns the source of the transformation operations if the source is of the given type;
        /// otherwise <c>null</c>.
        /// </summary>
        /// <typeparam name="TSourceType">
        /// The type of the source of the operations.
        /// </typeparam>
        /// <returns>
        /// Either the source of the operations (if it is of type <typeparamref name="TSourceType"/>) or
        /// <c>null</c> (if the source is not of type <typeparamref name="TSourceType"/>).
        /// </returns>
        public TSourceType? GetSource<TSourceType>() where TSourceType : EmailBodySourceBase
        {
            return _source as TSourceType;
        }

        /// <summary>
        /// The total is exact only without trimming; trimmed gaps make the real result shorter, so
        /// it serves only as the StringBuilder's initial capacity.
        /// </summary>
        internal int CalculateRequiredLength()
        {
            var result = _currentContent.Length;
            foreach (var transformation in _transformations)
            {
                result += transformation.CalculateDelta(_newLine);
            }
            return result;
        }

        private class ByTransformationIndex : IComparer<EmailContentTransformation>
        {
            private ByTransformationIndex() { }

            /// <summary>
            /// Null sorts before any transformation.
            /// </summary>
            int IComparer<EmailContentTransformation>.Compare(EmailContentTransformation? x, EmailContentTransformation? y)
            {
                if (x != null && y != null)
                {
                    return x.Index.CompareTo(y.Index);
                }
                else if (x != null)
                {
                    return +1;
                }
                else if (y != null)
                {
                    return -1;
                }
                return 0;
            }

            public static readonly ByTransformationIndex Instance = new();
        }
    }
}
