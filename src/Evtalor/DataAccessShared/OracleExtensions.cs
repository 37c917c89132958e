using System;
using System.Data;

namespace Evtalor.DataAccessShared
{
	/// <summary>
	/// Extensions for the Oracle Database Engine
	/// </summary>
	public static class OracleExtensions
	{
		#region Public APIs

		#region Check For Oracle IDbConnection
		/// <summary>
		/// Check to see if the connection is to an Oracle database.
		/// </summary>
		/// <param name="connection">The connection to check</param>
		/// <returns>True if the connection is to an Oracle database</returns>
		internal static bool IsOracleConnection( this IDbConnection connection )
		{
			// This is the same guard pattern as in OracleSupport. Once the Devart assembly is
			// known to be missing, every call returns false or null and no longer touches Oracle
			// types.
			bool result = false;
			if( !OracleSupport.IsAssemblyMissing )
			{
				// Merely calling into OracleSupport can raise FileNotFoundException when the
				// Devart assembly is absent, so the call must sit inside this try.
				try
				{
					result = OracleSupport.IsOracleConnectionImplementation( connection );
				}
				catch( Exception ex )
				{
					// A missing-assembly failure is remembered and then swallowed. Every other
					// failure is rethrown wrapped in OracleEngineException.
					OracleSupport.IsAssemblyMissing = OracleEngineException.IsMissingOracleAssembly( ex );
					if( !OracleSupport.IsAssemblyMissing )
					{
						throw new OracleEngineException( ex );
					}
				}
			}
			return result;
		}
		#endregion

		#region Build Oracle Command
		/// <summary>
		/// Create an Oracle command
		/// </summary>
		/// <param name="connection">connection object</param>
		/// <param name="transaction">Optional parameter transaction</param>
		/// <param name="query">String to create command</param>
		/// <param name="parameters">Optional parameters for the query</param>
		/// <returns>An Oracle command object</returns>
		internal static IDbCommand BuildOracleCommand(
			this IDbConnection connection,
			IDbTransaction transaction,
			string query,
			params Object[] parameters )
		{
			IDbCommand result = null;
			// A null result can mean that the assembly is missing or that the connection is not an
			// OracleConnection.
			if( !OracleSupport.IsAssemblyMissing )
			{
				try
				{
					result = OracleSupport.BuildOracleCommandImplementation( connection, transaction, query, parameters );
				}
				catch( Exception ex )
				{
					OracleSupport.IsAssemblyMissing = OracleEngineException.IsMissingOracleAssembly( ex );
					if( !OracleSupport.IsAssemblyMissing )
					{
						throw new OracleEngineException( ex );
					}
				}
			}
			return result;
		}
		#endregion
		#endregion
	}
}
