namespace Evtalor.EmailSignatureManager.ClientAccessService
{
    /// <summary>
    /// Evtalor.EmailSignatureManager.ClientAccessService.exe [/settings=&lt;file&gt;] [/console]: runs in the console (always under Mono),
    /// else as the Windows service EVTALORESMCAS.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args) =>
            ProgramHost.Run(args, "EVTALORESMCAS", "The Client Access Service", settingsFile =>
            {
                var service = new ClientAccessService(settingsFile);
                return (service.Start, service.Stop);
            });
    }
}
