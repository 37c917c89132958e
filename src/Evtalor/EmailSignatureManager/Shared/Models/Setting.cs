using System;
using System.Diagnostics;
using System.Data;
using Evtalor.Common;
using Evtalor.Common.Signatures;
using Evtalor.DataAccessShared;
using Evtalor.DataAccessShared.Enumerations;

namespace Evtalor.EmailSignatureManager.Shared.Models
{
	public class Setting : DataObjectBase
	{
		public string Key
		{
			get;
			internal set;
		}

		public string Value
		{
			get;
			set;
		}

		internal override bool IdIsString
		{
			[DebuggerStepThrough]
			get { return true; }
		}

		/// <summary>
		/// The setting key is the row id, so the id cannot be set separately and the setter ignores
		/// values.
		/// </summary>
		internal override string StringId
		{
			[DebuggerStepThrough]
			get { return Key; }
			[DebuggerStepThrough]
			set {

				// No action.
			}
		}

		internal Setting(string key)
		{
			Key = key;
			Value = null;
		}

		internal Setting(string key, string value)
			: this(key)
		{
			Value = value;
		}

		internal Setting(IDataReader reader)
		{
			Populate(reader);
		}

		internal override void Populate(IDataReader reader)
		{
			Guard.NotNull("reader", reader);
			// The key and value come from the "Setting" and "Value" columns, the same names Save
			// writes.
			Key = reader.GetFieldValue<string>("Setting");
			Value = reader.GetFieldValue<string>("Value");
		}

		/// <summary>
		/// Save the <see cref="Setting"/> object to the <see cref="DataChangeManager"/> instance, so that it can be committed to the data-store.
		/// </summary>
		/// <param name="manager">The <see cref="DataChangeManager"/> instance to which the <see cref="Setting"/> should be saved.</param>
		/// <param name="mode"><see cref="SaveObjectMode"/> enum specifying how the object will be saved.</param>
		/// <param name="commit">Whether the changes should be commited to the database. If <see langword="false"/>, then the calling method <em>must</em> commit the <paramref name="manager"/>.</param>
		/// <param name="isDuringImport">Should be <see langword="false"/> unless explicitly called from one of the <see cref="ImportFile"/> <c>Import*</c> methods; this avoids causing the <see cref="ImportFile"/> to be unnecessarily marked as changed.</param>
		/// <exception cref="ArgumentNullException"><paramref name="manager"/> is a <see langword="null"/> reference.</exception>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="mode"/> is not a defined value in <see cref="SaveObjectMode"/> or <see cref="SaveObjectMode.Unknown"/>.</exception>
		internal override bool Save(DataChangeManager manager, SaveObjectMode mode, bool commit = true, bool isDuringImport = false)
		{
			Guard.NotNull("manager", manager);
			Guard.EnumDefined<SaveObjectMode>("mode", mode);
			Guard.EnumIsNot<SaveObjectMode>("mode", mode, SaveObjectMode.Unknown);
			bool saveSuccessful = false;
			DataRow newRow;
			bool isNewRow;
			// On return, isNewRow says whether newRow is a new row that still needs its key and an
			// AddNewRowToTable call.
			manager.GetRowForObject(Key, "Setting", mode, out newRow, out isNewRow);
			if (isNewRow)
			{
				// The key is written only on a new row; an existing row was found by this key.
				newRow["Setting"] = Key;
				manager.AddNewRowToTable(newRow);
			}
			newRow["Value"] = Value;
			if (commit)
			{
				// The second argument is false during import so the import file is not marked as
				// changed.
				saveSuccessful = manager.CommitChanges(false, !isDuringImport);
				if (saveSuccessful)
				{
					MarkUnchanged();
				}
			}
			else
			{
				// With commit false the row is only staged; the caller must commit the manager.
				saveSuccessful = true;
			}
			return saveSuccessful;
		}
	}
}
