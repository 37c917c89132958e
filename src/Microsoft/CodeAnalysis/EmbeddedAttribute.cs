namespace Microsoft.CodeAnalysis
{
    // Copied from:
    // AppData\Local\Temp\.NETStandard,Version=v2.0\ProjectRazorJSInterop.RazorComponent1.AssemblyInfo.cs
    sealed class EmbeddedAttribute : System.Attribute
    {

    }
}
