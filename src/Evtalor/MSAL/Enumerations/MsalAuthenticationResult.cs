/*
 * Outcomes of an authentication attempt; Success is the default value 0.
 */
namespace Evtalor.MSAL.Enumerations
{
	public enum MsalAuthenticationResult
	{
		Success,
		UserInteractionRequired,
		AuthenticationCancelled,
		ForceInteractiveLogon,
		Failed
	}
}
