/*
 * An exception type that code outside this assembly can catch but never construct.
 */
using SmartAssembly.Attributes;
using System;

namespace Evtalor.ExchangeWebServices.Exceptions
{
    [DoNotObfuscateType]
    public class ResetDelegateCalendarPermissionsException : Exception
    {
        /// <summary>
        /// Keeps the original failure as InnerException.
        /// </summary>
        internal ResetDelegateCalendarPermissionsException(string msg, Exception innerException) : base(msg, innerException)
        {
        }
    }
}
