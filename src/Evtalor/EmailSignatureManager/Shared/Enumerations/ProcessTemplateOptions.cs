/*
 * Bit options that steer template processing, plus preset combinations for each target.
 */
using System;

namespace Evtalor.EmailSignatureManager.Shared.Enumerations
{
    [Flags]
    public enum ProcessTemplateOptions
    {
        None = 0,

        WrapInIdentifyingDivBlock = 0b1,
        PreserveOriginalHtmlHeader = 0b10,
        WarnIfNoFieldsOrUserData = 0b100,
        WarnIfHeadContainsStyles = 0b1000,
        ErrorIfHeadContainsStyles = 0b10000,

        /// <summary>
        /// Sets the lowest four bits; DefaultForPreview has the same value, so the two cannot be
        /// told apart.
        /// </summary>
        DefaultForOutlookAndOwaSignatures = 0b1111,
        DefaultForOutlookStationery = 0b10,
        /// <summary>
        /// Wrap (1), warn if no fields (4) and error on head styles (16) give 21.
        /// </summary>
        DefaultForMobileDeviceSignatures = 0b10101,
        DefaultForPreview = 0b1111,
        DefaultForEditorPreview = 0b10
    }
}
