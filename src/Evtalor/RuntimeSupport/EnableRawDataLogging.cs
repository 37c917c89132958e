/*
 * Turns raw-data logging on for the lifetime of the object. Dispose puts back the raw-data and
 * verbose logging flags exactly as they were at construction.
 */
using System;
using Evtalor.Common;

namespace Evtalor.RuntimeSupport
{
    /// <summary>
    /// A class that may be used in a <c>using</c> block to ensure that Raw data logging is
    /// enabled and reverted to its previous setting when disposed.
    /// </summary>
    public class EnableRawDataLogging : IDisposable
    {
        private readonly LoggingConfiguration _current;

        public EnableRawDataLogging()
        {
            _current = new LoggingConfiguration(ApplicationLog.VerboseLoggingRaw, ApplicationLog.RawDataLoggingRaw);
            ApplicationLog.RawDataLoggingRaw = true;
        }

        void IDisposable.Dispose()
        {
            GC.SuppressFinalize(this);
            // Verbose logging is restored even though nothing here changes it, so any change made
            // to it inside the using block is also undone.
            ApplicationLog.VerboseLoggingRaw = _current.VerboseLogging;
            ApplicationLog.RawDataLoggingRaw = _current.RawDataLogging;
        }
    }
}
