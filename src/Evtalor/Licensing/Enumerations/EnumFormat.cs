using Evtalor.Licensing.Enumerations;
using System;

namespace Evtalor.Licensing.Enumerations
{
    /// <summary>
    /// Contains extention methods to map enumerations to strings.
    /// </summary>
    public static class EnumFormat
    {
        /// <summary>
        /// An extention method to the <see cref="LicenceTypes"/> enumeration
        /// that returns the names of each enumeration in readable English.
        /// </summary>
        /// <param name="type">The <see cref="LicenceTypes"/> enumeration.</param>
        /// <returns>A <see cref="string"/> representing the name of each enumeration.</returns>
        public static string ToEnglishName(this LicenceTypes type)
        {
            // Unknown and any value without a case fall through to the default, so casting an
            // undefined integer never throws here; it yields "<Unknown>".
            switch (type)
            {
                case LicenceTypes.Standard:
                    return "Standard Edition";

                case LicenceTypes.SmallBusiness:
                    return "Small Business Edition";

                case LicenceTypes.Reserved:
                    return "Reserved";

                default:
                    return "<Unknown>";
            }
        }

        /// <summary>
        /// An extention method to the <see cref="LicenceDisplayTypes"/> enumeration
        /// that returns the names of each enumeration in readable English.
        /// </summary>
        /// <returns>A <see cref="string"/> representing the name of each enumeration.</returns>
        public static string ToEnglishName(this LicenceDisplayTypes type)
        {
            // Unknown has no case of its own and so shares the "<Unknown>" text with undefined
            // values. A new display type needs a case here as well as in the enum.
            switch (type)
            {
                case LicenceDisplayTypes.Standard:
                    return "Standard";

                case LicenceDisplayTypes.EvaluationVersion:
                    return "Evaluation Version";

                case LicenceDisplayTypes.AcademicEdition:
                    return "Academic Edition";

                case LicenceDisplayTypes.NotForResale:
                    return "Not For Resale";

                case LicenceDisplayTypes.Reserved:
                    return "Reserved";

                case LicenceDisplayTypes.Temporary:
                    return "Temporary";

                default:
                    return "<Unknown>";
            }
        }

        /// <summary>
        /// An extention method to the <see cref="LicenceIssueBasis"/> enumeration
        /// that returns the names of each enumeration in readable English.
        /// </summary>
        /// <returns>A <see cref="string"/> representing the name of each enumeration.</returns>
        public static string ToEnglishName(this LicenceIssueBasis basis)
        {
            // These labels are the readable forms of the stored codes "PC", "PU" and "PM", not the
            // codes themselves.
            switch (basis)
            {
                case LicenceIssueBasis.PerComputer:
                    return "Per Computer";

                case LicenceIssueBasis.PerUser:
                    return "Per User";

                case LicenceIssueBasis.PerMailbox:
                    return "Per Mailbox";

                case LicenceIssueBasis.Reserved:
                    return "Reserved";

                default:
                    return "<Unknown>";
            }
        }

        /// <summary>
        /// An extention method to the <see cref="LicenceStatus"/> enumeration
        /// that returns the names of each enumeration in readable English.
        /// </summary>
        /// <returns>A <see cref="string"/> representing the name of each enumeration.</returns>
        public static string ToEnglishName(this LicenceStatus value)
        {
            // Unlike the other mappings, these return the member names unspaced, matching what
            // ToString would give for defined values.
            switch (value)
            {
                case LicenceStatus.BetaRelease:
                    return "BetaRelease";

                case LicenceStatus.ExpiredLicence:
                    return "ExpiredLicence";

                case LicenceStatus.InvalidLicence:
                    return "InvalidLicence";

                case LicenceStatus.InvalidVersion:
                    return "InvalidVersion";

                case LicenceStatus.PendingLicence:
                    return "PendingLicence";

                case LicenceStatus.Unlicensed:
                    return "Unlicensed";

                case LicenceStatus.ValidLicence:
                    return "ValidLicence";

                default:
                    return "<Unknown>";
            }
        }

        /// <summary>
        /// An extention method to the <see cref="DeserialisationSources"/> enumeration
        /// that returns the names of each enumeration in readable English.
        /// </summary>
        /// <returns>
        /// A <see cref="string"/> representing the name of each enumeration.
        /// </returns>
        public static string ToEnglishName(this DeserialisationSources source)
        {
            // The two registry sources are told apart by hive name in the label; NotDeserialised
            // means no attempt was made, not that one failed.
            switch (source)
            {
                case DeserialisationSources.Database:
                    return "Licensing Database";

                case DeserialisationSources.RegistryLocalMachine:
                    return "Registry (HKEY_LOCAL_MACHINE)";

                case DeserialisationSources.RegistryCurrentUser:
                    return "Registry (HKEY_CURRENT_USER)";

                case DeserialisationSources.Xml:
                    return "XML";

                case DeserialisationSources.NotDeserialised:
                    return "Not De-serialised";

                default:
                    return "<Unknown>";
            }
        }

        
        /// <summary>
        /// The default, friendly=false, returns the bare member name, which matches the
        /// SerialisableEnum text for every case. Setting friendly=true returns a sentence for
        /// display. Unknown (99) and undefined values give "&lt;Unknown&gt;" either way.
        /// </summary>
        public static string ToEnglishName(this UpgradeLicenseResults value, bool friendly=false)
        {
            switch (value)
            {
                case UpgradeLicenseResults.AtLatestVersion:
                    return friendly ? "The license is already at the latest version available." : "AtLatestVersion";

                case UpgradeLicenseResults.DefaultIssueBasisChanged:
                    return friendly ? "The default issue basis for the product has been changed and does not match the license." : "DefaultIssueBasisChanged";

                case UpgradeLicenseResults.ExceptionThrown:
                    return friendly ? "An exception was thrown upgrading the license." : "ExceptionThrown";

                case UpgradeLicenseResults.Expired:
                    return friendly ? "The license has expired." : "Expired";

                case UpgradeLicenseResults.LegacyLicense:
                    return friendly ? "The license is from a legacy product and cannot be automatically upgraded." : "LegacyLicense";

                case UpgradeLicenseResults.NoMaintenance:
                    return friendly ? "The license does not have a valid maintenance plan." : "NoMaintenance";

                case UpgradeLicenseResults.Pending:
                    return friendly ? "The license is pending (it is not yet active)." : "Pending";

                case UpgradeLicenseResults.Reissued:
                    return friendly ? "The license has already been re-issued." : "Reissued";

                case UpgradeLicenseResults.Revoked:
                    return friendly ? "The license has been revoked." : "Revoked";

                case UpgradeLicenseResults.Success:
                    return friendly ? "The license was successfully upgraded." : "Success";

                case UpgradeLicenseResults.TargetVersionNotAvailable:
                    return friendly ? "The specified target version is not available." : "TargetVersionNotAvailable";

                default:
                    return "<Unknown>";
            }
        }
    }
}
