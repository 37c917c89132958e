/*
 * Helpers that route DnsClient query results and failures into a RuntimeSupportOperation.
 * HandleException chooses one of three reports: a plain note when a missing domain was expected, a
 * full error log with the audit trail, or a report that lets processing continue.
 */
using DnsClient;
using DnsClient.Protocol;
using Evtalor.Common;
using Evtalor.RuntimeSupport;
using System;

namespace Evtalor.RuntimeSupport.Dns
{
    internal static class ExtensionMethods
    {
        public static void ReportAuditTrail(this RuntimeSupportOperation operation, IDnsQueryResponse response)
        {
            // Any null among the three makes this a silent no-op.
            if (response != null && response.AuditTrail != null && operation != null)
            {
                operation.RawData("DNS Audit Trail:" + response.AuditTrail);
            }
        }

        public static void HandleException(this RuntimeSupportOperation operation, Exception ex, string domainName, string recordType, bool fullExceptionReport, bool expectUnknownDomain)
        {
            var auditTrail = default(string);
            bool unknownDomain = default(bool);
            // Only DnsResponseException supplies an audit trail and response code; any other
            // exception keeps these null and false, so it never takes the expected-missing branch.
            if (ex is DnsResponseException)
            {
                var dnsEx = ex as DnsResponseException;
                auditTrail = dnsEx.AuditTrail;
                unknownDomain = dnsEx.Code == DnsResponseCode.NotExistentDomain;
            }
            // An expected non-existent domain is recorded as raw data, not as an error.
            if (expectUnknownDomain && unknownDomain)
            {
                operation.RawData("There were no " + recordType + " records for domain '" + domainName + "' (" + ex.Message + ")");
            }
            else if (fullExceptionReport)
            {
                // For a non-DNS exception this assigns null.
                operation.EventLogDetail = auditTrail;
                string message = "An unexpected exception occurred querying the " + recordType + " DNS records for domain '" + domainName + "'";
                operation.HandleException(ex, message, HandleExceptionBehaviour.LogError);
                if (!string.IsNullOrWhiteSpace(auditTrail))
                {
                    operation.RawData("The audit trail for the DNS query is as follows:" + auditTrail);
                }
            }
            else
            {
                string message = "An unexpected exception occurred querying the " + recordType + " DNS records for domain '" + domainName + "'";
                // Without a full report the exception uses the continue-processing behaviour
                // instead of LogError.
                operation.HandleException(ex, message, HandleExceptionBehaviour.DC_ContinueProcessing);
            }
        }

        /// <summary>
        /// Turns a fully qualified name such as "example.com." into "example.com".
        /// </summary>
        public static string RemoveTrailingFullStop(this string str)
        {
            return str.RemoveTrailing(".");
        }
    }
}
