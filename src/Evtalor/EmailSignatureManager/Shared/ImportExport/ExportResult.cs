/*
 * Carries an export's outcome: the settings it used and any fatal exception, whose absence alone
 * means success.
 */
using System;

namespace Evtalor.EmailSignatureManager.Shared.ImportExport
{
	public class ExportResult
	{
		public ExportResult(ExportSettings settings, Exception exception = null)
		{
			Settings = settings;
			FatalException = exception;
		}

		public bool Success => FatalException == null;

		public ExportSettings Settings { get; }

		public Exception FatalException { get; protected set; }
	}
}
