/*
 * Collects the application's logging switches from three sources: command-line arguments, explicit
 * constructor values and a registry key. Either public constructor sets the fields, and
 * UpdateFromRegistry can be called afterwards to run each setting through a registry lookup, so
 * the registry is read after construction when both are used. TCP/IP and registry logging are
 * added on top of the verbose and raw-data flags held by the base class. Turning registry logging
 * on also forces raw-data logging on, through the RawDataLogging override. IsArgumentRecognised
 * lets a caller tell these switches apart from other arguments.
 */
using Microsoft.Win32;
using Evtalor.Common;
using System;

namespace Evtalor.RuntimeSupport
{
    public class ExtendedLoggingConfiguration
        : LoggingConfiguration, IExtendedLoggingConfiguration
    {
        #region Constants

        // Argument names and values

        private const string ARGUMENT_NAME_VERBOSE_LOGGING = "/VerboseLogging";
        /// <summary>
        /// Each flag has a long and a short spelling; both go to the same lookup and both are
        /// accepted by IsArgumentRecognised.
        /// </summary>
        private const string ARGUMENT_NAME_VERBOSE_LOGGING_SHORT = "/Verbose";
        private const string ARGUMENT_NAME_RAW_DATA_LOGGING = "/RawDataLogging";
        private const string ARGUMENT_NAME_RAW_DATA_LOGGING_SHORT = "/RawData";
        private const string ARGUMENT_NAME_TCP_IP_LOGGING = "/TcpIpLogging";
        private const string ARGUMENT_NAME_TCP_IP_LOGGING_SHORT = "/TcpIp";
        private const string ARGUMENT_NAME_REGISTRY_LOGGING = "/RegistryLogging";
        private const string ARGUMENT_NAME_REGISTRY_LOGGING_SHORT = "/Registry";
        private const string ARGUMENT_NAME_WRITE_TO_TRACE_OBJECT = "/WriteToTraceObject";
        private const string ARGUMENT_NAME_WRITE_TO_TRACE_OBJECT_SHORT = "/Trace";
        /// <summary>
        /// Public, unlike the other names, and it has no short form; it is read as a switch value
        /// rather than as an on/off flag.
        /// </summary>
        public const string ARGUMENT_NAME_LOG_FILE = "/LogFile";

        // Registry value names

        private const string VALUE_NAME_LOG_FILE = "Log File";
        private const string VALUE_NAME_VERBOSE_LOGGING = "Verbose Logging";
        private const string VALUE_NAME_RAW_DATA_LOGGING = "Raw Data Logging";
        private const string VALUE_NAME_TCP_IP_LOGGING = "TCP/IP Logging";
        private const string VALUE_NAME_REGISTRY_LOGGING = "Registry Logging";
        private const string VALUE_NAME_WRITE_TO_TRACE_OBJECT = "Write To Trace Object";

        #endregion Constants

        #region Private Fields

        /// <summary>
        /// Null means the setting was never supplied; the explicit constructor leaves these null
        /// unless a value is passed.
        /// </summary>
        protected bool? _tcpIpLogging;
        protected bool? _registryLogging;

        #endregion Private Fields

        #region Constructors

        /// <summary>
        /// Passes null for the base verbose and raw-data settings, so every flag starts unset until
        /// a public constructor or the registry fills it.
        /// </summary>
        protected ExtendedLoggingConfiguration()
            : base(null, null)
        {
        }

        /// <summary>
        /// LogFileName is still null when it is read here, so null is what goes to GetSwitchValue
        /// as its second argument.
        /// </summary>
        public ExtendedLoggingConfiguration(AppCommandLineArguments args)
            : this()
        {
            _verboseLogging = args.IsOptionalSwitchEnabled( ARGUMENT_NAME_VERBOSE_LOGGING, ARGUMENT_NAME_VERBOSE_LOGGING_SHORT );
            _rawDataLogging = args.IsOptionalSwitchEnabled( ARGUMENT_NAME_RAW_DATA_LOGGING, ARGUMENT_NAME_RAW_DATA_LOGGING_SHORT );
            _tcpIpLogging = args.IsOptionalSwitchEnabled( ARGUMENT_NAME_TCP_IP_LOGGING, ARGUMENT_NAME_TCP_IP_LOGGING_SHORT );
            _registryLogging = args.IsOptionalSwitchEnabled( ARGUMENT_NAME_REGISTRY_LOGGING, ARGUMENT_NAME_REGISTRY_LOGGING_SHORT );
            LogFileName = args.GetSwitchValue( ARGUMENT_NAME_LOG_FILE, LogFileName );
            WriteToTraceObject = args.IsOptionalSwitchEnabled( ARGUMENT_NAME_WRITE_TO_TRACE_OBJECT, ARGUMENT_NAME_WRITE_TO_TRACE_OBJECT_SHORT );
        }

        /// <summary>
        /// The last three settings are optional and stay null when omitted.
        /// </summary>
        public ExtendedLoggingConfiguration(string logFileName,
                                            bool verboseLogging,
                                            bool rawDataLogging,
                                            bool? tcpIpLogging = null,
                                            bool? registryLogging = null,
                                            bool? writeToTraceObject = null)
            : base(verboseLogging, rawDataLogging)
        {
            _tcpIpLogging = tcpIpLogging;
            _registryLogging = registryLogging;
            this.LogFileName = logFileName;
            this.WriteToTraceObject = writeToTraceObject;
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// If RegistryLogging is true the result is true, whatever the base holds.
        /// GetValueOrDefault turns null into false, so with registry logging false or unset the
        /// base value is returned unchanged, null included.
        /// </summary>
        public override bool? RawDataLogging
        {
            get
            {
                if (this.RegistryLogging.GetValueOrDefault( false ))
                    return true;
                else
                    return base.RawDataLogging;
            }
        }

        public bool? TcpIpLogging
        {
            get
            {
                return _tcpIpLogging;
            }
        }

        public bool? RegistryLogging
        {
            get
            {
                return _registryLogging;
            }
        }

        public bool? WriteToTraceObject
        {
            get;
            protected set;
        }

        public string LogFileName
        {
            get;
            protected set;
        }

        #endregion Public Properties

        #region Public Static Functions

        /// <summary>
        /// Parses the raw argument array and builds from it in one step; no registry values are
        /// read here.
        /// </summary>
        public static ExtendedLoggingConfiguration Build(string[] args)
        {
            return new ExtendedLoggingConfiguration( AppCommandLineArguments.Parse( args ) );
        }
        
        /// <summary>
        /// Matches the whole argument against every long and short name, ignoring case, so
        /// "/verbose" and "/VERBOSELOGGING" both return true. Null, empty or whitespace-only input
        /// returns false before any comparison.
        /// </summary>
        public static bool IsArgumentRecognised(string arg)
        {
            if (string.IsNullOrWhiteSpace( arg ))
                return false;

            if (arg.Equals( ARGUMENT_NAME_WRITE_TO_TRACE_OBJECT, StringComparison.OrdinalIgnoreCase ))
                return true;
            if (arg.Equals( ARGUMENT_NAME_WRITE_TO_TRACE_OBJECT_SHORT, StringComparison.OrdinalIgnoreCase ))
                return true;

            if (arg.Equals( ARGUMENT_NAME_VERBOSE_LOGGING, StringComparison.OrdinalIgnoreCase ))
                return true;
            if (arg.Equals( ARGUMENT_NAME_VERBOSE_LOGGING_SHORT, StringComparison.OrdinalIgnoreCase ))
                return true;

            if (arg.Equals( ARGUMENT_NAME_RAW_DATA_LOGGING, StringComparison.OrdinalIgnoreCase ))
                return true;
            if (arg.Equals( ARGUMENT_NAME_RAW_DATA_LOGGING_SHORT, StringComparison.OrdinalIgnoreCase ))
                return true;

            if (arg.Equals( ARGUMENT_NAME_TCP_IP_LOGGING, StringComparison.OrdinalIgnoreCase ))
                return true;
            if (arg.Equals( ARGUMENT_NAME_TCP_IP_LOGGING_SHORT, StringComparison.OrdinalIgnoreCase ))
                return true;

            if (arg.Equals( ARGUMENT_NAME_REGISTRY_LOGGING, StringComparison.OrdinalIgnoreCase ))
                return true;
            if (arg.Equals( ARGUMENT_NAME_REGISTRY_LOGGING_SHORT, StringComparison.OrdinalIgnoreCase ))
                return true;

            if (arg.Equals( ARGUMENT_NAME_LOG_FILE, StringComparison.OrdinalIgnoreCase ))
                return true;

            return false;
        }

        #endregion Public Static Functions

        #region Public Functions

        /// <summary>
        /// Does nothing when registryKey is null, empty or whitespace, or when the key does not
        /// exist, because OpenSubKey then returns null. The key is opened read-only in the 64-bit
        /// registry view, under HKEY_LOCAL_MACHINE or HKEY_CURRENT_USER as chosen.
        /// </summary>
        public void UpdateFromRegistry(string registryKey, bool useLocalMachine)
        {
            if (!string.IsNullOrWhiteSpace( registryKey ))
            {
                using (var baseKey = Microsoft.Win32.RegistryKey.OpenBaseKey( useLocalMachine ? Microsoft.Win32.RegistryHive.LocalMachine : Microsoft.Win32.RegistryHive.CurrentUser, Microsoft.Win32.RegistryView.Registry64 ))
                using (var key = baseKey.OpenSubKey( registryKey, false ))
                {
                    if (key != null)
                    {
                        // Each read passes the value already held as the second argument to
                        // GetValueEx, so what the constructors set is handed to the lookup for
                        // that setting.
                        LogFileName = key.GetValueEx( VALUE_NAME_LOG_FILE, LogFileName );
                        WriteToTraceObject = key.GetValueEx( VALUE_NAME_WRITE_TO_TRACE_OBJECT, WriteToTraceObject );

                        _verboseLogging = key.GetValueEx( VALUE_NAME_VERBOSE_LOGGING, _verboseLogging );
                        _rawDataLogging = key.GetValueEx( VALUE_NAME_RAW_DATA_LOGGING, _rawDataLogging );
                        _tcpIpLogging = key.GetValueEx( VALUE_NAME_TCP_IP_LOGGING, _tcpIpLogging );
                        _registryLogging = key.GetValueEx( VALUE_NAME_REGISTRY_LOGGING, _registryLogging );
                    }
                }
            }
        }

        #endregion Public Functions
    }
}
