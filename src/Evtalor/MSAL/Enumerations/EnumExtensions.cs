/*
 * Turns each member of three token-related enums into a fixed English name for text output. The
 * name is the member's own identifier. Any value that is not a declared member gives "<Unknown>".
 */
using Evtalor.MSAL.Enumerations;

namespace Evtalor.MSAL.Enumerations
{
	public static class EnumExtensions
	{
		/// <summary>
		/// This differs from Enum.ToString for undefined values: (AcquireTokenMethod)99 gives
		/// "&lt;Unknown&gt;" here, but "99" from ToString.
		/// </summary>
		public static string ToEnglishName(this AcquireTokenMethod method)
		{
			switch (method)
			{
				case AcquireTokenMethod.AsApplication: return "AsApplication";
				case AcquireTokenMethod.Prompt: return "Prompt";
				case AcquireTokenMethod.PromptWithConsent: return "PromptWithConsent";
				case AcquireTokenMethod.PromptWithForceLogin: return "PromptWithForceLogin";
				case AcquireTokenMethod.PromptWithSingleSignOn: return "PromptWithSingleSignOn";
				case AcquireTokenMethod.Silent: return "Silent";
				case AcquireTokenMethod.SilentWithForceReresh: return "SilentWithForceReresh";

				// A new enum member that is not added here falls through to this case. It then
				// shows as "<Unknown>" and not by its name.
				default: return "<Unknown>";
			}
		}

		/// <summary>
		/// Covers all five declared outcomes. The default case is reached only for values cast from
		/// integers outside the range 0 to 4.
		/// </summary>
		public static string ToEnglishName(this MsalAuthenticationResult value)
		{
			switch (value)
			{
				case MsalAuthenticationResult.AuthenticationCancelled: return "AuthenticationCancelled";
				case MsalAuthenticationResult.Failed: return "Failed";
				case MsalAuthenticationResult.ForceInteractiveLogon: return "ForceInteractiveLogon";
				case MsalAuthenticationResult.Success: return "Success";
				case MsalAuthenticationResult.UserInteractionRequired: return "UserInteractionRequired";

				default: return "<Unknown>";
			}
		}

		/// <summary>
		/// Values 0, 1 and 2 map to names. Any other integer cast to this enum gives
		/// "&lt;Unknown&gt;".
		/// </summary>
		public static string ToEnglishName(this UpdateRequiresInteractiveLoginOption value)
		{
			switch (value)
			{
				case UpdateRequiresInteractiveLoginOption.ClearRequiresInteractiveLogon: return "ClearRequiresInteractiveLogon";
				case UpdateRequiresInteractiveLoginOption.DoNotChange: return "DoNotChange";
				case UpdateRequiresInteractiveLoginOption.SetRequiresInteractiveLogon: return "SetRequiresInteractiveLogon";

				default: return "<Unknown>";
			}
		}
	}
}
