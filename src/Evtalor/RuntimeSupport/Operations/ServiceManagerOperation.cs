using System.Diagnostics;

namespace Evtalor.RuntimeSupport.Operations
{
    /// <summary>This class represents the General type <see cref="ServiceManager"/> which in turn represents operations carried out on services on the local
    /// computer.</summary>
    public class ServiceManagerOperation : LegacyOperationBase
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly bool _suppressAuditedBlockOutput;

        internal ServiceManagerOperation(string methodName, bool silent)
            : base($"Evtalor.RuntimeSupport.ServiceManager.{methodName}()")
        {
            _suppressAuditedBlockOutput = silent;
        }

        /// <summary>Service management operations suppress operation-block output when any heartbeat logging is disabled via a configuration setting.</summary>
        protected internal override bool SuppressAuditedBlockOutput => _suppressAuditedBlockOutput;
    }
}
