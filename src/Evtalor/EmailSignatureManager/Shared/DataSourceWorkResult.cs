/*
 * Packages the outcome of opening or testing a data source connection as an immutable result. The
 * connection can be a direct database, a web service, or both. Every public constructor first runs
 * the private one, which sets failure, Unknown upgrade states and no loaded settings. It then
 * overwrites only what its own inputs supply. Sign settings turn RequiresUpgrade and
 * IsNewerVersion from Unknown into True or False, whether they are passed in directly or read from
 * a service configuration response.
 */
using System;
using Evtalor.EmailSignatureManager.Shared.ClientServer;
using Evtalor.EmailSignatureManager.Shared.Enumerations;

namespace Evtalor.EmailSignatureManager.Shared
{
    public class DataSourceWorkResult
    {
        /// <summary>
        /// This is the baseline for every other constructor. settings.Type is read here, so a null
        /// settings argument throws before any field is set. The two Tested flags come only from
        /// the connection type, not from what a caller actually tried.
        /// </summary>
        private DataSourceWorkResult(DatabaseSettings settings)
        {
            Flag = OpenConnectionResultFlag.Failure;
            DatabaseSettings = settings;
            TestedDatabase = settings.Type.IsDatabaseConnection();
            TestedService = settings.Type.IsWebServiceConnection(false);
            AttemptedLoadSettings = false;
            SignSettings = null;
            ServiceVersion = null;
            ServiceSettings = null;
            RequiresUpgrade = Evtalor.RuntimeSupport.Enumerations.TripleState.Unknown;
            IsNewerVersion = Evtalor.RuntimeSupport.Enumerations.TripleState.Unknown;
            ErrorMessage = null;
        }

        public DataSourceWorkResult(OpenConnectionResultFlag flag, DatabaseSettings databaseSettings) : this(flag, databaseSettings, false, null) { }

        public DataSourceWorkResult(OpenConnectionResultFlag flag, DatabaseSettings databaseSettings, bool attemptedLoadSettings, ApplicationSettings signSettings) : this(databaseSettings)
        {
            Flag = flag;
            AttemptedLoadSettings = attemptedLoadSettings;
            SignSettings = signSettings;

            // Without sign settings, both upgrade flags stay Unknown, which is distinct from
            // False. For example, passing attemptedLoadSettings true with null sign settings still
            // leaves Unknown.
            if (signSettings != null)
            {
                RequiresUpgrade = signSettings.IsUpgradeRequired ? Evtalor.RuntimeSupport.Enumerations.TripleState.True : Evtalor.RuntimeSupport.Enumerations.TripleState.False;
                IsNewerVersion = signSettings.IsNewerVersion ? Evtalor.RuntimeSupport.Enumerations.TripleState.True : Evtalor.RuntimeSupport.Enumerations.TripleState.False;
            }
        }

        /// <summary>
        /// Builds the result of a service configuration call. Any non-null response counts as
        /// success regardless of its contents. The request is read only in that case, so it may be
        /// null when the response is null.
        /// </summary>
        public DataSourceWorkResult(DatabaseSettings settings, GetConfigurationRequest request, GetConfigurationResponse response) : this(settings)
        {
            if (response != null)
            {
                Flag = OpenConnectionResultFlag.Success;
                ServiceVersion = response.ServiceVersion;
                ServiceSettings = response.DatabaseSettings;
                AttemptedLoadSettings = request.ReturnDatabaseSettings;
                if (response.SignSettings != null)
                {
                    SignSettings = response.SignSettings;
                    RequiresUpgrade = response.SignSettings.IsUpgradeRequired ? Evtalor.RuntimeSupport.Enumerations.TripleState.True : Evtalor.RuntimeSupport.Enumerations.TripleState.False;
                    IsNewerVersion = response.SignSettings.IsNewerVersion ? Evtalor.RuntimeSupport.Enumerations.TripleState.True : Evtalor.RuntimeSupport.Enumerations.TripleState.False;
                }
            }
            else
            {
                Flag = OpenConnectionResultFlag.Failure;
            }
        }

        /// <summary>
        /// Chains through the two-argument constructor, so AttemptedLoadSettings is false and
        /// SignSettings is null; only the error text is added.
        /// </summary>
        public DataSourceWorkResult(OpenConnectionResultFlag flag, string errorMessage, DatabaseSettings databaseSettings) : this(flag, databaseSettings)
        {
            ErrorMessage = errorMessage;
        }

        public OpenConnectionResultFlag Flag { get; private set; }
        public DatabaseSettings DatabaseSettings { get; private set; }
        public bool TestedDatabase { get; private set; }
        public bool TestedService { get; private set; }
        public bool AttemptedLoadSettings { get; private set; }
        public ApplicationSettings SignSettings { get; private set; }
        public Version ServiceVersion { get; private set; }
        public DatabaseSettings ServiceSettings { get; private set; }
        public Evtalor.RuntimeSupport.Enumerations.TripleState RequiresUpgrade { get; private set; }
        public Evtalor.RuntimeSupport.Enumerations.TripleState IsNewerVersion { get; private set; }
        public string ErrorMessage { get; private set; }
    }
}
