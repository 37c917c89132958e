namespace Evtalor.RuntimeSupport
{
    /// <summary>Enumerates the levels at which report entries may be logged.</summary>
    public enum ReportLogLevel
    {
        /// <summary>Raw data entries.</summary>
        RawData,

        /// <summary>Debugging entries.</summary>
        Debug,

        /// <summary>Informational entries.</summary>
        Information,

        /// <summary>Warning entries.</summary>
        Warning,

        /// <summary>Error entries.</summary>
        Error,

        /// <summary>Fatal error entries.</summary>
        Fatal,

        /// <summary>Progress entries of a timed (long-running) task.</summary>
        TimedEvent,

        /// <summary>No level (a level with no counterpart).</summary>
        None,

        /// <summary>Verbose entries: the same as raw data entries.</summary>
        Verbose = RawData
    }
}
