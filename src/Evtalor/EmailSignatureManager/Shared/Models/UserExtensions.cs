/*
 * Converts a user to and from DeploymentData. Reading unpacks both the user's Settings and
 * Templates, unlike the send-on-behalf paths. Writing restores both. The TemplateCollection
 * overload first reduces the store to its top-level templates.
 */
namespace Evtalor.EmailSignatureManager.Shared.Models
{
    using Evtalor.Common;
    using Evtalor.EmailSignatureManager.Shared.Enumerations;
    using System.Collections.Generic;

    public static class UserExtensions
    {
        public static DeploymentData GetDeploymentData(this User user, TemplateCollection templatesInStore)
        {
            ICollection<TopLevelTemplate> topLevelTemplates = templatesInStore.GetTopLevelTemplates();
            return user.GetDeploymentData(topLevelTemplates);
        }

        public static DeploymentData GetDeploymentData(this User user, ICollection<TopLevelTemplate> topLevelTemplates)
        {
            Guard.NotNull(user);

            // Users are never rule-based, so the flag that UserGroupExtensions fills from
            // IsRuleBased is always false here.
            var returnData = new DeploymentData(DeploymentDataSource.User, user.Id, user.Name, false);
            returnData.Unpack(topLevelTemplates, user.Settings, user.Templates);
            return returnData;
        }

        public static void SetDeploymentData(this User user, DeploymentData data)
        {
            Guard.NotNull(user);
            Guard.NotNull(nameof(data), data);

            user.Templates = data.GetOutlookTemplatesList();
            user.Settings = data.GetSettings();
        }
    }
}
