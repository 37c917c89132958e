/*
 * Wraps the Windows service control manager API from advapi32 to look up, register, start, stop,
 * reconfigure and remove services by name. Public methods get a service through Open, which
 * connects to the manager, opens the service, closes the manager handle and hands back only the
 * service handle in a ServiceHandle that the caller's using block closes. A nonexistent service
 * comes back from Open as null, which the public methods turn into NotInstalled, null or false
 * instead of an exception. Failures while opening, querying, registering or deleting become a
 * Win32Exception built from the last Win32 error. Start and stop poll the service state until it
 * matches or WAIT_TIMEOUT passes.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

namespace Evtalor.RuntimeSupport.CustomActions
{
    /// <summary>Installs, queries, starts and stops Windows services through the service control manager (advapi32).</summary>
    public static class ServiceHelper
    {
        #region CONSTANTS
        private const uint SC_MANAGER_ALL_ACCESS = 0xF003F;
        private const uint SERVICE_ALL_ACCESS = 0xF01FF;
        private const uint SERVICE_WIN32_OWN_PROCESS = 0x10;
        private const uint SERVICE_ERROR_NORMAL = 1;
        /// <summary>
        /// Passed to ChangeServiceConfigW for a setting that should stay as it is.
        /// </summary>
        private const uint SERVICE_NO_CHANGE = 0xFFFFFFFF;
        private const uint SERVICE_CONTROL_STOP = 1;
        private const uint SERVICE_CONFIG_DESCRIPTION = 1;
        /// <summary>
        /// Error codes read through Marshal.GetLastWin32Error that the methods below treat as
        /// outcomes rather than failures.
        /// </summary>
        private const int ERROR_SERVICE_ALREADY_RUNNING = 1056;
        private const int ERROR_SERVICE_DOES_NOT_EXIST = 1060;
        private const int ERROR_SERVICE_NOT_ACTIVE = 1062;
        /// <summary>
        /// Shared by the start and stop waits, which poll every 250 ms, so about 240 polls happen
        /// before a wait gives up.
        /// </summary>
        private static readonly TimeSpan WAIT_TIMEOUT = TimeSpan.FromSeconds(60);
        #endregion

        #region FUNCTIONS - PUBLIC
        public static bool IsServiceInstalled(string serviceName)
        {
            // Any state other than NotInstalled counts as installed, including Stopped and
            // Unknown.
            return GetServiceStatus(serviceName) != ServiceState.NotInstalled;
        }

        /// <summary>The state of the service; NotInstalled when there is no such service.</summary>
        public static ServiceState GetServiceStatus(string serviceName)
        {
            using (var service = Open(serviceName, throwIfMissing: false))
            {
                // A nonexistent service maps to NotInstalled; a failing status query still throws
                // from QueryState.
                return service == null ? ServiceState.NotInstalled : service.QueryState();
            }
        }

        /// <summary>The service's executable (the image path without quotes and arguments), or null when not installed.</summary>
        public static string GetServiceFileName(string serviceName)
        {
            using (var service = Open(serviceName, throwIfMissing: false))
            {
                if (service == null)
                {
                    return null;
                }

                // Environment variables such as %SystemRoot% are expanded first, and a null path
                // becomes empty so that the parsing below returns null for it.
                string imagePath = Environment.ExpandEnvironmentVariables(service.QueryBinaryPath() ?? string.Empty).Trim();
                // Quoted path: the executable is the text between the opening quote and the next
                // quote, so "C:\A B\s.exe" -x gives C:\A B\s.exe; with no closing quote,
                // everything after the first quote is returned.
                if (imagePath.StartsWith("\""))
                {
                    int end = imagePath.IndexOf('"', 1);
                    return end > 0 ? imagePath.Substring(1, end - 1) : imagePath.Substring(1);
                }

                // Unquoted path: cut just after the first .exe in any letter case, so
                // C:\Svc\run.EXE -k net gives C:\Svc\run.EXE.
                int exe = imagePath.IndexOf(".exe", StringComparison.OrdinalIgnoreCase);
                if (exe >= 0)
                {
                    return imagePath.Substring(0, exe + 4);
                }

                // Without .exe, the text up to the first space is taken, or the whole path; an
                // empty path gives null.
                int space = imagePath.IndexOf(' ');
                return space > 0 ? imagePath.Substring(0, space) : (imagePath.Length > 0 ? imagePath : null);
            }
        }

        /// <summary>Stops the service (if running) and deletes it; nothing happens when it is not installed.</summary>
        public static void Uninstall(string serviceName)
        {
            // The stop result is ignored, so deletion is attempted even when the service did not
            // reach Stopped within the timeout.
            StopService(serviceName);

            using (var service = Open(serviceName, throwIfMissing: false))
            {
                // A service that no longer exists at delete time is not an error; any other delete
                // failure throws.
                if ((service != null) && !DeleteService(service.Handle))
                {
                    int error = Marshal.GetLastWin32Error();
                    if (error != ERROR_SERVICE_DOES_NOT_EXIST)
                    {
                        throw new Win32Exception(error, $"Failed to delete the service '{serviceName}'");
                    }
                }
            }
        }

        /// <summary>Stops the service and waits for it; true when it is stopped.</summary>
        public static bool StopService(string serviceName)
        {
            using (var service = Open(serviceName, throwIfMissing: false))
            {
                if (service == null)
                {
                    return false;
                }

                if (service.QueryState() != ServiceState.Stopped)
                {
                    // The stop request goes only to a service not already stopped; an
                    // ERROR_SERVICE_NOT_ACTIVE reply still falls through to the wait, which then
                    // confirms the stopped state.
                    if (!ControlService(service.Handle, SERVICE_CONTROL_STOP, out SERVICE_STATUS _) && (Marshal.GetLastWin32Error() != ERROR_SERVICE_NOT_ACTIVE))
                    {
                        return false;
                    }
                }

                // False when Stopped is not reached within WAIT_TIMEOUT; a failing status query
                // throws instead.
                return service.WaitForState(ServiceState.Stopped);
            }
        }

        /// <summary>Starts the service and waits for it; true when it is running.</summary>
        public static bool StartService(string serviceName)
        {
            using (var service = Open(serviceName, throwIfMissing: false))
            {
                if (service == null)
                {
                    return false;
                }

                if (service.QueryState() != ServiceState.Running)
                {
                    // No service arguments are passed; an ERROR_SERVICE_ALREADY_RUNNING reply
                    // still goes on to wait for Running.
                    if (!StartServiceW(service.Handle, 0, IntPtr.Zero) && (Marshal.GetLastWin32Error() != ERROR_SERVICE_ALREADY_RUNNING))
                    {
                        return false;
                    }
                }

                return service.WaitForState(ServiceState.Running);
            }
        }

        /// <summary>Changes the account the service runs as (e.g. "LocalSystem" with an empty password); true on success.</summary>
        public static bool ChangeLogonAccount(string serviceName, string account, string password)
        {
            using (var service = Open(serviceName, throwIfMissing: false))
            {
                // SERVICE_NO_CHANGE and the null arguments keep type, start type, error control,
                // path, group, dependencies and display name, so only account and password change.
                // A nonexistent service or a native failure both give false, with no exception.
                return (service != null) && ChangeServiceConfigW(service.Handle, SERVICE_NO_CHANGE, SERVICE_NO_CHANGE, SERVICE_NO_CHANGE, null, null, IntPtr.Zero, null, account, password, null);
            }
        }
        #endregion

        #region FUNCTIONS - INTERNAL
        /// <summary>Creates the service, or updates the registration of an existing one, to run the given executable.</summary>
        internal static void Register(string serviceName, string binaryPath, string displayName, string description, ServiceBootFlag startType)
        {
            using (var manager = OpenManager())
            {
                // Any failure to open, not only a nonexistent service, takes the create branch,
                // whose own error is then thrown.
                IntPtr handle = OpenServiceW(manager.Handle, serviceName, SERVICE_ALL_ACCESS);
                if (handle == IntPtr.Zero)
                {
                    // The ServiceBootFlag value is passed directly as the native start type; no
                    // account, password, group or dependencies are given.
                    handle = CreateServiceW(manager.Handle, serviceName, displayName, SERVICE_ALL_ACCESS, SERVICE_WIN32_OWN_PROCESS, (uint)startType, SERVICE_ERROR_NORMAL, binaryPath, null, IntPtr.Zero, null, null, null);
                    if (handle == IntPtr.Zero)
                    {
                        throw new Win32Exception(Marshal.GetLastWin32Error(), $"Failed to create the service '{serviceName}'");
                    }
                }
                else if (!ChangeServiceConfigW(handle, SERVICE_WIN32_OWN_PROCESS, (uint)startType, SERVICE_ERROR_NORMAL, binaryPath, null, IntPtr.Zero, null, null, null, displayName))
                {
                    // The raw handle is not yet wrapped in a ServiceHandle, so it is closed here
                    // by hand; the error is read first so that CloseServiceHandle cannot overwrite
                    // it.
                    int error = Marshal.GetLastWin32Error();
                    CloseServiceHandle(handle);
                    throw new Win32Exception(error, $"Failed to update the service '{serviceName}'");
                }

                // From here the handle, whether created or opened, is closed by this using block
                // even if setting the description throws.
                using (var service = new ServiceHandle(handle))
                {
                    // The description is set on both the create and the update path.
                    var info = new SERVICE_DESCRIPTION { lpDescription = description };
                    if (!ChangeServiceConfig2W(service.Handle, SERVICE_CONFIG_DESCRIPTION, ref info))
                    {
                        throw new Win32Exception(Marshal.GetLastWin32Error(), $"Failed to set the description of the service '{serviceName}'");
                    }
                }
            }
        }
        #endregion

        #region FUNCTIONS - HELPERS
        private static ServiceHandle OpenManager()
        {
            // Null machine and database names select the local machine's default service database.
            IntPtr manager = OpenSCManagerW(null, null, SC_MANAGER_ALL_ACCESS);
            if (manager == IntPtr.Zero)
            {
                throw new Win32Exception(Marshal.GetLastWin32Error(), "Failed to connect to the service control manager");
            }

            return new ServiceHandle(manager);
        }

        /// <summary>Opens the service; null when it does not exist and <paramref name="throwIfMissing"/> is false.</summary>
        private static ServiceHandle Open(string serviceName, bool throwIfMissing)
        {
            // The manager handle is closed when this block ends; only the service handle leaves
            // the method, and the caller then owns it.
            using (var manager = OpenManager())
            {
                IntPtr service = OpenServiceW(manager.Handle, serviceName, SERVICE_ALL_ACCESS);
                if (service == IntPtr.Zero)
                {
                    int error = Marshal.GetLastWin32Error();
                    // Only a nonexistent service with throwIfMissing false yields null; every
                    // other open failure throws.
                    if ((error == ERROR_SERVICE_DOES_NOT_EXIST) && !throwIfMissing)
                    {
                        return null;
                    }

                    throw new Win32Exception(error, $"Failed to open the service '{serviceName}'");
                }

                return new ServiceHandle(service);
            }
        }

        /// <summary>
        /// Owns one native handle, from either OpenSCManagerW or OpenServiceW, and closes it on
        /// Dispose.
        /// </summary>
        private sealed class ServiceHandle : IDisposable
        {
            public ServiceHandle(IntPtr handle)
            {
                this.Handle = handle;
            }

            public IntPtr Handle { get; private set; }

            public ServiceState QueryState()
            {
                if (!QueryServiceStatus(Handle, out SERVICE_STATUS status))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                // Native state values that ServiceState does not define are reported as Unknown
                // rather than cast directly.
                return Enum.IsDefined(typeof(ServiceState), (int)status.dwCurrentState) ? (ServiceState)status.dwCurrentState : ServiceState.Unknown;
            }

            public string QueryBinaryPath()
            {
                // This first call, with no buffer, only learns the required size into needed; its
                // false result is ignored.
                QueryServiceConfigW(Handle, IntPtr.Zero, 0, out int needed);
                // The buffer is at least the size of the fixed structure, so the structure can
                // still be read if needed comes back smaller.
                IntPtr buffer = Marshal.AllocHGlobal(Math.Max(needed, Marshal.SizeOf(typeof(QUERY_SERVICE_CONFIG))));
                try
                {
                    if (!QueryServiceConfigW(Handle, buffer, Math.Max(needed, Marshal.SizeOf(typeof(QUERY_SERVICE_CONFIG))), out needed))
                    {
                        throw new Win32Exception(Marshal.GetLastWin32Error());
                    }

                    var config = (QUERY_SERVICE_CONFIG)Marshal.PtrToStructure(buffer, typeof(QUERY_SERVICE_CONFIG));
                    // lpBinaryPathName points into buffer, so the string is copied out here,
                    // before the finally block frees that memory.
                    return Marshal.PtrToStringUni(config.lpBinaryPathName);
                }
                finally
                {
                    Marshal.FreeHGlobal(buffer);
                }
            }

            public bool WaitForState(ServiceState required)
            {
                var stopwatch = Stopwatch.StartNew();
                // The state is checked before the timeout, so an already matching state returns
                // true at once; any poll can throw from QueryState.
                while (QueryState() != required)
                {
                    if (stopwatch.Elapsed > WAIT_TIMEOUT)
                    {
                        return false;
                    }

                    Thread.Sleep(250);
                }

                return true;
            }

            public void Dispose()
            {
                // Zeroing the handle makes a second Dispose do nothing.
                if (Handle != IntPtr.Zero)
                {
                    CloseServiceHandle(Handle);
                    Handle = IntPtr.Zero;
                }
            }
        }
        #endregion

        #region NATIVE
        /// <summary>
        /// Sequential layout mirrors the native structure field for field, so the field order must
        /// not change.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct SERVICE_STATUS
        {
            public uint dwServiceType, dwCurrentState, dwControlsAccepted, dwWin32ExitCode, dwServiceSpecificExitCode, dwCheckPoint, dwWaitHint;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct QUERY_SERVICE_CONFIG
        {
            public uint dwServiceType, dwStartType, dwErrorControl;
            public IntPtr lpBinaryPathName, lpLoadOrderGroup;
            public uint dwTagId;
            public IntPtr lpDependencies, lpServiceStartName, lpDisplayName;
        }

        /// <summary>
        /// The Unicode CharSet marshals lpDescription as a wide string pointer for
        /// ChangeServiceConfig2W.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SERVICE_DESCRIPTION
        {
            public string lpDescription;
        }

        /// <summary>
        /// SetLastError = true on these imports is what lets Marshal.GetLastWin32Error report the
        /// native error after each call.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern IntPtr OpenSCManagerW(string machineName, string databaseName, uint desiredAccess);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern IntPtr OpenServiceW(IntPtr manager, string serviceName, uint desiredAccess);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr CreateServiceW(IntPtr manager, string serviceName, string displayName, uint desiredAccess, uint serviceType, uint startType,
            uint errorControl, string binaryPathName, string loadOrderGroup, IntPtr tagId, string dependencies, string serviceStartName, string password);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool ChangeServiceConfigW(IntPtr service, uint serviceType, uint startType, uint errorControl, string binaryPathName,
            string loadOrderGroup, IntPtr tagId, string dependencies, string serviceStartName, string password, string displayName);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool ChangeServiceConfig2W(IntPtr service, uint infoLevel, ref SERVICE_DESCRIPTION info);

        [DllImport("advapi32.dll", SetLastError = true)]
        internal static extern bool QueryServiceStatus(IntPtr service, out SERVICE_STATUS status);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool QueryServiceConfigW(IntPtr service, IntPtr config, int bufferSize, out int bytesNeeded);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool StartServiceW(IntPtr service, int argumentCount, IntPtr arguments);

        [DllImport("advapi32.dll", SetLastError = true)]
        internal static extern bool ControlService(IntPtr service, uint control, out SERVICE_STATUS status);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool DeleteService(IntPtr service);

        [DllImport("advapi32.dll", SetLastError = true)]
        internal static extern bool CloseServiceHandle(IntPtr handle);
        #endregion
    }
}
