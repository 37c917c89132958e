using System;
using System.Configuration;
using System.Net;
using System.Reflection;
using Evtalor.Common;
using Evtalor.Common.Singleton;

namespace Evtalor.RuntimeSupport
{
    /// <summary>Small conversions used by the runtime support and Outlook libraries.</summary>
    public static class Utilities
    {
        /// <summary>
        /// Reads a switch or setting value as a boolean, as <see cref="AppCommandLineArguments.ConvertArgToBoolean"/> does
        /// (true/1/yes/y/on are true, any other value false); a missing or blank value gives <paramref name="defaultValue"/>.
        /// </summary>
        public static bool ConvertArgToBoolean(this string value, bool defaultValue = false)
        {
            return AppCommandLineArguments.ConvertArgToBoolean(value, defaultValue);
        }

        /// <summary>The bytes as upper-case hex digits, two per byte, first byte first.</summary>
        public static string EncodeToHexString(this byte[] data)
        {
            return data.ToOctetString(null);
        }

        /// <summary>A copy of <paramref name="length"/> bytes of <paramref name="data"/>, starting at <paramref name="offset"/>.</summary>
        public static byte[] GetBytes(this byte[] data, int offset, int length)
        {
            var result = new byte[length];
            Array.Copy(data, offset, result, 0, length);
            return result;
        }

        /// <summary>
        /// The bytes of <paramref name="target"/> with <paramref name="insert"/> placed at <paramref name="index"/>: either
        /// over the bytes there (<paramref name="overwrite"/>, growing the array if it runs past the end) or shifting them on.
        /// </summary>
        public static byte[] InsertBytes(byte[] target, byte[] insert, int index, bool overwrite = false)
        {
            int length = overwrite ? Math.Max(target.Length, index + insert.Length) : target.Length + insert.Length;
            var result = new byte[length];
            Array.Copy(target, 0, result, 0, Math.Min(index, target.Length));
            Array.Copy(insert, 0, result, index, insert.Length);
            int resumeAt = overwrite ? index + insert.Length : index;
            if (resumeAt < target.Length)
            {
                Array.Copy(target, resumeAt, result, index + insert.Length, target.Length - resumeAt);
            }

            return result;
        }

        /// <summary>
        /// Credentials for a Windows account given as "DOMAIN\user", "user@domain" or a plain user name; the domain, when
        /// given, is kept apart from the user name.
        /// </summary>
        public static ICredentials GetCredentials(string account, string password)
        {
            int slash = account?.IndexOf('\\') ?? -1;
            if (slash > 0)
            {
                return new NetworkCredential(account.Substring(slash + 1), password, account.Substring(0, slash));
            }

            int at = account?.LastIndexOf('@') ?? -1;
            if (at > 0)
            {
                return new NetworkCredential(account.Substring(0, at), password, account.Substring(at + 1));
            }

            return new NetworkCredential(account, password);
        }

        /// <summary>The text form of an identifier, as kept in the ID columns of the database ("{xxxxxxxx-...}").</summary>
        public static string ConvertGuidToId(this Guid value)
        {
            return value.ToString("B");
        }

        /// <summary>The identifier held in an ID text (any form Guid accepts); Guid.Empty if it is blank or not an identifier.</summary>
        public static Guid ConvertIdToGuid(this string value)
        {
            return Guid.TryParse(value, out Guid result) ? result : Guid.Empty;
        }

        /// <summary>
        /// Sets the .NET "useUnsafeHeaderParsing" switch (system.net/settings/httpWebRequest) of the running process, so that
        /// HTTP responses with slightly malformed headers are accepted. Returns false if the setting could not be changed.
        /// </summary>
        public static bool ToggleAllowUnsafeHeaderParsing(bool enable, OperationBase parentOperation)
        {
            try
            {
                Type settingsType = typeof(System.Net.Configuration.SettingsSection).Assembly.GetType("System.Net.Configuration.SettingsSectionInternal");
                object section = settingsType?.InvokeMember("Section", BindingFlags.Static | BindingFlags.GetProperty | BindingFlags.NonPublic, null, null, new object[0]);
                FieldInfo field = settingsType?.GetField("useUnsafeHeaderParsing", BindingFlags.NonPublic | BindingFlags.Instance);
                if (section == null || field == null)
                {
                    parentOperation?.Warning("The unsafe header parsing setting is not available in this runtime");
                    return false;
                }

                field.SetValue(section, enable);
                parentOperation?.Debug("Unsafe header parsing is now {0}", enable ? "allowed" : "not allowed");
                return true;
            }
            catch (Exception ex) when (ex is TargetInvocationException || ex is MemberAccessException || ex is ConfigurationException)
            {
                parentOperation?.Warning("Failed to change the unsafe header parsing setting: {0}", ex.Message);
                return false;
            }
        }

        /// <summary>The HTTP user agent of the running application.</summary>
        public static string GetUserAgent()
        {
            return ApplicationDetails.Instance.UserAgent;
        }
    }
}
