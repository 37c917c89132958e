/*
 * Persists rule-based groups and checks or upgrades the store's database schema. The save methods
 * open a DataChangeManager over Rule_Based_Groups, either one row by ID or the whole table, and
 * let the model object or collection write itself. The delete methods run a DELETE by ID, and the
 * collection delete loops over the single-item delete. Each public method runs inside an
 * AuditedBlock that receives any exception and records the return value. VerifyAllTablesPresent
 * checks a fixed set of table names, while UpdateOriginalTables changes columns and indexes on
 * existing tables when the stored version is below SETTINGS_VERSION_800.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Evtalor.Common;
using Evtalor.DataAccessShared;
using Evtalor.DataAccessShared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Models;
using Evtalor.EmailSignatureManager.Shared.Operations;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.Enumerations;

namespace Evtalor.EmailSignatureManager.Shared
{
  /// <summary>
  /// Implements support for storing, querying, and enumerating database objects 
  /// in a very specific manner.
  /// </summary>
  public partial class Store :IDisposableWithState
  {
    #region RuleBasedGroups

    /// <summary>
    /// Saves the specifics of the specified <see cref="RuleBasedGroup" /> object into the existing
    /// store.
    /// </summary>
    /// <param name="group">The rule based group object to save.</param>
    public bool SaveRuleBasedGroup(RuleBasedGroup group)
    {
      // Null is rejected before the audited block opens, so the ArgumentNullException reaches the
      // caller directly instead of passing through the audit.
      if (group == null)
      {
        throw new ArgumentNullException("group");
      }

      // Stays false unless the save completes, and the finally block records whatever value it
      // holds at that point.
      bool returnValue = false;

      using (AuditedBlock audit = new AuditedBlock(new StoreOperation("SaveRuleBasedGroup")))
      {
        try
        {
          // With no connection nothing is written: the problem is only logged and false is
          // returned.
          if (IsConnected)
          {
            //Query to get data stream as writable
            string query = "SELECT * FROM Rule_Based_Groups WHERE ID = @p1";

            #region Save Rule Based Groups

            // The query selects at most the single row whose ID matches group.Id, and @p1 is bound
            // from the one-element array, so the manager holds just that record.
            using (DataChangeManager manager = mConnection.GetQueryManager(mCurrentTransaction, query, new object[] { group.Id }))
            {
              // RecordSelected is the mode passed when the manager already holds only this group's
              // row, matching the selection made above.
              returnValue = group.Save(manager, SaveObjectMode.RecordSelected);
            }

            #endregion
          }
          else
          {
            audit.WriteLine("ERROR: No database connection");
          }
        }
        catch (Exception ex)
        {
          audit.HandleFrameworkException(ex);
        }
        finally
        {
          // Placed in finally so the audit records the result even when the try block throws.
          audit.SetReturnValue(returnValue);
        }
      }

      return returnValue;
    }

    /// <summary>
    /// Saves the specific contents of the specified <see cref="RuleBasedGroupCollection" /> object.
    /// </summary>
    /// <param name="collection">The collection of rule based groups to save.</param>
    public bool SaveRuleBasedGroups(RuleBasedGroupCollection collection)
    {
      // Same as calling the overload below with forceSaveAll set to false.
      return SaveRuleBasedGroups(collection, false);
    }

    /// <summary>
    /// Saves the specific contents of the specified <see cref="RuleBasedGroupCollection" /> object.
    /// </summary>
    /// <param name="collection">The collection of rule based groups to save.</param>
    /// <param name="forceSaveAll">Whether every item in the collection is saved.</param>
    public bool SaveRuleBasedGroups(RuleBasedGroupCollection collection, bool forceSaveAll)
    {
      if (collection == null)
      {
        throw new ArgumentNullException("collection");
      }

      bool returnValue = false;

      using (AuditedBlock audit = new AuditedBlock(new StoreOperation("SaveRuleBasedGroups")))
      {
        try
        {
          if (IsConnected)
          {
            // Unlike the single-item save, this manager spans the whole Rule_Based_Groups table,
            // and the collection's Save receives forceSaveAll to decide which items to write.
            using (DataChangeManager manager = GetTableManager("Rule_Based_Groups"))
            {
              returnValue = collection.Save(manager, forceSaveAll);
            }
          }
          else
          {
            audit.WriteLine("ERROR: No database connection");
          }
        }
        catch (Exception ex)
        {
          audit.HandleFrameworkException(ex);
        }
        finally
        {
          audit.SetReturnValue(returnValue);
        }
      }

      return returnValue;
    }

    /// <summary>
    /// Deletes the specified <see cref="RuleBasedGroup" /> object.
    /// </summary>
    /// <param name="group">The object to delete.</param>
    public DeleteObjectResult DeleteRuleBasedGroup(RuleBasedGroup group)
    {
      if (group == null)
      {
        throw new ArgumentNullException("group");
      }

      // Starts as Error, so a missing connection or an exception leaves Error as the reported
      // result.
      DeleteObjectResult returnValue = DeleteObjectResult.Error;

      using (AuditedBlock audit = new AuditedBlock(new StoreOperation("DeleteRuleBasedGroup")))
      {
        try
        {
          if (IsConnected)
          {
            //query to delete rule based group
            string query = null;

            // Access SQL uses the DELETE * form; every other database type gets the standard
            // DELETE FROM form.
            if (mDatabaseType == DatabaseType.Access)
            {
              query = "DELETE * FROM Rule_Based_Groups WHERE ID = @p1";
            }
            else
            {
              query = "DELETE FROM Rule_Based_Groups WHERE ID = @p1";
            }

            // The raw result of ExecuteQuery is turned into a DeleteObjectResult by
            // GetDeleteObjectResult, so callers get more than a plain success flag.
            returnValue = GetDeleteObjectResult(mConnection.ExecuteQuery(mCurrentTransaction, query, new object[] { group.Id }));
          }
          else
          {
            audit.WriteLine("ERROR: No database connection");
          }
        }
        catch (Exception ex)
        {
          audit.HandleFrameworkException(ex);
        }
        finally
        {
          audit.SetReturnValue(returnValue);
        }
      }

      return returnValue;
    }

    /// <summary>
    /// Deletes the objects in the <see cref="RuleBasedGroup" /> collection.
    /// </summary>
    /// <param name="collection">The collection of <see cref="RuleBasedGroup" /> objects to delete.</param>
    public bool DeleteRuleBasedGroups(RuleBasedGroupCollection collection)
    {
      if (collection == null)
      {
        throw new ArgumentNullException("collection");
      }

      bool returnValue = false;

      using (AuditedBlock audit = new AuditedBlock(new StoreOperation("DeleteRuleBasedGroups")))
      {
        try
        {
          // Starts true and can only turn false, so one failed item marks the whole call as failed
          // while the loop still attempts every remaining item; an empty collection returns true.
          // Each delete opens its own audited block nested inside this one.
          bool deleted = true;

          foreach (RuleBasedGroup ruleBasedGroup in collection)
          {
            // Only Error counts as a failure; any other DeleteObjectResult is treated as deleted.
            // With no connection, every item returns Error and the call returns false.
            if (DeleteRuleBasedGroup(ruleBasedGroup) == DeleteObjectResult.Error)
            {
              deleted = false;
            }
          }
          
          returnValue = deleted;
        }
        catch (Exception ex)
        {
          audit.HandleFrameworkException(ex);
        }
        finally
        {
          audit.SetReturnValue(returnValue);
        }
      }

      return returnValue;
    }

    #endregion

    /// <summary>
    /// Verify all tables are present
    /// </summary>
    /// <returns></returns>
    public TripleState VerifyAllTablesPresent()
    {
      // Stays Unknown if the check throws before assigning a result.
      TripleState returnValue = TripleState.Unknown;

      using (AuditedBlock audit = new AuditedBlock(new StoreOperation("VerifyAllTablesPresent")))
      {
        try
        {
          // Permission_Roles is not in this list because it is checked separately, only when
          // permission roles are supported.
          string[] tableList = { 
                                 "Data_Sources",
                                 "Deployment_Exclusions",
                                 "Email_Address_Lookup",
                                 "Settings",
                                 "Statuses",
                                 "Templates",
                                 "Signature_Injection_Rules",
                                 "Mobile_Device_Signatures",
                                 "OWA_Signatures",
                                 "UPN_Lookup",
                                 "User_Deployment",
                                 "User_Groups",
                                 "Rule_Based_Groups",
                                 "Users",
                                 "User_Permissions",
                                 "Group_Permissions"
                               };

          // TripleState lets the caller tell a definite False apart from Unknown, for instance
          // when a table's presence could not be determined.
          returnValue = AllTablesDefined(tableList, audit.ConvertedOperation);

          // The extra table is checked only after every base table is confirmed; a False or
          // Unknown from the base check is returned unchanged.
          if (returnValue == TripleState.True && SupportPermissionRoles)
          {
            returnValue = IsTableDefined("Permission_Roles", audit.ConvertedOperation);
          }
        }
        catch (Exception ex)
        {
          audit.HandleFrameworkException(ex);
        }
        finally
        {
          audit.SetReturnValue(returnValue);
        }
      }

      return returnValue;
    }


    /// <summary>
    /// Unlike the public methods, this throws when not connected and has no try/catch, so errors
    /// from the schema helpers reach the caller. Each table's block runs only when that table is
    /// defined and current is below SETTINGS_VERSION_800; a current version equal to or above that
    /// constant skips every block.
    /// </summary>
    private void UpdateOriginalTables(Version current)
    {
      if (!IsConnected)
      {
        throw new ApplicationException("This store is not connected to the underlying database");
      }

      using (AuditedBlock audit = new AuditedBlock(new StoreOperation("UpdateOriginalTables")))
      {
        // Access has no nvarchar(max), so longtext is used there, which lets the same column
        // changes run on either database type.
        string type = mDatabaseType == DatabaseType.Access ? "longtext" : "nvarchar(max)";

        // A table reported False or Unknown is skipped, as is any store whose version already
        // meets SETTINGS_VERSION_800 under System.Version comparison.
        if (IsTableDefined("Data_Sources", audit.ConvertedOperation) == TripleState.True && current < ApplicationSettings.Constants.SETTINGS_VERSION_800)
        {
          //make field writable
          ChangeFieldType("Data_Sources", "Query", type, true);
          // Each listed text column is switched to the large text type chosen above, with the same
          // flag passed for every column.
          ChangeFieldType("Data_Sources", "Mapping", type, true);
          ChangeFieldType("Data_Sources", "Description", type, true);
          ChangeFieldType("Data_Sources", "Comments", type, true);
          ChangeFieldType("Data_Sources", "Connect_String", type, true);
          ChangeFieldType("Data_Sources", "Data", type, true);

          //process indexes
          List<IndexInformation> indexes = new List<IndexInformation>(3);
          // The first entry names the primary key and its ID column; the other entries give only a
          // column name. ProcessIndexes receives the complete list for the table.
          indexes.Add(new IndexInformation("PK_Data_Sources", "ID"));
          indexes.Add(new IndexInformation("Name"));
          indexes.Add(new IndexInformation("Type"));
          ProcessIndexes("Data_Sources", indexes);
        }

        if (IsTableDefined("Settings", audit.ConvertedOperation) == TripleState.True && current < ApplicationSettings.Constants.SETTINGS_VERSION_800)
        {
          //make field writable
          ChangeFieldType("Settings", "Value", type, true);

          //process indexes
          List<IndexInformation> indexes = new List<IndexInformation>(1);
          // Settings is keyed on its Setting column rather than on ID.
          indexes.Add(new IndexInformation("PK_Settings", "Setting"));
          ProcessIndexes("Settings", indexes);
        }

        if (IsTableDefined("Statuses", audit.ConvertedOperation) == TripleState.True && current < ApplicationSettings.Constants.SETTINGS_VERSION_800)
        {
          //add new fields to table
          TripleState fieldDefined = TripleState.Unknown;

          // IsFieldDefined can return Unknown; in that case neither branch below runs and the
          // column is left as it is.
          fieldDefined = IsFieldDefined("Statuses", "ServiceResultXml", audit.ConvertedOperation);

          // An existing XML column is changed to the large text type, and a missing one is added
          // with that type, so either way the column ends up as large text.
          if (fieldDefined == TripleState.True)
          {
            ChangeFieldType("Statuses", "ServiceResultXml", type, true);
          }
          else if (fieldDefined == TripleState.False)
          {
            AddNewField("Statuses", "ServiceResultXml", type, true, null);
          }

          fieldDefined = IsFieldDefined("Statuses", "ServiceResultDateTime", audit.ConvertedOperation);
          
          // The date/time columns are only added when missing; an existing one is not changed.
          if (fieldDefined == TripleState.False)
          {
            AddNewField("Statuses", "ServiceResultDateTime", "datetime", true, null);
          }

          fieldDefined = IsFieldDefined("Statuses", "AgentResultXml", audit.ConvertedOperation);

          if (fieldDefined == TripleState.True)
          {
            ChangeFieldType("Statuses", "AgentResultXml", type, true);
          }
          else if (fieldDefined == TripleState.False)
          {
            AddNewField("Statuses", "AgentResultXml", type, true, null);
          }

          fieldDefined = IsFieldDefined("Statuses", "AgentResultDateTime", audit.ConvertedOperation);

          if (fieldDefined == TripleState.False)
          {
            AddNewField("Statuses", "AgentResultDateTime", "datetime", true, null);
          }

          fieldDefined = IsFieldDefined("Statuses", "InjectionResultXml", audit.ConvertedOperation);

          if (fieldDefined == TripleState.True)
          {
            ChangeFieldType("Statuses", "InjectionResultXml", type, true);
          }
          else if (fieldDefined == TripleState.False)
          {
            AddNewField("Statuses", "InjectionResultXml", type, true, null);
          }

          fieldDefined = IsFieldDefined("Statuses", "InjectionResultDateTime", audit.ConvertedOperation);

          if (fieldDefined == TripleState.False)
          {
            AddNewField("Statuses", "InjectionResultDateTime", "datetime", true, null);
          }

          //make field writable
          ChangeFieldType("Statuses", "Status", type, true);
          // Status and Data are changed unconditionally, without first checking that they exist.
          ChangeFieldType("Statuses", "Data", type, true);

          fieldDefined = IsFieldDefined("Statuses", "Active", audit.ConvertedOperation);

          if (fieldDefined == TripleState.False)
          {
            // Active is added as a bit column with false and 0 passed, where the other added
            // fields pass true and null.
            AddNewField("Statuses", "Active", "bit", false, 0);
          }

          //process indexes
          List<IndexInformation> indexes = new List<IndexInformation>(3);
          // Statuses is indexed on Name and Result in addition to its ID primary key.
          indexes.Add(new IndexInformation("PK_Statuses", "ID"));
          indexes.Add(new IndexInformation("Name"));
          indexes.Add(new IndexInformation("Result"));
          ProcessIndexes("Statuses", indexes);
        }

        if (IsTableDefined("Templates", audit.ConvertedOperation) == TripleState.True && current < ApplicationSettings.Constants.SETTINGS_VERSION_800)
        {
          //make field writable
          ChangeFieldType("Templates", "Template_HTML", type, true);
          ChangeFieldType("Templates", "Template_RTF", type, true);
          ChangeFieldType("Templates", "Template_Text", type, true);
          ChangeFieldType("Templates", "Description", type, true);
          ChangeFieldType("Templates", "Comments", type, true);
          ChangeFieldType("Templates", "Settings", type, true);
          ChangeFieldType("Templates", "Data", type, true);

          //process indexes
          List<IndexInformation> indexes = new List<IndexInformation>(4);
          // Templates gets four index entries, including one on Data_Source.
          indexes.Add(new IndexInformation("PK_Templates", "ID"));
          indexes.Add(new IndexInformation("Data_Source"));
          indexes.Add(new IndexInformation("Name"));
          indexes.Add(new IndexInformation("Type"));
          ProcessIndexes("Templates", indexes);
        }

        // User_Groups and Users receive the same six column changes and the same index layout on
        // ID, Name and PGID.
        if (IsTableDefined("User_Groups", audit.ConvertedOperation) == TripleState.True && current < ApplicationSettings.Constants.SETTINGS_VERSION_800)
        {
          //make field writable
          ChangeFieldType("User_Groups", "DN", type, true);
          ChangeFieldType("User_Groups", "Description", type, true);
          ChangeFieldType("User_Groups", "Comments", type, true);
          ChangeFieldType("User_Groups", "Templates", type, true);
          ChangeFieldType("User_Groups", "Settings", type, true);
          ChangeFieldType("User_Groups", "Data", type, true);

          //process indexes
          List<IndexInformation> indexes = new List<IndexInformation>(3);
          indexes.Add(new IndexInformation("PK_User_Groups", "ID"));
          indexes.Add(new IndexInformation("Name"));
          indexes.Add(new IndexInformation("PGID"));
          ProcessIndexes("User_Groups", indexes);
        }

        if (IsTableDefined("Users", audit.ConvertedOperation) == TripleState.True && current < ApplicationSettings.Constants.SETTINGS_VERSION_800)
        {
          //make field writable
          ChangeFieldType("Users", "DN", type, true);
          ChangeFieldType("Users", "Description", type, true);
          ChangeFieldType("Users", "Comments", type, true);
          ChangeFieldType("Users", "Templates", type, true);
          ChangeFieldType("Users", "Settings", type, true);
          ChangeFieldType("Users", "Data", type, true);

          //process indexes
          List<IndexInformation> indexes = new List<IndexInformation>(3);
          indexes.Add(new IndexInformation("PK_Users", "ID"));
          indexes.Add(new IndexInformation("Name"));
          indexes.Add(new IndexInformation("PGID"));
          ProcessIndexes("Users", indexes);
        }
      }
    }
  }
}
