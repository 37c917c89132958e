/*
 * Coarse service status, from Installed at zero to NotInstalled at four.
 */
namespace Evtalor.EmailSignatureManager.Shared.Enumerations
{
    public enum SimplifiedServiceStatus
    {
        Installed = 0,
        Running = 1,
        Stopped = 2,
        Disabled = 3,
        NotInstalled = 4
    }
}
