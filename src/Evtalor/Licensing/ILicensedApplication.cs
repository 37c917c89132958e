using System;
using Evtalor.RuntimeSupport.ActiveDirectory;
using Evtalor.RuntimeSupport.Enumerations;
using Evtalor.Licensing.Enumerations;

namespace Evtalor.Licensing
{
    /// <summary>
    /// Defines the properties that a licensed application exposes for licensing.
    /// </summary>
    public interface ILicensedApplication
    {
        /// <summary>
        /// The <see cref="Products"/> enumeration that represents the product.
        /// </summary>
        Products Product { get; }

        /// <summary>
        /// The <see cref="LicenceIssueBasis"/> to use for evaluation versions of the licence.
        /// </summary>
        LicenceIssueBasis EvaluationLicenceIssueBasis { get; }

        /// <summary>
        /// The number of computers to permit evaluation versions of the licence on.
        /// </summary>
        int EvaluationLicenceNumberOfLicences { get; }

        /// <summary>
        /// The number of mailboxes to permit evaluation versions of the licence for.
        /// </summary>
        int EvaluationLicenceNumberOfMailboxes { get; }

        /// <summary>
        /// The default and evaluation version uninstallation registry subkey name.
        /// </summary>
        string EvaluationLicenceUninstallRegistrySubKeyName { get; }

        /// <summary>
        /// The default and evaluation version uninstallation registry value name.
        /// </summary>
        string EvaluationLicenceUnsinatllRegistryValueName { get; }

        /// <summary>
        /// The root registry key name to use for storing and validating the license.
        /// </summary>
        string RootRegistryKeyName { get; }

        /// <summary>
        /// The major and minor product version as per the product AssemblyVersion.
        /// </summary>
        Version ProductLicenceVersion { get; }

        /// <summary>
        /// Whether or not the product uses Active Directory meta data for licensing validation.
        /// </summary>
        Boolean RequiresActiveDirectory { get; }

        /// <summary>
        /// Whether or not the product is a specially enabled beta.
        /// </summary>
        Boolean IsBetaRelease { get; }

        /// <summary>
        /// A read-only <see cref="ADUser"/> object containing the current user information.
        /// </summary>
        ADUser CurrentUser { get; }

        /// <summary>
        /// A read-only <see cref="ADComputer"/> object containing the current computer information.
        /// </summary>
        ADComputer CurrentComputer { get; }
    }
}
