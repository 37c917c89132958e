/*
 * Defines an operation that can carry a captured stack trace and free-form detail, and adds both
 * to the exception text it builds for event log reports. Every constructor except the two-argument
 * one ends up in the four-argument constructor, which stores a non-blank stack trace and a
 * non-null parent. The trace can be captured from Common.Runtime.StackTrace with leading lines
 * removed. Event log reporting is suppressed while ApplicationLog reports that exceptions are
 * being handled silently; in that case the exception is recorded with ApplicationLog instead.
 */
using System;
using System.Text;
using Evtalor.Common;

namespace Evtalor.RuntimeSupport
{
    public class RuntimeSupportOperation : OperationBase
    {
        protected RuntimeSupportOperation(string className, string methodName) : base(className, methodName)
        {
        }

        protected internal RuntimeSupportOperation(string className, string methodName, OperationBase parentOperation) : this(className, methodName, null, parentOperation)
        {
        }

        protected internal RuntimeSupportOperation(string className, string methodName, string stackTrace) : this(className, methodName, stackTrace, null)
        {
        }

        /// <summary>
        /// Chains to the two-argument constructor first, so base setup runs before the trace and
        /// parent are applied. A null or whitespace trace leaves the stored trace unset.
        /// </summary>
        protected internal RuntimeSupportOperation(string className, string methodName, string stackTrace, OperationBase parentOperation) : this(className, methodName)
        {
            if (!string.IsNullOrWhiteSpace(stackTrace)) SetStackTrace(stackTrace);
            if (parentOperation != null) SetParent(parentOperation);
        }

        private string _stackTrack;

        public string EventLogDetail { get; set; } = null;

        public void SetStackTrace()
        {
            SetStackTrace(1);
        }

        private void SetStackTrace(ushort callsToRemove)
        {
            string stackTrace = Common.Runtime.StackTrace;
            if (!string.IsNullOrWhiteSpace(stackTrace))
            {
                callsToRemove++; // remove the call to RuntimeSupportOperation.SetStackTrace()
                // Each pass cuts the text up to and including the next Environment.NewLine. If the
                // trace has fewer lines than requested, the loop stops early and keeps what is
                // left.
                while (callsToRemove > 0)
                {
                    int idxCrLf = stackTrace.IndexOf(Environment.NewLine);
                    if (idxCrLf == -1)
                        break;
                    stackTrace = stackTrace.Substring(idxCrLf + Environment.NewLine.Length);
                    callsToRemove--;
                }
                // Reached only for a non-blank captured trace; a blank one leaves any previously
                // stored trace in place.
                SetStackTrace(stackTrace);
            }
        }

        public void SetStackTrace(string stackTrace)
        {
            _stackTrack = stackTrace;
        }

        public RuntimeSupportOperation WithCurrentStackTrace()
        {
            // Same trimming as SetStackTrace(), but returns this so the call can be chained.
            SetStackTrace(1);
            return this;
        }

        /// <summary>
        /// Chainable method for setting detail to be included in any event log the <see cref="RuntimeSupportOperation"/> reports to.
        /// </summary>
        /// <param name="eventLogDetail">The additional detail.</param>
        /// <returns>The <see cref="RuntimeSupportOperation"/> instance.</returns>
        public RuntimeSupportOperation WithEventLogDetail(string eventLogDetail)
        {
            this.EventLogDetail = eventLogDetail;
            return this;
        }

        protected override bool ShouldReportToWindowsEventLog(Exception ex)
        {
            bool shouldReport = base.ShouldReportToWindowsEventLog(ex);
            // Silent handling only overrides a positive decision from the base class; a base
            // decision not to report is returned unchanged.
            if (shouldReport && ApplicationLog.IsHandlingExceptionsSilently())
            {
                ApplicationLog.RecordExceptionHandledSilently(ex);
                shouldReport = false;
            }
            return shouldReport;
        }

        protected override void AddSupplementaryExceptionInfo(StringBuilder sb, Exception ex)
        {
            base.AddSupplementaryExceptionInfo(sb, ex);
            if(!string.IsNullOrWhiteSpace(_stackTrack))
            {
                sb.AppendLine();
                sb.AppendLine("Stack Trace: ");
                // Avoids a blank line after a trace that already ends with a newline.
                if (_stackTrack.EndsWith(Environment.NewLine))
                    sb.Append(_stackTrack);
                else
                    sb.AppendLine(_stackTrack);
            }
            if (!string.IsNullOrWhiteSpace(EventLogDetail))
            {
                sb.AppendLine();
                sb.AppendLine("Additional Information:");
                sb.AppendLine(EventLogDetail);
            }
        }

        protected override string NamespaceName => "Evtalor.RuntimeSupport";
    }
}
