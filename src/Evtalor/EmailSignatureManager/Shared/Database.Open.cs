/*
 * Opens a connection described by DatabaseSettings. Jet and SQL Server connect strings are built
 * from template constants, with fields filled in from the settings. VistaDB and Oracle are handed
 * to their support classes. Every path returns an OpenConnectionResult carrying the flag, the
 * connection object (which may be null or not open) and the options used.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using Evtalor.Common;
using Evtalor.DataAccessShared;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.ExceptionHandling;

namespace Evtalor.EmailSignatureManager.Shared
{
	public static partial class Database
	{
		/// <summary>
		/// Builds the connect string for the settings' connection type, opens the connection and maps a failure to
		/// the flag the callers act on. Connection types that are not databases give Failure. A failure's exception is also
		/// reported to the ExceptionManager (DatabaseTester's handler takes its message from there; with no handler it comes
		/// back as UnhandledException, which the Store turns into Failure).
		/// </summary>
		public static OpenConnectionResult OpenConnection(DatabaseSettings settings, OpenConnectionOptions options, OperationBase parentOperation)
		{
			Guard.NotNull(nameof(settings), settings);
			// A null options argument means OpenConnectionOptions.Default.
			options = options ?? OpenConnectionOptions.Default;

			// Stays Failure unless an open connection is confirmed below, so the default branch
			// leaves it at Failure.
			var flag = OpenConnectionResultFlag.Failure;
			IDbConnection connection = null;
			Exception failure = null;
			using (var operation = new SharedOperation(nameof(Database), nameof(OpenConnection), parentOperation))
			{
				try
				{
					// Truncated to whole seconds, so 1.9 s gives 1 and anything under a second
					// gives 0. For SQL Server, 0 picks the template without a timeout.
					int timeOut = (int)options.TimeOut.TotalSeconds;
					switch (settings.Type)
					{
						case ConnectionType.Jet:
						{
							// Four templates, chosen by process bitness and read-only mode. The
							// timeout is not used for Jet.
							string connectString = Environment.Is64BitProcess
								? (options.ReadOnly ? Constants.CONNECT_STRING_MSJET_X64_READ_ONLY : Constants.CONNECT_STRING_MSJET_X64)
								: (options.ReadOnly ? Constants.CONNECT_STRING_MSJET_X86_READ_ONLY : Constants.CONNECT_STRING_MSJET_X86);
							connectString = SetConnectionStringField(connectString, Constants.CONNECT_STRING_FIELD_DATABASE, settings.DatabaseName);
							connection = new OleDbConnection(connectString);
							connection.Open();
							break;
						}

						case ConnectionType.SqlServer_WindowsAuthentication:
						case ConnectionType.SqlServer_SqlServerAuthentication:
						{
							bool windows = settings.Type == ConnectionType.SqlServer_WindowsAuthentication;
							// For example, Windows authentication with a 30 s timeout uses
							// CONNECT_STRING_MSSQL_WINDOWS_AUTHENTICATION_WITH_TIMEOUT, and 30 is
							// then written into the timeout field.
							string connectString = windows
								? (timeOut > 0 ? Constants.CONNECT_STRING_MSSQL_WINDOWS_AUTHENTICATION_WITH_TIMEOUT : Constants.CONNECT_STRING_MSSQL_WINDOWS_AUTHENTICATION)
								: (timeOut > 0 ? Constants.CONNECT_STRING_MSSQL_SQL_SERVER_AUTHENTICATION_WITH_TIMEOUT : Constants.CONNECT_STRING_MSSQL_SQL_SERVER_AUTHENTICATION);
							connectString = SetConnectionStringField(connectString, Constants.CONNECT_STRING_FIELD_SERVER, settings.ServerName);
							connectString = SetConnectionStringField(connectString, Constants.CONNECT_STRING_FIELD_DATABASE, settings.DatabaseName);
							connectString = SetConnectionStringField(connectString, Constants.CONNECT_STRING_FIELD_USER, settings.UserName);
							connectString = SetConnectionStringField(connectString, Constants.CONNECT_STRING_FIELD_PASSWORD, settings.Password);
							connectString = SetConnectionStringField(connectString, Constants.CONNECT_STRING_FIELD_TIMEOUT, timeOut);
							var sqlConnection = new SqlConnection(connectString);
							// Assigned before Open, so if Open throws, the result still carries
							// this unopened connection object.
							connection = sqlConnection;
							sqlConnection.Open();
							// Runs only after Open succeeds, because both calls need a live
							// connection.
							sqlConnection.SetNoCountOff(operation);
							sqlConnection.ReportExtendedInformationTo(operation);
							break;
						}

						case ConnectionType.VistaDB:
							connection = VistaDBSupport.OpenConnection(VistaDBSupport.BuildConnectionString(settings.DatabaseName, settings.Password, options.ReadOnly));
							break;

						case ConnectionType.OracleDirect:
						case ConnectionType.OracleClient:
							connection = OracleSupport.OpenConnection(OracleSupport.BuildConnectionString(settings.ServerName, settings.DatabaseName,
								settings.UserName, settings.Password, settings.Type == ConnectionType.OracleDirect));
							break;

						default:
							operation.Error("Connection type '" + settings.Type.ToEnglishName() + "' is not a database");
							break;
					}

					// A connection that exists but is not Open still leaves the flag at Failure.
					if (connection != null && connection.State == ConnectionState.Open)
					{
						flag = OpenConnectionResultFlag.Success;
					}
				}
				catch (SqlException ex)
				{
					failure = ex;
					// SQL Server and OLE DB errors map to a flag through their Handle extensions.
					// Any other exception is tested for VistaDB's not-found and authentication
					// cases.
					flag = ex.Handle(operation);
				}
				catch (OleDbException ex)
				{
					failure = ex;
					flag = ex.Handle(operation);
				}
				catch (Exception ex)
				{
					failure = ex;
					operation.HandleException(ex, "Failed to open the database connection");
					flag = VistaDBSupport.IsDatabaseNotFound(ex) ? OpenConnectionResultFlag.DatabaseNotFound
						: VistaDBSupport.IsAuthenticationError(ex) ? OpenConnectionResultFlag.AuthenticationError
						: OpenConnectionResultFlag.Failure;
				}
			}

			// Reported after the operation's using block has closed, so this happens once the
			// operation has been disposed.
			if (failure != null)
			{
				ExceptionManager.HandleFrameworkException(failure);
			}

			// The connection is returned whatever the flag, so callers must check the flag before
			// using it.
			return new OpenConnectionResult(flag, connection, options);
		}
	}
}
