/*
 * Maps a user's calendar assistant settings between a server configuration dictionary and typed
 * fields. The internal constructor runs Parse over the dictionary entries. Parse matches each
 * entry by the first string of its key and copies recognised values into the private fields,
 * ignoring unknown keys. Public properties read and change those fields.
 * GetUserConfigurationEntries turns them back into a fixed list of seven key/value entries for
 * writing, so a round trip through parsing and rebuilding keeps only these seven settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Independentsoft.Exchange
{
	public class CalendarOptions
	{
        public CalendarOptions()
        {
        }

        /// <summary>
        /// Builds options from entries read from the server; any setting absent from the dictionary
        /// keeps its default of false or zero.
        /// </summary>
        internal CalendarOptions(UserConfiguration userConfiguration)
        {
            Parse(userConfiguration);
        }

		private void Parse(UserConfiguration userConfiguration)
		{
			// Keys and flag values are compared with ordinal, case-sensitive equality, so a value
			// of "True" or "1" leaves the flag false; an entry whose key or value list is empty is
			// passed over.
			foreach(UserConfigurationDictionaryEntry entry in userConfiguration.Entries)
			{
				if(entry.Key.Values.Count > 0 && entry.Key.Values[0] == "RemoveForwardedMeetingNotifications")
				{
					if(entry.Value.Values.Count > 0 && entry.Value.Values[0] == "true")
					{
						removeForwardedMeetingNotifications = true;
					}
				}
				else if(entry.Key.Values.Count > 0 && entry.Key.Values[0] == "calAssistAddNewItems")
				{
					if(entry.Value.Values.Count > 0 && entry.Value.Values[0] == "true")
					{
						autoProcessNewItems = true;
					}
				}
				else if(entry.Key.Values.Count > 0 && entry.Key.Values[0] == "calAssistProcessExternal")
				{
					if(entry.Value.Values.Count > 0 && entry.Value.Values[0] == "true")
					{
						autoProcessExternal = true;
					}
				}
				else if(entry.Key.Values.Count > 0 && entry.Key.Values[0] == "piRemindDefault")
				{
					if(entry.Value.Values.Count > 0)
					{
						// Int32.Parse throws FormatException for non-numeric text and
						// OverflowException for a number outside the int range, which ends parsing
						// of the whole dictionary.
						reminderDefault = Int32.Parse(entry.Value.Values[0]);
					}
				}
				else if(entry.Key.Values.Count > 0 && entry.Key.Values[0] == "piReminderUpgradeTime")
				{
					if(entry.Value.Values.Count > 0)
					{
						reminderUpgradeTime = Int32.Parse(entry.Value.Values[0]);
					}
				}
				else if(entry.Key.Values.Count > 0 && entry.Key.Values[0] == "calAssistNoiseReduction")
				{
					if(entry.Value.Values.Count > 0 && entry.Value.Values[0] == "true")
					{
						deleteUpdatedItems = true;
					}
				}
				else if(entry.Key.Values.Count > 0 && entry.Key.Values[0] == "piAutoProcess")
				{
					if(entry.Value.Values.Count > 0 && entry.Value.Values[0] == "true")
					{
						autoProcess = true;
					}
				}
			}
		}

		/// <summary>
		/// Always returns seven entries in a fixed order, each keyed as a String; flags become
		/// Boolean values spelled "true" or "false", and the two reminder numbers become Integer32
		/// values.
		/// </summary>
		internal IList<UserConfigurationDictionaryEntry> GetUserConfigurationEntries()
		{
			UserConfigurationDictionaryKey key1 = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "RemoveForwardedMeetingNotifications");
			UserConfigurationDictionaryValue value1 = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Boolean, "false");

			UserConfigurationDictionaryKey key2 = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "calAssistAddNewItems");
			UserConfigurationDictionaryValue value2 = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Boolean, "false");

			UserConfigurationDictionaryKey key3 = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "calAssistProcessExternal");
			UserConfigurationDictionaryValue value3 = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Boolean, "false");

			UserConfigurationDictionaryKey key4 = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "piRemindDefault");
			// The integer value starts as the field's current number, so zero or a negative number
			// is still written; for example -5 is written as "-5".
			UserConfigurationDictionaryValue value4 = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Integer32, reminderDefault.ToString());

			UserConfigurationDictionaryKey key5 = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "piReminderUpgradeTime");
			UserConfigurationDictionaryValue value5 = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Integer32, reminderUpgradeTime.ToString());

			UserConfigurationDictionaryKey key6 = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "calAssistNoiseReduction");
			UserConfigurationDictionaryValue value6 = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Boolean, "false");

			UserConfigurationDictionaryKey key7 = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "piAutoProcess");
			UserConfigurationDictionaryValue value7 = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Boolean, "false");

			// Each flag starts as "false" and is replaced only when its field is true, so an
			// object made with the default constructor writes every flag as false and both
			// reminders as "0".
			if(removeForwardedMeetingNotifications)
			{
				value1 = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Boolean, "true");
			}

			if(autoProcessNewItems)
			{
				value2 = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Boolean, "true");
			}

			if(autoProcessExternal)
			{
				value3 = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Boolean, "true");
			}

			if(reminderDefault > 0)
			{
				value4 = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Integer32, reminderDefault.ToString());
			}

			if(reminderUpgradeTime > 0)
			{
				value5 = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Integer32, reminderUpgradeTime.ToString());
			}

			if(deleteUpdatedItems)
			{
				value6 = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Boolean, "true");
			}

			if(autoProcess)
			{
				value7 = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Boolean, "true");
			}


			UserConfigurationDictionaryEntry entry1 = new UserConfigurationDictionaryEntry(key1, value1);
			UserConfigurationDictionaryEntry entry2 = new UserConfigurationDictionaryEntry(key2, value2);
			UserConfigurationDictionaryEntry entry3 = new UserConfigurationDictionaryEntry(key3, value3);
			UserConfigurationDictionaryEntry entry4 = new UserConfigurationDictionaryEntry(key4, value4);
			UserConfigurationDictionaryEntry entry5 = new UserConfigurationDictionaryEntry(key5, value5);
			UserConfigurationDictionaryEntry entry6 = new UserConfigurationDictionaryEntry(key6, value6);
			UserConfigurationDictionaryEntry entry7 = new UserConfigurationDictionaryEntry(key7, value7);

			// The list order follows the key order above, and a new list is built on every call,
			// so changing the returned list does not change these options.
			List<UserConfigurationDictionaryEntry> result = new List<UserConfigurationDictionaryEntry>();
			result.Add(entry1);
			result.Add(entry2);
			result.Add(entry3);
			result.Add(entry4);
			result.Add(entry5);
			result.Add(entry6);
			result.Add(entry7);

			return result;
		}

		/// <summary>
		/// These defaults are what Parse leaves for missing keys and what
		/// GetUserConfigurationEntries writes for an untouched object.
		/// </summary>
		private bool removeForwardedMeetingNotifications = false;
		private bool autoProcessNewItems = false;
		private bool autoProcessExternal = false;
		private int reminderDefault = 0;
		private int reminderUpgradeTime = 0;
		private bool deleteUpdatedItems = false;
		private bool autoProcess = false;

		public bool RemoveForwardedMeetingNotifications
		{
			get
			{
				return removeForwardedMeetingNotifications;
			}
			set
			{
				removeForwardedMeetingNotifications = value;
			}
		}

		public bool AutoProcessNewItems
		{
			get
			{
				return autoProcessNewItems;
			}
			set
			{
				autoProcessNewItems = value;
			}
		}

		public bool AutoProcessExternal
		{
			get
			{
				return autoProcessExternal;
			}
			set
			{
				autoProcessExternal = value;
			}
		}

		/// <summary>
		/// Read from and written to the piRemindDefault entry; no range is checked, so any int is
		/// accepted and written back.
		/// </summary>
		public int ReminderDefault
		{
			get
			{
				return reminderDefault;
			}
			set
			{
				reminderDefault = value;
			}
		}

		/// <summary>
		/// Read from and written to the piReminderUpgradeTime entry, with no range check.
		/// </summary>
		public int ReminderUpgradeTime
		{
			get
			{
				return reminderUpgradeTime;
			}
			set
			{
				reminderUpgradeTime = value;
			}
		}

		/// <summary>
		/// Stored under the calAssistNoiseReduction key rather than a key of its own name.
		/// </summary>
		public bool DeleteUpdatedItems
		{
			get
			{
				return deleteUpdatedItems;
			}
			set
			{
				deleteUpdatedItems = value;
			}
		}

		public bool AutoProcess
		{
			get
			{
				return autoProcess;
			}
			set
			{
				autoProcess = value;
			}
		}
    }
}
