/*
 * Extension helpers that turn enum values into display text and answer yes/no questions from enum
 * settings. Most name methods are switch statements returning a fixed label per member and
 * "<Unknown>" for any value not listed, including integers cast to the enum; the
 * ServiceControllerStatus one returns "Unknown" without brackets. Some labels are spelled-out
 * words and others come from nameof, so they match the member identifiers. UserAccountControlFlags
 * values are split into their individual set flags and joined, with a private single-flag overload
 * doing the naming. The methods share no state.
 */
namespace Evtalor.RuntimeSupport.Enumerations
{
    using System;
    using System.ServiceProcess;
    using System.Text;

    public static class EnumExtensions
    {
        /// <summary>
        /// True and False map directly. Any other TripleState value yields defaultIfUnknown, e.g.
        /// ToBoolean(value, true) returns true in that case.
        /// </summary>
        public static bool ToBoolean(this TripleState value, bool defaultIfUnknown = false)
        {
            if (value == TripleState.True)
            {
                return true;
            }
            if (value == TripleState.False)
            {
                return false;
            }
            return defaultIfUnknown;
        }

        /// <summary>
        /// Uses bool.TrueString and bool.FalseString, so the labels are "True" and "False".
        /// </summary>
        public static string ToEnglishName(this TripleState value)
        {
            return ToEnglishName(value, bool.TrueString, bool.FalseString);
        }

        /// <summary>
        /// The caller's labels cover only True and False, e.g. "Yes" and "No". Any other value
        /// still returns "&lt;Unknown&gt;", ignoring both.
        /// </summary>
        public static string ToEnglishName(this TripleState value, string trueString, string falseString)
        {
            if (value == TripleState.True)
            {
                return trueString;
            }
            if (value == TripleState.False)
            {
                return falseString;
            }
            return "<Unknown>";
        }

        /// <summary>
        /// Returns display names with spaces and punctuation, not member names. Members missing
        /// from the switch fall to "&lt;Unknown&gt;", so a new Products member needs its own case
        /// here.
        /// </summary>
        public static string ToEnglishName(this Products product)
        {
            switch (product)
            {
                case Products.FolderPermissionsManager:
                    return "Folder Permissions Manager";
                case Products.OutOfOfficeManager:
                    return "Out-of-Office Manager";
                case Products.AutoArchiveManager:
                    return "AutoArchive Manager";
                case Products.MailboxManager:
                    return "Mailbox Manager";
                case Products.EmailSignatureManager:
                    return "Email Signature Manager";
                case Products.OutOfOfficeExtender:
                    return "Out-of-Office Extender";
                case Products.LOOK:
                    return "LOOK";
                case Products.LOOKWEB:
                    return "LOOK.WEB";
                case Products.ExchangeConnector:
                    return "Exchange COnnector";
                default:
                    return "<Unknown>";
            }
        }

        /// <summary>
        /// Labels only the bitness; any value other than the two listed reports "&lt;Unknown&gt;".
        /// </summary>
        public static string ToEnglishName(this ExecutableType value)
        {
            switch (value)
            {
                case ExecutableType.Exe32Bit:
                    return "32-bit";
                case ExecutableType.Exe64Bit:
                    return "64-bit";
                default:
                    return "<Unknown>";
            }
        }

        /// <summary>
        /// nameof makes each label the member's identifier and keeps it in step with renames.
        /// Unlike ToString, an undefined value gives "&lt;Unknown&gt;" rather than its number.
        /// </summary>
        public static string ToEnglishName(this NetworkStreamHandlerRunResult value)
        {
            switch (value)
            {
                case NetworkStreamHandlerRunResult.CallbackRequestedExit:
                    return nameof(NetworkStreamHandlerRunResult.CallbackRequestedExit);
                case NetworkStreamHandlerRunResult.ConnectionClosedNormally:
                    return nameof(NetworkStreamHandlerRunResult.ConnectionClosedNormally);
                case NetworkStreamHandlerRunResult.MaximumDataSizeExceeded:
                    return nameof(NetworkStreamHandlerRunResult.MaximumDataSizeExceeded);
                case NetworkStreamHandlerRunResult.SocketException:
                    return nameof(NetworkStreamHandlerRunResult.SocketException);
                case NetworkStreamHandlerRunResult.ThreadAbortException:
                    return nameof(NetworkStreamHandlerRunResult.ThreadAbortException);
                case NetworkStreamHandlerRunResult.TimeoutExceeded:
                    return nameof(NetworkStreamHandlerRunResult.TimeoutExceeded);
                case NetworkStreamHandlerRunResult.UnexpectedException:
                    return nameof(NetworkStreamHandlerRunResult.UnexpectedException);
                default:
                    return "<Unknown>";
            }
        }

        /// <summary>
        /// Decides whether a boolean should be written under a given setting. ValueIsTrue writes
        /// only true values, ValueIsFalse writes only false values, and any other setting always
        /// writes.
        /// </summary>
        public static bool ShouldWrite(this OnlyWriteBooleanWhen onlyWhen, bool valueToWrite)
        {
            if (onlyWhen == OnlyWriteBooleanWhen.ValueIsTrue)
            {
                return valueToWrite;
            }
            // With onlyWhen ValueIsFalse and valueToWrite true this is !(true && true) = false;
            // with valueToWrite false it is !(true && false) = true.
            return !(onlyWhen == OnlyWriteBooleanWhen.ValueIsFalse && valueToWrite);
        }

        /// <summary>
        /// Returns the root key names in the form used in full registry paths.
        /// </summary>
        public static string ToEnglishName(this Microsoft.Win32.RegistryHive value)
        {
            switch (value)
            {
                case Microsoft.Win32.RegistryHive.ClassesRoot:
                    return "HKEY_CLASSES_ROOT";
                case Microsoft.Win32.RegistryHive.CurrentConfig:
                    return "HKEY_CURRENT_CONFIG";
                case Microsoft.Win32.RegistryHive.CurrentUser:
                    return "HKEY_CURRENT_USER";
                case Microsoft.Win32.RegistryHive.DynData:
                    return "HKEY_DYN_DATA";
                case Microsoft.Win32.RegistryHive.LocalMachine:
                    return "HKEY_LOCAL_MACHINE";
                case Microsoft.Win32.RegistryHive.PerformanceData:
                    return "HKEY_PERFORMANCE_DATA";
                case Microsoft.Win32.RegistryHive.Users:
                    return "HKEY_USERS";
                default:
                    return "<Unknown>";
            }
        }

        /// <summary>
        /// The labels differ from the member names (Use32BitView becomes "Open32BitView"), so they
        /// cannot be fed back through Enum.Parse.
        /// </summary>
        public static string ToEnglishName(this OpenRegistryKeyOption value)
        {
            switch (value)
            {
                case OpenRegistryKeyOption.None:
                    return "None";
                case OpenRegistryKeyOption.Use32BitView:
                    return "Open32BitView";
                case OpenRegistryKeyOption.Use64BitView:
                    return "Open64BitView";
                default:
                    return "<Unknown>";
            }
        }

        /// <summary>
        /// Identifier text via nameof, including the lower-case krbtgt; unlisted values give
        /// "&lt;Unknown&gt;".
        /// </summary>
        public static string ToEnglishName(this WellKnownAccountType value)
        {
            switch (value)
            {
                case WellKnownAccountType.Administrator:
                    return nameof(WellKnownAccountType.Administrator);
                case WellKnownAccountType.CertPublishers:
                    return nameof(WellKnownAccountType.CertPublishers);
                case WellKnownAccountType.DomainAdmins:
                    return nameof(WellKnownAccountType.DomainAdmins);
                case WellKnownAccountType.DomainComputers:
                    return nameof(WellKnownAccountType.DomainComputers);
                case WellKnownAccountType.DomainControllers:
                    return nameof(WellKnownAccountType.DomainControllers);
                case WellKnownAccountType.DomainGuests:
                    return nameof(WellKnownAccountType.DomainGuests);
                case WellKnownAccountType.DomainUsers:
                    return nameof(WellKnownAccountType.DomainUsers);
                case WellKnownAccountType.EnterpriseAdmins:
                    return nameof(WellKnownAccountType.EnterpriseAdmins);
                case WellKnownAccountType.GroupPolicyCreatorOwners:
                    return nameof(WellKnownAccountType.GroupPolicyCreatorOwners);
                case WellKnownAccountType.Guest:
                    return nameof(WellKnownAccountType.Guest);
                case WellKnownAccountType.krbtgt:
                    return nameof(WellKnownAccountType.krbtgt);
                case WellKnownAccountType.RASAndIASServers:
                    return nameof(WellKnownAccountType.RASAndIASServers);
                case WellKnownAccountType.SchemaAdmins:
                    return nameof(WellKnownAccountType.SchemaAdmins);
                default:
                    return "<Unknown>";
            }
        }

        /// <summary>
        /// The public entry always takes the combined path, so even a single-flag value is named
        /// through the loop.
        /// </summary>
        public static string ToEnglishName(this UserAccountControlFlags value)
        {
            return ToEnglishName(value, true);
        }

        /// <summary>
        /// With isCombined true, value is split into flags and each is named by the single-flag
        /// switch below, which runs when isCombined is false.
        /// </summary>
        private static string ToEnglishName(this UserAccountControlFlags value, bool isCombined)
        {
            if (isCombined)
            {
                var builder = new StringBuilder();
                // Enum.GetValues yields members in ascending unsigned order, so names appear in
                // that order however the flags were combined.
                foreach (UserAccountControlFlags flag in Enum.GetValues(typeof(UserAccountControlFlags)))
                {
                    // A flag counts only if all of its bits are set in value. None is skipped
                    // because a zero-valued member would pass this test for every input. Bits that
                    // match no member are dropped.
                    if (flag != UserAccountControlFlags.None && (value & flag) == flag)
                    {
                        // Recursing with false reaches the switch, which names exactly one member.
                        var name = ToEnglishName(flag, false);
                        // AppendIfNotEmpty places " | " between names; e.g. ACCOUNTDISABLE and
                        // NORMAL_ACCOUNT both set give their two names joined by " | ".
                        builder.AppendIfNotEmpty(" | ", false).Append(name);
                    }
                }
                // No flag matched: value is None or holds only bits without a named member.
                if (builder.Length == 0)
                {
                    return "<Unknown>";
                }
                return builder.ToString();
            }

            // Reached only with isCombined false; a value that is not exactly one listed member
            // matches no case and gives "<Unknown>".
            switch (value)
            {
                case UserAccountControlFlags.ADS_UF_ACCOUNTDISABLE:
                    return nameof(UserAccountControlFlags.ADS_UF_ACCOUNTDISABLE);
                case UserAccountControlFlags.ADS_UF_DONT_EXPIRE_PASSWD:
                    return nameof(UserAccountControlFlags.ADS_UF_DONT_EXPIRE_PASSWD);
                case UserAccountControlFlags.ADS_UF_DONT_REQUIRE_PREAUTH:
                    return nameof(UserAccountControlFlags.ADS_UF_DONT_REQUIRE_PREAUTH);
                case UserAccountControlFlags.ADS_UF_ENCRYPTED_TEXT_PASSWORD_ALLOWED:
                    return nameof(UserAccountControlFlags.ADS_UF_ENCRYPTED_TEXT_PASSWORD_ALLOWED);
                case UserAccountControlFlags.ADS_UF_HOMEDIR_REQUIRED:
                    return nameof(UserAccountControlFlags.ADS_UF_HOMEDIR_REQUIRED);
                case UserAccountControlFlags.ADS_UF_INTERDOMAIN_TRUST_ACCOUNT:
                    return nameof(UserAccountControlFlags.ADS_UF_INTERDOMAIN_TRUST_ACCOUNT);
                case UserAccountControlFlags.ADS_UF_LOCKOUT:
                    return nameof(UserAccountControlFlags.ADS_UF_LOCKOUT);
                case UserAccountControlFlags.ADS_UF_MNS_LOGON_ACCOUNT:
                    return nameof(UserAccountControlFlags.ADS_UF_MNS_LOGON_ACCOUNT);
                case UserAccountControlFlags.ADS_UF_NORMAL_ACCOUNT:
                    return nameof(UserAccountControlFlags.ADS_UF_NORMAL_ACCOUNT);
                case UserAccountControlFlags.ADS_UF_NOT_DELEGATED:
                    return nameof(UserAccountControlFlags.ADS_UF_NOT_DELEGATED);
                case UserAccountControlFlags.ADS_UF_PASSWD_CANT_CHANGE:
                    return nameof(UserAccountControlFlags.ADS_UF_PASSWD_CANT_CHANGE);
                case UserAccountControlFlags.ADS_UF_PASSWD_NOTREQD:
                    return nameof(UserAccountControlFlags.ADS_UF_PASSWD_NOTREQD);
                case UserAccountControlFlags.ADS_UF_PASSWORD_EXPIRED:
                    return nameof(UserAccountControlFlags.ADS_UF_PASSWORD_EXPIRED);
                case UserAccountControlFlags.ADS_UF_SCRIPT:
                    return nameof(UserAccountControlFlags.ADS_UF_SCRIPT);
                case UserAccountControlFlags.ADS_UF_SERVER_TRUST_ACCOUNT:
                    return nameof(UserAccountControlFlags.ADS_UF_SERVER_TRUST_ACCOUNT);
                case UserAccountControlFlags.ADS_UF_SMARTCARD_REQUIRED:
                    return nameof(UserAccountControlFlags.ADS_UF_SMARTCARD_REQUIRED);
                case UserAccountControlFlags.ADS_UF_TEMP_DUPLICATE_ACCOUNT:
                    return nameof(UserAccountControlFlags.ADS_UF_TEMP_DUPLICATE_ACCOUNT);
                case UserAccountControlFlags.ADS_UF_TRUSTED_FOR_DELEGATION:
                    return nameof(UserAccountControlFlags.ADS_UF_TRUSTED_FOR_DELEGATION);
                case UserAccountControlFlags.ADS_UF_TRUSTED_TO_AUTHENTICATE_FOR_DELEGATION:
                    return nameof(UserAccountControlFlags.ADS_UF_TRUSTED_TO_AUTHENTICATE_FOR_DELEGATION);
                case UserAccountControlFlags.ADS_UF_USE_DES_KEY_ONLY:
                    return nameof(UserAccountControlFlags.ADS_UF_USE_DES_KEY_ONLY);
                case UserAccountControlFlags.ADS_UF_WORKSTATION_TRUST_ACCOUNT:
                    return nameof(UserAccountControlFlags.ADS_UF_WORKSTATION_TRUST_ACCOUNT);
                default:
                    return "<Unknown>";
            }
        }

        /// <summary>
        /// Declared without this, so it is called as EnumExtensions.ToEnglishName(status) rather
        /// than as an extension. Pending states read as two words, e.g. StopPending becomes "Stop
        /// Pending".
        /// </summary>
        public static string ToEnglishName(
            ServiceControllerStatus value)
        {
            switch (value)
            {
                case ServiceControllerStatus.ContinuePending:
                    return "Continue Pending";
                case ServiceControllerStatus.Paused:
                    return "Paused";
                case ServiceControllerStatus.PausePending:
                    return "Pause Pending";
                case ServiceControllerStatus.Running:
                    return "Running";
                case ServiceControllerStatus.StartPending:
                    return "Start Pending";
                case ServiceControllerStatus.Stopped:
                    return "Stopped";
                case ServiceControllerStatus.StopPending:
                    return "Stop Pending";
                default:
                    // This fallback has no angle brackets, unlike the other methods in this class.
                    return "Unknown";
            }
        }
    }
}
