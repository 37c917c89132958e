/*
 * Bit flags for how a template is installed; for example, Install | InstallAsDefault is 3.
 */
using System;

namespace Evtalor.EmailSignatureManager.Shared.Enumerations
{
    [Flags]
    public enum TemplateInstallFlags
    {
        None = 0,

        Install = 0b1,
        InstallAsDefault = 0b10,
        InstallAsReplyForward = 0b100
    }
}
