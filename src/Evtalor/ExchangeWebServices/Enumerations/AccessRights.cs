namespace Evtalor.ExchangeWebServices.Enumerations
{
	/// <summary>
	/// Specifies the access rights that are available when viewing or modifying an item or folder.
	/// </summary>
	[System.Flags]
	public enum AccessRights
	{
		/// <summary>
		/// These are bit flags that combine with OR. Bit 2 is not used, so EditOwn is 8, not 4.
		/// </summary>
		None = 0,
		ReadItems = 1 << 0,
		CreateItems = 1 << 1,
		EditOwn = 1 << 3,
		DeleteOwn = 1 << 4,
		EditAll = 1 << 5,
		DeleteAll = 1 << 6,
		CreateSubFolders = 1 << 7,
		FolderOwner = 1 << 8,
		FolderContact = 1 << 9,
		FolderVisible = 1 << 10,
		FreeBusySimple = 1 << 11,
		FreeBusyDetailed = 1 << 12,
	}
}
