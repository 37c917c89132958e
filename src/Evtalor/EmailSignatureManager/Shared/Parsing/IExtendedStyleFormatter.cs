/*
 * Extends the ExCSS style formatter so it can be given the original CSS text.
 */
using ExCSS;

namespace Evtalor.EmailSignatureManager.Shared.Parsing
{
    public interface IExtendedStyleFormatter : IStyleFormatter
    {
        void NotifyOriginalCss(string original, bool preserveEnclosingComments);
    }
}
