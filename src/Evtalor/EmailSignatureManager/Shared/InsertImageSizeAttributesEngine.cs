/*
 * Fills in missing img sizes in signature HTML in two passes over the input. Process parses a copy
 * with HtmlAgilityPack, walks every img node, and for each linked image lacking width or height
 * asks ImageSizeCache for its pixel size. It then builds the missing attribute text and records a
 * mapping from the tag's original text to its rewritten text. A second pass applies each mapping
 * as a literal replacement on the raw HTML string and stores the result in a ProcessResult.
 * Problems with a single image are counted in FailureCount and never stop the loop, while the
 * static Process overload returns only the final HTML.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;
using HtmlAgilityPack;
using Evtalor.Common;
using Evtalor.EmailSignatureManager.Shared.Operations;
using Evtalor.RuntimeSupport;

namespace Evtalor.EmailSignatureManager.Shared
{
    /// <summary>
    /// Adds missing width/height attributes to non-embedded img tags so signatures render at the
    /// right size. It edits the original text instead of re-serialising the parsed document, which
    /// leaves the rest of the HTML untouched.
    /// </summary>
    public class InsertImageSizeAttributesEngine
    {
        /// <summary>
        /// Never modified, so each call to Process starts from the same input and yields an
        /// independent result.
        /// </summary>
        private readonly string _html;
        /// <summary>
        /// Only carried into ProcessResult.TemplateName; the processing itself does not use it.
        /// </summary>
        private readonly string _templateName;

        public InsertImageSizeAttributesEngine(string html, string templateName)
        {
            _html = html;
            _templateName = templateName;
        }

        public ProcessResult Process()
        {
            // Created before the audited block so Original is fixed to the input; Updated stays
            // null until SetUpdated near the end.
            var result = new ProcessResult(_templateName, _html);

            // The same operation is passed to ApplicationLog.WriteFrameworkException in the catch
            // below, tying per-image exceptions to this method's name.
            var operation = new SignSharedOperation($"{nameof(InsertImageSizeAttributesEngine)}.{nameof(Process)}");
            using (var debugger = new AuditedBlock(operation, true, true, false))
            {
                // Despite its name, this working copy is overwritten by each replacement in the
                // second pass and ends up as the updated HTML.
                var originalHtml = _html;
                // Several nodes with the same tag text share one key, so the replacement pass
                // rewrites them all with a single regex.
                var imagesToUpdate = new Dictionary<string, string>();

                var htmlDocument = new HtmlDocument();
                htmlDocument.LoadHtml(originalHtml);

                // HtmlAgilityPack's SelectNodes returns null rather than an empty collection when
                // nothing matches, hence the null check.
                var imageNodes = htmlDocument.DocumentNode.SelectNodes("//img");
                if (imageNodes != null && imageNodes.Count > 0)
                {
                    foreach (var imageNode in imageNodes)
                    {
                        // Each lookup is null when the attribute is absent; a present but empty
                        // width or height still counts as set.
                        var imageSource = imageNode.Attributes["src"];
                        var imageWidth = imageNode.Attributes["width"];
                        var imageHeight = imageNode.Attributes["height"];

                        // An img with no src, or only whitespace in it, is skipped silently and is
                        // not counted as a failure.
                        if (imageSource != null && !string.IsNullOrWhiteSpace(imageSource.Value))
                        {
                            var srcUrl = imageSource.Value;
                            // Data URIs are skipped; their size is never measured.
                            if (srcUrl.StartsWith("data:", StringComparison.OrdinalIgnoreCase))
                            {
                                debugger.WriteLine("Skipping embedded image found on line {0}, position {1}", imageNode.Line, imageNode.LinePosition);
                            }
                            else
                            {
                                try
                                {
                                    // An exception thrown here or anywhere up to the attribute
                                    // building is caught below and counted as one failure for this
                                    // node.
                                    var unescapedUrl = CoreHtmlUtilities.DecodeUrl(srcUrl, true);
                                    
                                    // Images with both attributes already set are left alone.
                                    if (imageWidth == null || imageHeight == null)
                                    {
                                        debugger.WriteLine("Processing image '{0}'...", unescapedUrl);

                                        // Size.Empty is treated as an unknown size. The else
                                        // branch counts it as a failure and leaves the tag
                                        // unchanged.
                                        var imageSize = ImageSizeCache.Instance.GetImageSize(unescapedUrl);
                                        if (imageSize != Size.Empty)
                                        {
                                            string imageAttributes = null;

                                            if (imageWidth == null && imageHeight == null)
                                            {
                                                imageAttributes = $"width=\"{imageSize.Width}\" height=\"{imageSize.Height}\"";
                                            }
                                            else if (imageWidth == null)
                                            {
                                                // Width from the given height keeps the image's
                                                // ratio, e.g. 200x100 with height="50" gives width
                                                // 100. A non-numeric height throws and counts as a
                                                // failure.
                                                var aspectRatio = Convert.ToDouble(imageSize.Width) / Convert.ToDouble(imageSize.Height);
                                                // Convert.ToInt32(double) rounds half to even. For
                                                // example, 300x200 with height="45" gives 45 * 1.5 =
                                                // 67.5, which becomes width 68. A cached height of 0
                                                // makes the product NaN or infinite, and the
                                                // conversion then throws.
                                                var width = Convert.ToInt32(Convert.ToInt32(imageHeight.Value) * aspectRatio);
                                                imageAttributes = $"width=\"{width}\"";
                                            }
                                            else if (imageHeight == null)
                                            {
                                                // Height from the given width, e.g. 200x100 with
                                                // width="100" gives height 50.
                                                var aspectRatio = Convert.ToDouble(imageSize.Height) / Convert.ToDouble(imageSize.Width);
                                                // Values with units, such as width="100px" or "50%",
                                                // make Convert.ToInt32 throw a FormatException,
                                                // which the catch counts as a failure.
                                                var height = Convert.ToInt32(Convert.ToInt32(imageWidth.Value) * aspectRatio);
                                                imageAttributes = $"height=\"{height}\"";
                                            }

                                            if (imageAttributes != null)
                                            {
                                                // This is the tag's text exactly as it appears in
                                                // the source, which the replacement pass must match
                                                // character for character.
                                                var originalImageHtml = imageNode.GetOriginalHtml();

                                                // The search ignores case, so "<IMG src=..." is
                                                // accepted. The insertion point is the first such
                                                // match inside the tag text.
                                                var position = originalImageHtml.IndexOf("<img ", StringComparison.OrdinalIgnoreCase);
                                                if (position != -1)
                                                {
                                                    // Splits just after "<img" and drops the space, so
                                                    // the new attributes land first: "<img" + " width=..
                                                    // height=.." + " " + rest.
                                                    var before = originalImageHtml.Substring(0, position + 4).TrimEnd();
                                                    // Trace for "<img  src='a.png'>" with attributes
                                                    // width="10" height="5": before is "<img", after is
                                                    // "src='a.png'>", and the result is "<img
                                                    // width=\"10\" height=\"5\" src='a.png'>".
                                                    var after = originalImageHtml.Substring(position + 5).TrimStart();
                                                    var updatedImageHtml = before + " " + imageAttributes + " " + after;
                                                    // Keyed by the tag's exact original text, so
                                                    // identical tags collapse into one entry and are all
                                                    // replaced together below.
                                                    imagesToUpdate[originalImageHtml] = updatedImageHtml;
                                                }
                                                else
                                                {
                                                    debugger.WriteLine("WARNING: The image HTML was not in the expected format:");
                                                    debugger.WriteLine("  {0}", originalImageHtml);
                                                    // Tags that do not start with "<img " followed by a
                                                    // space, such as "<img\n", are counted as failures,
                                                    // not updated.
                                                    result.FailureCount++;
                                                }
                                            }
                                            else
                                            {
                                                debugger.WriteLine("No new attributes specified; skipping this image");
                                            }
                                        }
                                        else
                                        {
                                            debugger.WriteLine("WARNING: Failed to determine the size of image '{0}'", unescapedUrl);
                                            result.FailureCount++;
                                        }
                                    }
                                    else
                                    {
                                        debugger.WriteLine("Skipping image '{0}' because either the width and/or height attributes are already set", unescapedUrl);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // After logging, the loop carries on with the next img node.
                                    // Nothing is recorded in imagesToUpdate for this one.
                                    ApplicationLog.WriteFrameworkException(ex, operation);
                                    result.FailureCount++;
                                }
                            }
                        }
                    }
                }

                // This counts distinct tag texts, not nodes, so two identical img tags are
                // reported as one.
                debugger.WriteLine("There are {0} image(s) to be updated", imagesToUpdate.Count);
                foreach (var kvp in imagesToUpdate)
                {
                    var originalImageHtml = kvp.Key;
                    var updatedImageHtml = kvp.Value;

                    debugger.WriteLine("  => Replacing '{0}' with '{1}'...", originalImageHtml, updatedImageHtml);
                    // Escaped literal match, case-sensitive, replacing every occurrence of that
                    // tag text in the whole document.
                    var updateRegex = new Regex(Regex.Escape(originalImageHtml), RegexOptions.CultureInvariant);
                    // In a Regex.Replace replacement string, "$" starts a substitution such as $1.
                    // Doubling every "$" keeps a URL like "x.png?a=$1" literal in the output.
                    originalHtml = updateRegex.Replace(originalHtml, updatedImageHtml.Replace("$", "$$"));
                }

                // Always set, even when unchanged, so HasUpdated is true for any non-empty input.
                result.SetUpdated(originalHtml);
                
                // These branches only choose a log message and have no effect on the returned
                // result.
                if (imagesToUpdate.Count > 0)
                {
                    debugger.WriteLine("The updated {0} image node(s) in the HTML; {1} failure(s) occurred", imagesToUpdate.Count, result.FailureCount);
                }
                else if (result.FailureCount > 0)
                {
                    debugger.WriteLine("There were no image nodes that required updating but {0} failure(s) occurred", result.FailureCount);
                }
                else
                {
                    debugger.WriteLine("There were no image nodes that required updating");
                }
            }

            // Exceptions from LoadHtml or the replacement loop are outside the per-image try and
            // propagate to the caller.
            return result;
        }

        /// <summary>
        /// Returns the updated HTML, or the original when the result is null or empty. Failures are
        /// not reported through this overload.
        /// </summary>
        public static string Process(string html, string templateName)
        {
            // A new engine per call, so nothing is shared between calls of this overload.
            var engine = new InsertImageSizeAttributesEngine(html, templateName);
            return engine.Process().Html;
        }

        /// <summary>
        /// Keeps the input and output HTML side by side with the number of images that could not be
        /// sized or rewritten.
        /// </summary>
        public class ProcessResult
        {
            /// <summary>
            /// Internal, so results are only built by this assembly's engine.
            /// </summary>
            internal ProcessResult(string templateName, string original)
            {
                TemplateName = templateName;
                Original = original;
                Updated = null;
                FailureCount = 0;
            }

            public string TemplateName { get; }
            public string Original { get; }
            public string Updated { get; private set; }
            /// <summary>
            /// An empty Updated counts as no update, so empty input leaves HasUpdated false and
            /// Html returns the (empty) original.
            /// </summary>
            public bool HasUpdated => !string.IsNullOrEmpty(Updated);
            /// <summary>
            /// Falls back to the original only when no non-empty updated HTML was stored.
            /// </summary>
            public string Html => HasUpdated ? Updated : Original;

            /// <summary>
            /// Incremented once per failing node. Unlike updates, identical failing tags are each
            /// counted separately.
            /// </summary>
            public int FailureCount { get; internal set; }

            #region Internal methods

            /// <summary>
            /// Called once, at the end of Process, with the fully replaced HTML.
            /// </summary>
            internal void SetUpdated(string html)
            {
                Updated = html;
            }

            #endregion
        }
    }
}
