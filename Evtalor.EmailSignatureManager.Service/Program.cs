using System;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using Serilog;
using Serilog.Core;
using Serilog.Events;

namespace Evtalor.EmailSignatureManager.Service
{
    /// <summary>
    /// Evtalor.EmailSignatureManager.Service.exe [/settings=&lt;file&gt;] [/console]: runs in the console (always under Mono),
    /// else as the Windows service EVTALORESMS.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string settingsFile = args.FirstOrDefault(a => a.StartsWith("/settings=", StringComparison.OrdinalIgnoreCase))?.Substring(10);
            bool console = Type.GetType("Mono.Runtime") != null || Environment.UserInteractive || args.Contains("/console", StringComparer.OrdinalIgnoreCase);

            if (console)
                Log.Logger = new LoggerConfiguration().MinimumLevel.Information().WriteTo.Sink(new ConsoleSink()).CreateLogger();

            var service = new EmailSignatureManagerService(settingsFile);

            if (!console)
            {
                ServiceBase.Run(new WindowsService(service));
                return 0;
            }

            if (!service.Start())
                return 1;

            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            Console.WriteLine("Press Ctrl+C to stop.");
            stop.WaitOne();
            service.Stop();
            return 0;
        }

        private sealed class WindowsService : ServiceBase
        {
            private readonly EmailSignatureManagerService _service;

            internal WindowsService(EmailSignatureManagerService service)
            {
                _service = service;
                ServiceName = "EVTALORESMS";
            }

            protected override void OnStart(string[] args)
            {
                if (!_service.Start())
                    throw new InvalidOperationException("The Email Signature Manager service failed to start");
            }

            protected override void OnStop() => _service.Stop();
        }

        private sealed class ConsoleSink : ILogEventSink
        {
            public void Emit(LogEvent logEvent) =>
                Console.WriteLine("{0:HH:mm:ss} {1} {2}", logEvent.Timestamp, logEvent.Level, logEvent.RenderMessage());
        }
    }
}
