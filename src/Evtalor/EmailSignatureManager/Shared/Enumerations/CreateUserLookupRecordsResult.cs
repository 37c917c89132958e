namespace Evtalor.EmailSignatureManager.Shared.Enumerations
{
    /// <summary>
    /// 	Enumerates the possible values that can be returned by the 
    /// 	CreateUserLookupRecordsFromExchange method
    /// </summary>
    internal enum CreateUserLookupRecordsResult
    {
        /// <summary>
        /// 	Processing completed successfully
        /// </summary>
        Success = 0,

        /// <summary>
        /// 	Processing completed without error, but no identities could be read from Active Directory
        /// </summary>
        NoIdentities = 1,

        /// <summary>
        /// 	The processing failed
        /// </summary>
        Failed = 2
    }
}
