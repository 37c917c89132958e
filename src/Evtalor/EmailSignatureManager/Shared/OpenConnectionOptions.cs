/*
 * Options for opening a connection, fixed once built. Omitted values default to writable, a zero
 * timeout and backup restore not suppressed.
 */
using System;

namespace Evtalor.EmailSignatureManager.Shared
{
    public class OpenConnectionOptions
    {
        public OpenConnectionOptions(bool? readOnly = null, TimeSpan? timeOut = null, bool dontRestoreBackup = false)
        {
            DontRestoreBackup = dontRestoreBackup;
            ReadOnly = readOnly ?? false;
            TimeOut = timeOut ?? TimeSpan.Zero;
        }

        #region Public instance properties

        public bool ReadOnly { get; }

        public TimeSpan TimeOut { get; }

        public bool DontRestoreBackup { get; }

        #endregion

        #region Static Members

        /// <summary>
        /// Shared instance built with all defaults.
        /// </summary>
        public static OpenConnectionOptions Default = new OpenConnectionOptions();

        #endregion
    }
}
