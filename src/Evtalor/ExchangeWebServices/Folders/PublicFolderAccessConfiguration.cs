using System;
using System.Text;
using System.Xml;
using Evtalor.Common;
using Evtalor.ExchangeWebServices.Enumerations;
using Evtalor.ExchangeWebServices.Operations;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory;
using Evtalor.RuntimeSupport.Enumerations;
using Evtalor.RuntimeSupport.Operations;

namespace Evtalor.ExchangeWebServices.Folders
{
	/// <summary>
	/// Represents the configuration setting pertaining to Exchange Public Folders.
	/// </summary>
	public class PublicFolderAccessConfiguration
	{
		public PublicFolderAccessConfiguration()
		{
			Option = PublicFolderAccessOption.Disabled;
			UserIdentifier = null;
			IdentifierIsPublicFolderOwner = false;
		}

		/// <summary>
		/// Describes the configuration option for EWS Public Folder access.
		/// </summary>
		public PublicFolderAccessOption Option { get; set; }

		/// <summary>
		/// An identifier for the Public Folder access, such as the distinguished name
		/// of the user who should be presented as the main mailbox to access Public Folders,
		/// or an email address.
		/// </summary>
		public string? UserIdentifier { get; set; }

		/// <summary>
		/// If <c>false</c>, we are told the identifier is a user (the normal) and we will lookup the
		/// mailbox belonging to this user.  If <c>true</c>, we are told the identifier already
		/// relates to the public folder account, as we know this is a special account that cannot
		/// otherwise be looked up by user, in which case, we will attempt to authenticate using this
		/// account and pretend that the account's mailbox is actually the Public Folder account
		/// without requiring this to be a pure Public Folder account.
		/// </summary>
		public bool IdentifierIsPublicFolderOwner { get; set; }

		/// <summary>
		/// Creates the relevant <see cref="PublicFolderAccess"/> object for these settings.
		/// </summary>
		/// <param name="settings">The <see cref="EWSSettingsBase"/> that will be saved and applied to the
		/// <see cref="PublicFolderAccess"/> - specifically needed for things like stipulating whether to
		/// perform an EWS connectivity test, in order to always use a working URL.</param>
		/// <param name="withConnectivityTest">If <c>true</c> the resultant <see cref="PublicFolderAccess"/>
		/// will be created with an EWS connectivity test.</param>
		public PublicFolderAccess? BuildAccessObject(EWSSettingsBase settings, bool withConnectivityTest = true)
		{
			PublicFolderAccess? retVal = null;

			var operation = new EWSOperation($"{nameof(PublicFolderAccessConfiguration)}.BuildEWSObject");
			using var block = new AuditedBlock(operation);

			try
			{
				// We clone the settings because the PublicFolderAccess may have a different one to the main mailbox being processed.
				// In fact, it will as it must always have the ReadPublicFolderInformation set to true, while the main mailbox being
				// processed could well have it set false.  Therefore the caller must still provide us with a main ExchangeWebServicesSettings
				// instance, but we will compensate internally and allow the main settings to have this defaulted to false.  I suppose the
				// alternative would be a solution where we request an additional dedicated settings instance via the UI and save it, or
				// apply it.  Ultimately this approach is less of an impact for consumers of this library.  It may also need to consume more
				// external settings that we haven't yet considered, which would need to be preset accordingly.

				var publicFolderAccessSettings = settings.Clone<EWSSettingsBase>();
				// Settings are cloned, so changing the flag and connectivity test never touches
				// the caller's settings. An owner account is used as the public folder mailbox
				// itself, so public folder information is not read through it.
				publicFolderAccessSettings.ReadPublicFolderInformation = !IdentifierIsPublicFolderOwner;

				if (withConnectivityTest)
				{
					publicFolderAccessSettings.SetUseConnectivityTest(EWSServer.TestConnectivityMechanism.ReadPublicFolders);
				}
				else
				{
					publicFolderAccessSettings.SetSkipConnectivityTest();
				}

				string settingsType = "<Unknown>";
				if (publicFolderAccessSettings.Type == EWSSettingsType.OnPremises)
				{
					settingsType = "On-Premises";
				}
				else if (publicFolderAccessSettings.Type == EWSSettingsType.Office365)
				{
					settingsType = "Office 365";
				}
				else if (publicFolderAccessSettings.Type == EWSSettingsType.Hosted)
				{
					settingsType = "Hosted";
				}

				// The option alone decides which identity is used; UserIdentifier is ignored for
				// CurrentUser, and Disabled falls to the invalid option branch.
				if (Option == PublicFolderAccessOption.CurrentUser)
				{
					block.WriteLine("Creating object for the current user using the supplied {0} settings...", settingsType);

					var currentUser = ADUser.GetCurrentUser();

					if (currentUser == null)
					{
						throw new NullReferenceException("Failed to load the current user");
					}

					retVal = new PublicFolderAccess(currentUser, publicFolderAccessSettings);
				}
				else if (Option == PublicFolderAccessOption.SpecifiedUser)
				{
					block.WriteLine("Creating object for user '{0}' using the supplied {1} settings...", UserIdentifier, settingsType);

					if (String.IsNullOrWhiteSpace(UserIdentifier))
					{
						throw new ApplicationException("This configuration is not valid to create the object (missing user identifier)");
					}

					// For SpecifiedUser the identifier must be a distinguished name; an email
					// address only works through SpecifiedEmailAddress.
					ADUser specifiedUser = ADUser.GetUserFromDistinguishedName(UserIdentifier);

					if (specifiedUser == null)
					{
						throw new NullReferenceException($"Failed to load user from distinguished name '{UserIdentifier}'");
					}

					retVal = new PublicFolderAccess(specifiedUser, publicFolderAccessSettings);
				}
				else if (Option == PublicFolderAccessOption.SpecifiedEmailAddress)
				{
					block.WriteLine("Creating object for email address '{0}' using the supplied {1} settings...", UserIdentifier, settingsType);

					if (String.IsNullOrWhiteSpace(UserIdentifier))
					{
						throw new ApplicationException("This configuration is not valid to create the object (missing user identifier)");
					}

					retVal = new PublicFolderAccess(UserIdentifier, publicFolderAccessSettings);
				}
				else
				{
					throw new ApplicationException("This configuration is not valid to create the object (invalid option)");
				}
			}
			catch (Exception ex)
			{
				// Every failure, including Disabled, is logged and returns null instead of
				// throwing.
				ApplicationLog.WriteFrameworkException(ex, operation, ExceptionLogLevel.Medium);
			}

			return retVal;
		}

		public string Serialise(bool omitDeclaration = false)
		{
			var builder = new StringBuilder();

			using (XmlWriter writer = XmlSerialisationUtilities.GetXmlWriter(builder, false, Encoding.Unicode, omitDeclaration))
			{
				Serialise(writer, Constants.XML_ELEMENT_NAME_ROOT);
			}

			return builder.ToString();
		}

		public void Serialise(XmlWriter writer, string elementName)
		{
			writer.WriteStartElement(elementName);
			writer.WriteElementString(Constants.XML_ELEMENT_OPTION, Option, null);
			writer.WriteElementString(Constants.XML_ELEMENT_USER_IDENTIFIER, UserIdentifier, true);
			// The owner flag is written only when true, so a missing element reads back as false.
			writer.WriteElementString(Constants.XML_ELEMENT_IDENTIFIER_IS_PUBLIC_FOLDER_OWNER, IdentifierIsPublicFolderOwner, BooleanSerialisationMode.Default, OnlyWriteBooleanWhen.IsTrue);
			writer.WriteEndElement();
		}

		/// <summary>
		/// Blank XML gives a default Disabled configuration, or null when returnDefaultIfNotDefined
		/// is false.
		/// </summary>
		public static PublicFolderAccessConfiguration? Deserialise(string xml, bool returnDefaultIfNotDefined = true)
		{
			PublicFolderAccessConfiguration? retVal = null;

			if (!String.IsNullOrWhiteSpace(xml))
			{
				using (XmlReader reader = XmlSerialisationUtilities.GetXmlReaderForString(xml, true))
				{
					retVal = Deserialise(reader);
				}
			}
			else if (returnDefaultIfNotDefined)
			{
				retVal = new PublicFolderAccessConfiguration();
			}

			return retVal;
		}

		public static PublicFolderAccessConfiguration Deserialise(XmlReader reader)
		{
			Guard.NotNull(nameof(reader), reader);

			var retVal = new PublicFolderAccessConfiguration();

			// startDepth is the depth of the first node; reading stops as soon as it climbs above
			// that depth, which ends this element without consuming its parent.
			bool hasMore = reader.Read();
			int startDepth = reader.Depth;

			while (hasMore && reader.Depth >= startDepth)
			{
				bool alreadyAdvanced = false;

				if (reader.NodeType == XmlNodeType.Element)
				{
					// ReadElementContentAsString already moves past the element, so calling Read
					// again would skip the next sibling.
					alreadyAdvanced = true;

					switch (reader.Name)
					{
						case Constants.XML_ELEMENT_OPTION:
						{
							string optionValue = reader.ReadElementContentAsString();
							// An unknown option value falls back to Disabled instead of throwing.
							retVal.Option = optionValue.Deserialise(PublicFolderAccessOption.Disabled);
							break;
						}

						case Constants.XML_ELEMENT_USER_IDENTIFIER:
						{
							retVal.UserIdentifier = reader.ReadElementContentAsString();
							break;
						}

						case Constants.XML_ELEMENT_IDENTIFIER_IS_PUBLIC_FOLDER_OWNER:
						{
							string ownerValue = reader.ReadElementContentAsString();
							retVal.IdentifierIsPublicFolderOwner = ownerValue.DeserialiseToBoolean(false);
							break;
						}

						default:
						{
							// Unknown elements, including the root, are stepped into with Read, so
							// known elements nested under any of them are still picked up.
							alreadyAdvanced = false;
							break;
						}
					}
				}

				if (!alreadyAdvanced)
				{
					hasMore = reader.Read();
				}
			}

			return retVal;
		}

		private class Constants
		{
			internal const string XML_ELEMENT_NAME_ROOT = "Configuration";
			internal const string XML_ELEMENT_OPTION = "Option";
			internal const string XML_ELEMENT_USER_IDENTIFIER = "UserIdentifier";
			internal const string XML_ELEMENT_IDENTIFIER_IS_PUBLIC_FOLDER_OWNER = "IdentifierIsPublicFolderOwner";
		}
	}
}
