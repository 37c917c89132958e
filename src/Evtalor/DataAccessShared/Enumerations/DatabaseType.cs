/*
 * Lists the database kinds this layer recognizes and gives each a display name through an
 * extension method.
 */
namespace Evtalor.DataAccessShared.Enumerations
{
	public enum DatabaseType
	{
		Unknown = 0,
		Access = 1,
		SQLServer = 2,
		VistaDB = 3,
		Oracle = 4
	}


	public static class EnumFormat
	{
		public static string ToEnglishName(this DatabaseType value)
		{
			switch (value)
			{
				case DatabaseType.Access:
					return "Access";

				case DatabaseType.Oracle:
					return "Oracle";

				case DatabaseType.SQLServer:
					return "SQL Server";

				case DatabaseType.VistaDB:
					return "VistaDB";

				// Unknown and any value outside the list, such as a cast integer, display as
				// "<Unknown>".
				default:
					return "<Unknown>";
			}
		}
	}
}
