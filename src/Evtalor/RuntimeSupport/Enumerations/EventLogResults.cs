namespace Evtalor.RuntimeSupport.Enumerations
{
    /// <summary>The outcome of <see cref="EventLogUtilities.CreateEventSource"/>.</summary>
    public enum CreateEventSourceResult
    {
        Success,
        SourceAlreadyExists,
        SecurityExceptionThrown,
        ExceptionThrown
    }

    /// <summary>The outcome of <see cref="EventLogUtilities.DeleteEventSource"/>.</summary>
    public enum DeleteEventSourceResult
    {
        Success,
        SourceDoesNotExist,
        SecurityExceptionThrown,
        ExceptionThrown
    }

    /// <summary>The outcome of <see cref="EventLogUtilities.DeleteEvtalorLog"/>.</summary>
    public enum DeleteEvtalorLogResult
    {
        Success,
        LogDoesNotExist,
        SecurityExceptionThrown,
        ExceptionThrown
    }
}
