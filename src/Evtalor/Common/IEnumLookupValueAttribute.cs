namespace Evtalor.Common
{
    /// <remarks>
    /// Carefully designed to work with common .NET code analysis.
    /// </remarks>
    public interface IEnumLookupValueAttribute<TValueType>
    {
        TValueType MainValue { get; }
        TValueType AlternateValue { get; }
    }
}
