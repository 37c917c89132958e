using DnsClient;
using DnsClient.Protocol;
using System;

namespace Evtalor.Common.Dns
{
    internal static class ExtensionMethods
    {
        /// <summary>
        ///   Reports an audit trail.
        /// </summary>
        /// 
        /// <param name="operation">
        ///   The currently executing <see cref="CommonOperation"/>.
        /// </param>
        /// <param name="response">
        ///   The response to interrogate.
        /// </param>
        ///
        public static void ReportAuditTrail(this CommonOperation operation, IDnsQueryResponse response)
        {
            if (response?.AuditTrail is not null)
            {
                operation?.RawData("DNS Audit Trail:" + response.AuditTrail);
            }
        }

        /// <summary>
        ///   Handles an exception encountered during a DNS query.
        /// </summary>
        /// <param name="operation">
        ///   The currently executing <see cref="CommonOperation"/>.
        /// </param>
        /// <param name="ex">
        ///   The exception being handled.
        /// </param>
        /// <param name="domainName">
        ///   The domain name that was being interrogated.
        /// </param>
        /// <param name="recordType">
        ///   The record type that was being queried (CName, MX, SRV, TXT, or others less likely).
        /// </param>
        /// <param name="fullExceptionReport">
        ///   If <c>true</c> a <see cref="HandleExceptionBehaviour.Report"/> action is taken;
        ///   otherwise <see cref="HandleExceptionBehaviour.ReportSummary"/>.
        /// </param>
        /// <param name="expectUnknownDomain">
        ///   If <c>true</c> a summary report is logged for an incorrect domain;
        ///   otherwise a full report is logged.
        /// </param>
        /// 
        public static void HandleException(this CommonOperation operation, Exception ex, string domainName,
            string recordType, bool fullExceptionReport, bool expectUnknownDomain)
        {
            // Determine if a there are no corresponding records for this type
            string auditTrail = null;
            bool noData = false;
            if (ex is DnsResponseException drex)
            {
                auditTrail = drex.AuditTrail;
                noData = drex.Code == DnsResponseCode.NotExistentDomain;
            }

            // Certain domains do not have particular record types, and this is often
            // not a showstopper
            if (expectUnknownDomain && noData)
            {
                operation.RawData("There were no " + recordType + " records for domain '" + domainName + "' (" + ex.Message + ")"); 
            }
            else if (fullExceptionReport)
            {
                // Full exception report with stack trace etc.
                string description = "An unexpected exception occurred querying the " + recordType + " DNS records for domain '" + domainName + "'";
                operation.HandleException(ex, description, HandleExceptionBehaviour.Report);

                // Report audit trail if present
                if (!string.IsNullOrWhiteSpace(auditTrail))
                {
                    operation.RawData("The audit trail for the DNS query is as follows:" + auditTrail);
                }
            }
            else
            {
                // Expected domain, but an exception
                string description = "An unexpected exception occurred querying the " + recordType + " DNS records for domain '" + domainName + "'";
                operation.HandleException(ex, description, HandleExceptionBehaviour.ReportSummary);
            }
        }

        public static string RemoveTrailingFullStop(this string str)
        {
            return str.RemoveTrailing(".");
        }
    }
}
