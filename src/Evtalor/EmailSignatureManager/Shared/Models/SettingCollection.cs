/*
 * Holds named string settings and converts them to and from a flat text form. Each setting is
 * packed as "<key=value>", with the characters &, ", <, > and = escaped in both key and value. Add
 * overloads turn ints, bools, dates and versions into fixed text forms, and GetValueFromSetting
 * parses those forms back by type. The same collection can also be loaded from database rows and
 * saved back by replacing every stored row.
 */
using System;
using System.Data;
using System.Text;
using Evtalor.Common;
using Evtalor.Common.Signatures;
using Evtalor.DataAccessShared;
using Evtalor.DataAccessShared.Enumerations;

namespace Evtalor.EmailSignatureManager.Shared.Models
{
	public class SettingCollection : DataObjectCollectionBase<Setting, string>
	{
		internal SettingCollection()
		{

		}

		internal SettingCollection(int capacity)
			: base(capacity)
		{
		}

		internal SettingCollection(IDataReader reader)
		{
			// Reads every remaining row, turning each into one Setting.
			while (reader.Read())
			{
				Setting field = new Setting(reader);
				ProtectedAdd(field);
			}
		}

		/// <summary>
		/// Creates a new <see cref="Setting"/> instance and adds it to the collection.
		/// </summary>
		/// <param name="key">The Key to use for the new <see cref="Setting"/>.</param>
		/// <param name="value">The Value to use for the new <see cref="Setting"/>.</param>
		/// <returns>The created <see cref="Setting"/> instance.</returns>
		public Setting Add(string key, string value)
		{
			Setting newItem = new Setting(key, value);
			Add(newItem);
			return newItem;
		}

		public Setting Add(string key, int value)
		{
			// The "0" format writes the whole number with no separators, for example -42 becomes
			// "-42".
			string valueString = value.ToString("0");
			Setting newItem = new Setting(key, valueString);
			Add(newItem);
			return newItem;
		}

		public Setting Add(string key, bool value)
		{
			// Booleans are stored as "1" or "0". GetValueFromSetting treats only "1" as true.
			string valueString = value ? "1" : "0";
			return Add(key, valueString);
		}

		public Setting Add(string key, DateTime value, DateTime emptyValue)
		{
			// A value equal to emptyValue is stored as an empty string. PackToString then drops
			// it, so reading it back returns the caller's default.
			string valueString = string.Empty;
			if (value != emptyValue)
			{
				// Only the date is kept, and any time of day is lost.
				valueString = value.ToString("yyyyMMdd");
			}
			return Add(key, valueString);
		}

		public Setting Add(string key, Version value)
		{
			string valueString = value != default(Version) ? value.ToString() : string.Empty;
			return Add(key, valueString);
		}

		internal void Remove(string key)
		{
			// A key that is not present is ignored.
			Setting field = GetById(key);
			if (field != null)
			{
				ProtectedRemove(field);
			}
		}

		internal static SettingCollection Unpack(IDataReader reader)
		{
			// Unpacking from a reader reads the packed text from the "Data" column.
			return Unpack(reader, "Data");
		}

		private static SettingCollection Unpack(IDataReader reader, string fieldName)
		{
			return Unpack(reader.GetFieldValue<string>(fieldName));
		}

		internal static SettingCollection Unpack(string data)
		{
			var collection = new SettingCollection();
			if (collection.UnpackFromString(data))
			{
				return collection;
			}
			else
			{
				// A null result means the text could not be split, which is different from an
				// empty collection.
				return null;
			}
		}

		internal bool UnpackFromString(string data)
		{
			bool success = false;
			string[] strings = SignUtilities.SplitDataString(data);
			if (strings != null)
			{
				// Existing entries are cleared only after a successful split, so a failed unpack
				// leaves the collection unchanged.
				Clear();
				foreach (string s in strings)
				{
					AddFromUnpackedString(s);
				}
				// Returns true even if some entries were skipped as malformed.
				success = true;
			}
			return success;
		}

		private bool AddFromUnpackedString(string str)
		{
			bool success = false;
			// Because EncodeString escapes "=", the first raw "=" is always the key/value
			// separator.
			int index = str.IndexOf("=");
			if (index != -1)
			{
				string key = DecodeString(str.Substring(0, index));
				string value = DecodeString(str.Substring(index + 1));
				// Entries with no "=" or with a blank key are skipped.
				if (!string.IsNullOrWhiteSpace(key))
				{
					Setting setting = new Setting(key, value);
					ProtectedAdd(setting);
					success = true;
				}
			}
			return success;
		}

		internal string PackToString()
		{
			StringBuilder builder = new StringBuilder();
			foreach (Setting setting in this)
			{
				// Settings with a blank key or a blank value are left out entirely. For example,
				// key "a=b" with value "x<y" is packed as "<a&eq;b=x&lt;y>".
				if (!string.IsNullOrWhiteSpace(setting.Key) && !string.IsNullOrWhiteSpace(setting.Value))
				{
					builder.Append("<");
					builder.Append(EncodeString(setting.Key));
					builder.Append("=");
					builder.Append(EncodeString(setting.Value));
					builder.Append(">");
				}
			}
			return builder.ToString();
		}

		internal TDataType GetValueFromSetting<TDataType>(string settingName, TDataType defaultIfMissing)
		{
			TDataType value = defaultIfMissing;
			Setting setting = GetById(settingName);
			// A missing or blank value returns the caller's default. Any other type parameter also
			// falls through to that default.
			if (setting != null && !string.IsNullOrWhiteSpace(setting.Value))
			{
				Type type = typeof(TDataType);
				if (type == typeof(string))
				{
					value = (TDataType)Convert.ChangeType(setting.Value, type);
				}
				else if (type == typeof(int))
				{
					// A value that is not numeric makes int.Parse throw rather than return the
					// default.
					value = (TDataType)Convert.ChangeType(int.Parse(setting.Value), type);
				}
				else if (type == typeof(bool))
				{
					value = (TDataType)Convert.ChangeType(setting.Value == "1", type);
				}
				else if (type == typeof(DateTime))
				{
					// Reads the "yyyyMMdd" text by position: characters 0–3 are the year, 4–5 the
					// month and 6–7 the day.
					int year = Convert.ToInt32(setting.Value.Substring(0, 4));
					int month = Convert.ToInt32(setting.Value.Substring(4, 2));
					int day = Convert.ToInt32(setting.Value.Substring(6, 2));
					value = (TDataType)Convert.ChangeType(new DateTime(year, month, day), type);
				}
				else if (type == typeof(Version))
				{
					value = (TDataType)Convert.ChangeType(new Version(setting.Value), type);
				}
			}
			return value;
		}

		internal static string DecodeString(string value)
		{
			string returnValue = value;
			if (!string.IsNullOrWhiteSpace(returnValue))
			{
				returnValue = returnValue.Replace("&quot;", "\"");
				returnValue = returnValue.Replace("&lt;", "<");
				returnValue = returnValue.Replace("&gt;", ">");
				returnValue = returnValue.Replace("&eq;", "=");
				// "&amp;" is decoded last so that "&amp;lt;" turns into "&lt;" and not "<".
				returnValue = returnValue.Replace("&amp;", "&");
			}
			return returnValue;
		}

		internal static string EncodeString(string value)
		{
			string returnValue = value;
			if (!string.IsNullOrWhiteSpace(returnValue))
			{
				// "&" is escaped first so that the entities added by the later replacements are
				// not escaped again.
				returnValue = returnValue.Replace("&", "&amp;");
				returnValue = returnValue.Replace("\"", "&quot;");
				returnValue = returnValue.Replace("<", "&lt;");
				returnValue = returnValue.Replace(">", "&gt;");
				returnValue = returnValue.Replace("=", "&eq;");
			}
			return returnValue;
		}


		/// <summary>
		/// Save the <see cref="SettingCollection"/> to the <see cref="DataChangeManager"/> instance, so that it can be committed to the data-store.
		/// </summary>
		/// <param name="manager">The <see cref="DataChangeManager"/> instance to which the <see cref="SettingCollection"/> should be saved.</param>
		/// <exception cref="ArgumentNullException"><paramref name="manager"/> is null.</exception>
		internal override bool Save(DataChangeManager manager, bool forceSaveAll = false)
		{
			Guard.NotNull("manager", manager);
			// First, delete all of the existing rows in the DataTable.
			manager.DeleteAllRows(false);
			foreach (Setting setting in this)
			{
				// Each setting is added as a new row without its own commit. All rows go to the
				// store in the single commit below.
				setting.Save(manager, SaveObjectMode.AlwaysAddNewRow, false, false);
			}
			bool saveSuccessful = manager.CommitChanges(false, true);
			if (saveSuccessful)
			{
				// Change flags are cleared only after a successful commit, so a failed save can be
				// retried.
				MarkAllUnchanged();
			}
			return saveSuccessful;
		}
	}
}
