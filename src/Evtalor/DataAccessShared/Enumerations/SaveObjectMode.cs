/*
 * Save modes; Unknown is zero, so an unset value defaults to it.
 */
namespace Evtalor.DataAccessShared.Enumerations
{
	public enum SaveObjectMode
	{
		Unknown = 0,
		RecordSelected = 1,
		AlwaysAddNewRow = 2,
		LocateRecord = 3
	}
}
