/*
 * Bit flags that combine to set folder-search options; None, at 0, sets no option.
 */
namespace Evtalor.ExchangeWebServices.Enumerations
{
	#region FindFoldersFlags Enumeration

	[System.Flags]
	public enum FindFoldersFlags
	{
		None = 0,
		IncludSubFolders = 1 << 0,
		CanUseDeepTraversal = 1 << 1,
		OpenRoamingSettingsRootFolder = 1 << 2,
		OpenOutlookAccountCloudSettings = 1 << 3,
	}
	#endregion
}
