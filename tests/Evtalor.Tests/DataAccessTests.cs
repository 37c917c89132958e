/*
 * Drives the data-access helpers against VistaDB database files created in a per-test temporary
 * folder. The tests create tables and indexes with SQL, insert and read rows through the table and
 * query managers, inspect and alter the schema, and open files read-only or at missing paths. Each
 * test creates its own file through NewDatabaseFile and opens it with Open, and Dispose removes
 * the whole folder afterwards. Query parameters are passed positionally, and the SQL names them
 * @p1, @p2 and so on.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Evtalor.DataAccessShared;
using Evtalor.DataAccessShared.Enumerations;
using VistaDB.DDA;
using Xunit;

namespace Evtalor.Tests
{
    /// <summary>Part 012 (Evtalor.DataAccessShared) on a VistaDB-type database file (the VistaDB stand-in, SQLite underneath).</summary>
    public class DataAccessTests : IDisposable
    {
        /// <summary>
        /// IDENTITY(1,1) numbers rows from 1 upward, so after two inserts the last identity is 2.
        /// Active becomes 0 when an insert leaves it out.
        /// </summary>
        private const string CreateTemplates = "CREATE TABLE Templates (ID int IDENTITY(1,1) NOT NULL CONSTRAINT PK_Templates PRIMARY KEY, " +
            "Name nvarchar(255) NULL, Template_HTML nvarchar(max) NULL, Active bit NOT NULL DEFAULT 0, Modified_Time datetime NULL)";

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder named by a
        /// fresh GUID.
        /// </summary>
        private readonly string mFolder = Path.Combine(Path.GetTempPath(), "Evtalor.Tests", Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Deletes the folder and everything in it, database files included.
        /// </summary>
        public void Dispose() => Directory.Delete(mFolder, true);

        private string NewDatabaseFile()
        {
            // The folder is created here rather than in the field initialiser, so it exists only
            // once a test asks for a file.
            Directory.CreateDirectory(mFolder);
            string file = Path.Combine(mFolder, "Store.vdb5");
            CreateVistaDBFile(file);
            return file;
        }

        /// <summary>Makes an empty VistaDB database file (opening a missing one fails, as in VistaDB).</summary>
        internal static void CreateVistaDBFile(string fileName, string password = null) =>
            VistaDBEngine.Connections.OpenDDA().CreateDatabase(fileName, false, password, 0, 0, false).Dispose();

        private static IDbConnection Open(string file, bool readOnly = false)
            => VistaDBSupport.OpenConnection(VistaDBSupport.BuildConnectionString(file, null, readOnly));

        [Fact]
        public void VistaDB_file_is_created_filled_with_identities_read_back_and_its_schema_inspected()
        {
            string file = NewDatabaseFile();
            var modified = new DateTime(2026, 12, 18, 9, 30, 0);
            using (var connection = Open(file))
            {
                Assert.True(File.Exists(file));
                Assert.Equal(DatabaseType.VistaDB, connection.DetermineDatabaseType());
                Assert.False(connection.IsTableDefined("Templates"));
                // Creating a table affects no rows, so ExecuteQuery returns 0.
                Assert.Equal(0, connection.ExecuteQuery(CreateTemplates));
                Assert.True(connection.CreateIndex("Templates", "IX_Templates_Name", "Name"));

                using (var manager = connection.GetTableManager("Templates", forInsertOnly: true))
                {
                    foreach (var name in new[] { "Sales", "Support" })
                    {
                        // With AlwaysAddNewRow the key value 0 is not looked up, and a new row
                        // comes back every time, so isNew is true for both names.
                        manager.GetRowForObject(0, "ID", SaveObjectMode.AlwaysAddNewRow, out DataRow row, out bool isNew);
                        Assert.True(isNew);
                        row.UpdateFieldValue("Name", name);
                        row.UpdateFieldValue("Template_HTML", "<p>" + name + "</p>");
                        row.UpdateFieldValue("Active", true);
                        row.UpdateFieldValue("Modified_Time", modified);
                        manager.AddNewRowToTable(row);
                    }
                    // The row-updated handler is subscribed around CommitChanges; afterwards
                    // LastIdentity holds 2, the ID given to the second of the two rows.
                    manager.SubscribeToRowUpdatedHandler();
                    Assert.True(manager.CommitChanges(true));
                    Assert.Equal(2, manager.LastIdentity);
                    manager.UnsubscribeFromRowUpdatedHandler();
                }

                // @p1 takes the first value after the SQL, here ID 2, which is the second row
                // inserted.
                using (var reader = connection.OpenQueryRead("SELECT * FROM Templates WHERE ID = @p1", 2))
                {
                    Assert.True(reader.Read());
                    Assert.Equal("Support", reader.GetFieldValue<string>("Name"));
                    Assert.Equal("<p>Support</p>", reader.GetFieldValue<string>("Template_HTML"));
                    Assert.True(reader.GetFieldValue<bool>("Active"));
                    // GetDateTimeFieldValue gives back the same value that was written.
                    Assert.Equal(modified, reader.GetDateTimeFieldValue("Modified_Time"));
                    Assert.False(reader.Read());
                }
                Assert.Equal(2, connection.ExecuteQueryScalar<int>("SELECT COUNT(*) FROM Templates WHERE Active = @p1", true));

                // The lower-case name is still found, so the table lookup ignores case.
                Assert.True(connection.IsTableDefined("templates"));
                Assert.True(connection.IsFieldDefined("Templates", "Template_HTML"));
                Assert.False(connection.IsFieldDefined("Templates", "Template_RTF"));
                Assert.True(connection.IsIndexDefined("Templates", "IX_Templates_Name"));
                Assert.False(connection.IsIndexDefined("Templates", "IX_Templates_Active"));
                // The primary key name is the CONSTRAINT name given in the CREATE TABLE text.
                Assert.Equal("PK_Templates", connection.GetPrimaryKeyName("Templates"));
            }
        }

        [Fact]
        public void Date_read_back_as_UTC_keeps_its_milliseconds()
        {
            // The 250 milliseconds must survive storage exactly.
            var modified = new DateTime(2026, 12, 18, 9, 30, 0, 250);
            using (var connection = Open(NewDatabaseFile()))
            {
                connection.ExecuteQuery(CreateTemplates);
                connection.ExecuteQuery("INSERT INTO Templates (Name, Modified_Time) VALUES (@p1, @p2)", "Sales", modified);
                using (var reader = connection.OpenQueryRead("SELECT * FROM Templates"))
                {
                    Assert.True(reader.Read());
                    // DateTime equality compares ticks and ignores Kind, so asking for the UTC
                    // kind leaves the match depending only on the stored ticks, milliseconds
                    // included.
                    Assert.Equal(modified, reader.GetDateTimeFieldValue("Modified_Time", DateTime.MinValue, DateTimeKind.Utc));
                }
            }
        }

        [Fact]
        public void VistaDB_file_opened_read_only_refuses_a_write_and_a_missing_folder_is_reported_not_found()
        {
            string file = NewDatabaseFile();
            using (var connection = Open(file))
            {
                connection.ExecuteQuery(CreateTemplates);
                // Written through an ordinary connection, which is closed before the read-only one
                // opens.
                connection.ExecuteQuery("INSERT INTO Templates (Name, Active) VALUES (@p1, @p2)", "Sales", true);
            }

            using (var readOnly = Open(file, readOnly: true))
            {
                Assert.Equal("Sales", readOnly.ExecuteQueryScalar<string>("SELECT Name FROM Templates WHERE ID = @p1", 1));
                // With null and true as the first two arguments, a refused write returns -2
                // instead of throwing. Both the insert and the delete are refused, and the row
                // count stays 1.
                Assert.Equal(-2, readOnly.ExecuteQuery(null, true, "INSERT INTO Templates (Name, Active) VALUES (@p1, @p2)", "Support", true));
                Assert.Equal(-2, readOnly.ExecuteQuery(null, true, "DELETE FROM Templates"));
                Assert.Equal(1, readOnly.ExecuteQueryScalar<int>("SELECT COUNT(*) FROM Templates"));
            }

            string missing = Path.Combine(Path.GetDirectoryName(file), "missing", "Store.vdb5");
            // Opening a file in a folder that does not exist throws. IsDatabaseNotFound recognises
            // that exception, and the failed open leaves no folder behind.
            var ex = Assert.ThrowsAny<Exception>(() => Open(missing));
            Assert.True(VistaDBSupport.IsDatabaseNotFound(ex));
            Assert.False(Directory.Exists(Path.GetDirectoryName(missing)));
        }

        [Fact]
        public void Schema_upgrade_calls_work_on_VistaDB_with_index_names_per_table()
        {
            using (var connection = Open(NewDatabaseFile()))
            {
                connection.ExecuteQuery(CreateTemplates);
                connection.ExecuteQuery("CREATE TABLE Users (ID nvarchar(50) NOT NULL CONSTRAINT PK_Users PRIMARY KEY, Name nvarchar(255) NULL)");
                // The same index name is accepted on two tables, because index names are checked
                // per table.
                Assert.True(connection.CreateIndex("Templates", "IX_Name", "Name"));
                Assert.True(connection.CreateIndex("Users", "IX_Name", "Name"));
                // GetIndexes also lists the primary key constraint of the table.
                Assert.Equal(new[] { "IX_Name", "PK_Users" }, connection.GetIndexes("Users").OrderBy(n => n));
                // DeleteIndex removes the name only from the table given; the other table's index
                // with that name stays.
                Assert.True(connection.DeleteIndex("Templates", "IX_Name"));
                Assert.False(connection.IsIndexDefined("Templates", "IX_Name"));
                Assert.True(connection.IsIndexDefined("Users", "IX_Name"));
                // The fourth argument is false for the bit field and true for the other two. The
                // defaults for Title and Joined fill the row that is later inserted with only ID
                // and Name.
                Assert.True(connection.AddNewField("Users", "Active", "bit", false, 0));
                Assert.True(connection.AddNewField("Users", "Title", "nvarchar(50)", true, "Not set"));
                Assert.True(connection.AddNewField("Users", "Joined", "datetime", true, new DateTime(2026, 12, 18, 9, 30, 0)));
                connection.ExecuteQuery("INSERT INTO Users (ID, Name) VALUES (@p1, @p2)", "u1", "Alice");
                Assert.Equal("Not set", connection.ExecuteQueryScalar<string>("SELECT Title FROM Users WHERE ID = @p1", "u1"));
                Assert.Equal(new DateTime(2026, 12, 18, 9, 30, 0), connection.ExecuteQueryScalar<DateTime>("SELECT Joined FROM Users WHERE ID = @p1", "u1"));
                // Widening Name and then dropping the table both report success, and the table is
                // then no longer defined.
                Assert.True(connection.ChangeFieldType("Users", "Name", "nvarchar(max)", true));
                Assert.True(connection.DeleteTable("Users"));
                Assert.False(connection.IsTableDefined("Users"));
            }
        }

        [Fact]
        public void DataChangeManager_inserts_updates_and_deletes_a_row_by_SaveObjectMode()
        {
            string file = NewDatabaseFile();
            using (var connection = Open(file))
            {
                connection.ExecuteQuery("CREATE TABLE Settings (Setting nvarchar(255) NOT NULL CONSTRAINT PK_Settings PRIMARY KEY, [Value] nvarchar(max) NULL)");
                connection.ExecuteQuery("INSERT INTO Settings (Setting, [Value]) VALUES (@p1, @p2)", "CurrentVersion", "4.0.0");

                // Insert: the query selects nothing, so RecordSelected gives a new row.
                using (var manager = connection.GetQueryManager("SELECT * FROM Settings WHERE Setting = @p1", "UseStatusFiles"))
                {
                    // The query selects no row for this key, so RecordSelected gives a new row,
                    // which must be filled, added and committed.
                    manager.GetRowForObject("UseStatusFiles", "Setting", SaveObjectMode.RecordSelected, out DataRow row, out bool isNew);
                    Assert.True(isNew);
                    row.UpdateFieldValue("Setting", "UseStatusFiles");
                    row.UpdateFieldValue("Value", "true");
                    manager.AddNewRowToTable(row);
                    Assert.True(manager.CommitChanges(true));
                }

                // Update: LocateRecord finds the row among all loaded ones.
                using (var manager = connection.GetTableManager("Settings"))
                {
                    // LocateRecord searches the loaded table for the key in the Setting column and
                    // returns the existing row, so isNew is false.
                    manager.GetRowForObject("UseStatusFiles", "Setting", SaveObjectMode.LocateRecord, out DataRow row, out bool isNew);
                    Assert.False(isNew);
                    Assert.True(row.UpdateFieldValue("Value", "false"));
                    Assert.True(manager.CommitChanges(true));
                }
                // Only the located row changed; the other setting keeps its value.
                Assert.Equal("false", connection.ExecuteQueryScalar<string>("SELECT [Value] FROM Settings WHERE Setting = @p1", "UseStatusFiles"));
                Assert.Equal("4.0.0", connection.ExecuteQueryScalar<string>("SELECT [Value] FROM Settings WHERE Setting = @p1", "CurrentVersion"));

                // Delete
                using (var manager = connection.GetTableManager("Settings"))
                {
                    // The delete by key is committed through CommitChanges, like the insert and
                    // the update before it.
                    manager.DeleteRowForObject("UseStatusFiles", "Setting");
                    Assert.True(manager.CommitChanges(true));
                }
                Assert.Equal(0, connection.ExecuteQueryScalar<int>("SELECT COUNT(*) FROM Settings WHERE Setting = @p1", "UseStatusFiles"));
                // One row remains: the setting inserted by SQL at the start.
                Assert.Equal(1, connection.ExecuteQueryScalar<int>("SELECT COUNT(*) FROM Settings"));
            }
        }
    }
}
