/*
 * Bit flags for what a template supports; None means no extra capability.
 */
using System;

namespace Evtalor.EmailSignatureManager.Shared.Enumerations
{
    [Flags]
    public enum TemplateCharacteristics
    {
        None = 0,

        CanUseCustomDataSource = 0b1,
        CanDefineClientSettings = 0b10,
        TextPropertyIsFixed = 0b100
    }
}
