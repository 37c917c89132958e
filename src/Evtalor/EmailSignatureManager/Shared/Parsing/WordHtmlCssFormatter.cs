/*
 * Writes parsed ExCSS rules back out as text, ExCSS calling each method here as it reaches a
 * sheet, rule, block, declaration, comment or media constraint. NotifyOriginalCss records the
 * source text and whether to keep its wrapper, and Sheet reads both to decide whether to wrap the
 * output in "<!--" and "-->" again. Selectors sit on their own line with a tab-indented brace, and
 * declarations end in semicolons.
 */
using ExCSS;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace Evtalor.EmailSignatureManager.Shared.Parsing
{
	[Obfuscation(Exclude = true, Feature = "renaming", ApplyToMembers = true)]
	internal class WordHtmlCssFormatter : IExtendedStyleFormatter, IStyleFormatter
	{
		/// <summary>
		/// Source CSS from NotifyOriginalCss; Sheet reads it only to test whether it was wrapped in
		/// an HTML comment.
		/// </summary>
		protected string _original;
		protected bool _preserveEnclosingComments;
		protected bool _prefixWithNewLine;

		public WordHtmlCssFormatter(bool? prefixWithNewLine = null)
		{
			this._prefixWithNewLine = prefixWithNewLine ?? false;
		}

		/// <summary>
		/// Chains to the public constructor, so no leading newline is written, then records the
		/// source CSS.
		/// </summary>
		protected internal WordHtmlCssFormatter(string original, bool preserveEnclosingComments) : this()
		{
			this.NotifyOriginalCss(original, preserveEnclosingComments);
		}

		/// <summary>
		/// Returns an empty string, with no wrapper or leading newline, when the rules write
		/// nothing; otherwise a wrapped source with preservation on, such as "&lt;!-- p{} --&gt;",
		/// gives "&lt;!--", the rules and "--&gt;" on separate lines.
		/// </summary>
		public virtual string Sheet(IEnumerable<IStyleFormattable> rules)
		{
			var ret = new StringBuilder();
			this.WriteJoined(ret, rules, Environment.NewLine, true);
			if (ret.Length == 0)
				return String.Empty;

			var final = new StringBuilder(ret.Length + 20);
			var isCommented = WordHtmlCssFormatter.IsCommented(this._original);
			if (this._prefixWithNewLine)
				final.AppendLine();
			if (isCommented && this._preserveEnclosingComments)
				final.AppendLine("<!--");
			final.Append(ret);
			final.AppendLine();
			if (isCommented && this._preserveEnclosingComments)
				final.AppendLine("-->");
			return final.ToString();
		}

		public virtual string Style(string selector, IStyleFormattable rules)
		{
			// The StringWriter wraps sb itself, so whatever the rules write through this formatter
			// lands after the tab and "{", before the closing "}".
			var sb = new StringBuilder().AppendLine(selector).Append("\t{");
			using (var sw = new StringWriter(sb))
			{
				rules.ToCss(sw, this);
			}
			return sb.Append('}').ToString();
		}

		public virtual string Declaration(string name, string value, bool important)
		{
			return important ? name + ":" + value + " !important" : name + ":" + value;
		}

		public virtual string Declarations(IEnumerable<string> declarations)
		{
			var sb = new StringBuilder();
			foreach (var declaration in declarations)
			{
				sb.AppendLineIfNotEmpty(true);
				sb.AppendIfNotEmpty('\t');
				sb.Append(declaration);
				sb.Append(";");
			}
			return sb.ToString();
		}

		public virtual string Comment(string data)
		{
			var d = data?.Trim();
			return data != null ? "/* " + d + " */" : String.Empty;
		}

		public virtual void NotifyOriginalCss(string original, bool preserveEnclosingComments)
		{
			this._original = original;
			this._preserveEnclosingComments = preserveEnclosingComments;
		}

		/// <summary>
		/// True only when the trimmed text is over 7 characters, starts with "&lt;!--" and ends
		/// with "--&gt;"; the length test stops the 4- and 3-character markers overlapping, so
		/// "&lt;!--&gt;" on its own is false.
		/// </summary>
		internal static bool IsCommented(string css)
		{
			var b = false;
			if (css != null)
			{
				var t = css.Trim();
				if (String.IsNullOrWhiteSpace(t) == false && t.Length > 7)
				{
					return t.StartsWith("<!--") && t.EndsWith("-->");
				}
			}
			return b;
		}

		/// <summary>
		/// Writes "{", each rule after a space, then " }", so an empty rule list gives "{ }".
		/// </summary>
		public virtual string Block(IEnumerable<IStyleFormattable> rules)
		{
			var sb = new StringBuilder().Append('{');
			using (var sw = new StringWriter(sb))
			{
				foreach (var rule in rules)
				{
					sw.Write(' ');
					rule.ToCss(sw, this);
				}
			}
			return sb.Append(' ').Append('}').ToString();
		}

		public virtual string Rule(string name, string value)
		{
			return name + " " + value + ";";
		}

		public virtual string Rule(string name, string prelude, string rules)
		{
			return String.IsNullOrWhiteSpace(prelude) ? name + " " + rules : name + " " + prelude + " " + rules;
		}

		public virtual string Constraint(string name, string value)
		{
			// A blank value leaves just the name: ("color", null) gives "(color)", while
			// ("min-width", "100px") gives "(min-width:100px)".
			return String.IsNullOrWhiteSpace(value) ? "(" + name + ")" : "(" + name + ":" + value + ")";
		}

		/// <summary>
		/// The form ExCSS 4.3 calls, with the delimiter between name and value given.
		/// </summary>
		public virtual string Constraint(string name, string value, string constraintDelimiter)
		{
			// A null delimiter falls back to ":", matching the two-argument form.
			return String.IsNullOrWhiteSpace(value) ? "(" + name + ")" : "(" + name + (constraintDelimiter ?? ":") + value + ")";
		}

		public virtual string Medium(bool exclusive, bool inverse, string type, IEnumerable<IStyleFormattable> constraints)
		{
			var sb = new StringBuilder();
			var none = true;

			// Exclusive wins over inverse, so with both set and type "print" the text starts "only
			// print".
			if (exclusive)
				sb.Append("only ");
			else if (inverse)
				sb.Append("not ");

			if (!String.IsNullOrEmpty(type))
			{
				sb.Append(type);
				none = false;
			}

			this.WriteJoined(sb, constraints, " and ", none);
			return sb.ToString();
		}
	}
}
