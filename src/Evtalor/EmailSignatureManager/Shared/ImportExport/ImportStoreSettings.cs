/*
 * Names the database to import from and which data types to load; the database settings must not
 * be null.
 */
using Evtalor.Common;

namespace Evtalor.EmailSignatureManager.Shared.ImportExport
{
	public class ImportStoreSettings
	{
		public ImportStoreSettings(DatabaseSettings importDatabaseSettings, ImportDataTypes types)
		{
			Guard.NotNull(nameof(importDatabaseSettings), importDatabaseSettings);
			Database = importDatabaseSettings;
			Types = types;
		}

		public DatabaseSettings Database { get; }

		public ImportDataTypes Types { get; }
	}
}
