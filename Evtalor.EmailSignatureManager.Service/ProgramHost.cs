/*
 * Shared entry point for both service programs. Run parses the command line and sets up logging,
 * then builds the program's start and stop pair through the supplied factory. It either hands that
 * pair to the Windows service controller or runs it in the console until Ctrl+C. The programs'
 * Start methods call HandleFrameworkExceptions and OpenStore. OpenStore turns a settings file, or
 * the default configuration, into an open Store.
 */
using System;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using Evtalor.EmailSignatureManager.Shared;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.ExceptionHandling;
using Evtalor.RuntimeSupport;
using Serilog;
using Serilog.Core;
using Serilog.Events;

namespace Evtalor.EmailSignatureManager
{
    /// <summary>
    /// The start both program exes share: [/settings=&lt;file&gt;] [/console] runs the program in the console (always under
    /// Mono), else as its Windows service.
    /// </summary>
    internal static class ProgramHost
    {
        internal static int Run(string[] args, string serviceName, string registryKey, string description, Func<string, (Func<bool> Start, Action Stop)> build)
        {
            // Substring(10) drops the ten characters of "/settings=", so "/settings=esm.xml" gives
            // "esm.xml"; without the switch the value is null and the default configuration is
            // used.
            string settingsFile = args.FirstOrDefault(a => a.StartsWith("/settings=", StringComparison.OrdinalIgnoreCase))?.Substring(10);
            // Console mode applies under Mono, in an interactive session or with /console; only a
            // non-interactive start without the switch on another runtime runs as a service.
            bool console = Type.GetType("Mono.Runtime") != null || Environment.UserInteractive || args.Contains("/console", StringComparer.OrdinalIgnoreCase);

            // The logging switches of the command line (/verbose, /LogFile=<file> …), else those of the program's registry key.
            var logging = UnattendedApplicationLoggingConfiguration.Build(args);
            if (!logging.RequiresInitialisation())
                logging = new UnattendedApplicationLoggingConfiguration(registryKey);
            // The console sink is attached only in console mode; a service writes only to the
            // sinks the logging configuration sets up.
            ApplicationLog.Initialise(logging, console ? new ILogEventSink[] { new ConsoleSink() } : new ILogEventSink[0]);

            var program = build(settingsFile);

            if (!console)
            {
                // ServiceBase.Run blocks until the service stops; a failed start surfaces as the
                // exception thrown from OnStart rather than through the exit code.
                ServiceBase.Run(new WindowsService(serviceName, description, program.Start, program.Stop));
                return 0;
            }

            // In the console a failed start ends the process with exit code 1.
            if (!program.Start())
                return 1;

            var stop = new ManualResetEvent(false);
            // Cancelling the key press keeps the process from ending at once, so program.Stop runs
            // before Main returns.
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            Console.WriteLine("Press Ctrl+C to stop.");
            stop.WaitOne();
            program.Stop();
            return 0;
        }

        /// <summary>
        /// Framework exceptions are logged (ExtendedExceptionHandler) and, unless another handler takes them, handled.
        /// </summary>
        internal static void HandleFrameworkExceptions()
        {
            // Registering only when absent lets both Start methods call this without adding the
            // same handler twice.
            if (!ExceptionManager.IsHandlerRegistered(OnExceptionThrown))
                ExceptionManager.RegisterExceptionThrownHandler(OnExceptionThrown, ExtendedExceptionHandler.Instance);
        }

        private static void OnExceptionThrown(object sender, ExceptionManagerEventArgs e)
        {
            if (ExceptionManager.GetRegisteredHandlerCount(OnExceptionThrown) == 0)
                e.Handled = true;
        }

        /// <summary>
        /// Opens the store the settings file (ConfigurationSettings XML; null for the default file) names; false (logged)
        /// when there are no settings or the store does not open.
        /// </summary>
        internal static bool OpenStore(string settingsFile, out Store store, out ConfigurationSettings configuration)
        {
            store = null;
            // A given file is read as DatabaseSettings XML and converted; without one,
            // ConfigurationSettings.Load supplies the configuration, and a null from either path
            // is logged with the default file's name.
            configuration = (settingsFile != null)
                ? ConfigurationSettings.FromDatabaseSettings(DatabaseSettings.Deserialise(File.ReadAllText(settingsFile)))
                : ConfigurationSettings.Load();
            if (configuration == null)
            {
                Log.Error("No settings file: {File}", ConfigurationSettings.GetDefaultConfigurationFile().FullName);
                return false;
            }

            store = new Store(configuration);
            // Any result other than Success counts as failure and is logged with the database
            // name.
            if (store.OpenConnection(null) != OpenConnectionResultFlag.Success)
            {
                Log.Error("Unable to open the store {Database}", configuration.DatabaseName);
                return false;
            }

            return true;
        }

        private sealed class WindowsService : ServiceBase
        {
            private readonly string _description;
            private readonly Func<bool> _start;
            private readonly Action _stop;

            internal WindowsService(string serviceName, string description, Func<bool> start, Action stop)
            {
                ServiceName = serviceName;
                _description = description;
                _start = start;
                _stop = stop;
            }

            protected override void OnStart(string[] args)
            {
                // Throwing from OnStart makes the service controller report the start as failed
                // instead of leaving a running service that does nothing.
                if (!_start())
                    throw new InvalidOperationException(_description + " failed to start");
            }

            protected override void OnStop() => _stop();
        }

        private sealed class ConsoleSink : ILogEventSink
        {
            public void Emit(LogEvent logEvent) =>
                Console.WriteLine("{0:HH:mm:ss} {1} {2}", logEvent.Timestamp, logEvent.Level, logEvent.RenderMessage());
        }
    }
}
