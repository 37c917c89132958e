namespace Evtalor.EmailSignatureManager.Shared.Parsing
{
    /// <summary>
    /// A field resolution whose value is always emitted without encoding.
    /// </summary>
    internal class ConvertedFieldName : IResolvedFieldValue
    {
        private readonly string _original;
        private readonly string _converted;
        private readonly bool _wasMatched;

        /// <summary>
        /// The Scriban form of a classic field: "{{Name}}" as a tag of its own, the bare name inside an expression
        /// (the original name when there is no conversion).
        /// </summary>
        internal ConvertedFieldName(string original, string converted, bool wasMatched, bool withinExpression)
        {
            _original = original;
            _wasMatched = wasMatched;
            string name = converted ?? original;
            _converted = withinExpression ? name : "{{" + name + "}}";
        }

        string IResolvedFieldValue.Name
        {
            get { return _original; }
        }

        bool IResolvedFieldValue.WasMatched
        {
            get { return _wasMatched; }
        }

        string IResolvedFieldValue.Value
        {
            get { return _converted; }
        }

        bool IResolvedFieldValue.DisableEncoding
        {
            get { return true; }
        }
    }
}
