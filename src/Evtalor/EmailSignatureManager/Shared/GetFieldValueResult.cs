/*
 * Carries the outcome of looking up one template field: its name, whether a value was found, and
 * that value.
 */
using Evtalor.EmailSignatureManager.Shared.Parsing;

namespace Evtalor.EmailSignatureManager.Shared
{
    public partial class GetFieldValueResult : IResolvedFieldValue
    {
        #region Private fields

        private string _value;
        private bool _disableEncoding;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructing with only a name means no match, and the value stays null.
        /// </summary>
        internal GetFieldValueResult(string name)
        {
            Name = name;
            WasMatched = false;
        }

        internal GetFieldValueResult(string name, string value)
        {
            Name = name;
            _value = value;
            WasMatched = true;
        }

        /// <summary>
        /// Copies a result produced by another resolver. DisableEncoding is not carried over and
        /// starts false.
        /// </summary>
        internal GetFieldValueResult(IResolvedFieldValue resolvedValue)
        {
            Name = resolvedValue.Name;
            _value = resolvedValue.Value;
            WasMatched = resolvedValue.WasMatched;
        }

        #endregion
        #region Public instance properties

        public string Name { get; }

        public bool WasMatched { get; }

        public string Value => _value;

        public bool DisableEncoding => _disableEncoding;

        #endregion
    }
}
