using System;
using System.Collections.Generic;
using Evtalor.Common;
using Evtalor.Outlook;
using Evtalor.EmailSignatureManager.Shared.Models;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Operations;
using Evtalor.RuntimeSupport;

namespace Evtalor.EmailSignatureManager.Shared {
    /// <summary>
    /// This class is used to install Outlook2007-and-newer signature and stationery templates
    /// into the Outlook template folders, and verify that the Outlook Signature
    /// and Stationery settings are set correctly.
    /// </summary>
    ///
    /// <remarks>
    /// Note: Because the deployment file date filter is expected to handle changes to the templates
    /// (e.g. when templates are updated), and thre is a manual mechanism to "reset Outlook signatures",
    /// this class never deletes any signature or stationery template! Once it adds a template, it will
    /// never remove it - except when the mechanism to disable per-user signatures is active.
    /// </remarks>
    public partial class TemplateInstaller {
        private readonly OutlookSettings _outlookSettings;
        private readonly OutlookProfileCollection _outlookProfiles;
        private readonly ApplicationSettings _signSettings;
        private readonly InstalledTemplatesManager _templatesManager;
        private readonly DeploymentData _deploymentData;
        private readonly List<Template> _installedTemplates;
        private readonly List<GenerationFailedTemplate> _failedTemplates;

        /// <summary>
        /// Initialise the class instance with the required data to process new
        /// templates, maintain our record of installed templates, and to recover
        /// templates that failed processing during a deployment
        /// </summary>
        ///
        /// <param name="outlookSettings">
        /// The <see cref="OutlookSettings"/> to use; cannot be null
        /// </param>
        /// <param name="outlookProfiles">
        /// The <see cref="OutlookProfileCollection"/> to use; cannot be null
        /// </param>
        /// <param name="signSettings">
        /// The global <see cref="ApplicationSettings" /> in use for Outlook 2013-and-later;
        /// cannot be null
        /// </param>
        /// <param name="templatesManager">
        /// (Optional) The <see cref="InstalledTemplatesManager"/> to use; if null
        /// some deployment completion methods will be unavailable
        /// </param>
        /// <param name="deploymentData">
        /// (Optional) The <see cref="DeploymentData"/> to use; if null
        /// some deployment completion methods will be unavailable
        /// </param>
        /// <param name="failedTemplates">
        /// (Optional) The list of <see cref="GenerationFailedTemplate"/> entries to process
        /// </param>
        public TemplateInstaller(OutlookSettings outlookSettings, OutlookProfileCollection outlookProfiles, ApplicationSettings signSettings, InstalledTemplatesManager templatesManager=null, DeploymentData deploymentData=null, List<GenerationFailedTemplate> failedTemplates=null) {
            // Only these three are checked here; the templates manager and deployment data may be
            // null, which limits the instance to the methods that do not need them.
            Guard.NotNull("outlookSettings", outlookSettings);
            Guard.NotNull("outlookProfiles", outlookProfiles);
            Guard.NotNull("signSettings", signSettings);

            _outlookSettings = outlookSettings;
            _outlookProfiles = outlookProfiles;
            _signSettings = signSettings;
            _templatesManager = templatesManager;
            _deploymentData = deploymentData;
            _installedTemplates = new List<Template>();
            // A null list becomes an empty one, so CompleteDeployment can count and enumerate
            // failed templates without a null check.
            _failedTemplates = failedTemplates ?? new List<GenerationFailedTemplate>();
        }

        /// <summary>
        /// Completes the current deployment by merging the installed templates set with
        /// the installed templates settings, recovering failed templates and installing
        /// the signatures or stationery, and then deploying those signatures or stationery
        /// as the defaults according to the deployment settings
        /// </summary>
        ///
        /// <param name="emailAddress">
        /// (Required) The email address of the current user
        /// </param>
        internal void CompleteDeployment(string emailAddress) {
            // Both optional dependencies are checked before the audited block opens, so a missing
            // one throws to the caller instead of being reported through the audit handler.
            if (_templatesManager == null) {
                throw new InvalidOperationException("Deployment can only be completed when a instance of the InstalledTemplatesManager class is available");
            }
            if (_deploymentData == null) {
                throw new InvalidOperationException("Deployment can only be completed when a instance of the DeploymentData class is available");
            }

            using (AuditedBlock audit = new AuditedBlock(new SignSharedOperation("TemplateInstaller.CompleteDeployment"), false, false, false)) {

                // The result of this call is discarded; only the call itself happens here.
                _outlookSettings.IsOutlookInstallSupported();
                // With an Unknown deployment source the profile signature and stationery updates
                // below are skipped, but failed-template handling, deletions and the final client
                // settings still run.
                bool ignoreDefaultSignatures = _deploymentData.Source == DeploymentDataSource.Unknown;

                try {
                    audit.WriteLine("Processing installed Outlook templates...");
                    // An empty failed list skips straight to the cleanup; a failed template no
                    // longer on disk is passed over without a log entry.
                    if (_failedTemplates.Count > 0) {
                        foreach (GenerationFailedTemplate failed in _failedTemplates) {
                            // only recover failed templates still on disk
                            if (_templatesManager.GetInfo(failed) != null) {
                                // decide whether to preserve or delete the templates
                                bool preserveTemplate = true;
                                // Stays null only when the template is to be deleted, and it is
                                // only read on the preserve path.
                                string preserveReason = null;
                                // A custom-data reason takes precedence over the client-side flag,
                                // so a template with both is logged as a custom data source error.
                                // A null reason or Unknown falls through to the next test.
                                if (failed.CustomDataReason != null && failed.CustomDataReason != CustomDataLoadExceptionReason.Unknown) {
                                    preserveReason = "of a transitory error with the custom data source";
                                } else if (failed.IsClientSideFailure) {
                                    preserveReason = "a client-side error occurred";
                                } else {
                                    // Anything that is neither a custom data error nor a
                                    // client-side failure counts as a fatal server-side error and
                                    // the template is not kept.
                                    preserveTemplate = false;
                                }

                                // preserve or delete
                                if (preserveTemplate) {
                                    audit.WriteLine("Preserving template '{0}' because {1}:", failed.Name, preserveReason);
                                    audit.WriteLine("  {0}", failed.Reason);
                                    if (failed.Type == TemplateType.Signature) {
                                        SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection, "Preserving signature '{0}'.", failed.Name);
                                        SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToAllWithIndent, "Generate error: {0}", failed.Reason);
                                        // Recording the template as deployed is what keeps it; the
                                        // DeleteNonDeployedTemplates calls below run afterwards
                                        // and remove anything not recorded. A type other than
                                        // signature or stationery is only written to the audit and
                                        // is not recorded.
                                        _templatesManager.AddDeployedTemplate(failed);
                                    } else if (failed.Type == TemplateType.Stationery) {
                                        SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection, "Preserving stationery '{0}'.", failed.Name);
                                        SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToAllWithIndent, "Generate error: {0}", failed.Reason);
                                        _templatesManager.AddDeployedTemplate(failed);
                                    }
                                } else {
                                    // Nothing is deleted directly here; the template is simply not
                                    // recorded as deployed, so the DeleteNonDeployedTemplates
                                    // calls below remove it.
                                    audit.WriteLine("Deleting template '{0}' because of a fatal error during server-side generation:", failed.Name);
                                    audit.WriteLine("  {0}", failed.Reason);
                                    if (failed.Type == TemplateType.Signature) {
                                        SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection, "Removing signature '{0}'.", failed.Name);
                                        SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToAllWithIndent, "Generate error: {0}", failed.Reason);
                                    } else if (failed.Type == TemplateType.Stationery) {
                                        SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection, "Removing stationery '{0}'.", failed.Name);
                                        SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToAllWithIndent, "Generate error: {0}", failed.Reason);
                                    }
                                }
                            }
                        }
                    }

                    // always try to remove unrecorded signatures and stationery
                    _templatesManager.DeleteNonDeployedTemplates(TemplateType.Signature);
                    // These deletions must come after all preserved templates have been recorded,
                    // otherwise they would be removed too.
                    _templatesManager.DeleteNonDeployedTemplates(TemplateType.Stationery);

                    if (!ignoreDefaultSignatures) {
                        // update the Outlook 2013-and-later settings
                        SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToLogFile | LogLineFlags.WriteToDatabase | LogLineFlags.StartNewSection, "Profile configuration update:");
                        // These two strings only feed the log line; the actual choice of profiles
                        // and accounts is made inside UpdateOutlookSignatureSettings from the same
                        // settings.
                        string defaultProfileMode = _signSettings.SetDefaultSignaturesOnAllProfiles ? "all profiles" : "the default profile";
                        string defaultAccountMode = _signSettings.SetDefaultSignaturesOnAllAccounts ? "all accounts" : string.Format("only accounts for '{0}'", emailAddress);
                        SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToLogFile | LogLineFlags.WriteToDatabase | LogLineFlags.Indent, "Deployment configuration is to set the default signatures for {0} and {1}.", defaultProfileMode, defaultAccountMode);

                        // check for a forced "clear PC signature" request
                        UpdateOutlookSettingsOption newSignature = _deploymentData.ClearDefaultSignature ? UpdateOutlookSettingsOption.Clear : UpdateOutlookSettingsOption.Leave;
                        // Each flag either clears its default signature or leaves it as it is;
                        // both are passed with an empty signature name.
                        UpdateOutlookSettingsOption replyForwardSignature = _deploymentData.ClearReplyForwardSignature ? UpdateOutlookSettingsOption.Clear : UpdateOutlookSettingsOption.Leave;
                        _outlookSettings.UpdateOutlookSignatureSettings(_outlookProfiles, _signSettings, _templatesManager.SignaturesFolder, emailAddress, true, newSignature, string.Empty, replyForwardSignature, string.Empty);

                        // stationery is always enforced
                        SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToLogFile | LogLineFlags.WriteToDatabase | LogLineFlags.StartNewSection, "Outlook configuration update:");
                        _outlookSettings.UpdateOutlookStationerySettings(_deploymentData, _templatesManager.StationeryFolder);
                    }

                    // remove other signatures and stationery if requested
                    bool removeOtherSignatures = false;
                    // The per-deployment mode overrides the global setting, and only the 'Use
                    // Global Setting' case reads _signSettings. Stationery has no per-deployment
                    // mode and always follows the global setting.
                    if (_deploymentData.RemoveOtherSignatures == RemoveOtherSignaturesMode.RemoveOtherSignatures) {
                        audit.WriteLine("The 'Remove Other Signatures' setting on the deployment data is set to 'Remove Other Signatures'; all other signatures (not installed by the Agent) will be removed");
                        removeOtherSignatures = true;
                    } else if (_deploymentData.RemoveOtherSignatures == RemoveOtherSignaturesMode.PreseveOtherSignatures) {
                        audit.WriteLine("The 'Remove Other Signatures' setting on the deployment data is set to 'Preserve Other Signatures'; all other signatures (not installed by the Agent) will be preserved");
                        removeOtherSignatures = false;
                    } else {
                        audit.WriteLine("The 'Remove Other Signatures' setting on the deployment data is set to 'Use Global Setting'; the global setting is '{0}'", _signSettings.RemoveOtherSignatures);
                        removeOtherSignatures = _signSettings.RemoveOtherSignatures;
                    }

                    if (removeOtherSignatures) {
                        _templatesManager.DeleteUserTemplates(TemplateType.Signature);
                    }
                    if (_signSettings.RemoveOtherStationery) {
                        _templatesManager.DeleteUserTemplates(TemplateType.Stationery);
                    }

                    // always try to remove "old" image folders
                    _templatesManager.DeleteOldTemplateImagesFolders();
                }
                catch (Exception ex) {
                    // Exceptions are handed to the audit and are not rethrown, so a caller gets no
                    // sign that the deployment failed part way through.
                    audit.HandleFrameworkException(ex);
                }
                finally {
                    // This runs even after a failure, so client settings are always applied.
                    // _installedTemplates is never added to in this class, so the list passed here
                    // is empty unless the callee fills it.
                    _outlookSettings.ApplyClientSettings(_installedTemplates, _deploymentData, _signSettings);
                    // Signatures are only activated when forcing is configured, and this also runs
                    // after a failure.
                    if (_signSettings.ForceDefaultSignatures) {
                        _outlookSettings.ActivateSignatures(_signSettings.SetDefaultSignaturesOnAllProfiles, _outlookProfiles);
                    }
                }
            }
        }
    }
}
