/*
 * Holds either fetched user data or the exception that stopped the fetch; each constructor sets
 * one and leaves the other null.
 */
using System;
using Evtalor.EmailSignatureManager.Shared.Exceptions;
using Evtalor.EmailSignatureManager.Shared.Models;

namespace Evtalor.EmailSignatureManager.Shared
{
    internal class FetchUserDataResult
    {
        internal FetchUserDataResult(UserData data)
        {
            Data = data;
            Exception = null;
        }

        internal FetchUserDataResult(Exception ex)
        {
            Exception = ex;
            Data = null;
        }

        public UserData Data { get; }

        public Exception Exception { get; }

        /// <summary>
        /// Also true for subclasses of that exception type.
        /// </summary>
        public bool IsCustomDataSourceException => Exception is CustomDataLoadException;
    }
}
