using System;
using System.Collections.Generic;
using System.IO;
using Evtalor.Common;
using Evtalor.EmailSignatureManager.Shared.ClientServer;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Models;
using Evtalor.EmailSignatureManager.Shared.Operations;
using Evtalor.Outlook;
using Evtalor.RuntimeSupport;

namespace Evtalor.EmailSignatureManager.Shared
{
    public static partial class SignRuntime
    {
        /// <summary>
        /// Deploys a user's signatures and stationery into the current user's Outlook, as the deployment agent on a PC does with
        /// the response it got from <paramref name="responseSource"/> (the Client Access Service, or the mailbox through EWS).
        /// Skipped when the installed record refuses the response (<see cref="InstalledTemplatesManager.CanDeployTemplates"/>);
        /// otherwise each template of the response is installed into the signatures or stationery folder (one that fails is kept
        /// as a client-side failure), the deployment is completed (failed templates, removals, profile defaults, client settings)
        /// and the record saved with the response's source and generation time.
        /// </summary>
        public static DeployTemplatesToCurrentUserResult DeployTemplatesToCurrentUser(GetSignaturesResponse response, ConnectionType responseSource,
            OutlookSettings outlookSettings, DirectoryInfo signaturesFolder, DirectoryInfo stationeryFolder, string emailAddress)
        {
            Guard.NotNull(nameof(response), response);
            Guard.NotNull(nameof(outlookSettings), outlookSettings);

            DeployTemplatesToCurrentUserResult returnResult;

            using (AuditedBlock ab = new AuditedBlock(new DeploymentOperation("DeployTemplatesToCurrentUser")))
            {
                try
                {
                    InstalledTemplatesManager manager = new InstalledTemplatesManager(signaturesFolder, stationeryFolder);
                    PreventDeployTemplatesReason? reason = manager.CanDeployTemplates(response, responseSource);

                    if (reason != null)
                    {
                        returnResult = new DeployTemplatesToCurrentUserResult(reason.Value);
                    }
                    else
                    {
                        List<GenerationFailedTemplate> failedTemplates = new List<GenerationFailedTemplate>(response.FailedTemplates ?? new List<GenerationFailedTemplate>());
                        TemplateInstaller installer = new TemplateInstaller(outlookSettings, outlookSettings.GetProfiles(), response.Settings, manager, response.Data, failedTemplates);
                        List<TemplatesWorkResult> results = new List<TemplatesWorkResult> { response.Result };

                        foreach (Template template in response.Data.Templates)
                        {
                            InstallSignatureToOutlookResult installed = installer.InstallTemplate(template, emailAddress);
                            if (installed != InstallSignatureToOutlookResult.Success)
                                failedTemplates.Add(GenerationFailedTemplate.Build(template, installed.ToEnglishName(), true));
                            results.Add(installed == InstallSignatureToOutlookResult.Success ? TemplatesWorkResult.Success : TemplatesWorkResult.Failed);
                        }

                        installer.CompleteDeployment(emailAddress);
                        manager.Save(responseSource, response.WhenGeneratedUtc);

                        returnResult = new DeployTemplatesToCurrentUserResult(results.CalculateOverallResult());
                    }
                }
                catch (Exception ex)
                {
                    ab.HandleFrameworkException(ex);
                    returnResult = new DeployTemplatesToCurrentUserResult(ex);
                }

                ab.SetMethodResult("Result: {0}{1}", returnResult.Result.ToEnglishName(), returnResult.Reason == null ? string.Empty : " (" + returnResult.Reason + ")");
            }

            return returnResult;
        }
    }
}
