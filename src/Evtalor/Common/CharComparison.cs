using System.Runtime.CompilerServices;

namespace Evtalor.Common
{
    /// <summary>
    /// Retained for backward compatibility with AssemblyVersionInfo.cs
    /// </summary>
    public enum CharComparison
    {
        CaseSensitive,
        CaseInsensitive,
        Ordinal,
        OrdinalIgnoreCase,
    }
}
