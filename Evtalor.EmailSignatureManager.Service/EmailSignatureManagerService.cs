/*
 * Hosts the deployment service. Start opens the store, loads the application settings and licence,
 * subscribes to SignRuntime events, and starts the command channel and a ten-second timer. On each
 * tick a deployment cycle starts on a background thread when one was requested or the configured
 * interval has passed. The worker manager's in-progress flag, set under its SyncRoot lock, keeps
 * full cycles and single-user updates from overlapping. Execute answers the command channel. Stop
 * raises the cancellation flag, which SignRuntime reads through OnCancelProcessing, then waits for
 * the running cycle before releasing the store.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using Evtalor.Common;
using Evtalor.EmailSignatureManager.Shared;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Models;
using Evtalor.EmailSignatureManager.Shared.Service;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory;
using Serilog;

namespace Evtalor.EmailSignatureManager.Service
{
    /// <summary>
    /// The Email Signature Manager service (EVTALORESMS): opens the store named by the settings, loads the application
    /// settings and licence, runs SignRuntime's deployment cycle on the service interval and answers the command channel
    /// that ServiceConnection talks to.
    /// </summary>
    public class EmailSignatureManagerService : ServiceApplicationBase, IDisposable
    {
        /// <summary>
        /// Passed as the default to ServiceSettings.GetProcessUsersThreadCount to size the user
        /// processing of a full cycle.
        /// </summary>
        private const ushort DEFAULT_THREAD_COUNT = 4;
        /// <summary>
        /// How often OnTimer checks whether a cycle is due; the deployment interval itself is
        /// ServiceInterval in minutes, so a cycle can start up to ten seconds after it falls due.
        /// </summary>
        private static readonly TimeSpan LOOP_INTERVAL = TimeSpan.FromSeconds(10);

        private readonly string _settingsFile;
        private readonly ServiceWorkerThreadManager _worker = new ServiceWorkerThreadManager();
        /// <summary>
        /// Status shared with QueryStatus callers: the state, cycle number and percentage, updated
        /// by Start, RunCycle, OnCancelProcessing and Stop.
        /// </summary>
        private readonly ServiceStatus _status = ServiceStatus.Build(ServiceState.Stopped);
        private Store _store;
        /// <summary>
        /// Replaced at the start of each cycle when the store returns settings; OnTimer and
        /// UpdateSingleUser read whichever instance is current.
        /// </summary>
        private ApplicationSettings _settings;
        private Timer _timer;
        /// <summary>
        /// The thread of the latest full cycle; Stop joins it so the store is disposed only after
        /// that cycle has ended.
        /// </summary>
        private Thread _cycleThread;
        private CommandServer _server;

        /// <param name="settingsFile">The settings file (ConfigurationSettings XML); null for the default file.</param>
        public EmailSignatureManagerService(string settingsFile = null)
        {
            _settingsFile = settingsFile;
        }

        /// <summary>
        /// False when LoadApplicationLicence returns false or throws; StartCycle and
        /// UpdateSingleUser both refuse work while it is false.
        /// </summary>
        public bool IsLicensed { get; private set; }

        public int Port => _server?.ListeningPort ?? 0;

        public bool Start()
        {
            ProgramHost.HandleFrameworkExceptions();

            UpdateFromRegistry();

            // The configuration is used here only to name the database when the store holds no
            // application settings.
            if (!ProgramHost.OpenStore(_settingsFile, out _store, out ConfigurationSettings configuration))
                return false;

            _settings = _store.LoadApplicationSettings();
            if (_settings == null)
            {
                Log.Error("The store {Database} holds no application settings", configuration.DatabaseName);
                return false;
            }

            try
            {
                // A licence that throws while loading is logged and treated as absent; Start still
                // succeeds, so status queries can be answered while nothing is deployed.
                IsLicensed = _settings.LoadApplicationLicence(this);
            }
            catch (Exception ex)
            {
                Log.Error("The licence could not be loaded: {Message}", ex.Message);
                IsLicensed = false;
            }
            _settings.SetDeploymentProperties(this);
            ServiceSettings.ApplyDetailedTemplateLogging();

            if (!IsLicensed)
                Log.Warning("The Email Signature Manager service is not licensed; no signatures will be deployed.");

            // Subscribed before the server and timer start so that the first cycle already reports
            // progress and can be cancelled; Stop unsubscribes both.
            SignRuntime.DeploymentLogWritten += OnDeploymentLogWritten;
            SignRuntime.CancelProcessing += OnCancelProcessing;

            _server = new CommandServer(this);
            _server.Start(ApplicationSettings.GetServiceIPAddress(), ApplicationSettings.GetServiceIPPort());
            _status.Started();
            // System.Threading.Timer fires first after ten seconds and then every ten seconds, on
            // a thread-pool thread.
            _timer = new Timer(_ => OnTimer(), null, LOOP_INTERVAL, LOOP_INTERVAL);

            Log.Information("Email Signature Manager service started on {Address:l}:{Port}; deployment every {Interval} minute(s)",
                ApplicationSettings.GetServiceIPAddress().ToString(), Port, _settings.ServiceInterval);
            return true;
        }

        public void Stop()
        {
            _worker.CancellationPending = true;
            _timer?.Dispose();
            _cycleThread?.Join();
            _server?.Stop();
            SignRuntime.DeploymentLogWritten -= OnDeploymentLogWritten;
            SignRuntime.CancelProcessing -= OnCancelProcessing;
            _status.Stopped();
            ((IDisposable)_store)?.Dispose();
            _store = null;
        }

        public void Dispose() => Stop();

        /// <summary>
        /// A timer tick: starts a cycle when none is running and the service interval has passed (or one was asked for).
        /// </summary>
        private void OnTimer()
        {
            // A pending request starts a cycle on this tick regardless of how long ago the last
            // one began.
            bool requested = _worker.GetStartWorkOnNextLoop();
            // Due when no cycle has started yet or when whole elapsed minutes reach
            // ServiceInterval; with an interval of 60, a start 59.9 minutes ago is not due, one 60
            // minutes ago is.
            bool due = _worker.LastWorkStarted == null ||
                       (NodaTime.SystemClock.Instance.GetCurrentInstant() - _worker.LastWorkStarted.Value).TotalMinutes >= _settings.ServiceInterval;

            // Once Stop has raised the cancellation flag no new cycle starts, even if the timer
            // still fires.
            if ((requested || due) && !_worker.IsCancellationPending())
                StartCycle();
        }

        /// <summary>
        /// Starts the deployment cycle on its own thread unless one is running; an unlicensed service deploys nothing.
        /// </summary>
        private bool StartCycle()
        {
            // Recording a start time while unlicensed pushes the next due check a full interval
            // ahead, so the warning appears once per interval instead of on every tick.
            if (!IsLicensed)
            {
                Log.Warning("The service is not licensed; the deployment cycle was not run.");
                _worker.LastWorkStarted = NodaTime.SystemClock.Instance.GetCurrentInstant();
                return false;
            }

            // The check and WorkStarted share one lock so a timer tick and a command cannot both
            // start work; UpdateSingleUser uses the same lock and flag.
            lock (ServiceWorkerThreadManager.SyncRoot)
            {
                if (_worker.IsWorkInProgress())
                    return false;

                _worker.WorkStarted();
            }

            // A background thread does not keep the process alive on its own; Stop still joins it
            // before disposing the store.
            _cycleThread = new Thread(RunCycle) { IsBackground = true, Name = "Deployment cycle" };
            _cycleThread.Start();
            return true;
        }

        private void RunCycle()
        {
            TemplatesWorkResult result = TemplatesWorkResult.Unknown;
            try
            {
                _status.CycleStarted();
                // Settings are reloaded each cycle so values saved in the store take effect
                // without a restart; a null result keeps the previous settings.
                _settings = _store.LoadApplicationSettings() ?? _settings;
                _settings.SetDeploymentProperties(this);
                _status.SetState(ServiceState.UpdatingSignatures);
                result = SignRuntime.DeployAndGenerateSignatures(_store, _settings, ServiceSettings.GetProcessUsersThreadCount(DEFAULT_THREAD_COUNT));
            }
            catch (Exception ex)
            {
                ApplicationLog.WriteFrameworkException(ex);
                result = TemplatesWorkResult.ExceptionThrown;
            }
            finally
            {
                // Runs even when deployment throws, so the result is recorded and the in-progress
                // flag cleared; without WorkFinished no later cycle or single-user update could
                // start.
                _status.CycleCompleted(result);
                _worker.WorkFinished();
                Log.Information("Deployment cycle {Cycle} finished: {Result}", _status.CycleNumber, result);
            }
        }

        /// <summary>
        /// Answers one request of the command channel.
        /// </summary>
        public ServiceCommandResponse Execute(ServiceCommandRequest request)
        {
            switch (request.Command)
            {
                case ServiceCommand.QueryStatus:
                    return ServiceCommandResponse.Build(_status);

                case ServiceCommand.DeployGenerateAllUsers:
                    // Licence and stopping are checked first to give specific answers; after them
                    // a false StartCycle means another run holds the in-progress flag.
                    if (!IsLicensed)
                        return ServiceCommandResponse.BuildFailure(request.Command, "The service is not licensed.");
                    if (_worker.IsCancellationPending())
                        return ServiceCommandResponse.Build(request.Command, ServiceCommandResult.ServiceIsStopping, null);
                    return StartCycle()
                        ? ServiceCommandResponse.BuildSuccess(request.Command, "Deployment started.")
                        : ServiceCommandResponse.Build(request.Command, ServiceCommandResult.WorkInProgess, "A deployment is in progress.");

                case ServiceCommand.UpdateSingleUser:
                    return UpdateSingleUser(request);

                default:
                    return ServiceCommandResponse.BuildFailure(request.Command, "Unknown command.");
            }
        }

        /// <summary>
        /// Deploys to the user the request's data names (e-mail address, UPN or account name).
        /// </summary>
        private ServiceCommandResponse UpdateSingleUser(ServiceCommandRequest request)
        {
            // Blank data skips the search and ends in the not-found failure; otherwise the first
            // user returned is the one updated.
            ADUserCollection users = string.IsNullOrWhiteSpace(request.Data) ? null : ActiveDirectoryUtilities.SearchForUsers(ADSearchConfiguration.Deserialise(_settings.ADSearchConfiguration),
                request.Data, null, null, 1, false);
            ADUser user = (users != null && users.Count > 0) ? users[0] : null;

            if (user == null)
                return ServiceCommandResponse.BuildFailure(request.Command, "User '" + request.Data + "' was not found.");

            // The licence is checked after the lookup so that the unlicensed response can carry
            // the user that was found.
            if (!IsLicensed)
            {
                Log.Warning("Update of '{User}' refused: the service is not licensed.", user.DisplayOrCommonName);
                return ServiceCommandResponse.BuildUnlicensed(request.Command, user);
            }

            lock (ServiceWorkerThreadManager.SyncRoot)
            {
                if (_worker.IsWorkInProgress())
                    return ServiceCommandResponse.Build(request.Command, ServiceCommandResult.WorkInProgess, "A deployment is in progress.");

                _worker.WorkStarted();
            }

            try
            {
                // Runs on the command handler's thread, so the reply is sent only after this
                // user's deployment has finished.
                TemplatesWorkResult result = SignRuntime.DeployAndGenerateSignatures(_store, _settings, user);

                // Both licence results give the unlicensed response; Success, Excluded and Skipped
                // give success, and any other result is a failure whose message is the result's
                // name.
                if (result == TemplatesWorkResult.MissingOrInvalidLicense || result == TemplatesWorkResult.LicenseReachedOrExceeded)
                    return ServiceCommandResponse.BuildUnlicensed(request.Command, user);

                return (result == TemplatesWorkResult.Success || result == TemplatesWorkResult.Excluded || result == TemplatesWorkResult.Skipped)
                    ? ServiceCommandResponse.BuildSuccess(request.Command, result.ToString())
                    : ServiceCommandResponse.BuildFailure(request.Command, result.ToString());
            }
            finally
            {
                _worker.WorkFinished();
            }
        }

        private void OnCancelProcessing(object sender, SignRuntime.CancelProcessingEventArgs e)
        {
            // Negative percentages leave the reported progress unchanged.
            if (e.PercentCompleted >= 0)
                _status.SetPercentCompleted(e.PercentCompleted);

            // Setting Cancel from the cancellation flag is how Stop makes a running deployment end
            // early.
            e.Cancel = _worker.IsCancellationPending();
        }

        private static void OnDeploymentLogWritten(object sender, SignRuntime.DeploymentLogWrittenArgs e)
        {
            Log.Information("{Line:l}", e.FormattedLine);
        }

        /// <summary>
        /// The command channel: ServiceCommandRequest in, ServiceCommandResponse out, framed by NetworkStreamHandler.
        /// </summary>
        private sealed class CommandServer : ClientConnectionManagerBase
        {
            private readonly EmailSignatureManagerService _service;

            internal CommandServer(EmailSignatureManagerService service) => _service = service;

            internal void Start(System.Net.IPAddress address, int port) => StartListening(address, port);

            internal void Stop()
            {
                StopListening();
                DisconnectAllClients(true);
            }

            protected override ClientHandlerBase BuildClientHandler(TcpClient client) => new CommandHandler(this, client);

            private sealed class CommandHandler : ClientHandlerBase
            {
                internal CommandHandler(ClientConnectionManagerBase manager, TcpClient client) : base(manager, client)
                {
                }

                protected override TimeSpan StreamHandlerRunTimeout => TimeSpan.FromMinutes(10d);

                protected override bool HandleReceivedMessage(NetworkStreamHandler handler, string data, OperationBase parentOperation)
                {
                    ServiceCommandResponse response;
                    try
                    {
                        // Deserialisation errors and exceptions from Execute are logged and
                        // answered with a failure for ServiceCommand.Unknown, so every message
                        // gets a serialised response.
                        response = ((CommandServer)Manager)._service.Execute(ServiceCommandRequest.Deserialise(data));
                    }
                    catch (Exception ex)
                    {
                        ApplicationLog.WriteFrameworkException(ex);
                        response = ServiceCommandResponse.BuildFailure(ServiceCommand.Unknown, ex.Message);
                    }

                    SendMessage(response.Serialise(), parentOperation);
                    return true;
                }
            }
        }
    }
}
