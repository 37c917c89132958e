using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Evtalor.RuntimeSupport.ActiveDirectory.Attributes
{
    /// <summary>
    /// Used to mutate an attribute name by replacing a token with its value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class TokenReplacementAttribute : Attribute
    {
        /// <summary>
        /// The regular expression for performing the replacement.
        /// </summary>
        private readonly Regex _replacer;

        /// <summary>
        /// Initialises a new instance of the <see cref="TokenReplacementAttribute"/> class.
        /// </summary>
        /// <param name="token">The token to search for.</param>
        internal TokenReplacementAttribute(string token)
        {
            this.Ordinal = 0;

            // The token is uppercased and wrapped in braces. For example, "name" becomes "{NAME}".
            this.Token = "{" + token.ToUpperInvariant() + "}";

            // The token text is used as a regular expression pattern, so regex metacharacters
            // inside the token are not treated literally. Case is ignored, so "{name}" in the
            // input also matches.
            this._replacer = new Regex(this.Token, RegexOptions.Compiled | RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="TokenReplacementAttribute"/> class.
        /// </summary>
        /// <param name="token">The token to search for.</param>
        /// <param name="ordinal">The ordinal for this replacement.</param>
        internal TokenReplacementAttribute(string token, int ordinal)
            : this(token)
        {
            this.Ordinal = ordinal;
        }

        /// <summary>
        /// Gets the pattern-to-match, including the braces and in uppercase
        /// </summary>
        public string Token { get; private set; }

        /// <summary>
        /// Gets the ordinal priority, or 0.
        /// </summary>
        public int Ordinal { get; private set; }

        /// <summary>
        /// Replaces the token in the input string with the value.
        /// </summary>
        /// <param name="input">The input string.</param>
        /// <param name="value">The value to replace the token with.</param>
        /// <returns>The replaced string.</returns>
        public string Replace(string input, string value)
        {
            // Every occurrence of the token in the input is replaced, not just the first.
            return this._replacer.Replace(input, value.Replace("$", "$$"));
        }

        /// <summary>
        /// Gets the sequence of <see cref="TokenReplacementAttribute"/> found on the specified type, with non-zero values, sorted by ascending ordinal.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>The token replacements.</returns>
        public static IEnumerable<TokenReplacementAttribute> GetOrderedAttributes(Type type)
        {
            List<TokenReplacementAttribute> attributes = new List<TokenReplacementAttribute>();

            // Public and non-public instance properties are scanned. Attributes inherited from
            // base members are not, because inherit is false below.
            PropertyInfo[] properties = type.GetProperties(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);

            if(null != properties && 0 != properties.Length)
            {
                foreach(PropertyInfo property in properties)
                {
                    var attributeList = property.GetCustomAttributes(typeof(TokenReplacementAttribute), false);

                    if(null != attributeList && 0 != attributeList.Length)
                    {
                        foreach(var item in attributeList)
                        {
                            // Attributes created without an ordinal keep the default of 0 and are
                            // left out. Negative ordinals are excluded as well.
                            if(item is TokenReplacementAttribute attribute && attribute.Ordinal > 0)
                            {
                                attributes.Add(attribute);
                            }
                        }
                    }
                }
            }

            // List.Sort is not stable, so replacements that share an ordinal come back in no
            // guaranteed order.
            attributes.Sort((x, y) => x.Ordinal.CompareTo(y.Ordinal));

            return attributes;
        }
    }
}
