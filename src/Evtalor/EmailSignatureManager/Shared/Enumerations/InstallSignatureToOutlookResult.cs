/*
 * Outcome of installing one signature to Outlook, with Success as zero.
 */
namespace Evtalor.EmailSignatureManager.Shared.Enumerations
{
    public enum InstallSignatureToOutlookResult
    {
        Success = 0,
        CopyImagesLocalFailed = 1,
        Failure = 2
    }
}
