/*
 * Records why generating one template failed: its name, id, type, a reason message, an optional
 * custom-data failure reason and whether the failure was client side. Instances come only from the
 * Build factories or Deserialise, each starting from the parameterless constructor's defaults and
 * overwriting what it knows. Serialise writes a Template element with one child per value and
 * Deserialise reads one back, keeping the defaults for missing or unparsable children.
 * IsClientSideFailure is not written, so a deserialised instance always reports false.
 */
using System;
using System.Xml;
using Evtalor.Common;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Exceptions;
using Evtalor.RuntimeSupport;

namespace Evtalor.EmailSignatureManager.Shared.Models
{
    public class GenerationFailedTemplate
    {
        internal const string XML_ELEMENT_NAME_ROOT = "Template";
        private const string XML_ELEMENT_NAME_NAME = "Name";
        private const string XML_ELEMENT_NAME_ID = "Id";
        private const string XML_ELEMENT_NAME_TYPE = "Type";
        private const string XML_ELEMENT_NAME_REASON = "Reason";
        private const string XML_ELEMENT_NAME_CUSTOM_DATA_REASON = "CustomDataReason";

        /// <summary>
        /// These defaults are the fallbacks for every other constructor and for Deserialise, e.g. a
        /// Template element with no Id child reads back as -1.
        /// </summary>
        private GenerationFailedTemplate()
        {
            Name = "<Unknown>";
            Id = -1;
            Type = TemplateType.Signature;
            Reason = "An unknown error occurred generating the template";
            CustomDataReason = null;
            IsClientSideFailure = false;
        }

        /// <summary>
        /// template must not be null; name, id and type are copied while Reason keeps the generic
        /// default.
        /// </summary>
        private GenerationFailedTemplate(Template template)
            : this()
        {
            Name = template.Name;
            Id = template.Id;
            Type = template.Type;
        }

        private GenerationFailedTemplate(Template template, string reason, bool isClientSideFailure)
            : this(template)
        {
            Reason = reason;
            IsClientSideFailure = isClientSideFailure;
        }

        public string Name { get; private set; }

        public int Id { get; private set; }

        public TemplateType Type { get; private set; }

        public string Reason { get; private set; }

        public CustomDataLoadExceptionReason? CustomDataReason { get; private set; }

        public bool IsClientSideFailure { get; private set; }

        internal static GenerationFailedTemplate Build(Template template, string reason, bool isClientSideFailure)
        {
            return new GenerationFailedTemplate(template, reason, isClientSideFailure);
        }

        /// <summary>
        /// Reason is replaced only when the fetch result carries an exception, and CustomDataReason
        /// only when that exception is a CustomDataLoadException; a null or empty customName keeps
        /// the template's name.
        /// </summary>
        internal static GenerationFailedTemplate Build(Template template, FetchUserDataResult fetchResult, string customName = null)
        {
            var result = new GenerationFailedTemplate(template);

            if (!string.IsNullOrEmpty(customName))
            {
                result.Name = customName;
            }

            if (fetchResult != null)
            {
                if (fetchResult.Exception != null)
                {
                    result.Reason = fetchResult.Exception.Message;

                    var cdle = fetchResult.Exception as CustomDataLoadException;

                    if (cdle != null)
                    {
                        result.CustomDataReason = cdle.Reason;
                    }
                }
            }

            return result;
        }

        internal void Serialise(XmlWriter writer)
        {
            Guard.NotNull(nameof(writer), writer);

            writer.WriteStartElement(XML_ELEMENT_NAME_ROOT);
            // Deserialise looks children up by name, so the order written here is not relied on
            // when reading.
            writer.WriteElementString(XML_ELEMENT_NAME_ID, Id);
            writer.WriteElementString(XML_ELEMENT_NAME_NAME, Name);
            writer.WriteElementString(XML_ELEMENT_NAME_TYPE, Type);
            writer.WriteElementString(XML_ELEMENT_NAME_REASON, Reason);
            writer.WriteElementString(XML_ELEMENT_NAME_CUSTOM_DATA_REASON, CustomDataReason);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads a Template element as written by Serialise; the reader is left on its end (or on it when empty).
        /// </summary>
        internal static GenerationFailedTemplate Deserialise(XmlReader reader)
        {
            // The reader must be on the Template element, since ReadSubtree throws
            // InvalidOperationException on any other node type.
            Guard.NotNull(nameof(reader), reader);

            var document = new XmlDocument();
            // Loading the subtree into a document lets children be found by name in any order and
            // ignores unknown ones.
            using (XmlReader subtree = reader.ReadSubtree())
            {
                document.Load(subtree);
            }

            XmlElement root = document.DocumentElement;
            // root[name] gives the first child element with that name, or null when absent, which
            // the lines below turn into the default.
            string Text(string name) => root[name]?.InnerText;

            var result = new GenerationFailedTemplate();
            result.Name = Text(XML_ELEMENT_NAME_NAME) ?? result.Name;
            // Example: a missing Id or text such as "abc" leaves -1.
            result.Id = int.TryParse(Text(XML_ELEMENT_NAME_ID), out int id) ? id : result.Id;
            result.Type = Text(XML_ELEMENT_NAME_TYPE).DeserialiseCaseInsensitive(result.Type);
            result.Reason = Text(XML_ELEMENT_NAME_REASON) ?? result.Reason;

            string customDataReason = Text(XML_ELEMENT_NAME_CUSTOM_DATA_REASON);
            // A missing or blank element leaves CustomDataReason null instead of converting it to
            // the enum's default value.
            if (!string.IsNullOrWhiteSpace(customDataReason))
            {
                result.CustomDataReason = customDataReason.DeserialiseCaseInsensitive(default(CustomDataLoadExceptionReason));
            }

            return result;
        }
    }
}
