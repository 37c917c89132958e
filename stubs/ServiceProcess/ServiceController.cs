// Stand-in for System.ServiceProcess.ServiceController (Mono's throws NotImplementedException on Linux): the members
// that 015's Start/StopMSExchangeTransportService (and ServiceControllerExtensions) and 013's ServiceConnection call,
// over the advapi32 service functions that ServiceHelper declares (answered by stubs/WinApi on Mono). It shadows the
// framework's class within Evtalor; ServiceControllerStatus stays the framework's. Errors are the framework's.
using System.ComponentModel;
using System.Runtime.InteropServices;
using Evtalor.RuntimeSupport.CustomActions;

namespace System.ServiceProcess
{
    public class ServiceController : IDisposable
    {
        private const uint SC_MANAGER_CONNECT = 0x0001;
        private const uint SERVICE_QUERY_STATUS = 0x0004;
        private const uint SERVICE_START = 0x0010;
        private const uint SERVICE_STOP = 0x0020;
        private const uint SERVICE_PAUSE_CONTINUE = 0x0040;
        private const uint SERVICE_CONTROL_STOP = 1;
        private const uint SERVICE_CONTROL_CONTINUE = 3;
        private const int ERROR_SERVICE_DOES_NOT_EXIST = 1060;
        private const string MachineName = ".";

        private readonly string _name;
        private IntPtr _manager;
        private ServiceControllerStatus? _status;

        public ServiceController(string name)
        {
            _name = name;
        }

        /// <summary>The status read when first asked for, kept until Refresh.</summary>
        public ServiceControllerStatus Status
        {
            get
            {
                if (_status == null)
                {
                    IntPtr service = OpenService(SERVICE_QUERY_STATUS);
                    try
                    {
                        if (!ServiceHelper.QueryServiceStatus(service, out ServiceHelper.SERVICE_STATUS status))
                        {
                            throw new Win32Exception(Marshal.GetLastWin32Error());
                        }

                        _status = (ServiceControllerStatus)status.dwCurrentState;
                    }
                    finally
                    {
                        ServiceHelper.CloseServiceHandle(service);
                    }
                }

                return _status.Value;
            }
        }

        public void Refresh()
        {
            _status = null;
        }

        public void Start()
        {
            IntPtr service = OpenService(SERVICE_START);
            try
            {
                if (!ServiceHelper.StartServiceW(service, 0, IntPtr.Zero))
                {
                    throw new InvalidOperationException($"Cannot start service {_name} on computer '{MachineName}'.", new Win32Exception(Marshal.GetLastWin32Error()));
                }
            }
            finally
            {
                ServiceHelper.CloseServiceHandle(service);
            }
        }

        /// <summary>
        /// Only the stop control is sent to this service. The framework's Stop first stops any
        /// running dependent services and waits for them, so a service that others depend on can
        /// fail to stop here.
        /// </summary>
        public void Stop()
        {
            IntPtr service = OpenService(SERVICE_STOP);
            try
            {
                if (!ServiceHelper.ControlService(service, SERVICE_CONTROL_STOP, out ServiceHelper.SERVICE_STATUS _))
                {
                    throw new InvalidOperationException($"Cannot stop {_name} service on computer '{MachineName}'.", new Win32Exception(Marshal.GetLastWin32Error()));
                }
            }
            finally
            {
                ServiceHelper.CloseServiceHandle(service);
            }
        }

        public void Continue()
        {
            IntPtr service = OpenService(SERVICE_PAUSE_CONTINUE);
            try
            {
                if (!ServiceHelper.ControlService(service, SERVICE_CONTROL_CONTINUE, out ServiceHelper.SERVICE_STATUS _))
                {
                    throw new InvalidOperationException($"Cannot resume {_name} service on computer '{MachineName}'.", new Win32Exception(Marshal.GetLastWin32Error()));
                }
            }
            finally
            {
                ServiceHelper.CloseServiceHandle(service);
            }
        }

        /// <summary>Closes the connection to the service control manager.</summary>
        public void Dispose()
        {
            if (_manager != IntPtr.Zero)
            {
                ServiceHelper.CloseServiceHandle(_manager);
                _manager = IntPtr.Zero;
            }
        }

        /// <summary>Opens the service (connecting to the service control manager once); a missing service is "not found".</summary>
        private IntPtr OpenService(uint access)
        {
            if (_manager == IntPtr.Zero)
            {
                _manager = ServiceHelper.OpenSCManagerW(null, null, SC_MANAGER_CONNECT);
                if (_manager == IntPtr.Zero)
                {
                    throw new InvalidOperationException($"Cannot open Service Control Manager on computer '{MachineName}'. This operation might require other privileges.", new Win32Exception(Marshal.GetLastWin32Error()));
                }
            }

            IntPtr service = ServiceHelper.OpenServiceW(_manager, _name, access);
            if (service == IntPtr.Zero)
            {
                int error = Marshal.GetLastWin32Error();
                string message = error == ERROR_SERVICE_DOES_NOT_EXIST ? $"Service {_name} was not found on computer '{MachineName}'." : $"Cannot open {_name} service on computer '{MachineName}'.";
                throw new InvalidOperationException(message, new Win32Exception(error));
            }

            return service;
        }
    }
}
