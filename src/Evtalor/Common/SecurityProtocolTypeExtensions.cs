/*
 * Translates .NET SecurityProtocolType flags into the equivalent Rebex TlsVersion flags, one flag
 * at a time.
 */
using System.Net;
using Rebex.Net;

namespace Evtalor.Common
{
    internal static class SecurityProtocolTypeExtensions
    {
        /// <summary>
        /// The TLS 1.3 flag expressed as a SecurityProtocolType, shared with
        /// CustomSecurityProtocolConfiguration.
        /// </summary>
        internal const SecurityProtocolType Tls13 = (SecurityProtocolType)12288;

        public static TlsVersion ToTlsVersion(this SecurityProtocolType type)
        {
            TlsVersion result = 0;

            // SystemDefault is not mapped flag by flag and always yields TLS 1.1 and 1.2. Any
            // other value combines its flags; for example, Tls|Tls12 gives TLS10|TLS12. A value
            // with none of the four flags gives 0.
            if (type == SecurityProtocolType.SystemDefault)
                result = TlsVersion.TLS11 | TlsVersion.TLS12;
            else
            {
                if (type.HasFlag(SecurityProtocolType.Tls))
                    result |= TlsVersion.TLS10;

                if (type.HasFlag(SecurityProtocolType.Tls11))
                    result |= TlsVersion.TLS11;

                if (type.HasFlag(SecurityProtocolType.Tls12))
                    result |= TlsVersion.TLS12;

                if (type.HasFlag(Tls13))
                    result |= TlsVersion.TLS13;
            }

            return result;
        }
    }
}
