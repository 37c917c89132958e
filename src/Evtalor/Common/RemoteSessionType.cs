/*
 * Kinds of remote session: none, Remote Desktop, Citrix or another type.
 */
namespace Evtalor.Common
{
    public enum RemoteSessionType
    {
        None,
        RemoteDesktop,
        Citrix,
        Other
    }
}
