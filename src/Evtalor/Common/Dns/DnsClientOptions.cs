using System.Net;
using DnsClient;

namespace Evtalor.Common.Dns
{
    /// <summary>
    ///   Configures a <see cref="DnsClient"/>.
    /// </summary>
    ///
    public class DnsClientOptions
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="DnsClientOptions"/> class.
        /// </summary>
        ///
        public DnsClientOptions()
        {
            // Defaults
            UseCache = true;
            UseGoogleServers = false;
        }

        /// <summary>
        ///   Gets a value that is <c>true</c> if the query client is configured to use its cache, 
        ///   and <c>false</c> if not.
        /// </summary>
        ///
        internal bool UseCache { get; set; }

        /// <summary>
        ///   Gets a value that is <c>true</c> if the query client is configured to use Google's DNS servers, 
        ///   and <c>false</c> if using the system defaults.
        /// </summary>
        ///
        internal bool UseGoogleServers { get; set; }

        /// <summary>
        ///   Configures the use of the cache when executing Dns queries.
        /// </summary>
        ///
        /// <returns>
        ///   The current instance.
        /// </returns>
        ///
        /// <remarks>
        ///   <para>
        ///     This is the default action, so calling this function is not required.
        ///   </para>
        /// </remarks>
        ///
        public DnsClientOptions WithCache()
        {
            UseCache = true;
            return this;
        }

        /// <summary>
        ///   Configures <strong>NOT</strong> using the cache when executing Dns queries.
        /// </summary>
        ///
        /// <returns>
        ///   The current instance.
        /// </returns>
        ///
        /// <remarks>
        ///   <para>
        ///     This configures the creation of a <see cref="LookupClient"/> using the specified options without
        ///     using caching.
        ///   </para>
        ///   <para>
        ///     If you do not call <see cref="WithoutCache"/> all queries will use the built-in cache - reducing 
        ///     network traffic but potentially providing you with out-of-date query information.
        ///   </para>
        /// </remarks>
        ///
        public DnsClientOptions WithoutCache()
        {
            UseCache = false;
            return this;
        }

        /// <summary>
        ///   Configures the use of Google servers when executing Dns queries.
        /// </summary>
        ///
        /// <returns>
        ///   The current instance.
        /// </returns>
        ///
        /// <remarks>
        ///   <para>
        ///     By calling this function you are explcitly choosing to use Google Dns infrastructure.
        ///   </para>
        /// </remarks>
        ///
        public DnsClientOptions WithGoogleServers()
        {
            UseGoogleServers = true;
            return this;
        }

        /// <summary>
        ///   Configures <strong>NOT</strong> using Google servers when executing Dns queries.
        /// </summary>
        ///
        /// <returns>
        ///   The current instance.
        /// </returns>
        ///
        /// <remarks>
        ///   <para>
        ///     If you call <see cref="WithDefaultServers"/> the queries will use the implicit system servers.
        ///   </para>
        /// </remarks>
        ///
        public DnsClientOptions WithDefaultServers()
        {
            UseGoogleServers = false;
            return this;
        }

        /// <summary>
        ///   Builds the <see cref="LookupClient"/> instance.
        /// </summary>
        ///
        /// <returns>
        ///   A configured <see cref="LookupClient"/> instance.
        /// </returns>
        ///
        internal LookupClient BuildLookupClient()
        {
            // Create configuration for DnsClient to use
            //
            LookupClientOptions lookupClientOptions = null;
            if (UseGoogleServers)
            {
                var dnsServers = new[]
                    {
                        GooglePrimaryDnsServer,
                        GoogleSecondaryDnsServer
                    };

                lookupClientOptions = new LookupClientOptions(dnsServers);
            }
            else
            {
                lookupClientOptions = new LookupClientOptions();
            }

            lookupClientOptions.UseCache = UseCache;
            lookupClientOptions.ContinueOnDnsError = true;  // *NEVER* PLAY WITH THIS!!! (it team locks DnsClient non async calls further down the library for brief periods)
            lookupClientOptions.ThrowDnsErrors = true;      // *NEVER* PLAY WITH THIS!!! (it results in poor architecture around exceptions (because DnsClient uses exceptions))

            return new LookupClient(lookupClientOptions);
        }


        // (Google public servers)
        private static readonly IPAddress GooglePrimaryDnsServer = IPAddress.Parse("8.8.8.8");
        private static readonly IPAddress GoogleSecondaryDnsServer = IPAddress.Parse("8.8.4.4");
    }
}
