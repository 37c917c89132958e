using DnsClient;
using DnsClient.Protocol;
using System.Linq;
using System.Net;

namespace Evtalor.Common.Dns
{
    //
    // IMPORTANT NOTE:
    //
    // The DnsClient library will leave a trailing full stop '.' on FQ host names etc.
    //
    // Unless you need/want trailing full stops, blow them away with this class.
    //


    /// <summary>
    ///   A wrapper around the DnsClient library.
    /// </summary>
    ///
    /// <seealso cref="LookupClient"/>
    /// <seealso href="http://dnsclient.michaco.dk/">DNSClient on GitHub</seealso>
    ///
    public class DnsClient
    {
        //
        // Public members
        //

        /// <summary>
        ///   Gets the default (shared) <see cref="DnsClient"/> instance.
        /// </summary>
        ///
        /// <remarks>
        ///   <para>
        ///     Create a case-specific instance for more tailored execution.
        ///   </para>
        /// </remarks>
        ///
        public static readonly DnsClient Default = new DnsClient();


        //
        // Private/internal members
        //

        private readonly LookupClient _lookupClient = null;

        private DnsClient()
        {
            // Initialize the default/shared instance.
            var dnsOptions = new DnsClientOptions();

            _lookupClient = dnsOptions.BuildLookupClient();
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="DnsClient"/> class.
        /// </summary>
        ///
        /// <param name="options">
        ///   Options for the underlying <see cref="LookupClient"/>.
        /// </param>
        ///
        /// <remarks>
        ///   <para>
        ///     The <see cref="DnsClient"/> interface provides a concise subset of
        ///     the more extended inherent functionality available in the underlying
        ///     <see cref="LookupClient"/> class.
        ///     This overload allows you to definitively configure the underlying
        ///     <see cref="LookupClient"/> while being able to take advantage of the
        ///     convenient functions on the <see cref="DnsClient"/> class.
        ///   </para>
        /// </remarks>
        ///
        public DnsClient(DnsClientOptions options)
        {
            Guard.NotNull(nameof(options), options);

            _lookupClient = options.BuildLookupClient();
        }

        /// <summary>
        ///   Queries the specified domain for CNAME records.
        /// </summary>
        ///
        /// <param name="domainName">
        ///   The domain name to search.
        /// </param>
        /// <param name="sort">
        ///   If <c>true</c>, the resulting records will be sorted (see remarks).
        /// </param>
        /// <param name="fullExceptionReport">
        ///   If <c>true</c>, a <strong>full</strong> report for general failures is made;
        ///   otherwise only a summary is logged.
        /// </param>
        /// <param name="expectUnknownDomain">
        ///   If <c>true</c>, a known but incorrect domain <em>does not</em> cause a full failure report -
        ///   instead a summary of the discovery is logged and a zero length collection is returned.
        /// </param>
        /// <param name="removeTrailingFullStops">
        ///   If <c>true</c>, any trailing '.' characters (often found on fully qualified domain names) are removed.
        /// </param>
        ///
        /// <returns>
        ///   A <see cref="CNameRecordCollection"/> containing the results of the query.
        /// </returns>
        ///
        /// <remarks>
        ///   <para>
        ///     By default records are <strong>not</strong> sorted (as they usually come with the highest
        ///     priority first), however if <paramref name="sort"/> is <c>true</c> they will be sorted.
        ///   </para>
        /// </remarks>
        ///
        /// <exception cref="System.ArgumentNullException">
        ///   <paramref name="domainName"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="DnsResponseException">
        ///   An unrecognized or failed response.
        /// </exception>
        ///
        public CNameRecordCollection LookupCNameRecords(string domainName, bool sort = false,
            bool fullExceptionReport = false, bool expectUnknownDomain = false,
            bool removeTrailingFullStops = false)
        {
            CNameRecordCollection result = null;

            using (var operation = OperationFactory
                .Default
                .Build<CommonOperation>(nameof(Dns) + "." + nameof(DnsClient),
                                        nameof(LookupCNameRecords)))
            {
                // Log request
                operation.RawData("Querying the CNAME records for domain '" + domainName + "'");

                // Operation
                try
                {
                    var response = _lookupClient.Query(domainName,
                                                       global::DnsClient.QueryType.CNAME,
                                                       global::DnsClient.QueryClass.IN);

                    result = new CNameRecordCollection(response.Answers, sort,
                                                       removeTrailingFullStops);

                    // Audit trail
                    operation.ReportAuditTrail(response);

                    // Log results
                    result.ForEach(c => operation.RawData("Found CNAME record '" + c.Host + "'"));
                    operation.RawData($"Found {result.Count:#,##0} record(s)");
                }
                catch (System.Exception ex)
                {
                    operation.HandleException(ex, domainName, "CNAME", fullExceptionReport, expectUnknownDomain);
                }
            }

            return result;
        }

        /// <summary>
        ///   Queries the specified domain for MX records.
        /// </summary>
        ///
        /// <param name="domainName">
        ///   The domain name to search.
        /// </param>
        /// <param name="sort">
        ///   If <c>true</c>, the resulting records will be sorted (see remarks).
        /// </param>
        /// <param name="fullExceptionReport">
        ///   If <c>true</c>, a <strong>full</strong> report for general failures is made;
        ///   otherwise only a summary is logged.
        /// </param>
        /// <param name="expectUnknownDomain">
        ///   If <c>true</c>, a known but incorrect domain <em>does not</em> cause a full failure report -
        ///   instead a summary of the discovery is logged and a zero length collection is returned.
        /// </param>
        /// <param name="removeTrailingFullStops">
        ///   If <c>true</c>, any trailing '.' characters (often found on fully qualified domain names) are removed.
        /// </param>
        ///
        /// <returns>
        ///   A <see cref="MxRecordCollection"/> containing the results of the query.
        /// </returns>
        ///
        /// <remarks>
        ///   <para>
        ///     By default records are <strong>not</strong> sorted (as they usually come with the highest
        ///     priority first), however if <paramref name="sort"/> is <c>true</c> they will be sorted.
        ///   </para>
        /// </remarks>
        ///
        /// <exception cref="System.ArgumentNullException">
        ///   <paramref name="domainName"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="DnsResponseException">
        ///   An unrecognized or failed response.
        /// </exception>
        ///
        public MxRecordCollection LookupMxRecords(string domainName, bool sort = false,
            bool fullExceptionReport = false, bool expectUnknownDomain = false,
            bool removeTrailingFullStops = false)
        {
            MxRecordCollection result = null;

            using (var operation = OperationFactory
                .Default
                .Build<CommonOperation>(nameof(Dns) + "." + nameof(DnsClient),
                                        nameof(LookupMxRecords)))
            {
                // Log request
                operation.RawData("Querying the MX records for domain '" + domainName + "'");

                // Operation
                try
                {
                    var response = _lookupClient.Query(domainName, 
                                                       global::DnsClient.QueryType.MX, 
                                                       global::DnsClient.QueryClass.IN);

                    result = new MxRecordCollection(response.Answers, sort,
                                                    removeTrailingFullStops);

                    // Audit trail
                    operation.ReportAuditTrail(response);

                    // Log results
                    result.ForEach(c => operation.RawData($"Found MX record '{c.Exchange}' (preference = {c.Preference})"));
                    operation.RawData($"Found {result.Count:#,##0} record(s)");
                }
                catch (System.Exception ex)
                {
                    operation.HandleException(ex, domainName, "MX", fullExceptionReport, expectUnknownDomain);
                }
            }

            return result;
        }

        /// <summary>
        ///   Queries the specified domain for SRV records.
        /// </summary>
        ///
        /// <param name="domainName">
        ///   The domain name to search.
        /// </param>
        /// <param name="sort">
        ///   If <c>true</c>, the resulting records will be sorted (see remarks).
        /// </param>
        /// <param name="fullExceptionReport">
        ///   If <c>true</c>, a <strong>full</strong> report for general failures is made;
        ///   otherwise only a summary is logged.
        /// </param>
        /// <param name="expectUnknownDomain">
        ///   If <c>true</c>, a known but incorrect domain <em>does not</em> cause a full failure report -
        ///   instead a summary of the discovery is logged and a zero length collection is returned.
        /// </param>
        /// <param name="removeTrailingFullStops">
        ///   If <c>true</c>, any trailing '.' characters (often found on fully qualified domain names) are removed.
        /// </param>
        ///
        /// <returns>
        ///   A <see cref="SrvRecordCollection"/> containing the results of the query.
        /// </returns>
        ///
        /// <remarks>
        ///   <para>
        ///     The records are sorted according to their priority and weight, however
        ///     if <paramref name="sort"/> is <c>true</c> the sorting will occur on the 
        ///     resulting collection.
        ///   </para>
        /// </remarks>
        ///
        /// <exception cref="System.ArgumentNullException">
        ///   <paramref name="domainName"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="DnsResponseException">
        ///   An unrecognized or failed response.
        /// </exception>
        ///
        public SrvRecordCollection LookupSrvRecords(string domainName, bool sort = false,
            bool fullExceptionReport = false, bool expectUnknownDomain = false,
            bool removeTrailingFullStops = false)
        {
            SrvRecordCollection result = null;

            using (var operation = OperationFactory
                .Default
                .Build<CommonOperation>(nameof(Dns) + "." + nameof(DnsClient),
                                        nameof(LookupSrvRecords)))
            { 
                // Log request
                operation.RawData("Querying the SRV records for domain '" + domainName + "'");

                // Operation
                try
                {
                    var response = _lookupClient.Query(domainName, 
                                                       global::DnsClient.QueryType.SRV, 
                                                       global::DnsClient.QueryClass.IN);

                    result = new SrvRecordCollection(response.Answers, sort,
                                                     removeTrailingFullStops);

                    // Audit trail
                    operation.ReportAuditTrail(response);

                    // Log results
                    result.ForEach(c => operation.RawData(
                        $"Found SRV record '{c.NameTarget}' (priority = {c.Priority}, weight = {c.Weight}, port = {c.Port})"));
                    operation.RawData($"Found {result.Count:#,##0} record(s)");
                }
                catch (System.Exception ex)
                {
                    operation.HandleException(ex, domainName, "SRV", fullExceptionReport, expectUnknownDomain);
                }
            }

            return result;
        }

        /// <summary>
        ///   Queries the specified domain for TXT records.
        /// </summary>
        ///
        /// <param name="domainName">
        ///   The domain name to search.
        /// </param>
        /// <param name="sort">
        ///   If <c>true</c>, the resulting records will be sorted (see remarks).
        /// </param>
        /// <param name="fullExceptionReport">
        ///   If <c>true</c>, a <strong>full</strong> report for general failures is made;
        ///   otherwise only a summary is logged.
        /// </param>
        /// <param name="expectUnknownDomain">
        ///   If <c>true</c>, a known but incorrect domain <em>does not</em> cause a full failure report -
        ///   instead a summary of the discovery is logged and a zero length collection is returned.
        /// </param>
        /// <param name="removeTrailingFullStops">
        ///   If <c>true</c>, any trailing '.' characters (often found on fully qualified domain names) are removed.
        /// </param>
        ///
        /// <returns>
        ///   A <see cref="TxtRecordCollection"/> containing the results of the query.
        /// </returns>
        ///
        /// <remarks>
        ///   <para>
        ///     By default records are <strong>not</strong> sorted (as they usually come with the highest
        ///     priority first), however if <paramref name="sort"/> is <c>true</c> they will be sorted.
        ///   </para>
        /// </remarks>
        ///
        /// <exception cref="System.ArgumentNullException">
        ///   <paramref name="domainName"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="DnsResponseException">
        ///   An unrecognized or failed response.
        /// </exception>
        ///
        public TxtRecordCollection LookupTxtRecords(string domainName, bool sort = false,
            bool fullExceptionReport = false, bool expectUnknownDomain = false,
            bool removeTrailingFullStops = false)
        {
            TxtRecordCollection result = null;

            using (var operation = OperationFactory
                .Default
                .Build<CommonOperation>(nameof(Dns) + "." + nameof(DnsClient),
                                        nameof(LookupTxtRecords)))
            {
                // Log request
                operation.RawData("Querying the TXT records for domain '" + domainName + "'");

                // Operation
                try
                {
                    var response = _lookupClient.Query(domainName, 
                                                       global::DnsClient.QueryType.TXT, 
                                                       global::DnsClient.QueryClass.IN);

                    result = new TxtRecordCollection(response.Answers, sort,
                                                     removeTrailingFullStops);

                    // Audit trail
                    operation.ReportAuditTrail(response);

                    // Log results
                    result.ForEach(c => operation.RawData($"Found TXT record '" + c.Text + "'"));
                    operation.RawData($"Found {result.Count:#,##0} record(s)");
                }
                catch (System.Exception ex)
                {
                    operation.HandleException(ex, domainName, "TXT", fullExceptionReport, expectUnknownDomain);
                }
            }

            return result;
        }

        /// <summary>
        ///   Queries the specified domain for A records. It is the resolution of host names to IP addresses.
        /// </summary>
        /// 
        /// <param name="hostName">
        ///   The host name to search.
        /// </param>
        /// <param name="fullExceptionReport">
        ///   If <c>true</c>, a <strong>full</strong> report for general failures is made;
        ///   otherwise only a summary is logged.
        /// </param>
        /// <param name="expectUnknownHost">
        ///   If <c>true</c>, a known but incorrect host <em>does not</em> cause a full failure report;
        ///   instead a summary of the discovery is logged and an empty array is returned.
        /// </param>
        ///  <returns>
        ///   An array of <see cref="IPAddress"/> corresponding to the A records.
        /// </returns>
        /// 
        /// <exception cref="System.ArgumentNullException">
        ///    <paramref name="hostName"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="DnsResponseException">
        ///   An unrecognized or failed response.
        /// </exception>
        /// 
        public IPAddress[] LookupHostAddresses(string hostName, bool fullExceptionReport = false,
            bool expectUnknownHost = false)
        { 
            IPAddress[] result = null; 
       
            using (var operation = OperationFactory 
                .Default 
                .Build<CommonOperation>(nameof(Dns) + "." + nameof(DnsClient), 
                                        nameof(LookupHostAddresses))) 
            {
                // Log request
                operation.RawData("Querying the A records for host '" + hostName + "'");

                // Operation
                try
                {
                    var response = _lookupClient.Query(hostName, 
                                                       global::DnsClient.QueryType.A, 
                                                       global::DnsClient.QueryClass.IN);
        
                    // Audit trail
                    operation.ReportAuditTrail(response);

                    var addresses = response.Answers.AddressRecords();

                    result = new IPAddress[addresses.Count()];
                    int index = 0;
                    foreach (var address in addresses)
                    {
                        result[index++] = address.Address;
                    }

                    // Found x number of addresses      
                    operation.RawData($"Found {result.Length:#,##0} address record(s)"); 
                }
                catch (System.Exception ex)
                {
                    operation.HandleException(ex, hostName, "A", fullExceptionReport, expectUnknownHost);
                }
            }

            return result;
        }
    }
}
