using System.ServiceProcess;
using Evtalor.Common;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory;
using Evtalor.RuntimeSupport.Operations;
using Evtalor.EmailSignatureManager.Shared.Operations;

namespace Evtalor.EmailSignatureManager.Shared
{
	/// <summary>
	/// Contains general-purpose support methods for the Email Signature Manager application set
	/// </summary>
	public static class SignUtilities
	{
		#region Private Members

		/// <summary>
		/// These fields are never assigned in this code.
		/// </summary>
		private static string CurrentUserName;
		private static string CurrentComputerName;

		#endregion

		#region Constants

		/// <summary>
		/// Key for the setting that indicates the version of the configuration.
		/// </summary>
		internal const string KEY_VERSION = "VERSION";

		/// <summary>
		/// Key for the setting that indicates whether the configuration is enabled/active.
		/// </summary>
		internal const string KEY_ACTIVE = "ACTIVE";

		/// <summary>
		/// Key for the setting that indicates the start of the configuration's schedule.
		/// </summary>
		internal const string KEY_SCHEDULE_START = "SCHEDULE_START";

		/// <summary>
		/// Key for the setting that marks the end of the configuration's schedule, paired with
		/// KEY_SCHEDULE_START.
		/// </summary>
		internal const string KEY_SCHEDULE_END = "SCHEDULE_END";

        /// <summary>
        /// Key for the setting that indicates where output images should be created (i.e. in the
        /// preamble or the body of the email).
        /// </summary>
        internal const string KEY_APPEND_TO = "APPEND_TO";

        /// <summary>
		/// Recognised value for boolean 'true' settings that are stored as <see cref="T:System.Char"/> values 
		/// </summary>
		public const string BOOLEAN_VALUE_TRUE = "1";

		/// <summary>
		/// Recognised value for boolean 'false' settings that are stored as <see cref="T:System.Char"/> values 
		/// </summary>
		public const string BOOLEAN_VALUE_FALSE = "0";

				#endregion

		#region Methods

		/// <summary>
		/// The current user as DOMAIN\user, as recorded in the Created_By/Modified_By audit columns.
		/// </summary>
		public static string GetCurrentUserName()
		{
			if (CurrentUserName == null)
			{
				CurrentUserName = string.IsNullOrEmpty(System.Environment.UserDomainName)
					? System.Environment.UserName
					: System.Environment.UserDomainName + "\\" + System.Environment.UserName;
			}
			return CurrentUserName;
		}

		public static string GetCurrentComputerName()
		{
			if (CurrentComputerName == null)
			{
				CurrentComputerName = System.Environment.MachineName;
			}
			return CurrentComputerName;
		}

		/// <summary>
		/// Splits a packed "&lt;key=value&gt;&lt;key=value&gt;" string into its "key=value" entries; null for null or
		/// text that is not in that form, an empty array for an empty string.
		/// </summary>
		public static string[] SplitDataString(string data)
		{
			if (data == null)
			{
				return null;
			}
			var entries = new System.Collections.Generic.List<string>();
			int index = 0;
			while (index < data.Length)
			{
				int start = data.IndexOf('<', index);
				if (start == -1)
				{
					break;
				}
				int end = data.IndexOf('>', start + 1);
				if (end == -1)
				{
					return null;
				}
				entries.Add(data.Substring(start + 1, end - start - 1));
				index = end + 1;
			}
			if (entries.Count == 0 && data.Trim().Length > 0)
			{
				return null;
			}
			return entries.ToArray();
		}

		#endregion
	}
}
