/*
 * Buffers one record at a time in a field-to-text map and writes it as a comma-separated line to a
 * StreamWriter. Field definitions double as the header: adding a field seeds the pending record
 * with its header text, and that record becomes the first line written. StartRecord,
 * SetFieldValue, FinishRecord and Dispose all flush the pending record through WriteCurrentRecord.
 * The mStartRecordCalled and mHeaderWritten flags track whether a line is still unwritten.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Evtalor.RuntimeSupport.Csv
{
	
	public sealed class CsvWriter: IDisposable
	{
		
		private FileStream mFileStream;
		private StreamWriter mStream;
		
		/// <summary>
		/// Keyed by field key. Its enumeration order sets the column order of every line.
		/// </summary>
		private Dictionary<string, CsvField> mFields;
		/// <summary>
		/// Keyed by the field object. A field with no entry gives an empty cell.
		/// </summary>
		private	Dictionary<CsvField, string> mCurrentRecord;
		private bool mHeaderWritten;
		private bool mStartRecordCalled;
		/// <summary>
		/// Any of these characters forces a value into quotes.
		/// </summary>
		private char[] mQuotedCharacters;
		
		private string mOneDoubleQuote = "\"";
		private string mTwoDoubleQuotes = "\"\"";
		
		private CsvWriter()
		{
			mFields = new Dictionary<string, CsvField>();
			mCurrentRecord = new Dictionary<CsvField, string>();
			QuoteAll = false;
			string quotedChars = "\",\r\n";
			mQuotedCharacters = quotedChars.ToCharArray();
		}
		
		public CsvWriter(string fileName): this()
		{
			// FileMode.Create truncates an existing file, and FileShare.None locks it until
			// disposal.
			mFileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None);
			mStream = new StreamWriter(mFileStream, System.Text.Encoding.UTF8);
		}
		
		public CsvWriter(StreamWriter stream): this()
		{
			// Null here means Dispose never closes the caller's stream.
			mFileStream = null;
			mStream = stream;
		}
		
		~CsvWriter()
		{
			// Only marks the writer disposed. Nothing is written from the finalizer.
			Dispose(false);
		}
		
		public void AddField(CsvField field)
		{
			if (mFields.ContainsKey(field.Key)) {
				throw new InvalidOperationException("A field with the specified key has already been added to this writer");
			}
			mFields.Add(field.Key, field);
			// Seeds the header line with this field's header.
			mCurrentRecord.Add(field, field.Header);
		}
		
		public CsvField AddField(string key, string header)
		{
			CsvField field = new CsvField(key, header);
			AddField(field);
			return field;
		}
		
		public CsvField AddField(string key, string header, Type dataType)
		{
			CsvField field = new CsvField(key, header, dataType);
			AddField(field);
			return field;
		}
		
		public CsvField FieldFromKey(string key)
		{
			if (mFields.ContainsKey(key)) {
				return mFields[key];
			} else {
				return null;
			}
		}
		
		/// <summary>
		/// The first call writes the header line. A later call while a record is open flushes that
		/// record first, so records can be chained without calling FinishRecord.
		/// </summary>
		public void StartRecord()
		{
			if (! mHeaderWritten) {
				WriteCurrentRecord();
				mHeaderWritten = true;
			} else if (mStartRecordCalled) {
				FinishRecord();
			} else {
				mCurrentRecord.Clear();
			}
			mStartRecordCalled = true;
		}
		
		/// <summary>
		/// Does nothing unless a record is open, so repeated calls don't write blank lines.
		/// </summary>
		public void FinishRecord()
		{
			if (mStartRecordCalled) {
				WriteCurrentRecord();
				mStartRecordCalled = false;
			}
		}
		
		public void SetFieldValue(CsvField field, string value)
		{
			// Matches by reference, so a separately built field with the same key is rejected.
			if (! mFields.ContainsValue(field)) {
				throw new InvalidOperationException("The supplied field is not recognised in this writer");
			}
			// Setting a value opens a record implicitly, which writes the header on first use.
			if (! mStartRecordCalled) {
				StartRecord();
			}
			if (mCurrentRecord.ContainsKey(field)) {
				mCurrentRecord[field] = value;
			} else {
				mCurrentRecord.Add(field, value);
			}
		}
		
		public void SetFieldValue(string key, string value)
		{
			if (! mFields.ContainsKey(key)) {
				throw new InvalidOperationException("The supplied field key is not recognised in this writer");
			}
			CsvField field = mFields[key];
			SetFieldValue(field, value);
		}
		
		public void SetFieldValue(CsvField field, object value)
		{
			string stringValue = null;
			if (value != null) {
				// Types must match exactly, so a subclass of DataType is rejected unless DataType
				// is object.
				if ((field.DataType != typeof(object)) && (value.GetType() != field.DataType)) {
					throw new InvalidOperationException("The type of the supplied value does not match the type of the field");
				} else if (field.DataType == typeof(DateTime)) {
					// In a custom format the '/' is the culture's date separator, and HH is the
					// 24-hour clock.
					stringValue = String.Format("{0:yyyy/MM/dd HH:mm:ss}", value);
				} else if (value is Version) {
					// Undefined build or revision components are written as zero, so every version
					// has four components.
					Version version = (Version) value;
					stringValue = new Version(version.Major, version.Minor, Math.Max(version.Build, 0), Math.Max(version.Revision, 0)).ToString(4);
				} else {
					stringValue = value.ToString();
				}
			}
			SetFieldValue(field, stringValue);
		}
		
		public void SetFieldValue(string key, object value)
		{
			if (! mFields.ContainsKey(key)) {
				throw new InvalidOperationException("The supplied field key is not recognised in this writer");
			}
			CsvField field = mFields[key];
			SetFieldValue(field, value);
		}
		
		private void WriteCurrentRecord()
		{
			if (mStream == null) {
				mCurrentRecord.Clear();
				return;
			}
			bool firstValue = true;
			// The first column gets no leading comma, so three fields give two commas.
			foreach (KeyValuePair<string, CsvField> currentField in mFields) {
				CsvField field = currentField.Value;
				if (firstValue) {
					firstValue = false;
				} else {
					mStream.Write(",");
				}
				if (mCurrentRecord.ContainsKey(field)) {
					string value = mCurrentRecord[field];
					WriteValue(value);
				}
			}
			mStream.WriteLine();
			mCurrentRecord.Clear();
		}
		
		/// <summary>
		/// Null and empty both give an empty cell. A value with a quote, comma or line break, or
		/// any value when QuoteAll is set, is wrapped in quotes with inner quotes doubled: a"b
		/// becomes "a""b".
		/// </summary>
		private void WriteValue(string value)
		{
			if (String.IsNullOrEmpty(value)) {
				;
			} else if (QuoteAll || (value.IndexOfAny(mQuotedCharacters) != -1)) {
				mStream.Write(mOneDoubleQuote);
				mStream.Write(value.Replace(mOneDoubleQuote, mTwoDoubleQuotes));
				mStream.Write(mOneDoubleQuote);
			} else {
				mStream.Write(value);
			}
		}
		
		public bool QuoteAll
		{
			get;
			set;
		}
		
		public bool StartRecordCalled
		{
			get {
				return mStartRecordCalled;
			}
		}
		
		public ICollection<CsvField> Fields
		{
			get {
				return mFields.Values;
			}
		}
		
		/// <summary>
		/// Has no stream and no finalizer, so Dispose writes nothing.
		/// </summary>
		public static CsvWriter GetNonStreamedWriter()
		{
			var writer = new CsvWriter();
			GC.SuppressFinalize(writer);
			return writer;
		}
		
		public bool IsDisposed
		{
			get;
			private set;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool cleanDisposal)
		{
			if (! IsDisposed) {
				if (cleanDisposal) {
					if (mStream != null) {
						// Flushes the header if no record was ever started, or the open record
						// otherwise.
						if (! mHeaderWritten) {
							WriteCurrentRecord();
							mHeaderWritten = true;
						} else if (mStartRecordCalled) {
							WriteCurrentRecord();
						}
					}
					if (mFileStream != null) {
						// Closing the StreamWriter also closes the FileStream beneath it.
						if (mStream != null) {
							mStream.Close();
							mStream.Dispose();
							mStream = null;
						} else {
							mFileStream.Close();
							mFileStream.Dispose();
						}
						mFileStream = null;
					}
				}
				IsDisposed = true;
			}
		}

	}

}
