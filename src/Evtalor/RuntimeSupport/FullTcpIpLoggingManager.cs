using System;

namespace Evtalor.RuntimeSupport;

/// <summary>
/// In certain situations we need to do all logging at the highest level of detail. This
/// class allows us to configure the ApplicationLog class to do so for the lifetime of the
/// object.
/// </summary>
public class FullTcpIpLoggingManager : IDisposable
{
    private readonly bool? _verboseLoggingRaw;
    private readonly bool? _rawDataLoggingRaw;
    private readonly bool _tcpIpLogging;
    /// <summary>
    /// Saves the current values before forcing verbose, raw-data and TCP/IP logging on, so Dispose
    /// can put them back.
    /// </summary>
    private FullTcpIpLoggingManager()
    {
        // The nullable Raw values are captured rather than the resolved ones, so an unset value is
        // restored as unset.
        _verboseLoggingRaw = ApplicationLog.VerboseLoggingRaw;
        _rawDataLoggingRaw = ApplicationLog.RawDataLoggingRaw;
        _tcpIpLogging      = ApplicationLog.TcpIpLogging;

        ApplicationLog.VerboseLoggingRaw = true;
        ApplicationLog.RawDataLoggingRaw = true;
        ApplicationLog.TcpIpLogging = true;
    }

    public static FullTcpIpLoggingManager Build()
    {
        return new FullTcpIpLoggingManager();
    }

    /// <summary>
    /// Restores the saved values; these instances overwrite each other's changes, so nested ones
    /// must be disposed in reverse order of creation.
    /// </summary>
    void IDisposable.Dispose()
    {
        ApplicationLog.VerboseLoggingRaw = _verboseLoggingRaw;
        ApplicationLog.RawDataLoggingRaw = _rawDataLoggingRaw;
        ApplicationLog.TcpIpLogging = _tcpIpLogging;
    }
}
