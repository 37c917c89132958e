/*
 * Turns a template definition into final signature content. For HTML, it checks the head for
 * styles before resolving fields. It then resolves the fields with the classic template engine and
 * the user's data, and wraps the result in the identifying block when asked. Finally it returns
 * either the body's inner HTML or the whole document. Parse errors, unresolved fields and missing
 * data become deployment-log lines, while head styles either warn or throw, depending on the
 * options. Also builds the name of the images folder that sits beside an installed signature.
 */
using System;
using HtmlAgilityPack;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Models;
using Evtalor.EmailSignatureManager.Shared.Parsing;

namespace Evtalor.EmailSignatureManager.Shared
{
    public static partial class SignRuntime
    {
        /// <summary>
        /// The id of the block that marks a generated signature in HTML (the signature injection looks for it).
        /// </summary>
        internal const string IDENTIFYING_DIV_ID = "Email-Signature-Manager-Signature";

        /// <summary>
        /// Resolves a template definition for a user (classic template language, values from <paramref name="data"/>),
        /// then applies the options: head styles checked, the original HTML header kept or dropped, the result wrapped
        /// in the identifying block. Parse problems and unresolved fields go to the deployment log.
        /// </summary>
        internal static string ProcessTemplate(string name, TemplateType type, ProcessTemplateOptions options, TemplateFormat format,
            string definition, UserData data, ApplicationSettings settings)
        {
            if (string.IsNullOrEmpty(definition))
            {
                // A null definition yields an empty string; an empty one is returned as is.
                return definition ?? string.Empty;
            }

            bool isHtml = format == TemplateFormat.HTML;
            string content = definition;

            using (var operation = new SharedOperation(nameof(SignRuntime), nameof(ProcessTemplate), null))
            {
                // The head is only parsed when one of the two style options is set; when both are
                // set, the error option wins and throws.
                if (isHtml && (options.HasFlag(ProcessTemplateOptions.WarnIfHeadContainsStyles) || options.HasFlag(ProcessTemplateOptions.ErrorIfHeadContainsStyles)))
                {
                    var document = new HtmlDocument();
                    document.LoadHtml(definition);
                    if (document.ContainsStylesInHead())
                    {
                        if (options.HasFlag(ProcessTemplateOptions.ErrorIfHeadContainsStyles))
                        {
                            throw new InvalidOperationException("The HTML header of template '" + name + "' contains styles, which cannot be used here");
                        }

                        RecordInDeploymentLog(LogLineFlags.WriteToAllWithIndent, "WARNING: The HTML header of template '{0}' contains styles.", name);
                    }
                }

                // Without user data the content stays the raw definition, and the only effect is
                // an optional warning.
                if (data != null)
                {
                    var resolver = new TemplateFieldResolver(data)
                        .WithNormaliseWhitespace(settings != null && settings.NormaliseWhitespace)
                        .WithTrimFieldValues(settings != null && settings.TrimFieldValues);
                    ParsedTemplate parsed = new TemplateParser(ParseEngine.Classic, definition, isHtml, true).WithResolver(resolver).Parse(operation);
                    content = parsed.Content;

                    // A null exception list is treated as empty.
                    foreach (ParseException exception in parsed.Exceptions ?? new ParseException[0])
                    {
                        RecordInDeploymentLog(LogLineFlags.WriteToAllWithIndent, "ERROR: Template '{0}' ({1}): {2}", name, format, exception.Message);
                    }

                    foreach (string error in ((IFieldValueResolver)resolver).GetErrors())
                    {
                        RecordInDeploymentLog(LogLineFlags.WriteToAllWithIndent, "WARNING: Template '{0}' ({1}): {2}", name, format, error);
                    }

                    // Zero updated fields produce only a debug trace, not a deployment-log line.
                    if (options.HasFlag(ProcessTemplateOptions.WarnIfNoFieldsOrUserData) && parsed.UpdatedFieldsCount == 0)
                    {
                        operation.Debug("No fields were updated in the {0} definition of template '{1}'", format, name);
                    }
                }
                else if (options.HasFlag(ProcessTemplateOptions.WarnIfNoFieldsOrUserData))
                {
                    RecordInDeploymentLog(LogLineFlags.WriteToAllWithIndent, "WARNING: No user data was available for template '{0}'.", name);
                }

                if (isHtml)
                {
                    // The resolved content is parsed again, not the original definition, so the
                    // wrapping and body extraction see the resolved fields.
                    var document = new HtmlDocument();
                    document.LoadHtml(content);
                    HtmlNode body = document.DocumentNode.SelectSingleNode("//body");

                    if (options.HasFlag(ProcessTemplateOptions.WrapInIdentifyingDivBlock))
                    {
                        // Without a body element, the whole document's inner HTML is wrapped
                        // instead.
                        HtmlNode container = body ?? document.DocumentNode;
                        container.InnerHtml = "<div id=\"" + IDENTIFYING_DIV_ID + "\">" + container.InnerHtml + "</div>";
                    }

                    // For "<html><head>…</head><body><p>Hi</p></body></html>", wrapping without
                    // PreserveOriginalHtmlHeader yields "<div
                    // id=\"Email-Signature-Manager-Signature\"><p>Hi</p></div>". With that option,
                    // or when there is no body, the whole document is returned.
                    content = !options.HasFlag(ProcessTemplateOptions.PreserveOriginalHtmlHeader) && body != null
                        ? body.InnerHtml
                        : document.DocumentNode.OuterHtml;
                }
            }

            return content;
        }

        /// <summary>
        /// The folder beside an installed signature that holds its images, as Outlook names it: "&lt;name&gt;_files".
        /// </summary>
        internal static string GetFolderNameForImages(string folder, string templateName)
        {
            // Folder "Signatures" and template "Standard" give "Signatures\Standard_files" on
            // Windows.
            return System.IO.Path.Combine(folder, templateName + "_files");
        }
    }
}
