/*
 * Wraps one stored procedure call for a DataAccessBase: the constructor optionally begins a
 * transaction, optionally creates a command bound to it, and opens an audited block for the
 * calling method. Callers add parameters and execute, then must call CommitTransaction before
 * disposal, because disposal rolls back any transaction still held. Each execution logs the
 * procedure name and parameters through the audited block. When the command was named at
 * construction, disposal logs its return code, then releases the command, the transaction and the
 * audit block in that order.
 */
namespace Evtalor.DataAccessShared;

using System;
using System.Data.SqlClient;
using Common;
using RuntimeSupport;
using RuntimeSupport.Enumerations;
using DataAccessShared.Operations;

/// <summary>
/// Manages a SQL server transaction and command call
/// </summary>
/// <remarks>
/// Create this object to manage a transaction if required and then obtain a command object to call a stored procedure.
/// If the command is not committed, the command and transaction will be disposed in such away that an exception will
/// occur.
/// <para>
/// If available, the return value from the called stored procedure will be output under developer level.
/// </para>
/// </remarks>
public class CommandBlock : IDisposable
{
  private readonly DataAccessBase mDataAccess;
  private SqlTransaction mTransaction;
  private SqlCommand mCommand;
  private AuditedBlock mAuditedBlock;
  private readonly bool mWriteCommandReturnValueOnDispose;

  /// <summary>
  /// The transaction is begun before the command is created so CreateCommand can bind the command
  /// to it; a null or blank commandName leaves no command, and a command made later through
  /// CreateCommand never turns on the return-code logging on dispose.
  /// </summary>
  internal CommandBlock(DataAccessBase da, string commandName, string methodName, bool useTransaction)
  {
    mDataAccess = da;

    if (useTransaction)
    {
      mTransaction = mDataAccess.BeginTransaction();
    }

    if (!string.IsNullOrWhiteSpace(commandName))
    {
      CreateCommand(commandName);
      mWriteCommandReturnValueOnDispose = true;
    }

    var st = Runtime.StackTrace;
    var op = new DataAccessOperation(methodName, true, st);

    mAuditedBlock = new AuditedBlock(op);
  }

  /// <summary>
  /// Create a command object for the specified database procedure
  /// </summary>
  /// <param name="commandName">Procedure name</param>
  /// <returns>The command object for the transaction</returns>
  /// <remarks>
  /// The command timeout will be set with the value from QueryUtilities
  /// </remarks>
  public SqlCommand CreateCommand(string commandName)
  {
    Guard.NotNullEmptyOrWhitespace(nameof(commandName), commandName);

    // Any earlier command is disposed first, so the block holds at most one command and a second
    // call replaces the first.
    ReleaseCommand();

    // With no data access object the command stays null, and the methods that need one then return
    // -1 or null instead of executing.
    mCommand = mDataAccess?.GetDefaultCommand(commandName, mTransaction);
    return mCommand;
  }

  /// <summary>
  /// Add a parameter to the current command
  /// </summary>
  /// <param name="parameterName">Parameter name</param>
  /// <param name="type">SQL param type</param>
  /// <param name="value">Param value</param>
  /// <param name="isNullable">True if it is OK to be empty</param>
  /// <returns>The parameter object</returns>
  public SqlParameter AddParamterToCommand(string parameterName, System.Data.SqlDbType type, object value, bool isNullable = false)
  {
    Guard.NotNullEmptyOrWhitespace(nameof(parameterName), parameterName);

    if (mCommand == null)
    {
      // Without a command no parameter is added and null comes back rather than an exception.
      return null;
    }

    return mCommand.AddParameter(parameterName, type, value, isNullable);
  }

  /// <summary>
  /// Obtain the return value from the called stored procedure
  /// </summary>
  /// <returns>Said return value. This method throws an exception if not return value can be obtained</returns>
  public int GetCommandReturnValue()
  {
    if (mCommand != null)
    {
      return mCommand.GetReturnValue();
    }

    // -1 only signals that no command exists; it is not a value read from the procedure.
    return -1;
  }

  /// <summary>
  /// Execute the command object to obtain a record reader
  /// </summary>
  /// <returns>Data reader</returns>
  public SqlDataReader ExecuteReader()
  {
    // Reporting comes before execution, so a call that then fails is still logged with its
    // parameters.
    Report();

    return mCommand?.ExecuteReader();
  }

  /// <summary>
  /// Execute a command against the connection
  /// </summary>
  /// <returns>Value passed back from the procedure</returns>
  public int ExecuteNonQuery()
  {
    if (mCommand != null)
    {
      Report();

      return mCommand.ExecuteNonQuery();
    }

    return -1;
  }

  /// <summary>
  /// If possible, write the return value from the procedure to the log and exit safely
  /// </summary>
  public void WriteCommandReturnValue()
  {
    if (mCommand != null && mAuditedBlock != null)
    {
      // Runs from Dispose before the command is released, because the command is needed to read
      // the value.
      var rt = mCommand.GetReturnValue();
      mAuditedBlock.WriteLine("Return code from '{0}' = {1}", mCommand.CommandText, rt);
    }
  }

  private void ReleaseCommand()
  {
    if (mCommand != null)
    {
      mCommand.DisposeWithoutException();
      mCommand = null;
    }
  }

  /// <summary>
  /// Commit the SQL transaction and release resources
  /// </summary>
  public void CommitTransaction()
  {
    // The field is cleared after committing so Dispose finds no transaction and skips its
    // rollback; with no transaction this does nothing.
    if (mTransaction != null)
    {
      mTransaction.Commit();
      mTransaction.DisposeWithoutException();
      mTransaction = null;
    }
  }

  private void Report()
  {
    if (mCommand != null && mAuditedBlock != null)
    {
      object[] ps = null;

      if (mCommand.Parameters != null && mCommand.Parameters.Count > 0)
      {
        // The parameter objects are copied into an array that ReportQuery receives along with the
        // connection and transaction.
        ps = new object[mCommand.Parameters.Count];

        for (var f = 0; f < mCommand.Parameters.Count; f++)
        {
          ps[f] = mCommand.Parameters[f];
        }
      }

      mAuditedBlock.ReportQuery("Executing procedure '{0}' through {1}", mCommand.Connection, mCommand.Transaction, mCommand.CommandText, ps);
    }
  }

  /// <summary>
  /// Output information on the passed exception within the audit framework
  /// </summary>
  /// <param name="ex">Exception to be managed</param>
  public void HandleException(Exception ex)
  {
    if (mAuditedBlock != null)
    {
      mAuditedBlock.HandleFrameworkException(ex);
    }
    else
    {
      // Without an audit block the exception goes straight to the application log at Environment
      // level.
      ApplicationLog.WriteFrameworkException(ex, ExceptionLogLevel.Environment);
    }
  }

  void IDisposable.Dispose()
  {
    // if one has been require, write the return value from the executed procedure
    if (mWriteCommandReturnValueOnDispose)
    {
      try
      {
        WriteCommandReturnValue();
      }
      catch (Exception)
      {
        // No return value is available (the call failed, never ran, or its reader is still open);
        // the command, transaction and audit block are still released below.
      }
    }

    ReleaseCommand();

    // A transaction still held here was never committed, so it is rolled back; after
    // CommitTransaction this branch is skipped.
    if (mTransaction != null)
    {
      mTransaction.Rollback();
      mTransaction.DisposeWithoutException();
      mTransaction = null;
    }

    // pulse the audit system
    mAuditedBlock?.DisposeWithoutException();
    // Cleared so a second Dispose finds nothing left to release; the command and transaction are
    // already null by then as well.
    mAuditedBlock = null;
  }
}
