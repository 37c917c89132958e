/*
 * Holds a list of TxtRecord entries. It is built from a DNS answer list, where the base class
 * keeps only the TXT answers, optionally sorts them and then optionally strips a trailing full
 * stop from each text, or from XML rooted at "TextRecords".
 */
using DnsClient.Protocol;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;

namespace Evtalor.Common.Dns
{
    /// <summary>
    ///   A strongly-typed collection of <see cref="TxtRecord"/> objects.
    /// </summary>
    ///
    [DebuggerDisplay("TxtRecordCollection: {Count}")]
    public class TxtRecordCollection : DnsRecordCollectionBase<TxtRecord>
    {
        //
        // Constant members
        //

        internal const string XML_ELEMENT_NAME_ROOT = "TextRecords";


        //
        // Class constructors.
        //

        internal TxtRecordCollection()
            : base()
        { }

        /// <summary>
        /// Sorting runs in the base constructor before this body, so any sort sees the texts before
        /// their full stops are removed.
        /// </summary>
        internal TxtRecordCollection(IReadOnlyList<DnsResourceRecord> records, bool sort, bool removeTrailingFullStops)
            : base(records, sort)
        {
            // The records have trailing full stops (FQHN) so remove if requested
            if (removeTrailingFullStops)
            {
                // Each record changes its own Text in place.
                ForEach(c => c.RemoveTrailingFullStop());
            }
        }

        /// <summary>
        /// This constructor is private, so Deserialise is the only way to build a collection from
        /// XML.
        /// </summary>
        TxtRecordCollection(XmlReader reader)
            : base(reader)
        { }

        public static TxtRecordCollection Deserialise(XmlReader reader)
        {
            return new TxtRecordCollection(reader);
        }


        //
        // Abstract implementation
        //

        protected override string CollectionRootElementName => XML_ELEMENT_NAME_ROOT;

        /// <summary>
        /// While reading XML, the base class deserialises only "TextRecord" elements and skips any
        /// other element.
        /// </summary>
        protected override string RecordRootElementName => TxtRecord.XML_ELEMENT_NAME_ROOT;
    }
}
