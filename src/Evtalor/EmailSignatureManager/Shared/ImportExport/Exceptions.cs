/*
 * Two exception types keep export failures apart from import failures, so callers can catch each
 * direction on its own.
 */
#region Using Directives

using SmartAssembly.Attributes;
using System;

#endregion

namespace Evtalor.EmailSignatureManager.Shared.ImportExport
{
    [DoNotObfuscateType]
    public class ExportException : Exception
    {
        /// <summary>
        /// Internal, so only this assembly can throw it; innerException is null when there is no
        /// underlying cause.
        /// </summary>
        internal ExportException(string message, Exception innerException = null) : base(message, innerException) { }
    }

    [DoNotObfuscateType]
    public class ImportException : Exception
    {
        internal ImportException(string message, Exception innerException = null) : base(message, innerException) { }
    }
}
