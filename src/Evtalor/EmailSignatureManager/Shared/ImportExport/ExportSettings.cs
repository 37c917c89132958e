/*
 * Holds what an export covers and where it goes: the data types, an optional target file, working
 * folder and database settings, with a fallback to the loaded configuration.
 */
using System;
using System.IO;
using Evtalor.Common;

namespace Evtalor.EmailSignatureManager.Shared.ImportExport
{
	public class ExportSettings
	{
		public ExportSettings(ImportDataTypes types, FileInfo exportFile = null, DirectoryInfo workingFolder = null, DatabaseSettings storeSettings = null)
		{
			Types = types;
			ExportFile = exportFile;
			StoreSettings = storeSettings;

			// WorkingFolder stays null when no folder is given, which EnsureWorkingFolder then
			// rejects with an ExportException.
			if (workingFolder != null)
				WorkingFolder = new WorkingFolder(workingFolder);
		}

		public ImportDataTypes Types { get; }

		public FileInfo ExportFile { get; }

		public WorkingFolder WorkingFolder { get; }

		public DatabaseSettings StoreSettings { get; }

		/// <summary>
		/// Prefers the StoreSettings given to the constructor, falling back to the loaded
		/// configuration; when neither yields settings it returns null unless throwIfNotDefined is
		/// true.
		/// </summary>
		public DatabaseSettings GetResolvedStoreSettings(bool throwIfNotDefined = false)
		{
			var result = StoreSettings ?? ConfigurationSettings.Load().ReturnIfNotEmpty();
			if (result != null)
				return result;
			if (throwIfNotDefined)
				throw new NullReferenceException("Failed to load the current Email Signature Manager configuration");
			return result;
		}
	}
}
