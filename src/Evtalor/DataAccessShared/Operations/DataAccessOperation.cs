/*
 * Represents a data access call as an operation derived from LegacyOperationBase that always
 * forces raw data logging and can suppress audited block output. The four internal constructors
 * fill in defaults and pass everything to one private constructor, which builds the operation name
 * and stores the silent flag.
 */
using System.Diagnostics;

using Evtalor.RuntimeSupport.Operations;

namespace Evtalor.DataAccessShared.Operations
{
	public class DataAccessOperation : LegacyOperationBase
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool mSuppressAuditedBlockOutput = false;

		/// <summary>
		/// Defaults: the short name is expanded, there is no stack trace, and output is not
		/// suppressed.
		/// </summary>
		internal DataAccessOperation(string methodName) :
			this(methodName, false, null, false)
		{ }

		internal DataAccessOperation(string methodName, string stackTrace) :
			this(methodName, false, stackTrace, false)
		{ }

		internal DataAccessOperation(string methodName, string stackTrace, bool silent) :
			this(methodName, false, stackTrace, silent)
		{ }

		internal DataAccessOperation(string methodName, bool isFullName, string stackTrace) :
			this(methodName, isFullName, stackTrace, false)
		{ }

		/// <summary>
		/// Unless isFullName is true, the name is expanded, e.g. "Open" becomes
		/// "Evtalor.DataAccessShared.Open()".
		/// </summary>
		private DataAccessOperation(string methodName, bool isFullName, string stackTrace, bool silent) :
			base(isFullName ? methodName : "Evtalor.DataAccessShared." + methodName + "()", stackTrace)
		{
			// The silent flag is stored here and read back only by SuppressAuditedBlockOutput.
			this.mSuppressAuditedBlockOutput = silent;
		}


		protected internal override bool ForceRawDataLogging { get { return true; } }

		protected internal override bool SuppressAuditedBlockOutput { get { return this.mSuppressAuditedBlockOutput; } }
	}
}
