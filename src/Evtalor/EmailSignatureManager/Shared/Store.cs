/*
 * Serves client requests and manages data sources and per-user deployment statuses over one
 * database connection built from DatabaseSettings. OpenConnection first closes any existing
 * connection, then opens a new one and records its database type and options. For Access databases
 * it also decides whether deployment statuses come from status files instead of the Statuses
 * table. ReopenConnection replays the stored options, so OpenConnection must have run first. The
 * load, save and delete methods check IsConnected and run through mConnection inside
 * mCurrentTransaction, logging through an AuditedBlock. Disposal closes the connection once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Evtalor.Common;
using Evtalor.DataAccessShared;
using Evtalor.DataAccessShared.Enumerations;
using Evtalor.RuntimeSupport;
using Evtalor.Common.Singleton;
using Evtalor.RuntimeSupport.ActiveDirectory;
using Evtalor.EmailSignatureManager.Shared.ClientServer;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Models;
using Evtalor.EmailSignatureManager.Shared.Operations;
using static Evtalor.EmailSignatureManager.Shared.Models.UserDeployment;


namespace Evtalor.EmailSignatureManager.Shared
{
	/*
		Common column names:
			ID
			Description
			Comments
			Created_By
			Created_Time
			Modified_By
			Modified_Time
			Data

			MaintainedBySystem	(In the Templates table only)
			DefinedBy			(In the TemplateFields table only)
	*/

	public partial class Store : IDisposableWithState, IDisposable
	{
		/// <summary>
		/// Returns a JSON string, or an empty string when the source is neither the Outlook client
		/// nor the transport agent, when the email address is blank, or when the mobile-device
		/// lookup returns null. The Outlook path gets its JSON directly from GetMailboxSettings.
		/// The transport-agent path wraps the lookup result in a GetSignaturesResponse and
		/// serialises it.
		/// </summary>
		public string HandleGetSignatureRequest(GetSignaturesRequest request)
		{
			string json = String.Empty;

			if ((request.Source == RequestSource.DeploymentAgent) && (string.IsNullOrWhiteSpace(request.EmailAddress) == false))
			{
				json = GetMailboxSettings(request.EmailAddress, request.UserPrincipalName, request.EmailAddressTakesPrecedence, true);
			}
			else if ((request.Source == RequestSource.TransportAgent) && (string.IsNullOrWhiteSpace(request.EmailAddress) == false))
			{
				LookupMobileDeviceSignatureResult result = GetMobileDeviceSignature(request.EmailAddress);
				if (result != null)
				{
					GetSignaturesResponse response = new GetSignaturesResponse(result);
					json = response.Serialise();
				}
			}

			return json;
		}
		
		
		/// <summary>
		/// Merges a submitted log into the user's stored deployment status and returns the
		/// serialised response. It returns an empty string when DeploymentInformation is null.
		/// Loading through the DeploymentInformation overload raises DeploymentStatusLoaded when a
		/// record is found.
		/// </summary>
		public string HandleSubmitDeploymentLogRequest(SubmitDeploymentLogRequest request)
		{
			string json = String.Empty;

			if (request.DeploymentInformation != null)
			{
				SubmitDeploymentLogResponse response = new SubmitDeploymentLogResponse(request);

				DeploymentStatus deployment = LoadDeployment(request.DeploymentInformation);
				if (deployment == null)
				{
					// No record for the user - must have been deleted - so create a new record
					deployment = new DeploymentStatus(request.DeploymentInformation);
				}

				// Converts the request into the details to merge; their Source decides which half
				// of the status record they overwrite.
				DeploymentStatusDetails details = request.ToDeploymentDetails();

				// Only Agent and Injection details are persisted. Any other source skips
				// SaveDeployment and leaves response.Result as the response constructor set it,
				// but the response is still serialised.
				bool saveDeployment = true;

				switch (details.Source)
				{
				case DeploymentStatusDetailsSource.Agent:
					details.CopyTo(deployment.AgentResult);
					break;

				case DeploymentStatusDetailsSource.Injection:
					details.CopyTo(deployment.InjectionResult);
					break;

				default:
					saveDeployment = false;
					break;
				}


				if (saveDeployment)
				{
					response.Result = this.SaveDeployment(deployment);
				}

				json = response.Serialise(request);
			}

			
			return json;
		}


		/// <summary>
		/// Builds a response that always carries the running executable version and adds only the
		/// sections whose Return flags are set. Database settings are included only when mSettings
		/// is not null.
		/// </summary>
		public string HandleGetConfigurationRequest(GetConfigurationRequest request)
		{
			GetConfigurationResponse response = new GetConfigurationResponse(request) { ServiceVersion = ApplicationDetails.ExecutableVersion };

			if (request.ReturnDatabaseSettings && (mSettings != null))
			{
				// Clone the settings
				string json = mSettings.Serialise();
				// Deserialising the JSON gives a separate object, so changes made through the
				// response's copy do not reach mSettings.
				response.DatabaseSettings = DatabaseSettings.Deserialise(json);
			}

			if (request.ReturnApplicationSettings)
			{
				response.SignSettings = LoadApplicationSettings();
			}

			if (request.ReturnSignatureInjectionSettings)
			{
				// Injection rules are loaded only when VerifyAllTablesPresent reports True. Any
				// other tri-state value leaves SignatureInjectionRules unset, but
				// AllTablesAvailable still reports the check.
				response.AllTablesAvailable = this.VerifyAllTablesPresent();
				if (response.AllTablesAvailable == Evtalor.RuntimeSupport.Enumerations.TripleState.True)
				{
					response.SignatureInjectionRules = this.LoadSignatureInjectionRules();
				}
			}

			return response.Serialise(true);
		}


		// Private variables
		private const string TEMPLATE_FIELD_LIST_EXCLUDING_DEFINITIONS = "ID, Name, Type, Data_Source, Description, Comments, Settings, Data, Created_Time, Created_By, Modified_Time, Modified_By";
		/// <summary>
		/// Set once in the constructor and never null, because the constructor's Guard rejects
		/// null. DisplayName and CloseConnection read it without checks.
		/// </summary>
		private readonly DatabaseSettings mSettings;
		/// <summary>
		/// Options from the last OpenConnection call, which ReopenConnection reuses; nothing in
		/// this code assigns it before the first open.
		/// </summary>
		private OpenConnectionOptions mOptions;
		/// <summary>
		/// Null whenever no connection is held; CloseConnection sets it back to null after
		/// disposing it.
		/// </summary>
		private IDbConnection mConnection;
		/// <summary>
		/// Reset to Unknown on close; read by IsSQLServer, IsAccess, DeleteDataSource and
		/// CloseConnection.
		/// </summary>
		private DatabaseType mDatabaseType;
		/// <summary>
		/// True only after an Access connection opened successfully and UsingStatusFiles returned
		/// true; it then switches LoadDeployment(ADUser) to the status-file path.
		/// </summary>
		private bool mUseStatusFiles;
		/// <summary>
		/// Set once by Dispose and never cleared; IsConnected returns false once it is set.
		/// </summary>
		private bool _isDiposed;

		private const string CLASS_NAME = "Evtalor.EmailSignatureManager.Shared.Store";

		/// <summary>
		/// Passed to every query and change manager in this file so they run within the current
		/// transaction when one is held.
		/// </summary>
		private IDbTransaction mCurrentTransaction;


		// Public methods
		public Store(DatabaseSettings settings)
		{
			// Rejecting null here lets every other member read mSettings without checking it.
			Guard.NotNull("settings", settings);
			
			this.mSettings = settings;
		}


		/// <summary>
		/// Dispose(false) skips CloseConnection, so a finalized store only marks itself disposed.
		/// </summary>
		~Store()
		{
			// Ref. Microsoft Press Visual C# 2012 Step by Step, p584
			this.Dispose(false);
		}


		public OpenConnectionResultFlag OpenConnection(OperationBase parentOperation)
		{
			return this.OpenConnection(OpenConnectionOptions.Default, parentOperation);
		}


		/// <summary>
		/// Returns Success only when the connection opened; every exception is logged and turned
		/// into Failure rather than thrown.
		/// </summary>
		public OpenConnectionResultFlag OpenConnection(OpenConnectionOptions options, OperationBase parentOperation)
		{
			Guard.NotNull("options", options);

			OpenConnectionResultFlag result = OpenConnectionResultFlag.Failure;

			using (SharedOperation operation = new SharedOperation("Store", "OpenConnection", parentOperation))
			{
				try
				{
					// Closing first means a second OpenConnection replaces the held connection
					// instead of leaving the earlier one open.
					this.CloseConnection(operation);
				
					operation.Debug("Opening connection '" + this.DisplayName + "'...");

					OpenConnectionResult openResult = Database.OpenConnection(this.mSettings, options, (OperationBase) operation);
					result = openResult.Flag;
					this.mConnection = openResult.Connection;
					this.mDatabaseType = this.mConnection?.DetermineDatabaseType() ?? DatabaseType.Unknown;
					// Stored so that ReopenConnection can reopen with the same options.
					this.mOptions = options;

					// Status files are considered only after a successful Access open. Every other
					// outcome resets the flag, so a value from an earlier Access connection does
					// not linger.
					if ((result == OpenConnectionResultFlag.Success) && (this.mDatabaseType == DatabaseType.Access))
					{
						this.mUseStatusFiles = this.UsingStatusFiles();
						if (this.mUseStatusFiles)
						{
							operation.Information(@"NOTE: Status files are being used; store folder = '" + this.StatusFilesDirectory + "'");
						}
					}
					else
					{
						this.mUseStatusFiles = false;
					}
				}
				catch (Exception ex)
				{
					operation.HandleException(ex, "An unexpected exception occurred opening the connection");
					// Forces Failure even if the flag was already read from openResult before the
					// exception, so the finally block logs the failure.
					result = OpenConnectionResultFlag.Failure;
				}
				finally
				{
					if (result == OpenConnectionResultFlag.Success)
					{
						operation.Debug("Connection '" + this.DisplayName + "' opened");
					}
					else
					{
						operation.Debug("Failed to open connection '" + this.DisplayName + "': " + result.ToEnglishName());
					}
				}
			}

			return result;
		}


		/// <summary>
		/// Throws when the store is disposed. Any result other than Success becomes an
		/// ApplicationException, which is logged and rethrown, so callers see the failure as an
		/// exception rather than a flag.
		/// </summary>
		public void ReopenConnection(OperationBase parentOperation)
		{
			Guard.NotDisposed(this, CLASS_NAME);

			using (SharedOperation operation = new SharedOperation("Store", "OpenConnection", parentOperation))
			{
				try
				{
					operation.Debug("Re-opening connection to '" + this.DisplayName + "'...");

					OpenConnectionResultFlag result = this.OpenConnection(this.mOptions, operation);
					if (result != OpenConnectionResultFlag.Success)
					{
						throw new ApplicationException("Failed to re-open connection '" + this.DisplayName + "': " + result.ToEnglishName());
					}
				}
				catch (Exception ex)
				{
					operation.HandleException(ex, "An unexpected exception occurred re-opening the connection", HandleExceptionBehaviour.LogExceptionAndRethrowException);
				}
			}
		}


		/// <summary>
		/// Does nothing when no connection is held. Close and Dispose each log and swallow their
		/// own exceptions, so the fields are always cleared and the pool and GC steps still run.
		/// </summary>
		private void CloseConnection(SharedOperation parentOperation)
		{
			if (this.mConnection != null)
			{
				using (SharedOperation operation = new SharedOperation("Store", "CloseConnection", parentOperation))
				{
					// Computed before mDatabaseType is reset to Unknown further down; evaluated
					// after the reset it would always be false.
					bool releasePool = ((this.mDatabaseType == DatabaseType.Access) && (this.mSettings.ReleaseConnectionPoolOnDisconnect == true));

					operation.Debug(String.Format("Closing connection '{0}'; current state = {1}...", this.DisplayName, this.mConnection.State));

					try
					{
						this.mConnection.Close();
					}
					catch (Exception exClose)
					{
						operation.HandleException(exClose, "An unexpected exception occurred closing the underlying connection", HandleExceptionBehaviour.LogExceptionAndSwallowException);
					}
					finally
					{
						// Warns if Close returned or threw without leaving the connection in the
						// Closed state.
						if (this.mConnection.State != ConnectionState.Closed)
						{
							operation.Warning(String.Format("Closing the connection did not complete as expected: {0}", this.mConnection.State));
						}
					}

					try
					{
						this.mConnection.Dispose();
					}
					catch (Exception exDispose)
					{
						operation.HandleException(exDispose, "An unexpected exception occurred disposing the underlying connection", HandleExceptionBehaviour.LogExceptionAndSwallowException);
					}

					operation.RawData("Connection has been closed and diposed...");

					this.mDatabaseType = DatabaseType.Unknown;
					this.mConnection = null;

					if (releasePool)
					{
						operation.RawData("Releasing connection pool...");
						try
						{
							// Releases the OLE DB pool only for Access connections whose settings
							// ask for it.
							System.Data.OleDb.OleDbConnection.ReleaseObjectPool();
						}
						catch (Exception exReleasePool)
						{
							operation.HandleException(exReleasePool, "An unexpected exception occurred releasing the connecton pool", HandleExceptionBehaviour.LogExceptionAndSwallowException);
						}
					}

					// A null GarbageCollectOnDisconnect counts as true, so collection runs unless
					// the setting is explicitly false.
					if (this.mSettings.GarbageCollectOnDisconnect.GetValueOrDefault( true ) == true)
					{
						operation.RawData("Performing garbage collection...");

						// Reference:	Microsoft KB 813530
						//				When you create an OleDbConnection object and you call its Open method, 
						//				the OleDbConnection object uses the MDAC (Microsoft Data Access Components) 
						//				connection pooling. Connection pooling allows the OleDbConnection object 
						//				to reuse the same connection even though the structures that are returned 
						//				by the OleDbConnection.GetConnection method are different.

						System.GC.Collect();
					}

					operation.Debug("Connection '" + this.DisplayName + "' closed");
				}
			}
		}


		/// <summary>
		/// False whenever the store is not connected, even if a SQL Server type was recorded.
		/// </summary>
		public bool IsSQLServer()
		{
			return (this.IsConnected && (this.mDatabaseType == DatabaseType.SQLServer));
		}


		public bool IsAccess()
		{
			return (this.IsConnected && (this.mDatabaseType == DatabaseType.Access));
		}


		// Private methods
		private string DisplayName
		{
			get
			{
				// Builds a log label from the connection type. File-based types show only the
				// database name, for example "[Access]" plus the name. Server types add the
				// server: server S with database D gives "[SQLServer]S\D".
				return (this.mSettings.Type == ConnectionType.Jet ? "[Access]" + this.mSettings.DatabaseName : 
						this.mSettings.Type == ConnectionType.VistaDB ? "[VistaDB]" + this.mSettings.DatabaseName : 
						this.mSettings.Type.IsSQLServerConnection() ? "[SQLServer]" + this.mSettings.ServerName + @"\" + this.mSettings.DatabaseName : 
						this.mSettings.Type.IsOracleConnection() ? "[Oracle]" + this.mSettings.ServerName + @"\" + this.mSettings.DatabaseName : 
						"Unsupported database type");
			}
		}


		// Public properties
		public bool IsConnected
		{
			// False after disposal, when no connection is held, or when the connection is in any
			// state other than Open, such as Broken or Connecting.
			get
			{
				if (this._isDiposed)
				{
					return false;
				}

				if (this.mConnection == null)
				{
					return false;
				}

				return (this.mConnection.State == ConnectionState.Open);
			}
		}


		public DatabaseSettings Settings
		{
			get
			{
				return this.mSettings;
			}
		}


		public OpenConnectionOptions Options
		{
			get
			{
				return this.mOptions;
			}
		}


		public bool UseStatusFiles
		{
			get
			{
				return this.mUseStatusFiles;
			}
		}

		public string StatusFilesDirectory
		{
			get
			{
				// Stays null unless the settings describe an Access 2003 database.
				string directoryPath = null;

				if (this.mSettings != null && this.mSettings.Type == ConnectionType.Jet)
				{
					directoryPath = System.IO.Path.GetDirectoryName(this.mSettings.DatabaseName);

					// Only the database's own folder must exist. For a database file in folder F
					// the result is F\Status Files, whether or not that subfolder exists yet.
					if (System.IO.Directory.Exists(directoryPath))
					{
						directoryPath = System.IO.Path.Combine(directoryPath, "Status Files");
					}
					else
					{
						directoryPath = null;
					}
				}

				return directoryPath;
			}
		}


		public static bool SupportPermissionRoles
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				// Always false in this class.
				return false;
			}
		}


		// Events
		public delegate void DeploymentConfigurationChangedHandler(object sender, DeploymentConfigurationChangedEventArgs e);
		public event DeploymentConfigurationChangedHandler DeploymentConfigurationChanged;
		
		/// <summary>
		/// Raises the event on the caller's thread and does nothing when there are no subscribers.
		/// </summary>
		internal void OnDeploymentConfigurationChanged(DeploymentConfigurationChangedEventArgs e)
		{
			if (this.DeploymentConfigurationChanged != null)
			{
				this.DeploymentConfigurationChanged(this, e);
			}
		}



		public delegate void DeploymentStatusEventHandler(object sender, DeploymentStatusEventArgs e);
		public event DeploymentStatusEventHandler DeploymentStatusLoaded;

		/// <summary>
		/// Null deployments are ignored, so callers can pass a failed load result straight through.
		/// </summary>
		private void OnDeploymentStatusLoaded(DeploymentStatus deployment)
		{
			if (deployment != null)
			{
				DeploymentStatusEventArgs eventArgs = new DeploymentStatusEventArgs(deployment);
				this.OnDeploymentStatusLoaded(eventArgs);
			}
		}

		private void OnDeploymentStatusLoaded(DeploymentStatusEventArgs e)
		{
			if (this.DeploymentStatusLoaded != null)
			{
				this.DeploymentStatusLoaded(this, e);
			}
		}



		public event DeploymentStatusEventHandler DeploymentStatusSaved;

		/// <summary>
		/// Like the loaded variant, a null deployment raises no event.
		/// </summary>
		private void OnDeploymentStatusSaved(DeploymentStatus deployment)
		{
			if (deployment != null)
			{
				DeploymentStatusEventArgs eventArgs = new DeploymentStatusEventArgs(deployment);
				this.OnDeploymentStatusSaved(eventArgs);
			}
		}

		private void OnDeploymentStatusSaved(DeploymentStatusEventArgs e)
		{
			if (this.DeploymentStatusSaved != null)
			{
				this.DeploymentStatusSaved(this, e);
			}
		}


		#region "IDisposableWithState"
		/// <summary>
		/// Explicit interface member, reachable only through an IDisposableWithState reference.
		/// </summary>
		bool IDisposableWithState.IsDisposed
		{
			get
			{
				return this._isDiposed;
			}
		}
		#endregion

		#region "IDisposable"
		/// <summary>
		/// Explicit implementation, so callers dispose through an IDisposable reference or a using
		/// block.
		/// </summary>
		void System.IDisposable.Dispose()
		{
			// Ref. Microsoft Press Visual C# 2012 Step by Step, p585
			Dispose(true);
			// The finalizer would otherwise run Dispose(false) again after a clean disposal.
			GC.SuppressFinalize(this);
		}
		#endregion


		/// <summary>
		/// Runs its body once. A clean disposal closes the connection and ignores any exception
		/// from it. The finalizer path leaves the connection alone, and both paths then mark the
		/// store disposed.
		/// </summary>
		private void Dispose(bool cleanDisposal)
		{
			if (this._isDiposed == false)
			{
				// If disposing equals true, dispose all managed and unmanaged resources
				using (SharedOperation operation = ApplicationLog.OperationFactory.Build<SharedOperation>("Store", "Dispose"))
				{
					operation.RawData(string.Format("This store is being disposed; cleanDisposal = {0}...", cleanDisposal));

					if (cleanDisposal == true)
					{
						try
						{
							this.CloseConnection(operation);
						}
						catch
						{
						}
					}

					// Note disposing has been done
					this._isDiposed = true;
				}
			}
		}


		public DataSource LoadDataSource(int id)
		{
			// Ids of zero or below are rejected with ArgumentNullException.
			if (id <= 0) throw new ArgumentNullException("id");

			// Returns null when not connected, when the reader could not be opened, or when no row
			// has this Id; the finally block logs which outcome occurred.
			DataSource source = null;

			using (AuditedBlock block = new AuditedBlock(new StoreOperation("LoadDataSource")))
			{
				try
				{
					if (this.IsConnected == true)
					{
						string cmdText = @"SELECT * FROM Data_Sources WHERE ID = @p1";

						using (IDataReader dr = this.mConnection.OpenQueryRead(this.mCurrentTransaction, cmdText, id))
						{
							if (dr != null)
							{
								if (dr.Read() == true)
								{
									// Only the first row is read; ID is used as a unique key.
									source = new DataSource(dr);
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
				catch (Exception ex)
				{
					block.HandleFrameworkException(ex);
				}
				finally
				{
					if (source != null)
					{
						block.SetMethodResult("Loaded data source '{0}' ({1})", source.Name, source.Id);
					}
					else
					{
						block.SetMethodResult("Failed to load data source {0}", id);
					}
				}
			}
			
			return source;
		}


		public DataSourceCollection LoadDataSources(bool includeActiveDirectory = false)
		{
			// Stays null unless a reader was opened, so callers can tell a failed load (null) from
			// an empty table (empty collection).
			DataSourceCollection list = null;

			using (AuditedBlock block = new AuditedBlock(new StoreOperation("LoadDataSources")))
			{
				try
				{
					if (this.IsConnected == true)
					{
						string cmdText = @"SELECT * FROM Data_Sources ORDER BY Name";

						using (IDataReader dr = this.mConnection.OpenQueryRead(this.mCurrentTransaction, cmdText))
						{
							if (dr != null)
							{
								list = new DataSourceCollection();
								if (includeActiveDirectory == true)
								{
									// The Active Directory source is added before the database
									// rows, so it comes first regardless of the name ordering of
									// the query.
									DataSource adSource = DataSource.BuildActiveDirectorySource();
									list.Add(adSource);
								}

								list.Populate(dr);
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
				catch (Exception ex)
				{
					block.HandleFrameworkException(ex);
				}
				finally
				{
					if (list != null)
					{
						block.SetMethodResult("Loaded {0} record(s)", list.Count);
					}
				}
			}
			
			return list;
		}


		public bool SaveDataSource(DataSource source)
		{
			if (source == null) throw new ArgumentNullException("source");

			bool saved = false;

			using (AuditedBlock block = new AuditedBlock(new StoreOperation("SaveDataSource")))
			{
				try
				{
					if (this.IsConnected == true)
					{
						string cmdText = @"SELECT * FROM Data_Sources WHERE ID = @p1";

						// Opens a change manager over the row matching source.Id and lets
						// source.Save write through it. The result is false when not connected.
						using (DataChangeManager dcm = this.mConnection.GetQueryManager(this.mCurrentTransaction, cmdText, source.Id))
						{
							saved = source.Save(dcm, SaveObjectMode.RecordSelected);
						}
					}
					else
					{
						block.WriteLine("ERROR: No database connection");
					}
				}
				catch (Exception ex)
				{
					block.HandleFrameworkException(ex);
				}
				finally
				{
					block.SetReturnValue(saved);
				}
			}
			
			return saved;
		}


		public bool SaveDataSourceCollection(DataSourceCollection collection)
		{
			if (collection == null) throw new ArgumentNullException("collection");

			bool saved = false;

			using (AuditedBlock block = new AuditedBlock(new StoreOperation("SaveDataSourceCollection")))
			{
				try
				{
					if (this.IsConnected == true)
					{
						// Works over the whole Data_Sources table rather than one row, and the
						// collection writes its changes through this manager.
						using (DataChangeManager dcm = GetTableManager("Data_Sources", false))
						{
							saved = collection.Save(dcm, false);
						}
					}
					else
					{
						block.WriteLine("ERROR: No database connection");
					}
				}
				catch (Exception ex)
				{
					block.HandleFrameworkException(ex);
				}
				finally
				{
					block.SetReturnValue(saved);
				}
			}
			
			return saved;
		}


		public DeleteObjectResult DeleteDataSource(DataSource source)
		{
			if (source == null) throw new ArgumentNullException("source");

			DeleteObjectResult result = DeleteObjectResult.Error;

			using (AuditedBlock block = new AuditedBlock(new StoreOperation("DeleteDataSource")))
			{
				try
				{
					// A zero Id is treated as a source never stored. With a connection that case
					// returns Success without running any query, while a missing connection leaves
					// the result at Error.
					if (this.IsConnected == true && source.Id != 0)
					{
						string sqlDelete = null;			
						// Access is given the "DELETE *" form and every other database type the
						// standard form.
						if (this.mDatabaseType == DatabaseType.Access)
						{
							sqlDelete = @"DELETE * FROM Data_Sources WHERE ID = @p1";
						}
						else
						{
							sqlDelete = @"DELETE FROM Data_Sources WHERE ID = @p1";
						}

						result = this.GetDeleteObjectResult( this.mConnection.ExecuteQuery(this.mCurrentTransaction, sqlDelete, source.Id) );
					}
					else if (this.IsConnected == false)
					{
						block.WriteLine("ERROR: No database connection");
					}
					else
					{
						result = DeleteObjectResult.Success;
					}
				}
				catch (Exception ex)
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
		/// Loads every template and returns those linked to this source. The list is never null: it
		/// is empty when nothing matches or the load fails. Templates with DataSourceId of zero or
		/// below are skipped, so they never match even if source.Id is zero.
		/// </summary>
		public List<Template> IsDataSourceInUse(DataSource source)
		{
			List<Template> list = new List<Template>();

			using (AuditedBlock block = new AuditedBlock(new StoreOperation("IsDataSourceInUse")))
			{
				try
				{
					TemplateCollection templates = this.LoadTemplates(true, null, null);
					if (templates != null)
					{
						foreach (Template template in templates)
						{
							if (template.DataSourceId > 0)
							{
								if (template.DataSourceId == source.Id)
								{
									list.Add(template);
								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					block.HandleFrameworkException(ex);
				}
			}

			return list;
		}


		public bool IsDataSourceNameInUse(string name)
		{
			// Zero excludes no record, so every row with the name counts.
			return IsDataSourceNameInUse(name, 0);
		}


		/// <summary>
		/// Returns true when at least one other row has this exact name, and false when not
		/// connected.
		/// </summary>
		public bool IsDataSourceNameInUse(string name, int excludeId)
		{
			if (String.IsNullOrEmpty(name)) throw new ArgumentNullException("name");

			bool saved = false;

			using (AuditedBlock block = new AuditedBlock(new StoreOperation("IsDataSourceNameInUse")))
			{
				try
				{
					if (this.IsConnected == true)
					{
						string sqlText = @"SELECT COUNT(*) FROM Data_Sources WHERE Name = @p1";

						object [] p = null;
						// A positive excludeId leaves that record out of the count. For example,
						// name "X" with excludeId 5 counts only rows named X whose ID is not 5, so
						// a record keeping its own name is not reported as a clash.
						if (excludeId > 0)
						{
							sqlText += @" AND ID <> @p2";
							p = new object[]{name, excludeId};
						}
						else
						{
							p = new object[]{name};
						}

						saved = this.mConnection.ExecuteQueryScalar<int>(this.mCurrentTransaction, sqlText, p) != 0;
						}
					else
					{
						block.WriteLine("ERROR: No database connection");
					}
				}
				catch (Exception ex)
				{
					block.HandleFrameworkException(ex);
				}
				finally
				{
					block.SetReturnValue(saved);
				}
			}
			
			return saved;
		}


		/// <summary>
		/// Builds the key of the user's Statuses record from the user's NETBIOS domain and account
		/// name.
		/// </summary>
		public static string MakeDeploymentId(ADUser user)
		{
			if (user == null) throw new ArgumentNullException("user");

			return MakeDeploymentId(ActiveDirectoryUtilities.GetNETBIOSDomainName(user.DomainName), user.AccountName);
		}


		internal static string MakeDeploymentId(string domainNETBIOSName, string userAccountName)
		{
			if (string.IsNullOrWhiteSpace(domainNETBIOSName)) throw new ArgumentNullException("domainNETBIOSName");
			if (string.IsNullOrWhiteSpace(userAccountName)) throw new ArgumentNullException("userAccountName");


			string d = domainNETBIOSName.ToUpperInvariant();
			string a = userAccountName.ToLowerInvariant();

			return d + @"\" + a;
		}


		/// <summary>
		/// Reads from the newest status file when status files are in use, otherwise from the
		/// Statuses table. DeploymentStatusLoaded is raised once, after SetUser, in both cases.
		/// Returns null when no record or file is found, or when loading failed.
		/// </summary>
		public DeploymentStatus LoadDeployment(ADUser user)
		{
			if (user == null) throw new ArgumentNullException("user");

			DeploymentStatus deployment = null;



			// Attemp to read the deployment record from the 'status files' directory
			if (this.mUseStatusFiles == true)
			{
				using (AuditedBlock block = new AuditedBlock(new StoreOperation("LoadDeployment")))
				{
					DeploymentStatusFileInfo fileInfo = null;

					try
					{
						// Only the most recent file for the user is read; null means the directory
						// holds no file for the user.
						fileInfo = this.GetMostRecentFile(user, false);
						if (fileInfo != null)
						{
							deployment = DeploymentStatus.DeserialiseFromFile(fileInfo.FilePath);
						}
					}
					catch (Exception ex)
					{
						block.HandleFrameworkException(ex);
					}
					finally
					{
						if (deployment != null)
						{
							block.SetMethodResult("Loaded deployment status '{0}' ('{1}') from file '{2}'", deployment.Name, deployment.Id, fileInfo.FilePath);
						}
						else if (fileInfo != null)
						{
							block.SetMethodResult("Failed to load deployment status for user '{0}' ({1}) from file '{2}'", user.DisplayOrCommonName, user.Identifier.ConvertGuidToId(), fileInfo.FilePath);
						}
						else
						{
							block.SetMethodResult("Failed to load deployment status for user '{0}' ({1}) from directory '{2}'", user.DisplayOrCommonName, user.Identifier.ConvertGuidToId(), this.StatusFilesDirectory);
						}
					}
				}
			}
			else
			{
				string id = MakeDeploymentId(user);
				// The event is suppressed here so that it is raised only once, below, after the
				// user hint has been applied.
				deployment = this.LoadDeployment(id, false);
			}

			if (deployment != null)
			{
				// Give the current 'user' settings a 'hint' - i.e. tell the deployment record who we are
				deployment.SetUser(user, true);

				this.OnDeploymentStatusLoaded(deployment);
			}

			return deployment;
		}


		/// <summary>
		/// Looks the record up by the request's StatusId and raises DeploymentStatusLoaded when one
		/// is found.
		/// </summary>
		public DeploymentStatus LoadDeployment(DeploymentInformation info)
		{
			if (info == null) throw new ArgumentNullException("info");

			return this.LoadDeployment(info.StatusId);
		}


		public DeploymentStatus LoadDeployment(string id)
		{
			return this.LoadDeployment(id, true);
		}


		/// <summary>
		/// Always reads the Statuses table, even when status files are in use. Returns null when
		/// not connected, when there is no row for the id, or when loading failed.
		/// </summary>
		private DeploymentStatus LoadDeployment(string id, bool raiseEvent)
		{
			if (string.IsNullOrWhiteSpace(id)) throw new ArgumentNullException("id");


			DeploymentStatus deployment = null;

			using (AuditedBlock block = new AuditedBlock(new StoreOperation("LoadDeployment")))
			{
				try
				{
					if (this.IsConnected == true)
					{
						string cmdText = @"SELECT * FROM Statuses WHERE ID = @p1";

						using (IDataReader dr = this.mConnection.OpenQueryRead(this.mCurrentTransaction, cmdText, id))
						{
							if (dr != null)
							{
								if (dr.Read() == true)
								{
									deployment = new DeploymentStatus(dr, false);
								}
								else
								{
									block.WriteLine("NOTE: There is no current deployment record for the user");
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

					// Raised even when nothing was found; OnDeploymentStatusLoaded ignores a null
					// deployment, so subscribers only see loaded records.
					if (raiseEvent == true)
					{
						this.OnDeploymentStatusLoaded(deployment);
					}
				}
				catch (Exception ex)
				{
					block.HandleFrameworkException(ex);
				}
				finally
				{
					if (deployment != null)
					{
						block.SetMethodResult("Loaded deployment status '{0}' ('{1}')", deployment.Name, deployment.Id);
					}
					else
					{
						block.SetMethodResult("Failed to load deployment status '{0}'", id);
					}
				}
			}

			return deployment;
		}



		internal int GetDeploymentRecordCount()
		{
			return this.GetDeploymentRecordCount(Guid.Empty, null);
		}
	}
}
