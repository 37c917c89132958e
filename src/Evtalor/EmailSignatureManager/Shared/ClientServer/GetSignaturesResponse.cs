/*
 * Holds the outcome of generating a user's signatures and writes it out as an XML "Response"
 * element. The object is filled in one of four ways: by the constructor that takes a generation
 * result, by the one that takes a mobile device lookup, by Build, or by the static builders that
 * return fixed "remove" or "preserve" responses. Serialise writes the root attributes, then the
 * source details, identifier, result, deployment data, settings, deployment information and failed
 * templates, and finally the two default-response flags. SourceDetails is a lazily built static
 * instance describing the executable and computer doing the work, and it can read itself back from
 * XML.
 */
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Models;
using DeploymentInformation = Evtalor.EmailSignatureManager.Shared.Models.UserDeployment.DeploymentInformation;
using Evtalor.RuntimeSupport;
using Evtalor.Common.Singleton;
using Evtalor.RuntimeSupport.ActiveDirectory;
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Evtalor.Common;

namespace Evtalor.EmailSignatureManager.Shared.ClientServer
{
	public partial class GetSignaturesResponse
	{
		internal static class Constants
		{
			internal const string XML_ELEMENT_NAME_ROOT = "Response";

			internal const string XML_ATTRIBUTE_NAME_TYPE = "Type";
			internal const string XML_ATTRIBUTE_NAME_VERSION = "Version";

			internal const string XML_ELEMENT_WHEN_GENERATED_UTC = "WhenGeneratedUtc";

			internal const string XML_ELEMENT_NAME_IDENTIFIER = "Identifier";

			internal const string XML_ELEMENT_NAME_DEFAULT_RESPONSE_REMOVE_SIGNATURES = "DefaultResponseRemoveSignatures";
			internal const string XML_ELEMENT_NAME_DEFAULT_RESPONSE_PRESERVE_SIGNATURES = "DefaultResponsePreserveSignatures";

			internal const string XML_ELEMENT_NAME_RESULT = "Result";

			internal const string XML_ELEMENT_NAME_FAILED_TEMPLATES = "FailedTemplates";

			internal const string TYPE_NAME = "GetSignatures";
			internal const string CURRENT_VERSION = "1.1.2";
			internal const string CLASS_NAME = "Evtalor.EmailSignatureManager.Shared.ClientServer.GetSignaturesResponse";
		}

		/// <summary>
		/// Every other constructor and builder chains here. The version text is parsed by
		/// System.Version, so "1.1.2" gives Major 1, Minor 1, Build 2. Each property is reset to
		/// null, Unknown or false, so callers only set what differs.
		/// </summary>
		private GetSignaturesResponse(string version)
		{
			this.Version = new Version(version);

			this.WhenGeneratedUtc = null;

			this.Source = null;

			this.Result = TemplatesWorkResult.Unknown;

			this.Data = null;

			this.FailedTemplates = null;
			this.Settings = null;
			this.LoadedFromMailbox = false;
			this.Identifier = null;
			this.IsDefaultResponseToRemoveSignatures = false;
			this.SettingsWereMissingFromMailbox = false;
			this.IsDefaultResponseToPreserveSignatures = false;
		}

		/// <summary>
		/// Used by the static builders, which pass a null identifier and false.
		/// </summary>
		private GetSignaturesResponse(
			string version,
			string identifier,
			bool loadedFromMailbox) :
			this(version)
		{
			this.Identifier = identifier;
			this.LoadedFromMailbox = loadedFromMailbox;
		}

		/// <summary>
		/// The user must be non-null, because both the deployment information and the identifier
		/// are derived from it.
		/// </summary>
		internal GetSignaturesResponse(
			
			TemplatesWorkResult result,
			
			ADUser user,
			DeploymentData data,
			List<GenerationFailedTemplate> failedTemplates,
			ApplicationSettings settings,
			bool ownsSettings) :
			this("1.1.2")
		{
			// The timestamp is taken at construction, not at serialisation.
			this.WhenGeneratedUtc = DateTime.UtcNow;

			this.Result = result;

			this.DeploymentInformation = new DeploymentInformation(user, data);
			
			this.Data = data;
			this.FailedTemplates = failedTemplates;

			//We need to keep the settings object I ownership as it contain the registry settings
			//We just hold a reference to the settings here
			this.Settings = settings;
			this.Identifier = user.BuildIdentifier();
		}

		/// <summary>
		/// Result is Success only when the lookup found a signature, and Skipped otherwise.
		/// WhenGeneratedUtc and Identifier stay null on this path.
		/// </summary>
		public GetSignaturesResponse(LookupMobileDeviceSignatureResult result) : this("1.1.2")
		{
			if (result.Signature != null)
			{
				this.Result = TemplatesWorkResult.Success;
			}
			else
			{
				this.Result = TemplatesWorkResult.Skipped;
			}
			this.DeploymentInformation = result.Info;
			this.Data = DeploymentData.FromResult(result);
		}

		/// <summary>
		/// Version of the response
		/// </summary>
		public Version Version { get; private set; }

		/// <summary>
		/// When were the signatures generated (in Utc terms)
		/// </summary>
		public DateTime? WhenGeneratedUtc { get; private set; }

		/// <summary>
		/// The details of the source
		/// </summary>
		public SourceDetails Source { get; private set; }

		/// <summary>
		/// The result of getting the signatures for the user
		/// </summary>
		public TemplatesWorkResult Result { get; private set; }

		/// <summary>
		/// Data from deployment
		/// </summary>
		public DeploymentData Data { get; private set; }

		public List<GenerationFailedTemplate> FailedTemplates { get; private set; }

		public ApplicationSettings Settings { get; private set; }

		/// <summary>
		/// Information
		/// </summary>
		public DeploymentInformation DeploymentInformation { get; private set; }

		/// <summary>
		/// Whether the settings were loaded from the mailbox
		/// </summary>
		public bool LoadedFromMailbox { get; private set; }

		/// <summary>
		/// The identifier for the response
		/// </summary>
		public string Identifier { get; private set; }

		/// <summary>
		/// This is a convenience property which determines, if this response
		/// object was build via the static BuildRemoveInstalledSignatures method
		/// </summary>
		public bool IsDefaultResponseToRemoveSignatures { get; private set; }

		/// <summary>
		/// Determines, if the settings were missing from the mailbox
		/// </summary>
		public bool SettingsWereMissingFromMailbox { get; private set; }

		public bool IsDefaultResponseToPreserveSignatures { get; private set; }

		/// <summary>
		/// Only Data and Settings are set, so Result stays Unknown and WhenGeneratedUtc stays null.
		/// </summary>
		public static GetSignaturesResponse Build(DeploymentData data, ApplicationSettings settings)
		{
			return new GetSignaturesResponse("1.1.2")
			{
				Data = data,
				Settings = settings
			};
		}

		/// <summary>
		/// Build an xml serialisation of the response.
		/// </summary>
		/// <returns></returns>
		public string Serialise()
		{
			StringBuilder xml = new StringBuilder();
			// The writer must be disposed before the StringBuilder is read, so the return comes
			// after the using block. This makes sure all buffered output has been flushed.
			using (XmlWriter xw = XmlSerialisationUtilities.GetXmlWriter(xml, false, Encoding.Unicode))
			{
				xw.WriteStartElement(Constants.XML_ELEMENT_NAME_ROOT);
				xw.WriteAttributeString(Constants.XML_ATTRIBUTE_NAME_TYPE, Constants.TYPE_NAME);
				xw.WriteAttributeString(Constants.XML_ATTRIBUTE_NAME_VERSION, this.Version);
				xw.WriteElementString(Constants.XML_ELEMENT_WHEN_GENERATED_UTC, this.WhenGeneratedUtc, false);

				// Source details come from the shared static instance, so they describe the
				// process that is serialising.
				SourceDetails source = SourceDetails.Instance;
				if (source != null)
				{
					source.Serialise(xw);
				}

				xw.WriteElementString(Constants.XML_ELEMENT_NAME_IDENTIFIER, this.Identifier, true);
				xw.WriteElementString(Constants.XML_ELEMENT_NAME_RESULT, this.Result, TemplatesWorkResult.Unknown);

				if (this.Data != null)
				{
					Data.Serialise(xw, true);
				}

				if (this.Settings != null)
				{
					this.Settings.Serialise(xw, true);
				}

				if (this.DeploymentInformation != null)
				{
					this.DeploymentInformation.Serialise(xw);
				}

				this.SerialiseFailedTemplates(xw);

				// With OnlyWriteBooleanWhen.True, responses that are not one of the fixed default
				// responses carry no such element.
				xw.WriteElementString(
					Constants.XML_ELEMENT_NAME_DEFAULT_RESPONSE_REMOVE_SIGNATURES,
					this.IsDefaultResponseToRemoveSignatures,
					BooleanSerialisationMode.TrueAndFalseValues,
					Evtalor.RuntimeSupport.Enumerations.OnlyWriteBooleanWhen.True);

				xw.WriteElementString(
					Constants.XML_ELEMENT_NAME_DEFAULT_RESPONSE_PRESERVE_SIGNATURES,
					this.IsDefaultResponseToPreserveSignatures,
					BooleanSerialisationMode.TrueAndFalseValues,
					Evtalor.RuntimeSupport.Enumerations.OnlyWriteBooleanWhen.True);

				xw.WriteEndElement();
			}
			return xml.ToString();
		}

		/// <summary>
		/// Expects the reader to be on the FailedTemplates element. The result is an empty list,
		/// never null, when that element has no children.
		/// </summary>
		private static List<GenerationFailedTemplate> DeserialiseFailedTemplates(XmlReader reader)
		{
			Guard.NotNull("reader", reader);

			List<GenerationFailedTemplate> list = new List<GenerationFailedTemplate>();

			if (reader.IsEmptyElement)
			{
				reader.Skip();
			}
			else
			{
				// Depth is taken before the first Read, one level below the parent, that is at the
				// child level; the loop stops once the reader climbs back to the parent's end tag.
				int depth = reader.Depth + 1;
				bool moreXmlToRead = reader.Read();
				// For example, if FailedTemplates sits at depth 1, the loop handles nodes at depth
				// 2 and stops at the end tag at depth 1. Only elements named "Template" are
				// deserialised; other nodes are passed over.
				while (moreXmlToRead && (reader.Depth >= depth))
				{
					if (reader.NodeType == XmlNodeType.Element)
					{
						if (reader.Name == "Template")
						{
							GenerationFailedTemplate template = GenerationFailedTemplate.Deserialise(reader);
							list.Add(template);
						}
					}
					moreXmlToRead = reader.Read();
				}
			}

			return list;
		}

		/// <summary>
		/// Build a response which instructs the caller to remove all signatures
		/// </summary>
		/// <returns></returns>
		internal static GetSignaturesResponse BuildRemoveInstalledSignatures(bool settingsWereMissingFromMailbox)
		{
			// Pairs a Success result with data and settings built for removal, and sets the flag
			// that Serialise writes as DefaultResponseRemoveSignatures.
			return new GetSignaturesResponse("1.1.2", null, false)
			{
				Result = TemplatesWorkResult.Success,
				Data = DeploymentData.BuildRemoveInstalledSignatures(),
				Settings = ApplicationSettings.BuildRemoveInstalledSignatures(),
				IsDefaultResponseToRemoveSignatures = true,
				SettingsWereMissingFromMailbox = settingsWereMissingFromMailbox
			};
		}

		/// <summary>
		/// Build a response which instructs the caller to remove all signatures
		/// </summary>
		/// <returns></returns>
		internal static string GetRemoveInstalledSignaturesXml()
		{
			// Passes false here. SettingsWereMissingFromMailbox is not written by Serialise in
			// either case, so the XML does not change.
			return GetSignaturesResponse.BuildRemoveInstalledSignatures(false).Serialise();
		}

		/// <summary>
		/// Build a response which instructs the caller to preserve the existing signatures
		/// </summary>
		/// <returns></returns>
		internal static GetSignaturesResponse BuildPreserveExistingSignatures(UserDeployment deployment = null, string userPrincipalName = null)
		{
			// Neither Data nor Settings is set, so Serialise writes no deployment data or settings
			// elements for this response.
			GetSignaturesResponse response = new GetSignaturesResponse("1.1.2", null, false)
			{
				Result = TemplatesWorkResult.Skipped,
				IsDefaultResponseToPreserveSignatures = true
			};

			// A userPrincipalName passed without a deployment is ignored, and the identifier stays
			// null.
			if (deployment != null)
			{
				response.DeploymentInformation = DeploymentInformation.Deserialise(deployment.Information);
				response.Identifier = SignRuntime.BuildIdentifierIfDefined(userPrincipalName);
			}
			return response;
		}

		internal static string GetPreserveExistingSignaturesXml(UserDeployment deployment, string userPrincipalName)
		{
			return GetSignaturesResponse.BuildPreserveExistingSignatures(deployment, userPrincipalName).Serialise();
		}

		public class SourceDetails
		{
			/// <summary>
			/// Created on first access and then reused for the rest of the process.
			/// </summary>
			private static SourceDetails sInstance;

			internal const string XML_ELEMENT_NAME_ROOT = "SourceDetails";
			private const string XML_ELEMENT_NAME_TITLE = "Title";
			private const string XML_ELEMENT_NAME_VERSION = "Version";
			private const string XML_ELEMENT_NAME_COMPUTER = "Computer";

			/// <summary>
			/// The "&lt;Unknown&gt;" defaults remain wherever a later lookup fails.
			/// </summary>
			private SourceDetails()
			{
				this.Title = "<Unknown>";
				this.Version = null;
				this.Computer = "<Unknown>";
			}

			internal static SourceDetails Instance
			{
				get
				{
					if (sInstance == null)
					{
						// The instance is stored before the lookups run, so a failure is never
						// retried. For example, if the computer name lookup throws, Title and
						// Version are already set, Computer stays "<Unknown>", and the exception
						// is logged.
						sInstance = new SourceDetails();

						try
						{
							sInstance.Title = ApplicationDetails.ExecutableTitle;
							sInstance.Version = ApplicationDetails.ExecutableVersion;
							sInstance.Computer = SignUtilities.GetCurrentComputerName();
						}
						catch (Exception ex)
						{
							ApplicationLog.WriteFrameworkException(ex);
						}
					}
					return sInstance;
				}
			}

			public string Title { get; private set; }

			public Version Version { get; private set; }

			public string Computer { get; private set; }

			/// <summary>
			/// Each child element is written only when its value is non-null. Version is written
			/// with Version.ToString, for example "1.1.2".
			/// </summary>
			internal void Serialise(XmlWriter writer)
			{
				writer.WriteStartElement(XML_ELEMENT_NAME_ROOT);
				if (this.Title != null)
				{
					writer.WriteElementString(XML_ELEMENT_NAME_TITLE, this.Title);
				}
				if (this.Version != null)
				{
					string version = this.Version.ToString();
					writer.WriteElementString(XML_ELEMENT_NAME_VERSION, version);
				}
				if (this.Computer != null)
				{
					writer.WriteElementString(XML_ELEMENT_NAME_COMPUTER, this.Computer);
				}
				writer.WriteEndElement();
			}

			/// <summary>
			/// Fields whose elements are absent keep their constructor defaults. For example, a
			/// missing Computer element gives "&lt;Unknown&gt;" and a missing Version element gives
			/// null.
			/// </summary>
			internal static SourceDetails Deserialise(XmlReader reader)
			{
				SourceDetails source = new SourceDetails();

				if (reader.IsEmptyElement)
				{
					reader.Skip();
				}
				else
				{
					int depth = reader.Depth + 1;
					bool moreXmlToRead = reader.Read();
					while (moreXmlToRead && (reader.Depth >= depth))
					{
						bool handled = false;
						if (reader.NodeType == XmlNodeType.Element)
						{
							handled = true;
							switch (reader.Name)
							{
								case XML_ELEMENT_NAME_TITLE:
									// ReadElementContentAsString already moves the reader past the
									// end tag, so handled stays true and the loop does not call
									// Read again. Calling Read again would skip the next sibling
									// element.
									source.Title = reader.ReadElementContentAsString();
									break;

								case XML_ELEMENT_NAME_VERSION:
									string version = reader.ReadElementContentAsString();
									// A malformed version string makes the Version constructor
									// throw, which aborts the whole deserialisation.
									source.Version = new Version(version);
									break;

								case XML_ELEMENT_NAME_COMPUTER:
									source.Computer = reader.ReadElementContentAsString();
									break;

								default:
									handled = false;
									break;
							}
						}

						// Non-element nodes and unrecognised elements advance by a single Read.
						if (!handled)
						{
							moreXmlToRead = reader.Read();
						}
					}
				}

				return source;
			}
		}
	}
}
