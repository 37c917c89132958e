/*
 * Windows Installer custom-action bodies that prepare for and update an Exchange transport agent
 * during setup. Each public method logs its begin and end, and turns an exception in its body into
 * a recorded error, a message and ActionResult.Failure. The service methods wait out pending
 * transitions of MSExchangeTransport and then change its state. CheckAndReleaseTransportAgentDLL
 * offers an IIS reset when a w3wp.exe process holds the installed DLL.
 * UpdateTransportAgentRegistration detects the Exchange version from the registry and reconciles
 * the registered agent through remote PowerShell, using APPDIR for the install folder and
 * AI_INSTALL_MODE to tell whether the product is being removed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Security;
using System.ServiceProcess;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;
using Evtalor.Common;
using Evtalor.RuntimeSupport.CustomActions;

namespace Evtalor.Exchange.TransportAgent.CustomActions
{
    public static class WindowsInstallerExtensions
    {
        #region Public members

        public static ActionResult StartMSExchangeTransportService(this Session session)
        {
            var result = ActionResult.Failure;

            session.Log("Begin StartMSExchangeTransportService");

            ServiceController svc = null;
            var found = false;

            try
            {
                svc = new ServiceController("MSExchangeTransport");
                var status = svc.Status;
                found = true;
                session.Log("The MSExchangeTransport service is in the {0} state", status);

                // When the service is Running, StartPending or ContinuePending, nothing is done
                // and the action still returns Success. A pending stop or pause is waited out
                // first.
                if (svc.WaitForStoppedOrPaused())
                {
                    session.DisplayStatusInUI("Starting the Exchange Transport service");

                    session.Log("Starting the MSExchangeTransport service...");
                    // Refresh is needed because the status cached by the earlier waits may be
                    // stale. A paused service is resumed with Continue, because Start does not
                    // resume a paused service.
                    svc.Refresh();
                    if (svc.Status == ServiceControllerStatus.Paused)
                    {
                        svc.Continue();
                    }
                    else
                    {
                        svc.Start();
                    }

                    session.Log("Waiting for the MSExchangeTransport service to start...");
                    // Throws after 120 seconds without reaching Running, and that exception lands
                    // in the catch below.
                    svc.WaitForState(ServiceControllerStatus.Running);

                    session.Log("The MSExchangeTransport service was successfully started");
                }

                result = ActionResult.Success;
            }
            catch (Exception ex)
            {
                session.RecordException(ex);

                // found is set only after Status is read without error, and reading Status throws
                // when no such service exists. A missing service is therefore recorded and returns
                // Failure without showing this message.
                if (found)
                {
                    session.DisplayErrorMessage("Failed to start the the MSExchangeTransport service: {0}", ex.Message);
                }

                result = ActionResult.Failure;
            }
            finally
            {
                if (svc != null)
                {
                    // Runs in finally, so the controller is released on success and failure alike.
                    svc.DisposeWithoutException();
                    svc = null;
                }
            }

            session.Log(string.Format("End StartMSExchangeTransportService: {0}", result));

            return result;
        }

        public static ActionResult StopMSExchangeTransportService(this Session session)
        {
            var result = ActionResult.Failure;

            session.Log("Begin StopMSExchangeTransportService");

            ServiceController svc = null;
            var found = false;

            try
            {
                svc = new ServiceController("MSExchangeTransport");
                var status = svc.Status;
                found = true;
                session.Log(string.Format("The MSExchangeTransport service is in the {0} state", status));

                // A service that is Stopped or StopPending is left alone, and the action reports
                // Success. A pending start, continue or pause is waited out first, so Stop is
                // issued from a steady state.
                if (svc.WaitForRunningOrPaused())
                {
                    session.DisplayStatusInUI("Stopping the Exchange Transport service");

                    session.Log("Stopping the MSExchangeTransport service...");
                    svc.Stop();

                    session.Log("Waiting for the MSExchangeTransport service to stop...");
                    // Waits up to 120 seconds; a timeout throws, and the action returns Failure.
                    svc.WaitForState(ServiceControllerStatus.Stopped);

                    session.Log("The MSExchangeTransport service was successfully stopped");
                }

                result = ActionResult.Success;
            }
            catch (Exception ex)
            {
                session.RecordException(ex);

                if (found)
                {
                    session.DisplayErrorMessage("Failed to stop the the MSExchangeTransport service: {0}", ex.Message);
                }

                result = ActionResult.Failure;
            }
            finally
            {
                if (svc != null)
                {
                    svc.DisposeWithoutException();
                    svc = null;
                }
            }

            session.Log(string.Format("End StopMSExchangeTransportService: {0}", result));

            return result;
        }

        public static ActionResult CheckAndReleaseTransportAgentDLL(this Session session, TransportAgentDefinition definition)
        {
            Guard.NotNull("definition", definition);

            var result = ActionResult.Failure;

            session.Log("Begin CheckAndReleaseTransportAgentDLL");

            try
            {
                // Only a lock held by an IIS worker process makes the action ask the user. Locks
                // held by other processes, or no locks at all, make the action succeed without a
                // reset.
                var required = session.IsIISResetRequired(definition);
                if (required)
                {
                    var msg = "The existing Transport Agent DLL is currently locked by the Exchange Management Shell. In order to release this lock, it is necessary to reset IIS. Do you wish to perform this reset now?";
                    // Answering no leaves result at Failure.
                    var yes = session.DisplayYesNoMessage(msg);
                    if (yes)
                    {
                        session.Log("Executing 'iisreset.exe'...");
                        session.DisplayStatusInUI("Performing reset of IIS");
                        // Runs iisreset.exe without a shell or window, and its output is not
                        // captured.
                        using (var p = new Process
                            {
                                StartInfo =
                                    {
                                        FileName = @"iisreset.exe",
                                        UseShellExecute = false,
                                        CreateNoWindow = true,
                                        RedirectStandardError = false,
                                        RedirectStandardOutput = false
                                    }
                            })
                        {
                            p.Start();
                            // Success depends only on the process exiting within 120 seconds, and
                            // its exit code is not read. A timeout leaves result at Failure.
                            var exited = p.WaitForExit(120000);
                            if (exited)
                            {
                                result = ActionResult.Success;
                            }
                        }
                    }
                }
                else
                {
                    result = ActionResult.Success;
                }
            }
            catch (Exception ex)
            {
                session.RecordException(ex);

                session.DisplayErrorMessage("An error occuring checking the DLL or resetting IIS: {0}", ex.Message);

                result = ActionResult.Failure;
            }

            session.Log(string.Format("End CheckAndReleaseTransportAgentDLL: {0}", result));

            return result;
        }

        public static ActionResult UpdateTransportAgentRegistration(this Session session, TransportAgentDefinition definition)
        {
            Guard.NotNull("definition", definition);

            var result = ActionResult.Failure;

            session.Log("Begin UpdateTransportAgentRegistration");

            try
            {
                var exchangeServer = session.GetExchangeServer();

                // With no Exchange detected, the action does nothing and still returns Failure,
                // because result keeps its initial value.
                if (exchangeServer != ExchangeServer.Unknown)
                {
                    session.DisplayStatusInUI("Updating registration of the Transport Agent with Exchange Server");

                    if (exchangeServer == ExchangeServer.ExchangeServer2007)
                    {
                        // Exchange 2007 is refused by throwing, which the catch turns into an
                        // error message and Failure.
                        throw new ApplicationException("Exchange Server 2007 is not supported");
                    }
                    else
                    {
                        // Only 2010 and 2013-or-higher reach this point. The flag decides whether
                        // Install-TransportAgent gets TransportService Hub.
                        var isExchange2013OrHigher = (exchangeServer == ExchangeServer.ExchangeServer2013OrHigher);
                        session.UpdateTransportAgentRegistration(definition, isExchange2013OrHigher);
                    }

                    result = ActionResult.Success;
                }
            }
            catch (Exception ex)
            {
                session.RecordException(ex);

                session.DisplayErrorMessage("Failed to register the Transport Agent with Exchange Server: {0}", ex.Message);

                result = ActionResult.Failure;
            }

            session.Log(string.Format("End UpdateTransportAgentRegistration: {0}", result));

            return result;
        }

        #endregion

        #region Transport Agent registration code

        /// <summary>
        /// Reconciles the current registration with what the install state calls for. It reads the
        /// agents and finds ours by factory class, then decides whether to unregister, register and
        /// enable. It carries those steps out in that order on one PowerShell instance. For
        /// example, if the agent is found, the product is not being removed, the file is present
        /// and the registered path differs, all three steps run. If the path is the same but the
        /// agent is disabled, only enable runs. When uninstalling, only unregister runs.
        /// </summary>
        static void UpdateTransportAgentRegistration(this Session session, TransportAgentDefinition definition, bool isExchange2013OrHigher)
        {
            session.Log("Updating the Transport Agent registration...");

            using (var rs = session.BuildRunspace())
            {
                // What is the assembly to install it as, and does that assembly exist?
                var assemblyFullPath = session.GetAssemblyFullPath(definition);
                // A null path (no APPDIR) and a path with no file on disk both count as not
                // existing, and either one prevents registration.
                var assemblyExists = ((!string.IsNullOrWhiteSpace(assemblyFullPath)) && (File.Exists(assemblyFullPath)));

                var isUninstalling = session.IsUninstalling();

                if (assemblyExists)
                {
                    // Using a format string on this may be a bad idea because of characters inside paths
                    session.Log("The Transport Agent is installed as '" + assemblyFullPath + "'");
                }
                else if (!string.IsNullOrEmpty(assemblyFullPath))
                {
                    // Using a format string on this may be a bad idea because of characters inside paths
                    session.Log("The Transport Agent '" + assemblyFullPath + "' is not installed");
                }
                else
                {
                    session.Log("The path for the Transport Agent could not be determined");
                }

                using (var ps = rs.BuildPowerShell(session))
                {
                    // What (if any) are we currently registered as?
                    session.Log("Reading list of registered Transport Agents...");
                    var before = ps.GetAgents();
                    before.ReportTo(session);
                    // The factory class, not the identity, decides which registered agent is ours.
                    // An agent installed under another name but with the same factory is still
                    // found.
                    var agent = before.FindByFactory(definition.Factory);

                    var unregister = false;
                    var register = false;
                    var enable = false;

                    if (agent != null)
                    {
                        session.Log("The Transport Agent is currently registered:");
                        agent.ReportTo(session);

                        if (isUninstalling)
                        {
                            unregister = true;
                        }
                        else if (assemblyExists)
                        {
                            // The expected definition carries the resolved full path, so
                            // GetRegistrationStatus compares like with like and can check that the
                            // file exists.
                            var status = agent.GetRegistrationStatus(new TransportAgentDefinition(definition.Identity, assemblyFullPath, definition.Factory));
                            session.Log(string.Format("The registration status of the Transport Agent is {0}", status));

                            // Unknown is handled like IncorrectlyRegistered: the old registration
                            // is removed, and a fresh one is installed and enabled.
                            // CorrectlyRegistered leaves all three flags false.
                            if ((status == TransportAgent.RegistrationStatus.IncorrectlyRegistered) || (status == TransportAgent.RegistrationStatus.Unknown))
                            {
                                unregister = true;
                                register = true;
                                enable = true;
                            }
                            else if ((status == TransportAgent.RegistrationStatus.NotEnabled))
                            {
                                enable = true;
                            }
                        }
                        else
                        {
                            // The agent is registered but its assembly is gone from disk, so the
                            // old registration is removed without registering again.
                            unregister = true;
                        }
                    }
                    else
                    {
                        session.Log("The Transport Agent is not currently installed");

                        // A new registration happens only when the file exists and the product is
                        // not being removed.
                        if (assemblyExists && (!isUninstalling))
                        {
                            register = true;
                            enable = true;
                        }
                    }

                    // Carry out any un-registration that is required
                    if ((unregister) && (agent != null))
                    {
                        session.Log("Unregistering the Transport Agent...");
                        ps.UnregisterTransportAgent(agent.Identity);
                        // Clearing agent means the enable step can only act on an agent returned
                        // by the registration below.
                        agent = null;
                    }

                    // Carry out any registration that is required
                    if (register)
                    {
                        session.Log("Registering the Transport Agent...");
                        // Registers under definition.Identity with the full path. A null result
                        // means the cmdlet did not return exactly one object; it becomes an
                        // exception, which the public caller reports as Failure.
                        agent = ps.RegisterTransportAgent(definition, assemblyFullPath, isExchange2013OrHigher);
                        if (agent != null)
                        {
                            // Using a format string on this may be a bad idea because of characters inside paths
                            session.Log("Successfully registered Transport Agent '" + agent.Identity + "' ('" + agent.Assembly + "')");
                        }
                        else
                        {
                            throw new ApplicationException("Failed to register the Transport Agent");
                        }
                    }

                    // Carry out any enabling that is required
                    if ((enable) && (agent != null))
                    {
                        session.Log("Enabling the Transport Agent...");
                        ps.EnableTransportAgent(agent.Identity);
                    }
                }
            }

            session.Log("Completed update of the Transport Agent registration");
        }

        #endregion

        #region Helper members

        /// <summary>
        /// Opens a remote PowerShell runspace to the Exchange endpoint on this machine over HTTP,
        /// using Kerberos and no explicit credentials. The runspace is already open on return, and
        /// the caller disposes it.
        /// </summary>
        static Runspace BuildRunspace(this Session session)
        {
            var uri = new Uri("http://" + Environment.MachineName + "/powershell");
            PSCredential creds = null;
            var connInfo = new WSManConnectionInfo(uri, @"http://schemas.microsoft.com/powershell/Microsoft.Exchange", creds);
            connInfo.AuthenticationMechanism = AuthenticationMechanism.Kerberos;
            session.Log(string.Format("Creating runspace for '{0}' using Kerberos authentication...", uri));
            var rs = RunspaceFactory.CreateRunspace(connInfo);
            rs.Open();

            return rs;
        }

        /// <summary>
        /// Joins APPDIR with definition.Assembly, so C:\Program Files\App\ and Agent.dll give
        /// C:\Program Files\App\Agent.dll. If definition.Assembly is rooted, Path.Combine returns
        /// it unchanged. An empty or whitespace APPDIR gives null.
        /// </summary>
        static string GetAssemblyFullPath(this Session session, TransportAgentDefinition definition)
        {
            var installationFolder = session["APPDIR"];
            if (!string.IsNullOrWhiteSpace(installationFolder))
            {
                return Path.Combine(
                    installationFolder,
                    definition.Assembly);
            }

            return null;
        }

        /// <summary>
        /// Scans the loaded modules of every running process for the installed DLL and counts the
        /// matches. A reset is required only when at least one holder's main module is w3wp.exe.
        /// The empty catch skips any process whose modules cannot be read. An exception elsewhere
        /// is recorded, and the value found so far is returned.
        /// </summary>
        static bool IsIISResetRequired(this Session session, TransportAgentDefinition definition)
        {
            var required = false;

            try
            {
                var assemblyFullPath = session.GetAssemblyFullPath(definition);
                var assemblyExists = ((!string.IsNullOrWhiteSpace(assemblyFullPath)) && (File.Exists(assemblyFullPath)));

                if (assemblyExists)
                {
                    session.Log("The Transport Agent is installed as '{0}'", assemblyFullPath);
                }
                else if (!string.IsNullOrEmpty(assemblyFullPath))
                {
                    session.Log("The Transport Agent '{0}' is not installed", assemblyFullPath);
                }
                else
                {
                    session.Log("The path for the Transport Agent could not be determined");
                }

                if (assemblyExists)
                {
                    var locks = 0;
                    var processes = Process.GetProcesses();
                    foreach (var proc in processes)
                    {
                        try
                        {
                            foreach (ProcessModule dll in proc.Modules)
                            {
                                // Paths are compared ignoring case, as Windows file paths are.
                                if (string.Equals(dll.FileName, assemblyFullPath, StringComparison.OrdinalIgnoreCase))
                                {
                                    locks++;
                                    session.Log(string.Format("Process '{0}' ('{1}', #{2}) has a lock on the installed Transport Agent DLL", proc.ProcessName, proc.MainModule.FileName, proc.Id));

                                    // Only the file name of the main executable is compared, so a
                                    // w3wp.exe in any folder counts.
                                    if (string.Equals(Path.GetFileName(proc.MainModule.FileName), @"w3wp.exe", StringComparison.OrdinalIgnoreCase))
                                    {
                                        required = true;
                                    }
                                }
                            }
                        }
                        catch
                        {
                        }
                        finally
                        {
                            // Each Process object is disposed even when reading its modules
                            // throws.
                            proc.Dispose();
                        }
                    }

                    if (locks == 0)
                    {
                        session.Log("There were no locks found in the Transport Agent DLL");
                    }
                    else
                    {
                        if (required)
                        {
                            session.Log(string.Format("There were {0} lock(s) found, including an IIS application pool => IISRESET is required", locks));
                        }
                        else
                        {
                            session.Log(string.Format("There were {0} lock(s) found but no IIS application pools => IISRESET is not required", locks));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                session.RecordException(ex);
            }

            return required;
        }

        /// <summary>
        /// Returns true only when AI_INSTALL_MODE equals Remove, ignoring case. An empty or missing
        /// value counts as not uninstalling.
        /// </summary>
        static bool IsUninstalling(this Session session)
        {
            var uninstalling = false;

            var mode = session[@"AI_INSTALL_MODE"];
            if (!string.IsNullOrWhiteSpace(mode))
            {
                session.Log("Install mode is {0}", mode);
                uninstalling = mode.Equals("Remove", StringComparison.OrdinalIgnoreCase);
            }
            else
            {
                session.Log("Install mode is not available");
            }

            return uninstalling;
        }

        /// <summary>
        /// Keys are tested newest first, so a machine with both v15 and v14 keys reports
        /// ExchangeServer2013OrHigher. session may be null, because every log call uses ?. on it.
        /// </summary>
        static ExchangeServer GetExchangeServer(this Session session)
        {
            // Exchange 2013 version is 15.0; Exchange 2010 version is 14.0; Exchange 2007 versions is 8.0

            var server = ExchangeServer.Unknown;

            if (TestRegistryKeyExists(@"Software\Microsoft\ExchangeServer\v15"))
            {
                server = ExchangeServer.ExchangeServer2013OrHigher;
                session?.Log("Detected Exchange Server 2013 or higher installed on this computer");
            }
            else if (TestRegistryKeyExists(@"Software\Microsoft\ExchangeServer\v14"))
            {
                server = ExchangeServer.ExchangeServer2010;
                session?.Log("Detected Exchange Server 2010 installed on this computer");
            }
            else if (TestRegistryKeyExists(@"Software\Microsoft\Exchange\v8.0"))
            {
                server = ExchangeServer.ExchangeServer2007;
                session?.Log("Detected Exchange Server 2007 installed on this computer");
            }
            else
            {
                session?.Log("Exchange Server is not detected on the local computer");
            }

            return server;
        }

        /// <summary>
        /// Looks under HKEY_LOCAL_MACHINE. A missing key yields false, and so does any exception
        /// while opening the key.
        /// </summary>
        static bool TestRegistryKeyExists(string keyName)
        {
            var exists = false;

            try
            {
                using (var key = Registry.LocalMachine.OpenSubKey(keyName))
                {
                    exists = ((key != null) && (key.Name != null));
                }
            }
            catch
            {
            }

            return exists;
        }

        #endregion
    }
}
