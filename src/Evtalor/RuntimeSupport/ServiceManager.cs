/*
 * Reports whether a named local service exists, how it is set to start and its current state, by
 * calling the service control manager through P/Invoke. GetServiceOverview connects to the
 * manager, opens the service with query rights, reads its status and then its configuration, and
 * closes both handles in reverse order in finally blocks. Each step runs inside an AuditedBlock,
 * which gets the failure messages and the final result text. A failed status or configuration
 * query leaves the matching property null rather than failing the whole call.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using Evtalor.RuntimeSupport.Operations;

namespace Evtalor.RuntimeSupport
{
    /// <summary>Reads the state of the services of the local computer through the service control manager (advapi32).</summary>
    public static class ServiceManager
    {
        /// <summary>Whether a service is installed and, if so, how it starts and what it is doing.</summary>
        public class ServiceOverview
        {
            /// <summary>
            /// False only when the manager reports that the service does not exist.
            /// </summary>
            public bool IsInstalled { get; internal set; }
            /// <summary>
            /// Null when the configuration query failed; otherwise the start type read from the
            /// service configuration.
            /// </summary>
            public ServiceStartMode? StartMode { get; internal set; }
            public ServiceControllerStatus? Status { get; internal set; }
        }

        private const int SC_MANAGER_CONNECT = 0x0001;
        private const int SERVICE_QUERY_CONFIG = 0x0001;
        private const int SERVICE_QUERY_STATUS = 0x0004;
        /// <summary>
        /// The Win32 error OpenService sets for a service that is not installed; the only open
        /// failure that still yields an overview instead of null.
        /// </summary>
        private const int ERROR_SERVICE_DOES_NOT_EXIST = 1060;

        [StructLayout(LayoutKind.Sequential)]
        private struct SERVICE_STATUS
        {
            /// <summary>
            /// Sequential layout matches the native SERVICE_STATUS of seven 32-bit fields; only
            /// dwCurrentState is read.
            /// </summary>
            public int dwServiceType, dwCurrentState, dwControlsAccepted, dwWin32ExitCode, dwServiceSpecificExitCode, dwCheckPoint, dwWaitHint;
        }

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr OpenSCManager(string machineName, string databaseName, int desiredAccess);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr OpenService(IntPtr manager, string serviceName, int desiredAccess);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool QueryServiceStatus(IntPtr service, out SERVICE_STATUS status);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool QueryServiceConfig(IntPtr service, IntPtr config, int bufferSize, out int bytesNeeded);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool CloseServiceHandle(IntPtr handle);

        /// <summary>
        /// The overview of the named service; null when the service control manager cannot be asked.
        /// <paramref name="silent"/> keeps the operation out of the log (for frequent status checks).
        /// </summary>
        public static ServiceOverview GetServiceOverview(string name, bool silent)
        {
            ServiceOverview result = null;

            using (var auditedBlock = new AuditedBlock(new ServiceManagerOperation(nameof(GetServiceOverview), silent)))
            {
                // Null machine and database names address the local computer's active services
                // database; only connect rights are requested.
                IntPtr manager = OpenSCManager(null, null, SC_MANAGER_CONNECT);
                if (manager == IntPtr.Zero)
                {
                    auditedBlock.WriteLine("Failed to connect to the service control manager: {0}", new Win32Exception(Marshal.GetLastWin32Error()).Message);
                    return null;
                }

                try
                {
                    IntPtr service = OpenService(manager, name, SERVICE_QUERY_CONFIG | SERVICE_QUERY_STATUS);
                    if (service == IntPtr.Zero)
                    {
                        int error = Marshal.GetLastWin32Error();
                        if (error == ERROR_SERVICE_DOES_NOT_EXIST)
                        {
                            auditedBlock.SetMethodResult("Service '{0}' is not installed", name);
                            result = new ServiceOverview { IsInstalled = false };
                        }
                        else
                        {
                            auditedBlock.WriteLine("Failed to open service '{0}': {1}", name, new Win32Exception(error).Message);
                        }

                        // result is still null here unless the service was reported as not
                        // installed; the outer finally closes the manager handle before returning.
                        return result;
                    }

                    try
                    {
                        result = new ServiceOverview { IsInstalled = true };

                        if (QueryServiceStatus(service, out SERVICE_STATUS status))
                        {
                            // The native states 1 to 7, stopped through paused, coincide with the
                            // ServiceControllerStatus members, so a plain cast works.
                            result.Status = (ServiceControllerStatus)status.dwCurrentState;
                        }

                        // This first call with no buffer fails but sets needed to the byte count
                        // the full configuration takes.
                        QueryServiceConfig(service, IntPtr.Zero, 0, out int needed);
                        // At least 64 bytes are allocated, so the 8 bytes read below stay inside
                        // the buffer even if the size call left needed at 0.
                        IntPtr buffer = Marshal.AllocHGlobal(Math.Max(needed, 64));
                        try
                        {
                            // QUERY_SERVICE_CONFIG starts with dwServiceType, then dwStartType.
                            if (QueryServiceConfig(service, buffer, Math.Max(needed, 64), out needed))
                            {
                                // The native start types 0 to 4 (boot, system, auto, demand,
                                // disabled) coincide with ServiceStartMode values.
                                result.StartMode = (ServiceStartMode)Marshal.ReadInt32(buffer, 4);
                            }
                        }
                        finally
                        {
                            Marshal.FreeHGlobal(buffer);
                        }

                        auditedBlock.SetMethodResult("Service '{0}' is installed (start mode = {1}, status = {2})", name, result.StartMode, result.Status);
                    }
                    finally
                    {
                        CloseServiceHandle(service);
                    }
                }
                finally
                {
                    CloseServiceHandle(manager);
                }
            }

            return result;
        }
    }
}
