/*
 * Extension methods run small diagnostic statements on a SQL Server connection and write their
 * progress to an operation log, plus a helper that matches SqlError numbers. SetNoCountOff works
 * inside a child SharedOperation linked to the caller's operation. ReportExtendedInformationTo
 * writes directly to the operation it is given. In both methods an exception is passed to the
 * operation's HandleException rather than propagating from here. Neither method opens the
 * connection, so a closed connection surfaces through that handler.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace System.Data.SqlClient
{
    using Evtalor.Common;
    using Evtalor.EmailSignatureManager.Shared;

    /// <summary>
    /// A static class containing instance methods that extend the functionality of the <see cref="SqlConnection"/> class.
    /// </summary>
    public static class SqlConnectionExtensions
    {
        #region Methods

        /// <summary>
        /// Executes SET NOCOUNT OFF on the SQL connection.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="parentOperation">The parent operation for logging purposes.</param>
        public static void SetNoCountOff(this SqlConnection connection, Evtalor.Common.OperationBase parentOperation)
        {
            // The using block disposes the child operation once the command has run or failed.
            using (var op = new SharedOperation(
                nameof(SqlConnectionExtensions), 
                nameof(SetNoCountOff), 
                parentOperation))
            {
                try
                {
                    op.RawData("Executing SET NOCOUNT OFF...");

                    // 
                    // Execute set no count off on the connection
                    // 
                    SqlCommand cmd = new SqlCommand()
                    {
                        Connection = connection,
                        CommandText = "SET NOCOUNT OFF",
                        CommandType = CommandType.Text
                    };

                    // With NOCOUNT off, the server sends row-count messages, so ExecuteNonQuery on
                    // later commands returns affected row counts instead of -1.
                    cmd.ExecuteNonQuery();
                }
                catch (Exception exception)
                {
                    op.HandleException(
                        exception,
                        "An unexpected exception occurred executing the 'SET NOCOUNT OFF' command");
                }
            }
        }

        /// <summary>
        /// Logs the server version, current database and login name for the connection to reportTo.
        /// </summary>
        public static void ReportExtendedInformationTo(
            this SqlConnection connection,
            OperationBase reportTo)
        {
            try
            {
                // 
                // Print SQL Server information to the operation log
                // 
                reportTo.RawData("Querying for SQL Server information...");
                // The query returns one row with three aliased columns, which are read by name
                // below.
                SqlCommand cmd = new SqlCommand()
                {
                    Connection = connection,
                    CommandText = "SELECT @@version AS \"Version\", DB_NAME() AS \"Database\", SYSTEM_USER AS \"User\"",
                    CommandType = CommandType.Text
                };

                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    // Only the first row is read; if no row comes back, nothing beyond the opening
                    // line is logged.
                    if (reader != null && reader.Read())
                    {
                        // Convert.ToString turns a DBNull column into an empty string.
                        string version = Convert.ToString(reader["Version"]);
                        string currentDatabase = Convert.ToString(reader["Database"]);
                        string currentUser = Convert.ToString(reader["User"]);

                        if (version != null)
                        {
                            version = version.Trim();
                            // The order matters: a full newline pair is replaced first so it
                            // becomes a single separator, then any stray \r or \n is replaced.
                            // Example: with a \r\n newline, "A\r\n\tB" becomes "A, \tB" and then
                            // "A,  B".
                            version = version.Replace(Environment.NewLine, ", ");
                            version = version.Replace("\r", ",");
                            version = version.Replace("\n", ",");
                            version = version.Replace("\t", " ");
                        }

                        if (currentDatabase != null)
                        {
                            currentDatabase = currentDatabase.Trim();
                        }

                        if (currentUser != null)
                        {
                            currentUser = currentUser.Trim();
                        }

                        reportTo.RawData(" => Server: " + version);
                        reportTo.RawData(" => Database: " + currentDatabase);
                        reportTo.RawData(" => User: " + currentUser);
                    }
                }
            }
            catch (Exception exception)
            {
                // The message passed here goes to the operation along with the exception.
                reportTo.HandleException(
                    exception,
                    "An unexpected exception occurred querying for the SQL Server information");
            }
        }

        #endregion
    }

    public static class SqlErrorExtensions
    {
        #region Methods - Internal

        internal static bool IsErrorCode(this SqlError error, int code)
        {
            // A null error gives false instead of throwing.
            return ((error != null) && (error.Number == code));
        }
        #endregion
    }
}
