namespace Evtalor.RuntimeSupport.Enumerations
{
    /// <summary>Represents the valid values for an enumeration that defines when and whether boolean properties should be serialised.</summary>
    public enum OnlyWriteBooleanWhen
    {
        AnyValue = 0,
        ValueIsTrue = 1,
        ValueIsFalse = 2,

        // Other names callers use for the same values.
        Always = AnyValue,
        True = ValueIsTrue,
        TrueOnly = ValueIsTrue,
        IsTrue = ValueIsTrue,
        ValueTrue = ValueIsTrue,
        IsNonDefault = ValueIsTrue,
        IsFalse = ValueIsFalse
    }
}
