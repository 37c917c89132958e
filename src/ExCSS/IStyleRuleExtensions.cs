/*
 * Extension helpers that read parts of a CSS style rule: the first class selector in its selector
 * list, and the style declarations among its child nodes.
 */
namespace ExCSS
{
    using System.Collections.Generic;
    using System.Linq;

    internal static class IStyleRuleExtensions
    {
        internal static ClassSelector GetClassSelector(this IStyleRule rule)
        {
            ClassSelector result = null;
            // If the rule's selector does not enumerate as a sequence of selectors, the cast gives
            // null and the method returns null.
            var selectors = rule.Selector as IEnumerable<ISelector>;

            if(selectors != null)
            {
                foreach (var selector in selectors)
                {
                    if (selector is ClassSelector c)
                    {
                        result = c;
                        break;
                    }
                }
            }

            return result;
        }

        internal static IEnumerable<StyleDeclaration> GetStyleDeclarations(this IStyleRule rule)
        {
            return rule.Children.OfType<StyleDeclaration>();
        }
    }
}
