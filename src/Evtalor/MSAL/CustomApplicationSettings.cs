namespace Evtalor.MSAL
{
	/// <summary>
	/// Settings of a custom (customer-registered) application passed to Office365Application.AcquireToken;
	/// callers use only the default settings.
	/// </summary>
	public class CustomApplicationSettings
	{
		public static CustomApplicationSettings Default { get; } = new CustomApplicationSettings();
	}
}
