/*
 * Wraps System.Diagnostics.EventLog operations on the local machine: registering and removing
 * event sources, deleting the Evtalor log, and reading one source's entries. The create, delete
 * and read operations check their string arguments with Guard, write any caught exception to
 * ApplicationLog at high level, and report the outcome as an enum value or a null list instead of
 * throwing. Log lookup goes through FindEventLog, which opens every local log, keeps the first
 * whose name matches and disposes the rest, so the caller owns the returned EventLog. Entries
 * returned by GetSourceEntries stay open until passed to DisposeEventLogEntriesCollection.
 */
using Evtalor.Common;
using Evtalor.RuntimeSupport.Enumerations;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Security;

namespace Evtalor.RuntimeSupport
{
    public static class EventLogUtilities
    {
        #region CONSTANTS
        public const string APPLICATION_LOG_NAME = "Application";
        public const string EVTALOR_LOG_NAME = "Evtalor";
        /// <summary>
        /// The EventLog APIs take "." as the name of the local computer.
        /// </summary>
        private const string LOCAL_MACHINE_NAME = ".";
        #endregion

        #region FUNCTIONS - EVENT LOGS
        /// <summary>
        /// A source registered to any log, even one other than logName, yields SourceAlreadyExists
        /// and is left as it is.
        /// </summary>
        public static CreateEventSourceResult CreateEventSource(string sourceName, string logName)
        {
            Guard.NotNullEmptyOrWhitespace(nameof(sourceName), sourceName);
            Guard.NotNullEmptyOrWhitespace(nameof(logName), logName);

            try
            {
                // Determine if event source exists
                if (EventLog.SourceExists(sourceName, LOCAL_MACHINE_NAME))
                {
                    return CreateEventSourceResult.SourceAlreadyExists;
                }
                else
                {
                    EventLog.CreateEventSource(sourceName, logName);
                    return CreateEventSourceResult.Success;
                }
            }
            catch (SecurityException ex)
            {
                ApplicationLog.WriteFrameworkException(ex, ExceptionLogLevel.High);
                return CreateEventSourceResult.SecurityExceptionThrown;
            }
            catch (Exception ex)
            {
                ApplicationLog.WriteFrameworkException(ex, ExceptionLogLevel.High);
                return CreateEventSourceResult.ExceptionThrown;
            }
        }
        /// <summary>
        /// Returns SourceDoesNotExist, not an error, when the source is not registered.
        /// </summary>
        public static DeleteEventSourceResult DeleteEventSource(string sourceName)
        {
            Guard.NotNullEmptyOrWhitespace(nameof(sourceName), sourceName);

            try
            {
                if (EventLog.SourceExists(sourceName, LOCAL_MACHINE_NAME))
                {
                    EventLog.DeleteEventSource(sourceName, LOCAL_MACHINE_NAME);
                    return DeleteEventSourceResult.Success;
                }
                else
                {
                    return DeleteEventSourceResult.SourceDoesNotExist;
                }
            }
            catch (SecurityException ex)
            {
                ApplicationLog.WriteFrameworkException(ex, ExceptionLogLevel.High);
                return DeleteEventSourceResult.SecurityExceptionThrown;
            }
            catch (Exception ex)
            {
                ApplicationLog.WriteFrameworkException(ex, ExceptionLogLevel.High);
                return DeleteEventSourceResult.ExceptionThrown;
            }
        }

        public static DeleteEvtalorLogResult DeleteEvtalorLog()
        {
            // This lookup runs outside the try block, so an exception from enumerating the logs
            // reaches the caller instead of becoming ExceptionThrown.
            EventLog? evtalorLog = FindEvtalorLog();

            try
            {
                if (evtalorLog != null)
                {
                    // The name is read before disposal because the instance is released two lines
                    // later, and Delete needs only the name.
                    string logName = evtalorLog.Log;
                    // Entries are cleared and the handle released before the log itself is deleted
                    // by name.
                    evtalorLog.Clear();
                    evtalorLog.Dispose();
                    evtalorLog = null;
                    EventLog.Delete(logName);
                    return DeleteEvtalorLogResult.Success;
                }
                else
                {
                    return DeleteEvtalorLogResult.LogDoesNotExist;
                }
            }
            catch (SecurityException ex)
            {
                ApplicationLog.WriteFrameworkException(ex, ExceptionLogLevel.High);
                return DeleteEvtalorLogResult.SecurityExceptionThrown;
            }
            catch (Exception ex)
            {
                ApplicationLog.WriteFrameworkException(ex, ExceptionLogLevel.High);
                return DeleteEvtalorLogResult.ExceptionThrown;
            }
        }

        /// <summary>
        /// Returns null when the source is not registered, when its log cannot be found, or when
        /// any exception occurs. Entries in a returned list are not disposed here; the caller
        /// releases them with DisposeEventLogEntriesCollection.
        /// </summary>
        public static ReadOnlyCollection<EventLogEntry>? GetSourceEntries(string sourceName)
        {
            Guard.NotNullEmptyOrWhitespace(nameof(sourceName), sourceName);

            List<EventLogEntry>? sourceEntries = null;

            try
            {
                // Get the log for the source
                string? logName = null;
                if (EventLog.SourceExists(sourceName, LOCAL_MACHINE_NAME))
                {
                    logName = EventLog.LogNameFromSourceName(sourceName, LOCAL_MACHINE_NAME);
                }

                // If we have a log name, get the entries with a matching source
                if (!string.IsNullOrWhiteSpace(logName))
                {
                    // Find the event log with the specified name
                    EventLogEntryCollection? entries = null;
                    using EventLog? eventLog = EventLogUtilities.FindEventLog(logName);
                    // FindEventLog returns null when no local log has this name; the using
                    // declaration disposes the log when the method exits.
                    if (eventLog != null)
                    {
                        entries = eventLog.Entries;
                    }

                    // If we have entries for the log
                    if (entries != null)
                    {
                        // The capacity is the whole log's entry count, an upper bound on how many
                        // entries can match.
                        sourceEntries = new List<EventLogEntry>(entries.Count);

                        // Go through all the entries for the log
                        foreach (EventLogEntry entry in entries)
                        {
                            // If the entry matches the source, add it to the collection, otherwise
                            // dispose it and move on to the next
                            if (string.IsNullOrEmpty(sourceName) ||
                                string.Compare(entry.Source, sourceName, ignoreCase: true) == 0)
                            {
                                sourceEntries.Add(entry);
                            }
                            else
                            {
                                // Entries from other sources are disposed at once, since only
                                // matching ones are handed to the caller.
                                entry.Dispose();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ApplicationLog.WriteFrameworkException(ex, ExceptionLogLevel.High);
                sourceEntries = null;
            }

            return sourceEntries != null ? sourceEntries.AsReadOnly() : null;
        }

        /// <summary>
        /// A null collection is a no-op.
        /// </summary>
        public static void DisposeEventLogEntriesCollection(IEnumerable<EventLogEntry>? entries)
        {
            if (entries != null)
            {
                foreach (EventLogEntry entry in entries)
                {
                    entry.DisposeWithoutException();
                }
            }
        }
        #endregion

        #region FUNCTIONS - HELPERS
        /// <summary>
        /// Returns null when no log is named Evtalor; otherwise the caller must dispose the
        /// returned instance.
        /// </summary>
        public static EventLog? FindEvtalorLog()
        {
            return FindEventLog(EVTALOR_LOG_NAME);
        }

        private static EventLog? FindEventLog(string logName)
        {
            EventLog? foundEventLog = null;
            // GetEventLogs opens one EventLog object for each log on the machine, and all of them
            // need disposing.
            EventLog[]? eventLogs = EventLog.GetEventLogs(LOCAL_MACHINE_NAME);
            if (eventLogs != null)
            {
                // Find the event log with the specified name
                foreach (EventLog eventLog in eventLogs)
                {
                    // Names compare ordinally without regard to case, and the loop stops at the
                    // first match.
                    if (logName.Equals(eventLog.Log, StringComparison.OrdinalIgnoreCase))
                    {
                        foundEventLog = eventLog;
                        break;
                    }
                }

                // Release the event logs that were not matched
                foreach (EventLog eventLog in eventLogs)
                {
                    // Reference comparison keeps only the returned instance open; when nothing
                    // matched, foundEventLog is null and every log is disposed.
                    if (!ReferenceEquals(eventLog, foundEventLog))
                    {
                        eventLog.Dispose();
                    }
                }
            }

            return foundEventLog;
        }
        #endregion
    }
}
