// Stand-in for LumenWorks.Framework.IO.Csv.CsvReader (LumenWorks CSV reader, not served as a package).
// Only the members part 016 calls: reads comma-separated records with "..." quoting ("" inside quotes
// is one quote; quoted fields may hold commas and line breaks), an optional header row, and
// SkipEmptyLines. A header missing from the file gives index -1 and a null field value, which the
// callers treat as an empty field.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace LumenWorks.Framework.IO.Csv
{
    public class CsvReader : IDisposable
    {
        private readonly TextReader _reader;
        private readonly bool _hasHeaders;
        private string[] _headers;
        private Dictionary<string, int> _headerIndexes;
        private string[] _fields = new string[0];
        private bool _initialised;
        private bool _eof;

        public CsvReader(TextReader reader, bool hasHeaders)
        {
            _reader = reader ?? throw new ArgumentNullException(nameof(reader));
            _hasHeaders = hasHeaders;
            CurrentRecordIndex = -1;
        }

        /// <summary>Lines holding nothing (not even a delimiter) are skipped when true.</summary>
        public bool SkipEmptyLines { get; set; } = true;

        /// <summary>Zero-based index of the current record, not counting the header row.</summary>
        public long CurrentRecordIndex { get; private set; }

        public int FieldCount
        {
            get { EnsureInitialised(); return _headers != null ? _headers.Length : _fields.Length; }
        }

        public string this[int field]
        {
            get
            {
                if (field < 0 || field >= FieldCount) throw new ArgumentOutOfRangeException(nameof(field));
                return field < _fields.Length ? _fields[field] : null;
            }
        }

        public string this[string field]
        {
            get
            {
                int index = GetFieldIndex(field);
                return index == -1 ? null : this[index];
            }
        }

        public int GetFieldIndex(string header)
        {
            EnsureInitialised();
            return header != null && _headerIndexes != null && _headerIndexes.TryGetValue(header, out int index) ? index : -1;
        }

        public bool ReadNextRecord()
        {
            EnsureInitialised();
            string[] record = ReadRecord();
            if (record == null) return false;
            _fields = record;
            CurrentRecordIndex++;
            return true;
        }

        public void Dispose()
        {
            _reader.Dispose();
        }

        private void EnsureInitialised()
        {
            if (_initialised) return;
            _initialised = true;
            if (_hasHeaders)
            {
                _headers = ReadRecord() ?? new string[0];
                _headerIndexes = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
                for (int i = 0; i < _headers.Length; i++)
                {
                    if (!_headerIndexes.ContainsKey(_headers[i])) _headerIndexes.Add(_headers[i], i);
                }
            }
        }

        // Reads one record; null at the end of the input.
        private string[] ReadRecord()
        {
            while (!_eof)
            {
                List<string> fields = new List<string>();
                StringBuilder field = new StringBuilder();
                bool inQuotes = false, any = false, quoted = false;
                int c;
                while (true)
                {
                    c = _reader.Read();
                    if (c == -1) { _eof = true; break; }
                    any = true;
                    char ch = (char)c;
                    if (inQuotes)
                    {
                        if (ch == '"')
                        {
                            if (_reader.Peek() == '"') { _reader.Read(); field.Append('"'); }
                            else inQuotes = false;
                        }
                        else field.Append(ch);
                    }
                    else if (ch == '"' && field.Length == 0 && !quoted) { inQuotes = true; quoted = true; }
                    else if (ch == ',') { fields.Add(Finish(field, quoted)); field.Clear(); quoted = false; }
                    else if (ch == '\r' || ch == '\n')
                    {
                        if (ch == '\r' && _reader.Peek() == '\n') _reader.Read();
                        break;
                    }
                    else field.Append(ch);
                }
                if (!any) return null;
                if (fields.Count == 0 && field.Length == 0 && !quoted)
                {
                    if (SkipEmptyLines) continue;
                    return new string[0];
                }
                fields.Add(Finish(field, quoted));
                return fields.ToArray();
            }
            return null;
        }

        private static string Finish(StringBuilder field, bool quoted)
        {
            // Unquoted values are trimmed of surrounding spaces; quoted values are kept as written.
            return quoted ? field.ToString() : field.ToString().Trim();
        }
    }
}
