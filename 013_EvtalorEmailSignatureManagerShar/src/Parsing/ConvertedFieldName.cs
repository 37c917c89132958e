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
