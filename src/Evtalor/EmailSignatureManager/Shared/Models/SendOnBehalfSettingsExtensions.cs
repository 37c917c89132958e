/*
 * Converts a send-on-behalf setting to and from DeploymentData, and into a TemplateUser. Reading
 * unpacks the setting's CommonSignatures with no settings and marks the data as SendOnBehalf.
 * Writing stores the Outlook template list back as CommonSignatures. The TemplateCollection
 * overload first reduces the store to its top-level templates.
 */
namespace Evtalor.EmailSignatureManager.Shared.Models
{
    using Evtalor.Common;
    using Evtalor.EmailSignatureManager.Shared.Enumerations;
    using System.Collections.Generic;

    public static class SendOnBehalfSettingsExtensions
    {
        public static DeploymentData GetDeploymentData(this SendOnBehalfSettings settings, TemplateCollection templatesInStore)
        {
            ICollection<TopLevelTemplate> topLevelTemplates = templatesInStore.GetTopLevelTemplates();
            return settings.GetDeploymentData(topLevelTemplates);
        }

        public static DeploymentData GetDeploymentData(this SendOnBehalfSettings settings, ICollection<TopLevelTemplate> topLevelTemplates)
        {
            Guard.NotNull(settings);

            var returnData = new DeploymentData(DeploymentDataSource.SendOnBehalf, settings.Id, settings.DisplayName, false);
            // Null is passed for settings, because send-on-behalf deployment carries only the
            // signature list.
            returnData.Unpack(topLevelTemplates, null, settings.CommonSignatures);
            return returnData;
        }

        public static void SetDeploymentData(this SendOnBehalfSettings settings, DeploymentData data)
        {
            Guard.NotNull(settings);
            Guard.NotNull(nameof(data), data);

            settings.CommonSignatures = data.GetOutlookTemplatesList();
            // Switches the setting to common signatures, so
            // SendOnBehalfSettingsCollectionExtensions will then build one entry for the setting
            // instead of one entry per member.
            settings.UseCommonSignatures = true;
        }

        internal static TemplateUser ToTemplateUser(this SendOnBehalfSettings settings)
        {
            // AppliesTo decides the user type; any other value returns null, and the collection
            // loader skips that setting.
            if (settings.AppliesTo == SendOnBehalfObjectType.User)
            {
                return new TemplateUser(TemplateUserType.User, $"{settings.DisplayName} (Send-on-Behalf)");
            }

            if (settings.AppliesTo == SendOnBehalfObjectType.Group)
            {
                return new TemplateUser(TemplateUserType.Group, $"{settings.DisplayName} (Send-on-Behalf)");
            }

            return null;
        }
    }
}
