using DnsClient.Protocol;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;

namespace Evtalor.Common.Dns
{
    /// <summary>
    ///   A strongly-typed collection of <see cref="MxRecord"/> objects.
    /// </summary>
    ///
    [DebuggerDisplay("MxRecordCollection: {Count}")]
    public class MxRecordCollection : DnsRecordCollectionBase<MxRecord>
    {
        //
        // Constant members
        //

        internal const string XML_ELEMENT_NAME_ROOT = "MailExchangerRecords";

        //
        // Class constructors.
        //

        internal MxRecordCollection()
            : base()
        { }

        internal MxRecordCollection(IReadOnlyList<DnsResourceRecord> records, bool sort, bool removeTrailingFullStops)
            : base(records, sort)
        {
            // The records have trailing full stops (FQHN) so remove if requested
            if (removeTrailingFullStops)
            {
                ForEach(c => c.RemoveTrailingFullStop());
            }
        }

        MxRecordCollection(XmlReader reader)
            : base(reader)
        { }

        public static MxRecordCollection Deserialise(XmlReader reader)
        {
            return new MxRecordCollection(reader);
        }

        /// <summary>
        ///   Build a <see cref="MxRecordCollection"/> for test purposes.
        /// </summary>
        /// 
        /// <param name="exchange">
        ///   The exchange host name.
        /// </param>
        ///
        [Obsolete("Not for use in production code; only use for test/documentation purposes")]
        public static MxRecordCollection BuildTest(string exchange)
        {
            var buildCollection = new MxRecordCollection();

            var newRecord = new MxRecord(exchange, 10, 3600);
            buildCollection.Add(newRecord);

            return buildCollection;
        }


        //
        // Abstract implementation
        //

        protected override string CollectionRootElementName => XML_ELEMENT_NAME_ROOT;

        protected override string RecordRootElementName => MxRecord.XML_ELEMENT_NAME_ROOT;
    }
}
