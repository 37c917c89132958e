using System.Net;

namespace Evtalor.RuntimeSupport.Dns
{
    /// <summary>
    /// Options for <see cref="DnsClient"/> resolution.
    /// </summary>
    public class DnsClientOptions
    {
        /// <summary>
        /// Constructs a new <see cref="DnsClientOptions"/> with default values.
        /// </summary>
        public DnsClientOptions()
        {
            UseCache = true;
            UseGoogleServers = false;
        }

        internal bool UseCache { get; set; }
        internal bool UseGoogleServers { get; set; }
        internal IPEndPoint[] Servers { get; set; }

        /// <summary>
        /// Indicates that DNS requests can be cached.
        /// </summary>
        /// <returns>The <see cref="DnsClientOptions"/>.</returns>
        public DnsClientOptions WithCache()
        {
            UseCache = true;

            return this;
        }

        /// <summary>
        /// Indicates that DNS requests can't be cached.
        /// </summary>
        /// <returns>The <see cref="DnsClientOptions"/>.</returns>
        public DnsClientOptions WithoutCache()
        {
            UseCache = false;

            return this;
        }

        /// <summary>
        /// Indicates that DNS requests should be sent to the Google DNS servers (8.8.8.8 and 8.8.4.4).
        /// </summary>
        /// <returns>The <see cref="DnsClientOptions"/>.</returns>
        public DnsClientOptions WithGoogleServers()
        {
            UseGoogleServers = true;

            return this;
        }

        /// <summary>
        /// Indicates that DNS requests should be sent to the default DNS servers, i.e. servers specified by the computer's IP configuration.
        /// </summary>
        /// <returns>The <see cref="DnsClientOptions"/>.</returns>
        /// <summary>
        /// Indicates that DNS requests go to the specified servers (address and port).
        /// </summary>
        public DnsClientOptions WithServers(params IPEndPoint[] servers)
        {
            Servers = servers;

            return this;
        }

        public DnsClientOptions WithDefaultServers()
        {
            UseGoogleServers = false;
            Servers = null;

            return this;
        }

        internal global::DnsClient.LookupClient BuildLookupClient()
        {
            global::DnsClient.LookupClientOptions lookupClientOptions = null;

            if (Servers != null && Servers.Length > 0)
            {
                lookupClientOptions = new global::DnsClient.LookupClientOptions(Servers);
            }
            else if (UseGoogleServers)
            {
                lookupClientOptions = new global::DnsClient.LookupClientOptions(new IPAddress[] { GooglePrimaryDnsServer, GoogleSecondaryDnsServer });
            }
            else
            {
                lookupClientOptions = new global::DnsClient.LookupClientOptions();
            }

            lookupClientOptions.UseCache = UseCache;
            lookupClientOptions.ContinueOnDnsError = true;
            lookupClientOptions.ThrowDnsErrors = true;
            lookupClientOptions.EnableAuditTrail = ApplicationLog.TcpIpLogging;

            return new global::DnsClient.LookupClient(lookupClientOptions);
        }

        private static readonly IPAddress GooglePrimaryDnsServer = IPAddress.Parse("8.8.8.8");
        private static readonly IPAddress GoogleSecondaryDnsServer = IPAddress.Parse("8.8.4.4");
    }
}
