namespace Evtalor.EmailSignatureManager.ClientAccessService
{
    /// <summary>
    /// Evtalor.EmailSignatureManager.ClientAccessService.exe [/settings=&lt;file&gt;] [/console] [/verbose] [/LogFile=&lt;file&gt;]:
    /// runs in the console (always under Mono), else as the Windows service EVTALORESMCAS.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args) =>
            ProgramHost.Run(args, "EVTALORESMCAS", @"SOFTWARE\Evtalor\Email Signature Manager Client Access Service", "The Client Access Service", settingsFile =>
            {
                var service = new ClientAccessService(settingsFile);
                return (service.Start, service.Stop);
            });
    }
}
