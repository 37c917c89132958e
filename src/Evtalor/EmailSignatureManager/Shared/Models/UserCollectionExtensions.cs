/*
 * Maps every user in the collection to a TemplateUser and that user's DeploymentData against the
 * given top-level templates. Add throws if two users give equal TemplateUser keys.
 */
namespace Evtalor.EmailSignatureManager.Shared.Models
{
    using System.Collections.Generic;

    internal static class UserCollectionExtensions
    {
        internal static IDictionary<TemplateUser, DeploymentData> LoadDeploymentData(this UserCollection collection, ICollection<TopLevelTemplate> topLevelTemplates)
        {
            var data = new Dictionary<TemplateUser, DeploymentData>();

            foreach (var user in collection)
            {
                var templateUser = new TemplateUser(user);
                var userData = user.GetDeploymentData(topLevelTemplates);
                data.Add(templateUser, userData);
            }

            return data;
        }
    }
}
