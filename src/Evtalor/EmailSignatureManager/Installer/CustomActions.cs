/*
 * Windows Installer custom actions that prepare, upgrade and remove the Email Signature Manager
 * Service (EVTALORESMS) and its Client Access Service (EVTALORESMCAS). Each action takes the
 * installer Session, logs Begin/End lines, turns exceptions into a recorded and displayed error,
 * and returns an ActionResult. The actions share state only through session properties.
 * DetectServiceInstalled writes SERVICE_WAS_INSTALLED, CAS_WAS_INSTALLED and the ORIGINAL_*
 * properties, which SetAutoSetupType, StopOrUninstallServices and UpdateServiceRegistration read.
 * StopOrUninstallServices writes SERVICE_UNINSTALLED for UpdateServiceRegistration, so detection
 * must run first; otherwise the later actions read empty properties and take their not-installed
 * branches.
 */
namespace Evtalor.EmailSignatureManager.Installer
{
    using Microsoft.Deployment.WindowsInstaller;
    using System;
    using Evtalor.Common;
    using Evtalor.EmailSignatureManager.Shared;
    using Evtalor.EmailSignatureManager.Shared.Enumerations;
    using Evtalor.ExchangeWebServices;
    using Evtalor.RuntimeSupport;
    using Evtalor.RuntimeSupport.ActiveDirectory;
    using Evtalor.RuntimeSupport.CustomActions;
    using System.Collections.Generic;
    using ServiceState = Evtalor.RuntimeSupport.CustomActions.ServiceState;

    /// <summary>
    /// Custom actions for installing the ESM service
    /// </summary>
    public class CustomActions
    {
        #region Type: CustomActions

        /// <summary>
        /// Checks the environment configuration and block upgrades where Office 365 is in use
        /// </summary>
        /// <param name="session">The session</param>
        /// <returns>The result of the operation</returns>
        [CustomAction]
        public static ActionResult CheckEnvironmentConfiguration(Session session)
        {
            // Stays Success unless hosted or Office 365 settings are found or something throws;
            // every "nothing to do" path below also returns Success, so a missing configuration
            // never blocks the install.
            ActionResult result = ActionResult.Success;
            session.Log($"Begin {nameof(CheckEnvironmentConfiguration)}");

            // The finally block inside this using runs before the operation is disposed, so the
            // operation is still alive when its entries are reported.
            using (var operation = new CustomActionOperation(nameof(CustomActions), nameof(CheckEnvironmentConfiguration)))
            {
                // The returned value is discarded; the call is made only for its effect on the
                // operation, whose entries ReportCachedTo hands to the session in the finally
                // block on every path, including after an exception.
                _ = operation.WithOwnCache();

                try
                {
                    // A null result means no saved configuration exists, for example on a first
                    // install, and the check passes without opening any database.
                    var settings = ConfigurationSettings.Load();
                    if (settings != null)
                    {
                        using (var store = new Store(settings))
                        {
                            // The connection is opened with dontRestoreBackup set, and only
                            // OpenConnectionResultFlag.None counts as usable; any other flag is
                            // thrown below as an ApplicationException, which the catch turns into
                            // Failure.
                            var options = new OpenConnectionOptions(dontRestoreBackup: true);
                            OpenConnectionResultFlag openResult = store.OpenConnection(options, operation);

                            if (openResult == OpenConnectionResultFlag.None)
                            {
                                var appSettings = store.LoadApplicationSettings();
                                // A null environment, or one with none of the three settings
                                // blocks filled in, is let through with Success.
                                var environment = appSettings.GetEWSEnvironment();

                                if (environment != null)
                                {
                                    bool hasOnPremises = environment.OnPremisesSettings != null;
                                    bool hasOffice365 = environment.Office365Settings != null;
                                    bool hasHosted = environment.HostedSettings != null;

                                    // Hosted or Office 365 settings block the install even when
                                    // on-premises settings are also present, because this test
                                    // comes first; for example, non-null Office365Settings and
                                    // OnPremisesSettings together still give Failure.
                                    if (hasOffice365 || hasHosted)
                                    {
                                        operation.Error("Office 365 or hosted Exchange detected; installation not permitted");

                                        string message = $"Email Signature Manager is currently configured to use ";

                                        // When both Office 365 and hosted settings exist, the
                                        // message names only Office 365 and gives the upgrade
                                        // advice; the hosted wording appears only when Office 365
                                        // settings are absent.
                                        if (hasOffice365)
                                        {
                                            message += " Office 365 and Exchange Online. ";
                                        }
                                        else
                                        {
                                            message += "hosted (off-premises) Exchange Server. ";
                                        }

                                        message += $"This version of Email Signature Manager only supports on-premises Exchange Server.{Environment.NewLine}{Environment.NewLine}";

                                        if (hasOffice365)
                                        {
                                            message += "For Office 365 and Exchange Online support it is recommended to upgrade to Signature 365. Please contact Evtalor for more information about your upgrade options.";
                                        }
                                        else
                                        {
                                            message += "Please update the configuration of the application to only use on-premises Exchange Server (or disable mailbox access) and try installing again.";
                                        }

                                        // The message is shown before Failure is returned, so the
                                        // reason for stopping reaches the user and not only the
                                        // log.
                                        session.DisplayErrorMessage(message);

                                        result = ActionResult.Failure;
                                    }
                                    else if (hasOnPremises)
                                    {
                                        operation.Information("EWS environment only has on-premises Exchange Server configured; nothing to do");
                                    }
                                    else
                                    {
                                        operation.Information("EWS environment is not configured with any service details; nothing to do");
                                    }
                                }
                                else
                                {
                                    operation.Information("EWS environment is not configured; nothing to do");
                                }
                            }
                            else
                            {
                                // Thrown rather than returned so that the single catch below
                                // handles open failures and unexpected exceptions in the same way.
                                throw new ApplicationException($"Failed to open the connection to the ESM database: {openResult}");
                            }
                        }
                    }
                    else
                    {
                        operation.Information("Configuration settings not found; nothing to do");
                    }
                }
                catch (Exception error)
                {
                    // Covers failures loading the settings, opening the store and reading
                    // application settings; all of them yield Failure.
                    session.RecordException(error);
                    session.DisplayErrorMessage("Failed to check the existing EWS environment: {0}", error.Message);

                    result = ActionResult.Failure;
                }
                finally
                {
                    operation.ReportCachedTo(session);
                }
            }

            session.Log($"End {nameof(CheckEnvironmentConfiguration)}");
            return result;
        }

        /// <summary>
        /// Creates the event sources used by the services
        /// </summary>
        /// <param name="session">The session</param>
        /// <returns>The result of the operation</returns>
        [CustomAction]
        public static ActionResult CreateEventSource(Session session)
        {
            // The Client Access Service event source is only created if the main service source
            // succeeded; the first non-Success result is returned unchanged and the second call is
            // skipped.
            ActionResult result = session.CreateEventSource("Evtalor Email Signature Manager Service");

            if (result == ActionResult.Success)
            {
                result = session.CreateEventSource("Evtalor Email Signature Manager Client Access Service");
            }

            return result;
        }

        /// <summary>
        /// Detects whether the service is installed or not (and some basic information about it if it is)
        /// </summary>
        /// <param name="session">The session</param>
        /// <returns>The result of the operation</returns>
        [CustomAction]
        public static ActionResult DetectServiceInstalled(Session session)
        {
            // Each of the two blocks below probes one service; an exception in the first sets
            // Failure and skips the second, leaving CAS_WAS_INSTALLED and the ORIGINAL_CAS_*
            // properties unset.
            ActionResult result = ActionResult.Success;
            session.Log($"Begin {nameof(DetectServiceInstalled)}");

            if ((result != ActionResult.Failure) && (result != ActionResult.SkipRemainingActions))
            {
                try
                {
                    bool isInstalled = ServiceHelper.IsServiceInstalled("EVTALORESMS");
                    // Stored as bool.TrueString or bool.FalseString ("True"/"False") because later
                    // actions compare against bool.TrueString; on an exception it becomes
                    // "<Unknown>", which those comparisons treat as not installed.
                    session["SERVICE_WAS_INSTALLED"] = isInstalled ? bool.TrueString : bool.FalseString;

                    if (isInstalled)
                    {
                        session.Log("The Email Signature Manager Service ({0}) is installed", "EVTALORESMS");

                        // The path may be null or name a file that no longer exists; in both cases
                        // the version stays null and is stored as an empty string.
                        string serviceFile = ServiceHelper.GetServiceFileName("EVTALORESMS");
                        Version serviceVersion = null;

                        if ((serviceFile != null) && System.IO.File.Exists(serviceFile))
                        {
                            serviceVersion = new Version(System.Diagnostics.FileVersionInfo.GetVersionInfo(serviceFile).FileVersion);
                        }

                        if (serviceFile != null)
                        {
                            session.Log("The path to the service is: {0}", serviceFile);

                            if (serviceVersion != null)
                            {
                                session.Log("The version of the service is: {0}", serviceVersion);
                            }
                            else
                            {
                                session.Log("WARNING: Unable to determine the version of the service");
                            }
                        }
                        else
                        {
                            session.Log("WARNING: Failed to determine the path to the service");
                        }

                        // A null path is stored as it is; an unknown version is stored as an empty
                        // string, which StopOrUninstallServices reads as a service to uninstall.
                        session["ORIGINAL_SERVICE_PATH"] = serviceFile;

                        if (serviceVersion != null)
                        {
                            session["ORIGINAL_SERVICE_VERSION"] = serviceVersion.ToString();
                        }
                        else
                        {
                            session["ORIGINAL_SERVICE_VERSION"] = string.Empty;
                        }
                    }
                    else
                    {
                        session.Log("The Email Signature Manager Service ({0}) is not installed", "EVTALORESMS");

                        // Both properties are set explicitly, so the ORIGINAL_* properties hold a
                        // value whether or not the service exists.
                        session["ORIGINAL_SERVICE_PATH"] = string.Empty;
                        session["ORIGINAL_SERVICE_VERSION"] = string.Empty;
                    }
                }
                catch (Exception error)
                {
                    session.RecordException(error);
                    session.DisplayErrorMessage("Failed to detect the service: {0}", error.Message);

                    result = ActionResult.Failure;
                    session["SERVICE_WAS_INSTALLED"] = "<Unknown>";
                }
            }

            // Mirrors the block above for the Client Access Service, writing CAS_WAS_INSTALLED,
            // which UpdateServiceRegistration reads, and the ORIGINAL_CAS_* properties.
            if ((result != ActionResult.Failure) && (result != ActionResult.SkipRemainingActions))
            {
                try
                {
                    bool isInstalled = ServiceHelper.IsServiceInstalled("EVTALORESMCAS");
                    session["CAS_WAS_INSTALLED"] = isInstalled ? bool.TrueString : bool.FalseString;

                    if (isInstalled)
                    {
                        session.Log("The Email Signature Manager Client Access Service ({0}) is installed", "EVTALORESMCAS");

                        string serviceFile = ServiceHelper.GetServiceFileName("EVTALORESMCAS");
                        Version serviceVersion = null;

                        if ((serviceFile != null) && System.IO.File.Exists(serviceFile))
                        {
                            // Same rule as for the main service: a missing file leaves the version
                            // null, and an unparsable FileVersion throws into the catch below.
                            serviceVersion = new Version(System.Diagnostics.FileVersionInfo.GetVersionInfo(serviceFile).FileVersion);
                        }

                        if (serviceFile != null)
                        {
                            session.Log("The path to the CAS is: {0}", serviceFile);

                            if (serviceVersion != null)
                            {
                                session.Log("The version of the CAS is: {0}", serviceVersion);
                            }
                            else
                            {
                                session.Log("WARNING: Unable to determine the version of the CAS");
                            }
                        }
                        else
                        {
                            session.Log("WARNING: Failed to determine the path to the CAS");
                        }

                        session["ORIGINAL_CAS_PATH"] = serviceFile;

                        if (serviceVersion != null)
                        {
                            session["ORIGINAL_CAS_VERSION"] = serviceVersion.ToString();
                        }
                        else
                        {
                            session["ORIGINAL_CAS_VERSION"] = string.Empty;
                        }
                    }
                    else
                    {
                        session.Log("The Email Signature Manager Client Access Service ({0}) is not installed", "EVTALORESMCAS");

                        session["ORIGINAL_CAS_PATH"] = string.Empty;
                        session["ORIGINAL_CAS_VERSION"] = string.Empty;
                    }
                }
                catch (Exception error)
                {
                    session.RecordException(error);
                    session.DisplayErrorMessage("Failed to detect the Client Access Service: {0}", error.Message);

                    result = ActionResult.Failure;
                    // "<Unknown>" differs from "True", so UpdateServiceRegistration would treat
                    // the Client Access Service as not previously installed.
                    session["CAS_WAS_INSTALLED"] = "<Unknown>";
                }
            }

            session.Log($"End {nameof(DetectServiceInstalled)}");
            return result;
        }

        /// <summary>
        /// Set the Setup Type to full (complete) if an existing version of the service
        /// is installed. Otherwise, set the Setup Type to manager-only (typical).
        /// </summary>
        /// <param name="session">The session</param>
        /// <returns>The result of the operation</returns>
        [CustomAction]
        public static ActionResult SetAutoSetupType(Session session)
        {
            // The not-upgrading and exception paths both return NotExecuted, so this action never
            // returns Failure; only an upgrade returns Success.
            ActionResult result = ActionResult.Success;
            session.Log($"Begin {nameof(SetAutoSetupType)}");

            try
            {
                // Only an upgrade of an existing installation changes anything; OLDPRODUCTS and
                // ProductVersion are logged for diagnosis only.
                if (session.IsUpgradingExisting())
                {
                    session.Log("Upgrading an existing installation; determining if the upgrade can proceed...");

                    session.Log("  => OLDPRODUCTS = {0}", session["OLDPRODUCTS"]);
                    session.Log("  => ProductVersion = {0}", session["ProductVersion"]);

                    // If either version is null, or the installed major version is below 7,
                    // SKIP_SETUP_TYPE and INSTALLLEVEL are left as they were.
                    var installedVersion = session.GetInstalledVersion();
                    var currentVersion = session.GetCurrentVersion();

                    session.ReportVersions(installedVersion, currentVersion);

                    // Example: upgrading from 7.1 sets SKIP_SETUP_TYPE to "1" and picks
                    // INSTALLLEVEL by service presence, while upgrading from 6.4 leaves both
                    // properties untouched.
                    if ((installedVersion != null) && (currentVersion != null) && (installedVersion.Major >= 7))
                    {
                        session["SKIP_SETUP_TYPE"] = "1";

                        // Depends on DetectServiceInstalled having run first; an unset or
                        // "<Unknown>" SERVICE_WAS_INSTALLED leads to the manager-only branch.
                        if (session["SERVICE_WAS_INSTALLED"] == bool.TrueString)
                        {
                            session.Log("Service installed => perform full (complete) installation");
                            // Windows Installer selects features whose level is at most
                            // INSTALLLEVEL, so 1000 selects more features than 3.
                            session["INSTALLLEVEL"] = "1000";
                        }
                        else
                        {
                            session.Log("Service not installed => perform manager-only (typical) installation");
                            session["INSTALLLEVEL"] = "3";
                        }
                    }

                    result = ActionResult.Success;
                }
                else
                {
                    session.Log("Not upgrading; nothing to do!");
                    result = ActionResult.NotExecuted;
                }
            }
            catch (Exception error)
            {
                session.RecordException(error);
                result = ActionResult.NotExecuted;
            }

            session.Log($"End {nameof(SetAutoSetupType)}");
            return result;
        }

        /// <summary>
        /// Stops or uninstalls the service depending on the version registered in the service image path
        /// </summary>
        /// <param name="session">The session</param>
        /// <returns>The result of the operation</returns>
        [CustomAction]
        public static ActionResult StopOrUninstallServices(Session session)
        {
            ActionResult result = ActionResult.Success;
            session.Log($"Begin {nameof(StopOrUninstallServices)}");

            if ((result != ActionResult.Failure) && (result != ActionResult.SkipRemainingActions))
            {
                try
                {
                    // SERVICE_UNINSTALLED is reset to "False" first, so UpdateServiceRegistration
                    // sees "True" only when this run removed the service or found it already gone.
                    bool wasInstalled = session["SERVICE_WAS_INSTALLED"] == bool.TrueString;
                    session["SERVICE_UNINSTALLED"] = bool.FalseString;

                    if (wasInstalled)
                    {
                        // Checked again because the service may have disappeared since detection;
                        // that case is recorded as uninstalled, so the registration step later
                        // resets its logon account and starts it.
                        if (ServiceHelper.IsServiceInstalled("EVTALORESMS"))
                        {
                            var uninstall = true;
                            var stopService = false;

                            string path = session["ORIGINAL_SERVICE_PATH"];

                            Version version = null;
                            // The version comes from the text DetectServiceInstalled saved;
                            // parsing errors are logged and swallowed, leaving version null
                            // instead of failing the action.
                            string versionText = session["ORIGINAL_SERVICE_VERSION"];
                            if (!string.IsNullOrEmpty(versionText))
                            {
                                try
                                {
                                    version = new Version(versionText);
                                }
                                catch (Exception error)
                                {
                                    session.Log("The following exception occurred converting '{0}' to a version:", versionText);
                                    session.RecordException(error);
                                }
                            }

                            if (version != null)
                            {
                                session.Log("Service v{0} installed at '{1}'", version, path);

                                if (version.Major >= 7)
                                {
                                    uninstall = false;
                                    stopService = true;
                                }
                                else
                                {
                                    uninstall = version.Major < 7;
                                }
                            }
                            else
                            {
                                session.Log("WARNING: The service was installed but the version could not be determined; will assume it needs uninstalling");
                                uninstall = true;
                            }

                            if (uninstall)
                            {
                                session.DisplayStatusInUI("Uninstalling the current Email Signature Manager Service");

                                session.Log("Uninstalling the service...");
                                // After an uninstall, SERVICE_UNINSTALLED = "True" makes
                                // UpdateServiceRegistration switch the logon account to
                                // LocalSystem before starting the re-registered service.
                                ServiceHelper.Uninstall("EVTALORESMS");

                                session["SERVICE_UNINSTALLED"] = bool.TrueString;
                            }
                            else if (stopService)
                            {
                                session.DisplayStatusInUI("Stopping the Email Signature Manager Service");

                                session.Log("Stopping the service...");
                                ServiceHelper.StopService("EVTALORESMS");
                            }
                        }
                        else
                        {
                            session.Log("WARNING: The service has been uninstalled by a previous step in the upgrade process");
                            session["SERVICE_UNINSTALLED"] = bool.TrueString;
                        }
                    }
                    else
                    {
                        session.Log("The service was not installed at the start of the upgrade process");
                    }
                }
                catch (Exception error)
                {
                    session.RecordException(error);
                    session.DisplayErrorMessage("Failed to stop or uninstall the service: {0}", error.Message);

                    result = ActionResult.Failure;
                }
            }

            // The Client Access Service is only stopped, never uninstalled, and only when its
            // status is Running; this block is skipped if handling the main service failed.
            if ((result != ActionResult.Failure) && (result != ActionResult.SkipRemainingActions))
            {
                try
                {
                    if (ServiceHelper.IsServiceInstalled("EVTALORESMCAS"))
                    {
                        var status = ServiceHelper.GetServiceStatus("EVTALORESMCAS");

                        if (status == ServiceState.Running)
                        {
                            session.DisplayStatusInUI("Stopping the Client Access Service");

                            session.Log("Stopping the CAS...");
                            ServiceHelper.StopService("EVTALORESMCAS");
                        }
                    }
                    else
                    {
                        session.Log("The CAS was not installed at the start of the installation process");
                    }
                }
                catch (Exception error)
                {
                    session.RecordException(error);
                    session.DisplayErrorMessage("Failed to stop the Client Access Service: {0}", error.Message);

                    result = ActionResult.Failure;
                }
            }

            session.Log($"End {nameof(StopOrUninstallServices)}");
            return result;
        }

        /// <summary>
        /// Processes the data folder for the service
        /// </summary>
        /// <param name="session">The session</param>
        /// <returns>The result of the operation</returns>
        [CustomAction]
        public static ActionResult ProcessDataFolder(Session session)
        {
            // Starts as NotExecuted; only a completed CreateDataFolder call turns it into Success.
            ActionResult result = ActionResult.NotExecuted;
            session.Log($"Begin {nameof(ProcessDataFolder)}");

            // The names of the database and settings files, handed to CreateDataFolder as one
            // array.
            string[] dataFileNames = new[]
            {
                    "Evtalor.EmailSignatureManager.Database.mdb",
                    "Evtalor.EmailSignatureManager.Settings.xml"
                };

            try
            {
                session.CreateDataFolder(dataFileNames);

                result = ActionResult.Success;
            }
            catch (Exception error)
            {
                session.RecordException(error);
                session.DisplayErrorMessage("Failed to process the data folder: {0}", error.Message);

                result = ActionResult.Failure;
            }

            session.Log($"End {nameof(ProcessDataFolder)}");
            return result;
        }

        /// <summary>
        /// Rename the Deployment folder
        /// </summary>
        /// <param name="session">The session</param>
        /// <returns>The result of the operation</returns>
        [CustomAction]
        public static ActionResult RenameDeploymentFolder(Session session)
        {
            // Returns NotExecuted when there is no Deployment folder, Success after a verified
            // rename, and Failure on any exception.
            ActionResult result = ActionResult.NotExecuted;
            session.Log($"Begin {nameof(RenameDeploymentFolder)}");

            try
            {
                // Both folders sit directly under the APPDIR property, so APPDIR\Deployment moves
                // to APPDIR\DeploymentBackup.
                string deploymentFolder = System.IO.Path.Combine(session["APPDIR"], "Deployment");

                System.IO.DirectoryInfo folderInfo = new System.IO.DirectoryInfo(deploymentFolder);
                if (folderInfo.Exists)
                {
                    string backupFolder = System.IO.Path.Combine(session["APPDIR"], "DeploymentBackup");
                    // DirectoryInfo.MoveTo throws if the destination already exists, so any
                    // earlier backup is deleted recursively first; only one backup is ever kept.
                    if (System.IO.Directory.Exists(backupFolder))
                    {
                        session.Log("Deleting old backup folder '{0}'...", backupFolder);
                        System.IO.Directory.Delete(backupFolder, true);
                    }

                    session.Log("Renaming old deployment folder from '{0}' to '{1}'...", deploymentFolder, backupFolder);
                    folderInfo.MoveTo(backupFolder);

                    // We expect the deploy folder to no longer exist and the backup to exist
                    if (System.IO.Directory.Exists(deploymentFolder))
                    {
                        // Either check failing throws into the catch, so a move that did not take
                        // effect is reported as Failure rather than Success.
                        throw new ApplicationException($"The original deployment folder '{deploymentFolder}' still exists");
                    }

                    if (!System.IO.Directory.Exists(backupFolder))
                    {
                        throw new System.IO.DirectoryNotFoundException($"The backup deployment folder '{backupFolder}' does not exist");
                    }

                    session.Log("The old deployment folder was successfully renamed");

                    result = ActionResult.Success;
                }
                else
                {
                    session.Log("Old deployment folder '{0}' does not exist", deploymentFolder);
                }
            }
            catch (Exception error)
            {
                session.RecordException(error);
                session.DisplayErrorMessage("Failed to rename the old deployment folder: {0}", error.Message);

                result = ActionResult.Failure;
            }

            session.Log($"End {nameof(RenameDeploymentFolder)}");
            return result;
        }

        /// <summary>
        /// Create the Service Connection Point in Active Directory
        /// </summary>
        /// <param name="session">The session</param>
        /// <returns>The result of the operation</returns>
        [CustomAction]
        public static ActionResult CreateServiceConnectionPoint(Session session)
        {
            // Errors here return NotExecuted rather than Failure, so a directory problem is shown
            // to the user but not reported as a failed action.
            ActionResult result = ActionResult.NotExecuted;
            session.Log($"Begin {nameof(CreateServiceConnectionPoint)}");

            try
            {
                // The connection point is only published when the Client Access Service exists on
                // this machine; otherwise the result stays NotExecuted.
                if (ServiceHelper.IsServiceInstalled("EVTALORESMCAS"))
                {
                    session.Log("Creating the Service Connection Point for the the Client Access Service...");

                    var computer = ADComputer.GetCurrentComputer();

                    string connectionPoint = $"cas://{computer.DNSHostName}";
                    // createIfMissing adds the connection point under this computer when it does
                    // not exist yet; an existing one is updated.
                    Guid guid = computer.ManageServiceConnectionPoint("Email Signature Manager Client Access Service", ApplicationConstants.EmailSignatureManager.CLIENT_ACCESS_SERVICE_SCP_GUID, connectionPoint, createIfMissing: true);

                    session.Log($"Created Service Connection Point '{connectionPoint}' ({guid})");
                    result = ActionResult.Success;
                }
                else
                {
                    session.Log("The Client Access Service is not installed; the Service Connection Point is not required");
                }
            }
            catch (Exception error)
            {
                session.RecordException(error);
                session.DisplayErrorMessage("Failed to create the Service Connection Point: {0}", error.Message);

                result = ActionResult.NotExecuted;
            }

            session.Log($"End {nameof(CreateServiceConnectionPoint)}");
            return result;
        }

        /// <summary>
        /// Open the port for the Client Access Service in the Windows Firewall
        /// </summary>
        /// <param name="session">The session</param>
        /// <returns>The result of the operation</returns>
        [CustomAction]
        public static ActionResult OpenWindowsFirewall(Session session)
        {
            ActionResult result = ActionResult.NotExecuted;
            session.Log($"Begin {nameof(OpenWindowsFirewall)}");

            try
            {
                // As with the connection point, the firewall port is only opened when the Client
                // Access Service is installed.
                if (ServiceHelper.IsServiceInstalled("EVTALORESMCAS"))
                {
                    session.Log("Opening Windows Firewall for the Client Access Service...");

                    using (WindowsFirewall firewall = new WindowsFirewall())
                    {
                        string description = "Allows instances of the Email Signature Manager Agent running on the domain to connect to the Client Access Service running on this computer";

                        // Opens port 5757 with allowOutbound set; a false return is only logged as
                        // a warning and leaves NotExecuted, and an exception also ends in
                        // NotExecuted.
                        if (firewall.OpenPort(5757, "Email Signature Manager Client Access Service", description, allowOutbound: true, false))
                        {
                            session.Log("Opened the Windows Firewall for inbound connections to the Client Access Service on port {0}", 5757);
                            result = ActionResult.Success;
                        }
                        else
                        {
                            session.Log("WARNING: Failed to open the Windows Firewall for inbound connections to the Client Access Service on port {0}", 5757);
                        }
                    }
                }
                else
                {
                    session.Log("The Client Access Service is not installed; the port in Windows Firewall is not required");
                }
            }
            catch (Exception error)
            {
                session.RecordException(error);
                session.DisplayErrorMessage("Failed to open the Windows Firewall for connections to the Client Access Service in port {0}: {1}", 5757, error.Message);

                result = ActionResult.NotExecuted;
            }

            session.Log($"End {nameof(OpenWindowsFirewall)}");
            return result;
        }

        #endregion

        #region Uninstall Type: CustomActions

        /// <summary>
        /// Delete the Service Connection Point in Active Directory
        /// </summary>
        /// <param name="session">The session</param>
        /// <returns>The result of the operation</returns>
        [CustomAction]
        public static ActionResult DeleteServiceConnectionPoint(Session session)
        {
            // Runs without checking whether the Client Access Service is installed; any error is
            // shown to the user and returns NotExecuted rather than Failure.
            ActionResult result = ActionResult.NotExecuted;
            session.Log($"Begin {nameof(DeleteServiceConnectionPoint)}");

            try
            {
                var computer = ADComputer.GetCurrentComputer();
                computer.DeleteServiceConnectionPoint("Email Signature Manager Client Access Service");

                session.Log("Deleted Service Connection Point '{0}'", "Email Signature Manager Client Access Service");
                result = ActionResult.Success;
            }
            catch (Exception error)
            {
                session.RecordException(error);
                session.DisplayErrorMessage("Failed to delete the Service Connection Point: {0}", error.Message);

                result = ActionResult.NotExecuted;
            }

            session.Log($"End {nameof(DeleteServiceConnectionPoint)}");
            return result;
        }

        /// <summary>
        /// Close the port for the Client Access Service in the Windows Firewall
        /// </summary>
        /// <param name="session">The session</param>
        /// <returns>The result of the operation</returns>
        [CustomAction]
        public static ActionResult CloseWindowsFirewall(Session session)
        {
            ActionResult result = ActionResult.NotExecuted;
            session.Log($"Begin {nameof(CloseWindowsFirewall)}");

            try
            {
                using (WindowsFirewall firewall = new WindowsFirewall())
                {
                    // Closing port 5757 is attempted unconditionally; a false return only logs a
                    // warning, and neither that nor an exception returns Failure.
                    if (firewall.ClosePort(5757, false))
                    {
                        session.Log("Closed the Windows Firewall for inbound connections to the Client Access Service on port {0}", 5757);
                        result = ActionResult.Success;
                    }
                    else
                    {
                        session.Log("WARNING: Failed to close the Windows Firewall for inbound connections to the Client Access Service on port {0}", 5757);
                    }
                }
            }
            catch (Exception error)
            {
                session.RecordException(error);
                session.DisplayErrorMessage("Failed to close the Windows Firewall for connections to the Client Access Service in port {0}: {1}", 5757, error.Message);

                result = ActionResult.NotExecuted;
            }

            session.Log($"End {nameof(CloseWindowsFirewall)}");
            return result;
        }

        #endregion

        /// <summary>
        /// Updates the registration of the service and starts it
        /// </summary>
        /// <param name="session">The session</param>
        /// <returns>The result of the operation</returns>
        [CustomAction]
        public static ActionResult UpdateServiceRegistration(Session session)
        {
            // Starts as NotExecuted; each registration outcome below moves it to Success or
            // Failure, and a Failure in the main service part skips the Client Access Service
            // part.
            ActionResult result = ActionResult.NotExecuted;
            session.Log($"Begin {nameof(UpdateServiceRegistration)}");

            // Register the service
            if ((result != ActionResult.Failure) && (result != ActionResult.SkipRemainingActions))
            {
                session.DisplayStatusInUI("Updating the registration of the Email Signature Manager Service");

                // The branches below handle Registered, Unregistered and Failure; any other value
                // leaves result unchanged, and the Client Access Service part still runs.
                var serviceResult = session.UpdateServiceRegistration("EVTALORESMS", "Evtalor.EmailSignatureManager.Service.exe", "Evtalor Email Signature Manager Service", "Deploys signatures defined in Evtalor Email Signature Manager to domain users using Exchange Web Services, and generates signatures for use by the Transport Agent and Deployment Agent.", ServiceBootFlag.AutoStart);

                session.Log($"UpdateServiceRegistration() service result = {{0}}", serviceResult);

                if (serviceResult == UpdateServiceRegistrationResult.Registered)
                {
                    // On upgrade, if the Service was not installed initially:
                    // a) Change the logon account to 'LocalSystem' and then
                    // b) Start the service

                    bool changeLogonAccount = false;
                    bool startService = false;

                    // Get the boolean value indicating if the Service was installed or not at the start of the installation
                    bool wasInstalled = session["SERVICE_WAS_INSTALLED"] == bool.TrueString;
                    // SERVICE_WAS_INSTALLED comes from DetectServiceInstalled and
                    // SERVICE_UNINSTALLED from StopOrUninstallServices; missing properties read as
                    // not installed and not uninstalled.
                    bool wasUninstalled = session["SERVICE_UNINSTALLED"] == bool.TrueString;

                    if (wasInstalled)
                    {
                        if (wasUninstalled)
                        {
                            session.Log("Service was installed at the start of the installation process and was uninstalled before installation started");
                        }
                        else
                        {
                            session.Log("Service was installed at the start of the installation process and was NOT uninstalled before installation started");
                        }
                    }
                    else
                    {
                        session.Log("Service was not installed at the start of the installation process");
                    }

                    if (!wasInstalled)
                    {
                        // This is a fresh installation (not an upgrade):
                        //  -> Change the service account to LocalSystem which is what the MSI installer sets it to by default
                        //      -> If there is an existing signature, it will give access to deploy the signature
                        //      -> If the user changes the account, the new account MUST have: 
                        //          a) read access to the ESM database (to be able to enumerate signatures)
                        //          b) write access to the user's mailbox (to be able to deploy the signature)
                        //  -> Start the service

                        changeLogonAccount = true;
                        startService = true;
                    }
                    else if (wasUninstalled)
                    {
                        // This is an upgrade where the service image failed the upgrade version test
                        changeLogonAccount = true;
                        startService = true;
                    }
                    else
                    {
                        // This is an upgrade that was completed as a minor update, i.e., the service images
                        // were compatible during the upgrade
                        startService = true;
                    }

                    // The flags give three cases: not installed before means a logon change and a
                    // start; installed then uninstalled also means both; installed and kept means
                    // a start only, keeping its existing logon account.
                    if (changeLogonAccount)
                    {
                        session.Log("Changing service logon accout to 'LOCAL SYSTEM'...");

                        // A failed logon change sets Failure and cancels the start, and that
                        // Failure also skips the whole Client Access Service part.
                        if (!ServiceHelper.ChangeLogonAccount("EVTALORESMS", "LocalSystem", string.Empty))
                        {
                            session.Log("Failed to update the logon account for the service");

                            result = ActionResult.Failure;
                            startService = false;
                        }
                    }

                    if (startService)
                    {
                        session.DisplayStatusInUI("Starting the Email Signature Manager Service...");

                        session.Log("Starting the service...");

                        if (!ServiceHelper.StartService("EVTALORESMS"))
                        {
                            session.Log("Failed to start the service");
                            result = ActionResult.Failure;
                        }
                    }

                    // Turns NotExecuted into Success once neither the logon change nor the start
                    // has failed.
                    if (result != ActionResult.Failure)
                    {
                        result = ActionResult.Success;
                    }
                }
                else if (serviceResult == UpdateServiceRegistrationResult.Unregistered)
                {
                    // The service has been unregistered, so remove the registry key for the settings
                    bool delete = true;

                    // Opened read-only just to inspect its values; the deletion later goes through
                    // the parent key, opened writable.
                    using (RegistryKeyEx key = RegistryKeyEx.OpenKey(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Evtalor\\Email Signature Manager Service", writable: false))
                    {
                        // Because the key may be be created by other means, check for any modifications and
                        // preserve the key if it appears to be custom
                        if (key != null)
                        {
                            var values = key.EnumerateValues();
                            // A missing key or one without values leaves delete true; a single
                            // unexpected value is enough to keep the whole key.
                            if (!values.IsNullOrEmpty())
                            {
                                session.Log("Found {0} value(s) in the service registry key...", values.Count);

                                foreach (var value in values)
                                {
                                    if (!IsExpectedServiceValue(value))
                                    {
                                        session.Log($"Value '{{0}}' is a custom value, so the key will not be deleted", value.Name);
                                        delete = false;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    if (delete)
                    {
                        // Splits at the last backslash, so parentKey becomes "SOFTWARE\Evtalor"
                        // and subkey "Email Signature Manager Service"; the subkey is deleted
                        // through its parent.
                        int index = "SOFTWARE\\Evtalor\\Email Signature Manager Service".LastIndexOf("\\");
                        string parentKey = "SOFTWARE\\Evtalor\\Email Signature Manager Service".Substring(0, index);
                        string subkey = "SOFTWARE\\Evtalor\\Email Signature Manager Service".Substring(index + 1);

                        using (RegistryKeyEx parent = RegistryKeyEx.OpenKey(Microsoft.Win32.RegistryHive.LocalMachine, parentKey, writable: true))
                        {
                            if (parent != null)
                            {
                                session.Log("Deleting service settings subkey '{0}' in key '{1}'...", subkey, parent.FullName);
                                parent.DeleteSubKey(subkey, true);
                            }
                        }
                    }

                    // This is benign
                    result = ActionResult.Success;
                }
                else if (serviceResult == UpdateServiceRegistrationResult.Failure)
                {
                    // A Failure from the main service registration skips the Client Access Service
                    // registration below.
                    result = ActionResult.Failure;
                }
            }

            // Register the CAS
            if ((result != ActionResult.Failure) && (result != ActionResult.SkipRemainingActions))
            {
                session.DisplayStatusInUI("Updating the registration of the Client Access Service");

                // Same flow as for the main service, with two differences: there is no uninstalled
                // case, so an existing CAS is only started, and an Unregistered result removes no
                // registry key.
                var serviceResult = session.UpdateServiceRegistration("EVTALORESMCAS", "Evtalor.EmailSignatureManager.ClientAccessService.exe", "Evtalor Email Signature Manager Client Access Service", "Provides access to the Email Signature Manager database for instances of the Agent running on the domain.", ServiceBootFlag.AutoStart);

                session.Log($"UpdateServiceRegistration() CAS result = {{0}}", serviceResult);

                if (serviceResult == UpdateServiceRegistrationResult.Registered)
                {
                    // On upgrade, if the CAS was not installed initially:
                    // a) Change the logon account to 'LocalSystem' and then
                    // b) Start the service

                    bool changeLogonAccount = false;
                    bool startService = false;

                    // Get the boolean value indicating if the Service was installed or not at the start of the installation
                    bool wasInstalled = session["CAS_WAS_INSTALLED"] == bool.TrueString;

                    if (wasInstalled)
                    {
                        session.Log("Client Access Service was installed at the start of the installation process");
                    }
                    else
                    {
                        session.Log("Client Access Service was not installed at the start of the installation process");
                    }

                    if (!wasInstalled)
                    {
                        // This is a fresh installation (not an upgrade):
                        //  -> Change the service account to LocalSystem 

                        changeLogonAccount = true;
                        startService = true;
                    }
                    else
                    {
                        // This is an upgrade that was completed as a minor update, i.e., the service images
                        // were compatible during the upgrade
                        startService = true;
                    }

                    if (changeLogonAccount)
                    {
                        session.Log("Changing CAS logon accout to 'LOCAL SYSTEM'...");

                        // As for the main service, a failed logon change means Failure and no
                        // start attempt.
                        if (!ServiceHelper.ChangeLogonAccount("EVTALORESMCAS", "LocalSystem", string.Empty))
                        {
                            session.Log("Failed to update the logon account for the CAS");

                            result = ActionResult.Failure;
                            startService = false;
                        }
                    }

                    if (startService)
                    {
                        session.DisplayStatusInUI("Starting the Client Access Service...");

                        session.Log("Starting the Client Access Service...");

                        if (!ServiceHelper.StartService("EVTALORESMCAS"))
                        {
                            session.Log("Failed to start the CAS");
                            result = ActionResult.Failure;
                        }
                    }

                    if (result != ActionResult.Failure)
                    {
                        result = ActionResult.Success;
                    }
                }
                else if (serviceResult == UpdateServiceRegistrationResult.Unregistered)
                {
                    // This is benign
                    result = ActionResult.Success;
                }
                else if (serviceResult == UpdateServiceRegistrationResult.Failure)
                {
                    result = ActionResult.Failure;
                }
            }

            session.Log($"End {nameof(UpdateServiceRegistration)}");
            return result;
        }

        #region Type: CustomActions

        /// <summary>
        /// Determines if a value is expected for the Service registry key or not
        /// </summary>
        /// <param name="value">The value</param>
        /// <returns>True if the value is expected, false otherwise</returns>
        /// <remarks>
        /// This function allows the Service registry key preserved on uninstall to be more intelligently
        /// preserved.
        /// </remarks>
        private static bool IsExpectedServiceValue(RegistryValue value)
        {
            // A null value or a blank name counts as unexpected, so it keeps the service key from
            // being deleted.
            if (value == null)
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(value.Name))
            {
                return false;
            }

            // Names are matched case-insensitively against nine known setting names; "settings
            // database server" matches, while any other name returns false and preserves the key.
            if (value.Name.Equals("Interval", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (value.Name.Equals("Settings Database", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (value.Name.Equals("Settings Database Name", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (value.Name.Equals("Settings Database Server", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            if (value.Name.Equals("Settings Database Type", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            if (value.Name.Equals("Settings Database User", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            // Matched by name only; the value's data is never read here.
            if (value.Name.Equals("Settings Database Password", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (value.Name.Equals("Signature Deployment Interval", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (value.Name.Equals("Signature Generation Interval", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            // Consume all other values, if any
            return false;
        }

        #endregion
    }
}
