namespace Evtalor.RuntimeSupport.CustomActions
{
    /// <summary>How a service is started (the service control manager's start types).</summary>
    public enum ServiceBootFlag
    {
        BootStart = 0,
        SystemStart = 1,
        AutoStart = 2,
        DemandStart = 3,
        Disabled = 4
    }
}
