/*
 * Builds templates with their audit fields filled in. BuildNewTemplate goes through
 * TemplateFactory.Instance, blanks name and text, stamps creator and modifier as the current user
 * at one local time, and for appendable types also activates them for "ALL" with an open-ended
 * schedule unless bounds are given. BuildSignature and BuildBlankSignature construct Signature
 * directly.
 */
using System;
using Evtalor.EmailSignatureManager.Shared.Enumerations;

namespace Evtalor.EmailSignatureManager.Shared.Models
{
    public static class TemplateHelper
    {
        public static Template BuildNewTemplate(TemplateType type, string html, DateTime? scheduleStart = null, DateTime? scheduleEnd = null)
        {
            var template = TemplateFactory.Instance.BuildNewTemplate(type);
            template.Name = string.Empty;
            template.HTML = html;
            template.Text = string.Empty;
            template.Settings = null;
            template.CreatedBy = SignUtilities.GetCurrentUserName();
            template.CreatedDateTime = DateTime.Now;
            // Modified values are copied from the created ones, so a new template starts with
            // equal created and modified stamps.
            template.ModifiedBy = template.CreatedBy;
            template.ModifiedDateTime = template.CreatedDateTime;

            var appendable = template as AppendableTemplate;

            if (appendable != null)
            {
                appendable.Active = true;
                appendable.AppendTo = "ALL";
                // Missing bounds become DateTime.MinValue and DateTime.MaxValue; e.g. only
                // scheduleStart given yields that start with an end of MaxValue.
                appendable.ScheduleStart = scheduleStart ?? DateTime.MinValue;
                appendable.ScheduleEnd = scheduleEnd ?? DateTime.MaxValue;
                appendable.EnabledGroups = null;
            }

            return template;
        }

        /// <summary>
        /// Unlike the other builders, this sets no created or modified fields.
        /// </summary>
        public static Signature BuildSignature(int id, string name, string html, string plainText, EmbeddedImageCollection imagesToEmbed)
        {
            var sig = new Signature();

            sig.Id = id;
            sig.Name = name;
            sig.HTML = html;
            sig.Text = plainText;
            sig.ImagesToEmbed = imagesToEmbed;

            return sig;
        }

        public static Signature BuildBlankSignature()
        {
            // Taken once so the created and modified times are identical.
            var now = DateTime.Now;

            return new Signature
                   {
                       Name = "<Blank Signature>",
                       HTML = "<html><body></body></html>",
                       Text = string.Empty,
                       CreatedBy = "System",
                       CreatedDateTime = now,
                       ModifiedBy = "System",
                       ModifiedDateTime = now
                   };
        }
    }
}
