namespace Evtalor.RuntimeSupport
{
    /// <summary>The settings of the Logging System; a null setting leaves the running setting as it is.</summary>
    public interface ILoggingConfiguration
    {
        bool? VerboseLogging { get; }

        bool? RawDataLogging { get; }

        bool? TcpIpLogging { get; }

        bool? RegistryLogging { get; }

        bool? WriteToTraceObject { get; }

        string LogFileName { get; }
    }

    /// <summary>The logging settings of an unattended application (a service), with the event source it reports to.</summary>
    public interface IUnattendedApplicationLoggingConfiguration : IExtendedLoggingConfiguration
    {
        string? SourceName { get; }
    }
}
