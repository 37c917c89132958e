/*
 * Applies deployment-wide and signature-level Outlook options to one client's OutlookSettings. The
 * default signature, the first installed signature template whose Outlook install flags include
 * InstallAsDefault, is weighed against the global ClientSettings string according to
 * ClientSettingsUsage. The choice is logged, then the compose format and fonts are written. A
 * second step works out the picture-sending value from three ApplicationSettings flags.
 * IsOutlookInstallSupported gates all of this on the client version.
 */
using Evtalor.EmailSignatureManager.Shared;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Models;
using Evtalor.EmailSignatureManager.Shared.Operations;
using Evtalor.Outlook.Enumerations;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.Enumerations;
using System.Linq;
using System.Collections.Generic;

namespace Evtalor.Outlook
{
    public static partial class OutlookSettingsExtensions
    {
        /// <summary>
        /// Applies compose format, fonts and the picture-sending option to the client, only when
        /// IsOutlookInstallSupported holds. Settings and picture options run in separate try
        /// blocks, so a failure in one is handled and the other still runs.
        /// </summary>
        internal static void ApplyClientSettings(this OutlookSettings outlookSettings, IEnumerable<Template> installedTemplates, DeploymentData deploymentData,
                                                 ApplicationSettings signSettings)
        {
            // Both sections write their trace lines here and pass their exceptions to this block's
            // HandleFrameworkException.
            using (var auditedSection = new AuditedBlock(new SignSharedOperation("OutlookSettingsExtensions.ApplyClientSettings"), false, false, false))
            {
                // When this is false, nothing is read from the templates and nothing is written to
                // the client.
                if (outlookSettings.IsOutlookInstallSupported())
                {
                    
                    // With no signature template marked InstallAsDefault for Outlook, signature is
                    // null and only the global settings can be used.
                    try
                    {
                        // Apply client settings
                        var signature = installedTemplates.Where(t => t.Type == TemplateType.Signature).
                                                           FirstOrDefault(c => deploymentData.DetermineInstallFlags(c,
                                                                               DeploymentData.TemplateUsage.Outlook).HasFlag(TemplateInstallFlags.InstallAsDefault));
                        // Stays null when usage is neither global mode and the default signature
                        // has no settings of its own; then nothing but the picture options is
                        // applied.
                        ClientSettings clientSettings = null;
                        // Records which source clientSettings came from, so the logging below can
                        // name the winner.
                        bool useGlobalSettings = false;
                        // A whitespace-only global string counts as missing here, yet
                        // OverrideTemplateSettings still builds a ClientSettings from it.
                        bool globalSettingsExist = !string.IsNullOrWhiteSpace(signSettings.ClientSettings);
                        // Whitespace counts as missing. For example, a default signature whose
                        // Settings is "  " lets DeployWithTemplatesMissingOwnSettings fall back to
                        // the global string.
                        bool signatureSettingsExist = (signature != null) && !string.IsNullOrWhiteSpace(signature.Settings);
                        // OverrideTemplateSettings uses the global settings even when they are
                        // blank, so a blank global value still replaces the signature's settings.
                        if (signSettings.ClientSettingsUsage == GlobalClientSettingsUsage.OverrideTemplateSettings)
                        {
                            clientSettings = new ClientSettings(signSettings.ClientSettings);
                            useGlobalSettings = true;
                        }
                        else if (signSettings.ClientSettingsUsage == GlobalClientSettingsUsage.DeployWithTemplatesMissingOwnSettings && !signatureSettingsExist)
                        {
                            // Reached only when the default signature is missing or has blank
                            // settings.
                            clientSettings = new ClientSettings(signSettings.ClientSettings);
                            useGlobalSettings = true;
                        }
                        else if (signatureSettingsExist)
                        {
                            // Reached under any other usage value, and under
                            // DeployWithTemplatesMissingOwnSettings when the signature has
                            // settings of its own, so in that mode the signature wins.
                            clientSettings = new ClientSettings(signature.Settings);
                        }
                        // Null here only when no global mode applied and the default signature is
                        // missing or has blank settings.
                        if (clientSettings != null)
                        {
                            if (useGlobalSettings)
                            {
                                // Only logging depends on this; the ClientSettings built from the
                                // blank global value is still applied below.
                                if (!globalSettingsExist)
                                {
                                    // This only changes the wording; in both cases the blank
                                    // global settings are applied.
                                    if (signatureSettingsExist)
                                    {
                                        // Each outcome is written twice: to the deployment log in
                                        // a new section and to the audited block.
                                        SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection, "No global Outlook Client Settings to apply, overriding " +
                                                                          "settings specified in signature '{0}'.", signature.Name);
                                        auditedSection.WriteLine("Empty global Outlook client settings; settings in signature '{0}' are being ignored", signature.Name);
                                    }
                                    else
                                    {
                                        SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection, "No global Outlook Client Settings to apply.");
                                        auditedSection.WriteLine("Empty global Outlook client settings (no signature settings found)");
                                    }
                                }
                                else if (signatureSettingsExist)
                                {
                                    SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection, "Applying global Outlook Client Settings, overriding settings specified in signature '{0}'.", signature.Name);
                                    auditedSection.WriteLine("Applying global Outlook client settings; settings in signature '{0}' are being ignored", signature.Name);
                                }
                                else
                                {
                                    SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection, "Applying global Outlook Client Settings.");
                                    auditedSection.WriteLine("Applying global Outlook Client Settings (no default signature settings defined)");
                                }
                            }
                            else
                            {
                                // signature is never null here, because this branch needs
                                // signatureSettingsExist.
                                auditedSection.WriteLine("Applying Outlook Client Settings defined in signature '{0}'", signature.Name);
                                SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection, "Applying Outlook Client Settings defined in signature '{0}'.", signature.Name);
                            }
                            // Counts only fonts that actually unpacked. A Use flag whose font
                            // string returns null does not count.
                            var atLeastOneFontSettingApplied = false;
                            // NotSpecified leaves the client's current compose format unchanged
                            // even when SetFormatForOutgoingMail is on.
                            if (clientSettings.SetFormatForOutgoingMail && (clientSettings.ComposeInThisMessageFormat != OutlookComposeInFormat.NotSpecified))
                            {
                                auditedSection.WriteLine("Setting 'Compose In Format' to {0}", Outlook.Enumerations.EnumFormat.ToEnglishName(clientSettings.ComposeInThisMessageFormat));
                                // Skipped when SetFormatForOutgoingMail is off, whatever
                                // ComposeInThisMessageFormat holds.
                                outlookSettings.ComposeInFormat = clientSettings.ComposeInThisMessageFormat;
                            }
                            // The three font blocks are independent, so any subset of compose,
                            // reply and plain-text fonts can be set.
                            if (clientSettings.UseComposingFont)
                            {
                                // A null result skips this font and leaves the client's current
                                // value in place.
                                var font = OutlookFontData.UnpackFromString(clientSettings.ComposingFont);
                                if (font != null)
                                {
                                    auditedSection.WriteLine("Setting 'Compose Font' to '{0}', {1}pt", font.Name, font.Size);
                                    outlookSettings.ComposeFont = font;
                                    atLeastOneFontSettingApplied = true;
                                }
                            }
                            if (clientSettings.UseReplyingForwardingFont)
                            {
                                var font = OutlookFontData.UnpackFromString(clientSettings.ReplyingForwardingFont);
                                if (font != null)
                                {
                                    auditedSection.WriteLine("Setting 'Reply Font' to '{0}', {1}pt", font.Name, font.Size);
                                    outlookSettings.ReplyFont = font;
                                    atLeastOneFontSettingApplied = true;
                                }
                            }
                            if (clientSettings.UsePlainTextFont)
                            {
                                var font = OutlookFontData.UnpackFromString(clientSettings.PlainTextFont);
                                if (font != null)
                                {
                                    auditedSection.WriteLine("Setting 'Plain-Text Font' to '{0}', {1}pt", font.Name, font.Size);
                                    outlookSettings.PlainTextFont = font;
                                    atLeastOneFontSettingApplied = true;
                                }
                            }
                            // SetAlwaysUseMyFonts is called only after at least one font was
                            // unpacked and set.
                            if (atLeastOneFontSettingApplied)
                            {
                                // Runs at most once, after all three font checks. With every font
                                // skipped or unparseable, the client's use-my-fonts state is left
                                // alone.
                                outlookSettings.SetAlwaysUseMyFonts();
                            }
                        }
                        else
                        {
                            // Also reached when the global mode is off and the default signature
                            // has no settings, even if global settings exist.
                            auditedSection.WriteLine("No Outlook client settings found");
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // An exception ends this section at that point. Assignments already made
                        // stay, later fonts are skipped, and the picture section below still runs.
                        auditedSection.HandleFrameworkException(ex);
                    }

                    // Collect effective 'Send Pictures' settings
                    try
                    {
                        // Precedence is CopyImagesToLocalDrive, then SetSendPictures, then
                        // DeleteSendPicturesFromTheInternet; the first true flag decides.
                        bool hasSendPicturesSetting = false;
                        // Unknown is both the starting value and the value the delete path keeps.
                        TripleState sendPicturesWithDocumentSetting = TripleState.Unknown;
                        // Example: CopyImagesToLocalDrive false, SetSendPictures true and
                        // SendPicturesFromTheInternet false give False, which is logged with its
                        // English label and then assigned.
                        if (signSettings.CopyImagesToLocalDrive)
                        {
                            hasSendPicturesSetting = true;
                            // Copying images to the local drive forces On whatever
                            // SendPicturesFromTheInternet says.
                            sendPicturesWithDocumentSetting = TripleState.True;
                        }
                        else if (signSettings.SetSendPictures)
                        {
                            hasSendPicturesSetting = true;
                            // SendPicturesFromTheInternet is read only on this path.
                            sendPicturesWithDocumentSetting = signSettings.SendPicturesFromTheInternet ? TripleState.True : TripleState.False;
                        }
                        else if (signSettings.DeleteSendPicturesFromTheInternet)
                        {
                            // Reached only when both earlier flags are false.
                            hasSendPicturesSetting = true;
                            // Undefined here is an instruction to delete the stored value, not an
                            // absence of a setting; hasSendPicturesSetting tells the two apart.
                            sendPicturesWithDocumentSetting = TripleState.Unknown;
                        }
                        
                        // Apply effective settings
                        if (hasSendPicturesSetting)
                        {
                            // Unknown here can only come from the delete path, because
                            // hasSendPicturesSetting is true.
                            if (sendPicturesWithDocumentSetting != TripleState.Unknown)
                            {
                                var label = sendPicturesWithDocumentSetting.ToEnglishName();
                                auditedSection.WriteLine("Setting 'Send Pictures With Document' to {0}", label);
                            }
                            else
                            {
                                auditedSection.WriteLine("Deleting setting 'Send Pictures With Document'");
                            }
                            // Left unassigned when no flag is set, which keeps the existing value;
                            // assigning Undefined removes it.
                            outlookSettings.SendPicturesWithDocument = sendPicturesWithDocumentSetting;
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // Failures here do not undo the format or font changes already applied
                        // above.
                        auditedSection.HandleFrameworkException(ex);
                    }

                }
            }
        }

        /// <summary>
        /// Public, so callers can test support before calling ApplyClientSettings, which uses the
        /// same check as its gate.
        /// </summary>
        public static bool IsOutlookInstallSupported(this OutlookSettings outlookSettings)
        {
            // Support depends on the version check alone; no other client state is consulted.
            return (outlookSettings.IsOutlook2003OrBetter);
        }
    }
}
