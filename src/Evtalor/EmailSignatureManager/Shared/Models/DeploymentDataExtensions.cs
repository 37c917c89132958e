/*
 * Reports whether deployment data lists a template with the given template's Id; null data or a
 * null template list gives false.
 */
namespace Evtalor.EmailSignatureManager.Shared.Models
{
    using System.Linq;

    internal static class DeploymentDataExtensions
    {
        public static bool IsInUse(this DeploymentData data, TopLevelTemplate template)
        {
            return data != null && data.Templates != null && data.Templates.Any(c => c.Id.Equals(template.Id));
        }
    }
}
