/*
 * Opens an import database and loads the chosen kinds of signature data from it into public
 * collections for an import to consume. Build opens the connection, Initialise probes which
 * optional tables exist and starts a transaction, Validate checks the store's version and upgrades
 * it inside that transaction when needed, and LoadImportData then fills the collections, skipping
 * sets whose table is absent. PrepareSettingsForImport, UpdateSendOnBehalOfSettings and
 * ResetEWSEnvironment then adjust the loaded settings in memory. Disposing rolls back a
 * transaction this manager started and disposes the store.
 */
using System;
using System.Collections.Generic;
using Evtalor.Common;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Models;
using Evtalor.EmailSignatureManager.Shared.Permissions;
using Evtalor.ExchangeWebServices;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.Enumerations;

namespace Evtalor.EmailSignatureManager.Shared.ImportExport
{
	internal class ImportStoreManager : IDisposableWithState
	{
		private readonly Store _store;
		private readonly ImportStoreSettings _settings;
		/// <summary>
		/// Its LastExcepton is read after store calls, so an exception the handler recorded without
		/// it being thrown still turns into a failed result.
		/// </summary>
		private readonly GenericExceptionHandler _handler;
		private bool _isDiposed;
		/// <summary>
		/// Only NewTransactionStarted makes Dispose roll back; Dispose puts this back to NotStarted
		/// afterwards.
		/// </summary>
		private BeginTransactionResult _transactionResult = BeginTransactionResult.NotStarted;

		/// <summary>
		/// Private, so instances come only from Build, which hands over a store whose connection
		/// has already opened.
		/// </summary>
		private ImportStoreManager(Store store, ImportStoreSettings settings, GenericExceptionHandler handler)
		{
			Guard.NotNull(nameof(store), store);
			Guard.NotNull(nameof(settings), settings);
			Guard.NotNull(nameof(handler), handler);

			_store = store;
			_settings = settings;
			_handler = handler;
		}

		/// <summary>
		/// Probes each optional table once so LoadImportData can skip sets the store lacks, then
		/// starts the transaction; returns this so Build can chain it onto the constructor.
		/// </summary>
		private ImportStoreManager Initialise(ImportExportOperation parentOperation)
		{
			using (var operation = new ImportExportOperation(nameof(ImportStoreManager), nameof(Initialise), parentOperation))
			{
				SignatureInjectionRulesTableAvailable = _store.IsTableDefined("Signature_Injection_Rules", operation).ToBoolean();
				TransportAgentRulesTableAvailable = _store.IsTableDefined("Transport_Agent_Rules", operation).ToBoolean();
				DeploymentExclusionsTableAvailable = _store.IsTableDefined("Deployment_Exclusions", operation).ToBoolean();
				PermissionRolesTableAvailable = _store.IsTableDefined("Permission_Roles", operation).ToBoolean();
				UserPermissionsTableAvailable = _store.IsTableDefined("User_Permissions", operation).ToBoolean();
				GroupPermissionsTableAvailable = _store.IsTableDefined("Group_Permissions", operation).ToBoolean();
				RuleBasedGroupsTableAvailable = _store.IsTableDefined("Rule_Based_Groups", operation).ToBoolean();
				// Started here, before Validate can run, so any upgrade Validate makes happens
				// inside this transaction and is undone when Dispose rolls it back.
				_transactionResult = _store.BeginTransaction(operation);
			}

			return this;
		}

		/// <summary>
		/// Returns null when the store can be imported as it is or after a successful upgrade; a
		/// non-null result always carries LoadImportDataFailed: the settings did not load, the
		/// upgrade failed, or the store is at a newer version.
		/// </summary>
		internal ImportStoreResult Validate(ImportExportOperation parentOperation)
		{
			ImportStoreResult result = null;

			using (var operation = new ImportExportOperation(nameof(ImportStoreManager), nameof(Validate), parentOperation))
			{
				var settings = _store.LoadApplicationSettings();
				if (settings == null)
				{
					operation.Error("Failed to load application settings from the import store");
					result = new ImportStoreResult(ImportStoreResultCode.LoadImportDataFailed, _settings, _handler.LastExcepton);
				}
				else
					if (settings.IsUpgradeRequired)
				{
					operation.RawData("The import store is being upgraded (changes will be rolled-back)...");
					// Since the upgrade is not committed, its changes last only as long as the
					// transaction Initialise started.
					if (_store.Upgrade(settings, true))   // wont commit
						operation.RawData("The import store was successfully upgraded");
					else
					{
						operation.Error("One or more problems occurred upgrading the import store");
						result = new ImportStoreResult(ImportStoreResultCode.LoadImportDataFailed, _settings, _handler.LastExcepton);
					}
				}
				else
					if (settings.IsNewerVersion)
				{
					operation.Error("The import store is at a newer version; import is not possible");
					// No exception is attached, because this is a version refusal rather than an
					// error raised by the store.
					result = new ImportStoreResult(ImportStoreResultCode.LoadImportDataFailed, _settings);
				}
			}

			return result;
		}

		/// <summary>
		/// Returns null when every requested set loaded; a null from a required load throws
		/// ImportException, which the catch below turns into LoadImportDataFailed carrying that
		/// exception, leaving the sets loaded before it filled.
		/// </summary>
		internal ImportStoreResult LoadImportData(ImportExportOperation parentOperation)
		{
			ImportStoreResult result = null;

			using (var operation = new ImportExportOperation(nameof(ImportStoreManager), nameof(LoadImportData), parentOperation))
			{
				// Clearing first keeps a second call from mixing in sets from an earlier one, and
				// leaves types not requested null.
				ResetAllImportData();

				try
				{
					// Settings load whatever Types holds, because the settings methods below use
					// them.
					Settings = _store.LoadSettings()
						?? throw new ImportException("Failed to load the Settings from the import store");

					if (_settings.Types.HasFlag(ImportDataTypes.Templates))
						Templates = _store.LoadTemplates()
							?? throw new ImportException("Failed to load the Templates from the import store");

					if (_settings.Types.HasFlag(ImportDataTypes.DataSources))
						DataSources = _store.LoadDataSources()
							?? throw new ImportException("Failed to load the Data Sources from the import store");

					if (_settings.Types.HasFlag(ImportDataTypes.DeploymentConfiguration))
					{
						// Rule-based groups load before groups because LoadUserGroups takes them;
						// without their table it receives null.
						if (RuleBasedGroupsTableAvailable)
							RuleBasedGroups = _store.LoadRuleBasedGroups()
								?? throw new ImportException("Failed to load the Rule-Based Groups from the import store");

						Groups = _store.LoadUserGroups(RuleBasedGroups)
							?? throw new ImportException("Failed to load the Groups from the import store");

						Users = _store.LoadUsers()
							?? throw new ImportException("Failed to load the Users from the import store");

						if (DeploymentExclusionsTableAvailable)
							Exclusions = _store.LoadExclusions()
								?? throw new ImportException("Failed to load the Exclusions from the import store");
					}

					if (_settings.Types.HasFlag(ImportDataTypes.StatusInformation))
					{
						// When the store uses status files, a null result gets a message pointing
						// at where the status-file folder must be instead of the generic one.
						Deployments = _store.LoadDeployments(true);
						if (Deployments == null)
						{
							if (_store.UseStatusFiles)
								throw new ImportException("The import store is using status files; please ensure the folder containing the status files is located in the same folder as the database");
							throw new ImportException("Failed to load the Deployments from the import store");
						}
					}

					if (_settings.Types.HasFlag(ImportDataTypes.InjectionRules))
					{
						// The current injection-rules table is preferred and the transport-agent
						// table is read through the legacy form as a fallback; with neither table
						// InjectionRules stays null without an error.
						if (SignatureInjectionRulesTableAvailable)
							InjectionRules = _store.LoadSignatureInjectionRules()
								?? throw new ImportException("Failed to load the Injection Rules from the import store");
						else
							if (TransportAgentRulesTableAvailable)
							InjectionRules = _store.LoadSignatureInjectionRules(true)
								?? throw new ImportException("Failed to load the legacy Injection Rules from the import store");
					}

					if (_settings.Types.HasFlag(ImportDataTypes.Permissions))
					{
						// Roles need both the table and the static Store.SupportPermissionRoles
						// switch; either one false leaves PermissionsRoles null.
						if (PermissionRolesTableAvailable && Store.SupportPermissionRoles)
							PermissionsRoles = _store.LoadPermissionRoles()
								?? throw new ImportException("Failed to load the Permission Roles from the import store");

						if (UserPermissionsTableAvailable)
							UserPermissions = _store.LoadUserPermissions()
								?? throw new ImportException("Failed to load the User Permissions from the import store");

						if (GroupPermissionsTableAvailable)
							GroupPermissions = _store.LoadGroupPermissions()
								?? throw new ImportException("Failed to load the Group Permissions from the import store");
					}

					// A load can return data while the handler has recorded an exception; that
					// still fails the whole load.
					if (_handler.LastExcepton != null)
						result = new ImportStoreResult(ImportStoreResultCode.LoadImportDataFailed, _settings, _handler.LastExcepton);
				}
				catch (Exception exception)
				{
					// The exception goes to the operation and into the result, so the caller gets
					// it back rather than having it thrown.
					operation.HandleException(exception, "An unexpected exception occurred loading the import data");
					result = new ImportStoreResult(ImportStoreResultCode.LoadImportDataFailed, _settings, exception);
				}
			}

			return result;
		}

		private void ResetAllImportData()
		{
			Settings = null;
			DataSources = null;
			Templates = null;
			Users = null;
			RuleBasedGroups = null;
			Groups = null;
			Exclusions = null;
			Deployments = null;
			InjectionRules = null;
			PermissionsRoles = null;
			UserPermissions = null;
			GroupPermissions = null;
		}

		/// <summary>
		/// Call after a successful LoadImportData: on the non-SQL Server path Settings is
		/// dereferenced without a null check.
		/// </summary>
		internal void PrepareSettingsForImport(bool targetIsSqlServer)
		{
			ApplicationSettings.RemoveAllObsoleteSettings(Settings);
			if (targetIsSqlServer == false)
			{
				var setting = Settings.GetById("DirectDatabaseMode");
				// A missing DirectDatabaseMode setting is left absent rather than added with "0".
				if (setting != null)
					setting.Value = "0";
			}
		}

		/// <summary>
		/// Points the imported send-on-behalf settings at the imported templates' new IDs (as the users and groups
		/// are): the common signatures and each sender's signatures; IDs that were not imported are dropped.
		/// </summary>
		internal void UpdateSendOnBehalOfSettings()
		{
			// Returns without change when there are no loaded Settings, no stored configuration or
			// no imported Templates to map onto.
			var setting = Settings?.GetById("SendOnBehalfConfiguration");
			if (setting == null || string.IsNullOrWhiteSpace(setting.Value) || Templates == null)
				return;

			var collection = SendOnBehalfSettingsCollection.Deserialise(setting.Value);
			foreach (SendOnBehalfSettings item in collection)
			{
				item.CommonSignatures = DeploymentData.UpdateTemplateLists(item.CommonSignatures, Templates);
				foreach (SendOnBehalfOf sender in item.SendOnBehalfOfUsersAndGroups)
					sender.Signatures = DeploymentData.UpdateTemplateLists(sender.Signatures, Templates);
			}

			// Written back into the same setting object, so the change reaches Settings without
			// being added again.
			setting.Value = collection.Serialise(false, true);
		}

		/// <summary>
		/// Drops the imported EWSEnvironment and stores a fresh one marked NoMailboxAccess;
		/// removing first leaves only the new entry, and Settings must already be loaded.
		/// </summary>
		internal void ResetEWSEnvironment()
		{
			Settings.Remove("EWSEnvironment");

			var data = new EWSEnvironment { NoMailboxAccess = true }.Serialise(true);
			Settings.Add("EWSEnvironment", data);
		}

		/// <summary>
		/// Returns null, after disposing the store, when the connection does not open; otherwise
		/// the caller owns the manager and must dispose it to roll back and close the store.
		/// </summary>
		internal static ImportStoreManager Build(ImportStoreSettings settings, GenericExceptionHandler handler, ImportExportOperation parentOperation)
		{
			var store = new Store(settings.Database);

			if (store.OpenConnection(parentOperation) == OpenConnectionResultFlag.Success)
				return new ImportStoreManager(store, settings, handler).Initialise(parentOperation);

			store.DisposeWithoutException();
			return null;
		}

		/// <summary>
		/// These collections are filled by LoadImportData; each stays null when its type was not
		/// requested or its optional table is absent.
		/// </summary>
		public SettingCollection Settings { get; private set; }

		public DataSourceCollection DataSources { get; private set; }

		public TemplateCollection Templates { get; private set; }

		public UserCollection Users { get; private set; }

		public UserGroupCollection Groups { get; private set; }

		public DeploymentExclusionCollection Exclusions { get; private set; }

		public DeploymentStatusCollection Deployments { get; private set; }

		public SignatureInjectionRuleCollection InjectionRules { get; private set; }

		public PermissionsRoleCollection PermissionsRoles { get; private set; }

		public UserPermissionCollection UserPermissions { get; private set; }

		public GroupPermissionCollection GroupPermissions { get; private set; }

		public RuleBasedGroupCollection RuleBasedGroups { get; private set; }

		/// <summary>
		/// The table flags are set once by Initialise and read by LoadImportData to skip loads from
		/// absent tables.
		/// </summary>
		private bool SignatureInjectionRulesTableAvailable { get; set; }

		private bool TransportAgentRulesTableAvailable { get; set; }

		private bool DeploymentExclusionsTableAvailable { get; set; }

		private bool PermissionRolesTableAvailable { get; set; }

		private bool UserPermissionsTableAvailable { get; set; }

		private bool GroupPermissionsTableAvailable { get; set; }

		private bool RuleBasedGroupsTableAvailable { get; set; }

		#region Implementation of IDisposableWithState

		bool IDisposableWithState.IsDisposed => this._isDiposed;

		/// <summary>
		/// Rolls back only a transaction Initialise started, then disposes the store; a new log
		/// operation is built here because no parent operation is passed in.
		/// </summary>
		void IDisposable.Dispose()
		{
			if (this._transactionResult == BeginTransactionResult.NewTransactionStarted)
			{
				using (var operation = ApplicationLog.OperationFactory.Build<SharedOperation>(nameof(ImportStoreManager), nameof(IDisposable.Dispose)))
				{
					this._store.RollbackTransaction(operation);
					this._transactionResult = BeginTransactionResult.NotStarted;
				}
			}

			this._store.DisposeWithoutException();
			this._isDiposed = true;
		}

		#endregion
	}
}
