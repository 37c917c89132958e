using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Reflection;
using Evtalor.Common;
using Evtalor.DataAccessShared.Operations;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.Enumerations;
using VistaDB;
using VistaDB.DDA;
using VistaDB.Diagnostic;
using VistaDB.Provider;

namespace Evtalor.DataAccessShared
{
	/// <summary>
	/// An exception raise by the VistaDBEngine implementation using standard ADO.NET
	/// providers.
	/// </summary>
	public class VistaDBEngineException : Exception
	{
		/// <summary>
		/// The inner exception's message is copied, so callers see the original text and can still
		/// reach the original exception through InnerException.
		/// </summary>
		internal VistaDBEngineException( Exception ex )
		: base( ex.Message, ex )
		{}
		/// <summary>
		/// Determine if the exception is due to a missing VistaDB assembly
		/// </summary>
		/// <param name="ex">The exception received</param>
		/// <returns>True if the exception is due to a missing VistaDB assembly.</returns>
		internal static bool IsMissingVistaDBAssembly( Exception ex )
		{
			bool returnValue = false;
			if( ex is FileNotFoundException fileNotFoundException )
			{
				try
				{
					AssemblyName name = new AssemblyName( fileNotFoundException.FileName );
					// Only FileNotFoundException for an assembly whose name starts with "VistaDB."
					// counts. A FileName that is not a valid assembly name makes the constructor
					// throw, and that is treated as not missing.
					returnValue = name.Name.StartsWith( "VistaDB.", StringComparison.OrdinalIgnoreCase );
				}
				catch
				{}
			}
			return returnValue;
		}
	}

	/// <summary>
	/// A wrapper class to encapsulate the VistaDB, ADO.NET, Entity Framework libraries and all specific
	/// features and functions required by Evtalor.
	/// <remarks>
	/// The VistaDB assemblies are added at runtime via the installer as they are only distributed
	/// as part of the VistaDB redistributable package and the VistaDB Runtime NuGet library is only
	/// supplied with a licensed copy of the VistaDB 32-bit or 64-bit release suite.
	/// </remarks>
	/// </summary>
	public static class VistaDBSupport
	{
		#region Status Check Indicators
		/// <summary>
		/// A flag to check for the presence of the VistaDB assembly
		/// </summary>
		internal static bool IsAssemblyMissing { get; set; } = false;
		#endregion

		#region Public APIs
		/// <summary>
		/// Build an adapter-specific connection string.
		/// </summary>
		/// <param name="fileName">The name of the file to use.</param>
		/// <param name="password">The password to apply when opening the database.</param>
		/// <param name="readOnly">True to open in read only mode, False (default) for read/write.</param>
		/// <remarks>Uses VistaDB's licensed solution for connection string building.</remarks>
		/// <returns>A valid connection string for use in creating an adapter instance, or
		/// null if the VistaDB assembly is missing. If the VistaDB assembly is missing, then
		/// <see cref="IsAssemblyMissing"/> will be <b>true</b>.
		/// </returns>
		public static string BuildConnectionString( string fileName, string password = null, bool readOnly = false )
		{
			string result = null;
			// Each public entry point follows the same rule. Once IsAssemblyMissing is set, it
			// stays set for the rest of the process, and later calls return their default without
			// touching VistaDB types.
			if( !IsAssemblyMissing )
			{
				try
				{
					result = BuildConnectionStringImplementation( fileName, password, readOnly );
				}
				catch( Exception ex )
				{
					// The flag is overwritten on every failure. Only an exception that is not a
					// missing assembly is rethrown, wrapped in VistaDBEngineException.
					IsAssemblyMissing = VistaDBEngineException.IsMissingVistaDBAssembly( ex );
					if( !IsAssemblyMissing )
					{
						throw new VistaDBEngineException( ex );
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Open a connection for the specified database
		/// </summary>
		/// <param name="connectionString">A valid connection string</param>
		/// <returns>An open interface connection to the specified database, or
		/// null if the VistaDB assembly is missing. If the VistaDB assembly is missing, then
		/// <see cref="IsAssemblyMissing"/> will be <b>true</b>.</returns>
		public static IDbConnection OpenConnection( string connectionString )
		{
			IDbConnection result = null;
			if( !IsAssemblyMissing )
			{
				try
				{
					result = OpenConnectionImplementation( connectionString );
				}
				catch( Exception ex )
				{
					IsAssemblyMissing = VistaDBEngineException.IsMissingVistaDBAssembly( ex );
					if( !IsAssemblyMissing )
					{
						throw new VistaDBEngineException( ex );
					}
				}
			}
			return result;
		}

		internal static bool IsTableDefined( IDbConnection connection, string tableName )
		{
			bool result = false;
			if( !IsAssemblyMissing )
			{
				try
				{
					result = IsTableDefinedImplementation( connection, tableName );
				}
				catch( Exception ex )
				{
					IsAssemblyMissing = VistaDBEngineException.IsMissingVistaDBAssembly( ex );
					if( !IsAssemblyMissing )
					{
						throw new VistaDBEngineException( ex );
					}
				}
			}
			return result;
		}

		internal static bool IsFieldDefined( IDbConnection connection, string tableName, string fieldName )
		{
			bool result = false;
			if( !IsAssemblyMissing )
			{
				try
				{
					result = IsFieldDefinedImplementation( connection, tableName, fieldName );
				}
				catch( Exception ex )
				{
					IsAssemblyMissing = VistaDBEngineException.IsMissingVistaDBAssembly( ex );
					if( !IsAssemblyMissing )
					{
						throw new VistaDBEngineException( ex );
					}
				}
			}
			return result;
		}

		internal static List<string> GetIndexes( IDbConnection connection, string tableName )
		{
			// A null result means the assembly is missing or the connection is not a VistaDB
			// connection. An empty list means the table has no indexes.
			List<string> result = null;
			if( !IsAssemblyMissing )
			{
				try
				{
					result = GetIndexesImplementation( connection, tableName );
				}
				catch( Exception ex )
				{
					IsAssemblyMissing = VistaDBEngineException.IsMissingVistaDBAssembly( ex );
					if( !IsAssemblyMissing )
					{
						throw new VistaDBEngineException( ex );
					}
				}
			}
			return result;
		}

		internal static string GetPrimaryKeyName( IDbConnection connection, string tableName )
		{
			string result = null;
			if( !IsAssemblyMissing )
			{
				try
				{
					result = GetPrimaryKeyNameImplementation( connection, tableName );
				}
				catch( Exception ex )
				{
					IsAssemblyMissing = VistaDBEngineException.IsMissingVistaDBAssembly( ex );
					if( !IsAssemblyMissing )
					{
						throw new VistaDBEngineException( ex );
					}
				}
			}
			return result;
		}

		internal static bool SubscribeToRowUpdatedHandler( DataChangeManager manager )
		{
			bool result = false;
			if( !IsAssemblyMissing )
			{
				try
				{
					// Creating the manager is what first loads the VistaDB types, which is why it
					// sits inside the try. The result is true only when the subscription was made.
					manager.RowUpdatedManager = new VistaDBRowUpdatedManager( manager );
					result = true;
				}
				catch( Exception ex )
				{
					IsAssemblyMissing = VistaDBEngineException.IsMissingVistaDBAssembly( ex );
					if( !IsAssemblyMissing )
					{
						throw new VistaDBEngineException( ex );
					}
				}
			}
			return result;
		}

		/// <summary>
		/// This has no assembly guard. It only calls Release on a manager that already exists, and
		/// clears the reference so that a second call does nothing.
		/// </summary>
		internal static void UnsubscribeFromRowUpdatedHandler( DataChangeManager manager )
		{
			var rowUpdatedManager = manager.RowUpdatedManager;
			if( rowUpdatedManager != null )
			{
				rowUpdatedManager.Release();
				manager.RowUpdatedManager = null;
			}
		}

		#endregion

		#region VistaDB Specific Functions
		private static string BuildConnectionStringImplementation( string fileName, string password, bool readOnly )
		{
			var builder = new VistaDBConnectionStringBuilder();
			builder.DataSource = fileName;
			// Both modes are non-exclusive, so other connections can open the same file at the
			// same time.
			builder.OpenMode = readOnly ? VistaDBDatabaseOpenMode.NonexclusiveReadOnly : VistaDBDatabaseOpenMode.NonexclusiveReadWrite;
			// A blank password is left unset rather than stored as an empty value.
			if( !String.IsNullOrWhiteSpace( password ) )
			{
				builder.Password = password;
			}
			return builder.ConnectionString;
		}
		
		private static VistaDBConnection OpenConnectionImplementation( string connectionString )
		{
			VistaDBConnection connection = new VistaDBConnection( connectionString );
			try
			{
				connection.Open();
			}
			catch
			{
				connection.Dispose();
				throw;
			}
			
			return connection;
		}
			
		internal static bool IsVistaDBConnectionImplementation( IDbConnection connection )
		{
			return connection is VistaDBConnection;
		}

		internal static bool IsVistaDBCommandImplementation( IDbCommand command )
		{
			return command is VistaDBCommand;
		}

		internal static bool IsVistaDBAdapterImplementation( IDataAdapter adapter )
		{
			return adapter is VistaDBDataAdapter;
		}

		internal static VistaDBCommand BuildVistaDBCommandImplementation( IDbConnection connection, IDbTransaction transaction, string query, params Object[] parameters )
		{
			VistaDBCommand command = null;
			if( connection is VistaDBConnection vistaDBConnection )
			{
				command = new VistaDBCommand( query, vistaDBConnection );
				command.CommandType = CommandType.Text;

				command.AssignTransaction( transaction );
				command.AddParametersToCommand( parameters );
				// The timeout is applied last, after the command text, transaction and parameters
				// are set.
				command.ApplyTimeout( nameof( command ) );
			}
			return command;
		}

		internal static VistaDBDataAdapter BuildVistaDBDataAdapterImplementation( IDbCommand command, DataSet dataSet, bool forInsertOnly )
		{
			VistaDBDataAdapter adapter = null;
			if( command is VistaDBCommand vistaDBCommand )
			{
				adapter = new VistaDBDataAdapter( vistaDBCommand );
				VistaDBCommandBuilder builder = new VistaDBCommandBuilder( adapter );
				// Square-bracket quoting lets the generated INSERT, UPDATE and DELETE statements
				// handle names that contain spaces or reserved words.
				builder.QuotePrefix = "[";
				builder.QuoteSuffix = "]";
				// With OverwriteChanges, the generated updates do not compare original values, so
				// the last writer wins.
				builder.ConflictOption = ConflictOption.OverwriteChanges;

				if( forInsertOnly )
				{
					// Insert-only use fetches just one row, starting at record 1, into the "Table"
					// table. That is enough to load the schema without reading the whole result.
					adapter.Fill( dataSet, 1, 1, "Table" );
				}
				else
				{
					adapter.Fill( dataSet );
				}
			}
			return adapter;
		}

		internal static bool IsTableDefinedImplementation( IDbConnection connection, string tableName )
		{
			bool returnValue = false;

			//	standard comparison
			if( connection is VistaDBConnection VistaDBConnection )
			{
				DataTable schemaTable = VistaDBConnection.GetSchema( "TABLES" );
				if( schemaTable != null )
				{
					// table schema is defined as:
					// TABLE_NAME = VARCHAR(255)
					// most be case insensitive!
					foreach( DataRow row in schemaTable.Rows )
					{
						var nameInDatabase = Convert.ToString( row["TABLE_NAME"] );
						// Names are compared ignoring case, because the name given may differ in
						// case from the stored one. A null tableName throws here.
						if( tableName.Equals( nameInDatabase, StringComparison.OrdinalIgnoreCase ) )
						{
							returnValue = true;
							break;
						}
					}
				}
			}
			return returnValue;
		}

		private static bool IsFieldDefinedImplementation( IDbConnection connection, string tableName, string fieldName )
		{
			bool returnValue = false;
			
			//	standard comparison
			if( connection is VistaDBConnection VistaDBConnection )
			{
				DataTable schemaTable = VistaDBConnection.GetSchema( "COLUMNS" );
				if( schemaTable != null )
				{						
					foreach( DataRow row in schemaTable.Rows )
					{
						// columns schea is defined as:
						//  TABLE_NAME and COLUMN_NAME = VARCHAR(255)
						// CID is DECIMAL on VistaDB 4.4 but has since changed to INT in VistaDB 4.5
						// Must !!!ALWAYS!!! be case insensitive!
						var tableInDatabase = Convert.ToString( row["TABLE_NAME"] );
						var fieldInDatabase = Convert.ToString( row["COLUMN_NAME"] );
						// Both the table and the column must match, ignoring case, because the
						// COLUMNS schema lists every table's columns together.
						if( String.Equals( tableName, tableInDatabase, StringComparison.OrdinalIgnoreCase )
						&&  String.Equals( fieldName, fieldInDatabase, StringComparison.OrdinalIgnoreCase ) )
						{
							returnValue = true;
							break;
						}
					}
				}
			}
			return returnValue;
		}

		private static List<string> GetIndexesImplementation( IDbConnection connection, string tableName )
		{
			List<string> returnValue = null;

			//	standard comparison
			if( connection is VistaDBConnection VistaDBConnection )
			{
				DataTable schemaTable = VistaDBConnection.GetSchema( "INDEXES" );
				if( schemaTable != null )
				{						
					returnValue = new List<string>();
				
					//	table schema is defined as:
					//	INDEX_NAME = VARCHAR(255)
					//	TABLE_NAME = VARCHAR(255)
					//	KEY_NUMBER
					
					foreach( DataRow row in schemaTable.Rows )
					{
						// Must !!!ALWAYS!!! be case insensitive!
						var tableInDatabase = Convert.ToString( row["TABLE_NAME"] );
						if( String.Equals( tableName, tableInDatabase, StringComparison.OrdinalIgnoreCase ) )
						{
							var indexName = Convert.ToString( row["INDEX_NAME"] );
							returnValue.Add( indexName );
						}
					}
				}
			}
			return returnValue;
		}

		private static string GetPrimaryKeyNameImplementation( IDbConnection connection, string tableName )
		{
			string returnValue = null;

			//	standard comparison
			if( connection is VistaDBConnection VistaDBConnection )
			{
				DataTable schemaTable = VistaDBConnection.GetSchema( "INDEXES" );
				if( schemaTable != null )
				{						
					// table schema is defined as:
					// INDEX_NAME = VARCHAR(255)
					// TABLE_NAME = VARCHAR(255)
					// PRIMARY_KEY = BIT
							
					foreach( DataRow row in schemaTable.Rows )
					{
						// case insenstive!
						// table name is right and is primary key
						var tableInDatabase = Convert.ToString( row["TABLE_NAME"] );
						// The first index flagged as the primary key wins. The result is null when
						// the table has no primary key.
						if( String.Equals( tableName, tableInDatabase, StringComparison.OrdinalIgnoreCase )
						&&  Convert.ToBoolean( row["PRIMARY_KEY"] ) )
						{
							returnValue = Convert.ToString( row["INDEX_NAME"] );
							break;
						}
					}
				}
			}
			return returnValue;
		}

		private static void AssignTransaction( this VistaDBCommand command, IDbTransaction transaction )
		{
			if( command != null && transaction != null )
			{
				if( transaction is VistaDBTransaction vistaDBTransaction )
				{
					command.Transaction = vistaDBTransaction;
				}
				else
				{
					// A transaction from another provider cannot be attached to a VistaDB command,
					// so this fails fast instead of running the command outside the transaction.
					throw new ApplicationException( "The transaction is not valid for the command type" );
				}
			}
		}

		private static void AddParametersToCommand( this VistaDBCommand command, Object[] parameters )
		{
			if( command != null && parameters != null && parameters.Length != 0 )
			{
				for( int index = 0; index < parameters.Length; index++ )
				{
					// Parameters are named by position starting at 1, so the query must use @p1,
					// @p2 and so on in the same order as the arguments.
					var parameterName = String.Format( "@p{0}", index + 1 );
					command.Parameters.Add( new VistaDBParameter( parameterName, parameters[index] ) );
				}
			}
		}
		#endregion

		#region Exception Processing
		// VistaDB error codes for a missing database file and an invalid password
		private const long FileNotFoundErrorCode = 101;
		/// <summary>
		/// These are checked with Contains, so a match anywhere in the exception's error chain is
		/// enough.
		/// </summary>
		private const long PasswordNotValidErrorCode = 116;

		/// <summary>
		/// Determines if the exception is a VistaDB Exception or an exception with
		/// an inner VistaDB Exception.
		/// </summary>
		/// <param name="ex">The exception to check</param>
		/// <returns>True if it is a VistaDB exception, false otherwise.</returns>
		internal static bool IsVistaDBExceptionImplementation( Exception ex )
		{
			bool hasVistaDBException = ( GetVistaDBException( ex ) != null );
			return hasVistaDBException;
		}
		
		// Handle sending a VistaDBException encapsulated into a generic
		// ADO.NET exception or if the exception is a VistaDBException directly.
		private static VistaDBException GetVistaDBException( Exception ex )
		{
			VistaDBException vistaDBException = ex as VistaDBException;
			if( vistaDBException == null && ex != null )
			{
				// Only one level of nesting is searched. A VistaDBException wrapped twice is not
				// found.
				vistaDBException = ex.InnerException as VistaDBException;
			}
			return vistaDBException;
		}
		
		/// <summary>
		/// Report an exception raised by VistaDB to the application log, providing the
		/// extended error information available.
		/// </summary>
		/// <param name="ex">The exception containing the VistaDB extended status information.</param>
		public static void ReportException( Exception ex )
		{
			//	see if the exception contains extended exception data
			VistaDBException VistaDBException = GetVistaDBException( ex );
			if( VistaDBException != null )
			{
				string tempStr = "################################ Extended VistaDBException Data ################################";
				ApplicationLog.WriteLine( LogLineType.Header, true, tempStr );
				// The code is logged as eight hexadecimal digits. For example, 116 appears as
				// 0x00000074.
				ApplicationLog.WriteLine( LogLineType.Normal, false, "Error Code: 0x{0:X8}", VistaDBException.ErrorCode );
				ApplicationLog.WriteLine( LogLineType.Normal, false, "Error ID: {0}", VistaDBException.ErrorId );
				// The footer is sized to match the header's width.
				ApplicationLog.WriteLine( LogLineType.Footer, true, new String( '#', tempStr.Length ) );
			}
		}
		
		/// <summary>
		/// Indicates that the exception is due to a missing or empty
		/// Game or System Database
		/// </summary>
		/// <param name="ex">The exception info to check</param>
		/// <returns>True if the Game or System Database is missing, false otherwise</returns>
		public static bool IsDatabaseNotFound( Exception ex )
		{
			bool returnValue = false;
			var vistaDBException = GetVistaDBException( ex );
			if( vistaDBException != null )
			{
				returnValue = vistaDBException.Contains( FileNotFoundErrorCode );
			}
			return returnValue;
		}

		/// <summary>
		/// Indicates that the exception is thrown due to a authentication failure
		/// </summary>
		/// <param name="ex">The exception info to check</param>
		/// <returns>True if is the exception is for failed authentication, false otherwise</returns>
		public static bool IsAuthenticationError( Exception ex )
		{
			bool returnValue = false;
			var vistaDBException = GetVistaDBException( ex );
			if( vistaDBException != null )
			{
				returnValue = vistaDBException.Contains( PasswordNotValidErrorCode );
			}
			return returnValue;
		}
		#endregion

		#region Operations / Functions
		/// <summary>
		/// Utility function to make the actual calls to VistaDB to repair the database
		/// </summary>
		/// <param name="fileName">Path to the file</param>
		/// <param name="key">Key to the default VistaDB security system</param>
		public static void RepairVistaDBDatabase( string fileName, string key )
		{
			using( var block = new AuditedBlock( new VistaDBOperation( $"{nameof( VistaDBSupport )}.RepairVistaDBDatabase" ) ) )
			{
				var originalFile = new FileInfo( fileName );
				block.WriteLine( "Performing repair/compact on VistaDB database '{0}' ({1:#,##0} bytes)...", fileName, originalFile.Length );

				// first create a copy
				var copyFileName = fileName + ".tmp";
				// Any leftover temporary copy from an earlier run must be removed first, or
				// File.Copy would fail because the target already exists.
				FileUtilities.DeleteFile( copyFileName, rethrow: true, parentOperation: block.ConvertedOperation );
				File.Copy( fileName, copyFileName );

				// repair the copy, then rename old file and copy to main file
				IVistaDBDDA dda = VistaDBEngine.Connections.OpenDDA();
				using( dda as IDisposable )
				{
					string createKey = String.IsNullOrEmpty( key ) ? null : key;
					// The repair works on the copy, so the original file stays untouched if the repair
					// throws. An empty key is passed as null.
					dda.RepairDatabase( copyFileName, createKey, VistaDBProgressHandler );
				}

				var old = fileName + ".backupCopy";
				// Only one backup is kept. The previous ".backupCopy" is deleted before the
				// original is moved onto that name.
				FileUtilities.DeleteFile( old, rethrow: true, parentOperation: block.ConvertedOperation );
				// The original is moved aside before the repaired copy takes its name, because
				// File.Move does not overwrite an existing file.
				File.Move( fileName, old );
				File.Move( copyFileName, fileName );

				// originalFile still points to the original path, so after Refresh it reports the
				// size of the repaired file now at that path.
				originalFile.Refresh();
				block.WriteLine( "Database successfully repaired/compacted ({0:#,##0} bytes)", originalFile.Length );
			}
		}

		/// <summary>
		/// Utility function to make the actual calls to VistaDB to compact the database
		/// </summary>
		/// <param name="fileName">Path to the file</param>
		/// <param name="key">Key to the default VistaDB security system</param>
		/// <param name="backup">True to leave backup database</param>
		/// <param name="callStandardHandlerOnError">True to call the standard exception handler</param>
		public static bool CompactVistaDBDatabase( string fileName, string key, bool backup, bool callStandardHandlerOnError )
		{
			bool returnValue = false;
			var block = new VistaDBOperation("VistaDBSupport.CompactVistaDBDatabase");
			using( var audited = new AuditedBlock( block ) )
			{
				try
				{
					FileInfo fInfo = new FileInfo( fileName );
					audited.WriteLine( "Compacting VistaDB database '{0}' ({1:#,##0} bytes)...",
										fInfo.FullName, fInfo.Length );

					// for some reason, it seems that the backup file must not be read
					// only file otherwise the compact fails
					if( backup )
					{
						// When a backup is requested, a leftover ".backupCopy" must be writable
						// before the pack runs, otherwise the compact fails.
						FileUtilities.SetFileReadWrite( fileName + ".backupCopy" );
					}

					IVistaDBDDA dda = VistaDBEngine.Connections.OpenDDA();
					using( dda as IDisposable )
					{
						string createKey = String.IsNullOrEmpty( key ) ? null : key;
						// An empty key is passed as null. When backup is true, the library keeps the
						// previous file as a backup.
						dda.PackDatabase( fileName, createKey, backup, VistaDBProgressHandler );
					}

					fInfo.Refresh();
					audited.WriteLine( "Database successfully compacted ({0:#,##0} bytes)",  fInfo.Length );
					returnValue = true;
				}
				catch( Exception ex )
				{
					// Failures are never rethrown. They are reported through one of two paths, and
					// the method returns false.
					if( callStandardHandlerOnError )
					{
						audited.HandleFrameworkException( ex );
					}
					else
					{
						ApplicationLog.WriteFrameworkException( ex, block );
					}
				}
				finally
				{
					// This runs in finally so the audited block records the outcome whether the
					// compact succeeded or not.
					audited.SetReturnValue( returnValue );
				}
			}
			return returnValue;
		}

		private static void VistaDBProgressHandler( IVistaDBOperationCallbackStatus status )
		{
			// Negative progress and null status are ignored.
			if( status == null
			||  status.Progress < 0 )
			{
				// nothing to report
				return;
			}
			
			// Progress lines are written only when raw data logging is on, because the library may
			// report progress many times during one operation.
			if( !ApplicationLog.RawDataLogging )
			{
				//	not doing debug output
				return;
			}
			
			if( String.IsNullOrWhiteSpace( status.Message ) )
			{
				ApplicationLog.WriteLine( ReportLogLevel.TimedEvent, true, "VistaDB: Performing {0} on '{1}' ({2}% complete)",
											status.Operation, status.ObjectName, status.Progress );
			}
			else
			{
				ApplicationLog.WriteLine( ReportLogLevel.TimedEvent, true, "VistaDB: Performing {0} on '{1}': {2} ({3}% complete)",
											status.Operation, status.ObjectName, status.Message, status.Progress );
			}
		}
		#endregion
		#region Classes
		internal class VistaDBRowUpdatedManager
		{
			private DataChangeManager mParentManager;

			internal VistaDBRowUpdatedManager( DataChangeManager manager )
			{
				// A null manager is rejected up front, because Release and the event handler both
				// dereference it.
				Guard.NotNull( nameof( manager ), manager );

				mParentManager = manager;
				// The handler is attached only when the adapter is a VistaDB adapter. Any other
				// adapter is left without the identity tracking.
				if( mParentManager.Adapter is VistaDBDataAdapter adapter )
				{
					adapter.RowUpdated += new VistaDBRowUpdatedEventHandler( Adapter_RowUpdated );
				}
			}

			internal void Release()
			{
				if( mParentManager.Adapter is VistaDBDataAdapter adapter )
				{
					// A new delegate over the same instance method compares equal to the one added
					// in the constructor, so this removes that subscription.
					adapter.RowUpdated -= new VistaDBRowUpdatedEventHandler( Adapter_RowUpdated );
				}
			}

			private void Adapter_RowUpdated( object sender, VistaDBRowUpdatedEventArgs e )
			{
				if( e.StatementType == StatementType.Insert )
				{
					using( VistaDBCommand command = new VistaDBCommand() )
					{
						command.Connection = e.Command.Connection;
						// The identity value is read right after each inserted row. The command
						// reuses the insert's connection and the manager's current transaction, so
						// that it sees the row just written.
						command.CommandText = "SELECT @@IDENTITY";
						command.CommandType = CommandType.Text;

						command.AssignTransaction( mParentManager.CurrentTransaction );

						object unknown = command.ExecuteScalar();
						// The scalar type has varied between VistaDB releases, so both int and
						// decimal are accepted. Any other result leaves LastIdentity unchanged.
						if( unknown is int value )
						{
							mParentManager.LastIdentity = value;
						}
						else if( unknown is decimal )
						{
							mParentManager.LastIdentity = Convert.ToInt32( unknown );
						}
					}
				}
			}
		}
		#endregion
	}
}
