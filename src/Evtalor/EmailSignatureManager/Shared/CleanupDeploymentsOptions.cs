/*
 * Holds the switches that choose which kinds of deployment clean-up to run; the constructor turns
 * every switch off, so a new instance asks for no clean-up.
 */
using Evtalor.RuntimeSupport.ActiveDirectory;

namespace Evtalor.EmailSignatureManager.Shared
{
    public class CleanupDeploymentsOptions
    {
        public CleanupDeploymentsOptions()
        {
            DeleteMissingAccounts = false;
            CheckAllDomains = false;
            DeleteLicenseErrors = false;
            DeleteOldUsers = false;
        }

        public bool DeleteMissingAccounts { get; set; }
        public bool CheckAllDomains { get; set; }
        public bool DeleteLicenseErrors { get; set; }
        public bool DeleteOldUsers { get; set; }

        /// <summary>
        /// CheckAllDomains is not part of this test, so with only that flag set this returns false.
        /// </summary>
        public bool AnyOptionSet => DeleteMissingAccounts || DeleteLicenseErrors || DeleteOldUsers;
    }
}
