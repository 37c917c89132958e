/*
 * Bundles an export's settings, the source database settings and the raw database bytes; the
 * constructor rejects a null in any of the three and keeps the references it is given.
 */
using System.Xml.Serialization;
using Evtalor.Common;

namespace Evtalor.EmailSignatureManager.Shared.ImportExport
{
	public class ExportStoreEngine
	{
		private readonly ExportSettings _exportSettings;
		private readonly DatabaseSettings _sourceSettings;
		private readonly byte[] _databaseData;

		public ExportStoreEngine(ExportSettings exportSettings, DatabaseSettings sourceSettings, byte[] databaseData)
		{
			Guard.NotNull(nameof(exportSettings), exportSettings);
			Guard.NotNull(nameof(sourceSettings), sourceSettings);
			Guard.NotNull(nameof(databaseData), databaseData);
			this._exportSettings = exportSettings;
			this._sourceSettings = sourceSettings;
			this._databaseData = databaseData;
		}
	}
}
