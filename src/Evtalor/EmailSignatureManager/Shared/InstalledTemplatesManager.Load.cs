using System.Collections.Generic;
using System.IO;
using System.Linq;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Models;
using Evtalor.EmailSignatureManager.Shared.Operations;
using Evtalor.RuntimeSupport;

namespace Evtalor.EmailSignatureManager.Shared
{
	public partial class InstalledTemplatesManager
	{
		private const string DEFAULT_BASIS_FILE_NAME = "EmailSignatureManager.Installed.xml";

		/// <summary>
		/// Loads the record of the templates written to the Outlook signatures and stationery folders: each folder's
		/// record file (named by <see cref="BasisFileName"/>), else the legacy INI file in the folder, else an empty record.
		/// </summary>
		public InstalledTemplatesManager(DirectoryInfo signaturesFolder, DirectoryInfo stationeryFolder)
		{
			_basisFileName = string.IsNullOrWhiteSpace(BasisFileName) ? DEFAULT_BASIS_FILE_NAME : BasisFileName;
			mSignaturesFolder = signaturesFolder;
			mStationeryFolder = stationeryFolder;
			mInstalledSignatures = Load(signaturesFolder, _basisFileName, false);
			mInstalledStationery = Load(stationeryFolder, _basisFileName, true);
		}

		private static InstalledTemplateCollection Load(DirectoryInfo folder, string basisFileName, bool forStationery)
		{
			TemplateType type = forStationery ? TemplateType.Stationery : TemplateType.Signature;
			InstalledTemplateCollection collection = InstalledTemplateCollection.Load(folder, basisFileName, type);

			string legacyFileName = Path.Combine(folder.FullName, Constants.LEGACY_FILE_NAME);
			if (collection == null && File.Exists(legacyFileName))
				collection = InitialiseLegacy(legacyFileName, folder, forStationery);

			return collection ?? new InstalledTemplateCollection(type);
		}

		/// <summary>
		/// Deletes the templates in the folder that the record does not know, that is those the user made, when the
		/// settings ask for other signatures or stationery to be removed. Returns their names.
		/// </summary>
		public ICollection<string> DeleteUserTemplates(TemplateType type)
		{
			List<string> result = new List<string>();

			using (var block = new AuditedBlock(new SignSharedOperation("InstalledTemplatesManager.DeleteUserTemplates"), true, false, false))
			{
				DirectoryInfo folder = (type == TemplateType.Signature) ? mSignaturesFolder : (type == TemplateType.Stationery) ? mStationeryFolder : null;
				if (folder == null || !folder.Exists)
					return result;

				string[] extensions = (type == TemplateType.Signature) ? new[] { ".htm", ".rtf", ".txt" } : new[] { ".htm" };
				var names = folder.GetFiles()
					.Where(f => extensions.Contains(f.Extension.ToLowerInvariant()))
					.Select(f => Path.GetFileNameWithoutExtension(f.Name))
					.Distinct(System.StringComparer.OrdinalIgnoreCase)
					.Where(name => GetInfo(name, type) == null)
					.ToList();

				foreach (string name in names)
				{
					block.WriteLine("Deleting user {0} '{1}'", type.ToEnglishName().ToLowerInvariant(), name);
					DeleteFilesForTemplate(name, type, folder, true);
					result.Add(name);
				}
			}

			return result;
		}
	}
}
