using System;
using System.IO;
using Evtalor.Common;
using Evtalor.RuntimeSupport;
using Evtalor.Cryptography;
using Evtalor.EmailSignatureManager.Shared.Enumerations;

namespace Evtalor.EmailSignatureManager.Shared
{
	/// <summary>
	/// Provides a simple storage mechanism for the program's primary settings.
	/// </summary>
	/// <seealso cref="DatabaseSettings" />
	public class ConfigurationSettings : DatabaseSettings
	{
		/// <summary>
		/// Initializes a new instance of the ConfigurationSettings class with all settings left at defaults.
		/// </summary>
		public ConfigurationSettings() : base()
		{
		}

		/// <summary>
		/// Loads all settings from the default config file, or returns null if that file does not exist.
		/// </summary>
		public static ConfigurationSettings Load()
		{
			// Stays null unless the config file exists, so callers must handle a null return
			// rather than an empty settings object.
			ConfigurationSettings settings = null;

			var file = GetDefaultConfigurationFile();
			if (file.Exists)
			{
				settings = new ConfigurationSettings();
				using (var xmlReader = XmlSerialisationUtilities.GetXmlReader(file.FullName))
				{
					settings.DeserialiseCore(xmlReader);
				}
			}

			return settings;
		}

		/// <summary>
		/// Saves configuration settings to the XML configuration file unless there are none.
		/// </summary>
		public bool Save()
		{
			var saved = false;

			// No need to hit the disk if we don't even set anything.
			if (!IsEmpty())
			{
				// Just call it - if program data isn't our data folder we'll throw a fit in a little while anyway.
				try
				{
					// A failure to create the data folder is only logged. The write below still
					// runs, and if the folder is really missing it fails there and the method
					// returns false.
					var folder = WorkingFolder.StandardDataFolder;
					if (!folder.Exists)
					{
						folder.Establish();
					}
				}
				catch (Exception ex)
				{
					ApplicationLog.WriteFrameworkException(ex);
				}

				try
				{
					// The file is written as UTF-16 (Encoding.Unicode). Any exception from opening
					// or serialising is logged and turns into a false return rather than
					// propagating.
					using (var xmlWriter = XmlSerialisationUtilities.GetXmlWriter(GetDefaultConfigurationFile().FullName, System.Text.Encoding.Unicode, false))
					{
						Serialise(xmlWriter, true);
					}

					// We made it!
					saved = true;
				}
				catch (Exception ex)
				{
					ApplicationLog.WriteFrameworkException(ex);
				}
			}

			return saved;
		}

		/// <summary>
		/// We are not saving values to the registry anymore.
		/// </summary>
		public override void SaveToRegistry(RegistryKeyEx key)
		{
			// This always throws, so any inherited path that saves settings to the registry fails
			// for this type.
			throw new NotImplementedException("Extended application settings should not be saved to the registry");
		}

		/// <summary>
		/// Gets the defaults for a HTML Store instance.
		/// </summary>
		/// <returns>A default database settings instance if the default file exists, else null</returns>
		public static ConfigurationSettings GetDefaultDatabaseSettings()
		{
			// The result is null when the default .mdb file is absent. Otherwise it points a Jet
			// connection at that file's full path.
			ConfigurationSettings settings = null;

			var file = GetDefaultDatabaseFile();
			if (file.Exists)
			{
				settings = new ConfigurationSettings()
				{
					Type = ConnectionType.Jet,
					DatabaseName = file.FullName,
				};
			}

			return settings;
		}

		/// <summary>
		/// Factory method that creates a new ConfigurationSettings based on a given instance of a simple DatabaseSettings.
		/// </summary>
		public static ConfigurationSettings FromDatabaseSettings(DatabaseSettings basis)
		{
			// The settings are round-tripped through the base object's XML string. Only values
			// that DatabaseSettings serialises carry over, and anything else keeps its default.
			var settings = new ConfigurationSettings();

			// A bit naughty but composing the database from memory is way easier

			using (var reader = XmlSerialisationUtilities.GetXmlReaderForString(basis.Serialise(), true))
			{
				settings.DeserialiseCore(reader);
			}

			return settings;
		}

		/// <summary>
		/// Get the default configuration file for this program.
		/// </summary>
		public static FileInfo GetDefaultConfigurationFile()
		{
			// The settings file and the database file share the standard data folder, so moving
			// that folder moves both.
			var folder = WorkingFolder.StandardDataFolder;
			var file = folder.GetFile("Evtalor.EmailSignatureManager.Settings.xml");
			return file;
		}

		/// <summary>
		/// Get the default database file for this program.
		/// </summary>
		public static FileInfo GetDefaultDatabaseFile()
		{
			var folder = WorkingFolder.StandardDataFolder;
			var file = folder.GetFile("Evtalor.EmailSignatureManager.Database.mdb");
			return file;
		}
		
		/// <summary>
		/// Configures entropy to be stored in the Evtalor.EmailSignatureManager.Data folder under ProgramData
		/// instead of the user application data folder.
		/// </summary>
		/// <param name="createFileIfMissingOrInvalid">If the file was either missing or invalid, set this to true to create a
		/// new one.</param>
		public static void ConfigureToUseEntropyBytesFile(bool createFileIfMissingOrInvalid)
		{
			// The folder name passed here must stay fixed, or entropy previously stored under it
			// is no longer found.
			EntropyBytes.StoreEntropyInProgramData("Evtalor.EmailSignatureManager.Data", createFileIfMissingOrInvalid);
		}
	}
}
