/*
 * Why deploying templates is blocked: signatures are missing or out of date.
 */
namespace Evtalor.EmailSignatureManager.Shared.Enumerations
{
    public enum PreventDeployTemplatesReason
    {
        SignaturesMissing = 0,

        SignaturesOutOfDate = 1
    }
}
