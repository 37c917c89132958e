using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.RuntimeSupport;

namespace Evtalor.EmailSignatureManager.Shared.Models
{
	public abstract partial class Template
	{
		/// <summary>
		/// Reads one element of the Data column's XML; true when the element was this template's and the reader has
		/// moved past it.
		/// </summary>
		protected virtual Boolean ReadExtendedProperty(XmlReader reader)
		{
			if (reader.Name == Constants.XML_ELEMENT_NAME_DATA_HTML_DESIGNED_IN_SOURCE)
			{
				HTMLDesignedInSource = reader.ReadElementContentAsString().DeserialiseToBoolean(false);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Stamps a new record as created (and so modified) by the user now; an import keeps audit values it brought.
		/// </summary>
		internal Template SetCreatedBy(String user, Boolean isDuringImport)
		{
			if (!isDuringImport || String.IsNullOrWhiteSpace(CreatedBy))
			{
				CreatedBy = user;
				CreatedDateTime = DateTime.Now;
			}

			return SetModifiedBy(user, isDuringImport);
		}

		internal Template SetModifiedBy(String user, Boolean isDuringImport)
		{
			if (!isDuringImport || String.IsNullOrWhiteSpace(ModifiedBy))
			{
				ModifiedBy = user;
				ModifiedDateTime = DateTime.Now;
			}

			return this;
		}

		/// <summary>
		/// Reads a Template element as written by <see cref="Serialise(XmlWriter, Boolean)"/>; the reader is left on the
		/// element's end (or on the element when it is empty).
		/// </summary>
		public static Template Deserialise(XmlReader reader)
		{
			var document = new XmlDocument();
			using (XmlReader subtree = reader.ReadSubtree())
			{
				document.Load(subtree);
			}

			XmlElement root = document.DocumentElement;
			String Text(String name) => root[name]?.InnerText;

			String typeText = Text(Constants.XML_ELEMENT_NAME_TYPE);
			TemplateType type = Int32.TryParse(typeText, out Int32 typeNumber)
				? (TemplateType)typeNumber
				: typeText.DeserialiseCaseInsensitive(TemplateType.Signature);

			Template template = TemplateFactory.Instance.BuildNewTemplate(type);
			template.Id = Int32.TryParse(Text(Constants.XML_ELEMENT_NAME_ID), out Int32 id) ? id : 0;
			template.Name = Text(Constants.XML_ELEMENT_NAME_NAME);
			template.HTML = Text(Constants.XML_ELEMENT_NAME_HTML);
			template.Text = Text(Constants.XML_ELEMENT_NAME_TEXT);
			template.Settings = Text(Constants.XML_ELEMENT_NAME_SETTINGS);
			template.DefinitionsAvailable = true;
			template.MarkUnchanged();

			return template;
		}

		public partial class SerialisableGroupCollection
		{
			/// <summary>
			/// A separate copy of the collection (through its XML form), or null for null.
			/// </summary>
			internal static SerialisableGroupCollection CloneIfDefined(SerialisableGroupCollection source)
			{
				if (source == null)
				{
					return null;
				}

				using (XmlReader reader = XmlSerialisationUtilities.GetXmlReaderForString(source.Serialise(), true))
				{
					reader.MoveToContent();
					return Deserialise(reader);
				}
			}
		}
	}

	public abstract partial class AppendableTemplate
	{
		/// <summary>
		/// True when the template is appended to every signature (AppendTo is "ALL"); otherwise AppendTo lists the
		/// signature IDs, comma-separated.
		/// </summary>
		public bool IsAppendedToAllSignatures =>
			String.Equals(AppendTo?.Trim(), Constants.TEMPLATE_APPEND_TO_ALL, StringComparison.OrdinalIgnoreCase);

		/// <summary>
		/// The signature IDs in AppendTo; null when appended to all signatures or when none are named.
		/// </summary>
		public IList<int> GetAppendedToIdentifiers()
		{
			if (IsAppendedToAllSignatures || String.IsNullOrWhiteSpace(AppendTo))
			{
				return null;
			}

			var identifiers = new List<int>();
			foreach (String part in AppendTo.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				if (Int32.TryParse(part.Trim(), out Int32 identifier))
				{
					identifiers.Add(identifier);
				}
			}

			return identifiers;
		}

		protected override Boolean ReadExtendedProperty(XmlReader reader)
		{
			switch (reader.Name)
			{
				case Constants.XML_ELEMENT_NAME_DATA_ACTIVE:
					Active = reader.ReadElementContentAsString().DeserialiseToBoolean(true);
					return true;
				case Constants.XML_ELEMENT_NAME_DATA_SCHEDULE_START:
					ScheduleStart = reader.ReadElementContentAsString().DeserialiseToDateTime(DateTimeKind.Unspecified, DateTime.MinValue);
					return true;
				case Constants.XML_ELEMENT_NAME_DATA_SCHEDULE_END:
					ScheduleEnd = reader.ReadElementContentAsString().DeserialiseToDateTime(DateTimeKind.Unspecified, DateTime.MaxValue);
					return true;
				case Constants.XML_ELEMENT_NAME_DATA_APPEND_TO:
					String appendTo = reader.ReadElementContentAsString();
					AppendTo = String.IsNullOrEmpty(appendTo) ? null : appendTo;
					return true;
				case Constants.XML_ELEMENT_NAME_DATA_ENABLED_GROUPS:
					SerialisableGroupCollection groups = SerialisableGroupCollection.Deserialise(reader);
					EnabledGroups = groups.Count > 0 ? groups : null;
					return false;
				default:
					return base.ReadExtendedProperty(reader);
			}
		}
	}

	public partial class DeploymentData
	{
		public bool HasCombinedDeployments => mCombinedDeployments != null && mCombinedDeployments.Count > 0;

		/// <summary>
		/// Adds another matched configuration to this one: settings this one leaves unchanged are taken from the other,
		/// the other's templates are added, and its name is recorded among the combined deployments.
		/// </summary>
		internal DeploymentData Combine(DeploymentData other)
		{
			if (other == null)
			{
				return this;
			}

			if (DoNotChangeDefaultSignature) DefaultSignature = other.DefaultSignature;
			if (DoNotChangeReplyForwardSignature) ReplyForwardSignature = other.ReplyForwardSignature;
			if (DoNotChangeDefaultStationery) DefaultStationery = other.DefaultStationery;
			if (DoNotChangeOWADefaultSignature) OWADefaultSignature = other.OWADefaultSignature;
			if (DoNotChangeMobileSignature) MobileSignature = other.MobileSignature;
			if (RemoveOtherSignatures == RemoveOtherSignaturesMode.UseGlobalSetting) RemoveOtherSignatures = other.RemoveOtherSignatures;
			if (InstallReadOnly == InstallReadOnlyMode.UseGlobalSetting) InstallReadOnly = other.InstallReadOnly;

			IEnumerable<Template> mine = (IEnumerable<Template>)mAllTemplates ?? Enumerable.Empty<Template>();
			IEnumerable<Template> theirs = (IEnumerable<Template>)other.Templates ?? Enumerable.Empty<Template>();
			SetTemplates(mine.Concat(theirs).ToList());

			AddCombinedDeploymentName(other.SourceName);
			return this;
		}
	}
}
