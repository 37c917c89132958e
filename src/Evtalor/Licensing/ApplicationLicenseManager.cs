using System;
using System.Diagnostics;
using System.Text;
using Microsoft.Win32;
using SmartAssembly.Attributes;
using Evtalor.Cryptography;
using Evtalor.Licensing.Enumerations;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.Enumerations;

using Evtalor.Licensing.Operations;

namespace Evtalor.Licensing
{
    // ----------------------------------------------------------------------------------------------------------------
    /// <summary>
    /// Application licence manager
    /// </summary>
    [DoNotObfuscate]
    public static class ApplicationLicenseManager
    {
        #region Constants

        /// <summary>
        /// The {0} slot takes the application's uninstall sub-key name, so evaluation details sit
        /// under that product's Uninstall entry.
        /// </summary>
        const string UNINSTALL_KEY_NAME = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\{0}";

        #endregion // Constants


        #region Fields

        /// <summary>
        /// Remains null until Initialise is called; every public entry point that loads licences
        /// throws while it is null.
        /// </summary>
        static ILicensedApplication sApplication = null;
        static License sCurrentLicense = null;
        /// <summary>
        /// Status starts as Unlicensed and is reset to it whenever the current licence is released.
        /// </summary>
        static LicenceStatus sLicenseStatus = LicenceStatus.Unlicensed;

        #endregion // Fields


        #region Static Methods

        public static void Initialise(ILicensedApplication application)
        {
            // Passing null here leaves the manager uninitialised, so later load calls will throw.
            sApplication = application;
        }


        /// <summary>
        /// Load the current license, if one is available
        /// </summary>
        public static void ObtainLicenseAndActivation()
        {
            // With no arguments the licence is always reloaded, and no evaluation licence is
            // issued.
            ObtainLicenseAndActivation(true, false, null, null, false);
        }


        /// <summary>
        /// Load the current license, if one is available
        /// </summary>
        /// <param name="forceReload">True to force a reload of the licence</param>
        public static void ObtainLicenseAndActivation(bool forceReload)
        {
            // Without forceReload the cached licence is kept whenever one is already loaded.
            ObtainLicenseAndActivation(forceReload, false, null, null, false);
        }


        /// <summary>
        /// Load the current license, if one is available
        /// </summary>
        /// <param name="forceReload">True to force a reload of the licence</param>
        /// <param name="issueEvaluation">True to issue an evaluation licence if no valid licence is found</param>
        /// <param name="customLicenceStore">A custom store from which to load the licence (can be null)</param>
        public static void ObtainLicenseAndActivation(bool forceReload, bool issueEvaluation, object customLicenceStore)
        {
            ObtainLicenseAndActivation(forceReload, issueEvaluation, customLicenceStore, null, false);
        }

        
        /// <summary>
        /// Load the current license, if one is available
        /// </summary>
        /// <param name="forceReload">True to force a reload of the licence</param>
        /// <param name="issueEvaluation">True to issue an evaluation licence if no valid licence is found</param>
        /// <param name="customLicenceStore">A custom store from which to load the licence (can be null)</param>
        /// <param name="evaluationLicenseBasis">A license from which to take the issue basis</param>
        /// <param name="forceIssueEvaluationLicense">True to force the issue of a new evaluation license</param>
        static void ObtainLicenseAndActivation(bool forceReload, bool issueEvaluation, object customLicenceStore,
                                               License evaluationLicenseBasis, bool forceIssueEvaluationLicense)
        {
            // Verify that we have been initialised
            //      -----------------------------------
            if (IsInitialised == false)
                throw new InvalidOperationException("The license manager has not been initialised");

            // Do not proceed if we are a beta release
            //      ---------------------------------------
            if (sApplication.IsBetaRelease)
            {
                // Beta releases skip licensing entirely; ValidLicense still reports true for
                // BetaRelease status.
                sCurrentLicense = null;
                sLicenseStatus = LicenceStatus.BetaRelease;
                return;
            }

            // See if we can satisfy the request from our cache
            //      --------------------------------------------
            if (forceIssueEvaluationLicense)
            {
                // Forcing a new evaluation licence implies both a reload and permission to issue,
                // whatever the caller passed.
                forceReload = true;
                issueEvaluation = true;
            }

            // A cached licence is reused unless a reload is forced; a null cache always triggers a
            // load.
            if ((sCurrentLicense == null) || forceReload)
            {
                // Any exception inside the block is logged, not rethrown, so callers must read
                // LicenseStatus to learn the outcome.
                using (var block = new AuditedBlock(new LicensingOperation("ApplicationLicenseManager.ObtainLicenseAndActivation")))
                {
                    try
                    {
                        // Release our existing license
                        ReleaseCurrentLicenseAndActivation();
                       
                        if (forceIssueEvaluationLicense == false)
                        {
                            // Fire the fetch event
                            var ph = new CustomLicenseFetchEventArgs(sApplication, customLicenceStore);
                            // The handler args are reset before raising, so a handler must set
                            // WasHandled to claim the fetch.
                            OnCustomLicenseFetch(ph);

                            // When no host handler takes the fetch, the registry is the fallback
                            // source.
                            if (ph.WasHandled == false)
                            {
                                // Nobody's doing anything about it; just load the license from the registry
                                block.WriteLine("No licence fetched from the custom store; de-serialising current licence from registry...");
                                // A null result here falls through to the evaluation-issue branch
                                // below.
                                sCurrentLicense = License.DeserialiseFromRegistry(sApplication);
                            }
                            else
                            {
                                // The event was handled; but did they return us a valid license?
                                if (ph.License != null)
                                {
                                    block.WriteLine("Using licence fetched from the custom store");
                                    // A licence from the custom store is used as given; validity
                                    // and product are checked in the next step.
                                    sCurrentLicense = ph.License;
                                }
                                else
                                {
                                    // No, because no license was in the store; are we authorised to issue an
                                    // evaluation license?
                                    if (issueEvaluation)
                                        block.WriteLine("No licence returned from custom store; issue evaluation licence...");
                                    else
                                        throw new InvalidOperationException("No license was returned from the custom store");
                                }
                            }
                        }

                        // Only a valid licence for this exact product reaches the pending, expiry
                        // and version checks.
                        if ((sCurrentLicense != null) && (sCurrentLicense.ValidLicense == TripleState.True) &&
                            (sCurrentLicense.LicensedProduct == sApplication.Product))
                        {
                            block.WriteLine("Licence '{0}' (issued {1}) was loaded from {2}",
                                            sCurrentLicense.LicenseKey, sCurrentLicense.Issued.FormatInEnglish(),
                                            sCurrentLicense.DeserialisationSource.ToEnglishName());

                            // Pending is checked before expiry, so a licence that is both pending
                            // and expired reports PendingLicence.
                            if (sCurrentLicense.IsPending)
                            {
                                block.WriteLine("ERROR: Licence is pending");
                                sLicenseStatus = LicenceStatus.PendingLicence;
                            }
                            else if (sCurrentLicense.HasExpired)
                            {
                                block.WriteLine("ERROR: Licence has expired");
                                sLicenseStatus = LicenceStatus.ExpiredLicence;
                            }
                            else if (sCurrentLicense.IsValidForProductLicenseVersion(sApplication.ProductLicenceVersion))
                            {
                                block.WriteLine("Licence is valid");
                                sLicenseStatus = LicenceStatus.ValidLicence;
                            }
                            else
                            {
                                block.WriteLine("ERROR: Licence is not valid for this product version");
                                sLicenseStatus = LicenceStatus.InvalidVersion;
                            }
                        }
                        else
                        {
                            if (sCurrentLicense == null)
                            {
                                if (issueEvaluation)
                                {
                                    // Failed to load the license; self-issue an evaluation license
                                    block.WriteLine("INFO: Failed to load licence; issuing evaluation licence...");
                                    // The basis licence, when given, supplies the issue basis for
                                    // the new evaluation licence.
                                    License evaluationLicense = License.GenerateEvaluationLicense(sApplication,
                                                                                                  evaluationLicenseBasis);

                                    // This check may shorten ValidTo to a previously recorded
                                    // expiry; the licence is then kept but reported expired.
                                    if (CanIssueEvaluationLicence(evaluationLicense))
                                    {
                                        // Storing goes through SetCurrentLicense, which reloads
                                        // and sets the status itself.
                                        SetCurrentLicense(evaluationLicense, false, customLicenceStore);
                                        // Details are recorded only after a successful issue, so a
                                        // later issue can be capped to this expiry.
                                        StoreEvaluationLicenceDetails(evaluationLicense);
                                    }
                                    else
                                    {
                                        // The capped licence is held so callers can show it, but
                                        // it is never stored.
                                        sCurrentLicense = evaluationLicense;
                                        sLicenseStatus = LicenceStatus.ExpiredLicence;
                                    }
                                }
                                else
                                    block.WriteLine("INFO: Failed to load licence and not permitted to issue evaluation licence");
                            }
                            else
                            {
                                // A licence that failed validation is reported before any product
                                // comparison.
                                if (sCurrentLicense.ValidLicense != TripleState.True)
                                {
                                    block.WriteLine("ERROR: Licence is not valid; source = {0}",
                                                    sCurrentLicense.DeserialisationSource.ToEnglishName());
                                    sLicenseStatus = LicenceStatus.InvalidLicence;
                                }
                                else
                                {
                                    // The product licensed is not the product for this application
                                    string us = sApplication.Product.ToEnglishName();
                                    string them = sCurrentLicense.LicensedProduct.ToEnglishName();
                                    block.WriteLine("ERROR: Product mismatch; this product = {0}, licence = {1}", us, them);
                                    sLicenseStatus = LicenceStatus.InvalidLicence;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Failures are logged and swallowed; the status stays at whatever was set
                        // before the exception.
                        ApplicationLog.WriteFrameworkException(e);
                    }

                    // The status is recorded even when an exception was caught above.
                    block.SetMethodResult("Licence status = {0}", sLicenseStatus.ToEnglishName());
                }
            }
        }


        /// <summary>
        /// Upgrade an old-version license to a new one
        /// </summary>
        public static void UpgradeOldLicenseToEvaluationLicense()
        {
            // With no basis, the current licence is used as the basis.
            UpgradeOldLicenseToEvaluationLicense(null);
        }


        /// <summary>
        /// Upgrade an old-version license to a new one
        /// </summary>
        /// <param name="basisLicense">The license to base the new license on</param>
        public static void UpgradeOldLicenseToEvaluationLicense(License basisLicense)
        {
            UpgradeOldLicenseToEvaluationLicense(basisLicense, null);
        }


        /// <summary>
        /// Upgrade an old-version license to a new one
        /// </summary>
        public static void UpgradeOldLicenseToEvaluationLicense(License basisLicence, object customLicenceStore)
        {
            // Verify that we have an application
            //      ------------------------------
            if (IsInitialised == false)
                throw new InvalidOperationException("The licence manager has not been initialised");

            // Do not proceed if we are a beta release
            //      ---------------------------------------
            if (sApplication.IsBetaRelease)
            {
                // Beta releases are never upgraded; the same early exit as when loading.
                sCurrentLicense = null;
                sLicenseStatus = LicenceStatus.BetaRelease;
                return;
            }

            using (var block = new AuditedBlock(new LicensingOperation("ApplicationLicenseManager.UpgradeOldLicenseToEvaluationLicense")))
            {
                try
                {
                    // Use the existing license as the basis for the new license
                    //      ---------------------------------------------------
                    if (basisLicence == null)
                        basisLicence = sCurrentLicense;

                    // Purge the existing license
                    //      ------------------------
                    if (sCurrentLicense != null)
                    {
                        ApplicationLog.WriteLine(ReportLogLevel.Warning, true,
                                                 "The current licence is for this product is out-of-date (it is at v{0}); it is being upgraded to a new evaluation version for this version (v{1})",
                                                 sCurrentLicense.ProductLicenseVersion,
                                                 sApplication.ProductLicenceVersion);

                        // The stored copy is deleted from wherever it was loaded, so the reload
                        // below does not find it again.
                        if (sCurrentLicense.DeserialisationSource == DeserialisationSources.RegistryCurrentUser)
                        {
                            block.WriteLine("Deleting the current licence from HKEY_CURRENT_USER...");
                            License.DeleteFromRegistry(sApplication, StorageLocation.RegistryCurrentUser);
                        }
                        else if (sCurrentLicense.DeserialisationSource == DeserialisationSources.RegistryLocalMachine)
                        {
                            block.WriteLine("Deleting the current licence from HKEY_LOCAL_MACHINE...");
                            License.DeleteFromRegistry(sApplication, StorageLocation.RegistryLocalMachine);
                        }
                        else if (customLicenceStore != null)
                        {
                            block.WriteLine("Deleting the current licence from the custom store...");

                            // Fire the delete emvent
                            var ea = new CustomLicenseDeleteEventArgs(sApplication, sCurrentLicense, customLicenceStore);
                            // If the host does not both handle and confirm the delete, the upgrade
                            // stops rather than issue a second licence alongside the old one.
                            OnCustomLicenseDelete(ea);

                            if ((ea.WasHandled == false) || (ea.WasDeleted == false))
                                throw new InvalidOperationException(
                                    "Failed to delete the current license from the custom store; the new evaluation license cannot be issued");
                        }

                        // A licence from any other source with no custom store is dropped from
                        // memory only.
                        sCurrentLicense = null;
                    }
                    sLicenseStatus = LicenceStatus.Unlicensed;

                    // Attempt to issue a new license
                    //      ------------------------
                    block.WriteLine("Issuing new evaluation licence...");
                    // Forcing the issue skips the fetch step, so a fresh evaluation licence is
                    // always generated.
                    ObtainLicenseAndActivation(true, true, customLicenceStore, basisLicence, true);
                }
                catch (Exception e)
                {
                    // Errors, including a failed custom delete, are logged and leave the status as
                    // Unlicensed.
                    ApplicationLog.WriteFrameworkException(e);
                }
            }
        }


        /// <summary>
        /// Set the current license
        /// </summary>
        /// <param name="licence">The license</param>
        /// <returns>True if the license was valid and was deserialised ok</returns>
        public static bool SetCurrentLicense(License licence)
        {
            return SetCurrentLicense(licence, false, null);
        }


        /// <summary>
        /// Set the current license
        /// </summary>
        /// <param name="licence">The license</param>
        /// <param name="isReissued">True if this is a license reissue</param>
        /// <returns>True if the license was valid and was deserialised ok</returns>
        public static bool SetCurrentLicense(License licence, bool isReissued)
        {
            return SetCurrentLicense(licence, isReissued, null);
        }


        /// <summary>
        /// Set the current license
        /// </summary>
        /// <param name="licence">The license</param>
        /// <param name="isReissued">True if this is a license reissue</param>
        /// <param name="customLicenceStore">Custom licence store</param>
        /// <returns>True if the license was valid and was deserialised ok</returns>
        public static bool SetCurrentLicense(License licence, bool isReissued, object customLicenceStore)
        {
            var isValid = false;

            using (var block = new AuditedBlock(new LicensingOperation("ApplicationLicenseManager.SetCurrentLicense")))
            {
                // A null, invalid or foreign-product licence is rejected without touching the
                // stored licence.
                if ((licence != null) && (licence.ValidLicense == TripleState.True) &&
                    (licence.LicensedProduct == sApplication.Product))
                {
                    try
                    {
                        // Check that the license version of the license is supported
                        //      -----------------------------------------------------
                        if (licence.LicenseSchemaVersion > License.CurrentSchemaVersion)
                            throw new InvalidOperationException(string.Format(
                                "The schema of the licence ({0}) is not compatible with the schema of this application ({1})",
                                licence.LicenseSchemaVersion, License.CurrentSchemaVersion));

                        // Regenerate and verify the license key
                        //      -------------------------------
                        string originalKey = licence.LicenseKey;

                        // Regenerating the key from the licence contents proves the supplied key
                        // matches them; any change to the data changes the key.
                        licence.GenerateLicenseKeys();
                        string newKey = licence.LicenseKey;

                        // The comparison is case-sensitive, so a key differing only in letter case
                        // fails.
                        if (string.Compare(originalKey, newKey, false) != 0)
                            throw new InvalidOperationException(string.Format(
                                "License key validation failed"));

                        // Migitage this condition which can be triggered by acquiring an evaluation license from a 
                        // web-service which does not generate the license key
                        //          ---------------------------------------
                        string oldLicense = null;

                        // The previous licence is kept as text only when it was valid, so it can
                        // be restored if the new one does not validate.
                        if (ValidLicense && (sCurrentLicense != null))
                            oldLicense = sCurrentLicense.SerialiseToString(false, false, false);

                        // The new licence is stored before reloading, because the reload reads
                        // from the store rather than from this object.
                        StoreLicence(licence, isReissued, customLicenceStore, block);
                        ObtainLicenseAndActivation(true, false, customLicenceStore);
                        // The result reflects the status after the reload, not just the checks
                        // above.
                        isValid = ValidLicense;

                        // A new licence that fails after storing is replaced by the previous valid
                        // one, so the user is not left unlicensed.
                        if ((isValid == false) && string.IsNullOrWhiteSpace(oldLicense) == false)
                        {
                            StoreLicence(License.DeserialiseFromString(oldLicense, TripleState.NotSet), false,
                                         customLicenceStore, block);
                            ObtainLicenseAndActivation(true, false, customLicenceStore);
                        }
                    }
                    catch (Exception e)
                    {
                        ApplicationLog.WriteFrameworkException(e);
                    }
                }
                else
                {
                    if (licence == null)
                        block.WriteLine("WARNING: Supplied with null licence object");
                    else if (licence.ValidLicense != TripleState.True)
                        block.WriteLine("ERROR: Supplied licence object is not valid");
                    else
                        block.WriteLine("ERROR: Supplied licence is not for the current product");
                }
                block.SetReturnValue(isValid);
            }
            return isValid;
        }


        /// <summary>
        /// Raises the store event first; only when no handler takes it is the licence written to
        /// the registry.
        /// </summary>
        static void StoreLicence(License licence, bool isReissued, object customLicenceStore, AuditedBlock auditedBlock)
        {
            var ea = new CustomLicenseStoreEventArgs(sApplication, licence, isReissued, customLicenceStore);
            // Handler args are reset, so a handler must set both WasHandled and WasStored for
            // success.
            OnCustomLicenseStore(ea);

            if (ea.WasHandled == false)
            {
                auditedBlock?.WriteLine("Serialising new licence to the registry");
                licence.SerialiseToRegistry(sApplication, isReissued);
            }
            else
            {
                // A handled but unstored result throws, which the callers log and swallow.
                if (ea.WasStored)
                    auditedBlock?.WriteLine("The new licence was successfully stored to a custom location");
                else
                    throw new InvalidOperationException(
                        "Failed to store the new licence to a custom location");
            }
        }

        #endregion // Static Methods


        #region Helper Methods

        // ----------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Release the current license and activation
        /// </summary>
        //
        // ----------------------------------------------------------------------------------------------------------------
        public static void ReleaseCurrentLicenseAndActivation()
        {
            // Clearing the cache forces the next load to fetch afresh.
            sCurrentLicense = null;
            sLicenseStatus = LicenceStatus.Unlicensed;
        }


        /// <summary>
        /// Determine whether the evaluation license can be issued based on a check of the registry
        /// </summary>
        /// <param name="licence">The licence</param>
        /// <returns>True to allow the issue; false if the registry constraint on the issue date is broken</returns>
        /// <remarks>
        /// This makes sure that the license we have is not greater than the uninstall date.  If it is it is modified
        /// so that it falls back onto the uninstall date.
        /// </remarks>
        static bool CanIssueEvaluationLicence(License licence)
        {
            // Issue is allowed by default; any missing setting, missing value or read error leaves
            // it allowed.
            bool canIssue = true;

            // Only single-product evaluation licenses
            //      ---------------------------------
            if ((licence != null) && (licence.PrimaryId == 0))
            {
                string registrySubKeyName = sApplication.EvaluationLicenceUninstallRegistrySubKeyName;
                string registryValueName = sApplication.EvaluationLicenceUnsinatllRegistryValueName;

                if ((string.IsNullOrWhiteSpace(registrySubKeyName) == false) &&
                    (string.IsNullOrWhiteSpace(registryValueName) == false))
                {
                    //      ---------------------------------
                    // We use ApplicationLog.MakeSilent()
                    // here because we have a very specific 
                    // definition of serialisation flags
                    //      ---------------------------------
                    using (ApplicationLog.MakeSilent())
                    {
                        try
                        {
                            // Per-computer licences use HKEY_LOCAL_MACHINE; every other issue
                            // basis uses HKEY_CURRENT_USER.
                            int rootKeyId = (licence.IssueBasis == LicenceIssueBasis.PerComputer
                                ? (int)RegistryHive.LocalMachine
                                : (int)RegistryHive.CurrentUser);

                            // # Buf: VS16: Ignore the format object warning
#pragma warning disable CA1305
                            string subKey = string.Format(UNINSTALL_KEY_NAME, registrySubKeyName);
#pragma warning restore CA1305

                            using (var key = RegistryKeyEx.OpenKey((RegistryHive)rootKeyId, subKey, false))
                            {
                                if (key != null)
                                {
                                    // No recorded value means no earlier evaluation, so issue
                                    // stays allowed.
                                    byte[] bytes = key.GetValue<byte[]>(registryValueName, null);

                                    if (bytes != null)
                                    {
                                        var b64 = Encoding.ASCII.GetString(bytes);
                                        // The value is tab-separated as version, day, month, year,
                                        // matching StoreEvaluationLicenceDetails; e.g.
                                        // "2.1\t15\t3\t2024" gives version 2.1 expiring 15 March.
                                        var parts = b64.Split('\t');
                                        var recordedVersion = new Version(parts[0]);
                                        int recordedDay = Convert.ToInt32(parts[1]);
                                        int recordedMonth = Convert.ToInt32(parts[2]);
                                        int recordedYear = Convert.ToInt32(parts[3]);
                                        var recordedExpiration = new DateTime(recordedYear, recordedMonth, recordedDay);

                                        // Capping applies only when this licence's version is not
                                        // newer than the recorded one, so a newer version earns a
                                        // fresh evaluation period.
                                        if ((licence.ProductLicenseVersion <= recordedVersion) &&
                                            (licence.ValidTo > recordedExpiration))
                                        {
                                            licence.ValidTo = recordedExpiration;
                                            // The key is regenerated after changing ValidTo so it
                                            // still matches the licence contents.
                                            licence.GenerateLicenseKeys();
                                            canIssue = false;
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // A malformed value throws during parsing and is logged, leaving issue
                            // allowed.
                            ApplicationLog.WriteFrameworkException(e);
                        }
                    }
                }
            }
            return canIssue;
        }


        /// <summary>
        /// Store details of the evaluation license in the registry
        /// </summary>
        /// <param name="licence">The license</param>
        static void StoreEvaluationLicenceDetails(License licence)
        {
            // Only single-product evaluation licenses
            //      ---------------------------------
            if ((licence != null) && (licence.PrimaryId == 0))
            {
                string registrySubKeyName = sApplication.EvaluationLicenceUninstallRegistrySubKeyName;
                string registryValueName = sApplication.EvaluationLicenceUnsinatllRegistryValueName;

                if ((string.IsNullOrWhiteSpace(registrySubKeyName) == false) &&
                    (string.IsNullOrWhiteSpace(registryValueName) == false))
                {
                    //      ---------------------------------
                    // We use ApplicationLog.MakeSilent()
                    // here because we have a very specific 
                    // definition of serialisation flags
                    //      ---------------------------------
                    using (ApplicationLog.MakeSilent())
                    {
                        try
                        {
                            // The hive must match CanIssueEvaluationLicence, or the recorded
                            // details will not be found.
                            int rootKeyId = (licence.IssueBasis == LicenceIssueBasis.PerComputer
                                                ? (int)RegistryHive.LocalMachine
                                                : (int)RegistryHive.CurrentUser);

                            // # Buf: VS16: Ignore the format object warning
#pragma warning disable CA1305
                            string subKey = string.Format(UNINSTALL_KEY_NAME, registrySubKeyName);
#pragma warning restore CA1305

                            // The key is created if absent, unlike the read path, which only opens
                            // it.
                            using (var key = RegistryKeyEx.CreateKey((RegistryHive)rootKeyId, subKey))
                            {
                                if (key != null)
                                {
                                    // # Buf: VS16: Ignore the format object warning
#pragma warning disable CA1305
                                    string b64str = string.Format("{0}\t{1}\t{2}\t{3}",
                                                                  licence.ProductLicenseVersion, licence.ValidTo.Day,
                                                                  licence.ValidTo.Month, licence.ValidTo.Year);
#pragma warning restore CA1305

                                    // Stored as ASCII bytes, read back the same way; a non-ASCII
                                    // version string would not round-trip.
                                    byte[] value = Encoding.ASCII.GetBytes(b64str);
                                    key.SetValue(registryValueName, value);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            ApplicationLog.WriteFrameworkException(e);
                        }
                    }
                }
            }
        }

        #endregion // Helper Methods


        #region Events

        public static event CustomLicenseFetchEventHandler CustomLicenseFetch;


        static void OnCustomLicenseFetch(CustomLicenseFetchEventArgs e)
        {
            // The reset means results from an earlier raise can never leak into this one.
            e.WasHandled = false;
            e.License = null;

            if (CustomLicenseFetch != null)
                CustomLicenseFetch(null, e);
        }


        public static event CustomLicenseStoreEventHandler CustomLicenseStore;


        static void OnCustomLicenseStore(CustomLicenseStoreEventArgs e)
        {
            e.WasHandled = false;
            e.WasStored = false;
            if (CustomLicenseStore != null)
                CustomLicenseStore(null, e);
        }


        public static event CustomLicenseDeleteEventHandler CustomLicenseDelete;


        static void OnCustomLicenseDelete(CustomLicenseDeleteEventArgs e)
        {
            e.WasHandled = false;
            e.WasDeleted = false;
            if (CustomLicenseDelete != null)
                CustomLicenseDelete(null, e);
        }

        #endregion // Events


        #region Properties

        /// <summary>
        /// True if the license manager is ready
        /// </summary>
        public static bool IsInitialised
        {
            get { return sApplication != null; }
        }


        /// <summary>
        /// Get the current license
        /// </summary>
        public static License CurrentLicense
        {
            [DebuggerStepThrough]
            get { return sCurrentLicense; }
        }


        /// <summary>
        /// Get the license status
        /// </summary>
        public static LicenceStatus LicenseStatus
        {
            [DebuggerStepThrough]
            get { return sLicenseStatus; }
        }


        /// <summary>
        /// Determine whether the license is valid
        /// </summary>
        public static bool ValidLicense
        {
            get
            {
                // A beta release counts as licensed even though no licence object is held.
                if ((sLicenseStatus == LicenceStatus.ValidLicence) ||
                    (sLicenseStatus == LicenceStatus.BetaRelease))
                    return true;
                return false;
            }
        }


        /// <summary>
        /// Determine whether we are evaluating with a temporary evaluation license
        /// </summary>
        public static bool IsEvaluationLicense
        {
            get
            {
                bool isEvaluationLicense = false;

                // With no licence loaded this reports false.
                if (sCurrentLicense != null)
                    isEvaluationLicense = (sCurrentLicense.LicenseDisplayType == LicenceDisplayTypes.EvaluationVersion);
                return isEvaluationLicense;
            }
        }


        /// <summary>
        /// An evaluation licence with a zero PrimaryId; these are the ones subject to the registry
        /// expiry cap.
        /// </summary>
        public static bool IsAutomaticEvaluationLicense
        {
            get
            {
                bool isEval = IsEvaluationLicense;

                if (isEval)
                    isEval &= (sCurrentLicense.PrimaryId == 0);
                return isEval;
            }
        }


        /// <summary>
        /// An evaluation licence with a nonzero PrimaryId; these are never capped by the registry
        /// record.
        /// </summary>
        public static bool IsManualEvaluationLicense
        {
            get
            {
                bool isEval = IsEvaluationLicense;

                if (isEval)
                    isEval &= (sCurrentLicense.PrimaryId != 0);
                return isEval;
            }
        }

        #endregion // Properties
    }


    #region CustomLicenseDeleteEventArgs

    // ----------------------------------------------------------------------------------------------------------------
    /// <summary>
    /// Custom license delete event arguments
    /// </summary>
    //
    // ----------------------------------------------------------------------------------------------------------------
    public class CustomLicenseDeleteEventArgs : EventArgs
    {
        internal CustomLicenseDeleteEventArgs(ILicensedApplication application, License license, object store)
        {
            this.Application = application;
            this.License = license;
            this.Store = store;

            this.WasHandled = false;
            this.WasDeleted = false;
        }


        /// <summary>
        /// Get the application
        /// </summary>
        public ILicensedApplication Application { get; private set; }

        /// <summary>
        /// Get the license which is to be deleted
        /// </summary>
        public License License { get; private set; }

        /// <summary>
        /// Get the host-supplied storage object
        /// </summary>
        public Object Store { get; private set; }

        /// <summary>
        /// Event response:
        /// </summary>
        public bool WasHandled { get; set; }

        /// <summary>
        /// Only meaningful when WasHandled is true; both must be true for the upgrade to proceed.
        /// </summary>
        public bool WasDeleted { get; set; }
    }

    #endregion // CustomLicenseDeleteEventArgs


    #region CustomLicenseFetchEventArgs

    // ----------------------------------------------------------------------------------------------------------------
    /// <summary>
    /// Custom license fetch event arguments
    /// </summary>
    //
    // ----------------------------------------------------------------------------------------------------------------
    public class CustomLicenseFetchEventArgs : EventArgs
    {
        internal CustomLicenseFetchEventArgs(ILicensedApplication application, object store)
        {
            this.Application = application;
            this.Store = store;

            this.WasHandled = false;
            this.License = null;
        }


        /// <summary>
        /// Get the application
        /// </summary>
        public ILicensedApplication Application { get; private set; }

        /// <summary>
        /// Get the host-supplied storage object
        /// </summary>
        public Object Store { get; private set; }

        /// <summary>
        /// Set to true if this event is handled, in which case the License property is considered
        /// </summary>
        public bool WasHandled { get; set; }

        /// <summary>
        /// Get the license if this event is handled
        /// </summary>
        public License License { get; set; }
    }

    #endregion // CustomLicenseFetchEventArgs   


    #region CustomLicenseStoreEventArgs

    // ----------------------------------------------------------------------------------------------------------------
    /// <summary>
    /// Custom license store event arguments
    /// </summary>
    //
    // ----------------------------------------------------------------------------------------------------------------
    public class CustomLicenseStoreEventArgs : EventArgs
    {
        internal CustomLicenseStoreEventArgs(ILicensedApplication application, License license, bool isReissued, object store)
        {
            this.Application = application;
            this.License = license;
            this.IsReissued = isReissued;
            this.Store = store;

            this.WasHandled = false;
            this.WasStored = false;
        }


        /// <summary>
        /// Get the application
        /// </summary>
        public ILicensedApplication Application { get; private set; }

        /// <summary>
        /// Get the license
        /// </summary>
        public License License { get; private set; }


        /// <summary>
        /// True when the licence is a reissue; passed through unchanged to registry storage when no
        /// handler takes the event.
        /// </summary>
        public bool IsReissued { get; private set; }

        /// <summary>
        /// Get the host-supplied storage object
        /// </summary>
        public Object Store { get; private set; }

        /// <summary>
        /// Get/Set whether this event was handled
        /// </summary>
        public bool WasHandled { get; set; }


        /// <summary>
        /// Get/Set whether the license was stored
        /// </summary>
        public bool WasStored { get; set; }
    }

    #endregion // CustomLicenseStoreEventArgs

}
