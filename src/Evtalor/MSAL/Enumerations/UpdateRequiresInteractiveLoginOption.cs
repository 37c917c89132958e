/*
 * Whether to set, clear or keep the interactive-logon flag.
 */
namespace Evtalor.MSAL.Enumerations
{
    public enum UpdateRequiresInteractiveLoginOption
    {
		DoNotChange = 0,
		SetRequiresInteractiveLogon = 1,
		ClearRequiresInteractiveLogon = 2
	}
}
