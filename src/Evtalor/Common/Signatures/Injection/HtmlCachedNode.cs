using System;
using System.Collections.Generic;
using System.Linq;
using HtmlAgilityPack;

namespace Evtalor.Common.Signatures.Injection
{
	/// <summary>
	/// Associates an <see cref="HtmlNode"/> with an index within <see cref="EmailHtmlBodySource.OriginalContent"/> and caches key properties about it.
	/// </summary>
	/// <remarks>
	/// The purpose of this object is to avoid performance issues calling <see cref="HtmlNodeGeneralExtensions.IsNewLineElement(HtmlNode, EmailHtmlBodySource)"/>
	/// and <see cref="HtmlNodeGeneralExtensions.IncludeInTextGeneration(HtmlNode)"/> repeatedly for each node.<br/>
	/// Note also that <see cref="Index"/> is not populated until the index is determined, since matching nodes must be searched for:
	/// until then, it returns -1
	/// </remarks>
	internal class HtmlCachedNode
	{
		/// <summary>
		/// A single shared empty list lets Descendants never return null.
		/// </summary>
		private static readonly IReadOnlyList<HtmlNode> EmptyList = (new List<HtmlNode>()).AsReadOnly();
		#region fields
		private readonly EmailHtmlBodySource _source;
		private readonly HtmlNode _node;
		private readonly IReadOnlyList<HtmlNode> _descendants;
		/// <summary>
		/// The value -1 means no index yet; Populate sets the real one once a matching position has
		/// been found.
		/// </summary>
		private int _index = -1;
		private bool? _isNewLine = null;
		private bool? _isSeparator = null;
		private string _text = null;
		private string _decodedText = null;
		private bool? _includeInTextContent = null;
		#endregion
		internal HtmlCachedNode(EmailHtmlBodySource source, HtmlNode node, IReadOnlyList<HtmlNode> descendants)
		{
			_source = source;
			_node = node;
			_descendants = descendants ?? EmptyList;
		}
		/// <summary>
		/// The index within the original content
		/// </summary>
		public int Index => _index;
		public IReadOnlyList<HtmlNode> Descendants => _descendants;
		/// <summary>
		/// Gets or sets a flag indicating if this node represents the first detected separator in the email
		/// </summary>
		public bool IsSeparator
		{
			// An unset value (null) reads as false.
			get => _isSeparator == true;
			internal set => _isSeparator = value;
		}
		/// <summary>
		/// Returns a value indicating if <see cref="Node"/> is a new line element, using cached values for performance
		/// </summary>
		/// <returns>True, if the node is a new line element</returns>
		public bool IsNewLine()
		{
			if (_isNewLine is null)
			{
				_isNewLine = _node.IsNewLineElement(_source);
			}
			return _isNewLine == true;
		}
		/// <summary>
		/// Gets the associated node's text if it is a text node
		/// </summary>
		internal string GetText()
		{
			// For nodes that are not text, the value stays null and is checked again on every
			// call; only text that was actually found is cached.
			if (_text is null && _node.NodeType == HtmlNodeType.Text)
			{
				HtmlTextNode text = (HtmlTextNode)_node;
				_text = text.Text;
			}
			return _text;
		}
		/// <summary>
		/// Gets the associated node's decoded text, if it is a text node
		/// </summary>
		internal string GetDecodedText()
		{
			// A null decoded value is not cached, so for nodes that are not text this check runs
			// on every call.
			if (_decodedText is null)
			{
				string text = GetText();
				if (!(text is null))
				{
					_decodedText = CoreHtmlUtilities.DecodeHtmlFragment(text, decodeNewLines: false);
				}
			}
			return _decodedText;
		}
		/// <summary>
		/// Returns a value indicating if the associated <see cref="Node"/> should be skipped during text analysis, for performance and minor safety reasons.
		/// </summary>
		/// <returns>True, if the node should be included in analysis</returns>
		internal bool IncludeInTextGeneration()
		{
			// The early value of result is replaced when the cache is empty; the return reads the
			// cache in either case.
			bool result = _includeInTextContent == true;
			if (_includeInTextContent is null)
			{
				result = _node.IncludeInTextGeneration();
				_includeInTextContent = result;
			}
			return _includeInTextContent == true;
		}
		/// <summary>
		/// Populates the <see cref="Index"/> property
		/// </summary>
		/// <param name="index">The new value of the index</param>
		/// <returns>This instance</returns>
		internal HtmlCachedNode Populate(int index)
		{
			this._index = index;
			return this;
		}
		/// <summary>
		/// Adds the text content from this instance to the generator
		/// </summary>
		/// <param name="generator">The target generator</param>
		/// <returns>This instance</returns>
		internal HtmlCachedNode AddTextContentTo(TextChecksumGenerator generator)
		{
			// Once the generator is full, further text is skipped rather than added.
			if (!(generator is null)
				&& !generator.IsFull
				&& IncludeInTextGeneration())
			{
				string text = GetDecodedText();
				generator.Add(text);
			}
			return this;
		}
		/// <summary>
		/// Adds the length of the associated node's decoded text, if it is a text node
		/// </summary>
		/// <param name="source">The <see cref="EmailHtmlBodySource"/> whose <see cref="EmailHtmlBodySource.NonWhitespaceLength"/> is to be incremented.</param>
		internal HtmlCachedNode AddNonWhitespaceLengthTo(EmailHtmlBodySource source)
		{
			if (IncludeInTextGeneration())
			{
				// This assumes GetNonWhitespaceLength accepts null, because GetDecodedText returns
				// null for nodes that are not text.
				int? decodedLength = GetDecodedText().GetNonWhitespaceLength();
				source.AddToNonWhitespaceLength(decodedLength);
			}
			return this;
		}
	}
}
