/*
 * Extension methods that generate signature content from templates and edit templates in a
 * chainable style. GenerateContent wraps a template in GeneratedTemplateContent, appends the
 * campaign and disclaimer templates associated with the user's groups, optionally appends
 * evaluation text, and then processes the combined content with the user data and settings. The
 * setter helpers change a template in place and return the same instance, which lets
 * CloneWithNewContent chain them on a clone; AsType casts the result back to the caller's generic
 * type.
 */
using System.Diagnostics;

using System;
using System.IO;

using Evtalor.Common;
using Evtalor.DataAccessShared;
using Evtalor.EmailSignatureManager.Shared.Models;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.Licensing;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory;

namespace Evtalor.EmailSignatureManager.Shared
{
    public static partial class TemplateExtensions
    {
        /// <summary>
        /// Decides whether to add evaluation text from the license manager, then delegates to the
        /// overload below.
        /// </summary>
        internal static GeneratedTemplateContent GenerateContent(this Evtalor.EmailSignatureManager.Shared.Models.Template template, Evtalor.EmailSignatureManager.Shared.Models.TemplateCollection templatesInStore, Evtalor.EmailSignatureManager.Shared.Enumerations.ProcessTemplateOptions options, Evtalor.RuntimeSupport.ActiveDirectory.ADUser user, Evtalor.EmailSignatureManager.Shared.Models.UserData data, ApplicationSettings signSettings)
        {
            bool addEvaluationExclaimers = ApplicationLicenseManager.IsAutomaticEvaluationLicense;

            return GenerateContent(template, templatesInStore, options, user, data, signSettings, addEvaluationExclaimers);
        }

        internal static GeneratedTemplateContent GenerateContent(this Evtalor.EmailSignatureManager.Shared.Models.Template template, Evtalor.EmailSignatureManager.Shared.Models.TemplateCollection templatesInStore, Evtalor.EmailSignatureManager.Shared.Enumerations.ProcessTemplateOptions options, Evtalor.RuntimeSupport.ActiveDirectory.ADUser user, Evtalor.EmailSignatureManager.Shared.Models.UserData data, ApplicationSettings signSettings, bool addEvaluationExclaimers)
        {
            using (var op = Evtalor.RuntimeSupport.ApplicationLog.OperationFactory.Build<SharedOperation>("TemplateExtensions", "BuildSignatureContent"))
            {
                op.Debug("Generating content of signature '" + template.Name + "' for user '" + user.DisplayOrCommonName + "'...");

                GeneratedTemplateContent content = new GeneratedTemplateContent(template).ThrowIfDefinitionsNotDefined();

                ADSearchConfiguration searchConfiguration = ADSearchConfiguration.Deserialise(signSettings.ADSearchConfiguration, true);

                // Groups are resolved with the stored AD search configuration and the
                // nested-groups setting, and are passed to both appends below.
                ADGroupCollection groups = user.GetGroups(searchConfiguration, signSettings.IncludeNestedGroups, true);

                // Campaign content is appended first, then the disclaimer, then any evaluation
                // text, and this call order is the order of the appended sections.
                content.AppendAssociatedTemplate(TemplateType.Campaign, templatesInStore, user, groups);
                content.AppendAssociatedTemplate(TemplateType.Disclaimer, templatesInStore, user, groups);

                if (addEvaluationExclaimers)
                {
                    content.AppendHtml(SignRuntime.EvaluationExclaimerHtml);
                    content.AppendPlainText(SignRuntime.EvaluationExclaimerText);
                }

                // Process runs only after every append, so it works on the combined content rather
                // than on the template alone.
                content.Process(options, data, signSettings);

                return content;
            }
        }

        /// <summary>
        /// Builds the file name from the template name and, when requested, adds '.' plus the
        /// type's English name. For example, a template named 'Main' becomes 'Main.&lt;type
        /// name&gt;'; folder.GetFile then resolves that name for the given format.
        /// </summary>
        internal static System.IO.FileInfo GetFile(this Evtalor.EmailSignatureManager.Shared.Models.ITemplate template, System.IO.DirectoryInfo folder, Evtalor.EmailSignatureManager.Shared.Enumerations.TemplateFormat format, bool includeTypeInName = false)
        {
            string fileName = template.Name;

            if (includeTypeInName)
            {
                fileName = fileName + "." + template.Type.ToEnglishName();
            }

            return folder.GetFile(fileName, format);
        }

        public static TTemplateType SetName<TTemplateType>(this TTemplateType template, string name) where TTemplateType : Evtalor.EmailSignatureManager.Shared.Models.ITemplate
        {
            Guard.NotNull(template);
            Guard.NotNullEmptyOrWhitespace("name", name);

            template.Name = name;

            return template;
        }

        public static TTemplateType SetActive<TTemplateType>(this TTemplateType template, bool active) where TTemplateType : Evtalor.EmailSignatureManager.Shared.Models.ITemplate
        {
            Guard.NotNull(template);

            // Only AppendableTemplate has an Active flag here; other template types are returned
            // unchanged.
            if (template is AppendableTemplate appendable)
            {
                appendable.Active = active;
            }

            return template;
        }

        internal static TTemplateType SetHtmlContent<TTemplateType>(this TTemplateType template, string html) where TTemplateType : Evtalor.EmailSignatureManager.Shared.Models.Template
        {
            return template.SetContent(html, template.Text);
        }

        /// <summary>
        /// Besides storing both texts, this marks the HTML as not designed in source and flags the
        /// definitions as available.
        /// </summary>
        internal static TTemplateType SetContent<TTemplateType>(this TTemplateType template, string html, string text) where TTemplateType : Evtalor.EmailSignatureManager.Shared.Models.Template
        {
            Guard.NotNull(template);

            template.HTML = html;
            template.HTMLDesignedInSource = false;

            template.Text = text;

            template.DefinitionsAvailable = true;

            return template;
        }

        public static TTemplateType ResetIdentifier<TTemplateType>(this TTemplateType template) where TTemplateType : Evtalor.EmailSignatureManager.Shared.Models.Template
        {
            Guard.NotNull(template);

            // Sets Id to 0 and returns the same instance for chaining.
            template.Id = 0;

            return template;
        }

        public static TTemplateType ClearSettings<TTemplateType>(this TTemplateType template) where TTemplateType : Evtalor.EmailSignatureManager.Shared.Models.Template
        {
            Guard.NotNull(template);

            template.Settings = null;

            return template;
        }

        public static TTemplateType CloneWithNewContent<TTemplateType>(this TTemplateType template, GeneratedTemplateContent content) where TTemplateType : Evtalor.EmailSignatureManager.Shared.Models.Template
        {
            Evtalor.EmailSignatureManager.Shared.Models.ITemplate result = template.CloneWithNewContent<TTemplateType>(content.Html, content.PlainText);

            return result.AsType<TTemplateType>();
        }

        /// <summary>
        /// Clones first so the changes apply to the copy; the clone is set active and stamped with
        /// the current user name. AsType throws ArgumentException if the chain returns an object
        /// that is not a TTemplateType.
        /// </summary>
        public static TTemplateType CloneWithNewContent<TTemplateType>(this TTemplateType template, string html, string text) where TTemplateType : Evtalor.EmailSignatureManager.Shared.Models.Template
        {
            Guard.NotNull(template);

            string createdBy = SignUtilities.GetCurrentUserName();

            Evtalor.EmailSignatureManager.Shared.Models.ITemplate result = template.Clone()
                .SetContent(html, text)
                .SetActive(true)
                .SetCreatedBy(createdBy, false);

            return result.AsType<TTemplateType>();
        }

        /// <summary>
        /// A matching type is returned as it is; otherwise the method returns default (null for
        /// reference types) when throwIfIncorrectType is false, or throws ArgumentException.
        /// </summary>
        public static TTemplateType AsType<TTemplateType>(this Evtalor.EmailSignatureManager.Shared.Models.ITemplate template, bool throwIfIncorrectType = true) where TTemplateType : Evtalor.EmailSignatureManager.Shared.Models.ITemplate
        {
            if (template is TTemplateType convertedTemplate)
            {
                return convertedTemplate;
            }
            else if (throwIfIncorrectType == false)
            {
                return default(TTemplateType);
            }
            else
            {
                throw new System.ArgumentException("This template cannot be converted to the specified type");
            }
        }
    }
}
