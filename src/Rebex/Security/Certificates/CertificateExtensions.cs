/*
 * Classifies a certificate as Microsoft's by its subject and logs the outcome at Debug under the
 * "TLS" category. A common name exactly equal to microsoft.com or outlook.com (ignoring case)
 * qualifies. Otherwise the full subject must contain "O=Microsoft Corporation". A certificate
 * without a subject is never treated as Microsoft's and is logged as "<Unknown>".
 */
using Rebex.Security.Certificates;
using Evtalor.RuntimeSupport;
using System;

namespace Rebex.Security.Certificates;

public static class CertificateExtensions
{
    public static bool IsMicrosoft(this Certificate certificate)
    {
        bool isMicrosoft = false;
        string subject = null;

        DistinguishedName subjectName = certificate.GetSubject();
        
        if (subjectName != null)
        {
            subject = subjectName.ToString();
            string commonName = subjectName.GetCommonName();

            if (String.Equals(commonName, "microsoft.com", StringComparison.OrdinalIgnoreCase))
            {
                isMicrosoft = true;
            }
            else if (String.Equals(commonName, "outlook.com", StringComparison.OrdinalIgnoreCase))
            {
                isMicrosoft = true;
            }
            else
            {
                // A substring test over the whole distinguished name, ignoring case.
                isMicrosoft = subject.Contains("O=Microsoft Corporation", StringComparison.OrdinalIgnoreCase);
            }
        }
        else
        {
            subject = "<Unknown>";
        }

        if (isMicrosoft)
        {
            RebexHelper.ReportToLog(LogLevel.Debug, "TLS", "Certificate '{0}' is a Microsoft certificate", subject);
        }
        else
        {
            RebexHelper.ReportToLog(LogLevel.Debug, "TLS", "Certificate '{0}' is not a Microsoft certificate", subject);
        }

        return isMicrosoft;
    }
}
