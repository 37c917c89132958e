/*
 * Extension helpers for SQL Server and OLE DB commands. They bind an optional transaction of the
 * matching provider type and add positional parameters named @p1, @p2 and so on from an object
 * array. They also apply the shared timeout from QueryUtilities to any command. The OLE DB
 * parameter helper sets each parameter's DbType from its value and rejects value types it does not
 * map.
 */
namespace Evtalor.DataAccessShared;

using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using Common;
using RuntimeSupport;
using RuntimeSupport.Enumerations;
using DataAccessShared.Operations;

/// <summary>
/// Extension methods for the SqlCommand object
/// </summary>
public static class CommandExtensions
{
  /// <summary>
  /// Assign the specified transaction to the command object
  /// </summary>
  /// <param name="command">Command object</param>
  /// <param name="transaction">Transaction</param>
  public static void AssignTransaction(this SqlCommand command, IDbTransaction transaction)
  {
    if (command == null)
    {
      return;
    }

    // A null transaction leaves whatever transaction the command already has.
    if (transaction == null)
    {
      return;
    }

    if (transaction is SqlTransaction sqlTransaction)
    {
      command.Transaction = sqlTransaction;
    }
    else
    {
      // A transaction from another provider, such as an OleDbTransaction, cannot be used with a
      // SqlCommand and is rejected.
      throw new ArgumentException("The transaction is not valid for the command type", nameof(transaction));
    }
  }

  /// <summary>
  /// Add unnamed parameters to the command
  /// </summary>
  /// <param name="command">Command to update</param>
  /// <param name="parameters">Parameters</param>
  public static void AddParameters(this SqlCommand command, object[] parameters)
  {
    if (command == null || parameters == null || parameters.Length == 0)
    {
      return;
    }

    // add the parameters
    for (var f = 0; f < parameters.Length; f++)
    {
      // Names follow array order from 1: { 5, "abc" } becomes @p1 = 5 and @p2 = "abc", so the
      // query text must use those names; each SqlParameter infers its type from its value.
      var name = $"@p{f + 1}";
      var value = parameters[f];

      var sqlParameter = new SqlParameter(name, value);
      command.Parameters.Add(sqlParameter);
    }
  }

  /// <summary>
  /// Assign the specified transaction to the command object
  /// </summary>
  /// <param name="command">Command object</param>
  /// <param name="transaction">Transaction</param>
  public static void AssignTransaction(this OleDbCommand command, IDbTransaction transaction)
  {
    if (command == null)
    {
      return;
    }

    if (transaction == null)
    {
      return;
    }

    if (transaction is OleDbTransaction oleDbTransaction)
    {
      command.Transaction = oleDbTransaction;
    }
    else
    {
      throw new ArgumentException("The transaction is not valid for the command type", nameof(transaction));
    }
  }

  /// <summary>
  /// Add unnamed parameters to the command
  /// </summary>
  /// <param name="command">Command to update</param>
  /// <param name="parameters">Parameters</param>
  public static void AddParameters(this OleDbCommand command, object[] parameters)
  {
    if (command == null || parameters == null || parameters.Length == 0)
    {
      return;
    }

    // add the parameters
    for (var f = 0; f < parameters.Length; f++)
    {
      // apply a default name
      var name = $"@p{f + 1}";
      // OLE DB text commands match parameters by position rather than name, so the array order
      // must match the order of the markers in the query.
      var value = parameters[f];

      // apply the value
      var sqlParameter = new OleDbParameter(name, value);

      // types
      if (value is string str)
      {
        sqlParameter.DbType = DbType.String;
        // Size is taken from the string length, so "abc" gives Size 3.
        sqlParameter.Size = str.Length;
      }
      else if (value is int)
      {
        sqlParameter.DbType = DbType.Int32;
      }
      else if (value is bool)
      {
        sqlParameter.DbType = DbType.Boolean;
      }
      else if (value is DateTime dt)
      {
        // don't assign any time fractions
        sqlParameter.Value = dt.RemoveMilliseconds();
        sqlParameter.DbType = DbType.DateTime;
      }
      else if (value != DBNull.Value)
      {
        // Types other than string, int, bool and DateTime throw, and so does null, since only
        // DBNull.Value passes without a DbType.
        throw new InvalidOperationException($"Unknown parameter value type for {name} => {value}");
      }

      command.Parameters.Add(sqlParameter);
    }
  }

  internal static void ApplyTimeout(this IDbCommand command, string appliedTo = "command")
  {
    // A zero timeout leaves the command's own timeout unchanged.
    if (QueryUtilities.CommandTimeout != TimeSpan.Zero)
    {
      var op = new DataAccessOperation("CommandExtensions.ApplyTimeout");

      using (var ab = new AuditedBlock(op))
      {
        try
        {
          // TotalSeconds is rounded to whole seconds, so 2.5 minutes gives 150; any failure here,
          // such as a negative value, is logged and the command keeps its previous timeout.
          command.CommandTimeout = Convert.ToInt32(QueryUtilities.CommandTimeout.TotalSeconds);
          ab.WriteLine("A timeout of {0} has been applied to the {1}", QueryUtilities.CommandTimeout, appliedTo);
        }
        catch (Exception ex)
        {
          ApplicationLog.WriteFrameworkException(ex, op);
        }
      }
    }
  }
}
