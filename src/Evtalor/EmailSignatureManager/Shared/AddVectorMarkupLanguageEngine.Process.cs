/*
 * Rewrites a template's HTML so that each img whose src lies in the template's image folder is
 * wrapped in Outlook conditional comments: a v:shape for VML readers, the original img for others.
 * HtmlAgilityPack is used only to find each element's position in the original text. Every edit is
 * recorded as a splice against that unchanged string, and the splices are applied last-first so
 * earlier offsets stay valid. Each matched image is recorded on the ProcessResult by its
 * folder-relative name. The namespace declarations and the head additions are made only when at
 * least one image matched, and BuildStyle supplies each shape's size.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using HtmlAgilityPack;
using Evtalor.EmailSignatureManager.Shared.Operations;
using Evtalor.RuntimeSupport;

namespace Evtalor.EmailSignatureManager.Shared
{
    public partial class AddVectorMarkupLanguageEngine
    {
        /// <summary>
        /// The leading space is needed because this text is inserted directly after the characters
        /// "&lt;html".
        /// </summary>
        private const string VML_NAMESPACES = " xmlns:v=\"urn:schemas-microsoft-com:vml\" xmlns:o=\"urn:schemas-microsoft-com:office:office\"";

        /// <summary>
        /// Gives each image copied into the template's image folder the VML form Outlook writes (a v:shape with
        /// v:imagedata for VML readers, the img for the others), records the image for the file list, and adds the VML
        /// namespaces, the file list link and the image scaling blocks to the document. Images elsewhere are left alone.
        /// </summary>
        public ProcessResult Process(String folderName)
        {
            var result = new ProcessResult(folderName, _templateName, _html);
            if (String.IsNullOrEmpty(_html))
                return result;

            using (AuditedBlock ab = new AuditedBlock(new DeploymentOperation("AddVectorMarkupLanguageEngine.Process")))
            {
                // Only the last segment of the images folder path is compared. For example, a
                // folder ending in "Sig_files" gives the prefix "Sig_files/", which matches
                // relative sources such as "Sig_files/logo.png".
                string imagesFolderName = new DirectoryInfo(SignRuntime.GetFolderNameForImages(folderName, _templateName)).Name;
                string prefix = imagesFolderName + "/";

                var document = new HtmlDocument();
                document.LoadHtml(_html);

                // Splices are (start, length, replacement) on the original text, applied last first.
                var splices = new List<Tuple<int, int, string>>();
                int shapeNumber = 0;

                foreach (HtmlNode image in document.DocumentNode.Descendants("img").ToList())
                {
                    // Backslashes are normalised first, so "Sig_files\logo.png" also matches the
                    // prefix, and the comparison ignores case.
                    string source = image.GetAttributeValue("src", null)?.Replace('\\', '/');
                    if (source == null || !source.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                        continue;

                    shapeNumber++;
                    // Shapes are numbered from 1 in document order, so the first matched image
                    // gets "Picture_x0020_1", and the img's v:shapes attribute refers back to it.
                    string shapeId = "Picture_x0020_" + shapeNumber;
                    string style = BuildStyle(image);
                    // The img is cut from the original text by position, so its attributes keep
                    // their exact original form.
                    string imageHtml = _html.Substring(image.OuterStartIndex, image.OuterLength);
                    // The attribute goes after the first four characters, for example turning <img
                    // src="a"> into <img v:shapes="Picture_x0020_1" src="a">.
                    string imageWithShape = imageHtml.Substring(0, 4) + " v:shapes=\"" + shapeId + "\"" + imageHtml.Substring(4);

                    string vml = "<!--[if gte vml 1]><v:shape id=\"" + shapeId + "\" type=\"#_x0000_t75\"" + style + "><v:imagedata src=\"" + source
                        + "\" o:title=\"\"/></v:shape><![endif]--><![if !vml]>" + imageWithShape + "<![endif]>";

                    splices.Add(Tuple.Create(image.OuterStartIndex, image.OuterLength, vml));
                    // The name is stored relative to the folder: "Sig_files/logo.png" is recorded
                    // as "logo.png".
                    result.AddLinkedImage(source.Substring(prefix.Length));
                }

                if (splices.Count > 0)
                {
                    HtmlNode html = document.DocumentNode.SelectSingleNode("//html");
                    HtmlNode head = document.DocumentNode.SelectSingleNode("//head");

                    // A document that already declares xmlns:v does not get the namespaces a
                    // second time.
                    if (html != null && html.Attributes["xmlns:v"] == null)
                    {
                        // A length of 0 makes this a pure insertion at the offset just past
                        // "<html".
                        splices.Add(Tuple.Create(html.OuterStartIndex + "<html".Length, 0, VML_NAMESPACES));
                    }

                    string headContent = "<link rel=File-List href=\"" + prefix + "filelist.xml\">"
                        + Properties.Resources.ImageScalingCorrectionBlockOne + Properties.Resources.ImageScalingCorrectionBlockTwo;
                    if (head != null)
                    {
                        // The file-list link and the scaling blocks go at the start of head's
                        // content; without a head element they are not added.
                        splices.Add(Tuple.Create(head.InnerStartIndex, 0, headContent));
                    }

                    StringBuilder updated = new StringBuilder(_html);
                    // Descending start order keeps offsets valid. With splices at 40 and 120,
                    // applying 120 first leaves the text before it, and so offset 40, unchanged.
                    foreach (var splice in splices.OrderByDescending(s => s.Item1))
                    {
                        updated.Remove(splice.Item1, splice.Item2).Insert(splice.Item1, splice.Item3);
                    }

                    // When no image matched, this is skipped and the result keeps the unchanged
                    // HTML it was built with.
                    result.SetUpdated(updated);
                }

                // shapeNumber also serves as the count of images that were converted.
                ab.SetMethodResult("{0} image(s) given VML", shapeNumber);
            }

            return result;
        }

        /// <summary>
        /// The shape's size from the image's width and height attributes (pixels), when it has them.
        /// </summary>
        private static string BuildStyle(HtmlNode image)
        {
            string width = image.GetAttributeValue("width", null);
            string height = image.GetAttributeValue("height", null);

            // Both attributes must parse as whole integers. width="120" height="40" gives
            // style="width:120px;height:40px", while a value such as "50%" or a missing attribute
            // yields no style.
            if (int.TryParse(width, out int w) && int.TryParse(height, out int h))
                return " style=\"width:" + w + "px;height:" + h + "px\"";

            return string.Empty;
        }
    }
}
