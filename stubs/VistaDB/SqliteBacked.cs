// Stand-in plumbing shared by the VistaDB (stubs/VistaDB) and Devart Oracle (stubs/Devart) stand-ins: ADO.NET
// connection, command, parameter and transaction classes that hand the work to SQLite through Mono.Data.Sqlite
// (Debian's Mono, system libsqlite3). Mono.Data.Sqlite's classes are sealed, so they are wrapped, not derived from.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace Evtalor.Stubs.Sqlite
{
	/// <summary>A connection whose engine is an SQLite connection opened by the provider stand-in.</summary>
	public abstract class SqliteBackedConnection : DbConnection
	{
		internal SqliteConnection Inner { get; private set; }

		public override string ConnectionString { get; set; }
		public override string Database => "main";
		public override string DataSource => Inner?.DataSource;
		public override string ServerVersion => Inner?.ServerVersion ?? String.Empty;
		public override ConnectionState State => Inner?.State ?? ConnectionState.Closed;

		/// <summary>Opens the SQLite connection that does the provider's work.</summary>
		protected abstract SqliteConnection OpenEngine();

		public override void Open()
		{
			if (State != ConnectionState.Open)
			{
				Inner = OpenEngine();
			}
		}

		public override void Close() => Inner?.Close();

		public override void ChangeDatabase(string databaseName) => throw new NotSupportedException("A database file holds one database");

		public override DataTable GetSchema(string collectionName) => Inner.GetSchema(collectionName);

		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
		{
			// SQLite knows two levels: the weaker ones read committed, the others serializable.
			var level = isolationLevel == IsolationLevel.ReadUncommitted || isolationLevel == IsolationLevel.ReadCommitted ? IsolationLevel.ReadCommitted : IsolationLevel.Serializable;
			return WrapTransaction(Inner.BeginTransaction(level));
		}

		protected abstract DbTransaction WrapTransaction(SqliteTransaction transaction);

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				Inner?.Dispose();
			}
			base.Dispose(disposing);
		}
	}

	/// <summary>A transaction over the SQLite transaction of its connection.</summary>
	public abstract class SqliteBackedTransaction : DbTransaction
	{
		private readonly SqliteBackedConnection mConnection;

		internal SqliteTransaction Inner { get; }

		protected SqliteBackedTransaction(SqliteBackedConnection connection, SqliteTransaction inner)
		{
			mConnection = connection;
			Inner = inner;
		}

		protected override DbConnection DbConnection => mConnection;
		public override IsolationLevel IsolationLevel => Inner.IsolationLevel;
		public override void Commit() => Inner.Commit();
		public override void Rollback() => Inner.Rollback();

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				Inner.Dispose();
			}
			base.Dispose(disposing);
		}
	}

	/// <summary>A command that runs its (translated) text as an SQLite command on the connection's engine.</summary>
	public abstract class SqliteBackedCommand : DbCommand
	{
		private readonly SqliteBackedParameterCollection mParameters = new SqliteBackedParameterCollection();
		private SqliteCommand mInner;

		public override string CommandText { get; set; }
		public override int CommandTimeout { get; set; } = 30;
		public override CommandType CommandType { get; set; } = CommandType.Text;
		public override bool DesignTimeVisible { get; set; }
		public override UpdateRowSource UpdatedRowSource { get; set; }
		protected override DbConnection DbConnection { get; set; }
		protected override DbTransaction DbTransaction { get; set; }
		protected override DbParameterCollection DbParameterCollection => mParameters;

		/// <summary>Rewrites the provider's SQL dialect into SQLite's.</summary>
		protected virtual string Translate(string commandText) => commandText;

		protected abstract DbParameter CreateProviderParameter();

		protected override DbParameter CreateDbParameter() => CreateProviderParameter();

		public override void Cancel() => mInner?.Cancel();

		/// <summary>
		/// Does nothing. Each execution builds a fresh SqliteCommand in Bind, so nothing prepared
		/// here could be reused anyway.
		/// </summary>
		public override void Prepare()
		{ }

		private SqliteCommand Bind()
		{
			if (CommandType != CommandType.Text)
			{
				throw new NotSupportedException("Only text commands are supported");
			}
			var connection = DbConnection as SqliteBackedConnection;
			if (connection == null || connection.State != ConnectionState.Open)
			{
				throw new InvalidOperationException("The command needs an open connection");
			}

			mInner?.Dispose();
			mInner = new SqliteCommand(Translate(CommandText), connection.Inner)
			{
				CommandTimeout = CommandTimeout,
				Transaction = (DbTransaction as SqliteBackedTransaction)?.Inner
			};
			// Only each parameter's name and value reach SQLite. Direction, DbType and Size are
			// ignored, so output and return-value parameters never receive a value, unlike ADO.NET
			// providers that fill them after execution.
			foreach (DbParameter parameter in mParameters)
			{
				var value = parameter.Value ?? DBNull.Value;
				// Enumerations are stored as their numbers, as the ADO.NET providers do.
				if (value is Enum)
				{
					value = Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()));
				}
				mInner.Parameters.Add(new SqliteParameter(parameter.ParameterName, value));
			}
			return mInner;
		}

		public override int ExecuteNonQuery() => Bind().ExecuteNonQuery();

		public override object ExecuteScalar() => Bind().ExecuteScalar();

		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => Bind().ExecuteReader(behavior);

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				mInner?.Dispose();
				mInner = null;
			}
			base.Dispose(disposing);
		}
	}

	/// <summary>A named value for a command; bound to SQLite when the command runs.</summary>
	public class SqliteBackedParameter : DbParameter
	{
		private DbType? mDbType;

		public SqliteBackedParameter()
		{ }

		public SqliteBackedParameter(string parameterName, object value)
		{
			ParameterName = parameterName;
			Value = value;
		}

		public override DbType DbType { get => mDbType ?? DbType.Object; set => mDbType = value; }
		public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
		public override bool IsNullable { get; set; }
		public override string ParameterName { get; set; }
		public override int Size { get; set; }
		public override string SourceColumn { get; set; }
		public override bool SourceColumnNullMapping { get; set; }
		public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;
		public override object Value { get; set; }
		public override void ResetDbType() => mDbType = null;
	}

	/// <summary>The parameters of a <see cref="SqliteBackedCommand"/>.</summary>
	public class SqliteBackedParameterCollection : DbParameterCollection
	{
		private readonly List<DbParameter> mItems = new List<DbParameter>();

		public override int Count => mItems.Count;
		public override object SyncRoot => ((ICollection)mItems).SyncRoot;

		public override int Add(object value)
		{
			mItems.Add((DbParameter)value);
			return mItems.Count - 1;
		}

		public override void AddRange(Array values)
		{
			foreach (var value in values)
			{
				Add(value);
			}
		}

		public override void Clear() => mItems.Clear();
		public override bool Contains(object value) => mItems.Contains((DbParameter)value);
		public override bool Contains(string value) => IndexOf(value) >= 0;
		public override void CopyTo(Array array, int index) => ((ICollection)mItems).CopyTo(array, index);
		public override IEnumerator GetEnumerator() => mItems.GetEnumerator();
		public override int IndexOf(object value) => mItems.IndexOf((DbParameter)value);
		/// <summary>
		/// Names match without regard to case, and the first match wins when a name is added twice.
		/// The string overloads of RemoveAt, GetParameter and SetParameter pass the -1 of an
		/// unknown name straight to the list, which throws ArgumentOutOfRangeException rather than
		/// a provider-specific error.
		/// </summary>
		public override int IndexOf(string parameterName) => mItems.FindIndex(p => String.Equals(p.ParameterName, parameterName, StringComparison.OrdinalIgnoreCase));
		public override void Insert(int index, object value) => mItems.Insert(index, (DbParameter)value);
		public override void Remove(object value) => mItems.Remove((DbParameter)value);
		public override void RemoveAt(int index) => mItems.RemoveAt(index);
		public override void RemoveAt(string parameterName) => mItems.RemoveAt(IndexOf(parameterName));
		protected override DbParameter GetParameter(int index) => mItems[index];
		protected override DbParameter GetParameter(string parameterName) => mItems[IndexOf(parameterName)];
		protected override void SetParameter(int index, DbParameter value) => mItems[index] = value;
		protected override void SetParameter(string parameterName, DbParameter value) => mItems[IndexOf(parameterName)] = value;
	}
}
