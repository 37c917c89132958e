/*
 * Reports whether a class selector exists and its class passes HtmlUtilities.IsMsoClassName; a
 * null selector gives false.
 */
namespace ExCSS
{
    using Evtalor.Common.Signatures.Injection;

    internal static class ClassSelectorExtensions
    {
        internal static bool SelectsMsoClass(this ClassSelector selector)
        {
            return (selector != null) && HtmlUtilities.IsMsoClassName(selector.Class);
        }
    }
}
