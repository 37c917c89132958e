namespace Evtalor.RuntimeSupport.Enumerations
{
    /// <summary>Represents the valid values for an enumeration that defines when and whether boolean properties should be serialised.</summary>
    public enum OnlyWriteBooleanWhen
    {
        AnyValue = 0,
        ValueIsTrue = 1,
        ValueIsFalse = 2
    }
}
