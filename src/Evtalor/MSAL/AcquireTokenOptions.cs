namespace Evtalor.MSAL
{
	/// <summary>
	/// Options of a token request made through Office365Application.AcquireToken; the defaults are
	/// the only ones callers use.
	/// </summary>
	public class AcquireTokenOptions
	{
	}
}
