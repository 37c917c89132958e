using System;
using System.Collections.Generic;
using Evtalor.EmailSignatureManager.Shared.Parsing;

namespace Evtalor.EmailSignatureManager.Shared
{
    public partial class GetFieldValueResult
    {
        /// <summary>
        /// Applies a field modifier: U upper case, L lower case, T title case, N no HTML encoding; R("find","repl",…)
        /// and RC(…) replace pairwise (RC case-sensitive); RL("a","b",…,"repl") and RLC(…) replace every listed value
        /// with the last (RLC case-sensitive). An unknown modifier leaves the value as it is.
        /// </summary>
        internal void ApplyModifier(string modifier, bool resolvingForHtml)
        {
            string m = modifier?.Trim();
            if (string.IsNullOrEmpty(m))
            {
                return;
            }

            if (m.Equals("N", StringComparison.OrdinalIgnoreCase))
            {
                _disableEncoding = true;
            }
            else if (_value == null)
            {
                return;
            }
            else if (m.Equals("U", StringComparison.OrdinalIgnoreCase))
            {
                _value = _value.ToUpper();
            }
            else if (m.Equals("L", StringComparison.OrdinalIgnoreCase))
            {
                _value = _value.ToLower();
            }
            else if (m.Equals("T", StringComparison.OrdinalIgnoreCase))
            {
                _value = _value.ToTitleCase();
            }
            else if (m.EndsWith(")"))
            {
                // The longer prefixes are tested first, so "RLC(" is not read as "R(".
                foreach (var form in new[] { ("RLC(", false, true), ("RL(", false, false), ("RC(", true, true), ("R(", true, false) })
                {
                    if (m.StartsWith(form.Item1, StringComparison.OrdinalIgnoreCase))
                    {
                        IList<ReplacementFunctionValue> values = ReplacementFunctionValue.BuildList(m.Substring(form.Item1.Length, m.Length - form.Item1.Length - 1), resolvingForHtml);
                        _value = values.Apply(_value, form.Item2, form.Item3);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Collapses runs of white space and/or trims the value, as the settings ask.
        /// </summary>
        internal void ApplyFormatting(bool normaliseWhitespace, bool trim)
        {
            if (_value == null)
            {
                return;
            }

            if (normaliseWhitespace)
            {
                _value = _value.NormaliseWhitespace();
            }

            if (trim)
            {
                _value = _value.Trim();
            }
        }
    }
}
