using System.Xml;

namespace Evtalor.EmailSignatureManager.Shared.ClientServer
{
	public partial class GetSignaturesResponse
	{
		/// <summary>
		/// Writes the templates that could not be generated (read back by DeserialiseFailedTemplates); nothing when there are none.
		/// </summary>
		private void SerialiseFailedTemplates(XmlWriter writer)
		{
			if (this.FailedTemplates != null && this.FailedTemplates.Count > 0)
			{
				writer.WriteStartElement(Constants.XML_ELEMENT_NAME_FAILED_TEMPLATES);
				foreach (var template in this.FailedTemplates)
				{
					template.Serialise(writer);
				}
				writer.WriteEndElement();
			}
		}
	}
}
