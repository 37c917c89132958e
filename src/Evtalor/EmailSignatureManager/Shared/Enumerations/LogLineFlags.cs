using System;

namespace Evtalor.EmailSignatureManager.Shared.Enumerations
{
    /// <summary>
    /// WriteToHardCopy is 3, the same bits as WriteToLogFile plus WriteToDatabase, not a separate
    /// flag.
    /// </summary>
    [Flags]
    public enum LogLineFlags
    {
        None = 0,

        WriteToLogFile = 1,
        WriteToDatabase = 2,
        WriteToHardCopy = 3,
        WriteToLogWindow = 4,

        /// <summary>
        /// WriteToAll is 7, so it sets bits 1, 2 and 4 together.
        /// </summary>
        WriteToAll = 7,

        StartNewSection = 64,

        /// <summary>
        /// 71 is 64 plus 7: all targets with StartNewSection.
        /// </summary>
        WriteToAllInNewSection = 71,

        Indent = 128,

        /// <summary>
        /// 135 is 128 plus 7: all targets with Indent.
        /// </summary>
        WriteToAllWithIndent = 135,

        DoubleIndent = 256,

        /// <summary>
        /// A list of lines is written under its header only when this is set.
        /// </summary>
        WriteHeaderIfSet = 512,
    }
}
