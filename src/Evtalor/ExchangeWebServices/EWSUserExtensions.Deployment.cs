/*
 * Pushes signature data into a user's mailbox through EWS with two extension methods on EWSUser
 * that follow one pattern: build the payload once, then try the servers from GetServers(true) in
 * order, call SetLastUsedServer for the first one that accepts it, and stop.
 * WriteSignatureSettingsToMailbox serialises a GetSignaturesResponse and replaces a hidden
 * settings item, while InstallSignatureToOWA rewrites four entries of a user configuration
 * dictionary. Each method catches and logs errors from its work, and ends by writing a success or
 * failure line to the deployment log unless it returned early.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Independentsoft.Exchange;

using Evtalor.EmailSignatureManager.Shared;
using Evtalor.EmailSignatureManager.Shared.ClientServer;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Models;
using Evtalor.EmailSignatureManager.Shared.Operations;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory;

namespace Evtalor.ExchangeWebServices
{
    public static partial class EWSUserExtensions
    {
        /// <summary>
        /// Writes the user's signature settings (a GetSignaturesResponse with the generated Outlook templates, or, when
        /// not licensed, one that removes the installed signatures) as the hidden settings item in the user's mailbox,
        /// replacing the earlier one, through the first server that succeeds. The XML is also kept in the user's
        /// deployment record (MailboxData), from which the Client Access Service answers; in direct database mode it
        /// goes there only.
        /// </summary>
        internal static EWSOperationResult WriteSignatureSettingsToMailbox(this EWSUser ewsUser, UserDeployment deployment, DeploymentData deploymentData,
            bool isLicensed, ApplicationSettings signSettings, TemplateCollection templatesInStore, List<TopLevelTemplate> outlookTemplates,
            List<GenerationFailedTemplate> failedTemplates)
        {
            // The result stays FatalErrorOccurred when GetServers yields no server, so an empty
            // server list is logged as a failure.
            EWSOperationResult result = EWSOperationResult.FatalErrorOccurred;
            ADUser user = ewsUser.DirectoryUser;
            // Collects step text from the mailbox helpers and error messages; it goes to the
            // deployment log only when the write fails.
            List<string> stepsTaken = new List<string>();

            using (AuditedBlock auditor = new AuditedBlock(new SignSharedOperation("EWSUserExtensions.WriteSignatureSettingsToMailbox")))
            {
                try
                {
                    // Direct database mode never touches the mailbox, so missing mailbox access
                    // only blocks the other mode.
                    if (!signSettings.DirectDatabaseMode && ewsUser.NoMailboxAccess)
                    {
                        auditor.WriteLine("NOTE: Unable to write the signature settings to the mailbox as there is no impersonation account");
                        SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection, "ERROR: Unable to write the signature settings to the user's mailbox (no mailbox access).");
                        // Returning here, inside the try, skips the final logging below, which is
                        // why the error line is written just above.
                        return EWSOperationResult.FatalErrorOccurred;
                    }

                    // An unlicensed user gets data that removes the installed signatures; a null
                    // outlookTemplates becomes an empty list.
                    DeploymentData data = isLicensed
                        ? new DeploymentData(deploymentData, outlookTemplates ?? new List<TopLevelTemplate>())
                        : DeploymentData.BuildRemoveInstalledSignatures();
                    // A null or empty failedTemplates gives Success; one or more entries give
                    // SuccessWithErrors.
                    TemplatesWorkResult workResult = (failedTemplates != null && failedTemplates.Count > 0)
                        ? TemplatesWorkResult.SuccessWithErrors : TemplatesWorkResult.Success;
                    string xml = new GetSignaturesResponse(workResult, user, data, failedTemplates, signSettings, false).Serialise();
                    string identifier = user.BuildIdentifier();
                    string configName = SignRuntime.Constants.MAILBOX_SIGNATURE_SETTINGS_IDENTIFIER;

                    // MailboxData is set before any server is tried, so the record keeps the XML
                    // even when every server fails.
                    if (deployment != null)
                    {
                        deployment.MailboxData = xml;
                        deployment.MailboxDataStoredUtc = DateTime.UtcNow;
                    }

                    // This return also skips the final deployment log lines.
                    if (signSettings.DirectDatabaseMode)
                        return EWSOperationResult.Success;

                    foreach (EWSServer server in ewsUser.GetServers(true))
                    {
                        try
                        {
                            server.GetServiceAndMailbox(true, out Service service, out Mailbox mailbox);
                            if (service == null)
                                throw new InvalidOperationException("Unable to create the service object");

                            // The earlier hidden items are removed first so that the write
                            // replaces them. A fatal remove skips the write and is passed on as
                            // both results.
                            EWSOperationResult removed = MailboxExtensions.RemoveHiddenItemsFromMailbox(mailbox, service, configName, identifier, false, auditor, stepsTaken, false);
                            EWSOperationResult written = (removed == EWSOperationResult.FatalErrorOccurred) ? removed
                                : MailboxExtensions.WriteXmlToMailbox(mailbox, service, configName, identifier, xml, auditor, stepsTaken, false);

                            result = SignRuntime.GetOverallResult(removed, written);
                            // Success stops the loop, FatalErrorOccurred also stops it, and any
                            // other result moves on to the next server.
                            if (result == EWSOperationResult.Success)
                            {
                                ewsUser.SetLastUsedServer(server, service);
                                break;
                            }

                            if (result == EWSOperationResult.FatalErrorOccurred)
                                break;
                        }
                        catch (Exception ex)
                        {
                            ApplicationLog.WriteFrameworkException(ex, auditor.Operation);
                            stepsTaken.Add("ERROR: " + ex.Message);
                            // A server that throws is marked ThisServerFailed and the loop goes
                            // on; if it was the last server, that result is reported as a failure.
                            result = EWSOperationResult.ThisServerFailed;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Reached for errors raised outside the per-server catch, such as while
                    // building or serialising the response.
                    auditor.HandleFrameworkException(ex);
                    stepsTaken.Add("ERROR: " + ex.Message);
                    result = EWSOperationResult.FatalErrorOccurred;
                }

                if (result == EWSOperationResult.Success)
                {
                    SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection, "Signature settings written to the user's mailbox.");
                }
                else
                {
                    SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection, "ERROR: Failed to write the signature settings to the user's mailbox:");
                    // On failure the collected steps follow the error heading, so the log shows
                    // what was attempted.
                    SignRuntime.RecordInDeploymentLog(null, stepsTaken.AsReadOnly(), LogLineFlags.None);
                }
            }

            return result;
        }

        /// <summary>
        /// Installs the signature into OWA: the HTML and text signature and the automatic-add options in the user's
        /// OWA.UserOptions configuration (root folder), created when missing, other options kept. Returns true once one
        /// server has taken it, or at once, leaving OWA alone, when only modified signatures are deployed to OWA and the
        /// lookup's last installed SHA-1s are the signature's.
        /// </summary>
        public static Boolean InstallSignatureToOWA(this EWSUser ewsUser, Template signature, TemplateInstallFlags flags, ApplicationSettings signSettings,
            DeploymentData dataToUse, LookupOWASignatureResult signatureLookup, bool hasFallenBackToMailLocator, bool hasFallenBackToDirectXml)
        {
            // Set to true only when a server takes the configuration; the unchanged case returns
            // true directly.
            bool result = false;

            using (AuditedBlock auditor = new AuditedBlock(new SignSharedOperation("EWSUserExtensions.InstallSignatureToOWA")))
            {
                try
                {
                    // Null HTML or text is treated as empty, so neither the hashes nor the stored
                    // values see null.
                    string html = signature.HTML ?? string.Empty;
                    string text = signature.Text ?? string.Empty;

                    // The skip needs a lookup, the deploy-modified-only setting, and matching
                    // hashes for both forms; a change to the text alone still installs.
                    if (signatureLookup != null && signSettings.GetResolvedOnlyDeployModifiedOWASignatures(dataToUse)
                        && signatureLookup.LastInstalledHtmlSha1 == LookupOWASignatureResult.Sha1Of(html)
                        && signatureLookup.LastInstalledTextSha1 == LookupOWASignatureResult.Sha1Of(text))
                    {
                        SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection, "Signature '{0}' is unchanged since it was installed to OWA.", signature.Name);
                        auditor.SetMethodResult("Unchanged");
                        // This early return skips the result logging at the end, so its log line
                        // and method result are written here.
                        return true;
                    }

                    // A signature that is blank in both forms is still stored, but both auto-add
                    // options are written as false.
                    bool hasContent = !string.IsNullOrWhiteSpace(html) || !string.IsNullOrWhiteSpace(text);
                    bool autoAdd = hasContent && flags.HasFlag(TemplateInstallFlags.InstallAsDefault);
                    // InstallAsDefault turns on both options, and InstallAsReplyForward turns on
                    // only the reply one. Example: flags of InstallAsReplyForward with text
                    // "Regards" give autoAdd false and autoAddOnReply true.
                    bool autoAddOnReply = hasContent && (flags.HasFlag(TemplateInstallFlags.InstallAsReplyForward) || flags.HasFlag(TemplateInstallFlags.InstallAsDefault));

                    // The payload is the same for every server, so it is built once before the
                    // loop; Boolean entries carry the strings "true" or "false".
                    var values = new Dictionary<string, UserConfigurationDictionaryValue>
                    {
                        { SignRuntime.Constants.SIGNATURE_HTML_SETTING_NAME, new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.String, html) },
                        { SignRuntime.Constants.SIGNATURE_TEXT_SETTING_NAME, new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.String, text) },
                        { SignRuntime.Constants.AUTO_ADD_SIGNATURE_NEW_SETTING_NAME, new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Boolean, autoAdd ? "true" : "false") },
                        { SignRuntime.Constants.AUTO_ADD_SIGNATURE_REPLY_FORWARD_SETTING_NAME, new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Boolean, autoAddOnReply ? "true" : "false") }
                    };

                    foreach (EWSServer server in ewsUser.GetServers(true))
                    {
                        try
                        {
                            server.GetServiceAndMailbox(true, out Service service, out Mailbox mailbox);
                            if (service == null)
                                throw new InvalidOperationException("Unable to create the service object");

                            // The configuration lives under the mailbox's root folder, so each
                            // server's own mailbox object decides where it is read and written.
                            var name = new UserConfigurationName(SignRuntime.Constants.OWA_USER_OPTIONS_CONFIGURATION_NAME, new StandardFolderId(StandardFolder.Root, mailbox));
                            UserConfiguration configuration = null;
                            try
                            {
                                // Only ErrorItemNotFound is absorbed here, leaving configuration
                                // null; any other error goes to the per-server catch and the next
                                // server.
                                configuration = service.GetUserConfiguration(name, UserConfigurationProperty.Dictionary).UserConfiguration;
                            }
                            catch (ServiceRequestException ex) when (ex.ResponseCode == "ErrorItemNotFound")
                            {
                                auditor.WriteLine("The OWA user options do not exist yet; they will be created");
                            }

                            // A missing configuration is created after its entries are filled in;
                            // an existing one is updated, and its entries other than the four set
                            // below are kept.
                            bool create = configuration == null;
                            if (create)
                                configuration = new UserConfiguration(name);

                            foreach (var pair in values)
                            {
                                var key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, pair.Key);
                                // Every entry whose key matches through
                                // CompareUserConfigurationKeys is removed before one is added, so
                                // duplicate keys collapse to a single entry. ToList copies the
                                // matches first, because removing from Entries while the query
                                // enumerates it would fail.
                                var existing = configuration.Entries.Where(e => SignRuntime.CompareUserConfigurationKeys(e.Key, key)).ToList();
                                foreach (var entry in existing)
                                    configuration.Entries.Remove(entry);
                                configuration.Entries.Add(new UserConfigurationDictionaryEntry(key, pair.Value));
                            }

                            if (create)
                                service.CreateUserConfiguration(configuration);
                            else
                                service.UpdateUserConfiguration(configuration);

                            ewsUser.SetLastUsedServer(server, service);
                            result = true;
                            break;
                        }
                        catch (Exception ex)
                        {
                            // The failure is logged and the next server is tried; if none
                            // succeeds, result stays false.
                            ApplicationLog.WriteFrameworkException(ex, auditor.Operation);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Catches errors raised outside the server loop and leaves result false.
                    auditor.HandleFrameworkException(ex);
                }

                if (result)
                {
                    SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection, "Signature '{0}' installed to OWA.", signature.Name);
                }
                else
                {
                    SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection, "ERROR: Failed to install signature '{0}' to OWA.", signature.Name);
                }

                auditor.SetMethodResult("Installed: {0}", result);
            }

            return result;
        }
    }
}
