namespace Evtalor.RuntimeSupport.ActiveDirectory.Enumerations
{
    /// <summary>
    /// Enumerates the mutually-exclusive Exchange server products, used to identify the location of attributes and other schema changes.
    /// </summary>
    public enum ExchangeServerProduct
    {
        /// <summary>
        /// Pre-release versions of Exchange 2000 server.
        /// </summary>
        PreExchange2000 = 0,

        /// <summary>
        /// Exchange 2000 Server, or the Service Pack 1 release.
        /// </summary>
        ExchangeServer2000,

        /// <summary>
        /// Exchange 2003 Server.
        /// </summary>
        ExchangeServer2003,

        /// <summary>
        /// Exchange 2007 Server.
        /// </summary>
        /// <table cref="https://technet.microsoft.com/en-us/library/bb125224(v=exchg.80).aspx"/>
        ExchangeServer2007,

        /// <summary>
        /// Exchange 2010 Server.
        /// </summary>
        /// <table cref="https://technet.microsoft.com/en-us/library/dd335968(v=exchg.141).aspx"/>
        ExchangeServer2010,

        /// <summary>
        /// Exchange 2013 Server.
        /// </summary>
        /// <table cref="https://technet.microsoft.com/en-us/library/dn788945(v=exchg.150).aspx"/>
        ExchangeServer2013,

        /// <summary>
        /// Exchange 2016 Server.
        /// </summary>
        /// <table cref="https://technet.microsoft.com/en-us/library/mt634602(v=exchg.160).aspx"/>
        ExchangeServer2016,

        /// <summary>
        /// Exchange 2019 Server.
        /// </summary>
        /// <remarks>
        /// Because these attributes are a union of the attributes added to the schemas in previous versions,
        /// no SSAA entry is available for this version.
        /// </remarks>
        ExchangeServer2019,

        /// <summary>
        /// For completeness in the test coverage, this value represents an unreleased schema version that is after Exchange Server 2019.
        /// </summary>
        PostExchangeServer2019,
    }
}
