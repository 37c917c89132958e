/*
 * Copies an extended logging configuration onto the static ApplicationLog settings and reports
 * whether doing so would change anything. In both methods a null setting means "leave as is", so
 * only values the configuration actually holds are applied or compared.
 */
namespace Evtalor.RuntimeSupport
{
  public static class ILoggerConfigurationExtensions
  {
    /// <summary>
    /// Writes the raw verbose and raw-data flags, while RequiresInitialisation compares against the
    /// non-raw properties.
    /// </summary>
    internal static void Apply(this IExtendedLoggingConfiguration config)
    {
      if (config.VerboseLogging.HasValue)
      {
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

    public static bool RequiresInitialisation(this IExtendedLoggingConfiguration config)
    {
      // Unlike the flags, the log file name is always compared, so a null name in the
      // configuration counts as a change whenever a basis name is set.
      if (ApplicationLog.LogFileBasisName != config.LogFileName)
      {
        return true;
      }
      if (config.VerboseLogging.HasValue && ApplicationLog.VerboseLogging != config.VerboseLogging.Value)
      {
        return true;
      }
      if (config.RawDataLogging.HasValue && ApplicationLog.RawDataLogging != config.RawDataLogging.Value)
      {
        return true;
      }
      if (config.WriteToTraceObject.HasValue && ApplicationLog.WriteToTraceObject != config.WriteToTraceObject.Value)
      {
        return true;
      }
      if (config.TcpIpLogging.HasValue && ApplicationLog.TcpIpLogging != config.TcpIpLogging.Value)
      {
        return true;
      }
      if (config.RegistryLogging.HasValue && ApplicationLog.RegistryLogging != config.RegistryLogging.Value)
      {
        return true;
      }
      return false;
    }
  }
}
