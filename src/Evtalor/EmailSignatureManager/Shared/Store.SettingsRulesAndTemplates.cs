/*
 * Reads and writes the Settings, signature injection rule and Templates tables through the store's
 * shared connection and current transaction. Most public methods follow one pattern: open an
 * AuditedBlock for a named StoreOperation, check IsConnected and log an ERROR line instead of
 * querying when disconnected, pass exceptions to HandleFrameworkException, and record the outcome
 * in finally. When the work is skipped, callers see the starting value: null, false, Error, 0 or
 * -1. Saves go through a DataChangeManager, taken either for a whole table or for a parameterised
 * query, and the model object writes itself into it. In this file only SaveApplicationSettings
 * begins a transaction, and it compares against the stored settings before saving so it can send a
 * change notification afterwards.
 */
using System;
using System.Data;
using System.Linq;

using Evtalor.DataAccessShared;
using Evtalor.DataAccessShared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Models;
using Evtalor.EmailSignatureManager.Shared.Operations;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.Enumerations;
using Evtalor.RuntimeSupport.Operations;
using Evtalor.ExchangeWebServices;

namespace Evtalor.EmailSignatureManager.Shared
{
	public partial class Store
	{
		#region IsViewDefined

		/// <summary>
		/// Returns Unknown when there is no connection, after reporting an error to reportTo;
		/// otherwise True or False from the connection's view lookup, with a trace line either way.
		/// Unknown therefore means the check could not run, not that the view is absent. It reports
		/// to the caller's operation instead of opening its own audited block.
		/// </summary>
		private TripleState IsViewDefined(string view, Evtalor.Common.OperationBase reportTo)
		{
			TripleState result = TripleState.Unknown;

			if(this.IsConnected == true)
			{
				if(this.mConnection.IsViewDefined(view) == true)
				{
					Evtalor.Common.OperationBaseExtensions.RawData(reportTo, string.Format("View '{0}' is defined in the database", view));

					result = TripleState.True;
				}
				else
				{
					Evtalor.Common.OperationBaseExtensions.RawData(reportTo, string.Format("View '{0}' is not defined in the database", view));

					result = TripleState.False;
				}
			}
			else
			{
				reportTo.Error("No database connection");
			}

			return result;
		}

		#endregion

		#region IsStoredProcedureDefined

		/// <summary>
		/// Uses the same three-state scheme as IsViewDefined, but asks the connection about stored
		/// procedures.
		/// </summary>
		private TripleState IsStoredProcedureDefined(string procedure, Evtalor.Common.OperationBase reportTo)
		{
			TripleState result = TripleState.Unknown;

			if(this.IsConnected == true)
			{
				if(this.mConnection.IsStoredProcedureDefined(procedure) == true)
				{
					Evtalor.Common.OperationBaseExtensions.RawData(reportTo, "Stored procedure '" + procedure + "' is defined in the database");

					result = TripleState.True;
				}
				else
				{
					Evtalor.Common.OperationBaseExtensions.RawData(reportTo, "Stored procedure '" + procedure + "' is not defined in the database");

					result = TripleState.False;
				}
			}
			else
			{
				reportTo.Error("No database connection");
			}

			return result;
		}

		#endregion

		#region Settings

		/// <summary>
		/// Reads the whole Settings table into a SettingCollection. The result stays null when
		/// disconnected, when no reader is returned, or when an exception is handled. The record
		/// count is logged only when a collection was built.
		/// </summary>
		public SettingCollection LoadSettings()
		{
			SettingCollection result = null;

			using(AuditedBlock block = new AuditedBlock(new StoreOperation("LoadSettings")))
			{
				try
				{
					if(this.IsConnected == true)
					{
						// The reader is disposed when this using block ends, so the collection
						// must take what it needs while it is being constructed.
						using(IDataReader reader = this.mConnection.OpenTableRead("Settings", this.mCurrentTransaction))
						{
							if(reader != null)
							{
								result = new SettingCollection(reader);
							}
							else
							{
								block.WriteLine("ERROR: Failed to open data reader");
							}
						}
					}
					else
					{
						block.WriteLine("ERROR: No database connection");
					}
				}
				catch(Exception ex)
				{
					block.HandleFrameworkException(ex);
				}
				finally
				{
					if(result != null)
					{
						block.SetMethodResult("Loaded {0} record(s)", result.Count);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Reads the same Settings table as LoadSettings, but into the typed ApplicationSettings
		/// model. Unlike LoadSettings, it records nothing in a finally block.
		/// HasDeploymentConfigurationChanged calls it to get the stored baseline.
		/// </summary>
		public ApplicationSettings LoadApplicationSettings()
		{
			ApplicationSettings result = null;

			using(AuditedBlock block = new AuditedBlock(new StoreOperation("LoadApplicationSettings")))
			{
				try
				{
					if(this.IsConnected == true)
					{
						using(IDataReader reader = this.mConnection.OpenTableRead("Settings", this.mCurrentTransaction))
						{
							if(reader != null)
							{
								result = new ApplicationSettings(reader);
							}
							else
							{
								block.WriteLine("ERROR: Failed to open data reader");
							}
						}
					}
					else
					{
						block.WriteLine("ERROR: No database connection");
					}
				}
				catch(Exception ex)
				{
					block.HandleFrameworkException(ex);
				}
			}

			return result;
		}

		/// <summary>
		/// The guard throws on a null collection before any audited block is opened. No transaction
		/// is begun here, unlike SaveApplicationSettings.
		/// </summary>
		public bool SaveSettingCollection(SettingCollection settings)
		{
			Evtalor.Common.Guard.NotNull("settings", settings);

			bool result = false;

			using(AuditedBlock block = new AuditedBlock(new StoreOperation("SaveSettingCollection")))
			{
				try
				{
					if(this.IsConnected == true)
					{
						using(DataChangeManager manager = this.GetTableManager("Settings", false))
						{
							result = settings.Save(manager, false);
						}
					}
					else
					{
						block.WriteLine("ERROR: No database connection");
					}
				}
				catch(Exception ex)
				{
					block.HandleFrameworkException(ex);
				}
				finally
				{
					block.SetReturnValue(result);
				}
			}

			return result;
		}

		/// <summary>
		/// The order of steps matters. The deployment check, then the transaction, then the
		/// optional version stamp, then the save, then the commit, and only then the notification.
		/// setToCurrentVersion both stamps the settings object and is passed on to Save.
		/// </summary>
		public bool SaveApplicationSettings(ApplicationSettings settings, SaveApplicationSettingsScope scope, bool setToCurrentVersion = false, bool checkForDeploymentConfigurationChange = false)
		{
			Evtalor.Common.Guard.NotNull("settings", settings);

			bool result = false;
			// Tracks whether this call owns a transaction. Only a value of NewTransactionStarted
			// is ever committed or rolled back here.
			BeginTransactionResult transactionResult = BeginTransactionResult.NotStarted;

			using(AuditedBlock block = new AuditedBlock(new StoreOperation("SaveApplicationSettings")))
			{
				try
				{
					if(this.IsConnected == true)
					{
						block.WriteLine("Saving application settings; scope = {0}", scope.ToEnglishName());

						bool configurationChanged = false;
						if(checkForDeploymentConfigurationChange == true)
						{
							// This must run before Save. It reloads the stored settings and
							// compares them with the new ones, and once the new ones are saved the
							// comparison would find no change. Passing false for silent sends its
							// errors through its own audited block.
							configurationChanged = this.HasDeploymentConfigurationChanged(settings, false);
						}

						// If BeginTransaction reports anything other than NewTransactionStarted,
						// this method neither commits nor rolls back. The outer transaction's
						// owner keeps control.
						transactionResult = this.BeginTransaction(block.ConvertedOperation);

						if(setToCurrentVersion == true)
						{
							settings.SetToCurrentVersion();
						}

						using(DataChangeManager manager = this.GetTableManager("Settings", false))
						{
							result = settings.Save(manager, scope, setToCurrentVersion);
						}

						// Commits only when Save succeeded and this call started the transaction.
						// Resetting the flag to NotStarted stops the finally block from rolling
						// back work that is already committed.
						if(result == true && transactionResult == BeginTransactionResult.NewTransactionStarted)
						{
							this.CommitTransaction(block.ConvertedOperation);
							transactionResult = BeginTransactionResult.NotStarted;
						}

						if(result == true)
						{
							// The notification is sent only after a successful save and its
							// commit, so listeners never hear of a change that was rolled back.
							if(configurationChanged == true)
							{
								this.NotifyDeploymentConfigurationChanged(settings);
							}
						}
					}
					else
					{
						block.WriteLine("ERROR: No database connection");
					}
				}
				catch(Exception ex)
				{
					block.HandleFrameworkException(ex);
				}
				finally
				{
					// Any exit that still owns a new transaction is rolled back. Example: Save
					// returns false, the commit is skipped, the flag stays NewTransactionStarted,
					// and this rollback runs. The same happens when an exception is thrown.
					if(transactionResult == BeginTransactionResult.NewTransactionStarted)
					{
						this.RollbackTransaction(block.ConvertedOperation);
						transactionResult = BeginTransactionResult.NotStarted;
					}

					block.SetReturnValue(result);
				}
			}

			return result;
		}

		/// <summary>
		/// The guard rejects null, empty or whitespace names. The delete matches the Setting column
		/// by parameter, and GetDeleteObjectResult turns the connection's execute result into a
		/// DeleteObjectResult. The result stays Error when disconnected.
		/// </summary>
		internal DeleteObjectResult DeleteApplicationSetting(string settingName)
		{
			Evtalor.Common.Guard.NotNullEmptyOrWhitespace("settingName", settingName);

			var result = DeleteObjectResult.Error;

			using(AuditedBlock block = new AuditedBlock(new StoreOperation("DeleteApplicationSetting")))
			{
				try
				{
					if(this.IsConnected == true)
					{
						string query = null;
						// The Access path uses the "DELETE *" form and every other database type
						// uses the standard "DELETE FROM" form. Keep both branches in step if the
						// table or filter changes.
						if(this.mDatabaseType == DatabaseType.Access)
						{
							query = "DELETE * FROM Settings WHERE Setting = @p1";
						}
						else
						{
							query = "DELETE FROM Settings WHERE Setting = @p1";
						}

						result = this.GetDeleteObjectResult(this.mConnection.ExecuteQuery(this.mCurrentTransaction, query, settingName));
					}
					else
					{
						block.WriteLine("ERROR: No database connection");
					}
				}
				catch(Exception ex)
				{
					block.HandleFrameworkException(ex);
				}
				finally
				{
					block.SetReturnValue(result);
				}
			}

			return result;
		}

		/// <summary>
		/// Saves only the license data. Instead of a manager over the whole table, it opens one
		/// over the Settings row whose Setting is LicenseXml and saves with LicenseData scope.
		/// </summary>
		public bool SaveLicenseData(ApplicationSettings settings)
		{
			Evtalor.Common.Guard.NotNull("settings", settings);

			bool result = false;

			using(AuditedBlock block = new AuditedBlock(new StoreOperation("SaveLicenseData")))
			{
				try
				{
					if(this.IsConnected == true)
					{
						string query = "SELECT * FROM Settings WHERE Setting = @p1";
						using(DataChangeManager manager = this.mConnection.GetQueryManager(this.mCurrentTransaction, query, "LicenseXml"))
						{
							result = settings.Save(manager, SaveApplicationSettingsScope.LicenseData, false);
						}
					}
					else
					{
						block.WriteLine("ERROR: No database connection");
					}
				}
				catch(Exception ex)
				{
					block.HandleFrameworkException(ex);
				}
				finally
				{
					block.SetReturnValue(result);
				}
			}

			return result;
		}

		/// <summary>
		/// Reads the EnableAccessControl value as a string and converts it to a boolean, with false
		/// passed as the default. The result also stays false when disconnected.
		/// </summary>
		public bool IsAccessControlEnabled()
		{
			bool result = false;

			using(AuditedBlock block = new AuditedBlock(new StoreOperation("IsAccessControlEnabled")))
			{
				try
				{
					if(this.IsConnected == true)
					{
						string query = "SELECT Value FROM Settings WHERE Setting = @p1";
						result = this.mConnection.ExecuteQueryScalar<string>(this.mCurrentTransaction, 
														query, "EnableAccessControl").ConvertArgToBoolean(false);
					}
					else
					{
						block.WriteLine("ERROR: No database connection");
					}
				}
				catch(Exception ex)
				{
					block.HandleFrameworkException(ex);
				}
				finally
				{
					block.SetReturnValue(result);
				}
			}

			return result;
		}

		/// <summary>
		/// The value is read straight as an Int32. In finally, a result of 0 is logged as "&lt;Not
		/// Found&gt;", whether 0 was read or the query never ran. A caller therefore cannot tell a
		/// stored 0 apart from a skipped query.
		/// </summary>
		public Int32 GetServiceInterval()
		{
			Int32 result = 0;

			using(AuditedBlock block = new AuditedBlock(new StoreOperation("GetServiceInterval")))
			{
				try
				{
					if(this.IsConnected == true)
					{
						string query = "SELECT Value FROM Settings WHERE Setting = @p1";
						result = this.mConnection.ExecuteQueryScalar<Int32>(this.mCurrentTransaction, 
														query, "ServiceInterval");
					}
					else
					{
						block.WriteLine("ERROR: No database connection");
					}
				}
				catch(Exception ex)
				{
					block.HandleFrameworkException(ex);
				}
				finally
				{
					if(result != 0)
					{
						block.SetReturnValue(result);
					}
					else
					{
						block.SetMethodResult("<Not Found>");
					}
				}
			}

			return result;
		}

		/// <param name="silent">Whether to log exceptions to the application event log, or otherwise rethrow them as exception messages to be handled by the caller.</param>
		/// <param name="acceptCertificateDecryptionFailure">If the environment state encrypting certificate cannot be decrypted, allow the application environment
		/// configuration to be regarded as valid by returning true, as opposed to to returning false.  This can only happen if the configuration was encrypted using the
		/// master decryption certificate for multi-user keys, and the machine was not registered appropriately.</param>
		/// <param name="applyCertificateExpiryWindow">When checking the encrypting certificate validity, also check whether it is outside the configured validity window.  This
		/// will indicate whether to invoke the automatic re-signing functionality.</param>
		/// <param name="acceptTokenCache">Whether to treat the access token as valid if it can be successfully retrieved from the cache. Setting this parameter to false will
		/// also check the account credentials against the remote identity service, which can be used to determine whether an account has been revoked or the password
		/// changed.</param>
		public bool IsEnvironmentConfigurationCompleted(bool silent = false, bool acceptCertificateDecryptionFailure = false, bool applyCertificateExpiryWindow = false, bool acceptTokenCache = true)
		{
			// Reads the EWSEnvironment XML from Settings and deserialises it. The result is true
			// only when the deserialised settings pass IsValid, and the expiry window argument is
			// either null or Office365Settings.DefaultCertificateExpiryWindow.
			bool result = false;

			// The operation is created outside the using block so that the catch can hand it to
			// ApplicationLog when silent is set.
			StoreOperation operation = new StoreOperation("IsEnvironmentConfigurationCompleted", silent);
			using(AuditedBlock block = new AuditedBlock(operation))
			{
				try
				{
					if(this.IsConnected == true)
					{
						string query = "SELECT Value FROM Settings WHERE Setting = @p1";

						// silent is also passed to the query call itself, not only used in the
						// catch.
						string settingsXml = this.mConnection.ExecuteQueryScalar<string>(this.mCurrentTransaction, silent, query, "EWSEnvironment");
						EWSEnvironment settings = EWSEnvironment.Deserialise(settingsXml, false);

						// Null or empty settings leave the result false without calling IsValid.
						if(settings != null && settings.IsEmpty == false)
						{
							if(applyCertificateExpiryWindow == false)
							{
								result = settings.IsValid(true, acceptCertificateDecryptionFailure, null, acceptTokenCache);
							}
							else
							{
								result = settings.IsValid(true, acceptCertificateDecryptionFailure, Office365Settings.DefaultCertificateExpiryWindow, acceptTokenCache);
							}
						}
					}
					else
					{
						block.WriteLine("ERROR: No database connection");
					}
				}
				catch(Exception ex)
				{
					// When silent, the exception is only written to the application log and the
					// method returns false.
					if(silent == true)
					{
						ApplicationLog.WriteFrameworkException(ex, operation);
					}
					else
					{
						block.HandleFrameworkException(ex);
					}
				}
				finally
				{
					block.SetReturnValue(result);
				}
			}

			return result;
		}

		public bool IsDeploymentConfigurationDefined(bool silent = false)
		{
			// The result is true when either the Users table or the User_Groups table has at least
			// one row. Example: 0 rows in Users and 2 in User_Groups gives true. Both counts are
			// always queried when connected.
			bool result = false;

			StoreOperation operation = new StoreOperation("IsDeploymentConfigurationDefined", silent);
			using(AuditedBlock block = new AuditedBlock(operation))
			{
				try
				{
					if(this.IsConnected == true)
					{
						Int32 userCount = 0;

						string query = "SELECT COUNT(*) FROM Users";
						Int32 accountCount = this.mConnection.ExecuteQueryScalar<Int32>(this.mCurrentTransaction, silent, query);

						query = "SELECT COUNT(*) FROM User_Groups";
						userCount = this.mConnection.ExecuteQueryScalar<Int32>(this.mCurrentTransaction, silent, query);

						result = (accountCount > 0 || userCount > 0);
					}
					else if(block != null)
					{
						block.WriteLine("ERROR: No database connection");
					}
				}
				catch(Exception ex)
				{
					if(silent == true)
					{
						ApplicationLog.WriteFrameworkException(ex, operation);
					}
					else
					{
						block.HandleFrameworkException(ex);
					}
				}
				finally
				{
					block.SetReturnValue(result);
				}
			}

			return result;
		}

		/// <param name="silent">Whether to log exceptions to the application event log, or otherwise rethrow them as exception messages to be handled by the caller.</param>
		public bool HasDeploymentConfigurationChanged(ApplicationSettings settings, bool silent = false)
		{
			// This method does not check IsConnected. When disconnected, LoadApplicationSettings
			// logs an error and returns null, and that null is passed to the static comparison as
			// the previous settings.
			bool result = false;

			StoreOperation operation = new StoreOperation("HasDeploymentConfigurationChanged", silent);
			using(AuditedBlock block = new AuditedBlock(operation))
			{
				try
				{
					ApplicationSettings previousSettings = this.LoadApplicationSettings();
					result = ApplicationSettings.HasDeploymentConfigurationChanged(previousSettings, settings);
				}
				catch(Exception ex)
				{
					if(silent == true)
					{
						ApplicationLog.WriteFrameworkException(ex, operation);
					}
					else
					{
						block.HandleFrameworkException(ex);
					}
				}
				finally
				{
					block.SetReturnValue(result);
				}
			}
		
			return result;
		}

		#endregion

		#region Rules

		/// <summary>
		/// Loads the signature injection rules.
		/// </summary>
		/// <returns>Sorted list of rule objects.</returns>
		public SignatureInjectionRuleCollection LoadSignatureInjectionRules()
		{
			// The public overload always reads the current table, never the legacy one.
			return this.LoadSignatureInjectionRules(false);
		}

		/// <summary>
		/// Loads the set of signature injection rules.
		/// </summary>
		internal SignatureInjectionRuleCollection LoadSignatureInjectionRules(bool useLegacyTableName)
		{
			// useLegacyTableName picks between two fixed table names. The name is concatenated
			// into the query only from those literals.
			SignatureInjectionRuleCollection result = null;

			using(AuditedBlock block = new AuditedBlock(new StoreOperation("LoadSignatureInjectionRules")))
			{
				try
				{
					if(this.IsConnected == true)
					{
						string tableName = useLegacyTableName ? "Transport_Agent_Rules" : "Signature_Injection_Rules";
						// The ID is a tiebreaker that keeps the order stable when ordinals are
						// equal. Example: two rules with Ordinal 1 and IDs 7 and 3 load as 3, then
						// 7.
						string query = "SELECT * FROM " + tableName + " ORDER BY Ordinal ASC, ID ASC";

						using(IDataReader reader = this.mConnection.OpenQueryRead(this.mCurrentTransaction, query))
						{
							if(reader != null)
							{
								result = new SignatureInjectionRuleCollection(reader);
							}
							else
							{
								block.WriteLine("ERROR: Failed to open data reader");
							}
						}
					}
					else
					{
						block.WriteLine("ERROR: No database connection");
					}
				}
				catch(Exception ex)
				{
					block.HandleFrameworkException(ex);
				}
				finally
				{
					if(result != null)
					{
						block.SetMethodResult("Loaded {0} record(s)", result.Count);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Opens a manager over the Signature_Injection_Rules row matching rule.Id and lets the
		/// rule save itself in RecordSelected mode.
		/// </summary>
		public bool SaveSignatureInjectionRule(SignatureInjectionRule rule)
		{
			Evtalor.Common.Guard.NotNull("rule", rule);

			bool result = false;

			using(AuditedBlock block = new AuditedBlock(new StoreOperation("SaveSignatureInjectionRuleRule")))
			{
				try
				{
					if(this.IsConnected == true)
					{
						string query = "SELECT * FROM Signature_Injection_Rules WHERE ID = @p1";
						using(DataChangeManager manager = this.mConnection.GetQueryManager(this.mCurrentTransaction, query, rule.Id))
						{
							result = rule.Save(manager, SaveObjectMode.RecordSelected, true, false);
						}
					}
					else
					{
						block.WriteLine("ERROR: No database connection");
					}
				}
				catch(Exception ex)
				{
					block.HandleFrameworkException(ex);
				}
				finally
				{
					block.SetReturnValue(result);
				}
			}

			return result;
		}

		public bool SaveSignatureInjectionRuleCollection(SignatureInjectionRuleCollection collection)
		{
			return this.SaveSignatureInjectionRuleCollection(collection, false);
		}

		/// <summary>
		/// The public overload passes false for forceSaveToDatabase. Saves always go to
		/// Signature_Injection_Rules, even for collections that LoadSignatureInjectionRules read
		/// from the legacy table.
		/// </summary>
		private bool SaveSignatureInjectionRuleCollection(SignatureInjectionRuleCollection collection, bool forceSaveToDatabase)
		{
			Evtalor.Common.Guard.NotNull("collection", collection);

			bool result = false;

			using(AuditedBlock block = new AuditedBlock(new StoreOperation("SaveSignatureInjectionRuleCollection")))
			{
				try
				{
					if(this.IsConnected == true)
					{
						using(DataChangeManager manager = this.GetTableManager("Signature_Injection_Rules", false))
						{
							result = collection.Save(manager, forceSaveToDatabase);
						}
					}
					else
					{
						block.WriteLine("ERROR: No database connection");
					}
				}
				catch(Exception ex)
				{
					block.HandleFrameworkException(ex);
				}
				finally
				{
					block.SetReturnValue(result);
				}
			}

			return result;
		}

		/// <summary>
		/// An Id of 0 is treated as a rule that was never stored. When connected, it returns
		/// Success without running a delete. When disconnected, the result stays Error and an error
		/// line is logged, whatever the Id.
		/// </summary>
		public DeleteObjectResult DeleteSignatureInjectionRule(SignatureInjectionRule rule)
		{
			Evtalor.Common.Guard.NotNull("rule", rule);

			DeleteObjectResult result = DeleteObjectResult.Error;

			using(AuditedBlock block = new AuditedBlock(new StoreOperation("DeleteSignatureInjectionRule")))
			{
				try
				{
					if(this.IsConnected == true && rule.Id != 0)
					{
						string query = null;
						if(this.mDatabaseType == DatabaseType.Access)
						{
							query = "DELETE * FROM Signature_Injection_Rules WHERE ID = @p1";
						}
						else
						{
							query = "DELETE FROM Signature_Injection_Rules WHERE ID = @p1";
						}

						result = this.GetDeleteObjectResult(this.mConnection.ExecuteQuery(this.mCurrentTransaction, query, rule.Id));
					}
					else if(this.IsConnected == false)
					{
						block.WriteLine("ERROR: No database connection");
					}
					else
					{
						result = DeleteObjectResult.Success;
					}
				}
				catch(Exception ex)
				{
					block.HandleFrameworkException(ex);
				}
				finally
				{
					block.SetReturnValue(result);
				}
			}

			return result;
		}

		/// <summary>
		/// Builds a fresh collection, adds the standard rules and ensures a default rule, then
		/// saves it through the public overload. There is no IsConnected check here; the save
		/// handles disconnection, and its audited block records whether it succeeded.
		/// </summary>
		public void CreateDefaultRules()
		{
			SignatureInjectionRuleCollection collection = new SignatureInjectionRuleCollection();

			collection.AddStandardRules(true, true, this);
			collection.EnsureDefaultRule(false);

			this.SaveSignatureInjectionRuleCollection(collection);
		}

		#endregion

		#region Templates

		/// <summary>
		/// Loads templates from the database.
		/// </summary>
		/// <param name="retrieveDefinitionsOnDemand">Whether to defer the code and HTML from being retrieved from the database until first 
		/// requested.</param>
		/// <param name="type">Optional parameter to limit the templates loaded to those of the specified type.</param>
		/// <param name="excludeType">Optional parameter to exlude templates of the specified type from the results.</param>
		public TemplateCollection LoadTemplates(bool retrieveDefinitionsOnDemand = false, TemplateType? type = null, TemplateType? excludeType = null)
		{
			// The query is built in three parts: the field list, an optional type filter, then
			// ORDER BY Name. If both type and excludeType are given, only type is applied.
			// Example: type set and retrieveDefinitionsOnDemand false gives "SELECT * FROM
			// Templates WHERE Type = @p1 ORDER BY Name", with the enum passed as its integer.
			// parameters stays null when neither filter is given.
			TemplateCollection result = null;

			using(AuditedBlock block = new AuditedBlock(new StoreOperation("LoadTemplates")))
			{
				try
				{
					if(this.IsConnected == true)
					{
						string fields = "*";
						if(retrieveDefinitionsOnDemand == true)
						{
							// Deferring uses the constant field list, which leaves out the
							// definition columns.
							fields = Store.TEMPLATE_FIELD_LIST_EXCLUDING_DEFINITIONS;
						}

						string query = "SELECT " + fields + " FROM Templates";

						object[] parameters = null;

						if(type != null)
						{
							query += " WHERE Type = @p1";
							parameters = new object[] { Convert.ToInt32(type) };
						}
						else if(excludeType != null)
						{
							query += " WHERE Type <> @p1";
							parameters = new object[] { Convert.ToInt32(excludeType) };
						}
						query += " ORDER BY Name";

						using(IDataReader reader = this.mConnection.OpenQueryRead(this.mCurrentTransaction, query, parameters))
						{
							if(reader != null)
							{
								// The collection receives the store and the deferral flag. The
								// store offers LoadTemplateDefinition, which fetches Template_HTML
								// and Template_Text by ID.
								result = new TemplateCollection(reader, this, retrieveDefinitionsOnDemand);
							}
							else
							{
								block.WriteLine("ERROR: Failed to open data reader");
							}
						}
					}
					else
					{
						block.WriteLine("ERROR: No database connection");
					}
				}
				catch(Exception ex)
				{
					block.HandleFrameworkException(ex);
				}
				finally
				{
					if(result != null)
					{
						block.SetMethodResult("Loaded {0} record(s)", result.Count);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Loads a single Template object from the database.
		/// </summary>
		/// <param name="id">The templates ID.</param>
		public Template LoadTemplate(Int32 id)
		{
            // We'll give back an Argument Null exception if we get bad Id parameter.
            if (id <= 0)
            {
                throw new ArgumentNullException("id");
            }

            // Only the first row is read. An unknown ID leaves the result null and logs a WARNING
            // line, and the finally block then records the failed ID.
            Template result = null;

            using (AuditedBlock block = new AuditedBlock(new StoreOperation("LoadTemplate")))
			{
				try
				{
					if(this.IsConnected == true)
					{
						string query = "SELECT * FROM Templates WHERE ID = @p1";

						using(IDataReader reader = this.mConnection.OpenQueryRead(this.mCurrentTransaction, query, id))
						{
							if(reader != null)
							{
								if(reader.Read() == true)
								{
									result = reader.LoadTemplate(this, false);
								}
								else
								{
									block.WriteLine("WARNING: No data returned by data reader");
								}
							}
							else
							{
								block.WriteLine("ERROR: Failed to open data reader");
							}
						}
					}
					else
					{
						block.WriteLine("ERROR: No database connection");
					}
				}
				catch(Exception ex)
				{
					block.HandleFrameworkException(ex);
				}
				finally
				{
					if(result != null)
					{
						block.SetMethodResult("Loaded template '{0}' ({1})", result.Name, result.Id);
					}
					else
                    {
                        block.SetMethodResult("Failed to load template {0}", id);
                    }
                }
            }

			return result;
		}

		/// <summary>
		/// IDs of 0 or less throw before any audited block is opened. Both out values are set to
		/// null first, so they are assigned on every return path, including failure. The result is
		/// true only when a row was read; null is passed as the fallback value for each column.
		/// </summary>
		internal bool LoadTemplateDefinition(int id, out string html, out string text)
		{
			if(id <= 0)
			{
				throw new ArgumentNullException("id");
			}

			bool result = false;
			html = null;
			text = null;

			using(AuditedBlock block = new AuditedBlock(new StoreOperation("LoadTemplateDefinition")))
			{
				try
				{
					if(this.IsConnected == true)
					{
						string query = "SELECT Template_HTML, Template_Text FROM Templates WHERE ID = @p1";

						using(IDataReader reader = this.mConnection.OpenQueryRead(this.mCurrentTransaction, query, id))
						{
							if(reader != null)
							{
								if(reader.Read() ==  true)
								{
									html = reader.GetFieldValue<string>("Template_HTML", null, false);
									text = reader.GetFieldValue<string>("Template_Text", null, false);

									result = true;
								}
								else
								{
									block.WriteLine("ERROR: No data returned by data reader");
								}
							}
							else
							{
								block.WriteLine("ERROR: Failed to open data reader");
							}
						}
					}
					else
					{
						block.WriteLine("ERROR: No database connection");
					}
				}
				catch(Exception ex)
				{
					block.HandleFrameworkException(ex);
				}
				finally
				{
					block.SetReturnValue(result);
				}
			}

			return result;
		}

		public Int32 GetTemplatesRecordCount()
		{
			// -1 means the count was not obtained, either because the database was disconnected or
			// because an exception was handled. This keeps it distinct from 0, which is a real,
			// empty Templates table.
			Int32 recordCount = -1;

			using(AuditedBlock block = new AuditedBlock(new StoreOperation("GetTemplatesRecordCount")))
			{
				try
				{
					if(this.IsConnected == true)
					{
						string query = "SELECT COUNT(*) FROM Templates";
						recordCount = this.mConnection.ExecuteQueryScalar<Int32>(this.mCurrentTransaction, query);
					}
					else
					{
						block.WriteLine("ERROR: No database connection");
					}
				}
				catch(Exception ex)
				{
					block.HandleFrameworkException(ex);
				}
				finally
				{
					block.SetReturnValue(recordCount);
				}
			}

			return recordCount;
		}

		#endregion
	}
}
