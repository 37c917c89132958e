/*
 * Tracks which signature and stationery templates are installed on disk, with one folder and one
 * collection for each template type, and reconciles them with a new deployment. Callers record
 * each template written through AddDeployedTemplate. DeleteNonDeployedTemplates then removes the
 * files and entries of templates that were not reported as deployed, and Save writes both
 * collections back under the basis file name. CanDeployTemplates compares the source and
 * generation time stored with the signature collection against an incoming response to decide
 * whether that response may replace what is installed. InitialiseLegacy can build a collection
 * from one section of a legacy initialisation file, read through the Win32 profile API.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Evtalor.Common;
using Evtalor.EmailSignatureManager.Shared.ClientServer;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Models;
using Evtalor.EmailSignatureManager.Shared.Operations;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.Operations;

#endregion

namespace Evtalor.EmailSignatureManager.Shared
{
	public partial class InstalledTemplatesManager
	{
		#region Private Fields

		private readonly string _basisFileName;
		private readonly DirectoryInfo mSignaturesFolder;
		/// <summary>
		/// Installed signatures, keyed by InstalledTemplateInfo.GetDictionaryKey of the template
		/// name. Source and WhenGeneratedUtc are read from this collection and not from the
		/// stationery one.
		/// </summary>
		private readonly InstalledTemplateCollection mInstalledSignatures;
		private readonly DirectoryInfo mStationeryFolder;
		private readonly InstalledTemplateCollection mInstalledStationery;

		#endregion

		#region Private Constants
		
		/// <summary>
		/// Names used to read the legacy initialisation file: the file name, and the section read
		/// for signatures or for stationery.
		/// </summary>
		internal static class Constants
		{
			#region Constants
			
			internal const string LEGACY_FILE_NAME = "Mail Signature Manager.ini";
			internal const string LEGACY_OUTLOOK_SIGNATURE_SECTION = "Outlook";
			internal const string LEGACY_OUTLOOK_STATIONERY_SECTION = "Outlook Stationery";

			#endregion
		}

		#endregion

		#region Win32 imports

		/// <summary>
		/// Copies every key=value line of one section into the buffer as null-terminated strings,
		/// followed by a final null. CharSet.Auto matches Marshal.PtrToStringAuto in
		/// GetSectionEntries, so the characters are written and read at the same width.
		/// </summary>
		[ DllImport("kernel32.dll", CharSet = CharSet.Auto) ]
		private static extern uint GetPrivateProfileSection(string lpAppName, IntPtr lpReturnedString, uint nSize, string lpFileName);

		#endregion

		#region Public Methods

		public void AddDeployedTemplate(Template template, bool wasHtmlWritten, bool wasPlainTextWritten)
		{
			AddDeployedTemplate(template.Name, template.Type, wasHtmlWritten, wasPlainTextWritten);
		}

		public void AddDeployedTemplate(GenerationFailedTemplate template)
		{
			AddDeployedTemplate(template.Name, template.Type, false, false);
		}

		/// <summary>
		/// Shared by both public overloads. A template that failed generation is recorded with
		/// neither format written rather than skipped. An unknown name gets a new entry for its
		/// type's folder, added under its dictionary key. A known name is marked deployed with the
		/// two written flags. Types other than Signature and Stationery are only logged.
		/// </summary>
		private void AddDeployedTemplate(string name, TemplateType type, bool wasHtmlWritten, bool wasPlainTextWritten)
		{
			using(var block = new AuditedBlock(new SignSharedOperation("InstalledTemplatesManager.AddDeployedTemplate")))
			{
				string lowerInvariantDescription = type.ToEnglishName().ToLowerInvariant();


				block.WriteLine("Recording deployed {0} '{1}':", lowerInvariantDescription, name);
				block.WriteLine("  => HTML written: {0}", wasHtmlWritten);
				block.WriteLine("  => Plain-text written: {0}", wasPlainTextWritten);


				InstalledTemplateInfo info = GetInfo(name, type);

				switch(type)
				{
					case TemplateType.Signature:
						{
							if (info == null)
							{
								info = new InstalledTemplateInfo(name, mSignaturesFolder, false, true);
								string key = InstalledTemplateInfo.GetDictionaryKey(name);
								mInstalledSignatures.Add(key, info);
							}
							else
								info.MarkDeployed(wasHtmlWritten, wasPlainTextWritten);
						}
						break;

					case TemplateType.Stationery:
						{
							if (info == null)
							{
								info = new InstalledTemplateInfo(name, mStationeryFolder, true, true);
								string key = InstalledTemplateInfo.GetDictionaryKey(name);
								mInstalledStationery.Add(key, info);
							}
							else
								info.MarkDeployed(wasHtmlWritten, wasPlainTextWritten);
						}
						break;
				}
			}
		}

		/// <summary>
		/// Persists both collections to their folders under the same basis file name. Only the
		/// signature collection is given the source and generation time, which Source and
		/// WhenGeneratedUtc read back.
		/// </summary>
		public void Save(ConnectionType source, DateTime? whenGeneratedUtc)
		{
			mInstalledSignatures.Save(mSignaturesFolder, _basisFileName, source, whenGeneratedUtc);
			mInstalledStationery.Save(mStationeryFolder, _basisFileName);
		}

		/// <summary>
		/// Returns null for a null template, and for a name that is blank or not installed for the
		/// template's type.
		/// </summary>
		public InstalledTemplateInfo GetInfo(Template template)
		{
			InstalledTemplateInfo result = null;
			if (template != null)
				result = GetInfo(template.Name, template.Type);
			return result;
		}

		public InstalledTemplateInfo GetInfo(GenerationFailedTemplate template)
		{
			InstalledTemplateInfo result = null;
			if (template != null)
				result = GetInfo(template.Name, template.Type);
			return result;
		}

		/// <summary>
		/// Looks the name up by its dictionary key in the collection for its type. A blank name, or
		/// a type other than Signature or Stationery, gives null.
		/// </summary>
		private InstalledTemplateInfo GetInfo(string name, TemplateType type)
		{
			InstalledTemplateInfo result = null;
			if (!string.IsNullOrWhiteSpace(name))
			{
				string key = InstalledTemplateInfo.GetDictionaryKey(name);
				switch(type)
				{
					case TemplateType.Signature:
						if (mInstalledSignatures.ContainsKey(key))
							result = mInstalledSignatures[ key ];
						break;

					case TemplateType.Stationery:
						if (mInstalledStationery.ContainsKey(key))
							result = mInstalledStationery[ key ];
						break;
				}
			}
			return result;
		}
		
		/// <summary>
		/// Returns null when the response may be deployed, or else the reason to keep the installed
		/// signatures. Blocking happens only when the installed set came from the Client Access
		/// Service and the response came from another source. A default remove response caused by
		/// missing mailbox settings is refused, and so is an older response when both times are
		/// known. For example, installed at 10:00 and a response generated at 09:30 gives
		/// SignaturesOutOfDate. Equal times, or a missing time on either side, allow deployment.
		/// </summary>
		public PreventDeployTemplatesReason? CanDeployTemplates(GetSignaturesResponse response, ConnectionType responseSource)
		{
			PreventDeployTemplatesReason? result = null;

			using(var block = new AuditedBlock(new SignSharedOperation("InstalledTemplatesManager.CanDeployTemplates"), false, false, false))
			{
				if (response != null)
				{
					if ((Source == ConnectionType.ClientAccessService) && (responseSource != ConnectionType.ClientAccessService))
					{
						if (response.IsDefaultResponseToRemoveSignatures && response.SettingsWereMissingFromMailbox)
						{
							result = PreventDeployTemplatesReason.SignaturesMissing;
							block.WriteLine("There were no signature settings on the user's mailbox; preserving the existing signatures acquired from the Client Access Service");
						}
						else
						{
							if (WhenGeneratedUtc != null)
							{
								if (response.WhenGeneratedUtc != null)
								{
									if (response.WhenGeneratedUtc.Value < WhenGeneratedUtc.Value)
									{
										result = PreventDeployTemplatesReason.SignaturesOutOfDate;
										block.WriteLine("The signatures on the user's mailbox are older than the existing signatures; preserving the existing signatures acquired from the Client Access Service");
									}
								}
							}
						}
					}
				}
			}

			return result;
		}

		public void DeleteOldTemplateImagesFolders()
		{
			mInstalledSignatures.DeleteOldImagesFolders();
			mInstalledStationery.DeleteOldImagesFolders();
		}

		/// <summary>
		/// Deletes the files, image folders and collection entries of every template of the type
		/// that GetNonDeployedTemplates reports, and returns their names. An unsupported type
		/// returns an empty list. The collection changes in memory only; Save persists the
		/// removals.
		/// </summary>
		public ICollection<string> DeleteNonDeployedTemplates(TemplateType type)
		{
			List<string> result = new List<string>();

			using(var block = new AuditedBlock(new SignSharedOperation("InstalledTemplatesManager.DeleteNonDeployedTemplates"), true, false, false))
			{
				InstalledTemplateCollection collection = null;
				DirectoryInfo folder = null;

				switch (type)
				{
					case TemplateType.Signature:
						collection = mInstalledSignatures;
						folder = mSignaturesFolder;
						block.WriteLine("Deleting untouched signatures from folder '{0}'...", folder.FullName);
						break;

					case TemplateType.Stationery:
						collection = mInstalledStationery;
						folder = mStationeryFolder;
						block.WriteLine("Deleting untouched stationery from folder '{0}'...", folder.FullName);
						break;
				}

				if (collection != null)
				{
					var notDeployed = collection.GetNonDeployedTemplates();
					foreach(var t in notDeployed)
					{
						// False selects the log text for a template missing from the deployment
						// configuration, rather than one removed by application settings.
						DeleteFilesForTemplate(t.Name, type, folder, false);
						collection.Remove(t.Key);
						result.Add(t.Name);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Writes the removal to the deployment log, deletes the template's files by name plus
		/// extension, then removes both the current and the old images folder. A signature 'Sales'
		/// in folder F loses F\Sales.htm, F\Sales.rtf and F\Sales.txt. Stationery loses only its
		/// .htm file. Missing files and folders are passed over by the helpers.
		/// </summary>
		private static void DeleteFilesForTemplate(string templateName, TemplateType type, DirectoryInfo folder, bool wasRemovedBySettings)
		{
			using(var blk = new AuditedBlock(new DeploymentOperation("DeleteFilesForTemplate.DeleteFilesForUntouchedTemplates")))
			{
				switch (type)
				{
					case TemplateType.Signature:
						blk.WriteLine("Deleting files for signature '{0}' in folder '{1}'...", templateName, folder.FullName);
						break;
					case TemplateType.Stationery:
						blk.WriteLine("Deleting files for stationery '{0}' in folder '{1}'...", templateName, folder.FullName);
						break;
				}


				switch(type)
				{
					case TemplateType.Signature:
						{
							SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection, "Removing signature '{0}'.", templateName);
							if (wasRemovedBySettings)
								SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToAllWithIndent, "The signature was manually created by the user and is being removed by application settings.");
							else
								SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToAllWithIndent, "The signature was not defined as part of the user's deployment configuration.");

							DeleteFile(folder, templateName, ".htm");
							DeleteFile(folder, templateName, ".rtf");
							DeleteFile(folder, templateName, ".txt");
						}
						break;

					case TemplateType.Stationery:
						{
							SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection, "Removing stationery '{0}'.", templateName);
							if (wasRemovedBySettings)
								SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToAllWithIndent, "The stationery was manually created by the user and is being removed by application settings.");
							else
								SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToAllWithIndent, "The stationery was not defined as part of the user's deployment configuration.");

							DeleteFile(folder, templateName, ".htm");
						}
						break;
				}

				EmptyAndDeleteFolder(SignRuntime.GetFolderNameForImages(folder.FullName, templateName));
				EmptyAndDeleteFolder(GetOldFolderNameForImages(folder.FullName, templateName));
			}
		}

		/// <summary>
		/// Blank or missing folder names return without logging, so callers can pass both image
		/// folder names whether or not they exist.
		/// </summary>
		internal static void EmptyAndDeleteFolder(string folderName)
		{
			if (string.IsNullOrWhiteSpace(folderName))
				return;

			if (!Directory.Exists(folderName))
				return;

			using (var blk = new AuditedBlock(new DeploymentOperation(nameof(InstalledTemplatesManager) + "." + nameof(EmptyAndDeleteFolder))))
			{
				blk.WriteLine("Emptying and deleting folder '{0}'...", folderName);

				FileUtilities.DeleteDirectory(folderName, false, false, blk.ConvertedOperation);
			}
		}

		private static void DeleteFile(DirectoryInfo folder, string fileName, string extension)
		{
			DeleteFile(Path.Combine(folder.FullName , fileName + extension));
		}

		/// <summary>
		/// Deletes only a file that exists. Any exception is caught here and handed, with the path,
		/// to the operation's HandleException.
		/// </summary>
		private static void DeleteFile(string fullFileName)
		{
			using (var blk = new AuditedBlock(new DeploymentOperation("InstalledTemplatesManager." + nameof(DeleteFile))))
			{
				try
				{
					if (File.Exists(fullFileName))
					{
						blk.WriteLine("Deleting file '{0}'...", fullFileName);

						FileUtilities.DeleteFile(fullFileName, true, blk.ConvertedOperation);
					}
				}
				catch (Exception e)
				{
					blk.ConvertedOperation.HandleException(e, "An unexpected error occurred deleting file '" + fullFileName + "'");
				}
			}
		}

		#endregion

		#region Public Properties
		
		/// <summary>
		/// Both values come from the signature collection alone; the stationery collection is never
		/// consulted.
		/// </summary>
		public ConnectionType? Source => mInstalledSignatures.Source;

		public DateTime? WhenGeneratedUtc => mInstalledSignatures.WhenGeneratedUtc;

		public DirectoryInfo SignaturesFolder => mSignaturesFolder;

		public DirectoryInfo StationeryFolder => mStationeryFolder;

		public static string BasisFileName { get; set; }

		#endregion

		#region Private / Internal Methods
		
		/// <summary>
		/// Builds a collection from the stationery or the signature section. Each entry is split at
		/// its first '=': the left side is the key and the rest is the deployed name, so
		/// '3=Sales=EU' gives key '3' and name 'Sales=EU'. Entries without '=' are skipped. An
		/// empty or missing section returns null, not an empty collection.
		/// </summary>
		private static InstalledTemplateCollection InitialiseLegacy(string initialisationFileName, DirectoryInfo folder, bool forStationery)
		{
			InstalledTemplateCollection collection = null;

			using (var block = new AuditedBlock(new SignSharedOperation("InstalledTemplatesManager.InitialiseLegacy"), true, true, false))
			{
				block.WriteLine("Loading installed templates defined in legacy file '{0}'...", initialisationFileName);


				string sectionName = (forStationery) ? Constants.LEGACY_OUTLOOK_STATIONERY_SECTION : Constants.LEGACY_OUTLOOK_SIGNATURE_SECTION;

				var entries = GetSectionEntries(initialisationFileName, sectionName);

				if (entries != null && entries.Length > 0)
				{
					collection = new InstalledTemplateCollection(forStationery ? TemplateType.Stationery : TemplateType.Signature);

					foreach (string entry in entries)
					{
						int equals = entry.IndexOf("=");
						if (equals != -1)
						{
							string key = entry.Substring(0, equals);
							string nameDeployed = entry.Substring(equals + 1);

							var info = new InstalledTemplateInfo(nameDeployed, folder, forStationery, key);
							collection.Add(info.Key, info);

							block.WriteLine("Found installed template '{0}'", info.Name);
						}
					}

                    block.WriteLine("Found {0:#,##0} installed template(s)", collection.Count);
				}
				else
					block.WriteLine("There were no installed templates defined in the file");
			}

			return collection;
		}

		/// <summary>
		/// Returns the section's lines as an array, or null when there is nothing to return. The
		/// buffer holds 32767 characters at two bytes each, matching the size passed to the call.
		/// </summary>
		private static string[] GetSectionEntries(string fileName, string sectionName)
		{
			string text = null;

			// Allocate memory

			IntPtr ptr = Marshal.AllocCoTaskMem(Convert.ToInt32(32767 * 2));

			// Load the file.
			uint bytesReturned = GetPrivateProfileSection(sectionName, ptr, 32767, fileName);
			// The returned count is in characters and excludes the final null but includes the
			// null ending the last entry. Subtracting 1 drops that null, so 'a=b\0c=d\0\0' with a
			// count of 8 becomes 'a=b\0c=d' and splits into two entries with no empty one at the
			// end. Counts of 2 or less leave text null.
			if (bytesReturned > 2)
			{
				// Copy the data.
				int length = Convert.ToInt32(bytesReturned) - 1;
				text = Marshal.PtrToStringAuto(ptr, length);
			}

			// Free memory
			Marshal.FreeCoTaskMem(ptr);

			// If we found something, return it.
			if (!string.IsNullOrEmpty(text))
				return text.Split('\0');

			return null;
			
		}
		
		#endregion

	}
}
