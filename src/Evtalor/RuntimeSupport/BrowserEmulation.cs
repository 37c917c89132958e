/*
 * Writes or deletes a per-user registry value, named after the running executable, under the
 * FEATURE_BROWSER_EMULATION feature-control key. That value is what switches the embedded browser
 * control's compatibility mode for this program on and off. Both methods follow the same shape:
 * open a logging operation tied to the caller's, read the executable name, and skip with a warning
 * when it is blank. Any exception goes to the operation's HandleException instead of reaching the
 * caller.
 */
using System;
using Microsoft.Win32;
using Evtalor.Common;
using Evtalor.Common.Singleton;

namespace Evtalor.RuntimeSupport
{
    /// <summary>
    /// A static class for enabling and disabling browser emulation for Internet Explorer.
    /// </summary>
    public static class BrowserEmulation
    {
        /// <summary>
        /// The path is relative to the current-user hive, and both methods use it, so the value
        /// written by one is the one the other removes.
        /// </summary>
        private const string KEY_NAME_FEATURE_BROWSER_EMULATION = @"SOFTWARE\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION";

        /// <summary>
        /// Enable Internet Explorer 11 emulation mode for the calling application.
        /// </summary>
        /// <param name="parentOperation">The parent operation to use for logging purposes.</param>
        public static void EmulateInternetExplorer11(OperationBase parentOperation)
        {
            using (RuntimeSupportOperation operation = new RuntimeSupportOperation(nameof(BrowserEmulation), nameof(EmulateInternetExplorer11), parentOperation))
            {
                try
                {
                    // Get the executable file name of the current executable...

                    string executableFileName = ApplicationDetails.ExecutableFileName;

                    if (!string.IsNullOrWhiteSpace(executableFileName))
                    {
                        // CreateKey is used here so the key path is created when it does not exist
                        // yet. The value name is the executable file name and its data is the
                        // fixed number 11000.
                        using (RegistryKeyEx key = RegistryKeyEx.CreateKey(RegistryHive.CurrentUser, KEY_NAME_FEATURE_BROWSER_EMULATION))
                        {
                            key.SetValue(executableFileName, 11000);
                        }

                        operation.RawData("The browser emulation for {ExecutableFileName} has been configured to IE11", executableFileName);
                    }
                    else
                    {
                        operation.Warning("There is no executable file name; unable to configure browser emulation");
                    }
                }
                catch (Exception E)
                {
                    operation.HandleException(E, "An exception occurred setting the browser emulation");
                }
            }
        }

        /// <summary>
        /// Disable Internet Explorer emulation mode for the calling application.
        /// </summary>
        /// <param name="parentOperation">The parent operation to use for logging purposes.</param>
        public static void DisableEmulation(OperationBase parentOperation)
        {
            using (RuntimeSupportOperation operation = new RuntimeSupportOperation(nameof(BrowserEmulation), nameof(DisableEmulation), parentOperation))
            {
                try
                {
                    // Get the executable file name of the current executable...

                    string executableFileName = ApplicationDetails.ExecutableFileName;

                    if (!string.IsNullOrWhiteSpace(executableFileName))
                    {
                        // Opened writable (the true argument) because a value is deleted. Unlike
                        // the enable path, this does not create the key.
                        using (RegistryKeyEx key = RegistryKeyEx.OpenKey(RegistryHive.CurrentUser, KEY_NAME_FEATURE_BROWSER_EMULATION, true))
                        {
                            // When the key was never created there is nothing to remove, so the
                            // method finishes quietly. The success message below is still logged
                            // in that case.
                            if (key != null)
                                key.DeleteValue(executableFileName);
                        }

                        operation.RawData("The browser emulation for {ExecutableFileName} has been disabled", executableFileName);
                    }
                    else
                    {
                        operation.Warning("There is no executable file name; unable to disable browser emulation");
                    }
                }
                catch (Exception E)
                {
                    operation.HandleException(E, "An exception occurred disabling the browser emulation");
                }
            }
        }
    }
}
