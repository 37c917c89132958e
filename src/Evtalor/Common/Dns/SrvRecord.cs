/*
 * Represents one DNS SRV answer as NameTarget, Priority, Weight and Port, plus the TTL inherited
 * from the base class. Records can be built three ways: from a DnsClient SRV record, from explicit
 * values, or empty and then filled in one element at a time by PopulateProperty during XML
 * deserialisation. SerialiseProperties writes the four child elements, and the base class adds TTL
 * and wraps them in the "ServiceRecord" element. CompareTo sorts by priority (lowest first), then
 * by weight (highest first), then by target.
 */
using DnsClient.Protocol;
using System;
using System.Diagnostics;
using System.Xml;

namespace Evtalor.Common.Dns
{
    /// <summary>
    ///   A simple representation of a Dns SRV response record.
    /// </summary>
    ///
    /// <see cref="SrvRecordCollection"/>
    ///
    [DebuggerDisplay("SrvRecord: {" + nameof(NameTarget) + "} ({" + nameof(Priority) + "}, {" + nameof(Weight) + "}, {" + nameof(TTL) + "})")]
    public class SrvRecord : DnsRecordBase
    {
        //
        // Constant members
        //

        internal const string XML_ELEMENT_NAME_ROOT = "ServiceRecord";

        /// <summary>
        /// These names must match in SerialiseProperties and PopulateProperty, or stored XML will
        /// no longer read back into the same values.
        /// </summary>
        private const string XML_ELEMENT_NAME_NAME_TARGET = "NameTarget";
        private const string XML_ELEMENT_NAME_PRIORITY = "Priority";
        private const string XML_ELEMENT_NAME_WEIGHT = "Weight";
        private const string XML_ELEMENT_NAME_PORT = "Port";


        //
        // Instance members
        //

        /// <summary>
        ///   Gets the <b>Name Target</b> value (i.e. the FQHN this record refers to).
        /// </summary>
        ///
        public string NameTarget { get; private set; }

        /// <summary>
        ///   Gets the <b>Priority</b> value.
        /// </summary>
        ///
        public ushort Priority { get; private set; }

        /// <summary>
        ///   Gets the <b>Weight</b> value.
        /// </summary>
        ///
        public ushort Weight { get; private set; }

        /// <summary>
        ///   Gets the <b>Port</b> value.
        /// </summary>
        ///
        public ushort Port { get; private set; }

        //
        // Class constructors.
        //

        internal SrvRecord()
        {
            // The base Build step uses this constructor during deserialisation, so every field
            // stays null or zero until its element is read; TTL starts at the base default of
            // 3600.
            NameTarget = null;
            Priority = default;
            Weight = default;
            Port = default;
        }

        /// <summary>
        /// A ttl of 0 keeps the base default of 3600.
        /// </summary>
        internal SrvRecord(string nameTarget, ushort priority, ushort weight, ushort port, uint ttl)
            : base(ttl)
        {
            NameTarget = nameTarget;
            Priority = priority;
            Weight = weight;
            Port = port;
        }

        internal SrvRecord(global::DnsClient.Protocol.SrvRecord record)
            : base(record)
        {
            // The library's Target can end in a full stop, such as "sip.example.com."; the
            // collection strips it only when asked.
            NameTarget = record.Target;
            Priority = record.Priority;
            Weight = record.Weight;
            Port = record.Port;
        }


        //
        // Protected/internal methods
        //

        protected override void SerialiseProperties(XmlWriter writer)
        {
            writer.WriteElementString(XML_ELEMENT_NAME_NAME_TARGET, NameTarget);
            // XmlConvert writes culture-invariant numbers, which match the XmlConvert.ToUInt16
            // parsing on read.
            writer.WriteElementString(XML_ELEMENT_NAME_PRIORITY, XmlConvert.ToString(Priority));
            writer.WriteElementString(XML_ELEMENT_NAME_WEIGHT, XmlConvert.ToString(Weight));
            writer.WriteElementString(XML_ELEMENT_NAME_PORT, XmlConvert.ToString(Port));
        }

        /// <summary>
        /// Returns true only after ReadElementContentAsString has consumed the element and moved
        /// the reader on, so the base loop does not call Read again. Any other name goes to the
        /// base class, which handles TTL or returns false.
        /// </summary>
        protected override bool PopulateProperty(XmlReader reader)
        {
            bool handled = true;

            switch (reader.Name)
            {
                case XML_ELEMENT_NAME_NAME_TARGET:
                    NameTarget = reader.ReadElementContentAsString();
                    break;

                case XML_ELEMENT_NAME_PRIORITY:
                    string elementPriority = reader.ReadElementContentAsString();
                    // XmlConvert.ToUInt16 throws on text that is not a number or is outside
                    // 0..65535, such as "70000".
                    Priority = XmlConvert.ToUInt16(elementPriority);
                    break;

                case XML_ELEMENT_NAME_WEIGHT:
                    string elementWeight = reader.ReadElementContentAsString();
                    Weight = XmlConvert.ToUInt16(elementWeight);
                    break;

                case XML_ELEMENT_NAME_PORT:
                    string elementPort = reader.ReadElementContentAsString();
                    Port = XmlConvert.ToUInt16(elementPort);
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
            if (other is SrvRecord o)
            {
                // Low number = high priority
                int compareTarget = NameTarget.CompareTo(o.NameTarget);
                // NameTarget must not be null on this instance, because the target comparison
                // above runs before priority or weight is checked.
                int comparePriority = Priority.CompareTo(o.Priority);
                // The operands are swapped so that a larger weight sorts first: with equal
                // priority 10, weight 20 comes before weight 5.
                int compareWeight = o.Weight.CompareTo(Weight);

                // Priority decides first: priority 5 sorts ahead of priority 10, whatever their
                // weights.
                if (comparePriority != 0)
                {
                    return comparePriority;
                }

                if (compareWeight != 0)
                {
                    return compareWeight;
                }

                return compareTarget;
            }

            // Not a shared type
            throw new ArgumentException("The specified comparator object is not of the correct type", nameof(other));
        }

        internal void RemoveTrailingFullStop()
        {
            // Strips the trailing full stop through the string extension, so "sip.example.com."
            // becomes "sip.example.com".
            NameTarget = NameTarget.RemoveTrailingFullStop();
        }

        /// <summary>
        /// The collection's RecordRootElementName also uses this name to find SRV records when
        /// reading XML.
        /// </summary>
        protected override string RootElementName => XML_ELEMENT_NAME_ROOT;
    }
}
