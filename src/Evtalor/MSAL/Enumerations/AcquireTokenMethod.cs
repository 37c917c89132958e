/*
 * Lists the ways a token can be requested and maps them to the MSAL Prompt value and to a
 * silent-login check.
 */
using Microsoft.Identity.Client;

namespace Evtalor.MSAL.Enumerations
{
	public enum AcquireTokenMethod
	{
		AsApplication,
		Prompt,
		PromptWithSingleSignOn,
		PromptWithForceLogin,
		PromptWithConsent,

		Silent,
		SilentWithForceReresh,
	}
}
namespace Evtalor.MSAL.Enumerations
{
	internal static class AcquireTokenMethodExtensions
	{
		/// <summary>
		/// Only force-login and consent map to a specific prompt; every other value, including
		/// Prompt and PromptWithSingleSignOn, gives Prompt.NoPrompt.
		/// </summary>
		internal static Prompt ToPrompt(this AcquireTokenMethod method)
		{
			switch (method)
			{
				case AcquireTokenMethod.PromptWithForceLogin: return Prompt.ForceLogin;
				case AcquireTokenMethod.PromptWithConsent: return Prompt.Consent;
				default: return Prompt.NoPrompt;
			}
		}

		public static bool IsSilentUserLogin(this AcquireTokenMethod method)
		{
			return ((method == AcquireTokenMethod.Silent) || (method == AcquireTokenMethod.SilentWithForceReresh));
		}
	}
}
