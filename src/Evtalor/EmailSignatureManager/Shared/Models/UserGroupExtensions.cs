/*
 * Converts a user group to and from DeploymentData. Reading unpacks its Settings and Templates,
 * and writing restores both. The TemplateCollection overload first reduces the store to its
 * top-level templates.
 */
namespace Evtalor.EmailSignatureManager.Shared.Models
{
    using Evtalor.Common;
    using Evtalor.EmailSignatureManager.Shared.Enumerations;
    using System.Collections.Generic;

    public static class UserGroupExtensions
    {
        public static DeploymentData GetDeploymentData(this UserGroup group, TemplateCollection templatesInStore)
        {
            ICollection<TopLevelTemplate> topLevelTemplates = templatesInStore.GetTopLevelTemplates();
            return group.GetDeploymentData(topLevelTemplates);
        }

        public static DeploymentData GetDeploymentData(this UserGroup group, ICollection<TopLevelTemplate> topLevelTemplates)
        {
            Guard.NotNull(group);

            // Unlike the user and send-on-behalf paths, which pass false, this passes the group's
            // IsRuleBased flag into the data.
            var returnData = new DeploymentData(DeploymentDataSource.Group, group.Id, group.Name, group.IsRuleBased);
            returnData.Unpack(topLevelTemplates, group.Settings, group.Templates);
            return returnData;
        }

        public static void SetDeploymentData(this UserGroup group, DeploymentData data)
        {
            Guard.NotNull(group);
            Guard.NotNull(nameof(data), data);

            group.Templates = data.GetOutlookTemplatesList();
            group.Settings = data.GetSettings();
        }
    }
}
