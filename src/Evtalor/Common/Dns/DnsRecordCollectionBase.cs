using DnsClient.Protocol;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace Evtalor.Common.Dns
{
    /// <summary>
    ///   Encapsulates a collection of <see cref="DnsRecordBase"/> entries.
    /// </summary>
    ///
    /// <typeparam name="TRecordType">
    ///   The derived class type for the collection.
    /// </typeparam>
    public abstract class DnsRecordCollectionBase<TRecordType> : IEnumerable<TRecordType>
        where TRecordType : DnsRecordBase
    {
        // The internal list of records this collection refers to
        private readonly List<TRecordType> _records = null;


        protected DnsRecordCollectionBase()
        {
            _records = new List<TRecordType>();
        }

        protected DnsRecordCollectionBase(IEnumerable<DnsResourceRecord> records, bool sort)
            : this()
        {
            foreach (var record in records)
            {
                var baseRecord = DnsRecordBase.Convert(record);

                // See if we need to add it
                if (baseRecord is TRecordType typedRecord)
                {
                    Add(typedRecord);
                }
            }

            if (sort)
            {
                Sort();
            }
        }

        protected DnsRecordCollectionBase(XmlReader reader)
            : this()
        {
            Guard.NotNull(nameof(reader), reader);

            // Is this a single line element (i.e. <DnsRecords />)?
            if (reader.IsEmptyElement)
            {
                // Done
                reader.Skip();
            }
            else
            {
                // Read next element
                bool readSuccess = reader.Read();
                int collectionOuterDepth = reader.Depth;

                // Now we're looking for records
                while (readSuccess && reader.Depth >= collectionOuterDepth)
                {
                    // We're looking for start elements
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        if (reader.Name == CollectionRootElementName)
                        {
                            // Also *consume* this element
                        }
                        else if (reader.Name == RecordRootElementName)
                        {
                            var record = DnsRecordBase.Deserialise<TRecordType>(reader);
                            if (record is not null)
                            {
                                _records.Add(record);
                            }
                        }
                        else
                        {
                            reader.Skip();

                            // Skip has already moved to the next node - examine it before reading on
                            readSuccess = !reader.EOF;
                            continue;
                        }
                    }

                    // Fetched condition:  Previous element handling will have left the 
                    // *end node* at this point - so we're intentionally looking for a future
                    // end element - not a next start element (e.g. IPAddress).
                    readSuccess = reader.Read();
                }
            }
        }


        //
        // Protected/internal members
        //

        internal void Add(TRecordType record)
        {
            _records.Add(record);
        }

        internal void Clear()
        {
            _records.Clear();
        }

        public void Sort()
        {
            _records.Sort();
        }

        public void ForEach(Action<TRecordType> action)
        {
            foreach (var record in _records)
            {
                action.Invoke(record);
            }
        }

        public void Serialise(XmlWriter writer)
        {
            Serialise(writer, CollectionRootElementName);
        }

        public void Serialise(XmlWriter writer, string elementName)
        {
            Guard.NotNull(nameof(writer), writer);

            // Root element
            writer.WriteStartElement(elementName);
            
            foreach(var record in this)
            {
                record.Serialise(writer);
            }

            // End root
            writer.WriteEndElement();
        }


        //
        // Properties
        //

        public int Count => _records.Count;

        public bool IsEmpty => _records.Count == 0;

        public TRecordType First => IsEmpty ? default(TRecordType) : _records[0];


        //
        // Implement IEnumerable
        //

        IEnumerator<TRecordType> IEnumerable<TRecordType>.GetEnumerator()
        {
            return _records.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _records.GetEnumerator();
        }


        //
        // Abstract interface
        //

        protected abstract string CollectionRootElementName { get; }

        protected abstract string RecordRootElementName { get; }
    }
}
