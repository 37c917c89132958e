using System.IO;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Models;

namespace Evtalor.EmailSignatureManager.Shared
{
    public static partial class TemplateExtensions
    {
        /// <summary>
        /// The file for a template of the given format in the folder, as Outlook names them: "name.htm" or "name.txt".
        /// </summary>
        internal static FileInfo GetFile(this DirectoryInfo folder, string fileName, TemplateFormat format)
        {
            string extension = format == TemplateFormat.PlainText ? ".txt" : ".htm";
            return new FileInfo(Path.Combine(folder.FullName, fileName + extension));
        }
    }
}
