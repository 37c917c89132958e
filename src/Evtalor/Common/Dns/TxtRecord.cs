/*
 * Represents one DNS TXT answer as a single Text string plus TTL. The record's character strings
 * are joined into that one string, it is serialised as "TextRecord" with a "Text" child, and it is
 * ordered by text alone.
 */
using DnsClient.Protocol;
using System;
using System.Diagnostics;
using System.Text;
using System.Xml;

namespace Evtalor.Common.Dns
{
    /// <summary>
    ///   A simple representation of a Dns TXT response record.
    /// </summary>
    ///
    /// <see cref="TxtRecordCollection"/>
    ///
    [DebuggerDisplay("TxtRecord: {" + nameof(Text) + "} ({" + nameof(TTL) + "})")]
    public class TxtRecord : DnsRecordBase
    {
        //
        // Constant members
        //

        internal const string XML_ELEMENT_NAME_ROOT = "TextRecord";

        private const string XML_ELEMENT_NAME_TEXT = "Text";


        //
        // Instance members
        //

        /// <summary>
        ///   Gets the <b>Text</b> value.
        /// </summary>
        ///
        public string Text { get; private set; }


        //
        // Class constructors.
        //

        internal TxtRecord()
        {
            Text = null;
        }

        internal TxtRecord(string text, uint ttl)
            : base(ttl)
        {
            Text = text;
        }

        internal TxtRecord(global::DnsClient.Protocol.TxtRecord record)
            : base(record)
        {
            // Flatten the Text strings in the result into a composite string
            var sb = new StringBuilder();
            // The parts are joined with no separator: "v=spf1 " and "-all" become "v=spf1 -all",
            // so any spacing has to be inside the parts.
            foreach(var text in record.Text)
            {
                sb.Append(text);
            }

            Text = sb.ToString();
        }


        //
        // Protected/internal methods
        //

        protected override void SerialiseProperties(XmlWriter writer)
        {
            writer.WriteElementString(XML_ELEMENT_NAME_TEXT, Text);
        }

        protected override bool PopulateProperty(XmlReader reader)
        {
            bool handled = true;

            switch (reader.Name)
            {
                case XML_ELEMENT_NAME_TEXT:
                    // ReadElementContentAsString moves past the element, which is why returning
                    // true stops the base loop from reading again.
                    Text = reader.ReadElementContentAsString();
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
            // Text must not be null on this instance, since CompareTo is called on it.
            if (other is TxtRecord o)
            {
                // Only text comparison
                return Text.CompareTo(o.Text);
            }

            // Not a shared type
            throw new ArgumentException("The specified comparator object is not of the correct type", nameof(other));
        }

        internal void RemoveTrailingFullStop()
        {
            // This strips a trailing '.' from free text too, so a TXT value ending in a sentence's
            // full stop loses it.
            Text = Text.RemoveTrailingFullStop();
        }

        protected override string RootElementName => XML_ELEMENT_NAME_ROOT;
    }
}
