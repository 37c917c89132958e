// Stand-in for Devart dotConnect for Oracle (Devart.Data.Oracle), a licensed provider that is not served, and for the
// Oracle server it reaches. Only the members 012 (OracleSupport) calls. Each server/SID is an SQLite database file on
// this machine (<local application data>/Devart.Oracle/<server>[_<port>]/<SID>.db, made on first use), reached through
// the SQLite-backed plumbing in stubs/VistaDB/SqliteBacked.cs. User name and password are not checked.
using System;
using System.Data.Common;
using System.IO;
using Evtalor.Stubs.Sqlite;
using Mono.Data.Sqlite;

namespace Devart.Data.Oracle
{
	public class OracleConnectionStringBuilder : DbConnectionStringBuilder
	{
		public bool Direct
		{
			get => TryGetValue("Direct", out var value) && Convert.ToBoolean(value);
			set => this["Direct"] = value;
		}

		public int Port
		{
			get => TryGetValue("Port", out var value) ? Convert.ToInt32(value) : 0;
			set => this["Port"] = value;
		}

		public string Server
		{
			get => TryGetValue("Server", out var value) ? Convert.ToString(value) : null;
			set => this["Server"] = value;
		}

		public string Sid
		{
			get => TryGetValue("SID", out var value) ? Convert.ToString(value) : null;
			set => this["SID"] = value;
		}

		public string UserId
		{
			get => TryGetValue("User Id", out var value) ? Convert.ToString(value) : null;
			set => this["User Id"] = value;
		}

		public string Password
		{
			get => TryGetValue("Password", out var value) ? Convert.ToString(value) : null;
			set => this["Password"] = value;
		}
	}

	public sealed class OracleConnection : SqliteBackedConnection
	{
		public OracleConnection(string connectionString)
		{
			ConnectionString = connectionString;
		}

		protected override SqliteConnection OpenEngine()
		{
			var builder = new OracleConnectionStringBuilder { ConnectionString = ConnectionString };
			// A blank Server or SID falls back to localhost or ORCL here, and Direct is never
			// read, so both modes open the same file; in Devart, Direct chooses between its own
			// TCP connection and one through the Oracle client.
			var server = String.IsNullOrWhiteSpace(builder.Server) ? "localhost" : builder.Server;
			var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Devart.Oracle",
				builder.Port > 0 ? server + "_" + builder.Port : server);
			Directory.CreateDirectory(folder);
			var sid = String.IsNullOrWhiteSpace(builder.Sid) ? "ORCL" : builder.Sid;
			var connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = Path.Combine(folder, sid + ".db") }.ConnectionString);
			connection.Open();
			return connection;
		}

		protected override DbCommand CreateDbCommand() => new OracleCommand(null, this);

		protected override DbTransaction WrapTransaction(SqliteTransaction transaction) => new OracleTransaction(this, transaction);
	}

	public sealed class OracleTransaction : SqliteBackedTransaction
	{
		internal OracleTransaction(OracleConnection connection, SqliteTransaction inner)
			: base(connection, inner)
		{ }
	}

	public sealed class OracleParameter : SqliteBackedParameter
	{
		public OracleParameter()
		{ }

		public OracleParameter(string parameterName, object value)
			: base(parameterName, value)
		{ }
	}

	public sealed class OracleCommand : SqliteBackedCommand
	{
		public OracleCommand(string commandText, OracleConnection connection)
		{
			CommandText = commandText;
			DbConnection = connection;
		}

		public new OracleTransaction Transaction
		{
			get => (OracleTransaction)DbTransaction;
			set => DbTransaction = value;
		}

		protected override DbParameter CreateProviderParameter() => new OracleParameter();
	}
}
