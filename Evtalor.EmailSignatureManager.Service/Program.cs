namespace Evtalor.EmailSignatureManager.Service
{
    /// <summary>
    /// Evtalor.EmailSignatureManager.Service.exe [/settings=&lt;file&gt;] [/console] [/verbose] [/LogFile=&lt;file&gt;]:
    /// runs in the console (always under Mono), else as the Windows service EVTALORESMS.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args) =>
            ProgramHost.Run(args, "EVTALORESMS", @"SOFTWARE\Evtalor\Email Signature Manager Service", "The Email Signature Manager service", settingsFile =>
            {
                var service = new EmailSignatureManagerService(settingsFile);
                return (service.Start, service.Stop);
            });
    }
}
