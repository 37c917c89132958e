#if !LGXDESIGN
using System;
using System.Data;
using System.IO;
using System.Reflection;
using Devart.Data.Oracle;
using Evtalor.RuntimeSupport.Operations;

namespace Evtalor.DataAccessShared
{
	/// <summary>
	/// An exception raise by the OracleEngine implementation using Devart
	/// </summary>
	public class OracleEngineException : Exception
	{
		internal OracleEngineException( Exception ex )
		: base( ex.Message, ex )
		{}

		/// <summary>
		/// Determine if the exception is due to a missing Oracle assembly
		/// </summary>
		/// <param name="ex">The exception received</param>
		/// <returns>True if the exception is due to a missing Oracle (Devart) assembly.</returns>
		internal static bool IsMissingOracleAssembly( Exception ex )
		{
			bool returnValue = false;
			if( ex is FileNotFoundException fileNotFoundException )
			{
				try
				{
					AssemblyName name = new AssemblyName( fileNotFoundException.FileName );
					returnValue = name.Name.StartsWith( "Devart.", StringComparison.OrdinalIgnoreCase );
				}
				catch
				{}
			}
			return returnValue;
		}
	}

	/// <summary>
	/// A wrapper class to encapsulate the Oracle (Devart) Entity Framework / ADO.NET library
	/// providers support required by Evtalor.
	/// <remarks>
	/// The Oracle assemblies are added at runtime via the installer as they are only distributed
	/// as part of the Oracle 64-bit instant client package.
	/// </remarks>
	/// </summary>
	public static class OracleSupport
	{
		#region Status Check Indicators
		/// <summary>
		/// A flag to check for the presence of the Oracle assemblies
		/// </summary>
		internal static bool IsAssemblyMissing { get; set; } = false;
		#endregion

		#region Public APIs
		/// <summary>
		/// Build an adapter-specific connection string.
		/// </summary>
		/// <param name="server">The server argument, optionally followed by ':' and a port.
		/// May be null or empty.</param>
		/// <param name="database">The database identifier. May be null or empty.</param>
		/// <param name="userName">The current logon identity.</param>
		/// <param name="password">The logon password</param>
		/// <param name="direct">True to use a direct connection to the database.</param>
		/// <remarks>Uses Devart's (licensed) solution for connection string building.</remarks>
		/// <returns>A valid connection string for use in creating an adapter instance, or
		/// null if the Oracle assembly is missing. If the Oracle assembly is missing, then
		/// <see cref="IsAssemblyMissing"/> will be <b>true</b>.
		/// </returns>
		public static string BuildConnectionString( string server, string database, string userName, string password, bool direct )
		{
			string result = null;
			if( !IsAssemblyMissing )
			{
				try
				{
					result = BuildConnectionStringImplementation( server, database, userName, password, direct );
				}
				catch( Exception ex )
				{
					IsAssemblyMissing = OracleEngineException.IsMissingOracleAssembly( ex );
					if( !IsAssemblyMissing )
					{
						throw new OracleEngineException( ex );
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Open an Oracle connection for the specified database
		/// </summary>
		/// <param name="connectionString">A valid connection string</param>
		/// <returns>An open interface connection to the specified database, or
		/// null if the Oracle assembly is missing. If the Oracle assembly is missing, then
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
					IsAssemblyMissing = OracleEngineException.IsMissingOracleAssembly( ex );
					if( !IsAssemblyMissing )
					{
						throw new OracleEngineException( ex );
					}
				}
			}
			return result;
		}
		#endregion
		#region Implementation
#pragma warning disable IDE0060 // Bypass error message for unused parameter
		private static string BuildConnectionStringImplementation( string server, string database, string userName, string password, bool direct )
		{
			var builder = new OracleConnectionStringBuilder
			{
				Direct = direct,
			};

			//	validate server
			if (!String.IsNullOrWhiteSpace(server))
			{
				var position = server.IndexOf( ":" );
				if( position != -1 )
				{
					var portStr = server.Substring( position +1 );
					builder.Port = int.Parse( portStr );

					builder.Server = server.Substring( 0, position );
				}
				else
				{
					builder.Server = server;
				}
			}

			// validate SID
			builder.Sid = database;

			//	set the user credentials
			builder.UserId = userName;
			builder.Password = password;
			
			return builder.ConnectionString;
		}

		private static OracleConnection OpenConnectionImplementation( string connectionString )
		{
			var connection = new OracleConnection( connectionString );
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
#pragma warning restore IDE0060 // Re-enable errors about unused parameters

		internal static bool IsOracleConnectionImplementation( IDbConnection connection )
		{
			return connection is OracleConnection;
		}

		internal static OracleCommand BuildOracleCommandImplementation( IDbConnection connection, IDbTransaction transaction, string query, params Object[] parameters )
		{
			OracleCommand command = null;
			if( connection is OracleConnection oracleConnection )
			{
				command = new OracleCommand( query, oracleConnection );
				command.CommandType = CommandType.Text;

				command.AssignTransaction( transaction );
				command.AddParameters( parameters );
				command.ApplyTimeout( nameof( command ) );
			}
			return command;
		}

		private static void AssignTransaction( this OracleCommand command, IDbTransaction transaction )
		{
			if( command != null && transaction != null )
			{
				if( transaction is OracleTransaction oracleTransaction )
				{
					command.Transaction = oracleTransaction;
				}
				else
				{
					throw new ApplicationException( "The transaction is not valid for the command type" );
				}
			}
		}

		private static void AddParameters( this OracleCommand command, Object[] parameters )
		{
			if( command != null && parameters != null && parameters.Length != 0 )
			{
				for( int index = 0; index < parameters.Length; index++ )
				{
					var parameterName = String.Format( "@p{0}", index + 1 );
					command.Parameters.Add( new OracleParameter( parameterName, parameters[index] ) );
				}
			}
		}

		#endregion
	}
}
#endif
