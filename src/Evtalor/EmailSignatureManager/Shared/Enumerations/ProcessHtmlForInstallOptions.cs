/*
 * Bit options for preparing HTML before install, combined with |; for example, CopyImagesLocal |
 * AddVmlCode is 3.
 */
using System;

namespace Evtalor.EmailSignatureManager.Shared.Enumerations
{
    [Flags]
    internal enum ProcessHtmlForInstallOptions
    {
        None = 0,

        CopyImagesLocal = 1,

        AddVmlCode = 2,

        InsertImageSizeAttributes = 4,

        ChangeEncodingToWindows1252 = 8
    }
}
