/*
 * Outcome of choosing an OWA deployment method; only EWS names a method, and the rest say why none
 * applies.
 */
namespace Evtalor.EmailSignatureManager.Shared.Enumerations
{
    internal enum OWADeploymentMethod
    {
        EWS = 0,
        NotSupportedSharedMailbox = 1,
        NotSupportedNoMailboxAccess = 2,
        NoAvailableMethod = 3
    }
}
