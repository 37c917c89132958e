namespace Evtalor.RuntimeSupport
{
    /// <summary>Facts about the runtime support library itself.</summary>
    internal static class RuntimeSupportMetadata
    {
        /// <summary>The version of this library's assembly, as text (used where no user agent is given).</summary>
        internal static string GetExecutingAssemblyVersion()
        {
            return typeof(RuntimeSupportMetadata).Assembly.GetName().Version.ToString();
        }
    }
}
