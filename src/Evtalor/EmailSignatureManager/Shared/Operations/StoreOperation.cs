/*
 * Defines a logged storage operation by prefixing the method name with "Store.". Raw data logging
 * and method entry and exit recording are always forced on; the silent flag only controls whether
 * audited block output is suppressed.
 */
#region

using System.Diagnostics;

#endregion

namespace Evtalor.EmailSignatureManager.Shared.Operations {
	public class StoreOperation : SignSharedOperation {
		#region Fields

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly bool mSuppressAuditedBlockOutput;

		#endregion

		#region Constructors

		/// <summary>
		/// Not silent, so audited block output stays on.
		/// </summary>
		internal StoreOperation(string methodName)
			: this(methodName, false) {
		}

		internal StoreOperation(string methodName, bool silent)
			: base("Store." + methodName) => mSuppressAuditedBlockOutput = silent;

		#endregion
		#region Properties

		protected internal override bool SuppressAuditedBlockOutput => mSuppressAuditedBlockOutput;

		protected internal override bool ForceRawDataLogging => true;

		protected internal override bool ForceRecordMethodEntryExit => true;

		#endregion
	}
}
