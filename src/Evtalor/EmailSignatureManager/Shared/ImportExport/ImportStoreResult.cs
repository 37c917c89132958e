/*
 * Reports an import-store step's outcome: the result code, the import settings in use and, where
 * one was captured, the exception behind it.
 */
using System;
using Evtalor.EmailSignatureManager.Shared.Enumerations;

namespace Evtalor.EmailSignatureManager.Shared.ImportExport
{
	public class ImportStoreResult
	{
		public ImportStoreResult(ImportStoreResultCode code, ImportStoreSettings settings, Exception exception = null)
		{
			ResultCode = code;
			Settings = settings;
			LastException = exception;
		}

		public ImportStoreResultCode ResultCode { get; }

		public ImportStoreSettings Settings { get; }

		public Exception LastException { get; }
	}
}
