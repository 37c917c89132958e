/*
 * Builds one map from TemplateUser to DeploymentData covering every send-on-behalf setting. A
 * setting that uses common signatures adds a single entry for itself. Any other setting adds one
 * entry for each user or group it lists. Entries that produce no TemplateUser are skipped.
 */
namespace Evtalor.EmailSignatureManager.Shared.Models
{
    using System.Collections.Generic;
    using System.Linq;

    internal static class SendOnBehalfSettingsCollectionExtensions
    {
        internal static IDictionary<TemplateUser, DeploymentData> LoadDeploymentData(this SendOnBehalfSettingsCollection collection, ICollection<TopLevelTemplate> topLevelTemplates)
        {
            var data = new Dictionary<TemplateUser, DeploymentData>();

            var commonSettings = collection.Where(c => c.UseCommonSignatures);

            foreach (var userGroup in commonSettings)
            {
                var user = userGroup.ToTemplateUser();

                if (user != null)
                {
                    var userData = userGroup.GetDeploymentData(topLevelTemplates);
                    // Add throws if an equal TemplateUser key is already in the map.
                    data.Add(user, userData);
                }
            }

            var individualSettings = collection.Where(c => !c.UseCommonSignatures);

            // Only these settings expand their member list; a common-signature setting ignores its
            // members.
            foreach (var item in individualSettings)
            {
                foreach (var userOrGroup in item.SendOnBehalfOfUsersAndGroups)
                {
                    var user = userOrGroup.ToTemplateUser();

                    if (user != null)
                    {
                        var userData = userOrGroup.GetDeploymentData(topLevelTemplates);
                        data.Add(user, userData);
                    }
                }
            }

            return data;
        }
    }
}
