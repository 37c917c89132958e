/*
 * Buffers one row at a time and writes it as comma-separated text to a StreamWriter. Columns are
 * registered through AddField, which also puts each header text into the current row, so the first
 * StartRecord, SetFieldValue or Dispose writes the header line. Values are then set by key or by
 * field object through the SetFieldValue overloads, which convert typed values to strings and open
 * a record if none is open. FinishRecord, the next StartRecord or Dispose writes the buffered row
 * and clears it, and WriteValue quotes each cell when needed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Evtalor.ThirdParty.ClassLibraries.Csv
{
    /// <summary>
    /// Disposable because it may own a file; Dispose must run to write the last row and release the
    /// file.
    /// </summary>
    public sealed class CsvWriter : IDisposable
    {
        /// <summary>
        /// Set only by the file-name constructor; when it is set, this writer owns the output and
        /// closes it in Dispose.
        /// </summary>
        private FileStream _fileStream;
        private StreamWriter _stream;
        /// <summary>
        /// Columns by key; the enumeration order of this one dictionary fixes the column order of
        /// every line, header included, because WriteCurrentRecord walks it each time.
        /// </summary>
        private readonly Dictionary<string, CsvField> _fields = new Dictionary<string, CsvField>();
        /// <summary>
        /// Values of the row being built, keyed by field instance; CsvField does not override
        /// equality, so lookups match only the exact object that was added, and a field absent here
        /// is written as an empty cell.
        /// </summary>
        private readonly Dictionary<CsvField, string> _currentRecord = new Dictionary<CsvField, string>();
        private bool _headerWritten;
        /// <summary>
        /// True while a record is open, from StartRecord until the write that ends it.
        /// </summary>
        private bool _startRecordCalled;
        private char[] _quotedCharacters;

        private CsvWriter()
        {
            QuoteAll = false; //Default this to off but can change after construction
            // A value containing any of these characters is wrapped in quotes so the quote, comma
            // or line break is not read as row or column structure.
            _quotedCharacters = new[] { '"', ',', '\r', '\n' };
        }

        /// <summary>
        /// Construct a new CSV Writer
        /// </summary>
        /// <param name="fileName">The filename to write the data to</param>
        public CsvWriter(string fileName) : this()
        {
            // FileMode.Create truncates an existing file, and FileShare.None keeps other handles
            // from opening it until Dispose closes the stream; Encoding.UTF8 makes the
            // StreamWriter emit a byte order mark first.
            _fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None);
            _stream = new StreamWriter(_fileStream, Encoding.UTF8);
        }

        /// <summary>
        /// Construct a new CSV Writer
        /// </summary>
        /// <param name="stream">The StreamWriter to write the data to</param>
        public CsvWriter(StreamWriter stream) : this()
        {
            // The caller keeps ownership: _fileStream stays null, so Dispose writes any pending
            // row but leaves flushing and closing this writer to the caller.
            _stream = stream;            
        }

        /// <summary>
        /// Cleans up this object during finalisation if Dispose/Close hasn't been called
        /// </summary>
        ~CsvWriter()
        {
            // With false, Dispose only marks the object disposed; nothing is written from the
            // finalizer.
            Dispose(false);
        }

        /// <summary>
        /// Add a field to the current CSV object
        /// </summary>
        /// <param name="field">Field to add to the end of the row</param>
        public void AddField(CsvField field)
        {
            // Keys must be unique; a second field with the same key throws even if it is a
            // different object.
            if (_fields.ContainsKey(field.Key))
            {
                throw new ArgumentException("A field with the specified key has already been added to this writer");
            }
            _fields[field.Key] = field;
            // Seeds the current row with the header text, so the first write of that row produces
            // the header line.
            _currentRecord[field] = field.Header;
        }


        /// <summary>
        /// Add a field to the current CSV object
        /// </summary>
        /// <param name="key">Key 'name' for the field - this is used for assigning values</param>
        /// <param name="header">The name of the field that appears in the header row</param>
        /// <param name="dataType">Data type of this field - defaults to an object if not
        /// specifed</param>
        /// <returns>The newly created field</returns>
        public CsvField AddField(string key, string header, Type dataType = null)
        {
            CsvField fieldToReturn = new CsvField(key, header, dataType);
            AddField(fieldToReturn);
            return fieldToReturn;
        }

        /// <summary>
        /// Returns the field that corresponds with the specified key
        /// </summary>
        /// <returns>csv object that corresponds with specified key</returns>
        public CsvField FieldFromKey(string key)
        {
            // Returns null for an unknown key rather than throwing; a null key makes the
            // dictionary throw ArgumentNullException.
            return _fields.ContainsKey(key) ? _fields[key] : null;
        }

        /// <summary>
        /// Start the first/next record for the file. On writing the first record, the
        /// header is also written to the file. This method must be called before any
        /// fields can be assigned in order for fixed length records to be created.
        /// <br/>
        /// If FinishRecord has been called immediately prior to this call, then the
        /// second FinishRecord call will be ignored. If this method is called
        /// more than once without calling Finish Record, then the current item
        /// is written to the output file.
        /// </summary>
        public void StartRecord()
        {
            // Three cases: before any output, the buffered row holds the header texts from
            // AddField and is written as the header; with a record already open, that record is
            // written first; otherwise the buffer is cleared so leftovers do not enter the new
            // row. For example, StartRecord, setting a value, then StartRecord again writes the
            // header on the first call and that row on the second.
            if (!_headerWritten)
            {
                WriteCurrentRecord();
                _headerWritten = true;
            }
            else if (_startRecordCalled)
            {
                FinishRecord();
            }
            else
            {
                _currentRecord.Clear();
            }
            _startRecordCalled = true;
        }

        /// <summary>
        /// Writes the current record to the file.
        /// </summary>
        public void FinishRecord()
        {
            // With no open record nothing is written, so a repeated FinishRecord does not produce
            // a blank line.
            if (_startRecordCalled)
            {
                WriteCurrentRecord();
                _startRecordCalled = false;
            }
        }

        /// <summary>
        /// Assigns the specified value to the field indicated in the key.
        /// </summary>
        /// <param name="key">The key identifier for the field</param>
        public object this[string key]
        {
            set
            {
                // The value is typed object, so this resolves to the object overload and the
                // field's type check and conversion apply.
                SetFieldValue(key, value);
            }
        }

        /// <summary>
        /// Sets the value of the defined field to the indicated value for
        /// the next row to be written to disk.
        /// </summary>
        /// <param name="field">The field that is being assigned its value</param>
        /// <param name="value">The new value for the field</param>
        public void SetFieldValue(CsvField field, string value)
        {
            // Check that the field object actually belongs to this CSV
            if (!_fields.ContainsValue(field))
            {
                throw new ArgumentException("The supplied field is not recognised in this writer");
            }
            // Setting a value with no open record opens one, which on the very first call also
            // writes the header line before this value is stored.
            if (!_startRecordCalled)
            {
                StartRecord();
            }
            // Setting the same field twice before the row is written keeps only the last value.
            _currentRecord[field] = value;
        }

        /// <summary>
        /// Sets the value of the defined field to the indicated value for
        /// the next row to be written to disk.
        /// </summary>
        /// <param name="key">The key identifier for the field</param>
        /// <param name="value">The new value for the field</param>
        public void SetFieldValue(string key, string value)
        {
            CsvField field;
            if (_fields.TryGetValue(key, out field))
            {
                // This string overload skips the type check, so a string is stored even in a field
                // typed as int.
                SetFieldValue(field, value);
                return;
            }

            throw new ArgumentException("The supplied field key is not recognised in this writer");
        }

        /// <summary>
        /// Sets the value of the defined field to the indicated value for
        /// the next row to be written to disk.
        /// </summary>
        /// <param name="field">The field that is being assigned its value</param>
        /// <param name="value">The new value for the field</param>
        public void SetFieldValue(CsvField field, object value)
        {
            // Make sure the value and the fields are of the
            // right data type.
            string convertedValue = null;
            // A null value skips the type check and is stored as null, which WriteValue later
            // writes as an empty cell.
            if (value != null)
            {
                // Runtime types are compared exactly, so an int in a long field, or a derived type
                // in a base-type field, throws ApplicationException; only fields typed object
                // accept anything.
                if (field.DataType != typeof(object) && value.GetType() != field.DataType)
                {
                    throw new ApplicationException("The type of the supplied value does not match the type of the field");
                }

                // In this format the slashes become the current culture's date separator and HH
                // gives a 24-hour clock, with a four-digit year and two-digit month, day, hour,
                // minute and second.
                if (field.DataType == typeof(DateTime))
                {
                    // Output a native date format
                    convertedValue = $"{value:yyyy/MM/dd HH:mm:ss}";
                }
                else
                {
                    // Just output the normal conversion - format issues will
                    // then be the reponsibility of the user
                    convertedValue = value.ToString();
                }
            }

            // convertedValue is a string, so this resolves to the string overload, which checks
            // the field belongs here and opens a record if needed.
            SetFieldValue(field, convertedValue);
        }

        /// <summary>
        /// Sets the value of the defined field to the indicated value for
        /// the next row to be written to disk.
        /// </summary>
        /// <param name="key">The key identifier for the field</param>
        /// <param name="value">The new value for the field</param>
        public void SetFieldValue(string key, object value)
        {
            CsvField field;
            if (_fields.TryGetValue(key, out field))
            {
                SetFieldValue(field, value);
                return;
            }

            // An unknown key throws rather than adding a new column.
            throw new ArgumentException("The supplied field key is not recognised in this writer");
        }

        private void WriteCurrentRecord()
        {
            // Tracks the first column so a comma goes before every cell but the first; with fields
            // A, B and C and only B set to x, the line is ,x, followed by a line break.
            bool isFirstField = true;
            if (_stream == null)
            {
                _currentRecord.Clear();
                return;
            }
            foreach (KeyValuePair<string, CsvField> kvp in _fields)
            {
                CsvField field = kvp.Value;
                // Split up the record by using commas as the separator,
                // we do not want to split on the last field
                if (isFirstField)
                {
                    isFirstField = false;
                }
                else
                {
                    _stream.Write(",");
                }

                // Fields with no buffered value still get their separator, so each line has one
                // cell per registered field.
                if (_currentRecord.ContainsKey(field))
                {
                    string valueToWrite = _currentRecord[field];
                    WriteValue(valueToWrite);
                }
            }
            // The line ends with the writer's NewLine, and the buffer is then emptied so values
            // never carry into the next row.
            _stream.WriteLine();

            // Ready for the next set of data
            _currentRecord.Clear();
        }

        private void WriteValue(string value)
        {
            // Null and empty values both write nothing, so the two cannot be told apart in the
            // output.
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            // Quoting follows QuoteAll or, failing that, whether the value has a quote, comma, CR
            // or LF; inside quotes each quote is doubled, so He said "hi" becomes "He said ""hi"""
            // and a,b becomes "a,b".
            if (QuoteAll || value.IndexOfAny(_quotedCharacters) != -1)
            {
                // Replace any "s with ""s
                _stream.Write("\"");
                _stream.Write(value.Replace("\"", "\"\""));
                _stream.Write("\"");
            }
            else
            {
                _stream.Write(value);
            }
        }

        /// <summary>
        /// Convenience method for chaining configuration calls when fluently setting up the CSV writer  
        /// </summary>
        /// <param name="quoteAll">True to quote all values</param>
        /// <returns>The CSV object</returns>
        public CsvWriter WithQuoteAll(bool quoteAll)
        {
            // Can be changed at any time and applies to values written after the change, including
            // the header if it has not been written yet.
            QuoteAll = quoteAll;
            return this;
        }

        /// <summary>
        /// true if this writer is wrapping all output with " symbols. If false, the output
        /// will only wrap a field if the data contains a ", a , a \r or a \n
        /// </summary>
        public bool QuoteAll { get; set; }

        /// <summary>
        /// true if StartRecord has been called on this CSV. If true, the values in the current
        /// object will be wrtten to disk on the next call to FinishRecord or StartRecord
        /// </summary>
        public bool StartRecordCalled => _startRecordCalled;

        /// <summary>
        /// All fields that are attached to this CSV
        /// </summary>
        public ICollection<CsvField> Fields => _fields.Values;

        /// <summary>
        /// Returns a CSV object where the data isn't written to the file unless explicitly called.
        /// This means that the object doesn't need to be closed.
        /// </summary>
        /// <returns>A non-file writing CSV object</returns>
        public static CsvWriter GetNonStreamedWriter()
        {
            // Uses the private constructor, so neither stream is set and Dispose writes and closes
            // nothing.
            var csv = new CsvWriter();
            // no state to clean if dispose not called - so no need for finalisation at all
            GC.SuppressFinalize(csv);
            return csv;
        }


        #region Disposable Pattern
        // https://docs.microsoft.com/en-us/dotnet/standard/garbage-collection/implementing-dispose

        /// <summary>
        /// true if Dispose has been called on this object
        /// </summary>
        public bool IsDisposed { get; private set; }

        /// <summary>
        /// Finish the output to disk if necessary and clean up any locks on the CSV file 
        /// </summary>
        public void Dispose()
        {
            // Later calls do nothing, because Dispose(bool) checks IsDisposed first.
            Dispose(true);
            // Supress finalization because we've already called Dispose...
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Clean up the field values and the stream (if appropriate)
        /// </summary>
        /// <param name="cleanDisposal">Dispose was explictly called if true,
        /// from finalisation if false.</param>
        private void Dispose(bool cleanDisposal)
        {
            if (!IsDisposed)
            {
                if (cleanDisposal)
                {
                    // Only clean up the file on a clean disposal - we don't want to write
                    // anything to disk in the finalizer.
                    // Dispose the last row if need be
                    if (_stream != null)
                    {
                        // A writer disposed before any record still writes its header line; with
                        // no fields that line is just a line break.
                        if (!_headerWritten)
                        {
                            WriteCurrentRecord();
                            _headerWritten = true;
                        }
                        else if (_startRecordCalled)
                        {
                            // An open record is written even without FinishRecord, while a
                            // finished one is not written again because _startRecordCalled is
                            // false.
                            WriteCurrentRecord();
                        }
                    }

                    if (_fileStream != null)
                    {
                        if (_stream != null)
                        {
                            // Closing the StreamWriter also flushes it and closes the FileStream
                            // beneath it, releasing the file.
                            _stream.Close();
                            _stream.Dispose();
                            _stream = null;
                        }
                        else
                        {
                            _fileStream.Close();
                            _fileStream.Dispose();
                        }

                        _fileStream = null;
                    }
                }

                // Set on both paths, so any further Dispose call returns at once.
                IsDisposed = true;
            }
        }
        #endregion
    }
}
