using System;
using Evtalor.Common;

namespace Evtalor.EmailSignatureManager.Shared.Enumerations
{
    /// <summary>
    /// 	Represents the result of a DeleteObject() request
    /// </summary>
    /// <remarks>
    /// 	The numeric values associated with the members of this enumeration should not be specified
    /// 	as they are used in the server implementation and must remain constant
    /// </remarks>
    [Serializable]
    public enum DeleteObjectResult
    {
        /// <summary>
        /// The object was successfully deleted
        /// </summary>
        Success = 0,

        /// <summary>
        /// The object was already deleted when the operation was requested
        /// </summary>
        AlreadyDeleted = 1,

        /// <summary>
        /// An error occurred while deleting the object
        /// </summary>
        Error = 2,
    }
}
