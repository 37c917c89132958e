/*
 * Logging configuration for unattended applications that adds an optional SourceName to
 * ExtendedLoggingConfiguration. The constructors take the base settings from parsed command-line
 * arguments, from explicit values, or from a registry key. Build parses raw arguments and then
 * uses the first constructor.
 */
using Evtalor.Common;

namespace Evtalor.RuntimeSupport
{
    public class UnattendedApplicationLoggingConfiguration : ExtendedLoggingConfiguration, IUnattendedApplicationLoggingConfiguration
    {
        public UnattendedApplicationLoggingConfiguration(AppCommandLineArguments args, string? sourceName = null, bool writeToTraceObject = false) : base(args)
        {
            this.SourceName = sourceName;
            // Only a true flag is applied; false leaves whatever value the base constructor set.
            if (writeToTraceObject)
                WriteToTraceObject = true;
        }

        public UnattendedApplicationLoggingConfiguration(string logFileName, bool verboseLogging, bool rawDataLogging, string? sourceName = null) : base(logFileName, verboseLogging, rawDataLogging)
        {
            this.SourceName = sourceName;
        }

        public UnattendedApplicationLoggingConfiguration(string applicationRegistryKey, string? sourceName = null) : base()
        {
            // Registry values are loaded before SourceName is assigned; SourceName is always set
            // from the parameter.
            UpdateFromRegistry(applicationRegistryKey, true);
            this.SourceName = sourceName;
        }

        public string? SourceName { get; }

        public static UnattendedApplicationLoggingConfiguration Build(string[] args, string? sourceName = null, bool writeToTraceObject = false)
        {
            return new UnattendedApplicationLoggingConfiguration(AppCommandLineArguments.Parse(args), sourceName, writeToTraceObject);
        }
    }
}
