namespace Evtalor.EmailSignatureManager.Shared.Parsing
{
    internal partial class Expression
    {
        /// <summary>
        /// The value compared against: a string token without the quotes the lexer keeps, a bare word as written,
        /// and an empty string when there is none.
        /// </summary>
        private string GetComparisonValue()
        {
            string value = ComparisonValue ?? string.Empty;
            if (value.Length >= 2 && value[0] == '"' && value[value.Length - 1] == '"')
            {
                value = value.Substring(1, value.Length - 2);
            }

            return value;
        }
    }
}
