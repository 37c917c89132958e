using System.Diagnostics;
using Microsoft.Win32;

namespace Evtalor.RuntimeSupport.Operations
{
    /// <summary>Represents the concept of a Windows Registry audit operation.</summary>
    public abstract class RegistryOperationBase : LegacyOperationBase, IOperationWithDescription
    {
        private string _description;
        private bool _isCustomDescription;

        protected RegistryOperationBase(string methodName)
            : this(methodName, null)
        {
        }

        protected RegistryOperationBase(string methodName, RegistryKeyEx key)
        : base($"Evtalor.RuntimeSupport.{methodName}()")
        {
            _description = MethodName;
            Key = key;
        }

        /// <summary>The description of this operation.</summary>
        public string Description
        {
            [DebuggerStepThrough]
            get => _description;
            protected set
            {
                _description = value;
                _isCustomDescription = true;
            }
        }

        bool IOperationWithDescription.IsCustomDescription => _isCustomDescription;

        /// <summary>The registry key that contains the target of the operation.</summary>
        public RegistryKeyEx Key
        {
            get;
        }

        /// <summary>Registry operations force raw-data logging.</summary>
        protected internal override bool ForceRawDataLogging => true;

        /// <summary>Registry operations do not force recording of start and finish (of the method) within the log.</summary>
        protected internal override bool ForceRecordMethodEntryExit => false;
        
        /// <summary>Registry operations suppress operation-block output when the Registry access setting is turned off.</summary>
        protected internal override bool SuppressAuditedBlockOutput => !ApplicationLog.RegistryLogging;
    }
}
