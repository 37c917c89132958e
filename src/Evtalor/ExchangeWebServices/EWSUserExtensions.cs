/*
 * Extension methods that connect an EWSUser to the signature manager's deployment work. Two
 * methods work on the user's mailbox: one reads a stored deployment log request and one removes
 * hidden items. Both get the user's servers, try each in turn for a service and mailbox, stop at
 * the first success or when an error shows the mailbox is unavailable, and record the server that
 * worked. Other methods report how the user's mailbox is hosted to an audited block and the
 * deployment log, and install a signature to OWA after preparing its HTML.
 * DetermineOWADeploymentMethod picks the OWA deployment route, and IsOWAInstallSupported turns
 * that choice into a yes or no.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Independentsoft.Exchange;

using Evtalor.EmailSignatureManager.Shared;
using Evtalor.EmailSignatureManager.Shared.ClientServer;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Models;
using Evtalor.EmailSignatureManager.Shared.Operations;
using Evtalor.ExchangeWebServices.Exceptions;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory;
using Evtalor.RuntimeSupport.Enumerations;
using Evtalor.RuntimeSupport.Operations;

namespace Evtalor.ExchangeWebServices
{
    // These extensions to the EWSUser class are in the EWS API for its integration into
    // the Email Signature Manager (in contrast to the general-purpose EWS API).

    public static partial class EWSUserExtensions
    {
        /// <summary>
        /// Returns the deserialised request, or null if nothing was read. When XML is found and a
        /// deployment is given, the raw XML and the fetch time are also stored on it. Failures are
        /// gathered in stepsTaken and written to the deployment log only at the end.
        /// </summary>
        internal static SubmitDeploymentLogRequest ReadSubmitLogRequestFromMailbox(this EWSUser ewsUser,
            UserDeployment deployment)
        {
            SubmitDeploymentLogRequest result = null;
            Service service = null;
            Mailbox mailbox = null;
            const string entryPointName = nameof(EWSUserExtensions) + "." + nameof(ReadSubmitLogRequestFromMailbox);
            SignSharedOperation logOperation = new SignSharedOperation(entryPointName);
            using (AuditedBlock auditor = new AuditedBlock(logOperation, overallToLog: false))
            {
                // Counts failed attempts. The finally block uses it to tell a real failure apart
                // from a successful read of an empty log, since both leave result null.
                int submitsSearchOffset = 0;
                List<string> stepsTaken = new List<string>();
                string stepsTakenHeader = null;

                try
                {
                    // Without mailbox access nothing is attempted and the counter stays 0, so only
                    // an audit note is written and the deployment log gets no error section.
                    if (!ewsUser.NoMailboxAccess)
                    {
                        EWSServerCollection allServers = ewsUser.GetServers(true);
                        auditor.WriteLine("Discovered {0} Exchange Web Services server(s)", allServers.Count);
                        foreach (EWSServer server in allServers)
                        {
                            try
                            {
                                // The service and mailbox are overwritten on each pass, so after
                                // the loop they belong to the last server tried.
                                server.GetServiceAndMailbox(true, out service, out mailbox);
                                // A missing service is thrown into the per-server catch, so it
                                // counts as a failure and the loop moves on to the next server.
                                if (service == null)
                                {
                                    throw new InvalidOperationException("Unable to create the service object");
                                }

                                string identifier = ewsUser.DirectoryUser.BuildIdentifier();
                                // The key name and the user's identifier pick the stored item;
                                // diagnostic lines are appended to stepsTaken for the failure
                                // report.
                                ReadXmlFromMailboxResult parsedXml = mailbox.ReadXmlFromMailbox(service,
                                    "EmailSignatureManager.Signatures.Log", identifier, stepsTaken, 0);
                                if (parsedXml.Result == EWSOperationResult.Success)
                                {
                                    if (!String.IsNullOrWhiteSpace(parsedXml.Xml))
                                    {
                                        // Deserialises against the identifier resolved by the
                                        // read, not the one passed in.
                                        result = SubmitDeploymentLogRequest.Deserialise(parsedXml.Xml, parsedXml.ResolvedIdentifier, true);
                                        if (deployment != null)
                                        {
                                            deployment.LatestDeploymentLogFetchedUtc = DateTime.UtcNow;
                                            deployment.LatestDeploymentLog = parsedXml.Xml;
                                        }
                                    }
                                    // On success the server is recorded as last used and no
                                    // further servers are tried. This happens even when the XML
                                    // was blank, which leaves result null with the counter
                                    // unchanged.
                                    ewsUser.SetLastUsedServer(server, null);
                                    break;
                                }
                                // Only ThisServerFailed moves on to the next server; the failure
                                // is counted first.
                                if (parsedXml.Result == EWSOperationResult.ThisServerFailed)
                                {
                                    submitsSearchOffset++;
                                    continue;
                                }
                                // Any other non-success result is counted and ends the search, so
                                // the remaining servers are skipped.
                                submitsSearchOffset++;
                                break;
                            }
                            catch (Exception ex)
                            {
                                ApplicationLog.WriteFrameworkException(ex, logOperation);
                                stepsTaken.Add("ERROR: " + ex.Message);
                                submitsSearchOffset++;
                                // FromException yields null for exceptions it does not wrap; then
                                // the loop simply goes on to the next server.
                                WebExceptionWrapper wrappedException = WebExceptionWrapper.FromException(ex);
                                if (wrappedException != null)
                                {
                                    wrappedException.WriteExtendedDetails(false);
                                    // An unavailable mailbox stops the loop; other web errors fall
                                    // through to the next server.
                                    if (wrappedException.IsMailboxUnavailable())
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        auditor.WriteLine("NOTE: Unable to read the log from the mailbox as there is no impersonation account");
                    }
                }
                catch (NoEWSServersException noServersException)
                {
                    // The exception message becomes the header of the steps block, and the counter
                    // is raised so the finally block reports the failure.
                    stepsTakenHeader = noServersException.Message;
                    submitsSearchOffset++;
                }
                catch (Exception ex)
                {
                    // Other exceptions are handled by the auditor without raising the counter, so
                    // the deployment log gets an error section only if an earlier server attempt
                    // had already failed.
                    auditor.HandleFrameworkException(ex);
                }
                finally
                {
                    // For example, if two servers both returned ThisServerFailed, the counter is 2
                    // and result is null, so the header line and both servers' steps are written.
                    if (result == null && submitsSearchOffset != 0)
                    {
                        SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection,
                            "ERROR: Failed to read the deployment log settings from the user's mailbox:");
                        ReadOnlyCollection<string> stepsTakenReadOnly = stepsTaken.AsReadOnly();
                        // The header flag is set only when a no-servers message was captured;
                        // otherwise the flags are 0.
                        LogLineFlags stepsTakenFlags = stepsTakenHeader == null ? 0 : LogLineFlags.WriteHeaderIfSet;
                        SignRuntime.RecordInDeploymentLog(stepsTakenHeader, stepsTakenReadOnly, stepsTakenFlags);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns Success from the first server that succeeds, Failed when the loop ends without
        /// success, and ExceptionThrown when an error escapes the loop. A loop with no servers, a
        /// fatal result or an unavailable mailbox all give Failed. stepsTaken is optional, so every
        /// write to it is null-conditional.
        /// </summary>
        internal static TemplatesWorkResult RemoveHiddenItemsFromMailbox(this EWSUser ewsUser, List<String> stepsTaken = null)
        {
            Service service = null;
            Mailbox mailbox = null;
            TemplatesWorkResult result = TemplatesWorkResult.Unknown;
            ADUser user = ewsUser.DirectoryUser;
            string identifier = user.BuildIdentifier();
            EmailAddressUsage usage = user.GetEmailAddressUsage();

            string name = nameof(EWSUserExtensions) + "." + nameof(RemoveHiddenItemsFromMailbox);
            SignSharedOperation logOperation = new SignSharedOperation(name);
            using (AuditedBlock auditor = new AuditedBlock(logOperation, overallToLog: false))
            {
                try
                {
                    EWSServerCollection eligibleServers = ewsUser.GetServers(true);
                    auditor.WriteLine("Discovered {0} Exchange Web Services server(s)", eligibleServers.Count);
                    foreach (EWSServer server in eligibleServers)
                    {
                        try
                        {
                            server.GetServiceAndMailbox(true, out service, out mailbox);
                            if (service == null)
                            {
                                throw new InvalidOperationException("Unable to create the service object");
                            }

                            // A not-found item is reported as an error only for an individual
                            // mailbox; for shared or unknown usage it is not.
                            bool treatNotFoundAsError = usage == EmailAddressUsage.Individual;
                            EWSOperationResult cleanResult = mailbox.RemoveHiddenItemsFromMailbox(
                                service, identifier, treatNotFoundAsError, stepsTaken);

                            if (cleanResult == EWSOperationResult.Success)
                            {
                                // Unlike the log read, the service is passed along with the server
                                // when it is recorded.
                                ewsUser.SetLastUsedServer(server, service);
                                result = TemplatesWorkResult.Success;
                                break;
                            }
                            // A fatal result ends the search; any other non-success result tries
                            // the next server.
                            if (cleanResult == EWSOperationResult.FatalErrorOccurred)
                            {
                                break;
                            }
                        }
                        catch (Exception ex)
                        {
                            ApplicationLog.WriteFrameworkException(ex, logOperation);
                            stepsTaken?.Add("ERROR: " + ex.Message);
                            WebExceptionWrapper wrappedException = WebExceptionWrapper.FromException(ex);
                            if (wrappedException != null)
                            {
                                wrappedException.WriteExtendedDetails(false);
                                if (wrappedException.IsMailboxUnavailable())
                                {
                                    break;
                                }
                            }
                        }
                    }
                    // Reaching here without success, including when there were no servers, turns
                    // Unknown into Failed.
                    if (result == TemplatesWorkResult.Unknown)
                    {
                        result = TemplatesWorkResult.Failed;
                    }
                }
                catch (Exception ex)
                {
                    auditor.HandleFrameworkException(ex);
                    // Exceptions thrown outside the per-server handler, for example while getting
                    // the servers, end up here.
                    result = TemplatesWorkResult.ExceptionThrown;
                }
                return result;
            }
        }

        /// <summary>
        /// Does nothing when either argument is null. When the configuration is valid, it writes
        /// one hosting description, then the on-premises directory attributes if any, then the
        /// mailbox usage. When the configuration is invalid, only a warning is written.
        /// </summary>
        internal static void ReportUserMailboxConfiguration(this EWSUser ewsUser, AuditedBlock auditedBlock)
        {
            if (ewsUser == null || auditedBlock == null) return;

            ADUser user = ewsUser.DirectoryUser;
            if (ewsUser.IsValidConfiguration())
            {
                // Order matters inside this branch. A remote user is checked before any version.
                // Versions are tested from highest to lowest, so a 2013 or higher user never falls
                // into the 2010 text. The 2007-or-better test only catches users that matched no
                // specific version.
                if (ewsUser.IsOnPremisesOnly)
                {
                    if (ewsUser.IsRemoteUser)
                    {
                        auditedBlock.WriteLine("The user's mailbox is hosted on a remote (Cloud) platform");
                        SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection,
                            "The user's mailbox is hosted on a remote (Cloud) platform.");
                    }
                    else if (user.IsExchangeServer2013OrHigher)
                    {
                        bool foundServerNameAndVersion = false;
                        try
                        {
                            // The detailed description is used only when home server information
                            // comes back. A null result or an exception, logged as a warning,
                            // falls back to the generic 2013-or-higher message.
                            string homeServer = user.GetHomeServer(out ExchangeServer homeServerInfo);
                            if (homeServerInfo != null)
                            {
                                string description = homeServerInfo.GetDescription();
                                auditedBlock.WriteLine("The user's mailbox is hosted on {0} '{1}'", description, homeServer);
                                SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection,
                                    "The user's mailbox is hosted on " + description + ".");
                                SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToAllWithIndent,
                                    "The user's home server is: " + homeServer);
                                foundServerNameAndVersion = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            ApplicationLog.WriteFrameworkException(ex, auditedBlock.Operation, ExceptionLogLevel.As_Warning);
                        }
                        if (!foundServerNameAndVersion)
                        {
                            auditedBlock.WriteLine("The user's mailbox is hosted on Exchange Server 2013 or higher (unable to determine precise version)");
                            SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection,
                                "The user's mailbox is hosted on Exchange Server 2013 or higher.");
                        }
                    }
                    else if (user.IsExchangeServer2010)
                    {
                        auditedBlock.WriteLine("The user's mailbox is hosted on Exchange Server 2010");
                        SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection,
                            "The user's mailbox is hosted on Exchange Server 2010.");
                    }
                    else if (user.IsExchangeServer2007)
                    {
                        auditedBlock.WriteLine("The user's mailbox is hosted on Exchange Server 2007");
                        SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection,
                            "The user's mailbox is hosted on Exchange Server 2007.");
                    }
                    else if (user.IsExchangeServer2007OrBetter)
                    {
                        auditedBlock.WriteLine("The user's mailbox is hosted on Exchange Server 2007 or higher (the specific version is not known)");
                        SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection,
                            "The user's mailbox is hosted on Exchange Server 2007 or higher (the specific version is not known).");
                    }
                    else if (user.IsMailboxEnabled)
                    {
                        auditedBlock.WriteLine("The user's mailbox is hosted on Exchange Server 2003 or earlier");
                        SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection,
                            "The user's mailbox is hosted on Exchange Server 2003 or earlier.");
                    }
                    else
                    {
                        // A user who is not mailbox-enabled gets an audit line only; nothing is
                        // added to the deployment log.
                        auditedBlock.WriteLine("User '{0}' ({1}) is not mailbox-enabled", user.DisplayOrCommonName, user.DistinguishedName);
                    }
                }
                else if (ewsUser.IsOffice365Only)
                {
                    auditedBlock.WriteLine("The user's mailbox is hosted on Office 365");
                    SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection,
                        "The user's mailbox is hosted on Office 365.");
                }
                else if (ewsUser.IsOffPremisesOnly)
                {
                    auditedBlock.WriteLine("The user's mailbox is hosted off-premises");
                    SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection,
                        "The user's mailbox is hosted on an off-premises Exchange Server.");
                }
                else if (ewsUser.HasOnPremises && ewsUser.HasOffice365)
                {
                    // In this mixed setup, a user hosted off-premises is reported with its target
                    // address before any version check. An on-premises 2013 or higher user is
                    // reported as on-premises, and anything else is left ambiguous.
                    if (user.IsHostedOffPremises)
                    {
                        // It's not clear what prefix (if any) is used for TargetAddress.
                        string saneTargetAddress = user.TargetAddress;
                        // A value that starts with "smtp:", in any case, loses its first five
                        // characters, which is the length of that prefix. Any other value is shown
                        // as it is.
                        if (saneTargetAddress.StartsWith("smtp:", StringComparison.OrdinalIgnoreCase))
                        {
                            saneTargetAddress = saneTargetAddress.Substring(5);
                        }
                        auditedBlock.WriteLine("The user's mailbox is hosted on Office 365 (target address: {0})", saneTargetAddress);
                        SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection,
                            "The user's mailbox is hosted on Office 365.");
                        SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToAllWithIndent,
                            "The target email is: " + saneTargetAddress);
                    }
                    else if (user.IsExchangeServer2013OrHigher)
                    {
                        auditedBlock.WriteLine("The user's mailbox is hosted on-premises");
                        SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection,
                            "The user's mailbox is hosted on an On-Premises Exchange Server.");
                    }
                    else
                    {
                        auditedBlock.WriteLine("The user's mailbox is hosted on either an on-premises server or on Office 365");
                        SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection,
                            "The user's mailbox is hosted on either an On-Premises Exchange Server or Office 365.");
                    }
                }
                else if (ewsUser.HasOnPremises && ewsUser.HasHosted)
                {
                    // Same decision as the Office 365 mixed branch above, but worded for an
                    // off-premises Exchange host.
                    if (user.IsHostedOffPremises)
                    {
                        // It's not clear what prefix (if any) is used for TargetAddress.
                        string saneTargetAddress = user.TargetAddress;
                        if (saneTargetAddress.StartsWith("smtp:", StringComparison.OrdinalIgnoreCase))
                        {
                            saneTargetAddress = saneTargetAddress.Substring(5);
                        }
                        auditedBlock.WriteLine("The user's mailbox is hosted off-premises (target address: {0})", saneTargetAddress);
                        SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection,
                            "The user's mailbox is hosted on an Off-Premises Exchange Server.");
                        SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToAllWithIndent,
                            "The target email is: " + saneTargetAddress);
                    }
                    else if (user.IsExchangeServer2013OrHigher)
                    {
                        auditedBlock.WriteLine("The user's mailbox is hosted on-premises");
                        SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection,
                            "The user's mailbox is hosted on an On-Premises Exchange Server.");
                    }
                    else
                    {
                        auditedBlock.WriteLine("The user's mailbox is hosted on either on an on-premises server or an off-premises server");
                        SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection,
                            "The user's mailbox is hosted on either an On-Premises Exchange Server or an Off-Premises Exchange Server.");
                    }
                }

                // Runs whenever on-premises is part of the setup, whichever description branch ran
                // above.
                if (ewsUser.HasOnPremises)
                {
                    auditedBlock.ReportUserSetting("mail", user.Mail);
                    auditedBlock.ReportUserSetting("mail nickname", user.MailNickname);
                    auditedBlock.ReportUserSetting("mailbox-enabled", user.IsMailboxEnabled);
                    auditedBlock.ReportUserSetting("home server", user.ExchangeHomeServerName);
                    auditedBlock.ReportUserSetting("home database", user.ExchangeHomeMDB);
                    auditedBlock.ReportUserSetting("Exchange Server 2007+", user.IsExchangeServer2007OrBetter);
                    auditedBlock.ReportUserSetting("Exchange Server 2010+", user.IsExchangeServer2010OrBetter);
                    auditedBlock.ReportUserSetting("Exchange Server 2013+", user.IsExchangeServer2013OrHigher);
                    if (user.IsHostedOffPremises)
                    {
                        auditedBlock.ReportUserSetting("target address", user.TargetAddress);
                    }
                }
                // Usage is recomputed here and reported to the audit block only.
                EmailAddressUsage usage = user.GetEmailAddressUsage();
                if (usage == EmailAddressUsage.Individual)
                {
                    auditedBlock.WriteLine("The user has an individual mailbox");
                }
                else if (usage == EmailAddressUsage.Shared)
                {
                    auditedBlock.WriteLine("The user has a shared mailbox");
                }
                else
                {
                    auditedBlock.WriteLine("NOTE: It is not known if the user has an individual or shared mailbox");
                }
            }
            else
            {
                auditedBlock.WriteLine("WARNING: The user does not have a valid EWS configuration; deployment to OWA will fail");
                SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection,
                    "WARNING: The user does not have a valid EWS configuration; deployment to OWA will fail.");
            }
        }

        /// <summary>
        /// Before installing, the template's HTML is processed with image size attributes added, no
        /// image folder and no embedded images. The result replaces the template's HTML, so the
        /// caller's object is changed. The full overload is then called with no data, no lookup and
        /// neither fallback flag set.
        /// </summary>
        public static Boolean InstallSignatureToOWA(this EWSUser ewsUser, Template signature,
            TemplateInstallFlags flags, ApplicationSettings signSettings)
        {
            var processed = SignRuntime.ProcessHtmlForInstall(signature.Name, signature.HTML,
                folder: null, imagesToEmbed: null, ProcessHtmlForInstallOptions.InsertImageSizeAttributes);

            signature.SetHtmlContent(processed.Html);

            return ewsUser.InstallSignatureToOWA(signature, flags,
                signSettings, dataToUse: null, signatureLookup: null, hasFallenBackToMailLocator: false,
                hasFallenBackToDirectXml: false);
        }

        /// <summary>
        /// Precedence runs as follows: a shared mailbox first, then no mailbox access, then a user
        /// who is not mailbox-enabled, who gets EWS. A mailbox-enabled user gets EWS only when
        /// off-premises only or on Exchange 2010 or better. Anything else keeps NoAvailableMethod,
        /// for example an on-premises mailbox on 2007.
        /// </summary>
        internal static OWADeploymentMethod DetermineOWADeploymentMethod(this EWSUser ewsUser)
        {
            OWADeploymentMethod method = OWADeploymentMethod.NoAvailableMethod;

            ADUser user = ewsUser.DirectoryUser;
            if (user.GetEmailAddressUsage() == EmailAddressUsage.Shared)
            {
                method = OWADeploymentMethod.NotSupportedSharedMailbox;
            }
            else if (ewsUser.NoMailboxAccess)
            {
                method = OWADeploymentMethod.NotSupportedNoMailboxAccess;
            }
            else if (ewsUser.IsMailboxEnabled == false)
            {
                method = OWADeploymentMethod.EWS;
            }
            else
            {
                if (ewsUser.IsOffPremisesOnly)
                {
                    method = OWADeploymentMethod.EWS;
                }
                else if (ewsUser.DirectoryUser.IsExchangeServer2010OrBetter)
                {
                    method = OWADeploymentMethod.EWS;
                }
            }
            return method;
        }

        /// <summary>
        /// A null user, or any exception while the method is chosen or checked, gives false rather
        /// than an error.
        /// </summary>
        public static Boolean IsOWAInstallSupported(this EWSUser user)
        {
            Boolean result = false;
            if (user != null)
            {
                try
                {
                    result = DetermineOWADeploymentMethod(user).IsOWAInstallSupported();
                }
                catch
                {
                    result = false;
                }
            }
            return result;
        }
    }
}
