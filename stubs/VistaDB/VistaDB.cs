// Stand-in for the VistaDB embedded database engine (VistaDB.dll: VistaDB, VistaDB.Provider, VistaDB.DDA), which is
// sold with a licence and not served. Only the members 012 (VistaDBSupport) calls. A VistaDB database file is an SQLite
// database here, reached through Mono.Data.Sqlite; the T-SQL forms the product sends are rewritten into SQLite's.
// As in VistaDB, opening a missing file fails (error 101); only CreateDatabase makes one.
// Files made by the real engine cannot be read. A password is checked (wrong one: error 116) but does not encrypt.
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Evtalor.Stubs.Sqlite;
using Mono.Data.Sqlite;
using VistaDB.DDA;
using VistaDB.Provider;

namespace VistaDB
{
	/// <summary>An error raised by the engine; <see cref="ErrorId"/> is VistaDB's error number (101 file not found,
	/// 116 password not valid).</summary>
	public class VistaDBException : DbException
	{
		public VistaDBException(int errorId, string message, Exception innerException = null)
			: base(message, innerException)
		{
			ErrorId = errorId;
			HResult = unchecked((int)0x80040000) | errorId;
		}

		public int ErrorId { get; }

		public override int ErrorCode => HResult;

		/// <summary>True if this error or one it wraps has the given error number.</summary>
		public bool Contains(long errorId)
		{
			for (Exception ex = this; ex != null; ex = ex.InnerException)
			{
				if (ex is VistaDBException vistaDBException && vistaDBException.ErrorId == errorId)
				{
					return true;
				}
			}
			return false;
		}
	}
}

namespace VistaDB.Diagnostic
{
}

namespace VistaDB.Provider
{
	public enum VistaDBDatabaseOpenMode
	{
		NonexclusiveReadWrite,
		NonexclusiveReadOnly
	}

	public class VistaDBConnectionStringBuilder : DbConnectionStringBuilder
	{
		public string DataSource
		{
			get => TryGetValue("Data Source", out var value) ? Convert.ToString(value) : null;
			set => this["Data Source"] = value;
		}

		public VistaDBDatabaseOpenMode OpenMode
		{
			get => TryGetValue("Open Mode", out var value) ? (VistaDBDatabaseOpenMode)Enum.Parse(typeof(VistaDBDatabaseOpenMode), Convert.ToString(value), true) : VistaDBDatabaseOpenMode.NonexclusiveReadWrite;
			set => this["Open Mode"] = value.ToString();
		}

		public string Password
		{
			get => TryGetValue("Password", out var value) ? Convert.ToString(value) : null;
			set => this["Password"] = value;
		}
	}

	public sealed class VistaDBConnection : SqliteBackedConnection
	{
		public VistaDBConnection()
		{ }

		public VistaDBConnection(string connectionString)
		{
			ConnectionString = connectionString;
		}

		/// <summary>Opens the database file: a missing file gives error 101; a password other than the one the file was
		/// made with gives error 116.</summary>
		protected override SqliteConnection OpenEngine()
		{
			var builder = new VistaDBConnectionStringBuilder { ConnectionString = ConnectionString };
			var fileName = builder.DataSource;
			if (String.IsNullOrWhiteSpace(fileName) || !File.Exists(fileName))
			{
				throw new VistaDBException(101, $"Database file '{fileName}' not found");
			}
			return VistaDBEngine.OpenFile(fileName, builder.Password, builder.OpenMode == VistaDBDatabaseOpenMode.NonexclusiveReadOnly, false);
		}

		protected override DbCommand CreateDbCommand() => new VistaDBCommand { Connection = this };

		/// <summary>As from VistaDB, a primary key is listed under the name its CONSTRAINT clause gave it (SQLite lists
		/// its own name, e.g. sqlite_autoindex_&lt;table&gt;_1), and an index under its name within its table.</summary>
		public override DataTable GetSchema(string collectionName)
		{
			var schema = base.GetSchema(collectionName);
			if (String.Equals(collectionName, "INDEXES", StringComparison.OrdinalIgnoreCase))
			{
				foreach (DataRow row in schema.Rows)
				{
					var table = Convert.ToString(row["TABLE_NAME"]);
					var name = Convert.ToBoolean(row["PRIMARY_KEY"]) ? DeclaredPrimaryKeyName(table) : Convert.ToString(row["INDEX_NAME"]);
					if (name != null)
					{
						row["INDEX_NAME"] = name.StartsWith(table + "$", StringComparison.OrdinalIgnoreCase) ? name.Substring(table.Length + 1) : name;
					}
				}
			}
			return schema;
		}

		private string DeclaredPrimaryKeyName(string tableName)
		{
			using (var command = new SqliteCommand("SELECT sql FROM sqlite_master WHERE type = 'table' AND name = @name", Inner))
			{
				command.Parameters.Add(new SqliteParameter("@name", tableName));
				var match = Regex.Match(Convert.ToString(command.ExecuteScalar()), @"\bCONSTRAINT\s+\[?(\w+)\]?\s+PRIMARY\s+KEY", RegexOptions.IgnoreCase);
				return match.Success ? match.Groups[1].Value : null;
			}
		}

		protected override DbTransaction WrapTransaction(SqliteTransaction transaction) => new VistaDBTransaction(this, transaction);
	}

	public sealed class VistaDBTransaction : SqliteBackedTransaction
	{
		internal VistaDBTransaction(VistaDBConnection connection, SqliteTransaction inner)
			: base(connection, inner)
		{ }
	}

	public sealed class VistaDBParameter : SqliteBackedParameter
	{
		public VistaDBParameter()
		{ }

		public VistaDBParameter(string parameterName, object value)
			: base(parameterName, value)
		{ }
	}

	public sealed class VistaDBCommand : SqliteBackedCommand
	{
		private const string IdentityQuery = "SELECT @@IDENTITY";

		public VistaDBCommand()
		{ }

		public VistaDBCommand(string commandText, VistaDBConnection connection)
		{
			CommandText = commandText;
			Connection = connection;
		}

		public new VistaDBConnection Connection
		{
			get => (VistaDBConnection)DbConnection;
			set => DbConnection = value;
		}

		public new VistaDBTransaction Transaction
		{
			get => (VistaDBTransaction)DbTransaction;
			set => DbTransaction = value;
		}

		protected override DbParameter CreateProviderParameter() => new VistaDBParameter();

		/// <summary>The T-SQL forms the product sends: @@IDENTITY, DROP INDEX .. ON, ALTER COLUMN, nvarchar(max) and the like,
		/// int IDENTITY(seed,step). Adding or dropping a primary key on an existing table (ALTER TABLE .. CONSTRAINT) is
		/// beyond SQLite and fails.</summary>
		protected override string Translate(string commandText)
		{
			if (commandText.Trim().Equals(IdentityQuery, StringComparison.OrdinalIgnoreCase))
			{
				return "SELECT last_insert_rowid()";
			}
			// An index name belongs to its table in T-SQL but to the whole database in SQLite: it is kept as "<table>$<name>".
			var text = Regex.Replace(commandText, @"^(\s*CREATE\s+(?:UNIQUE\s+)?INDEX\s+)\[?(\w+)\]?(\s+ON\s+)\[?(\w+)\]?", "$1[$4$$$2]$3[$4]", RegexOptions.IgnoreCase);
			text = Regex.Replace(text, @"^\s*DROP\s+INDEX\s+\[?(\w+)\]?\s+ON\s+\[?(\w+)\]?\s*$", "DROP INDEX [$2$$$1]", RegexOptions.IgnoreCase);
			// SQLite has no ALTER COLUMN; a declared type there is only an affinity, and the product only widens text or date
			// columns within theirs, so the column is just checked to exist (its nullability stays as made).
			text = Regex.Replace(text, @"^\s*ALTER\s+TABLE\s+(\[[^\]]+\]|\w+)\s+ALTER\s+COLUMN\s+(\[[^\]]+\]|\w+)\s.*$", "SELECT $2 FROM $1 LIMIT 0", RegexOptions.IgnoreCase | RegexOptions.Singleline);
			text = Regex.Replace(text, @"\b(n?)varchar\s*\(\s*max\s*\)", "$1text", RegexOptions.IgnoreCase);
			text = Regex.Replace(text, @"\bvarbinary\s*\(\s*max\s*\)", "blob", RegexOptions.IgnoreCase);
			// A key column numbered by the engine is SQLite's INTEGER PRIMARY KEY; AUTOINCREMENT keeps numbers from being reused.
			text = Regex.Replace(text, @"\bint\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)([^,]*?\bPRIMARY\s+KEY)", "INTEGER$1 AUTOINCREMENT", RegexOptions.IgnoreCase);
			return Regex.Replace(text, @"\bint\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)", "INTEGER", RegexOptions.IgnoreCase);
		}

		/// <summary>The last identity comes back as an int, as from VistaDB.</summary>
		public override object ExecuteScalar()
		{
			var result = base.ExecuteScalar();
			return result is long identity && CommandText.Trim().Equals(IdentityQuery, StringComparison.OrdinalIgnoreCase) ? (object)Convert.ToInt32(identity) : result;
		}
	}

	public delegate void VistaDBRowUpdatedEventHandler(object sender, VistaDBRowUpdatedEventArgs e);

	public sealed class VistaDBRowUpdatedEventArgs : RowUpdatedEventArgs
	{
		public VistaDBRowUpdatedEventArgs(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
			: base(dataRow, command, statementType, tableMapping)
		{ }

		public new VistaDBCommand Command => (VistaDBCommand)base.Command;
	}

	public sealed class VistaDBDataAdapter : DbDataAdapter
	{
		public VistaDBDataAdapter(VistaDBCommand selectCommand)
		{
			SelectCommand = selectCommand;
		}

		public event VistaDBRowUpdatedEventHandler RowUpdated;

		/// <summary>Raised before each row is sent; the command builder supplies the command here.</summary>
		internal event EventHandler<RowUpdatingEventArgs> RowUpdating;

		protected override RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
			=> new VistaDBRowUpdatedEventArgs(dataRow, command, statementType, tableMapping);

		protected override void OnRowUpdated(RowUpdatedEventArgs value) => RowUpdated?.Invoke(this, (VistaDBRowUpdatedEventArgs)value);

		protected override void OnRowUpdating(RowUpdatingEventArgs value) => RowUpdating?.Invoke(this, value);
	}

	/// <summary>Builds the INSERT, UPDATE and DELETE commands of an adapter from its SELECT (ADO.NET's own builder).</summary>
	public sealed class VistaDBCommandBuilder : DbCommandBuilder
	{
		public VistaDBCommandBuilder(VistaDBDataAdapter adapter)
		{
			DataAdapter = adapter;
		}

		protected override void ApplyParameterInfo(DbParameter parameter, DataRow row, StatementType statementType, bool whereClause)
		{ }

		protected override string GetParameterName(int parameterOrdinal) => "@param" + parameterOrdinal;

		protected override string GetParameterName(string parameterName) => "@" + parameterName;

		protected override string GetParameterPlaceholder(int parameterOrdinal) => GetParameterName(parameterOrdinal);

		protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
		{
			if (adapter == DataAdapter)
			{
				((VistaDBDataAdapter)adapter).RowUpdating -= Adapter_RowUpdating;
			}
			else
			{
				((VistaDBDataAdapter)adapter).RowUpdating += Adapter_RowUpdating;
			}
		}

		private void Adapter_RowUpdating(object sender, RowUpdatingEventArgs e) => RowUpdatingHandler(e);
	}
}

namespace VistaDB.DDA
{
	public delegate void OperationCallbackDelegate(IVistaDBOperationCallbackStatus status);

	public interface IVistaDBOperationCallbackStatus
	{
		int Progress { get; }
		string Message { get; }
		string Operation { get; }
		string ObjectName { get; }
	}

	/// <summary>A database opened through direct data access.</summary>
	public interface IVistaDBDatabase : IDisposable
	{
	}

	/// <summary>Direct data access: whole-file operations.</summary>
	public interface IVistaDBDDA
	{
		/// <summary>Makes a new, empty database file (error if the file exists), kept under the given password.</summary>
		IVistaDBDatabase CreateDatabase(string fileName, bool stayExclusive, string encryptionPhrase, int pageSize, int LCID, bool caseSensitive);

		void RepairDatabase(string fileName, string encryptionPhrase, OperationCallbackDelegate callback);

		void PackDatabase(string fileName, string encryptionPhrase, bool backup, OperationCallbackDelegate callback);
	}

	public interface IVistaDBEngineConnections
	{
		IVistaDBDDA OpenDDA();
	}

	public static class VistaDBEngine
	{
		public static IVistaDBEngineConnections Connections { get; } = new EngineConnections();

		/// <summary>Opens (or creates) the SQLite file of a VistaDB database and checks its password: the file keeps a
		/// hash of the password it was made with in SQLite's application_id (0 = none).</summary>
		internal static SqliteConnection OpenFile(string fileName, string password, bool readOnly, bool create)
		{
			int key = 0;
			if (!String.IsNullOrEmpty(password))
			{
				using (var sha = SHA256.Create())
				{
					key = BitConverter.ToInt32(sha.ComputeHash(Encoding.UTF8.GetBytes(password)), 0) | 1;
				}
			}

			var connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = fileName, ReadOnly = readOnly }.ConnectionString);
			connection.Open();
			using (var command = connection.CreateCommand())
			{
				command.CommandText = create ? $"PRAGMA application_id = {key}" : "PRAGMA application_id";
				var stored = create ? key : Convert.ToInt32(command.ExecuteScalar());
				if (create)
				{
					command.ExecuteNonQuery();
				}
				if (stored != key)
				{
					connection.Dispose();
					throw new VistaDBException(116, $"Password not valid for database '{fileName}'");
				}
			}
			return connection;
		}

		private sealed class EngineConnections : IVistaDBEngineConnections
		{
			public IVistaDBDDA OpenDDA() => new DirectDataAccess();
		}

		private sealed class Status : IVistaDBOperationCallbackStatus
		{
			public int Progress { get; set; }
			public string Message { get; set; }
			public string Operation { get; set; }
			public string ObjectName { get; set; }
		}

		private sealed class Database : IVistaDBDatabase
		{
			private readonly SqliteConnection _connection;

			internal Database(SqliteConnection connection) => _connection = connection;

			public void Dispose() => _connection.Dispose();
		}

		private sealed class DirectDataAccess : IVistaDBDDA
		{
			public IVistaDBDatabase CreateDatabase(string fileName, bool stayExclusive, string encryptionPhrase, int pageSize, int LCID, bool caseSensitive)
			{
				if (File.Exists(fileName))
				{
					throw new IOException($"Database file '{fileName}' already exists");
				}
				return new Database(OpenFile(fileName, encryptionPhrase, false, true));
			}

			/// <summary>Checks the file (integrity_check) and rebuilds it (VACUUM); damage SQLite reports is raised.</summary>
			public void RepairDatabase(string fileName, string encryptionPhrase, OperationCallbackDelegate callback)
			{
				Rebuild("Repair", fileName, encryptionPhrase, callback, true);
			}

			/// <summary>Rebuilds the file (VACUUM); with backup, the file as it was is kept as "&lt;file&gt;.backupCopy".</summary>
			public void PackDatabase(string fileName, string encryptionPhrase, bool backup, OperationCallbackDelegate callback)
			{
				if (backup)
				{
					File.Copy(fileName, fileName + ".backupCopy", true);
				}
				Rebuild("Pack", fileName, encryptionPhrase, callback, false);
			}

			private static void Rebuild(string operation, string fileName, string encryptionPhrase, OperationCallbackDelegate callback, bool check)
			{
				if (!File.Exists(fileName))
				{
					throw new VistaDBException(101, $"Database file '{fileName}' not found");
				}
				callback?.Invoke(new Status { Operation = operation, ObjectName = fileName, Progress = 0 });
				using (var connection = OpenFile(fileName, encryptionPhrase, false, false))
				using (var command = connection.CreateCommand())
				{
					if (check)
					{
						command.CommandText = "PRAGMA integrity_check";
						var result = Convert.ToString(command.ExecuteScalar());
						if (!String.Equals(result, "ok", StringComparison.OrdinalIgnoreCase))
						{
							throw new VistaDBException(0, $"Database '{fileName}' is damaged: {result}");
						}
					}
					command.CommandText = "VACUUM";
					command.ExecuteNonQuery();
				}
				callback?.Invoke(new Status { Operation = operation, ObjectName = fileName, Progress = 100 });
			}
		}
	}
}
