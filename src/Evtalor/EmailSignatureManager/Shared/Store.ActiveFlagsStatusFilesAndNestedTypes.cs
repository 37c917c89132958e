/*
 * Keeps user active flags, deployment status files and a few small helper types for the Store.
 * Users are flagged by setting the Active column across the status, lookup, deployment and
 * signature tables, and DeleteInactiveUsers later removes the rows whose Active is false. Every
 * query runs on the shared mConnection and mCurrentTransaction. Status files in
 * StatusFilesDirectory are named '<identifier>.<result>', and the GetMostRecentFile helpers keep
 * the newest file per identifier, optionally deleting older files and names that cannot be parsed.
 * Mailbox settings are looked up through GetUserLookup and LoadUserDeployment, falling back to
 * generated XML that preserves or removes signatures.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.IO;
using System.Text;

using NodaTime;

using Evtalor.Common;
using Evtalor.DataAccessShared;
using Evtalor.DataAccessShared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.ClientServer;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Models;
using Evtalor.EmailSignatureManager.Shared.Operations;
using Evtalor.ExceptionHandling;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory;
using Evtalor.RuntimeSupport.Enumerations;
using Evtalor.RuntimeSupport.Operations;

namespace Evtalor.EmailSignatureManager.Shared
{
    public partial class Store : Evtalor.Common.IDisposableWithState
    {
        /// <summary>
        /// Thin wrapper: which tables change and how failure is reported are both decided in
        /// UpdateUserActive.
        /// </summary>
        internal bool MarkUserInactive(Evtalor.RuntimeSupport.ActiveDirectory.ADUser user)
        {
            return UpdateUserActive(user, false);
        }

        internal bool MarkUserActive(Evtalor.RuntimeSupport.ActiveDirectory.ADUser user)
        {
            return UpdateUserActive(user, true);
        }

        /// <summary>
        /// Sets Active to the given value for one user in six tables, running each UPDATE only if
        /// the previous one succeeded. Returns false when there is no connection, when a query
        /// returns a negative count, or when any exception is thrown. Updates that already ran are
        /// not undone here, so whether they stay depends on the caller's mCurrentTransaction.
        /// </summary>
        private bool UpdateUserActive(Evtalor.RuntimeSupport.ActiveDirectory.ADUser user, bool active)
        {
            bool success = false;

            using Evtalor.RuntimeSupport.AuditedBlock auditedBlock = new Evtalor.RuntimeSupport.AuditedBlock(new Evtalor.EmailSignatureManager.Shared.Operations.StoreOperation("UpdateUserActive"), false, false, false);

            try
            {
                // Without a connection the method logs an error and returns false, because success
                // is never set to true.
                if (this.IsConnected)
                {
                    // The user's names are read before any query runs, so a null user throws here;
                    // the catch below turns that into a false result.
                    if (active)
                    {
                        auditedBlock.WriteLine("Marking user '{0}' ({1}) as active...", new object[2]
                        {
                            user.DisplayOrCommonName,
                            user.DistinguishedName
                        });
                    }
                    else
                    {
                        auditedBlock.WriteLine("Marking user '{0}' ({1}) as inactive...", new object[2]
                        {
                            user.DisplayOrCommonName,
                            user.DistinguishedName
                        });
                    }

                    // success starts as true so the chain of guarded UPDATEs below can run; each
                    // later step runs only while every earlier one succeeded.
                    success = true;

                    // The Statuses table is keyed by the id from MakeDeploymentId, not by the
                    // converted user GUID that the other tables use.
                    string id = MakeDeploymentId(user);

                    if (success)
                    {
                        string sql = "UPDATE Statuses SET Active = @p1 WHERE ID = @p2";
                        // An affected-row count of zero still counts as success, so a user with no
                        // row in this table does not stop the chain; only a negative return is a
                        // failure.
                        success = (Evtalor.DataAccessShared.IDbConnectionExtensions.ExecuteQuery(this.mConnection, this.mCurrentTransaction, sql, new object[2]
                        {
                            active,
                            id
                        }) >= 0);
                    }

                    // The remaining tables are keyed by the user's Identifier GUID, converted to
                    // the string id form.
                    id = Evtalor.RuntimeSupport.Utilities.ConvertGuidToId(user.Identifier);

                    if (success)
                    {
                        string sql = "UPDATE Email_Address_Lookup SET Active = @p1 WHERE ID = @p2";
                        success = (Evtalor.DataAccessShared.IDbConnectionExtensions.ExecuteQuery(this.mConnection, this.mCurrentTransaction, sql, new object[2]
                        {
                            active,
                            id
                        }) >= 0);
                    }

                    if (success)
                    {
                        string sql = "UPDATE UPN_Lookup SET Active = @p1 WHERE ID = @p2";
                        success = (Evtalor.DataAccessShared.IDbConnectionExtensions.ExecuteQuery(this.mConnection, this.mCurrentTransaction, sql, new object[2]
                        {
                            active,
                            id
                        }) >= 0);
                    }

                    if (success)
                    {
                        string sql = "UPDATE User_Deployment SET Active = @p1 WHERE ID = @p2";
                        success = (Evtalor.DataAccessShared.IDbConnectionExtensions.ExecuteQuery(this.mConnection, this.mCurrentTransaction, sql, new object[2]
                        {
                            active,
                            id
                        }) >= 0);
                    }

                    if (success)
                    {
                        string sql = "UPDATE Mobile_Device_Signatures SET Active = @p1 WHERE ID = @p2";
                        success = (Evtalor.DataAccessShared.IDbConnectionExtensions.ExecuteQuery(this.mConnection, this.mCurrentTransaction, sql, new object[2]
                        {
                            active,
                            id
                        }) >= 0);
                    }

                    if (success)
                    {
                        string sql = "UPDATE OWA_Signatures SET Active = @p1 WHERE ID = @p2";
                        success = (Evtalor.DataAccessShared.IDbConnectionExtensions.ExecuteQuery(this.mConnection, this.mCurrentTransaction, sql, new object[2]
                        {
                            active,
                            id
                        }) >= 0);
                    }
                }
                else
                {
                    auditedBlock.WriteLine("ERROR: No database connection");
                }
            }
            catch (System.Exception ex)
            {
                // Any exception stops the chain at the failing table, is logged through the
                // audited block and makes the result false.
                auditedBlock.HandleFrameworkException(ex);
                success = false;
            }
            finally
            {
                // Runs on every path, so the audit record always carries the final outcome.
                auditedBlock.SetReturnValue(success);
            }

            return success;
        }

        /// <summary>
        /// Permanently deletes rows whose Active flag is false from Statuses, both lookup tables
        /// and the two signature tables. These are the rows flagged earlier through
        /// MarkUserInactive. As in UpdateUserActive, each DELETE runs only if the previous one
        /// returned a non-negative count.
        /// </summary>
        internal bool DeleteInactiveUsers()
        {
            bool success = false;

            using Evtalor.RuntimeSupport.AuditedBlock auditedBlock = new Evtalor.RuntimeSupport.AuditedBlock(new Evtalor.EmailSignatureManager.Shared.Operations.StoreOperation("DeleteInactiveUsers"), false, false, false);

            try
            {
                if (this.IsConnected)
                {
                    success = true;

                    if (success)
                    {
                        string sql;

                        // Access needs the 'DELETE * FROM' form, while other database types take
                        // the standard 'DELETE FROM'; the same branch repeats for each table
                        // below.
                        if (this.mDatabaseType == Evtalor.DataAccessShared.Enumerations.DatabaseType.Access)
                        {
                            sql = "DELETE * FROM Statuses WHERE Active = @p1";
                        }
                        else
                        {
                            sql = "DELETE FROM Statuses WHERE Active = @p1";
                        }

                        // The parameter value false matches rows marked inactive; deleting zero
                        // rows still counts as success.
                        success = (Evtalor.DataAccessShared.IDbConnectionExtensions.ExecuteQuery(this.mConnection, this.mCurrentTransaction, sql, new object[1]
                        {
                            false
                        }) >= 0);
                    }

                    if (success)
                    {
                        string sql;

                        if (this.mDatabaseType == Evtalor.DataAccessShared.Enumerations.DatabaseType.Access)
                        {
                            sql = "DELETE * FROM Email_Address_Lookup WHERE Active = @p1";
                        }
                        else
                        {
                            sql = "DELETE FROM Email_Address_Lookup WHERE Active = @p1";
                        }

                        success = (Evtalor.DataAccessShared.IDbConnectionExtensions.ExecuteQuery(this.mConnection, this.mCurrentTransaction, sql, new object[1]
                        {
                            false
                        }) >= 0);
                    }

                    if (success)
                    {
                        string sql;

                        if (this.mDatabaseType == Evtalor.DataAccessShared.Enumerations.DatabaseType.Access)
                        {
                            sql = "DELETE * FROM UPN_Lookup WHERE Active = @p1";
                        }
                        else
                        {
                            sql = "DELETE FROM UPN_Lookup WHERE Active = @p1";
                        }

                        success = (Evtalor.DataAccessShared.IDbConnectionExtensions.ExecuteQuery(this.mConnection, this.mCurrentTransaction, sql, new object[1]
                        {
                            false
                        }) >= 0);
                    }

                    if (success)
                    {
                        string sql;

                        if (this.mDatabaseType == Evtalor.DataAccessShared.Enumerations.DatabaseType.Access)
                        {
                            sql = "DELETE * FROM Mobile_Device_Signatures WHERE Active = @p1";
                        }
                        else
                        {
                            sql = "DELETE FROM Mobile_Device_Signatures WHERE Active = @p1";
                        }

                        success = (Evtalor.DataAccessShared.IDbConnectionExtensions.ExecuteQuery(this.mConnection, this.mCurrentTransaction, sql, new object[1]
                        {
                            false
                        }) >= 0);
                    }

                    if (success)
                    {
                        string sql;

                        if (this.mDatabaseType == Evtalor.DataAccessShared.Enumerations.DatabaseType.Access)
                        {
                            sql = "DELETE * FROM OWA_Signatures WHERE Active = @p1";
                        }
                        else
                        {
                            sql = "DELETE FROM OWA_Signatures WHERE Active = @p1";
                        }

                        success = (Evtalor.DataAccessShared.IDbConnectionExtensions.ExecuteQuery(this.mConnection, this.mCurrentTransaction, sql, new object[1]
                        {
                            false
                        }) >= 0);
                    }
                }
                else
                {
                    auditedBlock.WriteLine("ERROR: No database connection");
                }
            }
            catch (System.Exception ex)
            {
                auditedBlock.HandleFrameworkException(ex);
                success = false;
            }
            finally
            {
                auditedBlock.SetReturnValue(success);
            }

            return success;
        }

        /// <summary>
        /// Returns the mailbox settings XML for a user found by email address, UPN or both;
        /// emailAddressTakesPrecedence is passed to GetUserLookup to choose between them.
        /// Exceptions are logged and swallowed, so the caller gets whatever xml held at that
        /// moment, which is null unless a step had already set it.
        /// </summary>
        public string GetMailboxSettings(string emailAddress, string userPrincipalName, Evtalor.RuntimeSupport.Enumerations.TripleState emailAddressTakesPrecedence, bool returnSettingsToRemoveSignaturesIfMissing = false)
        {
            // Only the case where both values are blank throws, and it does so before the audited
            // block exists; if just one value is blank, it is still passed on to the lookup.
            if (string.IsNullOrWhiteSpace(emailAddress) && string.IsNullOrWhiteSpace(userPrincipalName))
            {
                throw new System.ArgumentNullException("emailAddress & userPrincipalName");
            }

            string xml = null;

            using Evtalor.RuntimeSupport.AuditedBlock auditedBlock = new Evtalor.RuntimeSupport.AuditedBlock(new Evtalor.EmailSignatureManager.Shared.Operations.StoreOperation("GetMailboxSettings"), false, false, false);

            try
            {
                // These checks test for null rather than blank, so an empty or whitespace value is
                // logged as if it had been supplied.
                if (emailAddress != null && userPrincipalName != null)
                {
                    auditedBlock.WriteLine("Looking up signature settings; email address = '{0}', User Principal Name = '{1}', Email Address Takes Precedence = {2}", new object[3]
                    {
                        emailAddress,
                        userPrincipalName,
                        emailAddressTakesPrecedence.ToEnglishName()
                    });
                }
                else if (emailAddress != null)
                {
                    auditedBlock.WriteLine("Looking up signature settings for email address '{0}' (no User Principal Name supplied)", new object[1]
                    {
                        emailAddress
                    });
                }
                else if (userPrincipalName != null)
                {
                    auditedBlock.WriteLine("Looking up signature settings for User Principal Name '{0}' (no email address supplied)", new object[1]
                    {
                        userPrincipalName
                    });
                }

                // deploymentFound is set whenever a deployment record exists, even one with empty
                // MailboxData; this stops the remove-signatures fallback below from replacing the
                // preserve XML.
                bool deploymentFound = false;

                Evtalor.EmailSignatureManager.Shared.Models.LookupRecord lookupRow = GetUserLookup(emailAddress, userPrincipalName, emailAddressTakesPrecedence, auditedBlock);

                if (lookupRow != null)
                {
                    // The lookup row stores the identifier in id form, so it is converted back to
                    // a GUID to load the deployment.
                    System.Guid identifier = Evtalor.RuntimeSupport.Utilities.ConvertIdToGuid(lookupRow.Identifier);

                    Evtalor.EmailSignatureManager.Shared.Models.UserDeployment deployment = LoadUserDeployment(identifier);

                    if (deployment != null)
                    {
                        xml = deployment.MailboxData;

                        deploymentFound = true;

                        // Empty MailboxData is replaced with XML that preserves the signatures
                        // already installed, built from the deployment and the lookup row's UPN.
                        if (string.IsNullOrWhiteSpace(xml))
                        {
                            auditedBlock.WriteLine("WARNING: The deployment record was found but it did not contain any mailbox data; settings will be returned to preserve existing signatures");
                            xml = Evtalor.EmailSignatureManager.Shared.ClientServer.GetSignaturesResponse.GetPreserveExistingSignaturesXml(deployment, lookupRow.UserPrincipalName);
                        }
                    }
                }

                // The result becomes remove-signatures XML only when no lookup row or deployment
                // was found and the caller asked for it; otherwise it stays null.
                if (!deploymentFound & returnSettingsToRemoveSignaturesIfMissing)
                {
                    xml = Evtalor.EmailSignatureManager.Shared.ClientServer.GetSignaturesResponse.GetRemoveInstalledSignaturesXml();
                }
            }
            catch (System.Exception ex)
            {
                auditedBlock.HandleFrameworkException(ex);
            }
            finally
            {
                // Logs the outcome on every path, including after an exception; an empty or
                // whitespace string is reported the same way as null.
                if (string.IsNullOrWhiteSpace(xml))
                {
                    auditedBlock.WriteLine("WARNING: No mailbox settings were found");
                }
                else
                {
                    auditedBlock.WriteLine("Mailbox settings were found ({0:#,##0} characters)", new object[1]
                    {
                        xml.Length
                    });
                }
            }

            return xml;
        }

        /// <summary>
        /// Returns the connection's table manager on the current transaction. Because of the
        /// exception filter, when throwExceptionOnError is true the original exception propagates
        /// unchanged and is not logged here. When it is false, the exception is logged and null is
        /// returned, so callers must check for null.
        /// </summary>
        internal Evtalor.DataAccessShared.DataChangeManager GetTableManager(string tableName, bool forInsertOnly = false, bool throwExceptionOnError = true)
        {
            try
            {
                return Evtalor.DataAccessShared.IDbConnectionExtensions.GetTableManager(this.mConnection, tableName, this.mCurrentTransaction, forInsertOnly);
            }
            catch (System.Exception ex) when (!throwExceptionOnError)
            {
                Evtalor.RuntimeSupport.ApplicationLog.WriteFrameworkException(ex);
                return null;
            }
        }

        /// <summary>
        /// Finds the newest status file for one user by matching '&lt;user id&gt;.*', which covers
        /// any result suffix. Returns null if the directory does not exist or no file matches.
        /// </summary>
        private Store.DeploymentStatusFileInfo GetMostRecentFile(Evtalor.RuntimeSupport.ActiveDirectory.ADUser user, bool cleanup)
        {
            Store.DeploymentStatusFileInfo result = null;

            string userFolderPath = this.StatusFilesDirectory;

            if (System.IO.Directory.Exists(userFolderPath))
            {
                string filter = Evtalor.RuntimeSupport.Utilities.ConvertGuidToId(user.Identifier) + ".*";

                string[] files = System.IO.Directory.GetFiles(userFolderPath, filter);

                result = Store.GetMostRecentFile(files, cleanup);
            }

            return result;
        }

        /// <summary>
        /// Picks the file with the latest LastWriteTimeUtc. A single match is wrapped directly with
        /// no try, so a badly named or missing single file throws to the caller. With several
        /// matches, each such file is logged as a warning and queued for deletion instead.
        /// </summary>
        private static Store.DeploymentStatusFileInfo GetMostRecentFile(string[] files, bool cleanup)
        {
            Store.DeploymentStatusFileInfo result = null;

            if (files != null)
            {
                if (files.Length == 1)
                {
                    result = new Store.DeploymentStatusFileInfo(files[0]);
                }
                else if (files.Length > 1)
                {
                    List<Store.DeploymentStatusFileInfo> statusFiles = new List<Store.DeploymentStatusFileInfo>();
                    List<string> filesToDelete = new List<string>();

                    foreach (string filePath in files)
                    {
                        try
                        {
                            Store.DeploymentStatusFileInfo statusFile = new Store.DeploymentStatusFileInfo(filePath);
                            statusFiles.Add(statusFile);
                        }
                        catch (System.Exception ex)
                        {
                            Evtalor.RuntimeSupport.ApplicationLog.WriteFrameworkException(ex, Evtalor.RuntimeSupport.Enumerations.ExceptionLogLevel.Warning);
                            filesToDelete.Add(filePath);
                        }
                    }

                    if (statusFiles.Count > 0)
                    {
                        // Sorts in descending order by comparing y with x, so index 0 is the
                        // newest file and every later entry is an older duplicate.
                        statusFiles.Sort((Store.DeploymentStatusFileInfo x, Store.DeploymentStatusFileInfo y) => y.LastWriteTimeUtc.CompareTo(x.LastWriteTimeUtc));

                        result = statusFiles[0];

                        for (int i = 1; i < statusFiles.Count; i++)
                        {
                            filesToDelete.Add(statusFiles[i].FilePath);
                        }
                    }

                    // Files are deleted only when cleanup is true; with false, older and
                    // unparseable files stay on disk and the returned file is the same.
                    if (cleanup)
                    {
                        foreach (string path in filesToDelete)
                        {
                            Evtalor.Common.FileUtilities.DeleteFile(path, false, null);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Scans every file in StatusFilesDirectory, groups the files by the identifier parsed from
        /// their names and returns the newest file for each identifier, optionally filtered by
        /// result. Returns null if the directory is blank or missing, and an empty dictionary if no
        /// file parses.
        /// </summary>
        private System.Collections.Generic.Dictionary<System.Guid, Store.DeploymentStatusFileInfo> GetMostRecentFiles(bool cleanup, params Evtalor.EmailSignatureManager.Shared.Enumerations.DeploymentStatusResult[] includeResults)
        {
            Dictionary<System.Guid, Store.DeploymentStatusFileInfo> dictionary = null;

            string directory = this.StatusFilesDirectory;

            if (!string.IsNullOrWhiteSpace(directory) && System.IO.Directory.Exists(directory))
            {
                Dictionary<System.Guid, List<Store.DeploymentStatusFileInfo>> filesByIdentifier = new Dictionary<System.Guid, List<Store.DeploymentStatusFileInfo>>();

                List<string> filesToDelete = new List<string>();

                string[] files = System.IO.Directory.GetFiles(directory, "*.*");

                if (files != null)
                {
                    foreach (string path in files)
                    {
                        try
                        {
                            // Any file whose name does not parse is logged as a warning and queued
                            // for deletion, not grouped.
                            Store.DeploymentStatusFileInfo deploymentStatusFileInfo = new Store.DeploymentStatusFileInfo(path);
                            List<Store.DeploymentStatusFileInfo> filesForIdentifier = null;

                            // TryGetValue gives each identifier a single list. A name without a
                            // period yields Guid.Empty, so all such files share one group.
                            if (filesByIdentifier.TryGetValue(deploymentStatusFileInfo.Identifier, out filesForIdentifier))
                            {
                                filesForIdentifier.Add(deploymentStatusFileInfo);
                            }
                            else
                            {
                                filesForIdentifier = new List<Store.DeploymentStatusFileInfo>();
                                filesForIdentifier.Add(deploymentStatusFileInfo);
                                filesByIdentifier.Add(deploymentStatusFileInfo.Identifier, filesForIdentifier);
                            }
                        }
                        catch (System.Exception ex)
                        {
                            Evtalor.RuntimeSupport.ApplicationLog.WriteFrameworkException(ex, Evtalor.RuntimeSupport.Enumerations.ExceptionLogLevel.Warning);
                            filesToDelete.Add(path);
                        }
                    }
                }

                dictionary = new Dictionary<System.Guid, Store.DeploymentStatusFileInfo>(filesByIdentifier.Count);

                List<Evtalor.EmailSignatureManager.Shared.Enumerations.DeploymentStatusResult> includedResults = null;

                // A null or empty includeResults means no filter, so the newest file of every
                // identifier is returned.
                if (includeResults != null && includeResults.Length != 0)
                {
                    includedResults = new List<Evtalor.EmailSignatureManager.Shared.Enumerations.DeploymentStatusResult>(includeResults);
                }

                foreach (KeyValuePair<System.Guid, List<Store.DeploymentStatusFileInfo>> keyValuePair in filesByIdentifier)
                {
                    System.Guid key = keyValuePair.Key;

                    List<Store.DeploymentStatusFileInfo> value = keyValuePair.Value;

                    value.Sort((Store.DeploymentStatusFileInfo x, Store.DeploymentStatusFileInfo y) => y.LastWriteTimeUtc.CompareTo(x.LastWriteTimeUtc));

                    // The filter checks only the newest file's Result. For example, if an
                    // identifier's newest file has a result that is not in includeResults, that
                    // identifier is left out entirely, even if an older file would have matched.
                    Store.DeploymentStatusFileInfo newestFile = value[0];
                    bool include = true;

                    if (includedResults != null)
                    {
                        include = includedResults.Contains(newestFile.Result);
                    }

                    if (include)
                    {
                        dictionary.Add(key, newestFile);
                    }

                    // Older files are queued whether or not the newest file was included, so with
                    // cleanup only the newest file of each identifier stays on disk.
                    for (int i = 1; i < value.Count; i++)
                    {
                        filesToDelete.Add(value[i].FilePath);
                    }
                }

                if (cleanup)
                {
                    foreach (string path in filesToDelete)
                    {
                        Evtalor.Common.FileUtilities.DeleteFile(path, false, null);
                    }
                }
            }

            return dictionary;
        }

        /// <summary>
        /// Maps an affected-row count to a result: more than zero is Success, exactly zero is
        /// AlreadyDeleted because nothing matched, and a negative count is Error.
        /// </summary>
        private Evtalor.EmailSignatureManager.Shared.Enumerations.DeleteObjectResult GetDeleteObjectResult(int affectedRows)
        {
            if (affectedRows > 0)
            {
                return Evtalor.EmailSignatureManager.Shared.Enumerations.DeleteObjectResult.Success;
            }

            if (affectedRows == 0)
            {
                return Evtalor.EmailSignatureManager.Shared.Enumerations.DeleteObjectResult.AlreadyDeleted;
            }

            return Evtalor.EmailSignatureManager.Shared.Enumerations.DeleteObjectResult.Error;
        }

        /// <summary>
        /// Builds the list of distinct email domains from the EmailLowered column of
        /// Email_Address_Lookup. Returns null when not connected, when the table is missing, or on
        /// any error; otherwise returns a list that may be empty.
        /// </summary>
        public System.Collections.Generic.List<string> GetUniqueLookupDomains()
        {
            List<string> domains = null;

            using Evtalor.RuntimeSupport.AuditedBlock auditedBlock = new Evtalor.RuntimeSupport.AuditedBlock(new Evtalor.EmailSignatureManager.Shared.Operations.StoreOperation("GetUniqueLookupDomains"), false, false, false);

            try
            {
                if (this.IsConnected)
                {
                    // Any state other than TripleState.True, including an undetermined one, is
                    // treated as the table being absent.
                    if (this.IsTableDefined("Email_Address_Lookup", auditedBlock.ConvertedOperation) != Evtalor.RuntimeSupport.Enumerations.TripleState.True)
                    {
                        auditedBlock.WriteLine("The email address lookup table is not present in the database; unable to obtain the domain list");
                        domains = null;
                    }
                    else
                    {
                        using Evtalor.DataAccessShared.DataChangeManager dataChangeManager = this.GetTableManager("Email_Address_Lookup", false);

                        // These throws are caught by the outer catch, which logs them and makes
                        // the method return null.
                        if (dataChangeManager.Table == null)
                        {
                            throw new System.NullReferenceException("DataChangeManager.Table is null");
                        }

                        if (dataChangeManager.Table.Rows == null)
                        {
                            throw new System.NullReferenceException("DataChangeManager.Table.Rows is null");
                        }

                        domains = new List<string>();

                        foreach (object obj in dataChangeManager.Table.Rows)
                        {
                            DataRow dataRow = (DataRow)obj;

                            string email = System.Convert.ToString(dataRow["EmailLowered"]);
                            // The domain is everything after the first '@'; for example, a value
                            // 'name@host' gives 'host'. Values without '@' are skipped.
                            int atIndex = email.IndexOf("@");

                            if (atIndex != -1)
                            {
                                string domain = email.Substring(atIndex + 1);

                                // List.Contains compares strings exactly and case-sensitively, so
                                // only identical domain strings are treated as duplicates.
                                if (!domains.Contains(domain))
                                {
                                    domains.Add(domain);
                                }
                            }
                        }
                    }

                    if (domains != null)
                    {
                        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();

                        foreach (string domain in domains)
                        {
                            stringBuilder.AppendIfNotEmpty(", ", false).Append(domain);
                        }

                        auditedBlock.WriteLine("Unique domains: {0}", new object[1]
                        {
                            stringBuilder
                        });
                    }
                }
                else
                {
                    auditedBlock.WriteLine("ERROR: No database connection");
                }
            }
            catch (System.Exception ex)
            {
                auditedBlock.HandleFrameworkException(ex);
                domains = null;
            }
            finally
            {
                // The result message depends only on whether domains is null, so an empty list is
                // still reported as a success with 0 domains.
                if (domains != null)
                {
                    auditedBlock.SetMethodResult("Returning {0} domain(s)", new object[1]
                    {
                        domains.Count
                    });
                }
                else
                {
                    auditedBlock.SetMethodResult("ERROR: Lookup of domains failed");
                }
            }

            return domains;
        }

        /// <summary>
        /// Reloads the application settings and passes them to the overload that sends the
        /// notification.
        /// </summary>
        public bool NotifyDeploymentConfigurationChanged()
        {
            ApplicationSettings settings = LoadApplicationSettings();

            return NotifyDeploymentConfigurationChanged(settings);
        }

        /// <summary>
        /// Writes active and inactive row counts for six tables to the given audited block, and
        /// does nothing if the block is null. An exception on one table is logged as a warning and
        /// skips the tables after it.
        /// </summary>
        internal void ReportRecordStatuses(Evtalor.RuntimeSupport.AuditedBlock auditedBlock)
        {
            if (auditedBlock == null)
            {
                return;
            }

            try
            {
                ReportRecordCounts("Statuses", auditedBlock);
                ReportRecordCounts("Email_Address_Lookup", auditedBlock);
                ReportRecordCounts("UPN_Lookup", auditedBlock);
                ReportRecordCounts("Mobile_Device_Signatures", auditedBlock);
                ReportRecordCounts("OWA_Signatures", auditedBlock);
                ReportRecordCounts("User_Deployment", auditedBlock);
            }
            catch (System.Exception ex)
            {
                Evtalor.RuntimeSupport.ApplicationLog.WriteFrameworkException(ex, auditedBlock.Operation, Evtalor.RuntimeSupport.Enumerations.ExceptionLogLevel.Warning);
            }
        }

        private void ReportRecordCounts(string tableName, Evtalor.RuntimeSupport.AuditedBlock auditedBlock)
        {
            // Runs one COUNT query per Active value; a table name that is rejected gives -1 for
            // both counts.
            int activeCount = GetRecordCount(tableName, true);
            int inactiveCount = GetRecordCount(tableName, false);

            auditedBlock.WriteLine("There are {0:#,##0} active and {1:#,##0} inactive records in table '{2}'", activeCount, inactiveCount, tableName);
        }

        private int GetRecordCount(string tableName, bool active)
        {
            int count = -1;

            // The table name is concatenated into the SQL text because it cannot be a parameter,
            // so any character other than a letter, digit or underscore makes the method return -1
            // without querying. For example, 'OWA_Signatures' passes, while 'Statuses;x' returns
            // -1.
            foreach (char character in tableName ?? string.Empty)
            {
                if (!char.IsLetterOrDigit(character) && character != '_')
                {
                    return count;
                }
            }

            using (ApplicationLog.MakeSilent())
            {
                string sql = "SELECT COUNT(*) FROM " + tableName + " WHERE Active = @p1";

                count = mConnection.ExecuteQueryScalar<int>(mCurrentTransaction, sql, new object[] { active });
            }

            return count;
        }

        /// <summary>
        /// Static, so it is shared by every Store instance; it starts at DateTime.MinValue.
        /// </summary>
        private static System.DateTime sMobileDeviceSignatureWhenGeneratedUtc = System.DateTime.MinValue;

        /// <summary>
        /// Event data holding the ApplicationSettings given at construction; the internal
        /// constructor means only this assembly can create it.
        /// </summary>
        public class DeploymentConfigurationChangedEventArgs : System.EventArgs
        {
            internal DeploymentConfigurationChangedEventArgs(Evtalor.EmailSignatureManager.Shared.ApplicationSettings settings)
            {
                Settings = settings;
            }

            public Evtalor.EmailSignatureManager.Shared.ApplicationSettings Settings { get; }
        }

        /// <summary>
        /// Event data holding one DeploymentStatus; like the settings event args, it can only be
        /// created within this assembly.
        /// </summary>
        public class DeploymentStatusEventArgs : System.EventArgs
        {
            internal DeploymentStatusEventArgs(Evtalor.EmailSignatureManager.Shared.Models.DeploymentStatus deployment)
            {
                Deployment = deployment;
            }

            public Evtalor.EmailSignatureManager.Shared.Models.DeploymentStatus Deployment { get; }
        }

        /// <summary>
        /// Describes one status file, with the identifier and result parsed from its name and the
        /// file times read from disk.
        /// </summary>
        private class DeploymentStatusFileInfo
        {
            /// <summary>
            /// Throws ArgumentNullException for a blank path and FileNotFoundException when the
            /// file does not exist, so no instance ever describes a missing file.
            /// </summary>
            internal DeploymentStatusFileInfo(string path)
            {
                if (string.IsNullOrWhiteSpace(path))
                {
                    throw new System.ArgumentNullException("path");
                }

                if (!System.IO.File.Exists(path))
                {
                    throw new System.IO.FileNotFoundException("The specified file was not found", path);
                }

                this.FilePath = path;

                string fileName = System.IO.Path.GetFileName(path);

                // The name is split at the first period. For example, 'X.2' gives RawIdentifier
                // 'X' and RawResult '2', while 'X.2.bak' gives RawResult '2.bak', which fails
                // conversion below. A name with no period, or a blank part, leaves Identifier as
                // Guid.Empty and Result at its default without throwing.
                int firstPeriodIndex = fileName.IndexOf(".");

                if (firstPeriodIndex != -1)
                {
                    this.RawIdentifier = fileName.Substring(0, firstPeriodIndex);
                    this.RawResult = fileName.Substring(firstPeriodIndex + 1);
                }

                if (!string.IsNullOrWhiteSpace(this.RawIdentifier) && !string.IsNullOrWhiteSpace(this.RawResult))
                {
                    try
                    {
                        Identifier = Evtalor.RuntimeSupport.Utilities.ConvertIdToGuid(this.RawIdentifier);
                    }
                    catch (System.Exception ex)
                    {
                        throw new System.InvalidOperationException("The raw identifer '" + this.RawIdentifier + "' in file name '" + fileName + "' is not a valid GUID", ex);
                    }

                    try
                    {
                        // Any integer converts to the enum, even one that has no named member;
                        // only text that is not a valid Int32 throws.
                        this.Result = (Evtalor.EmailSignatureManager.Shared.Enumerations.DeploymentStatusResult)(System.Convert.ToInt32(this.RawResult));
                    }
                    catch (System.Exception ex)
                    {
                        throw new System.InvalidOperationException("The raw result '" + this.RawResult + "' in file name '" + fileName + "' is not a valid value", ex);
                    }
                }

                this.CreationTimeUtc = System.IO.File.GetCreationTimeUtc(path);
                // LastWriteTimeUtc is the value that both GetMostRecentFile helpers sort on.
                this.LastWriteTimeUtc = System.IO.File.GetLastWriteTimeUtc(path);
            }

            public string FilePath { get; }
            public string RawIdentifier { get; }
            public string RawResult { get; }
            public System.Guid Identifier { get; }
            public Evtalor.EmailSignatureManager.Shared.Enumerations.DeploymentStatusResult Result { get; }
            public System.DateTime CreationTimeUtc { get; }
            public System.DateTime LastWriteTimeUtc { get; }
        }

        /// <summary>
        /// Describes one index. The two-argument constructor marks a primary key with the given
        /// name; the one-argument constructor makes a non-key index named 'IX_' plus the field, so
        /// field 'EmailLowered' gives 'IX_EmailLowered'.
        /// </summary>
        private class IndexInformation
        {
            internal IndexInformation(string keyName, string keyField)
            {
                this.Name = keyName;
                this.IsPrimaryKey = true;
                this.FieldName = keyField;
            }

            internal IndexInformation(string fieldName)
            {
                this.Name = "IX_" + fieldName;
                this.IsPrimaryKey = false;
                this.FieldName = fieldName;
            }

            public string Name { get; }
            public bool IsPrimaryKey { get; }
            public string FieldName { get; }
        }

        /// <summary>
        /// Holds either a success flag with the generation time or a failure with the thrown
        /// exception. The exception form always has Success false and WhenGeneratedUtc at
        /// DateTime.MinValue, so a non-null ThrownException tells the two apart.
        /// </summary>
        internal class SavePregeneratedSignatureResult
        {
            internal SavePregeneratedSignatureResult(bool result, System.DateTime whenGeneratedUtc)
            {
                this.Success = result;
                this.WhenGeneratedUtc = whenGeneratedUtc;
                this.ThrownException = null;
            }

            internal SavePregeneratedSignatureResult(System.Exception ex)
            {
                this.Success = false;
                this.WhenGeneratedUtc = System.DateTime.MinValue;
                this.ThrownException = ex;
            }

            public bool Success { get; }
            public System.DateTime WhenGeneratedUtc { get; }
            public System.Exception ThrownException { get; }
        }

    }
}
