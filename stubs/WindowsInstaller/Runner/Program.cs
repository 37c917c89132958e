// The host program of the Windows Installer stand-in: runs one custom action of the Evtalor assembly (see CustomActionRunner).
namespace WindowsInstallerRunner
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            return Microsoft.Deployment.WindowsInstaller.CustomActionRunner.Run(args, System.Console.Out);
        }
    }
}
