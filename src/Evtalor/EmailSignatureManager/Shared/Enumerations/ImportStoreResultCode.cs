/*
 * Result codes for storing imported data; each value after Success names the step that failed,
 * with Unknown last at seven.
 */
using Evtalor.Common;

namespace Evtalor.EmailSignatureManager.Shared.Enumerations
{
    public enum ImportStoreResultCode
    {
        Success = 0,
        OpenImportDatabaseFailed = 1,
        LoadImportDataFailed = 2,
        FailedToStartTransaction = 3,
        DeleteExistingDataFailed = 4,
        ImportDataFailed = 5,
        ExceptionThrown = 6,
        Unknown = 7
    }
}
