/*
 * Carries a field's name as a result that always reports no match, a null value and disabled
 * encoding.
 */
namespace Evtalor.EmailSignatureManager.Shared.Parsing
{
    /// <summary>
    /// This class represents a field that currently has no value assigned yet OR that one should not be resolved at all.
    /// </summary>
    internal class UnresolvedField : IResolvedFieldValue
    {
        private readonly string _name;
        internal UnresolvedField(string name)
        {
            _name = name;
        }

        /// <summary>
        /// Explicit implementation makes these members visible only through an IResolvedFieldValue
        /// reference.
        /// </summary>
        string IResolvedFieldValue.Name => _name;
        bool IResolvedFieldValue.WasMatched => false;
        string IResolvedFieldValue.Value => null;
        bool IResolvedFieldValue.DisableEncoding => true;
    }
}
