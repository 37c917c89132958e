using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Text;
using Evtalor.Common;
using Evtalor.RuntimeSupport;
using Evtalor.DataAccessShared.Operations;

namespace Evtalor.DataAccessShared
{
    /// <summary>
    /// Defines extension methods that simplify the usage discovery of objects of type AuditedBlock.
    /// </summary>
    public static class RuntimeExtensions
    {
        #region Internal methods

        /// <summary>
        /// Reports details of a query that is about to be executed through an AuditedBlock instance.
        /// </summary>
        /// <param name="auditedBlock">The source AuditedBlock to report details on.</param>
        /// <param name="description">A description of the operation to report.</param>
        /// <param name="connection">The connection used to execute a query.</param>
        /// <param name="transaction">The transaction, if any, in which the query will participate.</param>
        /// <param name="query">The query to be executed.</param>
        /// <param name="parameters">The parameters, if any, to be passed to the query execution.</param>
        internal static void ReportQuery(this AuditedBlock auditedBlock, string description,
                                         IDbConnection connection, IDbTransaction transaction,
                                         string query, object[] parameters)
        {
            // A null block makes the report a no-op instead of an error.
            if (auditedBlock == null)
            {
                return;
            }

            string databaseKey = null;
            string databaseDescription = null;

            if (connection is SqlConnection)
            {
                databaseKey = "SQL";
                databaseDescription = "a SQL Server database";
            }
            else if (connection is OleDbConnection)
            {
                databaseKey = "OLEDB";
                databaseDescription = "an OLEDB connection";
            }
            else if (connection.IsVistaDBConnection())
            {
                databaseKey = "VistaDB";
                databaseDescription = "a VistaDB database";
            }
            else if (connection.IsOracleConnection())
            {
                databaseKey = "Oracle";
                databaseDescription = "an Oracle database";
            }
            else
            {
                // The message for an unknown connection is logged, and the event log detail is not
                // set.
                auditedBlock.WriteLine("WARNING: Unknown connection type for query '{0}'!", query);
                return;
            }

            // The description receives the query as {0} and the engine description as {1}.
            auditedBlock.WriteLine(description, query, databaseDescription);

            // The returned list is never empty. With no parameters it holds a single "No
            // parameters supplied" line.
            List<string> parameterDetail = BuildParameterDetail(parameters);

            if (!parameterDetail.IsNullOrEmpty())
            {
                foreach (string parameterValue in parameterDetail)
                {
                    auditedBlock.WriteLine(parameterValue);
                }
            }

            // Only DataAccessOperation blocks get EventLogDetail. This detail also carries the
            // stack trace when one is present.
            DataAccessOperation op = auditedBlock.Operation as DataAccessOperation;
            if (op != null)
            {
                StringBuilder detail = new StringBuilder();
                detail.Append("Query (");
                detail.Append(databaseKey);
                detail.Append("): ");
                detail.AppendLine(query);

                if (!parameterDetail.IsNullOrEmpty())
                {
                    foreach (string parameterValue in parameterDetail)
                    {
                        detail.AppendLine(parameterValue);
                    }
                }

                if (transaction != null)
                {
                    detail.AppendLine("  -> Transaction supplied");
                }

                if (op.StackTrace != null)
                {
                    detail.AppendLine();
                    detail.AppendLine("Stack Trace:");
                    detail.AppendLine(op.StackTrace);
                }

                op.EventLogDetail = detail.ToString();
            }
        }

        /// <summary>
        /// Obtain detailed data about the given parameters to be passed to a query.
        /// </summary>
        /// <param name="parameters">An optional list of parameters that will be passed to the query.</param>
        /// <returns>A list containing the full detail of the supplied parameters.</returns>
        private static List<string> BuildParameterDetail(object[] parameters)
        {
            List<string> parameterDetail = new List<string>();

            if (parameters == null || parameters.Length == 0)
            {
                parameterDetail.Add("  -> No parameters supplied");
            }
            else
            {
                for (int i = 0; i < parameters.Length; i++)
                {
                    object parameter = parameters[i];

                    IDataParameter dbParameter = parameter as IDataParameter;
                    if (dbParameter != null)
                    {
                        // Return-value parameters are left out because they have no input value at
                        // this point.
                        if (dbParameter.Direction != ParameterDirection.ReturnValue)
                        {
                            if (dbParameter.Value == null ||
                                (dbParameter.Value is DBNull))
                            {
                                parameterDetail.Add("  -> @" + dbParameter.ParameterName + " = <null>");
                            }
                            else if (dbParameter.Value is string)
                            {
                                parameterDetail.Add(string.Format("  -> @{0} = '{1}'",
                                                                    dbParameter.ParameterName, dbParameter.Value));
                            }
                            else
                            {
                                parameterDetail.Add(string.Format("  -> @{0} = {1}",
                                                                    dbParameter.ParameterName, dbParameter.Value));
                            }
                        }
                    }
                    else if (parameter == null || (parameter is DBNull))
                    {
                        // Plain values have no name of their own, so they are labelled by 1-based
                        // position. The third value shows as @p3.
                        parameterDetail.Add(string.Format("  -> @p{0} = <null>", i + 1));
                    }
                    else if (parameter is string)
                    {
                        parameterDetail.Add(string.Format("  -> @p{0} = '{1}'", i + 1, parameter));
                    }
                    else
                    {
                        parameterDetail.Add(string.Format("  -> @p{0} = {1}", i + 1, parameter));
                    }
                }
            }

            return parameterDetail;
        }
        #endregion
    }
}
