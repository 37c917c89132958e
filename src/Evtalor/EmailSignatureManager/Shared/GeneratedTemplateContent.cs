/*
 * Builds the final signature content for one template. It starts from the template's HTML and
 * plain text, lets callers append fragments or an associated template found for the user, and then
 * Process runs template processing over the combined content, adds image size attributes and
 * counts the images. Anything appended before Process is processed together with the template's
 * own text. The image counts stay at -1 until Process has run.
 */
using System;
using Evtalor.Common;
using Evtalor.Common.Signatures.Injection;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Models;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory;

namespace Evtalor.EmailSignatureManager.Shared
{
    public class GeneratedTemplateContent
    {
        // MEMBERS =====================================================================================================

        private readonly Template _basis;
        private string _html;
        private string _plainText;
        /// <summary>
        /// -1 means Process has not run yet; Process sets both counts.
        /// </summary>
        private int _httpImageCount = -1;
        private int _uncImageCount = -1;

        // CONSTRUCTORS ================================================================================================

        public GeneratedTemplateContent(Template basis)
        {
            _basis = basis;
            _html = basis.HTML;
            _plainText = basis.Text;
        }

        // PUBLIC PROPERTIES ===========================================================================================

        public string Html => _html;
        public string PlainText => _plainText;
        public int HttpImageCount => _httpImageCount;
        public int UncImageCount => _uncImageCount;

        // PUBLIC METHODS ==============================================================================================

        public void AppendHtml(string html)
        {
            // Merged as HTML fragments rather than joined as plain strings.
            _html = HtmlUtilities.MergeFragments(_html, html);
        }

        public void AppendPlainText(string text)
        {
            // Joined to the existing text with a new line.
            _plainText = StringUtilities.CombineWithNewLine(_plainText, text);
        }

        public void AppendAssociatedTemplate(TemplateType typeToAppend, TemplateCollection templatesInStore, ADUser user, ADGroupCollection memberOf)
        {
            using (SharedOperation operation = ApplicationLog.OperationFactory.Build<SharedOperation>("GeneratedTemplateContent", "AppendAssociatedTemplate"))
            {
                operation.RawData(string.Format("Looking for {0} to append to '{1}' ({2})...", typeToAppend.ToEnglishName(), _basis.Name, _basis.Id));

                // The match depends on the user and their group membership; when nothing matches,
                // the content is left unchanged.
                Template associatedTemplate = templatesInStore.FindAssociatedTemplate(_basis, typeToAppend, user, memberOf);
                if (associatedTemplate != null)
                {
                    operation.RawData(string.Format("Appending template '{0}' ({1})...", associatedTemplate.Name, associatedTemplate.Id));

                    // The type only changes the wording of the log line; every type is appended in
                    // the same way.
                    if (associatedTemplate.Type == TemplateType.Campaign)
                        SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToAllWithIndent, "Appending campaign '{0}'.", associatedTemplate.Name);
                    else if (associatedTemplate.Type == TemplateType.Disclaimer)
                        SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToAllWithIndent, "Appending disclaimer '{0}'.", associatedTemplate.Name);
                    else
                        SignRuntime.RecordInDeploymentLog(LogLineFlags.WriteToAllWithIndent, "Appending template '{0}'.", associatedTemplate.Name);

                    AppendHtml(associatedTemplate.HTML);
                    AppendPlainText(associatedTemplate.Text);
                }
                else
                    operation.RawData("No template found to append");
            }
        }

        public void Process(ProcessTemplateOptions options, UserData data, ApplicationSettings signSettings)
        {
            // The HTML is processed before the size attributes are inserted, so attributes are
            // added to the images of the processed output.
            _html = SignRuntime.ProcessTemplate(_basis.Name, _basis.Type, options, TemplateFormat.HTML, _html, data, signSettings);
            _html = InsertImageSizeAttributesEngine.Process(_html, _basis.Name);

            // The counts come from the processed HTML together with the template's list of images
            // to embed.
            CopyImagesEngine.GetImageCount(_html, _basis.ImagesToEmbed, out _uncImageCount, out _httpImageCount);

            // Stationery gets an empty plain-text part instead of processed text.
            if (_basis.Type != TemplateType.Stationery)
                _plainText = SignRuntime.ProcessTemplate(_basis.Name, _basis.Type, options, TemplateFormat.PlainText, _plainText, data, signSettings);
            else
                _plainText = string.Empty;
        }

        /// <summary>
        /// Returns this so the call can be chained, and throws an ApplicationException when the
        /// template's definitions are not available.
        /// </summary>
        internal GeneratedTemplateContent ThrowIfDefinitionsNotDefined()
        {
            if (_basis.DefinitionsAvailable)
                return this;

            throw new ApplicationException("Failed to load the signature definitions");
        }
    }
}
