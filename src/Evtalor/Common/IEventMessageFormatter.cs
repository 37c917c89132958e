/*
 * Builds the text of a log message for an operation, with flags to include the full name,
 * timestamp and level.
 */
using System;
using Serilog;
using Serilog.Events;

namespace Evtalor.Common;

public interface IEventMessageFormatter
{
    string Format(OperationBase operation, DateTime whenReported, LogEventLevel level, string message,
        bool withFullName, bool withTimeStamp, bool withLevel);
}
