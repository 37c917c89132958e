/*
 * Applies deployment choices to the Outlook settings: the default new and reply/forward signatures
 * of each chosen account, the default stationery, and removal of the First-Run marker that makes
 * Outlook apply the signatures. GetProfiles picks every profile, or the default profile with the
 * sole profile as a fallback. GetAccounts narrows these to every account or to the accounts of one
 * e-mail address. Update decides each account's new signature name. An account is written and a
 * deployment log line recorded only when a name actually changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Evtalor.EmailSignatureManager.Shared;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Models;
using Evtalor.EmailSignatureManager.Shared.Operations;
using Evtalor.RuntimeSupport;

namespace Evtalor.Outlook
{
    public static partial class OutlookSettingsExtensions
    {
        /// <summary>
        /// Sets, clears or verifies the default new and reply/forward signatures of the accounts the settings select: the
        /// default profile or all profiles, the accounts of the e-mail address or all accounts. Set writes the name given;
        /// Clear removes it; Verify (and Set, Leave when <paramref name="clearMissingSignatures"/> holds) clears a default
        /// whose signature file is no longer in the signatures folder.
        /// </summary>
        internal static void UpdateOutlookSignatureSettings(this OutlookSettings outlookSettings, OutlookProfileCollection profiles, ApplicationSettings signSettings,
            DirectoryInfo signaturesFolder, string emailAddress, bool clearMissingSignatures, UpdateOutlookSettingsOption newSignatureOption, string newSignature,
            UpdateOutlookSettingsOption replyForwardSignatureOption, string replyForwardSignature)
        {
            using (var block = new AuditedBlock(new SignSharedOperation("OutlookSettingsExtensions.UpdateOutlookSignatureSettings"), false, false, false))
            {
                // The accounts are produced lazily, so the profiles and their accounts are read
                // while this loop runs.
                foreach (OutlookAccount account in GetAccounts(outlookSettings, profiles, signSettings.SetDefaultSignaturesOnAllProfiles, signSettings.SetDefaultSignaturesOnAllAccounts, emailAddress))
                {
                    // Accounts whose default signatures cannot be configured are skipped and get
                    // no audit line.
                    if (!account.AreDefaultSignaturesConfigurable)
                        continue;

                    // Writing and logging happen only when Update returns a name different from
                    // the current one. An empty result is logged as "<None>".
                    string current = Update(account.NewSignature, signaturesFolder, clearMissingSignatures, newSignatureOption, newSignature);
                    if (current != account.NewSignature)
                    {
                        account.NewSignature = current;
                        SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToLogFile | LogLineFlags.WriteToDatabase | LogLineFlags.Indent,
                            "New messages signature for account '{0}': {1}.", account.Name, string.IsNullOrEmpty(current) ? "<None>" : current);
                    }

                    current = Update(account.ReplySignature, signaturesFolder, clearMissingSignatures, replyForwardSignatureOption, replyForwardSignature);
                    if (current != account.ReplySignature)
                    {
                        account.ReplySignature = current;
                        SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToLogFile | LogLineFlags.WriteToDatabase | LogLineFlags.Indent,
                            "Replies/forwards signature for account '{0}': {1}.", account.Name, string.IsNullOrEmpty(current) ? "<None>" : current);
                    }

                    // The audit line is written for every configurable account, whether or not
                    // anything changed.
                    block.WriteLine("Account '{0}': new '{1}', reply/forward '{2}'", account.Name, account.NewSignature, account.ReplySignature);
                }
            }
        }

        /// <summary>
        /// Sets the default stationery (the Outlook "NewTheme") from the deployment data: cleared, left, or the
        /// stationery template of the chosen id when its file is in the stationery folder.
        /// </summary>
        internal static void UpdateOutlookStationerySettings(this OutlookSettings outlookSettings, DeploymentData deploymentData, DirectoryInfo stationeryFolder)
        {
            // Nothing happens when no Outlook version is known or the deployment leaves the
            // stationery alone.
            if (outlookSettings.Version == null || deploymentData.DoNotChangeDefaultStationery)
                return;

            // This is the same Common\MailSettings key that OutlookSettings uses for fonts, built
            // here from the public Version.
            string keyName = $@"Software\Microsoft\Office\{outlookSettings.Version.Major}.0\Common\MailSettings";

            // Clearing takes precedence over any chosen stationery id.
            if (deploymentData.ClearDefaultStationery)
            {
                OutlookHelpers.DeleteRegistrySetting(keyName, "NewTheme");
                SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToLogFile | LogLineFlags.WriteToDatabase | LogLineFlags.Indent, "Default stationery: <None>.");
                return;
            }

            // The first stationery template with the chosen id is used. It is written only when
            // "<name>.htm" exists in the stationery folder; otherwise NewTheme is left as it was
            // and nothing is logged.
            Template stationery = deploymentData.Templates?.Cast<Template>().FirstOrDefault(t => t.Type == TemplateType.Stationery && t.Id == deploymentData.DefaultStationery);
            if (stationery != null && File.Exists(Path.Combine(stationeryFolder.FullName, stationery.Name + ".htm")))
            {
                OutlookHelpers.SetRegistrySetting(keyName, "NewTheme", stationery.Name);
                SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToLogFile | LogLineFlags.WriteToDatabase | LogLineFlags.Indent, "Default stationery: {0}.", stationery.Name);
            }
        }

        /// <summary>
        /// Makes Outlook apply the default signatures at its next start: the profile's "First-Run" marker is removed from
        /// the default profile, or from every profile.
        /// </summary>
        internal static void ActivateSignatures(this OutlookSettings outlookSettings, bool allProfiles, OutlookProfileCollection profiles)
        {
            foreach (OutlookProfile profile in GetProfiles(outlookSettings, profiles, allProfiles))
            {
                // Deleting First-Run from each selected profile's key makes Outlook treat the
                // profile as new at its next start.
                OutlookHelpers.DeleteRegistrySetting(profile.GetPath9375CFF0413111d3B88A00104B2A6676(), "First-Run");
            }
        }

        private static string Update(string current, DirectoryInfo signaturesFolder, bool clearMissingSignatures, UpdateOutlookSettingsOption option, string name)
        {
            // Set returns the given name as it is, even when blank, and Clear returns an empty
            // name. Neither option checks any file.
            switch (option)
            {
                case UpdateOutlookSettingsOption.Set:
                    return name;
                case UpdateOutlookSettingsOption.Clear:
                    return string.Empty;
            }

            // A name counts as missing only when it is non-empty and neither "<name>.htm" nor
            // "<name>.txt" is in the folder. For example, with only "Sales.txt" present, "Sales"
            // is kept.
            bool missing = !string.IsNullOrEmpty(current) && !File.Exists(Path.Combine(signaturesFolder.FullName, current + ".htm"))
                && !File.Exists(Path.Combine(signaturesFolder.FullName, current + ".txt"));

            // Verify always clears a missing name. Other options clear it only when
            // clearMissingSignatures holds, and otherwise keep the current name.
            return ((option == UpdateOutlookSettingsOption.Verify || clearMissingSignatures) && missing) ? string.Empty : current;
        }

        private static IEnumerable<OutlookProfile> GetProfiles(OutlookSettings outlookSettings, OutlookProfileCollection profiles, bool allProfiles)
        {
            if (allProfiles)
                return profiles;

            // With no version, or no DefaultProfile value, or a name that matches no profile, the
            // collection's sole profile is used instead.
            string defaultName = outlookSettings.Version == null ? null
                : OutlookHelpers.GetRegistrySetting($@"Software\Microsoft\Office\{outlookSettings.Version.Major}.0\Outlook", "DefaultProfile", true);
            OutlookProfile profile = (string.IsNullOrWhiteSpace(defaultName) ? null : profiles.FindByName(defaultName)) ?? profiles.SoleProfile;

            // When no profile is found, the sequence is empty and nothing is updated.
            return profile == null ? Enumerable.Empty<OutlookProfile>() : new[] { profile };
        }

        private static IEnumerable<OutlookAccount> GetAccounts(OutlookSettings outlookSettings, OutlookProfileCollection profiles, bool allProfiles, bool allAccounts, string emailAddress)
        {
            foreach (OutlookProfile profile in GetProfiles(outlookSettings, profiles, allProfiles))
            {
                // A profile whose accounts cannot be read (a null collection) is skipped.
                OutlookAccountCollection accounts = profile.GetAccounts();
                if (accounts == null)
                    continue;

                foreach (OutlookAccount account in accounts)
                {
                    // Unless all accounts are selected, the account's address must equal the given
                    // address, ignoring case.
                    if (allAccounts || string.Equals(account.GetEmailAddress(), emailAddress, StringComparison.OrdinalIgnoreCase))
                        yield return account;
                }
            }
        }
    }
}
