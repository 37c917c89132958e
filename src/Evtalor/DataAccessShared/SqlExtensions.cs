using System;
using System.Data;
using System.Data.SqlClient;
using Evtalor.Common;

namespace Evtalor.DataAccessShared
{
    /// <summary>
    /// Defines extension methods for objects of type SqlCommand that allow executing SQL queries easily.
    /// </summary>
    public static class SqlExtensions
    {
        #region Methods

        /// <summary>
        /// Adds defined parameters to a SQL query to be executed. SQL queries should be formed to used hard-coded
        /// names for parameters, which bear no relationship with the query results. Also, SQL queries should be
        /// formed to parametrize output fields as named so that each parameter has its desired value after execution.
        /// </summary>
        /// <param name="command">The SqlCommand instance to simplify usage of.</param>
        /// <param name="parameterName">Hard-coded name of the query parameter to use.</param>
        /// <param name="type">SQL data type.</param>
        /// <param name="value">Actual data value.</param>
        /// <param name="isNullable">Whether to allow the parameter to be reset as null. Certain value parameters like
        /// dates and strings require allowing them to be null to be passed as DBNull rather than default values.
        /// </param>
        /// <returns>The created data parameter to then use directions.</returns>
        public static SqlParameter AddParameter(this SqlCommand command, string parameterName, SqlDbType type, object value,
                                                bool isNullable = false)
        {
            // The value is set first and then replaced by the mappings below for dates, versions,
            // text, zero integers and empty guids.
            SqlParameter parameter = new SqlParameter(parameterName, type);

            parameter.Value = value;
            parameter.Direction = ParameterDirection.Input;

            if (value is DateTime)
            {
                DateTime dateValue = (DateTime)value;

                // SQL Server datetime cannot hold MinValue or MaxValue. Non-nullable parameters
                // are clamped to the SQL limits, and nullable ones are sent as DBNull.
                if (dateValue == DateTime.MinValue)
                {
                    if (isNullable)
                    {
                        parameter.Value = DBNull.Value;
                    }
                    else
                    {
                        parameter.Value = QueryUtilities.SQLMinDateTime;
                    }
                }
                else if (dateValue == DateTime.MaxValue)
                {
                    if (isNullable)
                    {
                        parameter.Value = DBNull.Value;
                    }
                    else
                    {
                        parameter.Value = QueryUtilities.SQLMaxDateTime;
                    }
                }
            }
            else if (value is Version)
            {
                parameter.Value = value.ToString();
            }
            else if (type == SqlDbType.NVarChar)
            {
                string text = value as string;
                if (text == null)
                {
                    if (isNullable)
                    {
                        parameter.Value = DBNull.Value;
                    }
                    else
                    {
                        parameter.Value = String.Empty;
                        // A null value on a non-nullable NVarChar becomes an empty string, and the
                        // size is set to match that empty value.
                        parameter.Size = 0;
                    }
                }
                else if (isNullable && (text.Length == 0))
                {
                    parameter.Value = DBNull.Value;
                }
                else
                {
                    parameter.Value = text;
                    // The size equals the text length, so "abc" gets size 3.
                    parameter.Size = text.Length;
                }
            }
            else if (type == SqlDbType.Int &&
                     isNullable)
            {
                // For a nullable Int or SmallInt, 0 means "no value" and is sent as DBNull. A null
                // value converts to 0 and is therefore also sent as DBNull.
                int intValue = Convert.ToInt32(value);
                if (intValue == 0)
                {
                    parameter.Value = DBNull.Value;
                }
                else
                {
                    parameter.Value = intValue;
                }
            }
            else if (type == SqlDbType.SmallInt &&
                      isNullable)
            {
                short shortValue = Convert.ToInt16(value);
                if (shortValue == 0)
                {
                    parameter.Value = DBNull.Value;
                }
                else
                {
                    parameter.Value = shortValue;
                }
            }
            else if (type == SqlDbType.UniqueIdentifier &&
                     isNullable)
            {
                bool empty = false;
                if (value is Guid)
                {
                    empty = ((Guid)value == Guid.Empty);
                }
                else if (value is string)
                {
                    // The string must parse as a Guid, or the constructor throws a
                    // FormatException. Other value types are sent unchanged.
                    empty = (new Guid((string)value) == Guid.Empty);
                }

                if (empty)
                {
                    parameter.Value = DBNull.Value;
                }
            }

            command.Parameters.Add(parameter);

            return parameter;
        }

        /// <summary>
        /// Retrieves the ReturnValue output parameter from a SqlCommand execution. Commands using ReturnValue
        /// parameters are usually stored procedures that return success/error codes or similar status results.
        /// </summary>
        /// <param name="command">The SqlCommand instance to obtain the return value from.</param>
        /// <returns>The stored procedure return value, or -1 when the command did not use any return value.</returns>
        public static int GetReturnValue(this SqlCommand command)
        {
            int returnValue = -1;

            // Only a parameter named exactly "return_value" is read. A missing one gives -1, which
            // a procedure might also return itself.
            if (command.Parameters.Contains("return_value"))
            {
                returnValue = Convert.ToInt32(command.Parameters["return_value"].Value);
            }

            return returnValue;
        }
        #endregion
    }
}
