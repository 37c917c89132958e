/*
 * Parses an HTML email body once and exposes its nodes as a flat, read-only list in document
 * order. Per-node data (descendants, text, newline and separator flags) is held in a dictionary
 * keyed by node. The constructor walks the tree, hands each node its list position, totals the
 * non-whitespace text length and, when asked, feeds node text into a checksum generator. Most
 * per-node queries go through GetCachedNode. ThrowIfNotValidForInjection uses the flat list and
 * the first separator to reject bodies that already carry a client signature or are blank.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using HtmlAgilityPack;

namespace Evtalor.Common.Signatures.Injection
{
    public partial class EmailHtmlBodySource : EmailBodySourceBase, IEmailHtmlContent, IReadOnlyList<HtmlNode>
    {
        /// <summary>
        /// Runs once before the type is first used, so every parse here sees the same
        /// HtmlAgilityPack settings.
        /// </summary>
        static EmailHtmlBodySource()
        {
            HtmlAgilityPackConfiguration.ConfigureForSignatureInjection();
        }

        /// <summary>
        /// Constants for the identifiers (Microsoft 365 and the Email Signature Manager) of existing client signatures.
        /// </summary>
        private static readonly string[] DefaultClientSignatureIdentifiers =
        {
            // Microsoft 365:
            "signature-365-signature", // <div id="Signature-365-Signature"
            "x-signature-365-signature", // <div id="x_Signature-365-Signature"
            "x_signature-365-signature", // <div id="x_Signature-365-Signature"

            // Email Signature Manager:
            "email-signature-manager-signature" // <table summary="Email-Signature-Manager-Signature"
        };

        /// <summary>
        /// Only the first node marked as a separator is kept; later marks don't replace it, and
        /// marking false doesn't clear it.
        /// </summary>
        private HtmlNode? _firstSeparator = null;
        private readonly List<HtmlNode> _nodes;
        /// <summary>
        /// Holds an entry for every node in the tree, the root included, so GetCachedNode rejects
        /// nodes from any other document.
        /// </summary>
        private readonly Dictionary<HtmlNode, HtmlCachedNode> _cached = new Dictionary<HtmlNode, HtmlCachedNode>();
        private int _nonWhitespaceTextLength = 0;
        private readonly string _html;
        private readonly HtmlParseOptions _options;
        private readonly IReadOnlyList<HtmlParseError> _errors;

        private EmailHtmlBodySource(HtmlDocumentManager manager, int? checksumSampleSize)
        {
            _html = manager.Html;
            _options = manager.Options;
            _errors = manager.Errors;

            // A missing or non-positive sample size means no generator and no checksum.
            int size = checksumSampleSize.GetValueOrDefault();
            var generator = size > 0 ? new TextChecksumGenerator(size) : null;

            var root = manager.GetRootNode();
            // Returns the root's descendants in pre-order, without the root itself, or null when
            // the root has no children.
            var nodes = InitialiseNode(root);
            if (nodes != null)
            {
                _nodes = nodes;

                for (var i = 0; i < _nodes.Count; ++i)
                {
                    var node = _nodes[i];
                    var cached = _cached[node];
                    // i is the node's position in the flat list, later read back as cached.Index
                    // to bound separator scans.
                    cached.Populate(i).AddNonWhitespaceLengthTo(this).AddTextContentTo(generator);
                    DetermineIsSeparator(node);
                }
            }

            if (generator is not null)
            {
                _checksum = generator.GenerateChecksum();
                generator.DisposeWithoutException();
            }
            if (_nodes is null)
            {
                // A childless root still gives a one-element list, so Count is never zero after
                // construction.
                _nodes = new(1) { root };
            }
        }

        public string Html => _html;

        public HtmlParseOptions Options => _options;

        public IReadOnlyList<HtmlParseError> Errors => _errors;

        public HtmlNode? FirstSeparator => _firstSeparator;

        public override int NonWhitespaceLength => _nonWhitespaceTextLength;

        public static EmailHtmlBodySource Build(string html, HtmlParseOptions options, int? checksumSampleSize = null)
        {
            Guard.NotNull(nameof(html), html);
            Guard.NotNull(nameof(options), options);

            var manager = HtmlDocumentManager.BuildFor(html, options);
            var result = new EmailHtmlBodySource(manager, checksumSampleSize);
            return result;
        }

        public static EmailHtmlBodySource BuildWithDefaultParseOptions(string html, int? checksumSampleSize = null)
        {
            var options = new HtmlParseOptions();
            return Build(html, options, checksumSampleSize);
        }

        /// <summary>
        /// Depth-first: each child is followed immediately by its own descendants, e.g.
        /// div(p(text), span) gives p, text, span. Every node gets its own descendants list, so a
        /// node appears once in the list of each of its ancestors.
        /// </summary>
        private List<HtmlNode>? InitialiseNode(HtmlNode node)
        {
            List<HtmlNode>? childNodes = null;
            if (node.HasChildNodes)
            {
                childNodes = new();
                foreach (var child in node.ChildNodes)
                {
                    childNodes.Add(child);
                    var descendants = InitialiseNode(child);
                    if (descendants != null)
                    {
                        childNodes.AddRange(descendants);
                    }
                }
            }
            // Leaf nodes are cached with a null list.
            _cached[node] = new(this, node, childNodes);
            return childNodes;
        }

        private void MarkAsSeparator(HtmlNode node, bool isSeparator)
        {
            var cached = GetCachedNode(node);
            cached.IsSeparator = isSeparator;
            if (isSeparator && _firstSeparator is null)
            {
                _firstSeparator = node;
            }
        }

        /// <summary>
        /// Every public per-node query passes through here; a node that this source did not parse
        /// throws NodeNotInCacheException.
        /// </summary>
        internal HtmlCachedNode GetCachedNode(HtmlNode node)
        {
            Guard.NotNull(nameof(node), node);

            if (_cached.TryGetValue(node, out var result)) return result;
            throw new NodeNotInCacheException($"Node '{node.Name}' (index = {node.OuterStartIndex}, length = {node.GetOuterLength()}) does not belong in this cache");
        }

        public IReadOnlyList<HtmlNode> GetDescendants(HtmlNode node)
        {
            var cached = GetCachedNode(node);
            return cached.Descendants;
        }

        public bool IsNewLine(HtmlNode node)
        {
            var cached = GetCachedNode(node);
            return cached.IsNewLine();
        }

        public bool IsSeparator(HtmlNode node)
        {
            var cached = GetCachedNode(node);
            return cached.IsSeparator;            
        }

        internal string? GetNodeText(HtmlNode node)
        {
            var cached = GetCachedNode(node);
            return cached.GetText();
        }

        internal string? GetNodeDecodedText(HtmlNode node)
        {
            var cached = GetCachedNode(node);
            return cached.GetDecodedText();
        }

        public bool ContainsClientSignature(bool stopAtFirstSeparator)
        {
            return ContainsClientSignature(DefaultClientSignatureIdentifiers, stopAtFirstSeparator);
        }

        public bool ContainsClientSignature(string[] identifiers, bool stopAtFirstSeparator)
        {
            var result = false;

            // By default the whole list is scanned; with stopAtFirstSeparator and a known
            // separator, only the nodes before it are checked.
            var lastIndex = _nodes.Count - 1;
            if (stopAtFirstSeparator && _firstSeparator is not null)
            {
                var cached = GetCachedNode(_firstSeparator);
                lastIndex = cached.Index - 1;
            }

            // Stops at the first match; only div id and table summary attributes are compared
            // against the identifiers.
            for (var index = 0; index <= lastIndex && !result; ++index)
            {
                var node = _nodes[index];
                if (node.IsElementNamed("div"))
                {
                    result = node.HasAttributeWithValue("id", identifiers);
                }
                else if (node.IsElementNamed("table"))
                {
                    result = node.HasAttributeWithValue("summary", identifiers);
                }
            }

            return result;
        }

        /// <summary>
        /// The checks run in order: uninitialised source, then existing client signature (unless
        /// the options skip it), then blank content (unless the options allow it). The first
        /// failure throws SourceNotValidForInjectionException.
        /// </summary>
        internal void ThrowIfNotValidForInjection(InjectionEngineOptions options)
        {
            // Check that the source is valid:
            if (_html is null || _nodes.IsNullOrEmptyGeneric())
            {
                throw new SourceNotValidForInjectionException("The HTML body source has not been properly initialised", this);
            }
            if (!options.SkipExistingClientSignatureCheck && ContainsClientSignature(options.StopAtFirstSeparator))
            {
                throw new SourceNotValidForInjectionException("The HTML body source contains an existing client signature", this);
            }
            if (!options.InjectIntoBlankHtmlContent && IsContentBlank)
            {
                throw new SourceNotValidForInjectionException("The HTML body source is blank", this);
            }
        }

        public IList<HtmlNode> GetNewLineNodesAtEnd() => this.GetNewLineNodesAtEnd(this);

        /// <summary>
        /// Cached nodes answer from their stored index; any other node falls back to a linear
        /// search, which returns -1 when the node is absent.
        /// </summary>
        public int IndexOf(HtmlNode item)
        {
            if (_cached.TryGetValue(item, out var cached))
            {
                return cached.Index;
            }
            return _nodes.IndexOf(item);
        }

        /// <summary>
        /// Recomputes the checksum from scratch and stops early once the generator reports it is
        /// full; a sample size of zero or less leaves the existing checksum untouched.
        /// </summary>
        public override void CalculateChecksum(int sampleSize)
        {
            if (sampleSize > 0)
            {
                using var generator = new TextChecksumGenerator(sampleSize);
                for (var i = 0; i < _nodes.Count && !generator.IsFull; ++i)
                {
                    var node = _nodes[i];
                    GetCachedNode(node).AddTextContentTo(generator);
                }
                _checksum = generator.GenerateChecksum();
            }
        }

        /// <summary>
        /// A null length adds nothing.
        /// </summary>
        internal void AddToNonWhitespaceLength(int? length) => _nonWhitespaceTextLength += length.GetValueOrDefault();


        #region IReadOnlyCollection<HtmlNode> Implementation

        public int Count => _nodes.Count;

        public HtmlNode this[int index] => _nodes[index];

        public override bool HasHtmlContent => true;

        EmailHtmlBodySource IEmailHtmlContent.Source => this;

        IEnumerator<HtmlNode> IEnumerable<HtmlNode>.GetEnumerator() => _nodes.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _nodes.GetEnumerator();

        #endregion
    }
}
