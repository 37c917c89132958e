/*
 * Generates signature content for a user from templates and the user's data, and installs it.
 * Outlook signatures are only appended to the caller's outlookTemplates list, while OWA defaults
 * are installed through the EWS user and saved to the store. The send-on-behalf path appends to
 * the same lists, and content that cannot be generated goes to the caller's failedTemplates list.
 * Store reads and writes are taken under lock(store) because worker threads share the store.
 */
using System;
using System.Collections.Generic;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Models;
using Evtalor.EmailSignatureManager.Shared.Operations;
using Evtalor.ExchangeWebServices;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory;

namespace Evtalor.EmailSignatureManager.Shared
{
    public static partial class SignRuntime
    {
        /// <summary>
        /// Generates one signature for the user: into the Outlook list when the deployment data installs it there, and
        /// straight into OWA when it is the OWA default, given the user's OWA record, which then records it. A user data
        /// load failure records the signature as failed.
        /// </summary>
        private static TemplateInstallResultFlags DeploySignatureToUser(EWSUser ewsUser, Signature signature, Store store,
            TemplateCollection templatesInStore, DeploymentData deploymentData, ApplicationSettings signSettings,
            List<TopLevelTemplate> outlookTemplates, List<GenerationFailedTemplate> failedTemplates)
        {
            TemplateInstallResultFlags returnResult = TemplateInstallResultFlags.Unknown;

            using (AuditedBlock ab = new AuditedBlock(new DeploymentOperation("DeploySignatureToUser")))
            {
                try
                {
                    ADUser user = ewsUser.DirectoryUser;
                    // The install flags are decided per usage, so a signature can go to Outlook,
                    // to OWA, to both or to neither.
                    TemplateInstallFlags outlookFlags = deploymentData.DetermineInstallFlags(signature, DeploymentData.TemplateUsage.Outlook);
                    TemplateInstallFlags owaFlags = deploymentData.DetermineInstallFlags(signature, DeploymentData.TemplateUsage.OWA);

                    ab.WriteLine("Building content for signature '{0}' (Outlook: {1}, OWA: {2})...", signature.Name, outlookFlags, owaFlags);
                    RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection, "Generating signature '{0}'.", signature.Name);

                    Signature generatedSignature = null;

                    // Fetching the user data and generating the content happen in one lock, so
                    // other workers cannot use the store in between.
                    lock (store)
                    {
                        FetchUserDataResult fetchUserDataResult = FetchUserData(signature, user, store, true);

                        if (fetchUserDataResult.Data != null)
                        {
                            GeneratedTemplateContent generatedContent = signature.GenerateContent(templatesInStore,
                                ProcessTemplateOptions.DefaultForOutlookAndOwaSignatures, user, fetchUserDataResult.Data, signSettings);

                            generatedSignature = signature.CloneWithNewContent(generatedContent);
                        }
                        else
                        {
                            failedTemplates.Add(GenerationFailedTemplate.Build(signature, fetchUserDataResult));
                        }
                    }

                    // Without generated content, the Outlook failure flag is set whatever
                    // outlookFlags says, which makes the user Failed in the cycle. The OWA failure
                    // flag is added only when an OWA default was wanted.
                    if (generatedSignature == null)
                    {
                        returnResult = TemplateInstallResultFlags.OutlookInstallFailed;
                        if (owaFlags.HasFlag(TemplateInstallFlags.InstallAsDefault))
                            returnResult |= TemplateInstallResultFlags.OWAInstallFailed;
                    }
                    else
                    {
                        // Nothing is written to Outlook here; the generated signature is appended
                        // to the caller's list.
                        if (outlookFlags.HasFlag(TemplateInstallFlags.Install))
                        {
                            outlookTemplates.Add(generatedSignature);
                            returnResult |= TemplateInstallResultFlags.InstalledToOutlook;
                        }

                        // OWA is touched only when the signature is the OWA default; a plain
                        // Install flag for OWA does nothing here.
                        if (owaFlags.HasFlag(TemplateInstallFlags.InstallAsDefault))
                        {
                            OWADeploymentMethod method = ewsUser.DetermineOWADeploymentMethod();

                            if (method.IsOWAInstallSupported())
                            {
                                LookupOWASignatureResult owaSignature;
                                lock (store)
                                {
                                    owaSignature = store.GetOWASignature(user, false);
                                }

                                // The OWA install runs outside the lock. The stored OWA record is
                                // read before it and saved after it, each under its own lock,
                                // together with whether the install succeeded.
                                bool installed = ewsUser.InstallSignatureToOWA(generatedSignature, owaFlags, signSettings, deploymentData, owaSignature, false, false);
                                lock (store)
                                {
                                    store.SaveOWASignature(user, generatedSignature, installed);
                                }

                                returnResult |= installed ? TemplateInstallResultFlags.InstalledToOWA : TemplateInstallResultFlags.OWAInstallFailed;
                            }
                            else
                            {
                                RecordInDeploymentLog(LogLineFlags.WriteToAllWithIndent, "ERROR: Unable to install the signature to OWA because OWA deployment is not available.");
                                returnResult |= TemplateInstallResultFlags.OWAInstallFailed;
                            }
                        }

                        // When neither an Outlook install nor an OWA default applied, no flag is
                        // set and the result becomes InstallNotRequired.
                        if (returnResult == TemplateInstallResultFlags.Unknown)
                            returnResult = TemplateInstallResultFlags.InstallNotRequired;
                    }
                }
                catch (Exception ex)
                {
                    ab.HandleFrameworkException(ex);
                    RecordInDeploymentLog(LogLineFlags.WriteToAllWithIndent, "ERROR: {0}", ex.Message);

                    // An exception replaces any flags gathered so far with ExceptionThrown alone.
                    returnResult = TemplateInstallResultFlags.ExceptionThrown;
                }
                finally
                {
                    ab.WriteLine("Result of deploying signature '{0}': {1}", signature.Name, returnResult.ToEnglishName());
                }
            }

            return returnResult;
        }


        /// <summary>
        /// Generates the send-on-behalf signatures of one settings entry: for each user the entry sends on behalf of, each
        /// of its signatures (the common list, or the user's own) is generated from that user's data and named after them.
        /// Groups are not expanded.
        /// </summary>
        private static void GenerateSendOnBehalfSignaturesForUser(ADUser user, SendOnBehalfSettings settings, ApplicationSettings signSettings,
            Store store, TemplateCollection templatesInStore, List<TopLevelTemplate> outlookTemplates, List<GenerationFailedTemplate> failedTemplates)
        {
            using (AuditedBlock ab = new AuditedBlock(new DeploymentOperation("GenerateSendOnBehalfSignaturesForUser")))
            {
                foreach (SendOnBehalfOf target in settings.SendOnBehalfOfUsersAndGroups)
                {
                    // Any target that does not load as a user, such as a group, is skipped with
                    // only an audit line.
                    if (!(target.LoadFromActiveDirectory() is ADUser onBehalfOf))
                    {
                        ab.WriteLine("Skipping '{0}'; it is not a user that could be loaded from Active Directory", target.DisplayText);
                        continue;
                    }

                    // The entry either shares one common signature list across its targets or
                    // takes each target's own list.
                    DeploymentData data = settings.UseCommonSignatures ? settings.GetDeploymentData(templatesInStore) : target.GetDeploymentData(templatesInStore);
                    if (data?.Templates == null)
                        continue;

                    foreach (Template template in data.Templates)
                    {
                        // Templates that are not signatures are skipped.
                        if (!(template is Signature signature))
                            continue;

                        // A signature named "Standard" sent on behalf of "Sales Desk" becomes
                        // "Standard (Sales Desk)".
                        string name = string.Format("{0} ({1})", signature.Name, onBehalfOf.DisplayOrCommonName);
                        RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection, "Generating send-on-behalf signature '{0}'.", name);

                        lock (store)
                        {
                            // The data comes from the user being sent on behalf of, so the fields
                            // resolve to that user's details.
                            FetchUserDataResult fetchUserDataResult = FetchUserData(signature, onBehalfOf, store, true);

                            if (fetchUserDataResult.Data != null)
                            {
                                GeneratedTemplateContent content = signature.GenerateContent(templatesInStore,
                                    ProcessTemplateOptions.DefaultForOutlookAndOwaSignatures, onBehalfOf, fetchUserDataResult.Data, signSettings);
                                outlookTemplates.Add(signature.CloneWithNewContent(content).SetName(name));
                            }
                            else
                            {
                                // The failure is recorded under the composed name, so it can be
                                // told apart from the user's own signature of the same name.
                                failedTemplates.Add(GenerationFailedTemplate.Build(signature, fetchUserDataResult, name));
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Records a list of lines (such as the steps taken against a mailbox) in the deployment log, under the header
        /// when <see cref="LogLineFlags.WriteHeaderIfSet"/> is given and the header is not blank.
        /// </summary>
        internal static void RecordInDeploymentLog(string header, IReadOnlyCollection<string> lines, LogLineFlags flags)
        {
            // The header is written with a single indent and the lines with a double indent; a
            // blank header, or the flag not being set, leaves out the header.
            if (flags.HasFlag(LogLineFlags.WriteHeaderIfSet) && !string.IsNullOrWhiteSpace(header))
                RecordInDeploymentLog(LogLineFlags.WriteToAllWithIndent, "{0}", header);

            // A null line list still lets the header through.
            if (lines == null)
                return;

            foreach (string line in lines)
                RecordInDeploymentLog(LogLineFlags.WriteToAll | LogLineFlags.DoubleIndent, "{0}", line);
        }
    }
}
