/*
 * Holds a list of SrvRecord entries. It is built either from a DNS answer list, where the base
 * class keeps only the SRV answers, optionally sorts them and then optionally strips full stops,
 * or from XML rooted at "ServiceRecords".
 */
using DnsClient.Protocol;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;

namespace Evtalor.Common.Dns
{
    /// <summary>
    ///   A strongly-typed collection of <see cref="SrvRecord"/> objects.
    /// </summary>
    ///
    [DebuggerDisplay("SrvRecordCollection: {Count}")]
    public class SrvRecordCollection : DnsRecordCollectionBase<SrvRecord>
    {
        //
        // Constant members
        //

        internal const string XML_ELEMENT_NAME_ROOT = "ServiceRecords";


        //
        // Class constructors.
        //

        internal SrvRecordCollection()
            : base()
        { }

        /// <summary>
        /// The base constructor converts and sorts before this body runs, so any sort compares
        /// targets that still have their full stops.
        /// </summary>
        internal SrvRecordCollection(IReadOnlyList<DnsResourceRecord> records, bool sort, bool removeTrailingFullStops)
            : base(records, sort)
        {
            // The records have trailing full stops (FQHN) so remove if requested
            if (removeTrailingFullStops)
            {
                // Each record removes its own trailing full stop in place.
                ForEach(c => c.RemoveTrailingFullStop());
            }
        }

        /// <summary>
        /// This constructor is private, so Deserialise is the only way to build a collection from
        /// XML.
        /// </summary>
        SrvRecordCollection(XmlReader reader)
            : base(reader)
        { }

        public static SrvRecordCollection Deserialise(XmlReader reader)
        {
            return new SrvRecordCollection(reader);
        }


        //
        // Abstract implementation
        //

        protected override string CollectionRootElementName => XML_ELEMENT_NAME_ROOT;

        /// <summary>
        /// While reading XML, the base class deserialises only "ServiceRecord" elements and skips
        /// any other element.
        /// </summary>
        protected override string RecordRootElementName => SrvRecord.XML_ELEMENT_NAME_ROOT;
    }
}
