/*
 * Converts the product's enumeration values into English strings for logs and display, groups
 * connection types into families, turns template work results into deployment statuses and gives
 * template types a fixed sort order. EnumFormat maps each enum to a name with a switch. A value
 * that has no case gets "<Unknown>" instead of an exception. The optional friendly flag swaps
 * identifier-style names for spaced, readable text. The two flags enums split a combined value
 * into one name per set flag. EnumHelper holds the family checks that IsSameAs builds on, and
 * ToComparisonValue supplies the ranks that TemplateTypeComparer sorts by.
 */
using Evtalor.Common;
using System;
using System.Collections.Generic;
using System.Text;

namespace Evtalor.EmailSignatureManager.Shared.Enumerations
{
    /// <summary>
    /// A comparer to be used when sorting a collection of template types into an expected order.
    /// </summary>
    public class TemplateTypeComparer : IComparer<TemplateType>
    {
        /// <summary>
        /// Gets the one and only instance of the comparer.
        /// </summary>
        public static TemplateTypeComparer Instance = new TemplateTypeComparer();
        /// <summary>
        /// The private constructor means the static Instance field is the only way to get this
        /// comparer, so every caller shares one stateless object.
        /// </summary>
        private TemplateTypeComparer() { }

        #region IComparer<TemplateType> Members

        /// <summary>
        /// Compare is implemented explicitly, so it can only be called through an
        /// IComparer&lt;TemplateType&gt; reference, such as when Instance is passed to a sort call.
        /// </summary>
        int IComparer<TemplateType>.Compare(TemplateType x, TemplateType y)
        {
            // Each side is turned into its rank. Signature is 1, Campaign 2, Disclaimer 3 and
            // Stationery 4, and any other value is 0, which sorts before Signature.
            var xComparisonValue = EnumHelper.ToComparisonValue(x);
            var yComparisonValue = EnumHelper.ToComparisonValue(y);
            // Comparing the ranks gives the sign. For example, Compare(Disclaimer, Signature)
            // becomes 3.CompareTo(1), which is positive, so Signature sorts first.
            return xComparisonValue.CompareTo(yComparisonValue);
        }

        #endregion
    }

    /// <summary>
    /// A helper class that aids in the formatting of enumerations.
    /// </summary>
    public static class EnumFormat
    {
        #region ConnectionType Extensions

        /// <summary>
        /// Returns the English name of the specified value.
        /// </summary>
        public static string ToEnglishName(this ConnectionType value, bool friendly = false)
        {
            // When friendly is false, each name is the identifier as written. When it is true,
            // database names get a readable label, and Jet, for example, is shown as "Access".
            switch (value)
            {
                case ConnectionType.ClientAccessService: return friendly ? "Client Access Service" : "ClientAccessService";
                case ConnectionType.Jet: return friendly ? "Access" : "Jet";
                case ConnectionType.SqlServer_SqlServerAuthentication: return friendly ? "SQL Server (SQL Server Authentication)" : "SqlServer_SqlServerAuthentication";
                case ConnectionType.SqlServer_WindowsAuthentication: return friendly ? "SQL Server (Windows Authentication)" : "SqlServer_WindowsAuthentication";
                case ConnectionType.ExchangeWebServices: return friendly ? "Exchange Web Services" : "ExchangeWebServices";
                case ConnectionType.OracleClient: return friendly ? "Oracle (Client)" : "OracleClient";
                case ConnectionType.OracleDirect: return friendly ? "Oracle (Direct)" : "OracleDirect";
                // VistaDB returns the same text whether friendly is true or false.
                case ConnectionType.VistaDB: return "VistaDB";

                // Any ConnectionType without a case, Signature365 among them, returns "<Unknown>"
                // whatever friendly is.
                default: return "<Unknown>";
            }
        }

        #endregion

        #region TemplateType Extensions
        /// <summary>
        /// Returns the English name of the specified value.
        /// </summary>
        public static string ToEnglishName(this TemplateType value)
        {
            // There is no friendly variant here, because each template type name is already a
            // single readable word.
            switch (value)
            {
                case TemplateType.Campaign: return "Campaign";
                case TemplateType.Disclaimer: return "Disclaimer";
                case TemplateType.Signature: return "Signature";
                case TemplateType.Stationery: return "Stationery";

                default: return "<Unknown>";
            }
        }

        /// <summary>
        /// Returns the English name of the specified value.
        /// </summary>
        public static string ToEnglishName(this TemplateFormat value, bool friendly = false)
        {
            // HTML reads the same in both forms, so only PlainText depends on friendly.
            switch (value)
            {
                case TemplateFormat.HTML: return "HTML";
                // The friendly form is lower case and hyphenated, "plain-text", while the other
                // form is the identifier "PlainText".
                case TemplateFormat.PlainText: return friendly ? "plain-text" : "PlainText";

                default: return "<Unknown>";
            }
        }

        /// <summary>
        /// Returns the English name of the specified value.
        /// </summary>
        public static string ToEnglishName(this TemplatesWorkResult value)
        {
            // Each name is the identifier spelled exactly as the enum member is spelled, so log
            // text can be matched back to the member.
            switch (value)
            {
                case TemplatesWorkResult.Cancelled: return "Cancelled";
                case TemplatesWorkResult.DatabaseImcompatible: return "DatabaseImcompatible";
                case TemplatesWorkResult.ExceptionThrown: return "ExceptionThrown";
                case TemplatesWorkResult.Excluded: return "Excluded";
                case TemplatesWorkResult.Failed: return "Failed";
                case TemplatesWorkResult.LicenseReachedOrExceeded: return "LicenseReachedOrExceeded";
                case TemplatesWorkResult.MissingOrInvalidLicense: return "MissingOrInvalidLicense";
                case TemplatesWorkResult.Skipped: return "Skipped";
                case TemplatesWorkResult.Success: return "Success";
                case TemplatesWorkResult.SuccessWithErrors: return "SuccessWithErrors";

                default: return "<Unknown>";
            }
        }

        /// <summary>
        /// Returns the English name of the specified value.
        /// </summary>
        public static string ToEnglishName(this TemplateInstallFlags value)
        {
            // The public entry point always asks for combined formatting, so a value with several
            // flags set is broken into its parts rather than hitting the single-value switch.
            return value.ToEnglishName(true);
        }

        /// <summary>
        /// isCombined chooses between two paths. True splits the value into its set flags. False
        /// names one defined member directly, and the split path uses false for each part so the
        /// call does not recurse again.
        /// </summary>
        private static string ToEnglishName(this TemplateInstallFlags value, bool isCombined)
        {
            // None takes the switch branch and returns "None", because a split of it would find no
            // flags and would report "<Unknown>".
            if (isCombined && value != TemplateInstallFlags.None)
            {
                StringBuilder sb = new StringBuilder();
                // Enum.GetValues returns the defined members in ascending order of underlying
                // value, so the parts of a combined name always come out in that fixed order.
                foreach (TemplateInstallFlags eachFlag in Enum.GetValues(typeof(TemplateInstallFlags)))
                {
                    // None is skipped so it never appears as a part. HasFlag is true only when
                    // every bit of eachFlag is set in value.
                    if (eachFlag != TemplateInstallFlags.None && value.HasFlag(eachFlag))
                    {
                        // Passing false sends this single member to the switch below. Its own name
                        // is returned, and it is not split again.
                        string eachFlagStr = eachFlag.ToEnglishName(false);
                        // AppendIfNotEmpty is called with the " | " separator before each name is
                        // appended.
                        sb.AppendIfNotEmpty(" | ").Append(eachFlagStr);
                    }
                }

                // If no defined flag matches the bits of value, the builder stays empty and the
                // result is "<Unknown>" rather than an empty string.
                return sb.Length == 0 ? "<Unknown>" : sb.ToString();
            }
            else
            {
                // This switch also receives values where more than one flag is set, if the private
                // overload is called with false. Such a value matches no case and returns
                // "<Unknown>".
                switch (value)
                {
                    case TemplateInstallFlags.Install: return "Install";
                    case TemplateInstallFlags.InstallAsDefault: return "InstallAsDefault";
                    case TemplateInstallFlags.InstallAsReplyForward: return "InstallAsReplyForward";
                    case TemplateInstallFlags.None: return "None";

                    default: return "<Unknown>";
                }
            }
        }

        /// <summary>
        /// Returns the English name of the specified value.
        /// </summary>
        internal static string ToEnglishName(this TemplateInstallResultFlags value)
        {
            // This works the same as the TemplateInstallFlags version, but Unknown is the value
            // that is never split.
            return value.ToEnglishName(true);
        }

        /// <summary>
        /// The split path calls this overload with false for each matched member, so a part is
        /// named by the switch and is not split again.
        /// </summary>
        private static string ToEnglishName(this TemplateInstallResultFlags value, bool isCombined)
        {
            // Passing Unknown itself goes to the switch and returns "Unknown", not "<Unknown>".
            // This lets the stored Unknown value be told apart from a value that no flag matches.
            if (isCombined && value != TemplateInstallResultFlags.Unknown)
            {
                StringBuilder sb = new StringBuilder();
                foreach (TemplateInstallResultFlags eachFlag in Enum.GetValues(typeof(TemplateInstallResultFlags)))
                {
                    // Unknown is left out of the parts, so a combined name lists only real outcome
                    // flags, such as the Outlook and OWA install results.
                    if (eachFlag != TemplateInstallResultFlags.Unknown && value.HasFlag(eachFlag))
                    {
                        string eachFlagStr = eachFlag.ToEnglishName(false);
                        sb.AppendIfNotEmpty(" | ").Append(eachFlagStr);
                    }
                }

                return sb.Length == 0 ? "<Unknown>" : sb.ToString();
            }
            else
            {
                // Each case returns the member name unchanged, and a value with several flags set
                // reaches the default when it is passed here directly.
                switch (value)
                {
                    case TemplateInstallResultFlags.ExceptionThrown: return "ExceptionThrown";
                    case TemplateInstallResultFlags.InstalledToOutlook: return "InstalledToOutlook";
                    case TemplateInstallResultFlags.InstalledToOWA: return "InstalledToOWA";
                    case TemplateInstallResultFlags.InstallNotRequired: return "InstallNotRequired";
                    case TemplateInstallResultFlags.LicenseReachedOrExceeded: return "LicenseReachedOrExceeded";
                    case TemplateInstallResultFlags.OutlookInstallFailed: return "OutlookInstallFailed";
                    case TemplateInstallResultFlags.OWAInstallFailed: return "OWAInstallFailed";
                    // This case is reached only when Unknown is passed in directly, because the
                    // split path never names it as a part.
                    case TemplateInstallResultFlags.Unknown: return "Unknown";

                    default: return "<Unknown>";
                }
            }
        }
        #endregion

        #region DeploymentStatusResult Extensions

        /// <summary>
        /// Returns the English name of the specified value.
        /// </summary>
        public static string ToEnglishName(this DeploymentStatusResult value, bool friendly = false)
        {
            // Only the two license results have spaced friendly forms. Error, Excluded, OK and
            // Skipped are the same either way.
            switch (value)
            {
                case DeploymentStatusResult.Error: return "Error";
                case DeploymentStatusResult.Excluded: return "Excluded";
                case DeploymentStatusResult.InvalidLicense: return friendly ? "Invalid License" : "InvalidLicense";
                case DeploymentStatusResult.LicenseExceeded: return friendly ? "License Exceeded" : "LicenseExceeded";
                case DeploymentStatusResult.OK: return "OK";
                case DeploymentStatusResult.Skipped: return "Skipped";

                default: return "<Unknown>";
            }
        }

        #endregion

        #region DeploymentDataSource Extensions

        /// <summary>
        /// Returns the English name of the specified value.
        /// </summary>
        public static string ToEnglishName(this DeploymentDataSource value)
        {
            // This works like the other single-value switches, with no friendly form: a defined
            // member returns its identifier, and anything else returns "<Unknown>".
            switch (value)
            {
                case DeploymentDataSource.Excluded: return "Excluded";
                case DeploymentDataSource.Group: return "Group";
                case DeploymentDataSource.SendOnBehalf: return "SendOnBehalf";
                case DeploymentDataSource.User: return "User";

                default: return "<Unknown>";
            }
        }

        #endregion

        #region OpenConnectionResultFlag Extensions

        /// <summary>
        /// Returns the English name of the specified value.
        /// </summary>
        public static string ToEnglishName(this OpenConnectionResultFlag value)
        {
            // These result names are returned one at a time, so a value that combines several of
            // these members matches no case and comes back as "<Unknown>".
            switch (value)
            {
                case OpenConnectionResultFlag.AuthenticationError: return "AuthenticationError";
                case OpenConnectionResultFlag.DatabaseNewerVersion: return "DatabaseNewerVersion";
                case OpenConnectionResultFlag.DatabaseNotFound: return "DatabaseNotFound";
                case OpenConnectionResultFlag.FailedToUpdateSchema: return "FailedToUpdateSchema";
                case OpenConnectionResultFlag.Failure: return "Failure";
                case OpenConnectionResultFlag.HighConcurrency: return "HighConcurrency";
                case OpenConnectionResultFlag.Success: return "Success";
                case OpenConnectionResultFlag.UnrecognisedDatabaseFormat: return "UnrecognisedDatabaseFormat";
                case OpenConnectionResultFlag.UpgradeNotPermitted: return "UpgradeNotPermitted";

                default: return "<Unknown>";
            }
        }

        #endregion

        #region ValidateObjectResult Extensions

        /// <summary>
        /// Returns the English name of the specified value.
        /// </summary>
        public static string ToEnglishName(this ValidateObjectResult value)
        {
            // UpdatedFromActiveDirectory is returned exactly as written, with no spaces, because
            // this overload has no friendly parameter.
            switch (value)
            {
                case ValidateObjectResult.Invalid: return "Invalid";
                case ValidateObjectResult.UpdatedFromActiveDirectory: return "UpdatedFromActiveDirectory";
                case ValidateObjectResult.Valid: return "Valid";

                default: return "<Unknown>";
            }
        }

        #endregion

        #region RequestSource Extensions

        /// <summary>
        /// Returns the English name of the specified value.
        /// </summary>
        public static string ToEnglishName(this RequestSource value, bool friendly = false)
        {
            // Unlike most overloads, the default case here also depends on friendly, giving
            // "Unknown" for display and "<Unknown>" otherwise.
            switch (value)
            {
                // nameof gives the text "DeploymentAgent" at compile time, so renaming the member
                // also changes this non-friendly name.
                case RequestSource.DeploymentAgent: return friendly ? "Email Signature Manager Agent" : nameof(RequestSource.DeploymentAgent);
                case RequestSource.TransportAgent: return friendly ? "Email Signature Manager Transport Agent" : nameof(RequestSource.TransportAgent);

                // For example, a RequestSource value with no case returns "Unknown" when friendly
                // is true and "<Unknown>" when it is false.
                default: return friendly ? "Unknown" : "<Unknown>";
            }
        }

        #endregion

        #region BeginTransactionResult Extensions

        /// <summary>
        /// Returns the English name of the specified value.
        /// </summary>
        public static string ToEnglishName(this BeginTransactionResult value)
        {
            // Returns one of three names. ImportStoreEngine.Import tracks this value to decide
            // whether a rollback is needed.
            switch (value)
            {
                case BeginTransactionResult.ExistingTransaction: return "ExistingTransaction";
                case BeginTransactionResult.NewTransactionStarted: return "NewTransactionStarted";
                case BeginTransactionResult.NotStarted: return "NotStarted";

                default: return "<Unknown>";
            }
        }
        #endregion

        #region CreateUserLookupRecordsResult Extensions

        /// <summary>
        /// Returns the English name of the specified value.
        /// </summary>
        internal static string ToEnglishName(this CreateUserLookupRecordsResult value)
        {
            // This overload is internal, like the TemplateInstallResultFlags one, so only this
            // assembly can call it.
            switch (value)
            {
                case CreateUserLookupRecordsResult.Failed: return "Failed";
                case CreateUserLookupRecordsResult.NoIdentities: return "NoIdentities";
                case CreateUserLookupRecordsResult.Success: return "Success";

                default: return "<Unknown>";
            }
        }

        #endregion

        #region InstallSignatureToOutlookResult

        /// <summary>
        /// Returns the English name of the specified value.
        /// </summary>
        public static string ToEnglishName(this InstallSignatureToOutlookResult value)
        {
            // CopyImagesLocalFailed has its own name, apart from Failure, so logs can tell an
            // image copy problem from a general failure.
            switch (value)
            {
                case InstallSignatureToOutlookResult.CopyImagesLocalFailed: return "CopyImagesLocalFailed";
                case InstallSignatureToOutlookResult.Failure: return "Failure";
                case InstallSignatureToOutlookResult.Success: return "Success";

                default: return "<Unknown>";
            }
        }

        #endregion

        #region EmailAddressUsage

        /// <summary>
        /// Returns the English name of the specified value.
        /// </summary>
        public static string ToEnglishName(this EmailAddressUsage value)
        {
            // Returns "Individual" or "Shared", and "<Unknown>" for any other value.
            switch (value)
            {
                case EmailAddressUsage.Individual: return "Individual";
                case EmailAddressUsage.Shared: return "Shared";

                default: return "<Unknown>";
            }
        }

        #endregion

        #region LookupSource

        /// <summary>
        /// Returns the English name of the specified value.
        /// </summary>
        public static string ToEnglishName(this LookupSource value)
        {
            // The names are the identifiers of the lookup keys, with no friendly form.
            switch (value)
            {
                case LookupSource.EmailAddress: return "EmailAddress";
                case LookupSource.Identifier: return "Identifier";
                case LookupSource.UserPrincipalName: return "UserPrincipalName";

                default: return "<Unknown>";
            }
        }

        #endregion

        #region ServiceState

        /// <summary>
        /// Returns the English name of the specified value.
        /// </summary>
        public static string ToEnglishName(this ServiceState value)
        {
            // Each of the six states returns its identifier, so log lines use the exact member
            // text.
            switch (value)
            {
                case ServiceState.CleaningUpOldUsers: return "CleaningUpOldUsers";
                case ServiceState.Idle: return "Idle";
                case ServiceState.Restarting: return "Restarting";
                case ServiceState.ScanningActiveDirectory: return "ScanningActiveDirectory";
                case ServiceState.Stopped: return "Stopped";
                case ServiceState.UpdatingSignatures: return "UpdatingSignatures";

                default: return "<Unknown>";
            }
        }

        #endregion

        #region DeploymentConfigurationState

        /// <summary>
        /// Returns the English name of the specified value.
        /// </summary>
        public static string ToEnglishName(this DeploymentConfigurationState value)
        {
            // This works the same way as the ServiceState overload: identifier names, and
            // "<Unknown>" for anything else.
            switch (value)
            {
                case DeploymentConfigurationState.ChangesBeingApplied: return "ChangesBeingApplied";
                case DeploymentConfigurationState.ChangesRequireApplying: return "ChangesRequireApplying";
                case DeploymentConfigurationState.UpToDate: return "UpToDate";

                default: return "<Unknown>";
            }
        }

        #endregion

        #region ServiceCommandResult

        /// <summary>
        /// Returns the English name of the specified value.
        /// </summary>
        public static string ToEnglishName(this ServiceCommandResult value)
        {
            // The WorkInProgess text is kept exactly as the member is spelled, so it matches the
            // identifier.
            switch (value)
            {
                case ServiceCommandResult.NothingToDo: return "NothingToDo";
                case ServiceCommandResult.OtherError: return "OtherError";
                case ServiceCommandResult.ServiceIsStopping: return "ServiceIsStopping";
                case ServiceCommandResult.Success: return "Success";
                case ServiceCommandResult.SuccessWithRestart: return "SuccessWithRestart";
                case ServiceCommandResult.WorkInProgess: return "WorkInProgess";

                default: return "<Unknown>";
            }
        }

        #endregion

        #region InstallReadOnlyMode

        /// <summary>
        /// Returns the English name of the specified value.
        /// </summary>
        public static string ToEnglishName(this InstallReadOnlyMode value)
        {
            // UseGlobalSetting is named like the three concrete modes. This switch does not
            // resolve it to the global value.
            switch (value)
            {
                case InstallReadOnlyMode.AlwaysWriteInstalledSignatures: return "AlwaysWriteInstalledSignatures";
                case InstallReadOnlyMode.InstallSignaturesReadOnly: return "InstallSignaturesReadOnly";
                case InstallReadOnlyMode.OnlyWriteModifiedSignatures: return "OnlyWriteModifiedSignatures";
                case InstallReadOnlyMode.UseGlobalSetting: return "UseGlobalSetting";

                default: return "<Unknown>";
            }
        }

        #endregion

        #region ImportStoreResultCode

        /// <summary>
        /// Returns the English name of the specified value.
        /// </summary>
        public static string ToEnglishName(this ImportStoreResultCode value, bool friendly = false)
        {
            // Each failure code has a friendly sentence, while Success reads the same either way.
            switch (value)
            {
                case ImportStoreResultCode.DeleteExistingDataFailed: return friendly ? "Failed to delete existing data" : "DeleteExistingDataFailed";
                case ImportStoreResultCode.ExceptionThrown: return friendly ? "Exception thrown" : "ExceptionThrown";
                case ImportStoreResultCode.FailedToStartTransaction: return friendly ? "Failed to start transaction" : "FailedToStartTransaction";
                case ImportStoreResultCode.ImportDataFailed: return friendly ? "Failed to import data" : "ImportDataFailed";
                case ImportStoreResultCode.LoadImportDataFailed: return friendly ? "Failed to load data from the import database" : "LoadImportDataFailed";
                case ImportStoreResultCode.OpenImportDatabaseFailed: return friendly ? "Failed to open the import database" : "OpenImportDatabaseFailed";
                // ImportStoreEngine.Import logs its result with ToEnglishName() and no arguments,
                // so a success code is logged as "Success".
                case ImportStoreResultCode.Success: return "Success";

                // ImportStoreEngine.Import can produce ImportStoreResultCode.Unknown, which has no
                // case here, so its log line reads "<Unknown>".
                default: return friendly ? "Unknown" : "<Unknown>";
            }
        }

        #endregion

        #region Store_SaveApplicationSettingsScope

        /// <summary>
        /// Returns the English name of the specified value.
        /// </summary>
        public static string ToEnglishName(this SaveApplicationSettingsScope value)
        {
            // All is named like the other scopes. The switch does not expand it into the
            // individual scopes.
            switch (value)
            {
                case SaveApplicationSettingsScope.ADSearchConfiguration: return "ADSearchConfiguration";
                case SaveApplicationSettingsScope.All: return "All";
                case SaveApplicationSettingsScope.EWSEnvironment: return "EWSEnvironment";
                case SaveApplicationSettingsScope.GeneralSettings: return "GeneralSettings";
                case SaveApplicationSettingsScope.LastDeploymentConfigurationChange: return "LastDeploymentConfigurationChange";
                case SaveApplicationSettingsScope.LastServiceWork: return "LastServiceWork";
                case SaveApplicationSettingsScope.LicenseData: return "LicenseData";

                default: return "<Unknown>";
            }
        }

        #endregion
    }

    /// <summary>
    /// Helper methods for enumerations.
    /// </summary>
    public static class EnumHelper
    {
        /// <summary>
        /// Two connection types count as the same if they are equal or belong to the same family.
        /// For example, SqlServer_WindowsAuthentication and SqlServer_SqlServerAuthentication give
        /// true, while OracleClient and SqlServer_WindowsAuthentication give false.
        /// </summary>
        internal static bool IsSameAs(this ConnectionType me, ConnectionType other)
        {
            // The simple ones
            if (me == other)
                return true;
            else if (me.IsSQLServerConnection() && other.IsSQLServerConnection())
                return true;
            else if (me.IsOracleConnection() && other.IsOracleConnection())
                return true;

            // Otherwise they must be different
            return false;
        }

        /// <summary>
        /// Determines whether the connection string uses a database provider.
        /// </summary>
        public static bool IsDatabaseConnection(this ConnectionType type)
        {
            // Jet and VistaDB are single-member families, so they are tested directly. The SQL
            // Server and Oracle families are checked by the helpers below.
            if (type == ConnectionType.Jet ||
                type == ConnectionType.VistaDB)
            {
                return true;
            }

            // Together these checks give true for six members: Jet, VistaDB, both SQL Server types
            // and both Oracle types. Every other type, including the web service types, returns
            // false.
            if (type.IsSQLServerConnection()) { return true; }
            if (type.IsOracleConnection()) { return true; }

            return false;
        }

        /// <summary>
        /// Determines whether the connection string uses a web service provider.
        /// </summary>
        /// <param name="classSignature365AsAWebService">The option to treat the connection type ConnectionType.Signature365 as a web service connection type.</param>
        public static bool IsWebServiceConnection(this ConnectionType type, bool classSignature365AsAWebService = false)
        {
            // ClientAccessService and ExchangeWebServices always count as web service connections,
            // whatever the flag says.
            if (type == ConnectionType.ClientAccessService ||
                type == ConnectionType.ExchangeWebServices)
            {
                return true;
            }

            // Signature365 counts only when the caller opts in. With the default false, it is
            // neither a web service connection nor a database connection here.
            if (type == ConnectionType.Signature365 && classSignature365AsAWebService)
            {
                return true;
            }

            // All other types reach this line, including every type that IsDatabaseConnection
            // accepts.
            return false;
        }

        /// <summary>
        /// Determines whether this instance is a SQL Server connection.
        /// </summary>
        public static bool IsSQLServerConnection(this ConnectionType type)
        {
            // Both authentication modes are treated as one family, and IsSameAs and
            // IsDatabaseConnection rely on this.
            return type == ConnectionType.SqlServer_SqlServerAuthentication ||
                type == ConnectionType.SqlServer_WindowsAuthentication;
        }

        /// <summary>
        /// Determines whether this instance is a Oracle connection.
        /// </summary>
        public static bool IsOracleConnection(this ConnectionType type)
        {
            // Both Oracle access modes form one family, so IsSameAs treats OracleClient and
            // OracleDirect as interchangeable.
            return type == ConnectionType.OracleClient ||
                type == ConnectionType.OracleDirect;
        }

        /// <summary>
        /// Converts a TemplatesWorkResult to the corresponding DeploymentStatusResult value.
        /// </summary>
        public static DeploymentStatusResult ToDeploymentStatusResult(this TemplatesWorkResult value, bool supportLicenceExceeded)
        {
            // Several work results fold into fewer deployment statuses, so the conversion cannot
            // be reversed.
            switch (value)
            {
                case TemplatesWorkResult.Success:
                // SuccessWithErrors falls through to the same return as Success, so the errors are
                // not kept in the resulting status.
                case TemplatesWorkResult.SuccessWithErrors: return DeploymentStatusResult.OK;
                case TemplatesWorkResult.Skipped: return DeploymentStatusResult.Skipped;
                case TemplatesWorkResult.Excluded: return DeploymentStatusResult.Excluded;
                // When supportLicenceExceeded is false, a reached or exceeded license is reported
                // as Error rather than LicenseExceeded.
                case TemplatesWorkResult.LicenseReachedOrExceeded: return supportLicenceExceeded ? DeploymentStatusResult.LicenseExceeded : DeploymentStatusResult.Error;
                case TemplatesWorkResult.MissingOrInvalidLicense: return DeploymentStatusResult.InvalidLicense;

                // Cancelled, DatabaseImcompatible, ExceptionThrown, Failed and any value without a
                // case all become Error.
                default: return DeploymentStatusResult.Error;
            }
        }

        /// <summary>
        /// Only the EWS deployment method supports installing to OWA. Every other method returns
        /// false.
        /// </summary>
        internal static bool IsOWAInstallSupported(this OWADeploymentMethod method)
        {
            return method == OWADeploymentMethod.EWS;
        }

        /// <summary>
        /// Converts a <see cref="TemplateType" /> value to a numerical value that can be used for sorting comparisons.
        /// </summary>
        public static int ToComparisonValue(this TemplateType type)
        {
            // These ranks are what TemplateTypeComparer compares, so changing a number here
            // changes the sort order everywhere that comparer is used.
            switch (type)
            {
                case TemplateType.Signature: return 1;
                case TemplateType.Campaign: return 2;
                case TemplateType.Disclaimer: return 3;
                case TemplateType.Stationery: return 4;

                // An unrecognised type ranks 0, so it sorts ahead of all four known types rather
                // than causing an exception.
                default: return 0;
            }
        }
    }
}
