/*
 * Maps every group in the collection to a TemplateUser and that group's DeploymentData against the
 * given top-level templates. Add throws if two groups give equal TemplateUser keys.
 */
namespace Evtalor.EmailSignatureManager.Shared.Models
{
    using System.Collections.Generic;

    internal static class UserGroupCollectionExtensions
    {
        internal static IDictionary<TemplateUser, DeploymentData> LoadDeploymentData(this UserGroupCollection collection, ICollection<TopLevelTemplate> topLevelTemplates)
        {
            var data = new Dictionary<TemplateUser, DeploymentData>();

            foreach (var group in collection)
            {
                var templateUser = new TemplateUser(group);
                var userData = group.GetDeploymentData(topLevelTemplates);
                data.Add(templateUser, userData);
            }

            return data;
        }
    }
}
