/*
 * Turns a response's XML back into a GetSignaturesResponse. It checks the root first, then fills
 * the simple fields from the text of child elements. Nested parts (source, deployment information,
 * failed templates, templates) go to their own deserialisers through Read, which wraps an element
 * in an XmlNodeReader. DeserialiseData rebuilds the DeploymentData and its template ids. A missing
 * optional element leaves its property at the value the constructor gave it, except Data, which
 * becomes null.
 */
using System;
using System.Xml;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Models;
using Evtalor.RuntimeSupport;
using DeploymentInformation = Evtalor.EmailSignatureManager.Shared.Models.UserDeployment.DeploymentInformation;

namespace Evtalor.EmailSignatureManager.Shared.ClientServer
{
	public partial class GetSignaturesResponse
	{
		/// <summary>
		/// Reads a response written by Serialise (as kept in the user's mailbox or sent by the Client Access Service): the
		/// deployment data, its templates, the application settings, the deployment information and the failed templates.
		/// </summary>
		public static GetSignaturesResponse Deserialise(string xml, string identifier, bool loadedFromMailbox)
		{
			var document = new XmlDocument();
			document.LoadXml(xml);
			XmlElement root = document.DocumentElement;
			// LoadXml above throws on malformed XML; this check rejects well-formed XML of another
			// kind before any property is touched.
			if (root.Name != Constants.XML_ELEMENT_NAME_ROOT || root.GetAttribute(Constants.XML_ATTRIBUTE_NAME_TYPE) != Constants.TYPE_NAME)
			{
				throw new System.IO.InvalidDataException("The XML is not a '" + Constants.TYPE_NAME + "' response");
			}

			string version = root.GetAttribute(Constants.XML_ATTRIBUTE_NAME_VERSION);
			// GetAttribute returns an empty string for a missing attribute, so a response with no
			// Version is read as the current version.
			var response = new GetSignaturesResponse(string.IsNullOrWhiteSpace(version) ? Constants.CURRENT_VERSION : version, identifier, loadedFromMailbox);

			// Yields null rather than throwing when the child element is absent.
			string Text(string name) => root[name]?.InnerText;

			string generated = Text(Constants.XML_ELEMENT_WHEN_GENERATED_UTC);
			// Only a non-blank value replaces the constructor's WhenGeneratedUtc.
			if (!string.IsNullOrWhiteSpace(generated))
				response.WhenGeneratedUtc = generated.DeserialiseToDateTime(DateTimeKind.Utc, DateTime.MinValue);

			// A blank Identifier element keeps the identifier passed in by the caller.
			if (!string.IsNullOrWhiteSpace(Text(Constants.XML_ELEMENT_NAME_IDENTIFIER)))
				response.Identifier = Text(Constants.XML_ELEMENT_NAME_IDENTIFIER);

			response.Result = Text(Constants.XML_ELEMENT_NAME_RESULT).DeserialiseCaseInsensitive(TemplatesWorkResult.Unknown);
			response.IsDefaultResponseToRemoveSignatures = Text(Constants.XML_ELEMENT_NAME_DEFAULT_RESPONSE_REMOVE_SIGNATURES).DeserialiseToBoolean(false);
			response.IsDefaultResponseToPreserveSignatures = Text(Constants.XML_ELEMENT_NAME_DEFAULT_RESPONSE_PRESERVE_SIGNATURES).DeserialiseToBoolean(false);

			Read(root[SourceDetails.XML_ELEMENT_NAME_ROOT], reader => response.Source = SourceDetails.Deserialise(reader));
			// The current element name is tried first and the older name second, so responses
			// written in either form still load.
			Read(root[DeploymentInformation.ELEMENT_NAME_ROOT] ?? root[DeploymentInformation.ELEMENT_NAME_ROOT_OLD], reader => response.DeploymentInformation = DeploymentInformation.Deserialise(reader));
			Read(root[Constants.XML_ELEMENT_NAME_FAILED_TEMPLATES], reader => response.FailedTemplates = DeserialiseFailedTemplates(reader));
			// Assigned unconditionally, so a response without deployment data ends up with Data
			// set to null.
			response.Data = DeserialiseData(root[DeploymentData.Constants.XML_ELEMENT_NAME_ROOT]);
			if (root[ApplicationSettings.Constants.XML_ELEMENT_NAME_ROOT] != null)
				response.Settings = ApplicationSettings.Deserialise(root[ApplicationSettings.Constants.XML_ELEMENT_NAME_ROOT]);

			return response;
		}

		/// <summary>
		/// Does nothing for a null element. MoveToContent advances the fresh reader onto the
		/// element itself before the callback runs. The reader is disposed afterwards, so callbacks
		/// must finish with it before returning.
		/// </summary>
		private static void Read(XmlElement element, Action<XmlReader> read)
		{
			if (element == null)
				return;

			using (XmlReader reader = new XmlNodeReader(element))
			{
				reader.MoveToContent();
				read(reader);
			}
		}

		private static DeploymentData DeserialiseData(XmlElement element)
		{
			if (element == null)
				return null;

			string Text(string name) => element[name]?.InnerText;
			// For example, "12" gives 12, while a missing element or "abc" gives
			// TEMPLATE_ID_DO_NOT_CHANGE.
			int Id(string name) => int.TryParse(Text(name), out int id) ? id : DeploymentData.Constants.TEMPLATE_ID_DO_NOT_CHANGE;

			// The rule-based flag comes from the element's presence, not its text, so even an
			// element containing "false" gives true.
			var data = new DeploymentData(
				Text(DeploymentData.Constants.XML_ELEMENT_NAME_SOURCE).DeserialiseCaseInsensitive(DeploymentDataSource.Unknown),
				Text(DeploymentData.Constants.XML_ELEMENT_NAME_SOURCE_ID),
				Text(DeploymentData.Constants.XML_ELEMENT_NAME_SOURCE_NAME),
				element[DeploymentData.Constants.XML_ELEMENT_NAME_SOURCE_RULE_BASED] != null);

			data.DefaultSignature = Id(DeploymentData.Constants.XML_ELEMENT_NAME_DEFAULT_SIGNATURE);
			data.ReplyForwardSignature = Id(DeploymentData.Constants.XML_ELEMENT_NAME_REPLY_FORWARD_SIGNATURE);
			data.DefaultStationery = Id(DeploymentData.Constants.XML_ELEMENT_NAME_DEFAULT_STATIONERY);
			data.OWADefaultSignature = Id(DeploymentData.Constants.XML_ELEMENT_NAME_OWA_DEFAULT_SIGNATURE);
			data.MobileSignature = Id(DeploymentData.Constants.XML_ELEMENT_NAME_MOBILE_SIGNATURE);
			// The current value is the fallback, so a missing element keeps whatever
			// DeploymentData already holds.
			data.RemoveOtherSignatures = Text(DeploymentData.Constants.XML_ELEMENT_NAME_REMOVE_OTHER_SIGNATURES).DeserialiseCaseInsensitive(data.RemoveOtherSignatures);
			data.InstallReadOnly = Text(DeploymentData.Constants.XML_ELEMENT_NAME_INSTALL_READ_ONLY).DeserialiseCaseInsensitive(data.InstallReadOnly);

			// Starts empty so SetTemplates receives an empty collection, not null, when the
			// templates element is missing.
			TemplateCollection templates = new TemplateCollection();
			Read(element[TemplateCollection.Constants.XML_ELEMENT_NAME_ROOT], reader => templates = TemplateCollection.Deserialise(reader));
			data.SetTemplates(templates);

			return data;
		}
	}
}
