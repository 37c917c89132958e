/*
 * Copies the events an operation has cached into a Windows Installer session log, one line per
 * event, cutting each message down to the text after its first tab and labelling the severity of
 * warnings and worse.
 */
using Microsoft.Deployment.WindowsInstaller;
using Serilog.Events;
using System.Collections.Generic;

namespace Evtalor.Common
{
    public static partial class OperationBaseExtensions
    {
        public static void ReportCachedTo(this OperationBase operation, Session session)
        {
            List<EventData> events = operation.GetCachedEvents();
            if (!events.IsNullOrEmpty())
            {
                foreach (EventData e in events)
                {
                    string message = e.Message;
                    string pattern = "\t";
                    // Only the trimmed text after the first tab is kept: "12:00\tDisk full "
                    // becomes "Disk full". A message with no tab is passed on unchanged.
                    int index = message.IndexOf(pattern);
                    if (index != -1)
                    {
                        message = message.Substring(index + pattern.Length).Trim();
                    }
                    // Fatal, Error and Warning events get a severity label in front of the
                    // message.
                    if (e.Level == LogEventLevel.Fatal)
                    {
                        session.Log("FATAL: " + message);
                    }
                    else if (e.Level == LogEventLevel.Error)
                    {
                        session.Log("ERROR: " + message);
                    }
                    else if (e.Level == LogEventLevel.Warning)
                    {
                        session.Log("WARNING: " + message);
                    }
                    else
                    {
                        // Events at any other level are logged without a label.
                        session.Log(message);
                    }
                }
            }
        }
    }
}
