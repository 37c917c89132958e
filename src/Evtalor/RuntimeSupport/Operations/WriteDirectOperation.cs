/*
 * An operation whose log messages get a time stamp by default and no level, reported under a fixed
 * namespace name.
 */
using System;
using Serilog.Events;
using Evtalor.Common;

namespace Evtalor.RuntimeSupport.Operations
{
    internal sealed class WriteDirectOperation : OperationBase
    {
        private WriteDirectOperation(string className, string methodName)
            : base(className, methodName)
        {
            // Time stamps stay on unless a caller clears this, while IncludeLevel keeps its
            // default of false.
            IncludeTimeStamp = true;
        }

        protected override string FormatEventMessage(DateTime whenReported, LogEventLevel level, string message)
        {
            return base.FormatEventMessage(whenReported, level, message, false, IncludeTimeStamp, IncludeLevel);
        }

        public bool IncludeTimeStamp { get; set; }

        public bool IncludeLevel { get; set; }

        /// <summary>Overrides to return a non-<c>null</c> reference.</summary>
        protected override string NamespaceName
        {
            get
            {
                // Unlike ConvertedOperation, which returns an empty name, this reports a fixed
                // namespace.
                return "Evtalor.RuntimeSupport";
            }
        }

    }
}
