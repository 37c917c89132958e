/*
 * Holds one SQL Server connection per instance, opened in the constructor and kept for the
 * object's life. Derived classes build stored-procedure commands and transactions on that shared
 * connection, and get command blocks labelled with ClassName plus a method name. Each entry point
 * calls Guard.NotDisposed before using the connection. Dispose closes and releases the connection
 * once, while the finalizer only marks the object disposed.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Evtalor.Common;

namespace Evtalor.DataAccessShared
{
    /// <summary>
    /// This class connects to the database and wraps the ADO.NET objects used to communicate with it.  This is the base for 
    /// all of the Data Access Classes that are generated.
    /// </summary>
    public abstract class DataAccessBase : IDisposableWithState
    {
        /// <summary>
        /// Joined with the method name in GetCommandBlock, so "Orders" and "Save" give
        /// "Orders.Save".
        /// </summary>
        protected abstract string ClassName { get; }

        private SqlConnection mConnection;

        protected DataAccessBase(string connectionString)
        {
            IsDisposed = false;

            mConnection = new SqlConnection(connectionString);
            // Open runs here, so a bad connection string or unreachable server fails construction
            // rather than first use.
            try
            {
                mConnection.Open();
            }
            catch
            {
                mConnection.Dispose();
                throw;
            }
        }

        ~DataAccessBase()
        {
            // Passing false skips the connection cleanup and only sets IsDisposed.
            Dispose(false);
        }

        public bool IsOpen
        {
            get
            {
                // False after disposal, or once the connection has reached Closed while the object
                // is still alive.
                return !IsDisposed && mConnection != null && mConnection.State != ConnectionState.Closed;
            }
        }

        protected internal SqlCommand GetDefaultCommand(string sprocName, SqlTransaction transaction = null)
        {
            Guard.NotDisposed(this, ClassName, null);

            SqlCommand retCommand = new SqlCommand(sprocName, mConnection, transaction)
            {
                CommandType = CommandType.StoredProcedure
            };

            // Every command carries this Int return-value parameter, so callers can read the
            // procedure's return code after execution.
            SqlParameter returnParam = new SqlParameter("return_value", SqlDbType.Int)
            {
                Direction = ParameterDirection.ReturnValue
            };

            retCommand.Parameters.Add(returnParam);

            return retCommand;
        }

        protected internal SqlTransaction BeginTransaction()
        {
            Guard.NotDisposed(this, ClassName, null);

            if (IsOpen)
            {
                return mConnection.BeginTransaction(IsolationLevel.Unspecified);
            }

            // Callers receive null instead of a transaction when the connection is not open.
            return null;
        }

        protected CommandBlock GetCommandBlock(string methodName, bool useTransaction)
        {
            // Passes a null commandName.
            return GetCommandBlock(null, methodName, useTransaction);
        }

        protected CommandBlock GetCommandBlock(string commandName, string methodName, bool useTransaction = false)
        {
            Guard.NotDisposed(this, ClassName, null);

            string fullName = ClassName + "." + methodName;

            return new CommandBlock(this, commandName, fullName, useTransaction);
        }

        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool cleanDiposal)
        {
            if (!IsDisposed)
            {
                if (cleanDiposal)
                {
                    if (mConnection != null)
                    {
                        try
                        {
                            // Errors from Close are swallowed so the finally block still releases
                            // and nulls the connection.
                            mConnection.Close();
                        }
                        catch { }
                        finally
                        {
                            mConnection.DisposeWithoutException();
                            mConnection = null;
                        }
                    }
                }

                // Set on both paths, so any later Dispose call does nothing.
                IsDisposed = true;
            }
        }
    }
}
