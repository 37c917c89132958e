using System;
using System.Collections.Generic;
using Evtalor.Common;
using Evtalor.DataAccessShared;
using Evtalor.DataAccessShared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Exceptions;
using Evtalor.EmailSignatureManager.Shared.Operations;
using Evtalor.EmailSignatureManager.Shared.Properties;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.Enumerations;
using Evtalor.RuntimeSupport.Operations;

namespace Evtalor.EmailSignatureManager.Shared
{
    /// <summary>
    /// Exposes the data for the application.
    /// </summary>
    public partial class Store
        :
        IDisposableWithState
    {
        /// <summary>
        /// Creates missing or modifies .NET specific tables.
        /// </summary>
        /// <param name="current">The current version.</param>
        /// <exception cref="System.ApplicationException">
        /// This store is not connected to the underlying database
        /// </exception>
        /// <exception cref="FailedToUpdateSchemaException">
        /// Failed to create the Deployment_Exclusions table
        ///
        /// -or-
        ///
        /// The Deployment_Exclusions table is missing from the database
        ///
        /// -or-
        ///
        /// Failed to create the Email_Address_Lookup table
        ///
        /// -or-
        ///
        /// The Email_Address_Lookup table is missing from the database
        ///
        /// -or-
        ///
        /// Failed to create the Mobile_Device_Signatures table
        ///
        /// -or-
        ///
        /// The Mobile_Device_Signatures table is missing from the database
        ///
        /// -or-
        ///
        /// Failed to create the Signature_Injection_Rules table
        ///
        /// -or-
        ///
        /// The Signature_Injection_Rules table is missing from the database
        ///
        /// -or-
        ///
        /// Failed to create the UPN_Lookup table
        ///
        /// -or-
        ///
        /// The UPN_Lookup table is missing from the database
        ///
        /// -or-
        ///
        /// Failed to create the User_Deployment table
        ///
        /// -or-
        ///
        /// The User_Deployment table is missing from the database
        ///
        /// -or-
        ///
        /// Failed to create the User_Permissions table
        ///
        /// -or-
        ///
        /// The User_Permissions table is missing from the database
        ///
        /// -or-
        ///
        /// Failed to create the Group_Permissions table
        ///
        /// -or-
        ///
        /// The Group_Permissions table is missing from the database
        ///
        /// -or-
        ///
        /// Failed to create the Permission_Roles table
        ///
        /// -or-
        ///
        /// The Permission_Roles table is missing from the database
        ///
        /// -or-
        ///
        /// Failed to create the Rule_Based_Groups table
        ///
        /// -or-
        ///
        /// The Rule_Based_Groups table is missing from the database
        ///
        /// -or-
        ///
        /// Failed to create the OWA_Signatures table
        ///
        /// -or-
        ///
        /// The OWA_Signatures table is missing from the database
        /// </exception>
        private void CreateOrUpdateDotNetTables(Version current)
        {
            // Checked up front so the method fails fast with an exception; the helper calls below
            // would otherwise only log a missing connection and return Undetermined.
            if (!IsConnected)
            {
                throw new ApplicationException(
                    "This store is not connected to the underlying database");
            }

            #region Create any tables that are missing and modify those that need changing

            // Get the type that should be used for LONG field data types.

            string longFieldDataType = mDatabaseType == DatabaseType.Access
                ? "longtext"
                : "nvarchar(max)";

            // Every check and change below is reported to this one audited block, so a single call
            // leaves one audit trail for the whole schema pass.
            using (AuditedBlock block = new AuditedBlock(
                new StoreOperation("CreateOrUpdateDotNetTables")))
            {
                TripleState result = IsTableDefined("Deployment_Exclusions", block.ConvertedOperation);

                // Only False leads to creation; Undetermined, which means no connection, matches
                // neither branch, so the table is skipped with no error.
                if (result == TripleState.False)
                {
                    // No table – create a new one.

                    string createTableCommand =
                        mDatabaseType == DatabaseType.Access
                        ? Resources.CreateDeploymentExclusionsTableAccess
                        : Resources.CreateDeploymentExclusionsTableSQL;

                    // A return value of -2 from ExecuteQuery is the failure result that every
                    // schema step here treats as fatal; any other value, including 0 for a DDL
                    // statement, is taken as success.
                    if (mConnection.ExecuteQuery(mCurrentTransaction, createTableCommand)
                        == -2)
                    {
                        throw new FailedToUpdateSchemaException(
                            "Failed to create the Deployment_Exclusions table");
                    }

                    // The table is looked up again after the create command instead of trusting
                    // the return value, so a command that runs but creates nothing still ends in
                    // an exception.
                    result = IsTableDefined("Deployment_Exclusions", block.ConvertedOperation);

                    if (result != TripleState.True)
                    {
                        throw new FailedToUpdateSchemaException(
                            "The Deployment_Exclusions table is missing from the database");
                    }
                }
                else if (result == TripleState.True && current < ApplicationSettings.Constants.SETTINGS_VERSION_800)
                {
                    // DN stays non-nullable while the other three columns are made nullable,
                    // matching how each column is meant to accept missing values.
                    ChangeFieldType("Deployment_Exclusions", "DN", longFieldDataType, false);
                    ChangeFieldType("Deployment_Exclusions", "Description", longFieldDataType, true);
                    ChangeFieldType("Deployment_Exclusions", "Settings", longFieldDataType, true);
                    ChangeFieldType("Deployment_Exclusions", "Data", longFieldDataType, true);
                }

                result = IsTableDefined("Email_Address_Lookup", block.ConvertedOperation);

                if (result == TripleState.False)
                {
                    // No table – create a new one.

                    string createTableCommand =
                        mDatabaseType == DatabaseType.Access
                        ? Resources.CreateEmailAddressLookupTableAccess
                        : Resources.CreateEmailAddressLookupTableSQL;

                    if (mConnection.ExecuteQuery(mCurrentTransaction, createTableCommand)
                        == -2)
                    {
                        throw new FailedToUpdateSchemaException(
                            "Failed to create the Email_Address_Lookup table");
                    }

                    result = IsTableDefined("Email_Address_Lookup", block.ConvertedOperation);

                    if (result != TripleState.True)
                    {
                        throw new FailedToUpdateSchemaException(
                            "The Email_Address_Lookup table is missing from the database");
                    }
                }

                result = IsTableDefined("Mobile_Device_Signatures", block.ConvertedOperation);

                if (result == TripleState.False)
                {
                    // No table – create a new one.

                    string createTableCommand =
                        mDatabaseType == DatabaseType.Access
                        ? Resources.CreateMobileDeviceSignaturesTableAccess
                        : Resources.CreateMobileDeviceSignaturesTableSQL;

                    if (mConnection.ExecuteQuery(mCurrentTransaction, createTableCommand)
                        == -2)
                    {
                        throw new FailedToUpdateSchemaException(
                            "Failed to create the Mobile_Device_Signatures table");
                    }

                    result = IsTableDefined("Mobile_Device_Signatures", block.ConvertedOperation);

                    if (result != TripleState.True)
                    {
                        throw new FailedToUpdateSchemaException(
                            "The Mobile_Device_Signatures table is missing from the database");
                    }
                }
                else if (result == TripleState.True
                         && current < ApplicationSettings.Constants.SETTINGS_VERSION_810)
                {
                    // Checking for the field first makes the upgrade repeatable: if a previous run
                    // already added the column, nothing is added or stamped again.
                    if (IsFieldDefined(
                            "Mobile_Device_Signatures", "WhenGeneratedUtc", block.ConvertedOperation) == TripleState.False)
                    {
                        // The new column is added as nullable first, because existing rows have no
                        // value for it yet; every row is then stamped with the current UTC time
                        // and only afterwards is the column made non-nullable. Making it
                        // non-nullable before the update would fail on any table that already
                        // holds rows.
                        AddNewField("Mobile_Device_Signatures", "WhenGeneratedUtc", "DateTime", true);
                        
                        // Update all WhenGeneratedUtc fields.

                        string updateCommand = "UPDATE Mobile_Device_Signatures SET WhenGeneratedUtc = @p1";

                        // One UTC timestamp, taken once, is written to every existing row, so all
                        // rows present before the upgrade share the same generation time.
                        mConnection.ExecuteQuery(
                            mCurrentTransaction, updateCommand, DateTime.UtcNow);
                        
                        ChangeFieldType("Mobile_Device_Signatures", "WhenGeneratedUtc", "DateTime", false);
                    }
                }

                result = IsTableDefined("Signature_Injection_Rules", block.ConvertedOperation);

                if (result == TripleState.False)
                {
                    // No table – create a new one.

                    string createTableCommand =
                        mDatabaseType == DatabaseType.Access
                        ? Resources.CreateSignatureInjectionRulesTableAccess
                        : Resources.CreateSignatureInjectionRulesTableSQL;

                    if (mConnection.ExecuteQuery(mCurrentTransaction, createTableCommand)
                        == -2)
                    {
                        throw new FailedToUpdateSchemaException(
                            "Failed to create the Signature_Injection_Rules table");
                    }

                    result = IsTableDefined("Signature_Injection_Rules", block.ConvertedOperation);

                    if (result != TripleState.True)
                    {
                        throw new FailedToUpdateSchemaException(
                            "The Signature_Injection_Rules table is missing from the database");
                    }
                }

                result = IsTableDefined("UPN_Lookup", block.ConvertedOperation);

                if (result == TripleState.False)
                {
                    // No table – create a new one.

                    string createTableCommand =
                        mDatabaseType == DatabaseType.Access
                        ? Resources.CreateUPNLookupTableAccess
                        : Resources.CreateUPNLookupTableSQL;

                    if (mConnection.ExecuteQuery(mCurrentTransaction, createTableCommand)
                        == -2)
                    {
                        throw new FailedToUpdateSchemaException(
                            "Failed to create the UPN_Lookup table");
                    }

                    result = IsTableDefined("UPN_Lookup", block.ConvertedOperation);

                    if (result != TripleState.True)
                    {
                        throw new FailedToUpdateSchemaException(
                            "The UPN_Lookup table is missing from the database");
                    }
                }
                else if (result == TripleState.True && current < ApplicationSettings.Constants.SETTINGS_VERSION_800)
                {
                    ChangeFieldType("UPN_Lookup", "Data", longFieldDataType, true);
                }

                result = IsTableDefined("User_Deployment", block.ConvertedOperation);

                if (result == TripleState.False)
                {
                    // No table – create a new one.

                    string createTableCommand =
                        mDatabaseType == DatabaseType.Access
                        ? Resources.CreateUserDeploymentTableAccess
                        : Resources.CreateUserDeploymentTableSQL;

                    if (mConnection.ExecuteQuery(mCurrentTransaction, createTableCommand)
                        == -2)
                    {
                        throw new FailedToUpdateSchemaException(
                            "Failed to create the User_Deployment table");
                    }

                    result = IsTableDefined("User_Deployment", block.ConvertedOperation);

                    if (result != TripleState.True)
                    {
                        throw new FailedToUpdateSchemaException(
                            "The User_Deployment table is missing from the database");
                    }
                }
                else if (result == TripleState.True && current < ApplicationSettings.Constants.SETTINGS_VERSION_732)
                {
                    ChangeFieldType("User_Deployment", "DN", longFieldDataType, false);
                }

                result = IsTableDefined("User_Permissions", block.ConvertedOperation);

                if (result == TripleState.False)
                {
                    // No table – create a new one.

                    string createTableCommand =
                        mDatabaseType == DatabaseType.Access
                        ? Resources.CreateUserPermissionsAccess
                        : Resources.CreateUserPermissionsSQL;

                    if (mConnection.ExecuteQuery(mCurrentTransaction, createTableCommand)
                        == -2)
                    {
                        throw new FailedToUpdateSchemaException(
                            "Failed to create the User_Permissions table");
                    }

                    result = IsTableDefined("User_Permissions", block.ConvertedOperation);

                    if (result != TripleState.True)
                    {
                        throw new FailedToUpdateSchemaException(
                            "The User_Permissions table is missing from the database");
                    }

                    // Indexes are set up only right after the table is created; a table that
                    // already existed keeps whatever indexes it has.
                    List<IndexInformation> indexes = new List<IndexInformation>(2);
                    // The two-argument constructor names the primary key and its field; the
                    // one-argument form below gives an ordinary index, and ProcessIndexes relies
                    // on IsPrimaryKey to choose which kind to create.
                    indexes.Add(new IndexInformation("PK_User_Permissions", "ID"));
                    indexes.Add(new IndexInformation("Name"));

                    ProcessIndexes("User_Permissions", indexes);
                }

                result = IsTableDefined("Group_Permissions", block.ConvertedOperation);

                if (result == TripleState.False)
                {
                    // No table – create a new one.

                    string createTableCommand =
                        mDatabaseType == DatabaseType.Access
                        ? Resources.CreateGroupPermissionsAccess
                        : Resources.CreateGroupPermissionsSQL;

                    if (mConnection.ExecuteQuery(mCurrentTransaction, createTableCommand)
                        == -2)
                    {
                        throw new FailedToUpdateSchemaException(
                            "Failed to create the Group_Permissions table");
                    }

                    result = IsTableDefined("Group_Permissions", block.ConvertedOperation);

                    if (result != TripleState.True)
                    {
                        throw new FailedToUpdateSchemaException(
                            "The Group_Permissions table is missing from the database");
                    }

                    List<IndexInformation> indexes = new List<IndexInformation>(2);
                    indexes.Add(new IndexInformation("PK_Group_Permissions", "ID"));
                    indexes.Add(new IndexInformation("Ordinal"));

                    ProcessIndexes("Group_Permissions", indexes);
                }

                result = IsTableDefined("Permission_Roles", block.ConvertedOperation);

                if (result == TripleState.False)
                {
                    // No table – create a new one.

                    string createTableCommand =
                        mDatabaseType == DatabaseType.Access
                        ? Resources.CreatePermissionRolesAccess
                        : Resources.CreatePermissionRolesSQL;

                    if (mConnection.ExecuteQuery(mCurrentTransaction, createTableCommand)
                        == -2)
                    {
                        throw new FailedToUpdateSchemaException(
                            "Failed to create the Permission_Roles table");
                    }

                    result = IsTableDefined("Permission_Roles", block.ConvertedOperation);

                    if (result != TripleState.True)
                    {
                        throw new FailedToUpdateSchemaException(
                            "The Permission_Roles table is missing from the database");
                    }

                    List<IndexInformation> indexes = new List<IndexInformation>(2);
                    indexes.Add(new IndexInformation("PK_Permission_Roles", "ID"));
                    indexes.Add(new IndexInformation("Name"));

                    ProcessIndexes("Permission_Roles", indexes);
                }

                result = IsTableDefined("Rule_Based_Groups", block.ConvertedOperation);

                if (result == TripleState.False)
                {
                    // No table – create a new one.

                    string createTableCommand =
                        mDatabaseType == DatabaseType.Access
                        ? Resources.CreateRuleBasedGroupsTableAccess
                        : Resources.CreateRuleBasedGroupsTableSQL;

                    if (mConnection.ExecuteQuery(mCurrentTransaction, createTableCommand)
                        == -2)
                    {
                        throw new FailedToUpdateSchemaException(
                            "Failed to create the Rule_Based_Groups table");
                    }

                    result = IsTableDefined("Rule_Based_Groups", block.ConvertedOperation);

                    if (result != TripleState.True)
                    {
                        throw new FailedToUpdateSchemaException(
                            "The Rule_Based_Groups table is missing from the database");
                    }

                    List<IndexInformation> indexes = new List<IndexInformation>(1);
                    indexes.Add(new IndexInformation("PK_Rule_Based_Groups", "ID"));

                    ProcessIndexes("Rule_Based_Groups", indexes);
                }

                result = IsTableDefined("OWA_Signatures", block.ConvertedOperation);

                if (result == TripleState.False)
                {
                    // No table – create a new one.

                    string createTableCommand =
                        mDatabaseType == DatabaseType.Access
                        ? Resources.CreateOWASignaturesTableAccess
                        : Resources.CreateOWASignaturesTableSQL;

                    if (mConnection.ExecuteQuery(mCurrentTransaction, createTableCommand)
                        == -2)
                    {
                        throw new FailedToUpdateSchemaException(
                            "Failed to create the OWA_Signatures table");
                    }

                    result = IsTableDefined("OWA_Signatures", block.ConvertedOperation);

                    if (result != TripleState.True)
                    {
                        throw new FailedToUpdateSchemaException(
                            "The OWA_Signatures table is missing from the database");
                    }

                    List<IndexInformation> indexes = new List<IndexInformation>(1);
                    indexes.Add(new IndexInformation("PK_OWA_Signatures", "ID"));

                    ProcessIndexes("OWA_Signatures", indexes);
                }
            }

            #endregion
        }

        #region Views & Stored Procedures

        /// <summary>
        /// Create any missing database Views or Stored Procedures.
        /// </summary>
        /// <exception cref="System.ApplicationException">
        /// This store is not connected to the underlying database
        /// </exception>
        /// <remarks>
        /// Not supported by Access.
        /// </remarks>
        /// <exception cref="FailedToUpdateSchemaException">
        /// Failed to create the vw_User_Mailbox_Data view
        ///
        /// -or-
        ///
        /// The vw_User_Mailbox_Data view is missing from the database
        ///
        /// -or-
        ///
        /// Failed to create the vw_User_Deployment_Data view
        ///
        /// -or-
        ///
        /// The vw_User_Deployment_Data view is missing from the database
        ///
        /// -or-
        ///
        /// Failed to create the vw_User_Template_Definitions view
        ///
        /// -or-
        ///
        /// The vw_User_Template_Definitions view is missing from the database
        ///
        /// -or-
        ///
        /// Failed to create the vw_User_Deployed_Signatures view
        ///
        /// -or-
        ///
        /// The vw_User_Deployed_Signatures view is missing from the database
        ///
        /// -or-
        ///
        /// Failed to create the GetUserSignatures stored procedure
        ///
        /// -or-
        ///
        /// The GetUserSignatures stored procedure is missing from the database
        /// </exception>
        private void CreateViewsAndStoredProcedures()
        {
            // The views and the stored procedure come from one fixed SQL resource each, with no
            // Access variant, so this method is meant only for the non-Access database.
            if (!IsConnected)
            {
                throw new ApplicationException(
                    "This store is not connected to the underlying database");
            }

            using (AuditedBlock block = new AuditedBlock(
                new StoreOperation("CreateViewsAndStoredProcedures")))
            {
                // Only a definite False leads to creation; existing views are never replaced, so a
                // changed view definition in the resources does not reach a database that already
                // has the view.
                if (IsViewDefined("vw_User_Mailbox_Data", block.ConvertedOperation) == TripleState.False)
                {
                    // Create the new view.

                    string command = Resources.CreateUserMailboxDataView;

                    if (mConnection.ExecuteQuery(mCurrentTransaction, command)
                        == -2)
                    {
                        throw new FailedToUpdateSchemaException(
                            "Failed to create the vw_User_Mailbox_Data view");
                    }

                    // The view is looked up again after creation so that a command that reported
                    // success but produced no view still raises an exception.
                    if (IsViewDefined(
                            "vw_User_Mailbox_Data", block.ConvertedOperation) != TripleState.True)
                    {
                        throw new FailedToUpdateSchemaException(
                            "The vw_User_Mailbox_Data view is missing from the database");
                    }
                }

                if (IsViewDefined(
                        "vw_User_Deployment_Data", block.ConvertedOperation) == TripleState.False)
                {
                    // Create the new view.

                    string command = Resources.CreateUserDeploymentDataView;

                    if (mConnection.ExecuteQuery(mCurrentTransaction, command)
                        == -2)
                    {
                        throw new FailedToUpdateSchemaException(
                            "Failed to create the vw_User_Deployment_Data view");
                    }

                    if (IsViewDefined(
                            "vw_User_Deployment_Data", block.ConvertedOperation) != TripleState.True)
                    {
                        throw new FailedToUpdateSchemaException(
                            "The vw_User_Deployment_Data view is missing from the database");
                    }
                }

                if (IsViewDefined(
                        "vw_User_Template_Definitions", block.ConvertedOperation) == TripleState.False)
                {
                    // Create the new view.

                    string command = Resources.CreateUserTemplateDefinitionsView;

                    if (mConnection.ExecuteQuery(mCurrentTransaction, command)
                        == -2)
                    {
                        throw new FailedToUpdateSchemaException(
                            "Failed to create the vw_User_Template_Definitions view");
                    }

                    if (IsViewDefined("vw_User_Template_Definitions", block.ConvertedOperation) != TripleState.True)
                    {
                        throw new FailedToUpdateSchemaException(
                            "The vw_User_Template_Definitions view is missing from the database");
                    }
                }

                if (IsViewDefined(
                        "vw_User_Deployed_Signatures", block.ConvertedOperation) == TripleState.False)
                {
                    // Create the new view.

                    string command = Resources.CreateUserDeployedSignaturesView;

                    if (mConnection.ExecuteQuery(mCurrentTransaction, command)
                        == -2)
                    {
                        throw new FailedToUpdateSchemaException(
                            "Failed to create the vw_User_Deployed_Signatures view");
                    }

                    if (IsViewDefined(
                            "vw_User_Deployed_Signatures", block.ConvertedOperation) != TripleState.True)
                    {
                        throw new FailedToUpdateSchemaException(
                            "The vw_User_Deployed_Signatures view is missing from the database");
                    }
                }

                // Handled the same way as the views: created only when missing and checked again
                // afterwards.
                if (IsStoredProcedureDefined(
                        "GetUserSignatures", block.ConvertedOperation) == TripleState.False)
                {
                    string command = Resources.CreateGetUserSignaturesProcedure;

                    if (mConnection.ExecuteQuery(mCurrentTransaction, command)
                        == -2)
                    {
                        throw new FailedToUpdateSchemaException(
                            "Failed to create the GetUserSignatures stored procedure");
                    }

                    if (IsStoredProcedureDefined(
                            "GetUserSignatures", block.ConvertedOperation) != TripleState.True)
                    {
                        throw new FailedToUpdateSchemaException(
                            "The GetUserSignatures stored procedure is missing from the database");
                    }
                }
            }
        }

        #endregion

        #region Schema Helpers

        /// <summary>
        /// Determines if a database table has been defined or not.
        /// </summary>
        /// <param name="table">
        /// The name of the table to look for.
        /// </param>
        /// <param name="reportTo">
        /// The <see cref="Common.OperationBase"/> that is handling this call.
        /// </param>
        /// <returns>
        /// A <see cref="TripleState"/> value indicating if the table has been
        /// defined or not.
        ///
        /// A return value of <see cref="TripleState.Unknown"/> indicates
        /// that the store did not have a connection.
        /// </returns>
        internal TripleState IsTableDefined(string table, OperationBase reportTo)
        {
            // Wrapping the single name in an array lets one table share the connection check and
            // logging of the multi-table lookup.
            string[] tables = { table };

            return AllTablesDefined(tables, reportTo);
        }

        /// <summary>
        /// Determines if all of the database table have been defined or not.
        /// </summary>
        /// <param name="tables">
        /// The array of tables to look for.
        /// </param>
        /// <param name="reportTo">
        /// The <see cref="Common.OperationBase"/> that is handling this call.
        /// </param>
        /// <returns>
        /// A <see cref="TripleState"/> value indicating if the tables have been
        /// defined or not.
        ///
        /// A return value of <see cref="TripleState.Unknown"/> indicates
        /// that the store did not have a connection.
        /// </returns>
        private TripleState AllTablesDefined(string[] tables, OperationBase reportTo)
        {
            // Stays Undetermined when there is no connection, which callers tell apart from False.
            TripleState result = TripleState.Unknown;

            if (IsConnected)
            {
                int foundTables = 0;

                foreach (string table in tables)
                {
                    // Every name is checked and logged even after one is missing, so the audit
                    // shows the state of each table.
                    bool tableExists = mConnection.IsTableDefined(table);

                    if (tableExists)
                    {
                        reportTo.RawData(
                            $"Table '{table}' is defined in the database");

                        foundTables += 1;
                    }
                    else
                    {
                        reportTo.RawData(
                            $"Table '{table}' is not defined in the database");
                    }
                }

                // Did we find everything?

                if (foundTables == tables.Length)
                {
                    result = TripleState.True;
                }
                else
                {
                    result = TripleState.False;
                }
            }
            else
            {
                reportTo.Error("No database connection");
            }

            return result;
        }

        /// <summary>
        /// Determines if a database table field has been defined or not.
        /// </summary>
        /// <param name="table">
        /// The name of the containing table.
        /// </param>
        /// <param name="field">
        /// The name of the field to look for.
        /// </param>
        /// <param name="reportTo">
        /// The <see cref="OperationBase"/> that is handling this call.
        /// </param>
        /// <returns>
        /// A <see cref="TripleState"/> value indicating if the field has been
        /// defined or not.
        ///
        /// A return value of <see cref="TripleState.Unknown"/> indicates
        /// that the store did not have a connection.
        /// </returns>
        private TripleState IsFieldDefined(
            string table, string field, OperationBase reportTo)
        {
            // Same three-way result as the table check: True, False, or Undetermined with an error
            // logged when there is no connection.
            TripleState result = TripleState.Unknown;

            if (IsConnected)
            {
                if (mConnection.IsFieldDefined(table, field))
                {
                    reportTo.RawData(
                        $"Field '{field}' in table '{table}' is defined in the database");

                    result = TripleState.True;
                }
                else
                {
                    reportTo.RawData(
                        $"Field '{field}' in table '{table}' is not defined in the database");

                    result = TripleState.False;
                }
            }
            else
            {
                reportTo.Error("No database connection");
            }

            return result;
        }

        /// <summary>
        /// Determines if a database table index has been defined or not.
        /// </summary>
        /// <param name="table">
        /// The name of the containing table.
        /// </param>
        /// <param name="index">
        /// The name of the index to look for.
        /// </param>
        /// <param name="reportTo">
        /// The <see cref="OperationBase"/> that is handling this call.
        /// </param>
        /// <returns>
        /// A <see cref="TripleState"/> value indicating if the index has been
        /// defined or not.
        ///
        /// A return value of <see cref="TripleState.Unknown"/> indicates
        /// that the store did not have a connection.
        /// </returns>
        private TripleState IsIndexDefined(
            string table, string index, OperationBase reportTo)
        {
            TripleState result = TripleState.Unknown;

            if (IsConnected)
            {
                if (mConnection.IsIndexDefined(table, index))
                {
                    reportTo.RawData(
                        $"Index '{index}' in table '{table}' is defined in the database");

                    result = TripleState.True;
                }
                else
                {
                    reportTo.RawData(
                        $"Index '{index}' in table '{table}' is not defined in the database");

                    result = TripleState.False;
                }
            }
            else
            {
                reportTo.Error("No database connection");
            }

            return result;
        }

        /// <summary>
        /// Add a new field to a table.
        /// </summary>
        /// <param name="tableName">
        /// The name of the table to brach.
        /// </param>
        /// <param name="fieldName">
        /// The name of the field to add.
        /// </param>
        /// <param name="type">
        /// The .NET type name to use for the new field.
        /// </param>
        /// <param name="canBeNull">
        /// When <c>true</c> the new field will allow <c>null</c> (no data)
        /// entries.
        /// </param>
        /// <param name="defaultValue">
        /// The optional default value that should be assigned to this field.
        /// </param>
        /// <exception cref="FailedToUpdateSchemaException">
        /// Failed to add field [X] 'S' to [Y]
        /// where X is the field name,
        /// S is the .NET data type,
        /// and Y is the table name.
        /// </exception>
        private void AddNewField(
            string tableName, string fieldName, string type, bool canBeNull,
            object defaultValue = null)
        {
            // A false result from the connection is turned into an exception, so callers in the
            // upgrade path stop at the first column that could not be added.
            if (!mConnection.AddNewField(
                    tableName, fieldName, type, canBeNull, defaultValue))
            {
                throw new FailedToUpdateSchemaException(
                    $"Failed to add field [{fieldName}] '{type}' to [{tableName}]");
            }
        }

        /// <summary>
        /// Change the type of an existing field using the given .NET type.
        /// </summary>
        /// <param name="tableName">
        /// The name of the table.
        /// </param>
        /// <param name="fieldName">
        /// The name of the field.
        /// </param>
        /// <param name="newType">
        /// The .NET type name.
        /// </param>
        /// <param name="canBeNull">
        /// When <c>true</c> the field will allow <c>null</c> values.
        /// </param>
        /// <exception cref="FailedToUpdateSchemaException">
        /// Failed to change the type of field [X].[Y] to ZZZ
        /// where X is the table name,
        /// where Y is the field name,
        /// and ZZZ is the .NET type.
        /// </exception>
        private void ChangeFieldType(
            string tableName, string fieldName, string newType, bool canBeNull)
        {
            // As with adding a field, a failed type change raises an exception and stops the
            // remaining upgrade steps.
            if (!mConnection.ChangeFieldType(
                    tableName, fieldName, newType, canBeNull))
            {
                throw new FailedToUpdateSchemaException(
                    $"Failed to change the type of field [{tableName}].[{fieldName}] to {newType}");
            }
        }

        /// <summary>
        /// Deletes the contents of all tables in the database.
        /// </summary>
        internal void DeleteAllTableContents()
        {
            // Rows are deleted in this fixed order one table at a time; each call is its own
            // audited block and throws on the first failure, which leaves the later tables
            // untouched.
            DeleteTableContents("Statuses");
            DeleteTableContents("User_Groups");
            DeleteTableContents("Rule_Based_Groups");
            DeleteTableContents("Users");
            DeleteTableContents("Email_Address_Lookup");
            DeleteTableContents("UPN_Lookup");
            DeleteTableContents("Deployment_Exclusions");
            DeleteTableContents("Templates");
            DeleteTableContents("Data_Sources");
            DeleteTableContents("Signature_Injection_Rules");
            DeleteTableContents("Mobile_Device_Signatures");
            DeleteTableContents("OWA_Signatures");

            // User / Group Permissions

            DeleteTableContents("User_Deployment");
            DeleteTableContents("Permission_Roles");
            DeleteTableContents("User_Permissions");
            DeleteTableContents("Group_Permissions");
            // Settings is cleared last, after every data table.
            DeleteTableContents("Settings");

            // Disables status files so that users don't have to process
            // statuses one a time as part of a test.

            mUseStatusFiles = false;
        }

        /// <summary>
        /// Deletes the contents of a table.
        /// </summary>
        /// <param name="tableName">
        /// The name of the table to delete.
        /// </param>
        /// <exception cref="ApplicationException">
        /// Failed to delete contents of table 'X'
        /// where X is the name of the table to delete.
        /// </exception>
        private void DeleteTableContents(string tableName)
        {
            using (AuditedBlock block = new AuditedBlock(
                new StoreOperation("DeleteTableContents")))
            {
                block.WriteLine("Deleting contents of table '{0}'...", tableName);

                // Create the SQL command(s) that will perform the deletion.

                string createTableCommand;

                // Access needs the DELETE * FROM form while the other database uses DELETE FROM.
                if (mDatabaseType == DatabaseType.Access)
                {
                    createTableCommand = "DELETE * FROM {0}";
                }
                else
                {
                    createTableCommand = "DELETE FROM {0}";
                }

                // The table name goes straight into the SQL text, so only the fixed internal names
                // above should ever reach here.
                createTableCommand = string.Format(createTableCommand, tableName);

                // Execute the command.

                int rowsDeleted = mConnection.ExecuteQuery(mCurrentTransaction, createTableCommand);

                // -2 is the failure result; other negative values are logged as a raw result
                // rather than as a row count.
                if (rowsDeleted == -2)
                {
                    throw new ApplicationException(
                        $"Failed to delete contents of table '{tableName}'");
                }
                if (rowsDeleted >= 0)
                {
                    block.WriteLine(
                        "Deleted {0} row(s)",
                        rowsDeleted);
                }
                else
                {
                    block.WriteLine(
                        "Result of delete: {0}",
                        rowsDeleted);
                }
            }
        }

        /// <summary>
        /// Delete a database table with the given name.
        /// </summary>
        /// <param name="tableName">
        /// The table name.
        /// </param>
        /// <exception cref="FailedToUpdateSchemaException">
        /// Failed to delete table 'X'
        /// where X is the name of the table to delete.
        /// </exception>
        private void DeleteTable(string tableName)
        {
            // A false result from the connection becomes an exception naming the table.
            if (!mConnection.DeleteTable(tableName))
            {
                throw new FailedToUpdateSchemaException(
                    $"Failed to delete table '{tableName}'");
            }
        }

        /// <summary>
        /// Processes the indexes on a given table by removing any that aren't
        /// expected and creating any that are missing.
        /// </summary>
        /// <param name="tableName">
        /// The name of the table that contains the indexes.
        /// </param>
        /// <param name="indexes">
        /// The array of indexes that should be defined.
        /// </param>
        /// <exception cref="FailedToUpdateSchemaException">
        /// Failed to delete primary key on table 'X'
        ///
        /// -or-
        ///
        /// Failed to delete index on table 'Y'
        ///
        /// -or-
        ///
        /// Failed to create primary key on table 'Z'
        ///
        /// -or-
        ///
        /// Failed to create index on table 'A'
        /// where X, Y, Z and A are all names of tables.
        /// </exception>
        private void ProcessIndexes(string tableName, List<IndexInformation> indexes)
        {
            using (AuditedBlock block = new AuditedBlock(
                new StoreOperation("ProcessIndexes")))
            {
                block.WriteLine("Processing indexes on table '{0}'...", tableName);

                // Collects the expected entries that already exist so that the second pass can
                // skip them and create only the rest.
                List<IndexInformation> createdOrUpdated = new List<IndexInformation>();

                // Start by getting the indexes that exist in the table
                // already and checking each one to see if it is an expected
                // one.  If not then it will be deleted.

                List<string> existingIndexes = mConnection.GetIndexes(tableName);

                // The primary key name is read once, before any deletion, and is compared without
                // regard to case against each existing index name to tell the two kinds of index
                // apart.
                string primaryKeyName = mConnection.GetPrimaryKeyName(tableName);

                foreach (string indexName in existingIndexes)
                {
                    // Is this the primary index?

                    bool isPrimaryKey = string.Equals(
                        indexName,
                        primaryKeyName,
                        StringComparison.OrdinalIgnoreCase);

                    // Does this index appear in the expected indexed array?

                    IndexInformation found = null;

                    // Names are compared without regard to case, so an existing index whose name
                    // differs from an expected one only in letter case is kept and is not created
                    // again.
                    foreach (IndexInformation expected in indexes)
                    {
                        if (string.Equals(
                            indexName, expected.Name,
                            StringComparison.OrdinalIgnoreCase))
                        {
                            found = expected;
                            break;
                        }
                    }

                    // If found this is a "good" index

                    if (found != null)
                    {
                        // A kept index is only matched by name; its field is never compared, so an
                        // existing index with the expected name on another field stays as it is.
                        createdOrUpdated.Add(found);
                    }
                    else
                    {
                        // If not this is a bad index and must be deleted.
                        // Otherwise it is a valid index.

                        if (isPrimaryKey)
                        {
                            if (!mConnection.DeletePrimaryKey(
                                tableName, indexName))
                            {
                                throw new FailedToUpdateSchemaException(
                                    $"Failed to delete primary key on table '{tableName}'");
                            }
                        }
                        else
                        {
                            if (!mConnection.DeleteIndex(
                                tableName, indexName))
                            {
                                throw new FailedToUpdateSchemaException(
                                    $"Failed to delete index on table '{tableName}'");
                            }
                        }
                    }
                }

                // Now that all existing indexes have either been removed or
                // added to the created or updated list we can go through the
                // expected indexes and find any that are still missing.  For
                // any missing indexes we need to create them.

                foreach (IndexInformation index in indexes)
                {
                    // Identity match against createdOrUpdated, which only ever holds the very
                    // objects from the expected list, so an expected index counts as present
                    // exactly when an existing index of the same name was found in the first pass.
                    if (createdOrUpdated.Contains(index))
                    {
                        if (index.IsPrimaryKey)
                        {
                            block.WriteLine(
                                "Found expected primary key '{0}' on table '{1}'",
                                index.Name,
                                tableName);
                        }
                        else
                        {
                            block.WriteLine(
                                "Found expected index '{0}' on table '{1}'",
                                index.Name,
                                tableName);
                        }
                    }
                    else
                    {
                        // Missing expected indexes are created only after every unexpected one has
                        // been dropped, so a stray primary key is gone before the expected primary
                        // key is created on the same table.
                        if (index.IsPrimaryKey)
                        {
                            if (!mConnection.CreatePrimaryKey(
                                tableName,
                                index.Name,
                                index.FieldName))
                            {
                                throw new FailedToUpdateSchemaException(
                                    $"Failed to create primary key on table '{tableName}'");
                            }
                        }
                        else
                        {
                            if (!mConnection.CreateIndex(
                                tableName,
                                index.Name,
                                index.FieldName))
                            {
                                throw new FailedToUpdateSchemaException(
                                    $"Failed to create index on table '{tableName}'");
                            }
                        }
                    }
                }
            }
        }

        #endregion
    }
}
