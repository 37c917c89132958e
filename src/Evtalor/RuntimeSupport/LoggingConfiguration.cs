using Evtalor.Common;
using System;

namespace Evtalor.RuntimeSupport
{
    /// <summary>
    /// Represents settings to modify logging output.
    /// </summary>
    public class LoggingConfiguration : ILoggingConfiguration
    {
        /// <summary>
        /// Represents the "/verboselogging" argument name
        /// </summary>
        private const string ARGUMENT_NAME_VERBOSE_LOGGING = "/verboselogging";

        /// <summary>
        /// Represents the "/verbose" argument name
        /// </summary>
        private const string ARGUMENT_NAME_VERBOSE_LOGGING_SHORT = "/verbose";

        /// <summary>
        /// Represents the "/rawdatalogging" argument name
        /// </summary>
        private const string ARGUMENT_NAME_RAW_DATA_LOGGING = "/rawdatalogging";

        /// <summary>
        /// Represents the "/rawdata" argument name
        /// </summary>
        private const string ARGUMENT_NAME_RAW_DATA_LOGGING_SHORT = "/rawdata";

        /// <summary>
        /// Represents the "/tcpiplogging" argument name
        /// </summary>
        private const string ARGUMENT_NAME_TCP_IP_LOGGING = "/tcpiplogging";

        /// <summary>
        /// Represents the "/tcpip" argument name
        /// </summary>
        private const string ARGUMENT_NAME_TCP_IP_LOGGING_SHORT = "/tcpip";

        /// <summary>
        /// Represents the "/registrylogging" argument name
        /// </summary>
        private const string ARGUMENT_NAME_REGISTRY_LOGGING = "/registrylogging";

        /// <summary>
        /// Represents the "/registry" argument name
        /// </summary>
        private const string ARGUMENT_NAME_REGISTRY_LOGGING_SHORT = "/registry";

        /// <summary>
        /// Represents the "/writetotraceobject" argument name
        /// </summary>
        private const string ARGUMENT_NAME_WRITE_TO_TRACE_OBJECT = "/writetotraceobject";

        /// <summary>
        /// Represents the "/trace" argument name
        /// </summary>
        private const string ARGUMENT_NAME_WRITE_TO_TRACE_OBJECT_SHORT = "/trace";

        /// <summary>
        /// Represents the "/logfile" argument name
        /// </summary>
        public const string ARGUMENT_NAME_LOG_FILE = "/logfile";

        /// <summary>
        /// Represents the value name in the registry to get settings from (REG_SZ)
        /// </summary>
        private const string VALUE_NAME_LOG_FILE = "Log File";

        /// <summary>
        /// Represents the value name in the registry to get settings from (REG_DWORD or REG_SZ)
        /// </summary>
        private const string VALUE_NAME_VERBOSE_LOGGING = "Verbose Logging";

        /// <summary>
        /// Represents the value name in the registry to get settings from (REG_DWORD or REG_SZ)
        /// </summary>
        private const string VALUE_NAME_RAW_DATA_LOGGING = "Raw Data Logging";

        /// <summary>
        /// Represents the value name in the registry to get settings from (REG_DWORD or REG_SZ)
        /// </summary>
        private const string VALUE_NAME_TCP_IP_LOGGING = "TCP/IP Logging";

        /// <summary>
        /// Represents the value name in the registry to get settings from (REG_DWORD or REG_SZ)
        /// </summary>
        private const string VALUE_NAME_REGISTRY_LOGGING = "Registry Logging";

        /// <summary>
        /// Represents the value name in the registry to get settings from (REG_DWORD or REG_SZ)
        /// </summary>
        private const string VALUE_NAME_WRITE_TO_TRACE_OBJECT = "Write To Trace Object";

        protected System.Nullable<bool> _verboseLogging = null;
        protected System.Nullable<bool> _rawDataLogging = null;
        protected System.Nullable<bool> _tcpIpLogging = null;
        protected System.Nullable<bool> _registryLogging = null;

        protected LoggingConfiguration() : base() { }

        public LoggingConfiguration(System.Nullable<bool> verboseLogging, System.Nullable<bool> rawDataLogging) : this()
        {
            this._verboseLogging = verboseLogging;
            this._rawDataLogging = rawDataLogging;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LoggingConfiguration"/> class.
        /// </summary>
        public LoggingConfiguration(string[] args) : this()
        {
            if (args != null && args.Length > 0)
            {
                foreach (string argument in args)
                {
                    string arg = argument;
                    string value = null;
                    int index = arg.IndexOf("=");
                    if (index != -1)
                    {
                        value = arg.Substring(index + 1);
                        arg = arg.Substring(0, index);
                    }
                    arg = arg.ToLowerInvariant();
                    switch (arg)
                    {
                        case ARGUMENT_NAME_LOG_FILE:
                            
                            this.LogFileName = value;
                            break;

                        case ARGUMENT_NAME_VERBOSE_LOGGING:
                        case ARGUMENT_NAME_VERBOSE_LOGGING_SHORT:

                            this._verboseLogging = Utilities.ConvertArgToBoolean(value, true);
                            break;

                        case ARGUMENT_NAME_RAW_DATA_LOGGING:
                        case ARGUMENT_NAME_RAW_DATA_LOGGING_SHORT:

                            this._rawDataLogging = Utilities.ConvertArgToBoolean(value, true);
                            break;

                        case ARGUMENT_NAME_TCP_IP_LOGGING:
                        case ARGUMENT_NAME_TCP_IP_LOGGING_SHORT:

                            this._tcpIpLogging = Utilities.ConvertArgToBoolean(value, true);
                            break;

                        case ARGUMENT_NAME_REGISTRY_LOGGING:
                        case ARGUMENT_NAME_REGISTRY_LOGGING_SHORT:

                            this._registryLogging = Utilities.ConvertArgToBoolean(value, true);
                            break;

                        case ARGUMENT_NAME_WRITE_TO_TRACE_OBJECT:
                        case ARGUMENT_NAME_WRITE_TO_TRACE_OBJECT_SHORT:

                            this.WriteToTraceObject = Utilities.ConvertArgToBoolean(value, true);
                            break;

                    }                    
                }
            }
        }

        public LoggingConfiguration(string logFileName, bool verboseLogging, bool rawDataLogging, System.Nullable<bool> tcpIpLogging = null, System.Nullable<bool> registryLogging = null, System.Nullable<bool> writeToTraceObject = null) : this()
        {
            this.LogFileName = logFileName;
            this._verboseLogging = verboseLogging;
            this._rawDataLogging = rawDataLogging;
            this._tcpIpLogging = tcpIpLogging;
            this._registryLogging = registryLogging;
            this.WriteToTraceObject = writeToTraceObject;
        }

        /// <summary>
        /// Gets a value which indicates whether Verbose Logging is enabled.
        /// </summary>
        public System.Nullable<bool> VerboseLogging
        {
            get
            {
                if (this.RawDataLogging ?? false)
                {
                    return true;
                }
                return this._verboseLogging;
            }
        }

        /// <summary>
        /// Gets a value which indicates whether Raw Data Logging is enabled.
        /// </summary>
        public virtual System.Nullable<bool> RawDataLogging
        {
            get
            {
                if (this.RegistryLogging ?? false)
                {
                    return true;
                }
                return this._rawDataLogging;
            }
        }

        /// <summary>
        /// Gets the log file name.
        /// </summary>
        public string LogFileName { get; protected set; }

        /// <summary>
        /// Gets a value which indicates whether TCP/IP Logging is enabled.
        /// </summary>
        public System.Nullable<bool> TcpIpLogging 
        { 
            get 
            { 
                return this._tcpIpLogging; 
            } 
        }

        /// <summary>
        /// Gets a value which indicates whether Registry Logging is enabled.
        /// </summary>
        public System.Nullable<bool> RegistryLogging 
        { 
            get 
            { 
                return this._registryLogging; 
            }
        }

        /// <summary>
        /// Gets a value which indicates whether to write the log to a trace object.
        /// If enabled, writer will be an ITrace object, otherwise will be a TextWriter.
        /// </summary>
        public System.Nullable<bool> WriteToTraceObject { get; protected set; }

        /// <summary>
        /// Indicates whether or not the specified argument name is recognised
        /// </summary>
        public static bool IsArgumentRecognised(string arg)
        {
            bool result = false;

            if (!string.IsNullOrWhiteSpace(arg))
            {
                string argLower = arg.ToLowerInvariant();

                switch (argLower)
                {
                    case ARGUMENT_NAME_LOG_FILE:
                    case ARGUMENT_NAME_VERBOSE_LOGGING:
                    case ARGUMENT_NAME_VERBOSE_LOGGING_SHORT:
                    case ARGUMENT_NAME_RAW_DATA_LOGGING:
                    case ARGUMENT_NAME_RAW_DATA_LOGGING_SHORT:
                    case ARGUMENT_NAME_TCP_IP_LOGGING:
                    case ARGUMENT_NAME_TCP_IP_LOGGING_SHORT:
                    case ARGUMENT_NAME_REGISTRY_LOGGING:
                    case ARGUMENT_NAME_REGISTRY_LOGGING_SHORT:
                    case ARGUMENT_NAME_WRITE_TO_TRACE_OBJECT:
                    case ARGUMENT_NAME_WRITE_TO_TRACE_OBJECT_SHORT:

                        result = true;
                        break;
 
                }
            }

            return result;
        }

        /// <summary>
        /// Updates the values of this instance from values present in the HKEY_LOCAL_MACHINE or HKEY_CURRENT_USER part of the registry
        /// </summary>
        public void UpdateFromRegistry(string registryKey, bool useLocalMachine)
        {
            if (!string.IsNullOrWhiteSpace(registryKey))
            {
                using (Microsoft.Win32.RegistryKey hklm = Microsoft.Win32.RegistryKey.OpenBaseKey((useLocalMachine ? Microsoft.Win32.RegistryHive.LocalMachine : Microsoft.Win32.RegistryHive.CurrentUser), Microsoft.Win32.RegistryView.Registry64))
                {
                    using (Microsoft.Win32.RegistryKey subkey = hklm.OpenSubKey(registryKey, false))
                    {
                        if (subkey != null)
                        {
                            string value = subkey.GetValue(VALUE_NAME_LOG_FILE, null) as string;
                            if (value != null)
                            {
                                this.LogFileName = value;
                            }

                            object val = subkey.GetValue(VALUE_NAME_WRITE_TO_TRACE_OBJECT);
                            if (val is int)
                            {
                                this.WriteToTraceObject = Convert.ToBoolean(val);
                            }
                            else
                            {
                                value = val as string;
                                if (value != null)
                                {
                                    this.WriteToTraceObject = Utilities.ConvertArgToBoolean(value, false);
                                }
                            }

                            val = subkey.GetValue(VALUE_NAME_VERBOSE_LOGGING);
                            if (val is int)
                            {
                                this._verboseLogging = Convert.ToBoolean(val);
                            }
                            else
                            {
                                value = val as string;
                                if (value != null)
                                {
                                    this._verboseLogging = Utilities.ConvertArgToBoolean(value, false);
                                }
                            }

                            val = subkey.GetValue(VALUE_NAME_RAW_DATA_LOGGING);
                            if (val is int)
                            {
                                this._rawDataLogging = Convert.ToBoolean(val);
                            }
                            else
                            {
                                value = val as string;
                                if(value != null)
                                {
                                    this._rawDataLogging = Utilities.ConvertArgToBoolean(value, false);
                                }
                            }

                            val = subkey.GetValue(VALUE_NAME_TCP_IP_LOGGING);
                            if (val is int)
                            {
                                this._tcpIpLogging = Convert.ToBoolean(val);
                            }
                            else
                            {
                                value = val as string;
                                if (value != null)
                                {
                                    this._tcpIpLogging = Utilities.ConvertArgToBoolean(value, false);
                                }
                            }

                            val = subkey.GetValue(VALUE_NAME_REGISTRY_LOGGING);
                            if (val is int)
                            {
                                this._registryLogging = Convert.ToBoolean(val);
                            }
                            else
                            {
                                value = val as string;
                                if (value != null)
                                {
                                    this._registryLogging = Utilities.ConvertArgToBoolean(value, false);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
