using System.Collections.Generic;
using global::DnsClient.Protocol;


namespace Evtalor.Common.Dns
{
    /// <summary>
    /// Represents a collection of <see cref="CNameRecord"/> instances, ordered immutably.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("CNameRecordCollection: {Count}")]
    public class CNameRecordCollection : DnsRecordCollectionBase<CNameRecord>
    {
        internal new const string XML_ELEMENT_NAME_ROOT = "CanonicalNameRecords";

        internal CNameRecordCollection()
        {}

        internal CNameRecordCollection(IReadOnlyList<DnsResourceRecord> records, bool sort, bool removeTrailingFullStops) : base(records, sort)
        {
            if (removeTrailingFullStops)
                ForEach(c => c.RemoveTrailingFullStop());
        }

        private CNameRecordCollection(System.Xml.XmlReader reader) : base(reader)
        {}

        /// <summary>
        /// Deserialises a CNAME record collection from an XML reader.
        /// </summary>
        /// <param name="reader">The <see cref="System.Xml.XmlReader"/> from which the typed object should
        /// be populated.</param>
        /// <returns>A <see cref="CNameRecordCollection"/> typed object that is sorted immutably.</returns>
        public static CNameRecordCollection Deserialise(System.Xml.XmlReader reader)
        {
            return new CNameRecordCollection(reader);
        }

        protected override string CollectionRootElementName
        {
            get { return XML_ELEMENT_NAME_ROOT; }
        }

        protected override string RecordRootElementName
        {
            get { return CNameRecord.XML_ELEMENT_NAME_ROOT; }
        }
    }
}
