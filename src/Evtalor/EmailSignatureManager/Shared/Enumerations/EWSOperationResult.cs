namespace Evtalor.EmailSignatureManager.Shared.Enumerations
{
    /// <summary>
    /// Indicates the outcome of a PullMailboxInformationFromExchange() attempt against a 
    /// specific server
    /// </summary>
    internal enum EWSOperationResult
    {
        /// <summary>
        /// Data was retrieved successfully
        /// </summary>
        Success,

        /// <summary>
        /// Data could not be retrieved from the current server because it is not a CAS (in a 2007 deployment)
        /// </summary>
        ThisServerFailed,

        /// <summary>
        /// A fatal error occurred and no further attempts should be made
        /// </summary>
        FatalErrorOccurred
    }
}
