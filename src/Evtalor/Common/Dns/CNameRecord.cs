/*
 * DNS CNAME record holding the canonical host name, with the TTL handled by DnsRecordBase. It can
 * be built empty for XML loading, from a host and TTL, or from a DnsClient CNameRecord. The
 * serialise, populate and root-name overrides are called by the base class and write or read a
 * Host element inside a CanonicalNameRecord element.
 */
using System;
using System.Xml;
using System.Diagnostics;
using global::DnsClient.Protocol;


namespace Evtalor.Common.Dns
{
    /// <summary>
    /// Represents information about a CNAME record.
    /// </summary>
    [DebuggerDisplay("CNameRecord: {Host} ({TTL})")]
    public class CNameRecord : DnsRecordBase
    {
        /// <summary>
        /// Hides the base constant; RootElementName returns it, and the collection uses it as the
        /// element name for each record.
        /// </summary>
        internal new const string XML_ELEMENT_NAME_ROOT = "CanonicalNameRecord";

        private const string XML_ELEMENT_NAME_HOST = "Host";

        internal CNameRecord()
        {
            Host = null;
        }

        internal CNameRecord(string host, uint ttl) : base(ttl)
        {
            Host = host;
        }

        internal CNameRecord(global::DnsClient.Protocol.CNameRecord record) : base(record)
        {
            // CanonicalName is converted to a plain string by an explicit cast.
            Host = (string)record.CanonicalName;
        }

        protected override void SerialiseProperties(XmlWriter writer)
        {
            writer.WriteElementString(XML_ELEMENT_NAME_HOST, Host);
        }

        /// <summary>
        /// Called for each child element: Host is read here, and every other name goes to the base,
        /// whose result is returned.
        /// </summary>
        protected override bool PopulateProperty(XmlReader reader)
        {
            var result = true;

            switch (reader.Name)
            {
                case XML_ELEMENT_NAME_HOST:
                    Host = reader.ReadElementContentAsString();
                    break;

                default:
                    result = base.PopulateProperty(reader);
                    break;
            }

            return result;
        }

        /// <summary>
        /// Records are ordered by Host using string.CompareTo, which is culture-sensitive;
        /// comparing with any other record type throws.
        /// </summary>
        public override int CompareTo(DnsRecordBase other)
        {
            if (other is CNameRecord comparable)
            {
                return Host.CompareTo(comparable.Host);
            }

            throw new ArgumentException("The specified comparator object is not of the correct type", "other");
        }

        /// <summary>
        /// Called by CNameRecordCollection when it is built with removeTrailingFullStops; it
        /// replaces Host with the result of the string extension.
        /// </summary>
        internal void RemoveTrailingFullStop()
        {
            Host = Host.RemoveTrailingFullStop();
        }

        /// <summary>
        /// Gets the host within this CNAME record.
        /// </summary>
        public string Host { get; private set; }

        protected override string RootElementName
        {
            get
            {
                return XML_ELEMENT_NAME_ROOT;
            }
        }
    }
}
