/*
 * Moves one user's settings between a key/value user configuration dictionary and 40 typed fields,
 * in both directions. The internal constructor runs Parse once over the dictionary entries.
 * Callers then read or change values through the plain properties and call
 * GetUserConfigurationEntries to build a new list for saving. Parse and the writer share nothing
 * but the fields and the key strings, and both walk the settings in the same order. Each of the 16
 * flags is always written, while text and most numbers are written only when non-empty or
 * positive. A read followed by a write can therefore add flag entries the server lacked and drop
 * zero, negative or empty values.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Holds one user's web-mail preferences as plain fields. It is filled from a server settings
	/// dictionary by Parse and turned back into dictionary entries by GetUserConfigurationEntries.
	/// Each key string must match exactly in both methods, including its mixed casing, or a value
	/// read from the server will not be found again on write.
	/// </summary>
	public class OwaOptions
	{
		/// <summary>
		/// The 40 fields fall into three groups, and the group decides how a field is written back.
		/// There are eight strings, written only when non-empty. There are 16 bools, always
		/// written. There are 16 ints, all but one written only when positive.
		/// </summary>
		private string timeFormat;
		/// <summary>
		/// Parse only ever sets the 16 bool fields to true. Only the property setters can make one
		/// false again after a read.
		/// </summary>
		private bool showWeekNumbers;
		private string signatureText;
		private	string signatureHtml;
		private	string timeZone;
		private int firstWeekOfYear;
		private bool enableReminders;
		private bool enableReminderSound;
		private	string dateFormat;
		private int hourIncrement;
		private	bool isOptimizedForAccessibility;
		private	int weekStartDay;
		private int formatBarState;
		private bool showTreeInListView;
		private int markAsReadDelayTime;
		private int nextSelection;
		private int spellingDictionaryLanguage;
		private int conversationSortOrder;
		private bool checkNameInContactsFirst;
		private bool spellingCheckBeforeSend;
		private int readReceipt;
		/// <summary>
		/// Stored under the key "themeStorageId", which starts with a lower-case letter, while the
		/// property is ThemeStorageId. Only the key string takes part in matching.
		/// </summary>
		private	string themeStorageId;
		private bool spellingIgnoreUpperCase;
		private bool emptyDeletedItemsOnLogoff;
		private int previewMarkAsRead;
		private bool autoAddSignature;
		private bool autoAddSignatureOnReply;
		private bool alwaysShowFrom;
		private bool hideDeletedItems;
		private int sendAsItemsCopiedTo;
		private bool spellingIgnoreMixedDigits;
		private bool alwaysShowBcc;
		private	int sendOnBehalfOfCopiedTo;
		private bool isQuicklinksBarVisible;
		private int composeMarkup;
		private int newItemNotify;
		/// <summary>
		/// Text read from the composefontname key. Like the other seven strings, it is copied as
		/// given, with no trimming or length check.
		/// </summary>
		private string fontName;
		private string fontColor;
		/// <summary>
		/// Holds any Int32 that int.Parse accepts. For instance, a stored "-2" becomes -2, which
		/// the writer then leaves out.
		/// </summary>
		private int fontSize;
		/// <summary>
		/// Held as one int. No bit is tested or combined anywhere in this class, so the number
		/// passes through unchanged.
		/// </summary>
		private int fontFlags;

		/// <summary>
		/// Every field starts at its default. Written back unchanged, this gives "false" for every
		/// flag and "0" for newitemnotify, and omits the strings and the other numbers.
		/// </summary>
		public OwaOptions()
		{
		}

		/// <summary>
		/// Parsing happens during construction. A malformed numeric value therefore makes the
		/// constructor throw, and no partly filled instance is returned.
		/// </summary>
		internal OwaOptions(UserConfiguration userConfiguration)
		{
			// Parse dereferences userConfiguration and its Entries at once. A null for either ends
			// construction with a NullReferenceException.
			Parse(userConfiguration);
		}

		/// <summary>
		/// Copies known settings out of the dictionary into the fields. Only the first value of
		/// each key and the first value of each entry are examined. Keys that match no branch are
		/// ignored, so unknown server settings are neither kept nor written back. Parse never
		/// resets a field before assigning it. On a freshly built instance, any setting the
		/// dictionary lacks keeps its default: null for strings, false for flags and zero for
		/// numbers.
		/// </summary>
		private void Parse(UserConfiguration userConfiguration)
		{
			// Entries are applied in dictionary order. If the same key appears twice, the later
			// string or number replaces the earlier one. A flag, once set to true, is never set
			// back to false by a later entry.
			foreach (UserConfigurationDictionaryEntry entry in userConfiguration.Entries)
			{
				// Key matching uses ordinal, case-sensitive string equality. "timeFormat",
				// "IsOptimizedForAccessibility", "FormatBarState", "ShowTreeInListView",
				// "ConversationSortOrder", "themeStorageId" and "HideDeletedItems" keep their
				// capitals. The other keys are all lower case. An entry whose key has no values
				// fails every branch and is skipped.
				if (entry.Key.Values.Count > 0 && entry.Key.Values[0] == "timeFormat")
				{
					// An entry with an empty value list leaves the field as it was, so a missing
					// value and a missing key look the same afterwards.
					if (entry.Value.Values.Count > 0)
					{
						// Stored as given. A later timeFormat entry in the same dictionary would
						// replace it. An empty string is kept here, even though the writer then
						// omits it.
						timeFormat = entry.Value.Values[0];
					}
				}
				else if (entry.Key.Values.Count > 0 && entry.Key.Values[0] == "showweeknumbers")
				{
					// Only the exact lower-case string "true" sets the flag. "True", "1" or
					// "false" all leave it unchanged, which on a new instance means false.
					if (entry.Value.Values.Count > 0 && entry.Value.Values[0] == "true")
					{
						// Example: a stored value of "True" leaves this false, and the next
						// GetUserConfigurationEntries call writes "false". The spelling of the
						// stored value therefore changes what is saved.
						showWeekNumbers = true;
					}
				}
				else if (entry.Key.Values.Count > 0 && entry.Key.Values[0] == "signaturetext")
				{
					if (entry.Value.Values.Count > 0)
					{
						// Copied without trimming, so leading or trailing whitespace reaches the
						// write step. There only null and zero length cause omission, so a value
						// of a single space is written back.
						signatureText = entry.Value.Values[0];
					}
				}
				else if (entry.Key.Values.Count > 0 && entry.Key.Values[0] == "signaturehtml")
				{
					if (entry.Value.Values.Count > 0)
					{
						// Kept separate from signatureText. Parse and the writer handle the two
						// independently, so changing one never clears or updates the other.
						signatureHtml = entry.Value.Values[0];
					}
				}
				else if (entry.Key.Values.Count > 0 && entry.Key.Values[0] == "timezone")
				{
					if (entry.Value.Values.Count > 0)
					{
						// Held as the raw string with no lookup or validation. An unknown zone
						// name is kept and written back exactly as read.
						timeZone = entry.Value.Values[0];
					}
				}
				else if (entry.Key.Values.Count > 0 && entry.Key.Values[0] == "firstweekofyear")
				{
					if (entry.Value.Values.Count > 0)
					{
						// int.Parse throws a FormatException for non-numeric text and an
						// OverflowException for values beyond the Int32 range. It uses the current
						// culture. Either exception leaves the loop, so later entries are not
						// read.
						firstWeekOfYear = int.Parse(entry.Value.Values[0]);
					}
				}
				else if (entry.Key.Values.Count > 0 && entry.Key.Values[0] == "enablereminders")
				{
					if (entry.Value.Values.Count > 0 && entry.Value.Values[0] == "true")
					{
						// Independent of enableReminderSound. Each flag is matched by its own key,
						// so reading one never changes the other.
						enableReminders = true;
					}
				}
				else if (entry.Key.Values.Count > 0 && entry.Key.Values[0] == "enableremindersound")
				{
					if (entry.Value.Values.Count > 0 && entry.Value.Values[0] == "true")
					{
						enableReminderSound = true;
					}
				}
				else if (entry.Key.Values.Count > 0 && entry.Key.Values[0] == "dateformat")
				{
					if (entry.Value.Values.Count > 0)
					{
						// Like timeFormat, the text is not checked as a format pattern here, and
						// any string is accepted.
						dateFormat = entry.Value.Values[0];
					}
				}
				else if (entry.Key.Values.Count > 0 && entry.Key.Values[0] == "hourincrement")
				{
					if (entry.Value.Values.Count > 0)
					{
						// int.Parse accepts surrounding whitespace and a leading sign. Both " 15 "
						// and "+15" give 15.
						hourIncrement = int.Parse(entry.Value.Values[0]);
					}
				}
				else if (entry.Key.Values.Count > 0 && entry.Key.Values[0] == "IsOptimizedForAccessibility")
				{
					// This key is matched with capitals, as it is stored. Lower-casing it here
					// would stop the flag from ever being read.
					if (entry.Value.Values.Count > 0 && entry.Value.Values[0] == "true")
					{
						isOptimizedForAccessibility = true;
					}
				}
				else if (entry.Key.Values.Count > 0 && entry.Key.Values[0] == "weekstartday")
				{
					if (entry.Value.Values.Count > 0)
					{
						// No range check is made. A stored "9" is kept as 9 and written back as
						// "9".
						weekStartDay = int.Parse(entry.Value.Values[0]);
					}
				}
				else if (entry.Key.Values.Count > 0 && entry.Key.Values[0] == "FormatBarState")
				{
					if (entry.Value.Values.Count > 0)
					{
						// The whole number is kept as is. Nothing here splits it into parts.
						formatBarState = int.Parse(entry.Value.Values[0]);
					}
				}
				else if (entry.Key.Values.Count > 0 && entry.Key.Values[0] == "ShowTreeInListView")
				{
					if (entry.Value.Values.Count > 0 && entry.Value.Values[0] == "true")
					{
						// Matched only under the exact mixed-case key. An entry keyed
						// "showtreeinlistview" falls through every branch and is ignored, so this
						// flag stays false.
						showTreeInListView = true;
					}
				}
				else if (entry.Key.Values.Count > 0 && entry.Key.Values[0] == "markasreaddelaytime")
				{
					if (entry.Value.Values.Count > 0)
					{
						// Read as a plain integer with no unit conversion. The number in the
						// dictionary and the number in the property are the same.
						markAsReadDelayTime = int.Parse(entry.Value.Values[0]);
					}
				}
				else if (entry.Key.Values.Count > 0 && entry.Key.Values[0] == "nextselection")
				{
					if (entry.Value.Values.Count > 0)
					{
						// Example: "3" gives 3. "3.0" contains a decimal point, which int.Parse
						// rejects with a FormatException, so parsing stops at this entry.
						nextSelection = int.Parse(entry.Value.Values[0]);
					}
				}
				else if (entry.Key.Values.Count > 0 && entry.Key.Values[0] == "spellingdictionarylanguage")
				{
					if (entry.Value.Values.Count > 0)
					{
						// The number is kept as an integer only. No mapping to a culture or
						// language name happens in this class.
						spellingDictionaryLanguage = int.Parse(entry.Value.Values[0]);
					}
				}
				else if (entry.Key.Values.Count > 0 && entry.Key.Values[0] == "ConversationSortOrder")
				{
					if (entry.Value.Values.Count > 0)
					{
						conversationSortOrder = int.Parse(entry.Value.Values[0]);
					}
				}
				else if (entry.Key.Values.Count > 0 && entry.Key.Values[0] == "checknameincontactsfirst")
				{
					if (entry.Value.Values.Count > 0 && entry.Value.Values[0] == "true")
					{
						checkNameInContactsFirst = true;
					}
				}
				else if (entry.Key.Values.Count > 0 && entry.Key.Values[0] == "spellingcheckbeforesend")
				{
					if (entry.Value.Values.Count > 0 && entry.Value.Values[0] == "true")
					{
						spellingCheckBeforeSend = true;
					}
				}
				else if (entry.Key.Values.Count > 0 && entry.Key.Values[0] == "readreceipt")
				{
					if (entry.Value.Values.Count > 0)
					{
						// Example: "2147483648" is one past Int32.MaxValue. It makes int.Parse
						// throw an OverflowException, which ends Parse and the constructor.
						readReceipt = int.Parse(entry.Value.Values[0]);
					}
				}
				else if (entry.Key.Values.Count > 0 && entry.Key.Values[0] == "themeStorageId")
				{
					if (entry.Value.Values.Count > 0)
					{
						themeStorageId = entry.Value.Values[0];
					}
				}
				else if (entry.Key.Values.Count > 0 && entry.Key.Values[0] == "spellingignoreuppercase")
				{
					if (entry.Value.Values.Count > 0 && entry.Value.Values[0] == "true")
					{
						spellingIgnoreUpperCase = true;
					}
				}
				else if (entry.Key.Values.Count > 0 && entry.Key.Values[0] == "emptydeleteditemsonlogoff")
				{
					if (entry.Value.Values.Count > 0 && entry.Value.Values[0] == "true")
					{
						emptyDeletedItemsOnLogoff = true;
					}
				}
				else if (entry.Key.Values.Count > 0 && entry.Key.Values[0] == "previewmarkasread")
				{
					if (entry.Value.Values.Count > 0)
					{
						// Not tied to markAsReadDelayTime. The two numbers are read and written
						// independently.
						previewMarkAsRead = int.Parse(entry.Value.Values[0]);
					}
				}
				else if (entry.Key.Values.Count > 0 && entry.Key.Values[0] == "autoaddsignature")
				{
					if (entry.Value.Values.Count > 0 && entry.Value.Values[0] == "true")
					{
						// Reading this flag does not depend on whether signatureText or
						// signatureHtml was found. The three settings are parsed independently.
						autoAddSignature = true;
					}
				}
				else if (entry.Key.Values.Count > 0 && entry.Key.Values[0] == "autoaddsignatureonreply")
				{
					if (entry.Value.Values.Count > 0 && entry.Value.Values[0] == "true")
					{
						autoAddSignatureOnReply = true;
					}
				}
				else if (entry.Key.Values.Count > 0 && entry.Key.Values[0] == "alwaysshowfrom")
				{
					if (entry.Value.Values.Count > 0 && entry.Value.Values[0] == "true")
					{
						alwaysShowFrom = true;
					}
				}
				else if (entry.Key.Values.Count > 0 && entry.Key.Values[0] == "HideDeletedItems")
				{
					if (entry.Value.Values.Count > 0 && entry.Value.Values[0] == "true")
					{
						hideDeletedItems = true;
					}
				}
				else if (entry.Key.Values.Count > 0 && entry.Key.Values[0] == "sendasitemscopiedto")
				{
					if (entry.Value.Values.Count > 0)
					{
						// Parsed separately from sendOnBehalfOfCopiedTo. The two keys differ only
						// in their middle words, so each branch must keep its own exact string.
						sendAsItemsCopiedTo = int.Parse(entry.Value.Values[0]);
					}
				}
				else if (entry.Key.Values.Count > 0 && entry.Key.Values[0] == "spellingignoremixeddigits")
				{
					if (entry.Value.Values.Count > 0 && entry.Value.Values[0] == "true")
					{
						spellingIgnoreMixedDigits = true;
					}
				}
				else if (entry.Key.Values.Count > 0 && entry.Key.Values[0] == "alwaysshowbcc")
				{
					if (entry.Value.Values.Count > 0 && entry.Value.Values[0] == "true")
					{
						alwaysShowBcc = true;
					}
				}
				else if (entry.Key.Values.Count > 0 && entry.Key.Values[0] == "sendonbehalfofcopiedto")
				{
					if (entry.Value.Values.Count > 0)
					{
						sendOnBehalfOfCopiedTo = int.Parse(entry.Value.Values[0]);
					}
				}
				else if (entry.Key.Values.Count > 0 && entry.Key.Values[0] == "isquicklinksbarvisible")
				{
					if (entry.Value.Values.Count > 0 && entry.Value.Values[0] == "true")
					{
						isQuicklinksBarVisible = true;
					}
				}
				else if (entry.Key.Values.Count > 0 && entry.Key.Values[0] == "composemarkup")
				{
					if (entry.Value.Values.Count > 0)
					{
						composeMarkup = int.Parse(entry.Value.Values[0]);
					}
				}
				else if (entry.Key.Values.Count > 0 && entry.Key.Values[0] == "newitemnotify")
				{
					if (entry.Value.Values.Count > 0)
					{
						// The writer emits zero for this key, so a stored "0" survives a round
						// trip here. The same value under any other number key is dropped.
						newItemNotify = int.Parse(entry.Value.Values[0]);
					}
				}
				else if (entry.Key.Values.Count > 0 && entry.Key.Values[0] == "composefontname")
				{
					if (entry.Value.Values.Count > 0)
					{
						fontName = entry.Value.Values[0];
					}
				}
				else if (entry.Key.Values.Count > 0 && entry.Key.Values[0] == "composefontcolor")
				{
					if (entry.Value.Values.Count > 0)
					{
						// The colour is kept as text, not parsed into a number or a colour type.
						// Any non-empty string the server holds goes back unchanged.
						fontColor = entry.Value.Values[0];
					}
				}
				else if (entry.Key.Values.Count > 0 && entry.Key.Values[0] == "composefontsize")
				{
					if (entry.Value.Values.Count > 0)
					{
						// Example: "12" becomes 12 and is written back as "12". "12pt" is not
						// plain digits, so int.Parse throws a FormatException and parsing stops.
						fontSize = int.Parse(entry.Value.Values[0]);
					}
				}
				else if (entry.Key.Values.Count > 0 && entry.Key.Values[0] == "composefontflags")
				{
					if (entry.Value.Values.Count > 0)
					{
						// This is the last branch. An entry whose key matched none of the 40
						// strings ends this pass of the loop with no change.
						fontFlags = int.Parse(entry.Value.Values[0]);
					}
				}
			}
		}

		/// <summary>
		/// Builds the list of dictionary entries to save. Every key is typed as String. Flags are
		/// written as Boolean values holding "true" or "false". Numbers are written as Integer32
		/// values holding their decimal text. Text settings are written as String values. The order
		/// of entries is fixed by the order of the blocks below.
		/// </summary>
		internal IList<UserConfigurationDictionaryEntry> GetUserConfigurationEntries()
		{
			// A new list is built on each call, so changing the returned list does not affect this
			// object.
			IList<UserConfigurationDictionaryEntry> entries = new List<UserConfigurationDictionaryEntry>();

			// Text settings are written only when non-null and non-empty. Setting one to null or
			// to an empty string therefore leaves it out of the list, rather than writing an empty
			// value.
			if (timeFormat != null && timeFormat.Length > 0)
			{
				// Each block builds its own key, value and entry. No object is shared between
				// entries, so changing one entry's key or value does not touch another.
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "timeFormat");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.String, timeFormat);
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				// Added first, so when present timeFormat is entries[0]. When timeFormat is null
				// or empty, the showweeknumbers entry comes first instead.
				entries.Add(entry);
			}

			// Flags are always written, true or false, so saving this list records every flag
			// explicitly, even ones never read from the server.
			if (showWeekNumbers)
			{
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "showweeknumbers");
				// The literal "true" is exactly what Parse compares against. A list written here
				// and parsed again therefore restores the flag.
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Boolean, "true");
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}
			else
			{
				// The false branch repeats the key. Both branches must use the same key string, or
				// true and false would be stored under different names.
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "showweeknumbers");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Boolean, "false");
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}

			if (signatureText != null && signatureText.Length > 0)
			{
				// The text is passed as is to the value. No HTML or other escaping is applied here
				// to either signature field.
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "signaturetext");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.String, signatureText);
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}

			if (signatureHtml != null && signatureHtml.Length > 0)
			{
				// Written as a String entry separate from signaturetext. When both fields hold
				// text, two entries are added, with signaturetext first.
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "signaturehtml");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.String, signatureHtml);
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}

			if (timeZone != null && timeZone.Length > 0)
			{
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "timezone");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.String, timeZone);
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}

			// Most numbers are written only when greater than zero. Zero and negative values are
			// left out. For example, firstWeekOfYear 2 gives the Integer32 entry "2", while 0 adds
			// nothing.
			if (firstWeekOfYear > 0)
			{
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "firstweekofyear");
				// Int32.ToString gives plain digits for positive values, which int.Parse in Parse
				// reads back to the same number.
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Integer32, firstWeekOfYear.ToString());
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}

			if (enableReminders)
			{
				// enablereminders and enableremindersound are written as two separate entries.
				// Each is present whatever combination of values the two flags hold.
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "enablereminders");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Boolean, "true");
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}
			else
			{
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "enablereminders");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Boolean, "false");
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}

			if (enableReminderSound)
			{
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "enableremindersound");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Boolean, "true");
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}
			else
			{
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "enableremindersound");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Boolean, "false");
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}

			if (dateFormat != null && dateFormat.Length > 0)
			{
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "dateformat");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.String, dateFormat);
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}

			// Same rule as above: an hourIncrement of 0 or less is not written.
			if (hourIncrement > 0)
			{
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "hourincrement");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Integer32, hourIncrement.ToString());
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}

			if (isOptimizedForAccessibility)
			{
				// The capitalised key must stay identical to the one Parse matches, or a saved
				// value will not be recognised when read back.
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "IsOptimizedForAccessibility");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Boolean, "true");
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}
			else
			{
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "IsOptimizedForAccessibility");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Boolean, "false");
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}

			// A weekStartDay of zero is not written, so zero cannot be stored through this list.
			if (weekStartDay > 0)
			{
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "weekstartday");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Integer32, weekStartDay.ToString());
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}

			if (formatBarState > 0)
			{
				// Capitalised key, matched exactly in Parse.
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "FormatBarState");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Integer32, formatBarState.ToString());
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}

			if (showTreeInListView)
			{
				// Key spelled with capitals exactly as in Parse. A lower-cased key here would be
				// written under a different name and not read back.
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "ShowTreeInListView");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Boolean, "true");
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}
			else
			{
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "ShowTreeInListView");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Boolean, "false");
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}

			// Only a positive delay is written. A value of 0 is dropped, like every other number
			// kept under the greater-than-zero rule.
			if (markAsReadDelayTime > 0)
			{
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "markasreaddelaytime");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Integer32, markAsReadDelayTime.ToString());
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}

			if (nextSelection > 0)
			{
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "nextselection");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Integer32, nextSelection.ToString());
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}

			if (spellingDictionaryLanguage > 0)
			{
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "spellingdictionarylanguage");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Integer32, spellingDictionaryLanguage.ToString());
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}

			if (conversationSortOrder > 0)
			{
				// Capitalised key, matched exactly in Parse.
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "ConversationSortOrder");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Integer32, conversationSortOrder.ToString());
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}

			if (checkNameInContactsFirst)
			{
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "checknameincontactsfirst");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Boolean, "true");
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}
			else
			{
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "checknameincontactsfirst");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Boolean, "false");
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}

			if (spellingCheckBeforeSend)
			{
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "spellingcheckbeforesend");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Boolean, "true");
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}
			else
			{
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "spellingcheckbeforesend");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Boolean, "false");
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}

			if (readReceipt > 0)
			{
				// A readReceipt left at 0 after parsing a stored "0" is omitted. The list can
				// therefore hold fewer entries than the dictionary it came from.
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "readreceipt");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Integer32, readReceipt.ToString());
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}

			if (themeStorageId != null && themeStorageId.Length > 0)
			{
				// Mixed-case key, matched exactly in Parse. The value is written only when
				// non-empty.
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "themeStorageId");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.String, themeStorageId);
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}

			if (spellingIgnoreUpperCase)
			{
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "spellingignoreuppercase");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Boolean, "true");
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}
			else
			{
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "spellingignoreuppercase");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Boolean, "false");
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}

			if (emptyDeletedItemsOnLogoff)
			{
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "emptydeleteditemsonlogoff");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Boolean, "true");
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}
			else
			{
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "emptydeleteditemsonlogoff");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Boolean, "false");
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}

			if (previewMarkAsRead > 0)
			{
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "previewmarkasread");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Integer32, previewMarkAsRead.ToString());
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}

			if (autoAddSignature)
			{
				// The flag is written whether or not any signature text was written above. The
				// list may ask for a signature to be added while holding no signature entry.
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "autoaddsignature");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Boolean, "true");
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}
			else
			{
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "autoaddsignature");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Boolean, "false");
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}

			if (autoAddSignatureOnReply)
			{
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "autoaddsignatureonreply");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Boolean, "true");
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}
			else
			{
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "autoaddsignatureonreply");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Boolean, "false");
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}

			if (alwaysShowFrom)
			{
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "alwaysshowfrom");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Boolean, "true");
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}
			else
			{
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "alwaysshowfrom");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Boolean, "false");
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}

			if (hideDeletedItems)
			{
				// Capitalised key, matched exactly in Parse.
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "HideDeletedItems");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Boolean, "true");
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}
			else
			{
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "HideDeletedItems");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Boolean, "false");
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}

			if (sendAsItemsCopiedTo > 0)
			{
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "sendasitemscopiedto");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Integer32, sendAsItemsCopiedTo.ToString());
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}

			if (spellingIgnoreMixedDigits)
			{
				// A separate entry from spellingignoreuppercase, written earlier. Both spelling
				// flags appear in every list.
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "spellingignoremixeddigits");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Boolean, "true");
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}
			else
			{
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "spellingignoremixeddigits");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Boolean, "false");
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}

			if (alwaysShowBcc)
			{
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "alwaysshowbcc");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Boolean, "true");
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}
			else
			{
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "alwaysshowbcc");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Boolean, "false");
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}

			if (sendOnBehalfOfCopiedTo > 0)
			{
				// Follows the same positive-only rule as sendasitemscopiedto. Either can be absent
				// while the other is written.
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "sendonbehalfofcopiedto");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Integer32, sendOnBehalfOfCopiedTo.ToString());
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}

			if (isQuicklinksBarVisible)
			{
				// isquicklinksbarvisible is all lower case, although the property is
				// IsQuicklinksBarVisible. The key string, not the property name, must match Parse.
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "isquicklinksbarvisible");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Boolean, "true");
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}
			else
			{
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "isquicklinksbarvisible");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Boolean, "false");
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}

			if (composeMarkup > 0)
			{
				// Zero is left out here as for the other numbers. Once written, a composeMarkup of
				// 0 cannot be told apart from one never set.
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "composemarkup");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Integer32, composeMarkup.ToString());
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}

			// Unlike the other numbers, this check uses zero or more. A value of 0 is written as
			// "0", including the default on a new instance, and only negative values are left out.
			if (newItemNotify >= 0)
			{
				// Example: on a fresh instance this adds newitemnotify "0". Together with the 16
				// flags, the list from a new OwaOptions holds 17 entries.
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "newitemnotify");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Integer32, newItemNotify.ToString());
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}

			// The compose font settings are stored under "composefont..." keys, although the
			// properties are named FontName, FontColor, FontSize and FontFlags.
			if (fontName != null && fontName.Length > 0)
			{
				// Each compose font setting is checked and emitted on its own. When fontName is
				// set but fontSize is 0, only the name is written.
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "composefontname");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.String, fontName);
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}

			if (fontColor != null && fontColor.Length > 0)
			{
				// fontColor is held as text, so it takes the String type, while fontSize and
				// fontFlags below take Integer32.
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "composefontcolor");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.String, fontColor);
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}

			// For example, a fontSize of 10 is written as the Integer32 entry "10", and a fontSize
			// of 0 adds nothing.
			if (fontSize > 0)
			{
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "composefontsize");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Integer32, fontSize.ToString());
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}

			// fontFlags is written as a single decimal number. A value of 0 is not written at all.
			if (fontFlags > 0)
			{
				// When present, this is the last entry. Otherwise the list ends with whichever
				// earlier entry passed its check.
				UserConfigurationDictionaryKey key = new UserConfigurationDictionaryKey(UserConfigurationDictionaryObjectType.String, "composefontflags");
				UserConfigurationDictionaryValue value = new UserConfigurationDictionaryValue(UserConfigurationDictionaryObjectType.Integer32, fontFlags.ToString());
				UserConfigurationDictionaryEntry entry = new UserConfigurationDictionaryEntry(key, value);
				entries.Add(entry);
			}

			// The list holds one entry per flag, plus one for each text or number that passed its
			// check. It is never null and never empty, because the flags are always present.
			return entries;
		}

		/// <summary>
		/// None of the setters check their value. Setting a text property to null or an empty
		/// string makes GetUserConfigurationEntries omit it.
		/// </summary>
		public string TimeFormat
		{
			// Returns null on a new instance. It also returns null after Parse when the dictionary
			// had no timeFormat value.
			get { return timeFormat; }
			// Any string is accepted, including one that Parse would never produce. It is written
			// as given when non-empty.
			set { timeFormat = value; }
		}

		public bool ShowWeekNumbers
		{
			// Reads back false both when the key was missing and when the stored value was
			// anything other than exactly "true".
			get { return showWeekNumbers; }
			set { showWeekNumbers = value; }
		}

		public string SignatureText
		{
			get { return signatureText; }
			set { signatureText = value; }
		}

		public string SignatureHtml
		{
			get { return signatureHtml; }
			set { signatureHtml = value; }
		}

		public string TimeZone
		{
			get { return timeZone; }
			set { timeZone = value; }
		}

		/// <summary>
		/// A value of zero or less set here is not written by GetUserConfigurationEntries.
		/// </summary>
		public int FirstWeekOfYear
		{
			get { return firstWeekOfYear; }
			set { firstWeekOfYear = value; }
		}

		public bool EnableReminders
		{
			get { return enableReminders; }
			set { enableReminders = value; }
		}

		public bool EnableReminderSound
		{
			get { return enableReminderSound; }
			set { enableReminderSound = value; }
		}

		public string DateFormat
		{
			get { return dateFormat; }
			set { dateFormat = value; }
		}

		public int HourIncrement
		{
			// Returns 0 both when the key was missing and when it held "0". The two cases cannot
			// be told apart here.
			get { return hourIncrement; }
			set { hourIncrement = value; }
		}

		public bool IsOptimizedForAccessibility
		{
			get { return isOptimizedForAccessibility; }
			set { isOptimizedForAccessibility = value; }
		}

		public int WeekStartDay
		{
			get { return weekStartDay; }
			set { weekStartDay = value; }
		}

		public int FormatBarState
		{
			get { return formatBarState; }
			set { formatBarState = value; }
		}

		public bool ShowTreeInListView
		{
			get { return showTreeInListView; }
			set { showTreeInListView = value; }
		}

		public int MarkAsReadDelayTime
		{
			get { return markAsReadDelayTime; }
			set { markAsReadDelayTime = value; }
		}

		public int NextSelection
		{
			get { return nextSelection; }
			set { nextSelection = value; }
		}

		public int SpellingDictionaryLanguage
		{
			get { return spellingDictionaryLanguage; }
			set { spellingDictionaryLanguage = value; }
		}

		public int ConversationSortOrder
		{
			get { return conversationSortOrder; }
			set { conversationSortOrder = value; }
		}

		public bool CheckNameInContactsFirst
		{
			get { return checkNameInContactsFirst; }
			set { checkNameInContactsFirst = value; }
		}

		public bool SpellingCheckBeforeSend
		{
			get { return spellingCheckBeforeSend; }
			set { spellingCheckBeforeSend = value; }
		}

		public int ReadReceipt
		{
			get { return readReceipt; }
			set { readReceipt = value; }
		}

		public string ThemeStorageId
		{
			get { return themeStorageId; }
			// The value is written under "themeStorageId" with its lower-case first letter,
			// whatever casing the caller uses in the value itself.
			set { themeStorageId = value; }
		}

		public bool SpellingIgnoreUpperCase
		{
			get { return spellingIgnoreUpperCase; }
			set { spellingIgnoreUpperCase = value; }
		}

		public bool EmptyDeletedItemsOnLogoff
		{
			get { return emptyDeletedItemsOnLogoff; }
			set { emptyDeletedItemsOnLogoff = value; }
		}

		public int PreviewMarkAsRead
		{
			get { return previewMarkAsRead; }
			set { previewMarkAsRead = value; }
		}

		public bool AutoAddSignature
		{
			get { return autoAddSignature; }
			set { autoAddSignature = value; }
		}

		public bool AutoAddSignatureOnReply
		{
			get { return autoAddSignatureOnReply; }
			set { autoAddSignatureOnReply = value; }
		}

		public bool AlwaysShowFrom
		{
			get { return alwaysShowFrom; }
			set { alwaysShowFrom = value; }
		}

		public bool HideDeletedItems
		{
			get { return hideDeletedItems; }
			set { hideDeletedItems = value; }
		}

		public int SendAsItemsCopiedTo
		{
			get { return sendAsItemsCopiedTo; }
			set { sendAsItemsCopiedTo = value; }
		}

		public bool SpellingIgnoreMixedDigits
		{
			get { return spellingIgnoreMixedDigits; }
			set { spellingIgnoreMixedDigits = value; }
		}

		public bool AlwaysShowBcc
		{
			get { return alwaysShowBcc; }
			set { alwaysShowBcc = value; }
		}

		public int SendOnBehalfOfCopiedTo
		{
			get { return sendOnBehalfOfCopiedTo; }
			set { sendOnBehalfOfCopiedTo = value; }
		}

		public bool IsQuicklinksBarVisible
		{
			get { return isQuicklinksBarVisible; }
			set { isQuicklinksBarVisible = value; }
		}

		public int ComposeMarkup
		{
			get { return composeMarkup; }
			set { composeMarkup = value; }
		}

		/// <summary>
		/// Unlike the other numbers, zero set here is written. Negative values are not.
		/// </summary>
		public int NewItemNotify
		{
			get { return newItemNotify; }
			set { newItemNotify = value; }
		}

		public string FontName
		{
			// Returns the value read from the composefontname key. An entry keyed "fontname" is
			// ignored by Parse and never reaches this property.
			get { return fontName; }
			set { fontName = value; }
		}

		public string FontColor
		{
			get { return fontColor; }
			set { fontColor = value; }
		}

		/// <summary>
		/// A value of zero or less set here is not written by GetUserConfigurationEntries.
		/// </summary>
		public int FontSize
		{
			get { return fontSize; }
			set { fontSize = value; }
		}

		public int FontFlags
		{
			// Returns the integer exactly as parsed or set. A value of -1 set here reads back as
			// -1 but is left out of the next write.
			get { return fontFlags; }
			set { fontFlags = value; }
		}
	}
}
