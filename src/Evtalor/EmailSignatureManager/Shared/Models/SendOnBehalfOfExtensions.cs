/*
 * Converts a single send-on-behalf user or group to and from DeploymentData, and into a
 * TemplateUser. Reading builds data marked as SendOnBehalf and unpacks the object's Signatures
 * with no settings. Writing stores the Outlook template list back into Signatures. The
 * TemplateCollection overload first reduces the store to its top-level templates.
 */
namespace Evtalor.EmailSignatureManager.Shared.Models
{
    using Evtalor.Common;
    using Evtalor.EmailSignatureManager.Shared.Enumerations;
    using System.Collections.Generic;

    public static class SendOnBehalfOfExtensions
    {
        public static DeploymentData GetDeploymentData(this SendOnBehalfOf userOrGroup, TemplateCollection templatesInStore)
        {
            ICollection<TopLevelTemplate> topLevelTemplates = templatesInStore.GetTopLevelTemplates();
            return userOrGroup.GetDeploymentData(topLevelTemplates);
        }

        public static DeploymentData GetDeploymentData(this SendOnBehalfOf userOrGroup, ICollection<TopLevelTemplate> templatesInStore)
        {
            Guard.NotNull(userOrGroup);

            // The false argument is the one UserGroupExtensions fills from IsRuleBased;
            // send-on-behalf entries always pass false.
            var data = new DeploymentData(DeploymentDataSource.SendOnBehalf, userOrGroup.Id, userOrGroup.DisplayOrCommonName, false);
            data.Unpack(templatesInStore, null, userOrGroup.Signatures);
            return data;
        }

        public static void SetDeploymentData(this SendOnBehalfOf userOrGroup, DeploymentData data)
        {
            Guard.NotNull(userOrGroup);
            Guard.NotNull(nameof(data), data);

            userOrGroup.Signatures = data.GetOutlookTemplatesList();
        }

        internal static TemplateUser ToTemplateUser(this SendOnBehalfOf userOrGroup)
        {
            // Object types other than User and Group return null; LoadDeploymentData skips those.
            if (userOrGroup.ObjectType == SendOnBehalfObjectType.User)
            {
                // The suffix keeps these labels apart from a plain user or group that has the same
                // display name.
                return new TemplateUser(TemplateUserType.User, $"{userOrGroup.DisplayName} (Send-on-Behalf)");
            }

            if (userOrGroup.ObjectType == SendOnBehalfObjectType.Group)
            {
                return new TemplateUser(TemplateUserType.Group, $"{userOrGroup.DisplayName} (Send-on-Behalf)");
            }

            return null;
        }
    }
}
