/*
 * Extension methods that clean Word-style HTML held in HtmlAgilityPack documents: unwrapping div
 * elements of class WordSection1, collecting Mso class names in use, and per-node transformations
 * driven by HtmlTransformationEngineOptions. ApplyTransformations on a node returns true when the
 * node should be dropped; otherwise it renames strong, em or an eligible font element and
 * transforms the node's attributes. ShouldRemove then decides whether an empty head or style
 * element, or a blank text node following a removed node, goes too. The node methods only report
 * these decisions and leave detaching to the caller. MoveToGrandParent and Delete expect the node
 * to have a parent, and MoveToGrandParent also a grandparent.
 */
namespace HtmlAgilityPack
{
    using Evtalor.EmailSignatureManager.Shared;
    using Evtalor.EmailSignatureManager.Shared.Parsing;
    using Evtalor.Common.Signatures.Injection;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal static partial class HtmlDocumentExtensions
    {
        /// <summary>
        /// Each pass unwraps the first WordSection1 div in document order; the loop ends only when
        /// a pass finds none, so the flag means that no such div remains.
        /// </summary>
        internal static void RemoveWordSectionDivs(this HtmlDocument document)
        {
            bool didRemove = false;

            while(!didRemove)
            {
                // The descendant list is rebuilt on every pass because the previous pass moved and
                // deleted nodes; the same list also supplies the node just before the div.
                List<HtmlNode> nodes = document.DocumentNode.Descendants().ToList();
                HtmlNode wordSectionDiv = nodes.FirstOrDefault(n => n.IsWordSectionDiv());

                if(wordSectionDiv != null)
                {
                    List<HtmlNode> childNodes = wordSectionDiv.ChildNodes.ToList();
                    bool isFirst = true;

                    // Only a leading whitespace text node stays behind, to be cleared with the
                    // div; every other child, later whitespace included, is moved. A null result
                    // from IsWhiteSpaceTextNode counts as false.
                    foreach(HtmlNode node in childNodes)
                    {
                        if(isFirst)
                        {
                            isFirst = false;

                            if(node.IsWhiteSpaceTextNode().GetValueOrDefault())
                            {
                                continue;
                            }
                        }

                        // Each child is appended to the end of the div's parent's child list, so
                        // moved children follow the div's existing siblings in their original
                        // relative order.
                        node.MoveToGrandParent();
                    }

                    // In the depth-first descendant list the entry before the div is its parent,
                    // its previous sibling or that sibling's last descendant; index 0 has no
                    // predecessor, so nothing is deleted then.
                    int index = nodes.IndexOf(wordSectionDiv);

                    if(index > 0)
                    {
                        // Remove white space node if applicable.
                        HtmlNode previous = nodes[index - 1];

                        if(previous.IsWhiteSpaceTextNode().GetValueOrDefault())
                        {
                            previous.Delete();
                        }
                    }

                    // Delete also clears the skipped leading whitespace still attached to the div.
                    wordSectionDiv.Delete();
                }
                else
                {
                    didRemove = true;
                }
            }
        }

        /// <summary>
        /// Compares the whole class attribute value, so a value holding several class names is
        /// tested as a single string; duplicates are filtered with case-sensitive List.Contains.
        /// </summary>
        private static ICollection<string> DetermineInUseMsoClasses(this HtmlDocument document)
        {
            List<string> results = new List<string>();

            foreach(HtmlNode node in document.DocumentNode.Descendants())
            {
                if(node.NodeType == HtmlNodeType.Element && node.HasAttributes)
                {
                    HtmlAttribute classAttribute = node.Attributes["class"];

                    if(classAttribute != null)
                    {
                        string value = classAttribute.Value;

                        if (HtmlUtilities.IsMsoClassName(value))
                        {
                            if (!results.Contains(value))
                            {
                                results.Add(value);
                            }
                        }
                    }
                }
            }

            return results;
        }
    }

    internal static partial class HtmlNodeExtensions
    {
        /// <summary>
        /// Returns true when the node itself should be removed, before any rename or attribute
        /// change is made; a removed node therefore skips attribute transformation.
        /// </summary>
        internal static bool ApplyTransformations(this HtmlNode node, HtmlTransformationEngineOptions options)
        {
            if(options.RemoveDocType && node.IsDocTypeNode())
            {
                return true;
            }

            if(options.RemoveMetaTags && node.IsMetaTagNode())
            {
                return true;
            }

            if(options.RemoveLinkTags && node.IsLinkTagNode())
            {
                return true;
            }

            if(options.RemoveWordHtml && node.IsCommentWithIfStatement())
            {
                return true;
            }

            if(options.RemoveWordHtml && node.IsNodeNamePrefixedO())
            {
                return true;
            }

            // At most one rename applies: once strong becomes b, the em and font checks are not
            // evaluated.
            if(options.ConvertStrong && node.IsElementNamed("strong"))
            {
                // Convert <strong> to <b>.
                node.Name = "b";
            }
            else if(options.ConvertEm && node.IsElementNamed("em"))
            {
                // Convert <em> to <i>.
                node.Name = "i";
            }
            else if(options.ConvertFontSizeToSpanStyle && node.IsElementNamed("font"))
            {
                node.ConvertFontSizeToSpanStyle();
            }

            // Attribute transformations run for every node that was not removed above, after any
            // rename.
            node.Attributes.ApplyTransformations(options);

            return false;
        }

        /// <summary>
        /// Determine whether the specified node should be removed.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="options">Settings that control which transformations are applied.</param>
        /// <param name="wasPreviousNodeRemoved">Determines whether the previous node was removed.</param>
        /// <returns>True or false respectively.</returns>
        internal static bool ShouldRemove(this HtmlNode node, HtmlTransformationEngineOptions options, bool wasPreviousNodeRemoved)
        {
            // A head or style element with attributes is kept; with no children it is removed;
            // with one child it is removed only when that child is a text node with null or empty
            // text, so whitespace counts as content; with two or more children it is kept.
            if (node.IsElementNamed("head") || node.IsElementNamed("style"))
            {
                // Empty <head> and <style> element tests.
                if(node.HasAttributes)
                {
                    return false;
                }

                if (node.ChildNodes.Count == 0)
                {
                    return true;
                }

                if(node.ChildNodes.Count == 1)
                {
                    HtmlNode childNode = node.FirstChild;

                    return childNode.NodeType == HtmlNodeType.Text && string.IsNullOrEmpty(childNode.InnerText);
                }

                return false;
            }

            // Only remove a potentially empty text node if the previous node was also removed.
            return node.NodeType == HtmlNodeType.Text && wasPreviousNodeRemoved && string.IsNullOrWhiteSpace(node.InnerText);
        }

        /// <summary>
        /// By default a meta element that IsCharacterSetNode recognises is not matched, so
        /// ApplyTransformations keeps the character set declaration; passing false matches every
        /// meta element.
        /// </summary>
        private static bool IsMetaTagNode(this HtmlNode node, bool excludeCharacterSetDeclaration = true)
        {
            return (!excludeCharacterSetDeclaration || !node.IsCharacterSetNode()) && node.IsElementNamed("meta");
        }

        private static bool IsLinkTagNode(this HtmlNode node)
        {
            return node.IsElementNamed("link");
        }

        /// <summary>
        /// Matches element names beginning with o: in any case, e.g. o:p or O:P.
        /// </summary>
        private static bool IsNodeNamePrefixedO(this HtmlNode node)
        {
            return node.Name != null && node.Name.StartsWith("o:", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Converts a font element into a span element with inline style per the legacy 'size' attribute.
        /// </summary>
        /// <param name="node">The font element.</param>
        private static void ConvertFontSizeToSpanStyle(this HtmlNode node)
        {
            // Only a font element whose sole attribute is size, with a value that
            // HtmlUtilities.ConvertFontSizeToCssEquivalent maps, is changed; a font element that
            // also has face or color is left as it is.
            if (node.IsElementNamed("font"))
            {
                // Convert <font> to <span> if applicable.
                // The object must have only a single attribute named "size".
                if (node.Attributes.Count == 1)
                {
                    HtmlAttribute firstFontEleemntAttribute = node.Attributes[0];

                    if (string.Equals(firstFontEleemntAttribute.Name, "size", StringComparison.OrdinalIgnoreCase))
                    {
                        var equvalentFontSize = HtmlUtilities.ConvertFontSizeToCssEquivalent(firstFontEleemntAttribute.Value);

                        // A null result means the size value has no CSS equivalent, and the
                        // element stays a font element.
                        if (equvalentFontSize != null)
                        {
                            // Perform the conversion.
                            node.Name = "span";
                            // The same attribute is renamed and rewritten in place, so a value v
                            // from the mapping gives span style="font-size:v".
                            firstFontEleemntAttribute.Name = "style";
                            firstFontEleemntAttribute.Value = "font-size:" + equvalentFontSize;
                        }
                    }
                }
            }
        }

        internal static bool IsWordSectionDiv(this HtmlNode node)
        {
            // The class value must equal WordSection1 as a whole, ignoring case; a class list such
            // as WordSection1 plus another name does not match.
            return (node.IsElementNamed("div") && node.HasAttributes && string.Equals(node.GetAttributeValue("class", null), "WordSection1", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The node goes to the end of the grandparent's children, not to its parent's former
        /// position.
        /// </summary>
        internal static void MoveToGrandParent(this HtmlNode node)
        {
            var parent = node.ParentNode;

            parent.ChildNodes.Remove(node);
            parent.ParentNode.ChildNodes.Append(node);
        }

        /// <summary>
        /// Children are detached first, so the removed node is left empty.
        /// </summary>
        internal static void Delete(this HtmlNode node)
        {
            // Delete child nodes first.
            node.ChildNodes.Clear();
            node.ParentNode.ChildNodes.Remove(node);
        }
    }
}
