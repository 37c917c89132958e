using System.Text;
using HtmlAgilityPack;

namespace Evtalor.Common.Signatures.Injection
{
	public partial class HtmlInjectionEngine
	{
		/// <summary>
		/// The updated content is written as <see cref="InjectionEngineBase.UnicodeEncoding"/>: when the source declares another
		/// character set in a meta element, that declaration is rewritten in the updated content.
		/// </summary>
		/// <returns>The content with the declaration updated, or null when there is nothing to update</returns>
		private string UpdateCharacterSet(string updatedContent, EmailHtmlBodySource source, InjectionOperation parentOperation)
		{
			var declaration = source.FindCharacterSetDeclaration();
			if (declaration is null || !declaration.GetCharacterSet().RequiresUpdateToUnicode())
			{
				return null;
			}
			using (var operation = new InjectionOperation(nameof(HtmlInjectionEngine), nameof(UpdateCharacterSet), parentOperation))
			{
				// Parse the updated content, so that the positions of the declaration are those in the updated content:
				var document = new HtmlDocument();
				document.LoadHtml(updatedContent);
				var node = document.DocumentNode.Descendants().FindCharacterSetDeclaration();
				if (node is null)
				{
					return null;
				}
				var index = node.OuterStartIndex;
				var length = node.GetOuterLength();
				var name = node.GetCharacerSetName();
				if (!node.SetCharacerSet(UnicodeEncoding))
				{
					return null;
				}
				operation.Debug("Changed the character set declaration from {OldCharacterSet} to {NewCharacterSet}", name, UnicodeEncoding.WebName);
				return new StringBuilder(updatedContent.Length + 8)
					.Append(updatedContent, 0, index)
					.Append(node.OuterHtml)
					.Append(updatedContent, index + length, updatedContent.Length - index - length)
					.ToString();
			}
		}
	}
}
