namespace Evtalor.RuntimeSupport.CustomActions
{
    /// <summary>The state of a Windows service (the service control manager's values), or that it is not installed.</summary>
    public enum ServiceState
    {
        Unknown = -1,
        NotInstalled = 0,
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4,
        ContinuePending = 5,
        PausePending = 6,
        Paused = 7
    }
}
