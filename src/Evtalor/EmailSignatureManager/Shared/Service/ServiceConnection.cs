/*
 * Manages a connection from a tool to the local service or to the client access service, and
 * reports back through two events. The constructor picks the target: if the service is installed
 * it opens a controller for it, otherwise it reads service connection points from Active
 * Directory. Start drops any old TCP client and runs Run on a low-priority background thread. Stop
 * sets the exit flag that RunConnection exposes and waits for that thread. Both event raisers
 * record the time of the last raised event before notifying subscribers.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Sockets;
using System.ServiceProcess;
using System.Threading;
using Evtalor.Common;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Models;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory;

#endregion

namespace Evtalor.EmailSignatureManager.Shared.Service {
	public partial class ServiceConnection : IReceiveDataHandler, IDisposableWithState {
		#region Events

		public event EventHandler RefreshDisplay;

		/// <summary>
		/// Carries the status passed to ServiceStatusChanged; only this assembly can create one.
		/// </summary>
		public class ServiceStatusChangedEventArgs : EventArgs {
			#region Constructors

			[DebuggerNonUserCode]
			internal ServiceStatusChangedEventArgs(ServiceStatus status) => Status = status;

			#endregion

			#region Properties

			public ServiceStatus Status { [DebuggerStepperBoundary, DebuggerNonUserCode] get; }

			#endregion
		}

		public delegate void ServiceStatusChangedHandler(object sender, ServiceStatusChangedEventArgs e);

		public event ServiceStatusChangedHandler ServiceStatusChanged;

		#endregion

		#region Constants

		internal class Constants {
			#region Constructors

			public Constants() {
			}

			#endregion

			#region Constant Fields

			internal const int DEFAULT_REQUEST_STATUS_INTERVAL = 2;

			internal const int LOOP_DELAY = 500;

			internal const int CONNECT_TO_CAS_TIMEOUT = 5000;

			#endregion
		}

		#endregion

		#region Fields

		private Thread _connectionThread;

		private ServiceController _serviceController;

		private TcpClient _client;

		private DateTime _lastStatusReceivedUtc = DateTime.MinValue;

		private DateTime _lastEventRaisedUtc = DateTime.MinValue;

		private ServiceState? _lastReportedState;

		private bool _exitRun;

		private List<string> _serviceConnectionPoints;

		#endregion

		#region Constructors
		/// <summary>
		/// When isServiceInstalled is null, the setting is read from ApplicationSettings. Any
		/// failure while creating the controller or querying Active Directory is logged and
		/// swallowed, so _serviceController or _serviceConnectionPoints can still be null after
		/// construction.
		/// </summary>
		public ServiceConnection(bool isClientAccessService, bool? isServiceInstalled = null) {
			IsClientAccessService = isClientAccessService;
			RemoteEndPoint = null;
			// The property is getter-only, so every instance keeps the constant value of 2.
			RequestStatusInterval = Constants.DEFAULT_REQUEST_STATUS_INTERVAL;
			IsDisposed = false;

			if (isServiceInstalled.HasValue) {
				IsServiceInstalled = isServiceInstalled.Value;
			} else {
				IsServiceInstalled = ApplicationSettings.IsServiceInstalled();
			}

			try {
				if (IsServiceInstalled) {
					_serviceController = new ServiceController("EVTALORESMS");
				} else {
					_serviceConnectionPoints = ActiveDirectoryUtilities.GetGenericServiceConnectionPoints(Evtalor.RuntimeSupport.ApplicationConstants.EmailSignatureManager.CLIENT_ACCESS_SERVICE_SCP_GUID);
				}
			} catch (Exception ex) {
				ApplicationLog.WriteFrameworkException(ex);
			}
		}

		#endregion

		#region Properties

		[DebuggerNonUserCode]
		internal bool IsServiceInstalled { get; }

		[DebuggerNonUserCode]
		internal bool IsClientAccessService { get; }

		public string RemoteEndPoint { [DebuggerStepperBoundary, DebuggerNonUserCode] get; [DebuggerStepperBoundary, DebuggerNonUserCode] private set; }

		/// <summary>
		/// False whenever no client exists, including right after ReleaseClient.
		/// </summary>
		public bool IsConnected => _client != null && _client.Connected;

		internal int RequestStatusInterval { [DebuggerStepperBoundary, DebuggerNonUserCode] get; }
		
		public bool RunConnection => !_exitRun;

		/// <summary>
		/// False only for a client access service connection when the service is not installed,
		/// which is the one case where Start throws.
		/// </summary>
		public bool CanRunConnection => IsServiceInstalled || !IsClientAccessService;

		#endregion

		#region Methods
		public void Start() {
			if (!CanRunConnection) {
				throw new InvalidOperationException("Unable to run the connection; invalid state");
			}

			// Drops any client left from an earlier run so the new thread begins without a socket.
			ReleaseClient();

			var threadStart = new ThreadStart(Run);
			_connectionThread = new Thread(threadStart) {
				IsBackground = true,
				Priority = ThreadPriority.BelowNormal
			};

			// CanRunConnection guarantees that one of these branches applies, so the thread always
			// gets a name.
			if (IsServiceInstalled) {
				_connectionThread.Name = "TCP/IP Connection to Service";
			} else if (!IsClientAccessService) {
				_connectionThread.Name = "TCP/IP Connection to Client Access Service";
			}

			_connectionThread.Start();
		}

		[DebuggerStepperBoundary]
		[DebuggerNonUserCode]
		protected void OnRefreshDisplay(EventArgs e) {
			// The time is recorded before invoking, so it is kept even when there are no
			// subscribers.
			_lastEventRaisedUtc = DateTime.UtcNow;

			RefreshDisplay?.Invoke(this, e);
		}
		[DebuggerStepperBoundary, DebuggerNonUserCode]
		protected void OnServiceStatusChanged(ServiceStatus status) {
			_lastEventRaisedUtc = DateTime.UtcNow;

			var args = new ServiceStatusChangedEventArgs(status);
			ServiceStatusChanged?.Invoke(this, args);
		}	    

		/// <summary>
		/// Closes and forgets the client, ignoring errors from Close; the field is nulled in every
		/// case. Returns true only when a client existed.
		/// </summary>
		private bool ReleaseClient() {
			var result = false;
			if (_client != null) {
				try {
					_client.Close();
				} catch {
					// ignored
				} finally {
					_client = null;
					result = true;
				}
			}

			return result;
		}

		public void Stop() {
			if (_connectionThread != null) {
				// The flag is set before joining, and RunConnection reports false from this point
				// on.
				_exitRun = true;
				_connectionThread.JoinWithoutException();
				_connectionThread = null;
			}
		}
		#region IDisposableWithState Implementation
		public void Dispose() {
			Dispose(true);

			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Disposes the controller and stops the thread only on the first call with disposing true.
		/// IsDisposed is set afterwards either way.
		/// </summary>
		private void Dispose(bool disposing) {
			if (!IsDisposed) {
				if (disposing) {
					if (_serviceController != null) {
						_serviceController.DisposeWithoutException();
						_serviceController = null;
					}

					Stop();
				}
			}

			IsDisposed = true;
		}

		public bool IsDisposed { [DebuggerStepperBoundary, DebuggerNonUserCode] get; [DebuggerStepperBoundary, DebuggerNonUserCode] private set; }
		#endregion

		#endregion

	}
}
