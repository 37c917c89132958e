using DnsClient.Protocol;
using System;
using System.Diagnostics;
using System.Xml;

namespace Evtalor.Common.Dns
{
    /// <summary>
    ///   A simple representation of a Dns MX response record.
    /// </summary>
    ///
    /// <see cref="MxRecordCollection"/>
    ///
    [DebuggerDisplay("MxRecord: {" + nameof(Exchange) + "} ({" + nameof(Preference) + "}, {" + nameof(TTL) + "})")]
    public class MxRecord : DnsRecordBase
    {
        //
        // Constant members
        //

        internal const string XML_ELEMENT_NAME_ROOT = "MailExchangerRecord";

        private const string XML_ELEMENT_NAME_EXCHANGE = "Exchange";
        private const string XML_ELEMENT_NAME_PREFERENCE = "Preference";


        //
        // Instance members
        //

        /// <summary>
        ///   Gets the <b>Mail Exchanger</b> value.
        /// </summary>
        ///
        public string Exchange { get; private set; }

        /// <summary>
        ///   Gets the <b>Preference</b> value.
        /// </summary>
        ///
        public ushort Preference { get; private set; }

        //
        // Class constructors.
        //

        internal MxRecord()
        {
            Exchange = null;
            Preference = default;
        }

        internal MxRecord(string exchange, ushort preference, uint ttl)
            : base(ttl)
        {
            Exchange = exchange;
            Preference = preference;
        }

        internal MxRecord(global::DnsClient.Protocol.MxRecord record)
            : base(record)
        {
            Exchange = record.Exchange;
            Preference = record.Preference;
        }


        //
        // Protected/internal methods
        //

        protected override void SerialiseProperties(XmlWriter writer)
        {
            writer.WriteElementString(XML_ELEMENT_NAME_EXCHANGE, Exchange);
            writer.WriteElementString(XML_ELEMENT_NAME_PREFERENCE, XmlConvert.ToString(Preference));
        }

        protected override bool PopulateProperty(XmlReader reader)
        {
            bool handled = true;

            switch (reader.Name)
            {
                case XML_ELEMENT_NAME_EXCHANGE:
                    Exchange = reader.ReadElementContentAsString();
                    break;

                case XML_ELEMENT_NAME_PREFERENCE:
                    string elementPreference = reader.ReadElementContentAsString();
                    Preference = XmlConvert.ToUInt16(elementPreference);
                    break;

                default:
                    handled = base.PopulateProperty(reader);
                    break;
            }

            return handled;
        }


        // Requires IComparable<DnsRecordBase>
        public override int CompareTo(DnsRecordBase other)
        {
            if (other is MxRecord o)
            {
                // The first comparison should always be the preference, which is a priority indicator. A lower
                // number indicates a higher priority
                if (Preference == o.Preference)
                {
                    // The preferences are identical, so compare the exchanges
                    return Exchange.CompareTo(o.Exchange);
                }

                return Preference.CompareTo(o.Preference);
            }

            // Not a shared type
            throw new ArgumentException("The specified comparator object is not of the correct type", nameof(other));
        }

        internal void RemoveTrailingFullStop()
        {
            Exchange = Exchange.RemoveTrailingFullStop();
        }

        protected override string RootElementName => XML_ELEMENT_NAME_ROOT;
    }
}
