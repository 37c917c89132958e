/*
 * Names an operation for the legacy operation base and answers the base's override hooks: raw data
 * logging is always on, while entry/exit recording and writing the output cache on disposal follow
 * constructor flags.
 */
using Evtalor.RuntimeSupport.Operations;

namespace Evtalor.RuntimeSupport.ActiveDirectory
{
    public class ActiveDirectoryOperation : LegacyOperationBase
    {
        private readonly bool _writeOutputCacheOnDisposal = false;
        private readonly bool _recordEntryExit = true;

        private readonly bool _needsPassOverride = false;
        private readonly bool _traceErrorsInProduction = false;

        /// <summary>
        /// The base receives the method name wrapped in the namespace prefix and a trailing "()",
        /// so "Lookup" becomes "Evtalor.RuntimeSupport.ActiveDirectory.Lookup()".
        /// </summary>
        internal ActiveDirectoryOperation(string methodName, bool recordEntryExit = true, bool writeOutputCacheOnDisposal = false, bool needsPassOverride = false, bool traceErrorsInProduction = false)
            : base(string.Concat("Evtalor.RuntimeSupport.ActiveDirectory.", methodName, "()"))
        {
            // Constructor arguments always replace the field initializers, whose values match the
            // parameter defaults.
            _recordEntryExit = recordEntryExit;
            _writeOutputCacheOnDisposal = writeOutputCacheOnDisposal;
            _needsPassOverride = needsPassOverride;
            _traceErrorsInProduction = traceErrorsInProduction;
        }

        protected internal override bool ForceRawDataLogging
        {
            get
            {
                return true;
            }
        }

        protected internal override bool ForceRecordMethodEntryExit
        {
            get
            {
                return _recordEntryExit;
            }
        }

        protected internal override bool ForceWriteOutputCacheOnDisposal
        {
            get
            {
                return _writeOutputCacheOnDisposal;
            }
        }
    }
}
