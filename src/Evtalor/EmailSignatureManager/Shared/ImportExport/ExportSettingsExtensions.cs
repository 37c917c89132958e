/*
 * Chainable checks on ExportSettings: each returns the same instance when the required export file
 * or working folder is set, and throws ExportException naming the missing item otherwise.
 */
using Evtalor.Common;

namespace Evtalor.EmailSignatureManager.Shared.ImportExport
{
	public static class ExportSettingsExtensions
	{
		public static ExportSettings EnsureExportFile(this ExportSettings settings)
		{
			Guard.NotNull(settings);
			if (settings.ExportFile != null)
				return settings;
			throw new ExportException("The Export File has not been specified");
		}

		public static ExportSettings EnsureWorkingFolder(this ExportSettings settings)
		{
			Guard.NotNull(settings);
			if (settings.WorkingFolder != null)
				return settings;
			throw new ExportException("The Working Folder has not been specified");
		}
	}
}
