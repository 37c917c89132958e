using System;
using System.IO;
using System.Linq;
using Evtalor.Common;
using Evtalor.RuntimeSupport.Enumerations;
using Microsoft.Deployment.WindowsInstaller;

namespace Evtalor.RuntimeSupport.CustomActions
{
    /// <summary>Helpers for custom actions: messages to the user, the log, versions, event sources, data folder and services.</summary>
    public static class SessionExtensions
    {
        #region FUNCTIONS - USER INTERFACE
        /// <summary>Shows an error box and logs the text; never throws.</summary>
        public static void DisplayErrorMessage(this Session session, string format, params object[] args)
        {
            try
            {
                string text = (args == null || args.Length == 0) ? format : string.Format(format, args);
                session.Log("ERROR: " + text);

                using (var record = new Record(0) { FormatString = text })
                {
                    session.Message(InstallMessage.Error | (InstallMessage)MessageButtons.OK | (InstallMessage)MessageIcon.Error, record);
                }
            }
            catch
            {
            }
        }

        /// <summary>Shows the text as the installer's progress status.</summary>
        public static void DisplayStatusInUI(this Session session, string text)
        {
            using (var record = new Record("CustomAction", text, string.Empty))
            {
                session.Message(InstallMessage.ActionStart, record);
            }
        }

        /// <summary>Asks a yes/no question; true when the user answers Yes.</summary>
        public static bool DisplayYesNoMessage(this Session session, string text)
        {
            session.Log("Asking: " + text);

            using (var record = new Record(0) { FormatString = text })
            {
                MessageResult answer = session.Message(InstallMessage.User | (InstallMessage)MessageButtons.YesNo | (InstallMessage)MessageIcon.Question, record);
                session.Log("Answer: {0}", answer);
                return answer == MessageResult.Yes;
            }
        }

        /// <summary>Writes the exception to the log; never throws.</summary>
        public static void RecordException(this Session session, Exception exception)
        {
            try
            {
                session.Log("EXCEPTION: " + exception);
            }
            catch
            {
            }
        }
        #endregion

        #region FUNCTIONS - EVENT LOG
        /// <summary>Creates the event source in the Application log unless it exists; Failure if it cannot be created.</summary>
        public static ActionResult CreateEventSource(this Session session, string sourceName)
        {
            session.Log("Begin CreateEventSource: {0}", sourceName);

            CreateEventSourceResult result = EventLogUtilities.CreateEventSource(sourceName, EventLogUtilities.APPLICATION_LOG_NAME);
            session.Log("Event source '{0}': {1}", sourceName, result);

            return (result == CreateEventSourceResult.Success || result == CreateEventSourceResult.SourceAlreadyExists) ? ActionResult.Success : ActionResult.Failure;
        }
        #endregion

        #region FUNCTIONS - VERSIONS
        /// <summary>True when this installation upgrades an installed product (OLDPRODUCTS lists the products it replaces).</summary>
        public static bool IsUpgradingExisting(this Session session)
        {
            return !string.IsNullOrWhiteSpace(session["OLDPRODUCTS"]);
        }

        /// <summary>The highest version among the installed products being upgraded (OLDPRODUCTS), or null.</summary>
        public static Version GetInstalledVersion(this Session session)
        {
            return session["OLDPRODUCTS"].Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(code => new ProductInstallation(code.Trim()).ProductVersion)
                .Where(version => version != null)
                .OrderByDescending(version => version)
                .FirstOrDefault();
        }

        /// <summary>The version of the product being installed (ProductVersion), or null.</summary>
        public static Version GetCurrentVersion(this Session session)
        {
            return Version.TryParse(session["ProductVersion"], out Version version) ? version : null;
        }

        public static void ReportVersions(this Session session, Version installed, Version current)
        {
            session.Log("Installed version: {0}", installed?.ToString() ?? "<unknown>");
            session.Log("Current version: {0}", current?.ToString() ?? "<unknown>");
        }
        #endregion

        #region FUNCTIONS - FILES AND SERVICES
        /// <summary>Creates the data folder and sets its permissions and those of the data files expected in it.</summary>
        public static void CreateDataFolder(this Session session, string[] dataFileNames)
        {
            WorkingFolder folder = WorkingFolder.StandardDataFolder;
            session.Log("Preparing the data folder '{0}'...", folder.FullName);

            folder.Establish(dataFileNames);

            session.Log("The data folder '{0}' is ready", folder.FullName);
        }

        /// <summary>
        /// Registers the service to run APPDIR\exeFileName (created, or updated if it exists) when that file is installed;
        /// removes the service when the file is gone or the product is being removed.
        /// </summary>
        public static UpdateServiceRegistrationResult UpdateServiceRegistration(this Session session, string serviceName, string exeFileName, string displayName, string description, ServiceBootFlag startType)
        {
            session.Log("Begin UpdateServiceRegistration: {0}", serviceName);

            try
            {
                string appDir = session["APPDIR"];
                string exePath = string.IsNullOrWhiteSpace(appDir) ? null : Path.Combine(appDir, exeFileName);
                bool removing = session["REMOVE"].Equals("ALL", StringComparison.OrdinalIgnoreCase) || session["AI_INSTALL_MODE"].Equals("Remove", StringComparison.OrdinalIgnoreCase);

                if (!removing && (exePath != null) && File.Exists(exePath))
                {
                    session.Log("Registering service '{0}' for '{1}' ({2})...", serviceName, exePath, startType);
                    ServiceHelper.Register(serviceName, "\"" + exePath + "\"", displayName, description, startType);
                    return UpdateServiceRegistrationResult.Registered;
                }

                session.Log(removing ? "The product is being removed" : "The service executable '{0}' is not installed", exePath ?? exeFileName);
                if (ServiceHelper.IsServiceInstalled(serviceName))
                {
                    session.Log("Unregistering service '{0}'...", serviceName);
                    ServiceHelper.Uninstall(serviceName);
                }

                return UpdateServiceRegistrationResult.Unregistered;
            }
            catch (Exception ex)
            {
                session.RecordException(ex);
                session.DisplayErrorMessage("Failed to update the registration of the service '{0}': {1}", serviceName, ex.Message);
                return UpdateServiceRegistrationResult.Failure;
            }
        }
        #endregion
    }
}
