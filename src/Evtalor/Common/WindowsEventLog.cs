using System;
using System.Diagnostics;
using System.Security;

namespace Evtalor.Common;

/// <summary>
/// Helpers for writing messages to the Windows Event Viewer, such as Application log
/// </summary>
public static class WindowsEventLog
{
    /// <summary>
    /// Log an exception in the Windows Event Viewer
    /// </summary>
    /// <param name="sourceName">
    /// The event source the current application may be referred to by. 
    /// </param>
    /// <param name="details">
    /// The exception's text representation to write to the log. 
    /// </param>
    /// <seealso href="https://msdn.microsoft.com/en-us/library/6t9t5wcf(v=vs.110).aspx">Event Log Class Members</seealso>
    public static void WriteException( string sourceName, string details )
    {
        if ( !sourceName.IsNullOrWhiteSpace() && !details.IsNullOrWhiteSpace() )
        {
            using ( var operation = OperationFactory.Default.Build<CommonOperation>( nameof(WindowsEventLog), nameof(WriteException) ) )
            {
                try
                {
                    string errorText = "The following exception was thrown:" + Environment.NewLine + Environment.NewLine + details;

                    EventLog.WriteEntry( sourceName, errorText, EventLogEntryType.Error );
                }
                catch ( SecurityException secEx )
                {
                    operation.Error( $"Security exception attempting to access event source '{sourceName}' - {secEx.Message}" );
                }
                catch ( Exception ex )
                {
                    operation.Error( $"General exception attempt to access event source '{sourceName}' - {ex.Message}" );
                }
            }
        }
    }
}
