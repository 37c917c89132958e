/*
 * Outcome of opening a connection, with Success at zero.
 */
namespace Evtalor.EmailSignatureManager.Shared.Enumerations
{
    public enum OpenConnectionResultFlag
    {
        Success = 0,
        /// <summary>
        /// None shares zero with Success; from Failure on, the values count up from one to eight,
        /// so they are not bit flags.
        /// </summary>
        None = Success,
        Failure,
        UnrecognisedDatabaseFormat,
        DatabaseNotFound,
        AuthenticationError,
        HighConcurrency,
        FailedToUpdateSchema,
        UpgradeNotPermitted,
        DatabaseNewerVersion
    }
}
