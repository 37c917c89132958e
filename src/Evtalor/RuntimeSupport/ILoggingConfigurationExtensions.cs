namespace Evtalor.RuntimeSupport;

public static class ILoggingConfigurationExtensions
{
    /// <summary>Applies the specified configuration.</summary>
    /// <param name="config">The configuration to apply.</param>
    internal static void Apply(this ILoggingConfiguration config)
    {
        // Each setting is applied only when it has a value, so a null leaves the current log
        // setting unchanged.
        if (config.VerboseLogging.HasValue)
        {
            // The Raw properties are assigned here, while RequiresInitialisation compares against
            // the resolved properties.
            ApplicationLog.VerboseLoggingRaw = config.VerboseLogging.Value;
        }

        if (config.RawDataLogging.HasValue)
        {
            ApplicationLog.RawDataLoggingRaw = config.RawDataLogging.Value;
        }

        if (config.WriteToTraceObject.HasValue)
        {
            ApplicationLog.WriteToTraceObject = config.WriteToTraceObject.Value;
        }

        if (config.TcpIpLogging.HasValue)
        {
            ApplicationLog.TcpIpLogging = config.TcpIpLogging.Value;
        }

        if (config.RegistryLogging.HasValue)
        {
            ApplicationLog.RegistryLogging = config.RegistryLogging.Value;
        }
    }

    /// <summary>
    /// Indicates whether the running log must be closed and reinitialise to reflect the
    /// specified configuration.
    /// </summary>
    /// <param name="config">The configuration to check.</param>
    /// <returns>
    /// True if the running log needs to be closed and reinitialised; otherwise false.
    /// </returns>
    public static bool RequiresInitialisation(this ILoggingConfiguration config)
    {
        // Only settings that carry a value are compared; a null means no change is wanted and
        // never forces reinitialisation.
        if (config.VerboseLogging.HasValue)
        {
            if (ApplicationLog.VerboseLogging != config.VerboseLogging.Value)
            {
                return true;
            }
        }

        if (config.RawDataLogging.HasValue)
        {
            if (ApplicationLog.RawDataLogging != config.RawDataLogging.Value)
            {
                return true;
            }
        }

        if (config.TcpIpLogging.HasValue)
        {
            if (ApplicationLog.TcpIpLogging != config.TcpIpLogging.Value)
            {
                return true;
            }
        }

        if (config.RegistryLogging.HasValue)
        {
            if (ApplicationLog.RegistryLogging != config.RegistryLogging.Value)
            {
                return true;
            }
        }

        if (config.WriteToTraceObject.HasValue)
        {
            if (ApplicationLog.WriteToTraceObject != config.WriteToTraceObject.Value)
            {
                return true;
            }
        }

        // Changes to SessionIDLogging and LegacyLogging do not cause a close/reopen
        // of the running log, so the are not included in the check here.

        if (ApplicationLog.LogFileBasisName != config.LogFileName)
        {
            return true;
        }

        return false;
    }
}
