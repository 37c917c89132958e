/*
 * Holds a template's original HTML alongside an optional rewritten version, plus the results of
 * the image-copying and VML-adding steps. Html returns the rewritten text only when it is
 * non-empty and otherwise falls back to the original.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Evtalor.EmailSignatureManager.Shared.Enumerations;

namespace Evtalor.EmailSignatureManager.Shared
{
    internal class ProcessHtmlForInstallResult
    {
        internal ProcessHtmlForInstallResult(string templateName, string original)
        {
            this.TemplateName = templateName;
            this.Original = original;
            // Updated starts null, so Html returns Original until SetUpdated stores non-empty
            // text. Setting an empty string behaves the same as never updating.
            this.Updated = null;
        }

        public string TemplateName { get; }

        public string Original { get; }

        public CopyImagesEngine.ProcessResult CopyImagesResult { get; internal set; }

        [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
        public bool HasCopiedImages => (CopyImagesResult != null) && (CopyImagesResult.CopiedCount != 0);

        public AddVectorMarkupLanguageEngine.ProcessResult AddVmlResult { get; internal set; }

        public string Updated { get; private set; }

        public bool HasUpdated => !String.IsNullOrEmpty(Updated);

        public string Html => HasUpdated ? Updated : Original;

        /// <summary>
        /// Writes a file list only when a VML result has been attached. Otherwise the call does
        /// nothing.
        /// </summary>
        internal void WriteFileListFile(string htmlFile)
        {
            if (this.AddVmlResult != null)
            {
                this.AddVmlResult.WriteFileListFile(htmlFile);
            }

        }

        internal void SetUpdated(string html)
        {
            this.Updated = html;
        }
    }
}
