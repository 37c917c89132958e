using System;
using System.IO;
using Evtalor.EmailSignatureManager.Shared.Enumerations;

namespace Evtalor.EmailSignatureManager.Shared.Models
{
    public partial class InstalledTemplateInfo
    {
        /// <summary>
        /// The SHA-1 of the installed file of the template in that format, or null when the file is not there.
        /// </summary>
        internal static String CalculateChecksum(DirectoryInfo folder, String name, TemplateFormat format)
        {
            FileInfo file = folder.GetFile(name, format);
            return file.Exists ? file.GenerateFormattedSha1Hash() : null;
        }
    }
}
