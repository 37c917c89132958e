namespace Evtalor.RuntimeSupport.Enumerations
{
    /// <summary>The bitness of an executable file (from its PE header).</summary>
    public enum ExecutableType
    {
        Unknown,
        Exe32Bit,
        Exe64Bit
    }
}
