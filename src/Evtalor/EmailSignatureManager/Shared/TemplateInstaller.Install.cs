/*
 * Writes one generated template into the Outlook signatures or stationery folder supplied by the
 * installed-templates manager, then records it and may update Outlook's signature settings. The
 * manager and deployment data must be set before InstallTemplate is called. The method also reads
 * the shared _signSettings, _outlookSettings and _outlookProfiles, and adds each successful
 * template to _installedTemplates. The deployment data's read-only mode decides whether files are
 * written read-only or skipped when unchanged. Exceptions inside the audited block are logged and
 * turned into a result value instead of being rethrown.
 */
using System;
using System.IO;
using Evtalor.Common;
using Evtalor.Outlook;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Exceptions;
using Evtalor.EmailSignatureManager.Shared.Models;
using Evtalor.EmailSignatureManager.Shared.Operations;
using Evtalor.RuntimeSupport;

namespace Evtalor.EmailSignatureManager.Shared {
    public partial class TemplateInstaller {
        /// <summary>
        /// Installs one generated signature or stationery into its Outlook folder: the HTML prepared for install
        /// (Windows-1252 charset, image sizes, local image copies and VML as the settings ask) as "&lt;name&gt;.htm" with
        /// its file list, and for a signature the text as "&lt;name&gt;.txt"; records it as deployed, and makes it the
        /// default new or reply/forward signature when the deployment data says so.
        /// </summary>
        internal InstallSignatureToOutlookResult InstallTemplate(Template template, string emailAddress) {
            // This check runs outside the try block, so a missing manager or deployment data
            // reaches the caller as an exception, not as a Failure result.
            if (_templatesManager == null || _deploymentData == null) {
                throw new InvalidOperationException("Templates can only be installed when the InstalledTemplatesManager and DeploymentData are available");
            }

            InstallSignatureToOutlookResult result = InstallSignatureToOutlookResult.Failure;
            bool isSignature = template.Type == TemplateType.Signature;
            // Any type other than Signature goes to the stationery folder.
            DirectoryInfo folder = isSignature ? _templatesManager.SignaturesFolder : _templatesManager.StationeryFolder;

            using (AuditedBlock audit = new AuditedBlock(new SignSharedOperation("TemplateInstaller.InstallTemplate"), false, false, false)) {
                try {
                    if (!folder.Exists) {
                        folder.Create();
                    }

                    InstallReadOnlyMode mode = _deploymentData.InstallReadOnly;
                    // InstallSignaturesReadOnly always gives read-only files, and UseGlobalSetting
                    // follows MakeSignaturesReadOnly. Every other mode, including
                    // OnlyWriteModifiedSignatures, gives writable files.
                    bool makeReadOnly = mode == InstallReadOnlyMode.InstallSignaturesReadOnly || (mode == InstallReadOnlyMode.UseGlobalSetting && _signSettings.MakeSignaturesReadOnly);
                    bool onlyIfModified = mode == InstallReadOnlyMode.OnlyWriteModifiedSignatures;
                    // This is null for a template with no earlier install record, and then both
                    // files are written even in only-modified mode.
                    InstalledTemplateInfo installed = _templatesManager.GetInfo(template);

                    // The encoding and image-size options are always on, while local image copies
                    // and VML are added only when the settings enable them.
                    ProcessHtmlForInstallOptions options = ProcessHtmlForInstallOptions.ChangeEncodingToWindows1252 | ProcessHtmlForInstallOptions.InsertImageSizeAttributes;
                    if (_signSettings.CopyImagesToLocalDrive) {
                        options |= ProcessHtmlForInstallOptions.CopyImagesLocal;
                    }
                    if (_signSettings.AddVmlToHtmlSignatures) {
                        options |= ProcessHtmlForInstallOptions.AddVmlCode;
                    }

                    // A null HTML body is processed as an empty string, so an .htm file is still
                    // produced.
                    ProcessHtmlForInstallResult processed = SignRuntime.ProcessHtmlForInstall(template.Name, template.HTML ?? string.Empty, folder, template.ImagesToEmbed, options);

                    bool htmlWritten = false;
                    string htmlFile = Path.Combine(folder.FullName, template.Name + ".htm");
                    // A write is skipped only when all of these hold: the mode is only-modified, a
                    // record exists, HasChanged reports no change and the file still exists. A
                    // deleted file is therefore rewritten, and the file list is written only
                    // together with the HTML.
                    if (!onlyIfModified || installed == null || installed.HasChanged(processed.Html, TemplateFormat.HTML, false) || !File.Exists(htmlFile)) {
                        SignRuntime.WriteToFile(htmlFile, processed.Html, false, makeReadOnly, true);
                        processed.WriteFileListFile(htmlFile);
                        htmlWritten = true;
                    }

                    bool textWritten = false;
                    if (isSignature) {
                        string textFile = Path.Combine(folder.FullName, template.Name + ".txt");
                        // Only signatures get a plain-text file, and it is skipped under the same
                        // four conditions as the HTML.
                        if (!onlyIfModified || installed == null || installed.HasChanged(template.Text, TemplateFormat.PlainText, true) || !File.Exists(textFile)) {
                            SignRuntime.WriteToFile(textFile, template.Text, true, makeReadOnly, true);
                            textWritten = true;
                        }
                    }

                    // The manager learns which of the two files were actually rewritten in this
                    // call.
                    _templatesManager.AddDeployedTemplate(template, htmlWritten, textWritten);
                    _installedTemplates.Add(template);

                    TemplateInstallFlags flags = _deploymentData.DetermineInstallFlags(template, DeploymentData.TemplateUsage.Outlook);
                    // For a signature with only InstallAsDefault, the new-mail signature is set to
                    // this template and the reply/forward choice is passed as Leave, so it keeps
                    // its current value.
                    if (isSignature && (flags & (TemplateInstallFlags.InstallAsDefault | TemplateInstallFlags.InstallAsReplyForward)) != 0) {
                        _outlookSettings.UpdateOutlookSignatureSettings(_outlookProfiles, _signSettings, folder, emailAddress, false,
                            flags.HasFlag(TemplateInstallFlags.InstallAsDefault) ? UpdateOutlookSettingsOption.Set : UpdateOutlookSettingsOption.Leave, template.Name,
                            flags.HasFlag(TemplateInstallFlags.InstallAsReplyForward) ? UpdateOutlookSettingsOption.Set : UpdateOutlookSettingsOption.Leave, template.Name);
                    }

                    SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection, "Installed {0} '{1}'.", template.Type.ToEnglishName().ToLowerInvariant(), template.Name);
                    result = InstallSignatureToOutlookResult.Success;
                }
                catch (CopyImagesLocalFailedException ex) {
                    audit.HandleFrameworkException(ex);
                    SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection, "ERROR: Failed to copy the images of '{0}': {1}", template.Name, ex.Message);
                    result = InstallSignatureToOutlookResult.CopyImagesLocalFailed;
                }
                catch (Exception ex) {
                    audit.HandleFrameworkException(ex);
                    SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection, "ERROR: Failed to install '{0}': {1}", template.Name, ex.Message);
                    result = InstallSignatureToOutlookResult.Failure;
                }

                // Every path that reaches this line has set result, so the audit always records
                // the outcome, including the caught failures.
                audit.SetMethodResult("Result: {0}", result.ToEnglishName());
            }

            return result;
        }
    }
}
