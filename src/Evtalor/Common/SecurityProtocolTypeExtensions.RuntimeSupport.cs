/*
 * Maps .NET `SecurityProtocolType` flags onto Rebex `TlsVersion` flags. `SystemDefault` becomes
 * TLS 1.1 plus 1.2. Otherwise each recognised flag adds its version; for example Tls12|Tls13 gives
 * TLS12|TLS13. Input with no recognised flag yields `TlsVersion.None`.
 */
using Rebex.Net;
using System.Net;

namespace Evtalor.Common;

internal static class SecurityProtocolTypeExtensions
{
    /// <summary>
    /// Declared as a cast constant so it can be tested with `HasFlag` like the named members.
    /// </summary>
    private const SecurityProtocolType Tls13 = (SecurityProtocolType)12288;

    public static TlsVersion ToTlsVersion(this SecurityProtocolType type)
    {
        TlsVersion result = TlsVersion.None;
        if (type == SecurityProtocolType.SystemDefault)
        {
            result = TlsVersion.TLS11 | TlsVersion.TLS12;
        }
        else
        {
            if (type.HasFlag(SecurityProtocolType.Tls))
            {
                result |= TlsVersion.TLS10;
            }
            if (type.HasFlag(SecurityProtocolType.Tls11))
            {
                result |= TlsVersion.TLS11;
            }
            if (type.HasFlag(SecurityProtocolType.Tls12))
            {
                result |= TlsVersion.TLS12;
            }
            if (type.HasFlag(Tls13))
            {
                result |= TlsVersion.TLS13;
            }
        }
     

        return result;
    }
}
