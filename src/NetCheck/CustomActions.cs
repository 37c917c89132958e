/*
 * Installer custom actions that stop setup when the machine's .NET Framework 4 release is too old.
 * Each of the two entry points logs its progress and calls DetermineInstallState, which reads the
 * Release value from the registry. On NotInstalled the entry point shows an error through
 * DisplayErrorMessage and returns Failure; otherwise it returns Success. An exception inside
 * either entry point is also shown as an error and returns Failure. The two entry points differ
 * only in the message text.
 */
using System;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;


namespace NetCheck
{
    public class CustomActions
    {
        public enum FrameworkInstallState { Installed, NotInstalled };

        // VerifyInstallStateStandalone
        [CustomAction]
        public static ActionResult VerifyInstallStateStandalone(Session session)
        {
            // Starts as NotExecuted, but every path below, including the catch, replaces it with
            // Success or Failure.
            ActionResult result = ActionResult.NotExecuted;
            session.Log("Begin VerifyInstallStateStandalone");
            try
            {
                session.Log("Determining the install state for .NET Framework 4.7.2...");
                FrameworkInstallState installState = DetermineInstallState();
                session.Log("The status of the framework is: {0}", installState.ToString());
                if (installState.Equals(FrameworkInstallState.NotInstalled))
                {
                    string renderingErrorText = String.Format("This product requires .NET Framework v4.7.2 or higher to be installed.");
                    DisplayErrorMessage(session, renderingErrorText);
                    result = ActionResult.Failure;
                }
                else
                {
                    result = ActionResult.Success;
                }
            }
            catch (Exception ex)
            {
                DisplayErrorMessage(session, "Failed to determine installation state of .NET Framework 4.7.2: " + ex.Message);
                result = ActionResult.Failure;
            }
            session.Log("End VerifyInstallStateStandalone");
            return result;
        }



        // VerifyInstallState
        [CustomAction]
        public static ActionResult VerifyInstallState(Session session)
        {
            ActionResult result = ActionResult.NotExecuted;
            session.Log("Begin VerifyInstallState");
            try
            {
                session.Log("Determining the install state for .NET Framework 4.7.2...");
                FrameworkInstallState installState = DetermineInstallState();
                session.Log("The status of the framework is: {0}", installState.ToString());
                if (installState.Equals(FrameworkInstallState.NotInstalled))
                {
                    // The check is the same as in the standalone action; only this longer message,
                    // which lists the supported server versions, differs.
                    string renderingErrorText = "This product requires .NET Framework v4.7.2 or higher. However, it is not possible to install or upgrade the current version of the .NET Framework because it is not compatible with the installed version of Exchange Server. " + Environment.NewLine + Environment.NewLine + "The supported versions of Exchange Server are:" + Environment.NewLine + Environment.NewLine + "- Exchange Server 2019 RTM and later" + Environment.NewLine + "- Exchange Server 2016 CU11 and later" + Environment.NewLine + "- Exchange Server 2013 CU21 and later" + Environment.NewLine + Environment.NewLine + "Please upgrade Exchange Server and then complete the installation of this product.";
                    DisplayErrorMessage(session, renderingErrorText);
                    result = ActionResult.Failure;
                }
                else
                {
                    result = ActionResult.Success;
                }
            }
            catch (Exception ex)
            {
                DisplayErrorMessage(session, "Failed to determine installation state of .NET Framework 4.7.2: " + ex.Message);
                result = ActionResult.Failure;
            }
            session.Log("End VerifyInstallState");
            return result;
        }



        // DetermineInstallState
        public static FrameworkInstallState DetermineInstallState()
        {
            // Stays false on every failure path, so a missing key, a missing value or an exception
            // all end as NotInstalled.
            bool found = false;
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full"))
                {
                    if (key != null)
                    {
                        // The default 0 is returned when the Release value is absent, and 0 then
                        // fails the threshold below.
                        object value = key.GetValue("Release", 0);
                        UInt32 release = Convert.ToUInt32(value);
                        // The threshold is inclusive: Release 461808 or 461814 gives Installed,
                        // while 461807 or the default 0 gives NotInstalled.
                        found = (release >= 461808);
                    }
                }
            }
            catch {}
            return found ? FrameworkInstallState.Installed : FrameworkInstallState.NotInstalled;
        }


        /// <summary>
        /// Sends the text to the installer session as an error message, so it is recorded in the
        /// session's message handling rather than thrown.
        /// </summary>
        private static void DisplayErrorMessage(Session session, string text)
        {
            // Error is the message type, and the Warning icon flag is OR-ed into the same value.
            var messageType = InstallMessage.Error | (InstallMessage)MessageIcon.Warning;
            // A Record with zero fields still has field 0, and its format string here is the whole
            // message text.
            var record = new Record(0) { FormatString = text };
            session.Message(messageType, record);
        }

    }
}
