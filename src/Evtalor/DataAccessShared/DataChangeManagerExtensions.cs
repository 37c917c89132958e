/*
 * Saves application settings as name/value string rows through a DataChangeManager. Each typed
 * overload converts its value to a string and hands it to the string overload, which finds or
 * creates the row keyed by its "Setting" column and writes the "Value" field. A separate helper
 * either commits the pending changes or throws an ImportException.
 */
using Evtalor.DataAccessShared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.ImportExport;
using System;
using System.Data;

namespace Evtalor.DataAccessShared
{
    public static class DataChangeManagerExtensions
    {
        internal static void SaveApplicationSetting(this DataChangeManager manager, string name, string value)
        {
            // LocateRecord looks up the row whose "Setting" matches name, and createdNewRow
            // reports whether a fresh row came back instead.
            manager.GetRowForObject(name, "Setting", Evtalor.DataAccessShared.Enumerations.SaveObjectMode.LocateRecord,
                out DataRow row, out bool createdNewRow);
            if (createdNewRow)
            {
                // Only a new row needs its key set and to be added to the table; an existing row
                // is already in it.
                row["Setting"] = name;
                manager.AddNewRowToTable(row);
            }
            // Written for both new and existing rows, so saving an existing name overwrites its
            // value.
            row.UpdateFieldValue("Value", value);
        }

        internal static void SaveApplicationSetting(this DataChangeManager manager, string name, bool value)
        {
            // Booleans are stored as "1" or "0".
            var stringValue = value ? "1" : "0";
            manager.SaveApplicationSetting(name, stringValue);
        }

        internal static void SaveApplicationSetting(this DataChangeManager manager, string name, int value)
        {
            var stringValue = Convert.ToString(value);
            manager.SaveApplicationSetting(name, stringValue);
        }

        internal static void SaveApplicationSetting(this DataChangeManager manager, string name, Version value)
        {
            var stringValue = value.ToString(3);
            manager.SaveApplicationSetting(name, stringValue);
        }

        internal static void SaveApplicationSetting(this DataChangeManager manager, string name, DateTime value)
        {
            // Stored in the round-trip form that ApplicationSettings.Populate reads back.
            var stringValue = Evtalor.Common.SerialisationUtilities.SerialiseDateTime(value);
            manager.SaveApplicationSetting(name, stringValue);
        }

        internal static void SaveApplicationSetting(this DataChangeManager manager, string name, GlobalClientSettingsUsage value)
        {
            // The enum is stored as the decimal string of its integer value, by way of the int
            // overload.
            var intValue = Convert.ToInt32(value);
            manager.SaveApplicationSetting(name, intValue);
        }

        internal static void CommitOrThrowImportException(this DataChangeManager manager, bool commit, string description)
        {
            if (commit)
            {
                manager.CommitChanges(false, true);
            }
            else
            {
                // A false commit discards nothing and commits nothing; the description completes
                // the message, so "settings" gives "Failed to import the settings".
                throw new ImportException("Failed to import the " + description, null);
            }
        }
    }
}
