using System;

using System.Data;

using Evtalor.Common;

namespace Evtalor.DataAccessShared
{
	/// <summary>
	/// Each member checks VistaDBSupport.IsAssemblyMissing first, so once a missing engine has been
	/// detected, later calls skip VistaDB entirely and return the default.
	/// </summary>
	public static class VistaDBExtensions
	{
		internal static bool IsVistaDBConnection(this IDbConnection connection)
		{
			bool result = default;

			// Once the flag is set it is never cleared here, so a missing assembly is detected at
			// most once per process.
			if (!VistaDBSupport.IsAssemblyMissing)
			{
				try
				{
					result = VistaDBSupport.IsVistaDBConnectionImplementation(connection);
				}
				catch (Exception ex)
				{
					// A missing assembly sets the flag and is swallowed, so the caller gets false
					// and carries on down the non-VistaDB path; any other failure is rethrown.
					VistaDBSupport.IsAssemblyMissing = VistaDBEngineException.IsMissingVistaDBAssembly(ex);

					if (!VistaDBSupport.IsAssemblyMissing)
					{
						// Wrap the exception in something that exposes more information.

						throw new VistaDBEngineException(ex);
					}

					// Else swallow the exception, and default to the normal
					// processing.
				}
			}

			return result;
		}


		internal static bool IsVistaDBCommand(this IDbCommand command)
		{
			bool result = default;

			if (!VistaDBSupport.IsAssemblyMissing)
			{
				try
				{
					result = VistaDBSupport.IsVistaDBCommandImplementation(command);
				}
				catch (Exception ex)
				{
					VistaDBSupport.IsAssemblyMissing = VistaDBEngineException.IsMissingVistaDBAssembly(ex);

					if (!VistaDBSupport.IsAssemblyMissing)
					{
						// Wrap the exception in something that exposes more information.

						throw new VistaDBEngineException(ex);
					}

					// Else swallow the exception, and default to the normal
					// processing.
				}
			}

			return result;
		}


		/// <summary>
		/// Returns null when the engine is missing, so callers must check for null before using the
		/// command.
		/// </summary>
		internal static IDbCommand BuildVistaDBCommand(this IDbConnection connection, IDbTransaction transaction, string query, params object[] parameters)
		{
			IDbCommand result = default;

			if (!VistaDBSupport.IsAssemblyMissing)
			{
				try
				{
					result = VistaDBSupport.BuildVistaDBCommandImplementation(connection, transaction, query, parameters);
				}
				catch (Exception ex)
				{
					VistaDBSupport.IsAssemblyMissing = VistaDBEngineException.IsMissingVistaDBAssembly(ex);

					if (!VistaDBSupport.IsAssemblyMissing)
					{
						// Wrap the exception in something that exposes more information.

						throw new VistaDBEngineException(ex);
					}
				}
			}

			return result;
		}


		internal static bool IsVistaDBAdapter(this IDataAdapter adapter)
		{
			bool result = default;

			if (!VistaDBSupport.IsAssemblyMissing)
			{
				try
				{
					result = VistaDBSupport.IsVistaDBAdapterImplementation(adapter);
				}
				catch (Exception ex)
				{
					VistaDBSupport.IsAssemblyMissing = VistaDBEngineException.IsMissingVistaDBAssembly(ex);

					if (!VistaDBSupport.IsAssemblyMissing)
					{
						// Wrap the exception in something that exposes more information.

						throw new VistaDBEngineException(ex);
					}
				}
			}

			return result;
		}


		/// <summary>
		/// Returns null when the engine is missing; forInsertOnly is passed through unchanged.
		/// </summary>
		internal static IDataAdapter BuildVistaDBDataAdapter(this IDbCommand command, DataSet dataSet, bool forInsertOnly)
		{
			IDataAdapter result = default;

			if (!VistaDBSupport.IsAssemblyMissing)
			{
				try
				{
					result = VistaDBSupport.BuildVistaDBDataAdapterImplementation(command, dataSet, forInsertOnly);
				}
				catch (Exception ex)
				{
					VistaDBSupport.IsAssemblyMissing = VistaDBEngineException.IsMissingVistaDBAssembly(ex);

					if (!VistaDBSupport.IsAssemblyMissing)
					{
						// Wrap the exception in something that exposes more information.

						throw new VistaDBEngineException(ex);
					}
				}
			}

			return result;
		}


		/// <summary>
		/// Public, unlike the other members, and returns false whenever the engine is missing, so
		/// an exception is never classed as VistaDB then.
		/// </summary>
		public static bool IsVistaDBException(this Exception exception)
		{
			bool result = default;

			if (!VistaDBSupport.IsAssemblyMissing)
			{
				try
				{
					result = VistaDBSupport.IsVistaDBExceptionImplementation(exception);
				}
				catch (Exception ex)
				{
					VistaDBSupport.IsAssemblyMissing = VistaDBEngineException.IsMissingVistaDBAssembly(ex);

					if (!VistaDBSupport.IsAssemblyMissing)
					{
						// Wrap the exception in something that exposes more information.

						throw new VistaDBEngineException(ex);
					}
				}
			}

			return result;
		}
	}
}
