/*
 * Loads the rows returned by one command into a DataSet through a provider-specific data adapter
 * and lets callers find, add, edit and delete rows in its first table. The changes are then
 * written back through the same adapter. The constructor picks the adapter and command builder
 * from the command's type (SQL Server, OLE DB or VistaDB), and every later save, delete and
 * identity lookup goes through that adapter. While subscribed to the adapter's row-updated event,
 * each inserted row triggers an identity query whose result is kept in LastIdentity. An
 * insert-only manager refuses deletes and accepts only AlwaysAddNewRow saves.
 */
namespace Evtalor.DataAccessShared;

using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using Common;
using Enumerations;
using RuntimeSupport;
using Operations;

/// <summary>
/// Manage changes to a data set
/// </summary>
/// <remarks>
/// This class operates using the internal dataset. You can use it to update records within the 
/// data set and then post the changes back to the database through the <see cref="CommitChanges"/> method
/// or you can use it to create, manage, and execute commands without going near the effort of creating your own command object.
/// If you use the ExecuteQuery then the latest identity will be assigned to the LastIdentity property.
/// </remarks>
public class DataChangeManager : IDisposableWithState
{
  private IDbCommand mCommand;
  /// <summary>
  /// True when this manager owns the command and disposes it in Dispose.
  /// </summary>
  private readonly bool mDisposeCommand;
  private IDataAdapter mAdapter;
  /// <summary>
  /// Applied to the identity queries and handed out by GetObjects; it is never committed, rolled
  /// back or disposed here.
  /// </summary>
  private IDbTransaction mCurrentTransaction;
  /// <summary>
  /// Set for managers that only add rows; it limits the initial fill and blocks deletes and every
  /// save mode except AlwaysAddNewRow.
  /// </summary>
  private readonly bool mForInsertOnly;
  private DataSet mDataSet;
  
  /// <summary>
  /// Prevents attaching the row-updated handler twice, which would run the identity query twice for
  /// each insert.
  /// </summary>
  private bool mSubscribedToRowUpdatedEvent;

  /// <summary>
  /// If this is a VistaDB manager then this will be assigned to this property
  /// </summary>
  internal VistaDBSupport.VistaDBRowUpdatedManager RowUpdatedManager { get; set; }

  /// <summary>
  /// Create an instance of this type
  /// </summary>
  /// <param name="command">Command object</param>
  /// <param name="disposeCommand">True if the command is to be disposed</param>
  /// <param name="transaction">Transaction object</param>
  /// <param name="forInsertOnly">True if the instance is to be created to load no records and only to insert new records</param>
  internal DataChangeManager(IDbCommand command, bool disposeCommand, IDbTransaction transaction = null, bool forInsertOnly = false)
  {
    IsDisposed = false;
    mCommand = command;
    mDisposeCommand = disposeCommand;
    mCurrentTransaction = transaction;
    mForInsertOnly = forInsertOnly;

    // based on the object type, create an adapter to operate at that level on the database
    if (command is SqlCommand sqlCommand)
    {
      var a = new SqlDataAdapter(sqlCommand);
      // The builder is not stored: constructing it attaches it to the adapter, which then
      // generates insert, update and delete commands from the select. Bracket quoting allows
      // column names with spaces or reserved words, and OverwriteChanges builds the update and
      // delete conditions from the key alone.
      new SqlCommandBuilder(a) { QuotePrefix = "[", QuoteSuffix = "]", ConflictOption = ConflictOption.OverwriteChanges };

      mAdapter = a;
      mDataSet = new DataSet();

      if (mForInsertOnly)
      {
        // Insert-only fill reads at most one row, the one at zero-based position 1, into a table
        // named Table; the fill still builds the columns that new rows need.
        a.Fill(mDataSet, 1, 1, "Table");
      }
      else
      {
        // A full fill loads every row of the command result, and the first table becomes Table.
        a.Fill(mDataSet);
      }
    }
    else if (command is OleDbCommand oleDbCommand)
    {
      // The OLE DB path follows the SQL Server one, with the same quoting, conflict option and
      // fill rules.
      var a = new OleDbDataAdapter(oleDbCommand);
      new OleDbCommandBuilder(a) { QuotePrefix = "[", QuoteSuffix = "]", ConflictOption = ConflictOption.OverwriteChanges };

      mAdapter = a;
      mDataSet = new DataSet();

      if (mForInsertOnly)
      {
        a.Fill(mDataSet, 1, 1, "Table");
      }
      else
      {
        a.Fill(mDataSet);
      }
    }
    else if (command.IsVistaDBCommand())
    {
      mDataSet = new DataSet();
      // For VistaDB the helper builds and fills the adapter itself and is given the insert-only
      // flag.
      mAdapter = command.BuildVistaDBDataAdapter(mDataSet, mForInsertOnly);
    }
    else
    {
      // Any other command type is rejected, so a constructed manager always has an adapter.
      throw new ArgumentException("Unsupported command type", nameof(command));
    }
  }

  ~DataChangeManager()
  {
    // Passing true marks a finalizer call, so Dispose only sets the disposed flag and leaves the
    // command, adapter and data set alone.
    Dispose(true);
  }

  /// <summary>
  /// Main data source for this instance
  /// </summary>
  public DataTable Table => mDataSet.Tables[0];

  /// <summary>
  /// Create a new row and add it to the datatable structure
  /// </summary>
  /// <returns>The new row</returns>
  /// <remarks>
  /// The row will not be added to the data set until you call the <see cref="AddNewRowToTable"/> method. If you use this method
  /// with <see cref="LocateRowForObject"/> then create the row only if you do not receive one back from the locate the method!
  /// </remarks>
  public DataRow CreateNewRow()
  {
    // The row has the table's schema and defaults but is detached; it reaches the database only
    // after AddNewRowToTable and CommitChanges.
    return Table.NewRow();
  }

  /// <summary>
  /// Identify the row to operate on or post a newly identified one
  /// </summary>
  /// <param name="id">Vale of the record to locate. If Int32 then it must be a valid value, if string then it must not be null or white space</param>
  /// <param name="idFieldName">Name of the field to search to find the identity column for the record</param>
  /// <param name="mode">How to determine if the found record is suitable for this update manager</param>
  /// <param name="row">On return the data row containing the record to manage or null if not found</param>
  /// <param name="isNewRecord">On exit this indicates that the row is new and needs adding to the table</param>
  /// <remarks>
  /// The underlying <see cref="Table"/> is query for <c>idFieldName</c> and the passed value to identify the matched row.
  /// </remarks>
  public void GetRowForObject(object id, string idFieldName, SaveObjectMode mode, out DataRow row, out bool isNewRecord)
  {
    Guard.EnumDefined(nameof(mode), mode);
    Guard.EnumIsNot(nameof(mode), mode, SaveObjectMode.Unknown);

    // An insert-only manager has loaded at most one row, so it accepts only AlwaysAddNewRow and
    // any other mode fails the guard.
    if (mForInsertOnly)
    {
      Guard.EnumIs(nameof(mode), mode, SaveObjectMode.AlwaysAddNewRow);
    }

    row = null;
    isNewRecord = false;
    bool findRecord = false;

    // AlwaysAddNewRow always gives a new row, and LocateRecord always searches. RecordSelected
    // gives a new row when none were loaded, takes the only row when one was, and searches by id
    // when there are more. For example, RecordSelected with three loaded rows and id 42 searches
    // for the single row whose field equals 42; if none matches, a detached new row is returned
    // with isNewRecord true.
    if (mode == SaveObjectMode.AlwaysAddNewRow)
    {
      isNewRecord = true;
    }
    else if (mode == SaveObjectMode.RecordSelected)
    {
      if (Table.Rows.Count == 0)
      {
        isNewRecord = true;
      }
      else if (Table.Rows.Count == 1)
      {
        row = Table.Rows[0];
      }
      else
      {
        findRecord = true;
      }
    }
    else if (mode == SaveObjectMode.LocateRecord)
    {
      findRecord = true;
    }

    if (findRecord)
    {
      row = LocateRowForObject(id, idFieldName);

      if (row == null)
      {
        isNewRecord = true;
      }
    }

    if (isNewRecord)
    {
      // The new row is returned detached; the caller must add it with AddNewRowToTable once its
      // fields are set.
      row = CreateNewRow();
    }
  }

  private DataRow LocateRowForObject(object id, string idFieldName)
  {
    DataRow found = null;
    string query = null;

    // Only positive ints build a filter: id 42 with field Id gives Id = 42, while 0 or negative
    // leaves the query null, so no row is found and GetRowForObject creates a new one.
    if (id is int idNum)
    {
      if (idNum > 0)
      {
        query = $"{idFieldName} = {idNum}";
      }
    }
    else if (id is string idString)
    {
      // A null, empty or blank string also leaves the query null; other strings go through
      // QueryUtilities.EscapeSQL before being quoted into the filter.
      if (!string.IsNullOrWhiteSpace(idString))
      {
        var edit = QueryUtilities.EscapeSQL(idString);
        query = $"{idFieldName} = '{edit}'";
      }
    }
    else
    {
      // Any other id type, including null, throws instead of returning no row.
      throw new ArgumentException($"Unable to locate a record using ID {id} as its type is not supported");
    }

    var dt = Table;

    if (dt != null && !string.IsNullOrEmpty(query))
    {
      // DataTable.Select filters the rows already loaded in memory; it does not query the
      // database.
      var rows = dt.Select(query);

      // Exactly one match is required: no match or several matches both return null, which
      // GetRowForObject treats as a new record.
      if (rows != null && rows.Length == 1)
      {
        found = rows[0];
      }
    }

    return found;
  }

  /// <summary>
  /// Add a new row to the table
  /// </summary>
  /// <param name="row">New row</param>
  /// <remarks>
  /// When using the strongly typed database code then this is not required however if you code the data access
  /// directly into the application using SqlDataReader then this method is your only way of adding new record.
  /// <para>
  /// This method will simply return if this instance has been created in insert mode.
  /// </para>
  /// </remarks>
  public void AddNewRowToTable(DataRow row)
  {
    var dt = Table;

    if (dt != null && row != null)
    {
      // Adding gives the row the Added state, so the next CommitChanges inserts it; a null row is
      // ignored.
      dt.Rows.Add(row);
    }
  }

  /// <summary>
  /// Try to locate the row specified by the ID column name and mark it for deletion
  /// </summary>
  /// <param name="id">Identity column ID</param>
  /// <param name="idFieldName">Column name to used</param>
  public void DeleteRowForObject(object id, string idFieldName)
  {
    Guard.NotDisposed(this);
    // Insert-only managers throw ApplicationException here instead of deleting.
    ThrownIfCreatedToInsertOnly();

    var row = LocateRowForObject(id, idFieldName);
    if (row != null)
    {
      // Delete only marks the row; the database row goes at the next CommitChanges, and an
      // unmatched id changes nothing.
      row.Delete();
    }
  }

  /// <summary>
  /// Commit the changes to the database
  /// </summary>
  /// <param name="rethrowException">True if any exception should be re-thrown as well as recorded in the diagnostic log</param>
  /// <param name="recordUpdatedRows">True if the number of updated rows is to be recorded to the diagnostic log</param>
  /// <returns>True for success</returns>
  public bool CommitChanges(bool rethrowException = false, bool recordUpdatedRows = true)
  {
    Guard.NotDisposed(this);

    var status = false;
    var op = new DataAccessOperation("DataChangeManager.CommitChanges", Runtime.StackTrace);

    using (var ab = new AuditedBlock(op, true))
    {
      try
      {
        // Update sends every added, modified and deleted row through the builder's generated
        // commands and returns the number of rows affected, for example 3 after two inserts and
        // one edit.
        var ct = mAdapter.Update(mDataSet);

        if (recordUpdatedRows)
        {
          if (ct != 1)
          {
            ab.WriteLine("Updated {0} rows", ct);
          }
          else
          {
            ab.WriteLine("Updated one row");
          }
        }

        status = true;
      }
      catch (Exception ex) when (!rethrowException)
      {
        // The filter lets the exception propagate when rethrowException is true; otherwise it is
        // logged here and the method returns false.
        ab.HandleFrameworkException(ex);
      }
    }

    return status;
  }

  /// <summary>
  /// Delete all rows from the table
  /// </summary>
  /// <param name="commit">True if the deleted records are to be removed from the database as well</param>
  /// <returns>
  /// The number of records deleted or negative one if something "bad" happened 
  /// </returns>
  public int DeleteAllRows(bool commit)
  {
    Guard.NotDisposed(this);
    ThrownIfCreatedToInsertOnly();

    var ct = 0;
    using (var ab = new AuditedBlock(new DataAccessOperation("DataChangeManager.DeleteAllRows")))
    {
      try
      {
        // Rows are only marked deleted and counted here, so ct is the number of rows marked, not
        // rows removed from the database yet.
        foreach (DataRow row in Table.Select())
        {
          row.Delete();
          ct++;
        }
      }
      catch (Exception ex)
      {
        ab.HandleFrameworkException(ex);
        // -1 reports a failure while marking, and the commit below is skipped because ct is not
        // positive.
        ct = -1;
      }

      if (commit && ct > 0)
      {
        // CommitChanges logs its own failures here instead of throwing, so a failed commit
        // returns -1.
        if (!CommitChanges())
        {
          ct = -1;
        }
      }

      ab.SetReturnValue(ct);
    }

    return ct;
  }

  /// <summary>
  /// Subscribe to the row updated event for table configured to return to us a database generated
  /// identity
  /// </summary>
  public void SubscribeToRowUpdatedHandler()
  {
    Guard.NotDisposed(this);
    // A second subscription throws instead of attaching the handler again.
    Guard.IsFalse(nameof(mSubscribedToRowUpdatedEvent), mSubscribedToRowUpdatedEvent, "Already subscribed to RowUpdate event");

    if (mAdapter is SqlDataAdapter sqlAdapter)
    {
      // The handler runs during Update for each row sent, so it must be attached before
      // CommitChanges for LastIdentity to be captured.
      sqlAdapter.RowUpdated += SqlDataAdapter_RowUpdated;
      mSubscribedToRowUpdatedEvent = true;
    }
    else if (mAdapter is OleDbDataAdapter oleDbAdapter)
    {
      oleDbAdapter.RowUpdated += OleDbDataAdapter_RowUpdated;
      mSubscribedToRowUpdatedEvent = true;
    }
    else if (mAdapter.IsVistaDBAdapter())
    {
      // The VistaDB helper reports whether it subscribed, and that result sets the flag.
      mSubscribedToRowUpdatedEvent = VistaDBSupport.SubscribeToRowUpdatedHandler(this);
    }
    else
    {
      throw new InvalidOperationException("The type of the adapter is not supported");
    }

    // reset the stored identity
    LastIdentity = 0;
  }

  /// <summary>
  /// Unsubscribe from the row updated handler
  /// </summary>
  public void UnsubscribeFromRowUpdatedHandler()
  {
    // After disposal or without a subscription nothing happens, so further calls have no effect.
    if (!IsDisposed)
    {
      if (mSubscribedToRowUpdatedEvent)
      {
        if (mAdapter is SqlDataAdapter sqlAdapter)
        {
          sqlAdapter.RowUpdated -= SqlDataAdapter_RowUpdated;
          mSubscribedToRowUpdatedEvent = false;
        }
        else if (mAdapter is OleDbDataAdapter oleDbAdapter)
        {
          oleDbAdapter.RowUpdated -= OleDbDataAdapter_RowUpdated;
          mSubscribedToRowUpdatedEvent = false;
        }
        else if (mAdapter.IsVistaDBAdapter())
        {
          VistaDBSupport.UnsubscribeFromRowUpdatedHandler(this);
          mSubscribedToRowUpdatedEvent = false;
        }
      }
    }
  }

  private void SqlDataAdapter_RowUpdated(object sender, SqlRowUpdatedEventArgs e)
  {
    // if we are inserting a new record then obtain the inserted object's identity
    if (e.StatementType == StatementType.Insert)
    {
      // obtain the identify file
      using (var cmd = new SqlCommand())
      {
        cmd.Connection = e.Command.Connection;
        // @@IDENTITY is read on the insert's own connection right after each inserted row, so with
        // several new rows LastIdentity ends up holding the last one.
        cmd.CommandText = "SELECT @@IDENTITY";
        cmd.CommandType = CommandType.Text;
        // SqlClient will not run a command on a connection with a pending transaction unless the
        // command is enlisted in it; with no stored transaction this leaves the command
        // unenlisted.
        cmd.AssignTransaction(mCurrentTransaction);
        var idObj = cmd.ExecuteScalar();

        if (idObj is int id)
        {
          // set the LastIdentity value
          LastIdentity = id;
        }
        else if (idObj is decimal dec)
        {
          // SQL Server returns @@IDENTITY as numeric, which arrives as decimal; Convert.ToInt32
          // throws OverflowException above Int32.MaxValue, and a DBNull result leaves LastIdentity
          // unchanged.
          LastIdentity = Convert.ToInt32(dec);
        }
      }
    }
  }

  private void OleDbDataAdapter_RowUpdated(object sender, OleDbRowUpdatedEventArgs e)
  {
    // if we are inserting a new record then obtain the inserted object's identity
    if (e.StatementType == StatementType.Insert)
    {
      // obtain the identify file
      using (var cmd = new OleDbCommand())
      {
        cmd.Connection = e.Command.Connection;
        // Same identity lookup as the SQL Server handler, run over the OLE DB connection and
        // transaction.
        cmd.CommandText = "SELECT @@IDENTITY";
        cmd.CommandType = CommandType.Text;
        cmd.AssignTransaction(mCurrentTransaction);
        var idObj = cmd.ExecuteScalar();

        if (idObj is int id)
        {
          // set the LastIdentity value
          LastIdentity = id;
        }
        else if (idObj is decimal dec)
        {
          LastIdentity = Convert.ToInt32(dec);
        }
      }
    }
  }

  /// <summary>
  /// True if the base table has the specified field
  /// </summary>
  /// <param name="name">Table name</param>
  /// <returns>True if the field exists in the base table.</returns>
  public bool HasField(string name)
  {
    var f = false;

    if (Table != null)
    {
      if (Table.Columns != null)
      {
        f = Table.Columns.Contains(name);
      }
    }

    return f;
  }

  /// <summary>
  /// Expose the underlying objects
  /// </summary>
  /// <param name="connection">Connection object</param>
  /// <param name="transaction">Transaction object</param>
  internal void GetObjects(out IDbConnection connection, out IDbTransaction transaction)
  {
    // After Dispose the command is null, so both outputs come back null.
    if (mCommand != null)
    {
      connection = mCommand.Connection;
      transaction = mCurrentTransaction;
    }
    else
    {
      connection = null;
      transaction = null;
    }
  }

  /// <summary>
  /// Copy rows from this table to the specified target
  /// </summary>
  /// <param name="target">Target</param>
  /// <param name="customUpgrade">Custom upgrade procedure - see remarks section</param>
  /// <returns>True for success and false otherwise</returns>
  /// <remarks>
  /// Use this method to copy rows from a result row set to another only if the base result sets have
  /// some common field names. If the custom upgrade is provided it will be executed after any direct
  /// field matches are made and before the row is added to the underlying target. The method will be
  /// passed in a row for an active record from the base table and a second row for the destination table.<br/><br/>
  /// To make a direct copy of a source table to a destination table with matching field names then 
  /// you can copy all rows using:<br/>
  /// <c>dcmSrc.CopyRows(dcmDest);</c>
  /// </remarks>
  public bool CopyRows(DataChangeManager target, Action<DataRow, DataRow> customUpgrade = null)
  {
    Guard.NotDisposed(this);
    Guard.NotDisposed(target);

    var status = false;
    var op = new DataAccessOperation("DataChangeManager.CopyRows");
    using (var ab = new AuditedBlock(op))
    {
      var ct = 0;
      try
      {
        var dtSource = Table;

        foreach (DataRow srce in dtSource.Rows)
        {
          // Each source row becomes a new target row that receives only the columns whose names
          // also exist in the target; customUpgrade then adjusts it before it is added.
          var dest = target.CreateNewRow();

          foreach (DataColumn col in dtSource.Columns)
          {
            if (target.HasField(col.ColumnName))
            {
              dest[col.ColumnName] = srce[col];
            }
          }

          if (customUpgrade != null)
          {
            customUpgrade(srce, dest);
          }

          target.AddNewRowToTable(dest);
          // Each row is committed on its own with rethrow on, so the first failure ends the loop
          // in the catch below; rows already copied stay committed and status stays false.
          target.CommitChanges(true);
          ct++;
        }

        status = true;
      }
      catch (Exception ex)
      {
        ApplicationLog.WriteFrameworkException(ex, op);
      }
      finally
      {
        if (status)
        {
          ab.WriteLine("Successfully copied {0:#,##0} row(s)", ct);
        }

        // The return value is recorded whether or not the copy succeeded, while the row count is
        // written only on success.
        ab.SetReturnValue(status);
      }
    }

    return status;
  }

  /// <summary>
  /// Execute a non-query against the underlying command object and connection
  /// </summary>
  /// <param name="query">Query string</param>
  /// <param name="parameters">Parameters</param>
  /// <returns>Passed back value</returns>
  /// <remarks>
  /// This method creates a copy of the active command and uses it to execute the request within
  /// a transaction. The method then sets the <see cref="LastIdentity"/> value if possible.
  /// </remarks>
  public int ExecuteQuery(string query, params object[] parameters)
  {
    Guard.NotDisposed(this);

    // The query runs on the loaded command's connection and transaction; the execution itself
    // happens in the connection's ExecuteQuery extension.
    GetObjects(out var cn, out var tx);

    if (cn == null)
    {
      throw new NullReferenceException("Failed to get the connection object from the DataChangeManager");
    }

    return cn.ExecuteQuery(tx, query, parameters);
  }

  private void ThrownIfCreatedToInsertOnly()
  {
    if (mForInsertOnly)
    {
      throw new ApplicationException("This manager has been created for inserting records only");
    }
  }

  /// <summary>
  /// Return the identity value from the last append query performed against the manager
  /// </summary>
  public int LastIdentity { get; internal set; }

  /// <summary>
  /// Data adapter for testing
  /// </summary>
  internal IDataAdapter Adapter => mAdapter;

  /// <summary>
  /// Transaction in use
  /// </summary>
  internal IDbTransaction CurrentTransaction => mCurrentTransaction;

  /// <summary>
  /// True if the manager has been disposed
  /// </summary>
  public bool IsDisposed { get; private set; }
  
  /// <summary>
  /// Release the resources held by the manager
  /// </summary>
  public void Dispose()
  {
    // false marks an explicit call, which releases the data set, command and adapter; suppressing
    // finalization afterwards keeps the finalizer from running.
    Dispose(false);
    GC.SuppressFinalize(this);
  }

  private void Dispose(bool finalised)
  {
    if (!IsDisposed)
    {
      if (!finalised)
      {
        mDataSet = null;
        // The transaction reference is only dropped here, leaving its commit or rollback to the
        // code that supplied it.
        mCurrentTransaction = null;

        // since we created the command we will also dispose it
        if (mCommand != null && mDisposeCommand)
        {
          // The command is disposed only when the constructor was told this manager owns it;
          // otherwise only the reference is dropped.
          mCommand.DisposeWithoutException();
        }

        mCommand = null;

        // dispose the adapter
        if (mAdapter is IDisposable idAdapter)
        {
          idAdapter.DisposeWithoutException();
        }

        mAdapter = null;
      }

      // mark the object as disposed
      IsDisposed = true;
    }
  }
}
