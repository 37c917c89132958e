using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using Evtalor.Common;
using Evtalor.RuntimeSupport;
using Evtalor.DataAccessShared.Operations;

namespace Evtalor.DataAccessShared
{
    /// <summary>
    /// Defines extension methods for objects of type IDbConnection which allow data operations with connections accross
    /// database engines in a consistent manner.
    /// </summary>
    public static class IDbConnectionExtensions
    {
        #region Methods

        /// <summary>
        /// Opens a read-only forward-only data reader for all the rows of the specified table through an IDbConnection.
        /// Callers must dispose the returned data reader when the operation has completed unless exceptions occur.
        /// </summary>
        /// <param name="connection">The connection to use to open a data reader for the specified table.</param>
        /// <param name="tableName">The name given to the table in the database engine's catalog.</param>
        /// <param name="transaction">An optional transaction to participate in.</param>
        /// <returns>A read-only forward-only data reader.</returns>
        /// <exception cref="ArgumentException">Thrown when the specified connection is not a known type.</exception>
        public static IDataReader OpenTableRead(this IDbConnection connection, string tableName,
                                                IDbTransaction transaction = null)
        {
            IDataReader reader = null;

            // The block audits the call. Any exception thrown inside is passed to
            // HandleFrameworkException, so whether the caller sees it depends on that handler.
            using (AuditedBlock route = new AuditedBlock(new DataAccessOperation("IDbConnectionExtensions.OpenTableRead",
                                                                                 Runtime.StackTrace),
                                                         false, false, false))
            {
                try
                {
                    if (connection is SqlConnection)
                    {
                        // The name goes between brackets with any closing bracket doubled, so a
                        // name like "a]b" becomes "[a]]b]" and stays one identifier. A null name
                        // becomes "[]".
                        string query = "SELECT * FROM [" + (tableName ?? string.Empty).Replace("]", "]]") + "]";
                        reader = connection.OpenQueryRead(transaction, query);
                    }
                    else if (connection is OleDbConnection)
                    {
                        route.WriteLine("Opening table '{0}' for read access through an OLEDB connection",
                                        tableName);

                        // OLEDB has no shared query builder here, so the table is opened with
                        // TableDirect and the name is passed as given, without brackets or
                        // escaping.
                        OleDbCommand command = new OleDbCommand(tableName, connection as OleDbConnection);
                        command.CommandType = CommandType.TableDirect;

                        command.AssignTransaction(transaction);

                        command.ApplyTimeout();

                        // The command is not disposed because the reader it returns must stay
                        // usable. Disposing the reader is the caller's job.
                        reader = command.ExecuteReader();
                    }
                    else if (connection.IsVistaDBConnection())
                    {
                        string query = "SELECT * FROM [" + (tableName ?? string.Empty).Replace("]", "]]") + "]";
                        reader = connection.OpenQueryRead(transaction, query);
                    }
                    else if (connection.IsOracleConnection())
                    {
                        // Oracle quotes identifiers with double quotes, doubling any inner quote.
                        // Quoting makes the lookup case-sensitive, so the name must match the
                        // catalog's case exactly.
                        string query = "SELECT * FROM \"" + (tableName ?? string.Empty).Replace("\"", "\"\"") + "\"";
                        reader = connection.OpenQueryRead(transaction, query);
                    }
                    else
                    {
                        throw new ArgumentException("Unsupported connection type", "connection");
                    }
                }
                catch (Exception e)
                {
                    route.HandleFrameworkException(e);
                }
            }

            // This stays null when the handler swallows the exception, so callers should check for
            // null before using the reader.
            return reader;
        }

        /// <summary>
        /// Retrieves a DataChangeManager for a table of the specified name reference through the given IDbConnection.
        /// Callers are responsible to dispose the returned object when all modifications are complete.
        /// </summary>
        /// <param name="connection">The connection to use to build a data change manager for the specified table.</param>
        /// <param name="tableName">The name given to the table in the database engine's catalog.</param>
        /// <param name="transaction">An optional transaction to participate in.</param>
        /// <param name="forInsertOnly">Whether the manager will be used for insertions only.</param>
        /// <returns>A DataChangeManager for the specified table.</returns>
        /// <exception cref="ArgumentException">Thrown when the specified connection is not a known type.</exception>
        public static DataChangeManager GetTableManager(this IDbConnection connection,  string tableName,
                                                        IDbTransaction transaction = null, bool forInsertOnly = false)
        {
            DataChangeManager manager = null;

            using (AuditedBlock route = new AuditedBlock(new DataAccessOperation("IDbConnectionExtensions.GetTableManager",
                                                                                 Runtime.StackTrace),
                                                         false, false, false))
            {
                try
                {
                    // SQL Server and VistaDB go through GetQueryManager with a bracket-quoted
                    // SELECT, so they get the same timeout and query audit as that method.
                    if (connection is SqlConnection)
                    {
                        string query = "SELECT * FROM [" + (tableName ?? string.Empty).Replace("]", "]]") + "]";
                        manager = connection.GetQueryManager(transaction, forInsertOnly, query);
                    }
                    else if (connection is OleDbConnection)
                    {
                        route.WriteLine("Creating data manager for table '{0}' in an OLEDB connection", tableName);

                        OleDbCommand command = new OleDbCommand(tableName, connection as OleDbConnection);
                        command.CommandType = CommandType.TableDirect;

                        command.AssignTransaction(transaction);

                        command.ApplyTimeout();

                        // The second argument is true here and in GetQueryManager. Its meaning
                        // lies inside DataChangeManager.
                        manager = new DataChangeManager(command, true, transaction, forInsertOnly);
                    }
                    else if (connection.IsVistaDBConnection())
                    {
                        string query = "SELECT * FROM [" + (tableName ?? string.Empty).Replace("]", "]]") + "]";
                        manager = connection.GetQueryManager(transaction, forInsertOnly, query);
                    }
                    else if (connection.IsOracleConnection())
                    {
                        // Oracle is read-only through these helpers. Both manager builders refuse
                        // it, while the read and execute paths accept it.
                        throw new System.NotSupportedException("Unable to create a DataChangeManager for an Oracle database");
                    }
                    else
                    {
                        throw new ArgumentException("Unsupported connection type", "connection");
                    }
                }
                catch (Exception e)
                {
                    route.HandleFrameworkException(e);
                }
            }

            // This is null whenever an exception is handled without being rethrown.
            return manager;
        }

        /// <summary>
        /// Opens a read-only forward-only data reader for a query through an IDbConnection.
        /// Callers must dispose the returned data reader when the operation has completed unless exceptions occur.
        /// </summary>
        /// <param name="connection">The connection to use to open a data reader for a query.</param>
        /// <param name="query">The query whose results will be returned by the reader.</param>
        /// <param name="parameters">An optional list of parameters that will be passed to the query.</param>
        /// <returns>A read-only forward-only data reader.</returns>
        /// <exception cref="ArgumentException">Thrown when the specified connection is not a known type.</exception>
        public static IDataReader OpenQueryRead(this IDbConnection connection, string query, params object[] parameters)
        {
            // The null transaction selects the overload that takes a transaction. This works
            // because the transaction overload is the more specific match for a leading null.
            return connection.OpenQueryRead(null, query, parameters);
        }

        /// <summary>
        /// Opens a read-only forward-only data reader for a query through an IDbConnection.
        /// Callers must dispose the returned data reader when the operation has completed unless exceptions occur.
        /// </summary>
        /// <param name="connection">The connection to use to open a data reader for a query.</param>
        /// <param name="transaction">An optional transaction to participate in.</param>
        /// <param name="query">The query whose results will be returned by the reader.</param>
        /// <param name="parameters">An optional list of parameters that will be passed to the query.</param>
        /// <returns>A read-only forward-only data reader.</returns>
        /// <exception cref="ArgumentException">Thrown when the specified connection is not a known type.</exception>
        public static IDataReader OpenQueryRead(this IDbConnection connection, IDbTransaction transaction,
                                                string query, params object[] parameters)
        {
            IDataReader reader = null;

            using (AuditedBlock route = new AuditedBlock(new DataAccessOperation("IDbConnectionExtensions.OpenQueryRead",
                                                                                 Runtime.StackTrace),
                                                         false, false, false))
            {
                try
                {
                    // The query is reported before the engine is chosen. ReportQuery also fills
                    // the operation's event log detail, so that detail exists even if execution
                    // fails.
                    route.ReportQuery("Opening query '{0}' for read access through {1}", connection, transaction,
                                      query, parameters);

                    if (connection is SqlConnection)
                    {
                        SqlCommand command = new SqlCommand(query, connection as SqlConnection);
                        command.CommandType = CommandType.Text;

                        command.AssignTransaction(transaction);

                        // Parameters are bound after the transaction is assigned and before the
                        // timeout is applied. The SQL Server and OLEDB branches keep this same
                        // order.
                        command.AddParameters(parameters);

                        command.ApplyTimeout();

                        reader = command.ExecuteReader();
                    }
                    else if (connection is OleDbConnection)
                    {
                        OleDbCommand command = new OleDbCommand(query, connection as OleDbConnection);
                        command.CommandType = CommandType.Text;

                        command.AssignTransaction(transaction);

                        command.AddParameters(parameters);

                        command.ApplyTimeout();

                        reader = command.ExecuteReader();
                    }
                    else if (connection.IsVistaDBConnection())
                    {
                        // VistaDB and Oracle commands are built by helpers that take the
                        // transaction and parameters in one call.
                        reader = connection.BuildVistaDBCommand(transaction, query, parameters).ExecuteReader();
                    }
                    else if (connection.IsOracleConnection())
                    {
                        reader = connection.BuildOracleCommand(transaction, query, parameters).ExecuteReader();
                    }
                    else
                    {
                        throw new ArgumentException("Unsupported connection type", "connection");
                    }
                }
                catch (Exception e)
                {
                    route.HandleFrameworkException(e);
                }
            }

            return reader;
        }

        /// <summary>
        /// Retrieves a DataChangeManager for a query through the given IDbConnection.
        /// Callers are responsible to dispose the returned object when all modifications are complete.
        /// </summary>
        /// <param name="connection">The connection to use to build a data change manager for a query.</param>
        /// <param name="query">The query from which the returned manager will expose modification capability.</param>
        /// <param name="parameters">An optional list of parameters that will be passed to the query.</param>
        /// <returns>A DataChangeManager for the specified query.</returns>
        /// <exception cref="ArgumentException">Thrown when the specified connection is not a known type.</exception>
        public static DataChangeManager GetQueryManager(this IDbConnection connection,  string query,
                                                        params object[] parameters)
        {
            // This overload is not insert-only and runs without a transaction.
            return connection.GetQueryManager(null, false, query, parameters);
        }

        /// <summary>
        /// Retrieves a DataChangeManager for a query through the given IDbConnection.
        /// Callers are responsible to dispose the returned object when all modifications are complete.
        /// </summary>
        /// <param name="connection">The connection to use to build a data change manager for a query.</param>
        /// <param name="query">The query from which the returned manager will expose modification capability.</param>
        /// <param name="transaction">An optional transaction to participate in.</param>
        /// <param name="parameters">An optional list of parameters that will be passed to the query.</param>
        /// <returns>A DataChangeManager for the specified query.</returns>
        /// <exception cref="ArgumentException">Thrown when the specified connection is not a known type.</exception>
        public static DataChangeManager GetQueryManager(this IDbConnection connection, IDbTransaction transaction,
                                                        string query, params object[] parameters)
        {
            return connection.GetQueryManager(transaction, false, query, parameters);
        }

        /// <summary>
        /// Retrieves a DataChangeManager for a query through the given IDbConnection.
        /// Callers are responsible to dispose the returned object when all modifications are complete.
        /// </summary>
        /// <param name="connection">The connection to use to build a data change manager for a query.</param>
        /// <param name="transaction">An optional transaction to participate in.</param>
        /// <param name="forInsertOnly">Whether the manager will be used for insertions only.</param>
        /// <param name="query">The query from which the returned manager will expose modification capability.</param>
        /// <param name="parameters">An optional list of parameters that will be passed to the query.</param>
        /// <returns>A DataChangeManager for the specified query.</returns>
        /// <exception cref="ArgumentException">Thrown when the specified connection is not a known type.</exception>
        public static DataChangeManager GetQueryManager(this IDbConnection connection, IDbTransaction transaction,
                                                        bool forInsertOnly, string query, params object[] parameters)
        {
            DataChangeManager manager = null;

            using (AuditedBlock route = new AuditedBlock(new DataAccessOperation("IDbConnectionExtensions.GetQueryManager",
                                                                                 Runtime.StackTrace),
                                                         false, false, false))
            {
                try
                {
                    route.ReportQuery("Creating DataChangeManager for query '{0}' in {1}", connection, transaction,
                                      query, parameters);

                    if (connection is SqlConnection)
                    {
                        SqlCommand command = new SqlCommand(query, connection as SqlConnection);
                        command.CommandType = CommandType.Text;

                        command.AssignTransaction(transaction);

                        command.AddParameters(parameters);

                        // The "DataChangeManager" key selects a separate timeout setting from
                        // plain reads and executes.
                        command.ApplyTimeout("DataChangeManager");

                        manager = new DataChangeManager(command, true, transaction, forInsertOnly);
                    }
                    else if (connection is OleDbConnection)
                    {
                        OleDbCommand command = new OleDbCommand(query, connection as OleDbConnection);
                        command.CommandType = CommandType.Text;

                        command.AssignTransaction(transaction);

                        command.AddParameters(parameters);

                        command.ApplyTimeout("DataChangeManager");

                        manager = new DataChangeManager(command, true, transaction, forInsertOnly);
                    }
                    else if (connection.IsVistaDBConnection())
                    {
                        IDbCommand command = connection.BuildVistaDBCommand(transaction, query, parameters);
                        manager = new DataChangeManager(command, true, transaction, forInsertOnly);
                    }
                    else if (connection.IsOracleConnection())
                    {
                        throw new System.NotSupportedException("Unable to create a DataChangeManager for an Oracle database");
                    }
                    else
                    {
                        throw new ArgumentException("Unsupported connection type", "connection");
                    }
                }
                catch (Exception e)
                {
                    route.HandleFrameworkException(e);
                }
            }

            return manager;
        }

        /// <summary>
        /// Executes an operational query through the given IDbConnection. Throws an exception on unexpected failure.
        /// </summary>
        /// <param name="connection">The connection to use to execute the query.</param>
        /// <param name="query">The query to execute.</param>
        /// <param name="parameters">An optional list of parameters that will be passed to the query.</param>
        /// <returns>The number of rows affected by the execution of the specified query.</returns>
        /// <exception cref="ArgumentException">Thrown when the specified connection is not a known type.</exception>
        public static int ExecuteQuery(this IDbConnection connection, string query, params object[] parameters)
        {
            return ExecuteQuery(connection, null, false, query, parameters);
        }

        /// <summary>
        /// Executes an operational query through the given IDbConnection. Throws an exception on unexpected failure.
        /// </summary>
        /// <param name="connection">The connection to use to execute the query.</param>
        /// <param name="transaction">An optional transaction to participate in.</param>
        /// <param name="query">The query to execute.</param>
        /// <param name="parameters">An optional list of parameters that will be passed to the query.</param>
        /// <returns>The number of rows affected by the execution of the specified query.</returns>
        /// <exception cref="ArgumentException">Thrown when the specified connection is not a known type.</exception>
        public static int ExecuteQuery(this IDbConnection connection, IDbTransaction transaction,
                                       string query, params object[] parameters)
        {
            return ExecuteQuery(connection, transaction, false, query, parameters);
        }

        /// <summary>
        /// Executes an operational query through the given IDbConnection. Throws an exception on unexpected failure.
        /// </summary>
        /// <param name="connection">The connection to use to execute the query.</param>
        /// <param name="transaction">An optional transaction to participate in.</param>
        /// <param name="silent">Whether to avoid throwing framework exceptions that might occur.</param>
        /// <param name="query">The query to execute.</param>
        /// <param name="parameters">An optional list of parameters that will be passed to the query.</param>
        /// <returns>The number of rows affected by the execution of the specified query.</returns>
        /// <exception cref="ArgumentException">Thrown when the specified connection is not a known type.</exception>
        public static int ExecuteQuery(this IDbConnection connection, IDbTransaction transaction, bool silent,
                                       string query, params object[] parameters)
        {
            // -2 is the value left when execution fails and the error is swallowed. A provider's
            // own -1, meaning no row count, stays distinguishable from it.
            int rows = -2;
            // The operation is created outside the block so the silent path can pass it to the
            // application log.
            DataAccessOperation operation = new DataAccessOperation("IDbConnectionExtensions.ExecuteQuery",
                                                                    Runtime.StackTrace, silent);

            using (AuditedBlock route = new AuditedBlock(operation,
                                                         false, false, false))
            {
                try
                {
                    route.ReportQuery("Executing query '{0}' through {1}", connection, transaction, query, parameters);

                    if (connection is SqlConnection)
                    {
                        SqlCommand command = new SqlCommand(query, connection as SqlConnection);
                        command.CommandType = CommandType.Text;

                        command.AssignTransaction(transaction);

                        command.AddParameters(parameters);

                        command.ApplyTimeout();

                        rows = command.ExecuteNonQuery();
                    }
                    else if (connection is OleDbConnection)
                    {
                        OleDbCommand command = new OleDbCommand(query, connection as OleDbConnection);
                        command.CommandType = CommandType.Text;

                        command.AssignTransaction(transaction);

                        command.AddParameters(parameters);

                        command.ApplyTimeout();

                        rows = command.ExecuteNonQuery();
                    }
                    else if (connection.IsVistaDBConnection())
                    {
                        rows = connection.BuildVistaDBCommand(transaction, query, parameters).ExecuteNonQuery();
                    }
                    else if (connection.IsOracleConnection())
                    {
                        rows = connection.BuildOracleCommand(transaction, query, parameters).ExecuteNonQuery();
                    }
                    else
                    {
                        throw new ArgumentException("Unsupported connection type", "connection");
                    }
                }
                catch (Exception e)
                {
                    // When silent, the failure is only logged and the method returns -2 instead of
                    // throwing.
                    if (silent)
                    {
                        ApplicationLog.WriteFrameworkException(e, operation);
                    }
                    else
                    {
                        route.HandleFrameworkException(e);
                    }
                }
                finally
                {
                    // This runs on success and on failure, so the audit always records the count,
                    // including -2.
                    route.WriteLine("Affected rows: {0}", rows);
                }
            }

            return rows;
        }

        /// <summary>
        /// Executes an operational query through the given IDbConnection, returning the value of a single scalar
        /// retrieved from the query result. Throws an exception on unexpected failure. Use GetQueryManager and
        /// SelectFirstRow instead when more than one column value is required.
        /// </summary>
        /// <param name="connection">The connection to use to execute the query.</param>
        /// <param name="query">The query to execute.</param>
        /// <param name="parameters">An optional list of parameters that will be passed to the query.</param>
        /// <returns>The single scalar value requested, or an empty value if the query did not return any rows.</returns>
        /// <exception cref="ArgumentException">Thrown when the specified connection is not a known type.</exception>
        public static TValueType ExecuteQueryScalar<TValueType>(this IDbConnection connection, string query,
                                                                params object[] parameters)
        {
            return ExecuteQueryScalar<TValueType>(connection, null, false, query, parameters);
        }

        /// <summary>
        /// Executes an operational query through the given IDbConnection, returning the value of a single scalar
        /// retrieved from the query result. Throws an exception on unexpected failure. Use GetQueryManager and
        /// SelectFirstRow instead when more than one column value is required.
        /// </summary>
        /// <param name="connection">The connection to use to execute the query.</param>
        /// <param name="transaction">An optional transaction to participate in.</param>
        /// <param name="query">The query to execute.</param>
        /// <param name="parameters">An optional list of parameters that will be passed to the query.</param>
        /// <returns>The single scalar value requested, or an empty value if the query did not return any rows.</returns>
        /// <exception cref="ArgumentException">Thrown when the specified connection is not a known type.</exception>
        public static TValueType ExecuteQueryScalar<TValueType>(this IDbConnection connection,
                                                                IDbTransaction transaction, string query,
                                                                params object[] parameters)
        {
            return ExecuteQueryScalar<TValueType>(connection, transaction, false, query, parameters);
        }

        /// <summary>
        /// Executes an operational query through the given IDbConnection, returning the value of a single scalar
        /// retrieved from the query result. Throws an exception on unexpected failure. Use GetQueryManager and
        /// SelectFirstRow instead when more than one column value is required.
        /// </summary>
        /// <param name="connection">The connection to use to execute the query.</param>
        /// <param name="transaction">An optional transaction to participate in.</param>
        /// <param name="silent">Whether to avoid throwing framework exceptions that might occur.</param>
        /// <param name="query">The query to execute.</param>
        /// <param name="parameters">An optional list of parameters that will be passed to the query.</param>
        /// <returns>The single scalar value requested, or an empty value if the query did not return any rows.</returns>
        /// <exception cref="ArgumentException">Thrown when the specified connection is not a known type.</exception>
        public static TValueType ExecuteQueryScalar<TValueType>(this IDbConnection connection,
                                                                IDbTransaction transaction, bool silent,
                                                                string query, params object[] parameters)
        {
            // This stays null both when the query returns no rows and when a silent failure
            // occurs. Callers cannot tell these two cases apart.
            object result = null;
            DataAccessOperation operation = new DataAccessOperation("IDbConnectionExtensions.ExecuteQueryScalar",
                                                                    Runtime.StackTrace, silent);

            using (AuditedBlock route = new AuditedBlock(operation,
                                                         false, false, false))
            {
                try
                {
                    route.ReportQuery("Executing query '{0}' through {1}", connection, transaction, query, parameters);

                    if (connection is SqlConnection)
                    {
                        SqlCommand command = new SqlCommand(query, connection as SqlConnection);
                        command.CommandType = CommandType.Text;

                        command.AssignTransaction(transaction);

                        command.AddParameters(parameters);

                        command.ApplyTimeout();

                        result = command.ExecuteScalar();
                    }
                    else if (connection is OleDbConnection)
                    {
                        OleDbCommand command = new OleDbCommand(query, connection as OleDbConnection);
                        command.CommandType = CommandType.Text;

                        command.AssignTransaction(transaction);

                        command.AddParameters(parameters);

                        command.ApplyTimeout();

                        result = command.ExecuteScalar();
                    }
                    else if (connection.IsVistaDBConnection())
                    {
                        result = connection.BuildVistaDBCommand(transaction, query, parameters).ExecuteScalar();
                    }
                    else if (connection.IsOracleConnection())
                    {
                        result = connection.BuildOracleCommand(transaction, query, parameters).ExecuteScalar();
                    }
                    else
                    {
                        throw new ArgumentException("Unsupported connection type", "connection");
                    }
                }
                catch (Exception e)
                {
                    if (silent)
                    {
                        ApplicationLog.WriteFrameworkException(e, operation);
                    }
                    else
                    {
                        route.HandleFrameworkException(e);
                    }
                }
                finally
                {
                    if (result != null)
                    {
                        route.WriteLine("Result: {0}", result);
                    }
                    else
                    {
                        route.WriteLine("No scalar result was returned by the query");
                    }
                }
            }

            // A DBNull result is not null, so it goes to GetFieldValue with the type's default as
            // the fallback.
            if (result != null)
            {
                return QueryUtilities.GetFieldValue<TValueType>(result, default(TValueType));
            }

            // Callers receive default(TValueType), for example 0 for an int, when there is no row
            // or a silent failure occurs.
            return default(TValueType);
        }

        #endregion
    }
}
