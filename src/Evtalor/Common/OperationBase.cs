/*
 * A logging context for one method call that can be chained to a parent. SetParent fills in
 * whatever the child lacks from the parent's logger, factory, cancellation token, event cache,
 * silence and context data. Report binds a Serilog template, writes the event to the resolved
 * logger when its level is enabled, and appends formatted text to the cache when there is one, so
 * operations in a chain can share one cache list. HandleException reports at a level taken from
 * the behaviour flags, may write to the Windows event log, and may rethrow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Serilog;
using Serilog.Events;

namespace Evtalor.Common
{
    /// <summary>
    /// A method-scoped logging context: reports events through Serilog (with SourceContext, method name/stack and context data),
    /// optionally caches them, and handles exceptions according to a <see cref="HandleExceptionBehaviour"/>.
    /// </summary>
    public abstract class OperationBase : IDisposable
    {
        private readonly string _className;
        private readonly string _methodName;
        /// <summary>
        /// Apart from the shared cache list, inherited values are copied once in SetParent. Later
        /// SetLogger or SetCancellationToken calls on the parent do not reach this operation.
        /// </summary>
        private OperationBase _parent;
        private ILogger _logger;
        private CancellationToken _cancellationToken;
        private List<EventData> _cache;
        private bool _silent;

        protected OperationBase(string className, string methodName)
        {
            _className = className;
            _methodName = methodName;
        }

        protected OperationBase(string className, string methodName, OperationBase parentOperation)
            : this(className, methodName)
        {
            if (parentOperation != null)
                SetParent(parentOperation);
        }

        /// <summary>The namespace of the class the operation runs in.</summary>
        protected abstract string NamespaceName { get; }

        /// <summary>Namespace, class and method, skipping empty parts.</summary>
        public string FullName => string.Join(".", new[] { NamespaceName, _className, _methodName }.Where(s => !string.IsNullOrEmpty(s)));

        /// <summary>The full names of the operations from the root to this one.</summary>
        public string Stack => _parent == null ? FullName : _parent.Stack + " > " + FullName;

        public OperationFactory Factory { get; internal set; }

        public IDictionary<string, object> ContextData { get; internal set; }

        public CancellationToken CancellationToken => _cancellationToken;

        public OperationBase Parent => _parent;

        /// <summary>The Serilog SourceContext for events of this operation.</summary>
        public string GetSourceContext()
        {
            return string.Join(".", new[] { NamespaceName, _className }.Where(s => !string.IsNullOrEmpty(s)));
        }

        public void ThrowIfCancelled()
        {
            _cancellationToken.ThrowIfCancellationRequested();
        }

        #region Set-up

        /// <summary>
        /// Only fills gaps: a child that already has a logger, factory, cancellable token or cache
        /// keeps it, so set those first if they should win. Silence is inherited but never cleared.
        /// Context data is copied key by key into the child's own dictionary, and the child's keys
        /// win, e.g. parent {A=1,B=2} and child {B=9} give {A=1,B=9}. Passing null only clears the
        /// parent link.
        /// </summary>
        public void SetParent(OperationBase parent)
        {
            _parent = parent;
            if (parent == null)
                return;
            if (_logger == null) _logger = parent._logger;
            if (Factory == null) Factory = parent.Factory;
            if (!_cancellationToken.CanBeCanceled) _cancellationToken = parent._cancellationToken;
            // The list instance is shared, not copied, so the child's events also show up in the
            // parent's GetCachedEvents; that is why additions lock it.
            if (_cache == null) _cache = parent._cache;
            if (parent._silent) _silent = true;
            if (parent.ContextData != null)
            {
                ContextData = ContextData ?? new Dictionary<string, object>();
                foreach (var kvp in parent.ContextData)
                {
                    if (!ContextData.ContainsKey(kvp.Key))
                        ContextData[kvp.Key] = kvp.Value;
                }
            }
        }

        public void SetLogger(ILogger logger) => _logger = logger;

        public void SetCancellationToken(CancellationToken token) => _cancellationToken = token;

        /// <summary>Creates the operation's own event cache (if it has none yet).</summary>
        public void CreateCache()
        {
            if (_cache == null)
                _cache = new List<EventData>();
        }

        /// <summary>Stops the operation reporting anything.</summary>
        public void SetSilent() => _silent = true;

        /// <summary>A copy of the events cached so far (null when the operation has no cache).</summary>
        public List<EventData> GetCachedEvents()
        {
            // The copy is taken under the same lock that Report uses, so the caller can enumerate
            // it while other threads keep reporting.
            if (_cache == null)
                return null;
            lock (_cache)
            {
                return new List<EventData>(_cache);
            }
        }

        /// <summary>
        /// Resolved on every report: the operation's own logger, then the factory's, then Serilog's
        /// global Log.Logger. Replacing Log.Logger later therefore still affects operations with
        /// neither of the first two.
        /// </summary>
        private ILogger Logger => _logger ?? Factory?.Logger ?? Log.Logger;

        #endregion

        #region Reporting

        public void Verbose(string template, params object[] values) => Report(LogEventLevel.Verbose, template, values, null);

        public void Debug(string template, params object[] values) => Report(LogEventLevel.Debug, template, values, null);

        public void Information(string template, params object[] values) => Report(LogEventLevel.Information, template, values, null);

        public void Warning(string template, params object[] values) => Report(LogEventLevel.Warning, template, values, null);

        public void Error(string template, params object[] values) => Report(LogEventLevel.Error, template, values, null);

        /// <summary>Reports an event at the specified level (nothing when silent).</summary>
        public void Report(LogEventLevel level, string template, object[] values, Exception exception)
        {
            if (_silent)
                return;

            var logger = Logger;
            var toLogger = logger.IsEnabled(level);
            // A disabled level still builds the event when a cache exists, so cached text can
            // include levels that the logger filters out.
            if (!toLogger && _cache == null)
                return;

            if (!logger.BindMessageTemplate(template ?? string.Empty, values ?? new object[0], out var messageTemplate, out var properties))
            {
                // The logger binds nothing when it is silent; bind positionally so the cached text is still rendered.
                messageTemplate = new Serilog.Parsing.MessageTemplateParser().Parse(template ?? string.Empty);
                var count = messageTemplate.Tokens.OfType<Serilog.Parsing.PropertyToken>().Count();
                // Only as many values are bound as the template has property tokens, e.g. "{A}
                // {B}" with three values uses the first two.
                properties = messageTemplate.GetProperties((values ?? new object[0]).Take(count).ToArray());
            }

            // One timestamp serves both the Serilog event and the cached text, which uses its UTC
            // form.
            var now = DateTimeOffset.Now;
            var logEvent = new LogEvent(now, level, exception, messageTemplate, properties).AddContextFor(this);

            if (toLogger)
                logger.Write(logEvent);

            if (_cache != null)
            {
                var text = FormatEventMessage(now.UtcDateTime, level, logEvent.RenderMessage());
                var data = exception == null ? new EventData(level, text) : new EventData(text, exception);
                lock (_cache)
                {
                    _cache.Add(data);
                }
            }
        }

        /// <summary>Formats the text of an event (as cached).</summary>
        protected virtual string FormatEventMessage(DateTime whenReported, LogEventLevel level, string message)
        {
            // Overrides can call the protected overload to leave out the full name, time stamp or
            // level.
            return FormatEventMessage(whenReported, level, message, true, true, true);
        }

        protected string FormatEventMessage(DateTime whenReported, LogEventLevel level, string message, bool withFullName, bool withTimeStamp, bool withLevel)
        {
            // Falls back to the default factory's formatter when this operation has no factory,
            // e.g. one constructed directly rather than through OperationFactory.Build.
            var formatter = Factory?.Formatter ?? OperationFactory.Default.Formatter;
            return formatter.Format(this, whenReported, level, message, withFullName, withTimeStamp, withLevel);
        }

        #endregion

        #region Exceptions

        /// <summary>Reports the exception as the behaviour asks, and rethrows it if the behaviour includes <see cref="HandleExceptionBehaviour.Throw"/>.</summary>
        public void HandleException(Exception ex, string message, HandleExceptionBehaviour behaviour = HandleExceptionBehaviour.Report, IDictionary<string, object> contextData = null)
        {
            var isCancellation = ex is OperationCanceledException;

            // The exception's context data is merged over the operation's, with the exception's
            // keys winning, and is installed only for the Report calls. The finally block restores
            // the previous dictionary even if reporting throws. As a result, the event log text
            // built later lists only the operation's own context data.
            var data = ex.BuildContextData(null, contextData);
            var previous = ContextData;
            if (data != null)
            {
                var merged = previous == null ? new Dictionary<string, object>() : new Dictionary<string, object>(previous);
                foreach (var kvp in data)
                    merged[kvp.Key] = kvp.Value;
                ContextData = merged;
            }

            try
            {
                // With the Report flag, the message is logged with the exception attached.
                // Otherwise ReportSummary or a Warning level logs "message: exception message"
                // without the exception. Otherwise nothing reaches Serilog, e.g. Throw alone only
                // writes any event log entry and rethrows.
                var level = behaviour.HasFlag(HandleExceptionBehaviour.Warning) ? LogEventLevel.Warning : LogEventLevel.Error;
                if (behaviour.HasFlag(HandleExceptionBehaviour.Report))
                {
                    // The :l format renders the string without the quotes that Serilog puts around
                    // string properties.
                    Report(level, "{Message:l}", new object[] { message }, ex);
                }
                else if (behaviour.HasFlag(HandleExceptionBehaviour.ReportSummary) || level == LogEventLevel.Warning)
                {
                    Report(level, "{Message:l}: {ExceptionMessage:l}", new object[] { message, ex.Message }, null);
                }
            }
            finally
            {
                ContextData = previous;
            }

            // The event log entry does not depend on the behaviour flags; only silence or
            // ShouldReportToWindowsEventLog suppresses it.
            if (!_silent && ShouldReportToWindowsEventLog(ex))
            {
                var sb = new StringBuilder();
                sb.AppendLine(message);
                sb.AppendLine("Method: " + Stack);
                sb.AppendLine();
                ex.WriteTo(sb);
                AddSupplementaryExceptionInfo(sb, ex);
                WindowsEventLog.WriteException(Factory?.EventLogSourceName ?? OperationFactory.Default.EventLogSourceName, sb.ToString());
            }

            if (behaviour.HasFlag(HandleExceptionBehaviour.Throw))
            {
                if (isCancellation && behaviour.HasFlag(HandleExceptionBehaviour.DoNotRethrowCancellation))
                    return;
                // ExceptionDispatchInfo rethrows the same exception object and keeps its original
                // stack trace.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex).Throw();
            }
        }

        /// <summary>Whether an exception is written to the Windows event log: when an event source is configured, and not for cancellations.</summary>
        protected virtual bool ShouldReportToWindowsEventLog(Exception ex)
        {
            var source = Factory?.EventLogSourceName ?? OperationFactory.Default.EventLogSourceName;
            return !string.IsNullOrWhiteSpace(source) && !(ex is OperationCanceledException);
        }

        /// <summary>Adds information to the event log text of an exception.</summary>
        protected virtual void AddSupplementaryExceptionInfo(StringBuilder sb, Exception ex)
        {
            if (ContextData != null && ContextData.Count != 0)
            {
                sb.AppendLine();
                sb.AppendLine("Context:");
                foreach (var kvp in ContextData)
                    sb.AppendLine("  " + kvp.Key + " = " + kvp.Value);
            }
        }

        #endregion

        /// <summary>
        /// A virtual no-op, so subclasses can add their own clean-up.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
}
