/*
 * Decides whether a certificate chain needs validation under a `ValidateMode`. `Always` gives
 * true. `Microsoft` gives true only if some certificate in the chain passes `IsMicrosoft`. Every
 * other mode gives false.
 */
using Rebex.Security.Certificates;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.CustomCerticatesEngine;
using System.Linq;

namespace Rebex.Security.Certificates;

public static class CertificateChainExtensions
{
    public static bool ContainsMicrosoftCertificate(this CertificateChain certificates)
    {
        // `Any` stops at the first match, so certificates after it are neither checked nor logged.
        return certificates.Any(c => c.IsMicrosoft());
    }

    internal static bool ShouldValidate(this CertificateChain certificates, ValidateMode mode)
    {
        switch (mode)
        {
            case ValidateMode.Always:
                return true;
            case ValidateMode.Microsoft:
                return certificates.ContainsMicrosoftCertificate();
            default:
                return false;
        }
    }
}
