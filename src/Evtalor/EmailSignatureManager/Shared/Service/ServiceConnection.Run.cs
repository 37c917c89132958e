using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Evtalor.Common;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Operations;
using Evtalor.RuntimeSupport;

namespace Evtalor.EmailSignatureManager.Shared.Service {
	/// <summary>
	/// The connection thread: connects to the service (local, or the Client Access Service found through its service
	/// connection points), asks for the status every RequestStatusInterval seconds and reports what comes back.
	/// </summary>
	public partial class ServiceConnection {
		private NetworkStreamHandler _handler;

		private DateTime _lastStatusRequestedUtc = DateTime.MinValue;

		private void Run() {
			using (var operation = new SharedOperation(nameof(ServiceConnection), nameof(Run), null)) {
				while (RunConnection) {
					try {
						if (!IsConnected && !Connect(operation)) {
							Thread.Sleep(Constants.LOOP_DELAY);
							continue;
						}

						if (!_handler.IsReadingAsync) {
							_handler.ReadAsync(this);
						}

						if ((DateTime.UtcNow - _lastStatusRequestedUtc).TotalSeconds >= RequestStatusInterval) {
							_lastStatusRequestedUtc = DateTime.UtcNow;
							_handler.SendMessage(ServiceCommandRequest.Build(ServiceCommand.QueryStatus).Serialise(), operation);
						}
					} catch (Exception ex) {
						operation.HandleException(ex, "The connection to the service failed");
						ReleaseConnection();
					}

					Thread.Sleep(Constants.LOOP_DELAY);
				}

				ReleaseConnection();
			}
		}

		/// <summary>
		/// Connects to the local service when it is installed, else to the first Client Access Service that answers.
		/// </summary>
		private bool Connect(OperationBase operation) {
			ReleaseConnection();

			if (IsServiceInstalled) {
				return Connect(ApplicationSettings.GetServiceIPAddress().ToString(), ApplicationSettings.GetServiceIPPort(), operation);
			}

			if (_serviceConnectionPoints != null) {
				foreach (string candidate in _serviceConnectionPoints) {
					if (ApplicationSettings.TryGetClientAccessServiceDetails(candidate, out string host, out int port) &&
						!string.IsNullOrWhiteSpace(host) && Connect(host, port, operation)) {
						return true;
					}
				}
			}

			return false;
		}

		private bool Connect(string host, int port, OperationBase operation) {
			var client = new TcpClient();
			try {
				if (!client.ConnectAsync(host, port).Wait(Constants.CONNECT_TO_CAS_TIMEOUT) || !client.Connected) {
					client.Close();
					return false;
				}
			} catch (Exception ex) {
				operation.Debug("Unable to connect to {0}:{1}: {2}", host, port, ex.Message);
				client.Close();
				return false;
			}

			_client = client;
			RemoteEndPoint = host + ":" + port;
			_handler = new NetworkStreamHandler(client.GetStream(), Encoding.Unicode, RemoteEndPoint);
			_lastStatusRequestedUtc = DateTime.MinValue;
			OnRefreshDisplay(EventArgs.Empty);
			return true;
		}

		private void ReleaseConnection() {
			if (_handler != null) {
				_handler.DisposeWithoutException();
				_handler = null;
			}

			if (ReleaseClient()) {
				RemoteEndPoint = null;
				OnRefreshDisplay(EventArgs.Empty);
			}
		}

		/// <summary>
		/// A response from the service: a status that differs from the last one reported raises ServiceStatusChanged.
		/// </summary>
		public bool HandleReceivedData(NetworkStreamHandler handler, string data, OperationBase parentOperation) {
			if (!string.IsNullOrWhiteSpace(data)) {
				ServiceCommandResponse response = ServiceCommandResponse.Deserialise(data);
				if (response.Status != null) {
					_lastStatusReceivedUtc = DateTime.UtcNow;
					if (_lastReportedState != response.Status.State || response.Status.IsBusy) {
						_lastReportedState = response.Status.State;
						OnServiceStatusChanged(response.Status);
					}
				}
			}

			return RunConnection;
		}
	}
}
