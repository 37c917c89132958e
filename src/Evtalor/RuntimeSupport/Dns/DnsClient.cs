using Evtalor.Common;
using Evtalor.Common.Dns;
using System;
using System.Linq;
using System.Net;

namespace Evtalor.RuntimeSupport.Dns
{
    using LookupClient = global::DnsClient.LookupClient;

    /// <summary>
    /// A simple DNS client based on <see cref="LookupClient"/>.
    /// </summary>
    public class DnsClient
    {
        private readonly LookupClient _lookupClient;

        private DnsClient()
        {
            DnsClientOptions dnsClientOptions = new DnsClientOptions();

            _lookupClient = dnsClientOptions.BuildLookupClient();
        }

        /// <summary>
        /// Constructs a new <see cref="DnsClient"/> instance with the specified <paramref name="options"/>.
        /// </summary>
        /// <param name="options">The <see cref="DnsClientOptions"/> to apply</param>
        /// <exception cref="ArgumentNullException"><paramref name="options"/> is <c>null</c></exception>
        public DnsClient(DnsClientOptions options)
        {
            Guard.NotNull(nameof(options), options);

            _lookupClient = options.BuildLookupClient();
        }

        /// <summary>
        /// A default DNS client using the default <see cref="DnsClientOptions"/>
        /// </summary>
        public static readonly DnsClient Default = new DnsClient();

        /// <summary>
        /// Queries the DNS server for the CNAME records associated with the specified domain name. The DNS server is configured in <see cref="DnsClientOptions"/>.
        /// </summary>
        /// <param name="domainName">The domain name to search CNAME records for</param>
        /// <param name="sort">True to return sorted records (default is false)</param>
        /// <param name="fullExceptionReport">True to report the exception if the lookup fails</param>
        /// <param name="expectUnknownDomain">True to expect an exception relating to an unknown domain name</param>
        /// <param name="removeTrailingFullStops">True to remove trailing full stops from the host name before validating it</param>
        /// <exception cref="ArgumentNullException"><paramref name="domainName"/> is <c>null</c></exception>
        /// <exception cref="global::DnsClient.DnsResponseException">The DNS server returned an error. This should translate into a status <see cref="HttpStatusCode">500 (Internal Server Error)</see> for web applications.</exception>
        public CNameRecordCollection LookupCNameRecords(string domainName, 
                                                        bool sort = false,
                                                        bool fullExceptionReport = false,
                                                        bool expectUnknownDomain = false,
                                                        bool removeTrailingFullStops = false)
        {
            CNameRecordCollection records = null;

            using (RuntimeSupportOperation operation = ApplicationLog.OperationFactory.Build<RuntimeSupportOperation>("Dns.DnsClient", "LookupCNameRecords"))
            {
                operation.RawData($"Querying the CNAME records for domain '{domainName}'");

                try
                {
                    global::DnsClient.IDnsQueryResponse response = _lookupClient.Query(domainName, global::DnsClient.QueryType.CNAME);

                    records = new CNameRecordCollection(response.Answers, sort, removeTrailingFullStops);

                    operation.ReportAuditTrail(response);

                    records.ForEach(rec => operation.RawData($"Found CNAME record '{rec.Host}'"));

                    operation.RawData($"Found {records.Count:#,##0} record(s)");
                }
                catch (Exception exception)
                {
                    operation.HandleException(exception, domainName, "CNAME", fullExceptionReport: fullExceptionReport, expectUnknownDomain: expectUnknownDomain);
                }
            }

            return records;
        }        
        
        /// <summary>
        /// Queries the DNS server for the MX records associated with the specified domain name. The DNS server is configured in <see cref="DnsClientOptions"/>.
        /// </summary>
        /// <param name="domainName">The domain name to search MX records for</param>
        /// <param name="sort">True to return sorted records (default is false)</param>
        /// <param name="fullExceptionReport">True to report the exception if the lookup fails</param>
        /// <param name="expectUnknownDomain">True to expect an exception relating to an unknown domain name</param>
        /// <param name="removeTrailingFullStops">True to remove trailing full stops from the host name before validating it</param>
        /// <exception cref="ArgumentNullException"><paramref name="domainName"/> is <c>null</c></exception>
        /// <exception cref="global::DnsClient.DnsResponseException">The DNS server returned an error. This should translate into a status <see cref="HttpStatusCode">500 (Internal Server Error)</see> for web applications.</exception>
        public MxRecordCollection LookupMxRecords(string domainName,
                                                  bool sort = false,
                                                  bool fullExceptionReport = false,
                                                  bool expectUnknownDomain = false,
                                                  bool removeTrailingFullStops = false)
        {
            MxRecordCollection records = null;

            using (RuntimeSupportOperation operation = ApplicationLog.OperationFactory.Build<RuntimeSupportOperation>("Dns.DnsClient", "LookupMxRecords"))
            {
                operation.RawData($"Querying the MX records for domain '{domainName}'");

                try
                {
                    global::DnsClient.IDnsQueryResponse response = _lookupClient.Query(domainName, global::DnsClient.QueryType.MX);

                    records = new MxRecordCollection(response.Answers, sort, removeTrailingFullStops);
                    
                    operation.ReportAuditTrail(response);

                    records.ForEach(rec => operation.RawData($"Found MX record '{rec.Exchange}' (preference = {rec.Preference})"));

                    operation.RawData($"Found {records.Count:#,##0} record(s)");
                }
                catch (Exception exception)
                {
                    operation.HandleException(exception, domainName, "MX", fullExceptionReport: fullExceptionReport, expectUnknownDomain: expectUnknownDomain);
                }

            }

            return records;
        }

        /// <summary>
        /// Queries the DNS server for the SRV records associated with the specified domain name. The DNS server is configured in <see cref="DnsClientOptions"/>.
        /// </summary>
        /// <param name="domainName">The domain name to search SRV records for</param>
        /// <param name="sort">True to return sorted records (default is false)</param>
        /// <param name="fullExceptionReport">True to report the exception if the lookup fails</param>
        /// <param name="expectUnknownDomain">True to expect an exception relating to an unknown domain name</param>
        /// <exception cref="ArgumentNullException"><paramref name="domainName"/> is <c>null</c></exception>
        /// <exception cref="global::DnsClient.DnsResponseException">The DNS server returned an error. This should translate into a status <see cref="HttpStatusCode">500 (Internal Server Error)</see> for web applications.</exception>
        public SrvRecordCollection LookupSrvRecords(string domainName,
                                                    bool sort = false,
                                                    bool fullExceptionReport = false,
                                                    bool expectUnknownDomain = false)
        {
            SrvRecordCollection records = null;

            using (RuntimeSupportOperation operation = ApplicationLog.OperationFactory.Build<RuntimeSupportOperation>("Dns.DnsClient", "LookupSrvRecords"))
            {
                operation.RawData($"Querying the SRV records for domain '{domainName}'");

                try
                {
                    global::DnsClient.IDnsQueryResponse response = _lookupClient.Query(domainName, global::DnsClient.QueryType.SRV);

                    records = new SrvRecordCollection(response.Answers, sort);

                    operation.ReportAuditTrail(response);

                    records.ForEach(rec => operation.RawData($"Found SRV record '{rec.NameTarget}' (priority = {rec.Priority}, weight = {rec.Weight}, port = {rec.Port})"));

                    operation.RawData($"Found {records.Count:#,##0} record(s)");
                }
                catch (Exception exception)
                {
                    operation.HandleException(exception, domainName, "SRV", fullExceptionReport: fullExceptionReport, expectUnknownDomain: expectUnknownDomain);
                }
            }

            return records;
        }

        /// <summary>
        /// Queries the DNS server for the TXT records associated with the specified domain name. The DNS server is configured in <see cref="DnsClientOptions"/>.
        /// </summary>
        /// <param name="domainName">The domain name to search TXT records for</param>
        /// <param name="sort">True to return sorted records (default is false)</param>
        /// <param name="fullExceptionReport">True to report the exception if the lookup fails</param>
        /// <param name="expectUnknownDomain">True to expect an exception relating to an unknown domain name</param>
        /// <param name="removeTrailingFullStops">True to remove trailing full stops from the host name before validating it</param>
        /// <exception cref="ArgumentNullException"><paramref name="domainName"/> is <c>null</c></exception>
        /// <exception cref="global::DnsClient.DnsResponseException">The DNS server returned an error. This should translate into a status <see cref="HttpStatusCode">500 (Internal Server Error)</see> for web applications.</exception>
        public TxtRecordCollection LookupTxtRecords(string domainName,
                                                    bool sort = false,
                                                    bool fullExceptionReport = false,
                                                    bool expectUnknownDomain = false,
                                                    bool removeTrailingFullStops = false)
        {
            TxtRecordCollection records = null;

            using (RuntimeSupportOperation operation = ApplicationLog.OperationFactory.Build<RuntimeSupportOperation>("Dns.DnsClient", "LookupTxtRecords"))
            {
                operation.RawData($"Querying the TXT records for domain '{domainName}'");

                try
                {
                    global::DnsClient.IDnsQueryResponse response = _lookupClient.Query(domainName, global::DnsClient.QueryType.TXT);

                    records = new TxtRecordCollection(response.Answers, sort, removeTrailingFullStops);

                    operation.ReportAuditTrail(response);

                    records.ForEach(rec => operation.RawData($"Found TXT record '{rec.Text}'"));

                    operation.RawData($"Found {records.Count:#,##0} record(s)");
                }
                catch (Exception exception)
                {
                    operation.HandleException(exception, domainName, "TXT", fullExceptionReport: fullExceptionReport, expectUnknownDomain: expectUnknownDomain);
                }
            }

            return records;
        }

        /// <summary>
        /// Gets the IP addresses of the specified host name
        /// </summary>
        /// <param name="hostName">The host name</param>
        /// <param name="fullExceptionReport">True to report the exception if the lookup fails</param>
        /// <param name="expectUnknownHost">True to expect that the exception might be a "unknown host" exception</param>
        /// <exception cref="ArgumentNullException"><paramref name="hostName"/> is <c>null</c></exception>
        /// <exception cref="global::DnsClient.DnsResponseException">The DNS server returned an error. This should translate into a status <see cref="HttpStatusCode">500 (Internal Server Error)</see> for web applications.</exception>
        public IPAddress[] LookupHostAddresses(string hostName,
                                               bool fullExceptionReport = false,
                                               bool expectUnknownHost = false)
        {
            IPAddress[] addresses = null;

            using (RuntimeSupportOperation operation = ApplicationLog.OperationFactory.Build<RuntimeSupportOperation>("Dns.DnsClient", "LookupHostAddresses"))
            {
                operation.RawData($"Querying the A records for host '{hostName}'");

                try
                {
                    global::DnsClient.IDnsQueryResponse response = _lookupClient.Query(hostName, global::DnsClient.QueryType.A);

                    operation.ReportAuditTrail(response);

                    System.Collections.Generic.IEnumerable<global::DnsClient.Protocol.AddressRecord> addressesRecords = response.Answers.AddressRecords();

                    addresses = new IPAddress[addressesRecords.Count()];

                    int index = 0;

                    foreach (global::DnsClient.Protocol.AddressRecord addr in addressesRecords)
                    {
                        addresses[index++] = addr.Address;
                    }

                    operation.RawData($"Found {addresses.Length:#,##0} address record(s)");
                }
                catch (Exception exception)
                {
                    operation.HandleException(exception, hostName, "A", fullExceptionReport: fullExceptionReport, expectUnknownDomain: expectUnknownHost);
                }
            }

            return addresses;
        }
    }
}
