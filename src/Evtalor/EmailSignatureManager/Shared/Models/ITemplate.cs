/*
 * Common shape of a template: a read-only type, capabilities, id and timestamps, plus an editable
 * name, HTML, text and description.
 */
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using System;

namespace Evtalor.EmailSignatureManager.Shared.Models
{
    public interface ITemplate
    {
        TemplateType Type { get; }

        TemplateCharacteristics Characteristics { get; }

        int Id { get; }
        string Name { get; set; }

        string HTML { get; set; }
        string Text { get; set; }

        string Description { get; set; }

        DateTimeOffset WhenCreatedLocal { get; }
        DateTimeOffset LastModifiedLocal { get; }
    }
}
