/*
 * Holds an HTML body and a template name, and defines the result object that HTML processing fills
 * in. The result keeps the original HTML and an optional updated copy, collects linked image file
 * names without duplicates, and works out where a filelist.xml belongs in the template's image
 * folder. WriteFileListFile then writes that list as an XML manifest in the Office namespace. The
 * manifest names the main HTML file, each collected image in the order it was added, and finally
 * the list file itself. Images therefore have to be added before the list is written.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

using HtmlAgilityPack;

using Evtalor.EmailSignatureManager.Shared.Operations;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.Enumerations;
using Evtalor.RuntimeSupport.Operations;

namespace Evtalor.EmailSignatureManager.Shared
{
    public partial class AddVectorMarkupLanguageEngine
    {
        private readonly String _html;
        private readonly String _templateName;

        /// <summary>
        /// Stores both values unchanged; the constructor does no validation, so null HTML or a null
        /// name is accepted here.
        /// </summary>
        public AddVectorMarkupLanguageEngine(String html, String templateName)
        {
            _html = html;
            _templateName = templateName;
        }

        // Processing results definition as a class.
        public class ProcessResult
        {
            /// <summary>
            /// File names recorded by AddLinkedImage, kept in insertion order; WriteFileListFile
            /// turns each one into a File entry.
            /// </summary>
            readonly List<String> _linkedImages = new List<String>();

            /// <summary>
            /// Updated starts null, so Html returns Original until SetUpdated is called; the list
            /// file location is fixed here and never changes afterwards.
            /// </summary>
            internal ProcessResult(String folderName, String templateName, String original)
            {
                TemplateName = templateName;
                Original = original;
                Updated = null;

                String folder = SignRuntime.GetFolderNameForImages(folderName, templateName);
                FileListFullFileName = Path.Combine(folder, "filelist.xml");
                FileInfo fileInfo = new FileInfo(FileListFullFileName);
                // Keeps only the last folder name plus the file name, so a full name of
                // C:\x\Sig_files\filelist.xml gives Sig_files\filelist.xml.
                FileListRelativeFileName = Path.Combine(fileInfo.Directory.Name, fileInfo.Name);
            }

            public String TemplateName { get; }

            public String Original { get; }

            public String Updated { get; private set; }

            /// <summary>
            /// An empty string counts as not updated, so SetUpdated with an empty builder still
            /// leaves Html returning Original.
            /// </summary>
            public Boolean HasUpdated => String.IsNullOrEmpty(Updated) == false;
            public String Html => HasUpdated ? Updated : Original;
            public String FileListFullFileName { get; }
            public String FileListRelativeFileName { get; }

            internal void AddLinkedImage(String fileName)
            {
                // Duplicate names are ignored using the default case-sensitive string comparison,
                // so each name is written only once.
                if (!_linkedImages.Contains(fileName))
                {
                    _linkedImages.Add(fileName);
                }
            }

            internal void SetUpdated(StringBuilder sb)
            {
                Updated = sb.ToString();
            }

            internal void WriteFileListFile(String htmlFile)
            {
                // Log calls: use the DeploymentOperation
                DeploymentOperation logOperation = new DeploymentOperation(nameof(WriteFileListFile));
                using (AuditedBlock auditedBlock = new AuditedBlock(logOperation))
                {
                    try
                    {
                        String dirName = Path.GetDirectoryName(FileListFullFileName);
                        // The writer needs the folder to exist before it can create the file, so
                        // the folder is made first when it is missing.
                        if (!Directory.Exists(dirName))
                        {
                            Directory.CreateDirectory(dirName);
                        }

                        String noNamespace = null;
                        using (XmlWriter xml = XmlSerialisationUtilities.GetXmlWriter(FileListFullFileName, Encoding.Unicode, true))
                        {
                            xml.WriteStartElement("xml");
                            xml.WriteAttributeString("xmlns", "o", noNamespace, "urn:schemas-microsoft-com:office:office");

                            // Declaring the xmlns:o attribute on the root puts the prefix in
                            // scope, so this lookup returns that prefix and the child elements
                            // below are written as o:MainFile and o:File.
                            String officeNameSpace = xml.LookupPrefix("urn:schemas-microsoft-com:office:office");

                            xml.WriteStartElement(officeNameSpace, "MainFile", noNamespace);
                            // The HTML file is referenced by name through "../", which points to
                            // the parent of the folder holding the list.
                            xml.WriteAttributeString("HRef", "../" + Path.GetFileName(htmlFile));
                            xml.WriteEndElement();

                            foreach (String linkedImage in _linkedImages)
                            {
                                xml.WriteStartElement(officeNameSpace, "File", noNamespace);
                                xml.WriteAttributeString("HRef", linkedImage);
                                xml.WriteEndElement();
                            }

                            // The list always ends with an entry for itself, after every linked
                            // image.
                            xml.WriteStartElement(officeNameSpace, "File", noNamespace);
                            xml.WriteAttributeString("HRef", Path.GetFileName(FileListFullFileName));
                            xml.WriteEndElement();

                            xml.WriteEndElement();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure, whether creating the folder or writing the XML, is logged
                        // as a warning and swallowed, so the caller gets no sign that the file is
                        // missing.
                        ApplicationLog.WriteFrameworkException(ex, logOperation, ExceptionLogLevel.As_Warning);
                    }
                }
            }
        }
    }
}
