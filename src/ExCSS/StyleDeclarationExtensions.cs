/*
 * Strips from a style declaration every named property that HtmlUtilities.ShouldPreserveStyle
 * rejects for the "page" context, and reports whether any property was removed.
 */
namespace ExCSS
{
    using Evtalor.Common.Signatures.Injection;
    using System.Collections.Generic;

    internal static class StyleDeclarationExtensions
    {
        internal static bool RemoveUnsupportedProperties(this StyleDeclaration declaration)
        {
            // Properties are gathered first and removed in a second pass, so the child sequence is
            // not changed while it is being enumerated.
            List<IProperty> nodes = new List<IProperty>();

            foreach (var node in declaration.Children)
            {
                if(node is IProperty property && property.Name != null && !HtmlUtilities.ShouldPreserveStyle(property.Name, "page"))
                {
                    nodes.Add(property);
                }
            }

            if(nodes.Count > 0)
            {
                foreach(IProperty node in nodes)
                {
                    declaration.RemoveChild(node);
                }

                return true;
            }
            
            return false;
        }
    }
}
