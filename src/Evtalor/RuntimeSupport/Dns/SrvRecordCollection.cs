/*
 * A DNS SRV record collection whose XML form uses a ServiceRecords root with one ServiceRecord
 * element per record. Building it from DNS results or from XML is delegated to the base class.
 */
using DnsClient.Protocol;
using System.Collections.Generic;
using System.Xml;

namespace Evtalor.RuntimeSupport.Dns
{
    using Evtalor.Common.Dns;

    public class SrvRecordCollection : DnsRecordCollectionBase<SrvRecord>
    {
        internal const string XML_ELEMENT_NAME_ROOT = "ServiceRecords";

        internal SrvRecordCollection()
        {
        }

        /// <summary>
        /// The sort flag is passed straight to the base constructor.
        /// </summary>
        internal SrvRecordCollection(IReadOnlyList<DnsResourceRecord> records, bool sort)
            : base(records, sort)
        {
        }

        /// <summary>
        /// Private, so Deserialise is the only public way to build from XML.
        /// </summary>
        SrvRecordCollection(XmlReader reader)
            : base(reader)
        {
        }

        public static SrvRecordCollection Deserialise(XmlReader reader)
        {
            return new SrvRecordCollection(reader);
        }

        protected override string CollectionRootElementName
        {
            get { return XML_ELEMENT_NAME_ROOT; }
        }

        protected override string RecordRootElementName
        {
            get { return "ServiceRecord"; }
        }
    }
}
