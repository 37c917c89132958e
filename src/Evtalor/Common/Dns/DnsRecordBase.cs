using DnsClient.Protocol;
using System;
using System.Xml;

namespace Evtalor.Common.Dns
{
    /// <summary>
    ///   A simple representation of an Dns response record.
    /// </summary>
    ///
    /// <see cref="CNameRecord"/>
    /// <see cref="MxRecord"/>
    /// <see cref="SrvRecord"/>
    /// <see cref="TxtRecord"/>
    ///
    public abstract class DnsRecordBase : IComparable<DnsRecordBase>
    {
        //
        // Constant members
        //

        private const string XML_ELEMENT_NAME_TIME_TO_LIVE = "TTL";


        //
        // Instance members
        //

        /// <summary>
        ///   Gets the <b>TTL</b> value.
        /// </summary>
        ///
        public uint TTL { get; private set; }


        //
        // Class constructors.
        //
 
        protected DnsRecordBase()
        {
            // Default TTL is 1 hour
            TTL = 3600;
        }

        protected DnsRecordBase(uint ttl)
            : this()
        {
            if (ttl != 0)
            {
                TTL = ttl;
            }
        }

        protected DnsRecordBase(DnsResourceRecord record)
            : this()
        {
            if (record.TimeToLive > 0)
            {
                TTL = System.Convert.ToUInt32(record.TimeToLive);
            }
        }


        //
        // Public/internal methods
        //

        internal void Serialise(XmlWriter writer)
        {
            Guard.NotNull(nameof(writer), writer);

            writer.WriteStartElement(RootElementName);

            SerialiseProperties(writer);

            // The TTL
            writer.WriteElementString(XML_ELEMENT_NAME_TIME_TO_LIVE, XmlConvert.ToString(TTL));

            // End record
            writer.WriteEndElement();
        }

        internal static TRecordType Deserialise<TRecordType>(XmlReader reader)
            where TRecordType : DnsRecordBase
        {
            Guard.NotNull(nameof(reader), reader);

            TRecordType result = Build<TRecordType>();
            if (result is null)
            {
                throw new ArgumentException("Failed to create an instance of the specified record type");
            }

            bool readSuccess = reader.Read();
            int elementOuterDepth = reader.Depth;


            // It's been decided that this routine will *NOT* support the Read closure guidelines for reading from
            // an XmlReader - from the docs:
            //
            //     The conventions are as follows: a depth property, a content node and the XmlReader method Skip.
            //     At the start of the method, the reader is positioned at the node that contains the content.
            //     Upon return, the reader should be positioned on node after the content.
            //     For example, the XmlReader is on the start tag for an element node.
            //     If an element cannot contain a value, such as DocumentType, or if an element is empty, an empty
            //     string value is returned from the element and the reader stays on the element node.
            //     When the element node has a value, the reader should be positioned on the end tag,
            //     so a call to Read advances it to the next node. 
            //
            // This approach simply results in every derived member having to be fairly careful about what to consume,
            // and forces each class to be richly defined to understand its completion. Seems inappropriate for this
            // solution.


            while (readSuccess && reader.Depth >= elementOuterDepth)
            {
                bool elementHandled = false;

                // We're looking for start elements
                if (reader.NodeType == XmlNodeType.Element)
                {
                    // Get the result instance or derived to try to populate a property - given the classes can be used
                    // in a collection, there *will* be a change that a matching element is not present, so it should
                    // not throw an exception in this scenario.
                    elementHandled = result.PopulateProperty(reader);
                }

                if (!elementHandled)
                {
                    readSuccess = reader.Read();
                }
            }

            return result;
        }

        private static TRecordType Build<TRecordType>()
            where TRecordType : DnsRecordBase
        {
            Type type = typeof(TRecordType);

            DnsRecordBase result = null;

            if (type == typeof(CNameRecord))
            {
                result = new CNameRecord();
            }
            if (type == typeof(MxRecord))
            {
                result = new MxRecord();
            }
            if (type == typeof(SrvRecord))
            {
                result = new SrvRecord();
            }
            if (type == typeof(TxtRecord))
            {
                result = new TxtRecord();
            }

            // Note we're now casting-to-object prior to casting to requested type.
            // This is effectively a bypass for type validation - likely evident to
            // the design of the generic method signatures (... where TRecordType : class).
            return (TRecordType)(object)result;
        }

        internal static DnsRecordBase Convert(DnsResourceRecord basis)
        {
            DnsRecordBase result = null;

            var crBasis = basis as global::DnsClient.Protocol.CNameRecord;
            if (crBasis is not null)
            {
                result = new CNameRecord(crBasis);
            }
            else
            {
                var mrBasis = basis as global::DnsClient.Protocol.MxRecord;

                if (mrBasis is not null)
                {
                    result = new MxRecord(mrBasis);
                }
                else
                {
                    var srBasis = basis as global::DnsClient.Protocol.SrvRecord;
                    if (srBasis is not null)
                    {
                        result = new SrvRecord(srBasis);
                    }
                    else
                    {
                        var trBasis = basis as global::DnsClient.Protocol.TxtRecord;
                        if (trBasis is not null)
                        {
                            result = new TxtRecord(trBasis);
                        }
                    }
                }
            }

            return result;
        }

        protected virtual bool PopulateProperty(XmlReader reader)
        {
            bool handled = true;

            switch (reader.Name)
            {
                case XML_ELEMENT_NAME_TIME_TO_LIVE:
                    string elementTimeToLive = reader.ReadElementContentAsString();
                    TTL = XmlConvert.ToUInt32(elementTimeToLive);
                    break;

                default:
                    handled = false;
                    break;
            }

            return handled;
        }

        // Requires IComparable<DnsRecordBase>
        public abstract int CompareTo(DnsRecordBase other);


        //
        // Abstract members
        //

        protected abstract void SerialiseProperties(XmlWriter writer);

        protected abstract string RootElementName { get; }
    }
}
