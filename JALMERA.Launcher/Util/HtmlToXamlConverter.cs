/*
 * Converts an HTML string into XAML markup by splitting it into tokens with one regular expression
 * and building an XElement tree in a single pass. A stack holds the open elements, each paired
 * with the HTML tag that opened it. Block tags first close back to the nearest block container
 * through BlockParent, while text and inline tags reach a paragraph through InlineParent, which
 * opens one when needed. Closing tags pop the stack back to their matching tag, so unclosed or
 * misnested HTML still gives a well-formed tree, which is serialized at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace JALMERA.Launcher.Util
{
    /// <summary>
    /// Turns the HTML of the release notes into the XAML text of a FlowDocument: paragraphs, line
    /// breaks, headings, bold, italic, underline, lists and links. The text inside any other tag is
    /// kept without its formatting.
    /// </summary>
    public static class HtmlToXamlConverter
    {
        private static readonly XNamespace Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        /// <summary>
        /// The alternatives are tried in order: a comment, then a tag with its slash, name and
        /// attribute text in groups 1 to 3, then text in group 4. A lone '&lt;' that starts no tag
        /// counts as text, so "a &lt; b" gives three text tokens.
        /// </summary>
        private static readonly Regex TokenRegex = new Regex(@"<!--.*?-->|<(/?)([a-zA-Z][a-zA-Z0-9]*)([^>]*)>|([^<]+|<)", RegexOptions.Singleline);

        /// <summary>
        /// Only one of the three groups (double-quoted, single-quoted or unquoted value) can match,
        /// so joining them gives the value, or an empty string when there is no href.
        /// </summary>
        private static readonly Regex HrefRegex = new Regex(@"href\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+))", RegexOptions.IgnoreCase);

        private static readonly Dictionary<string, string> InlineTags = new Dictionary<string, string>
        {
            { "b", "Bold" }, { "strong", "Bold" }, { "i", "Italic" }, { "em", "Italic" }, { "u", "Underline" }, { "a", "Hyperlink" },
        };

        /// <summary>
        /// These elements hold blocks rather than text, so text must never be added directly to one
        /// of them.
        /// </summary>
        private static readonly string[] BlockContainers = { "FlowDocument", "Section", "List", "ListItem" };

        public static string ConvertHtmlToXaml(string html, bool asFlowDocument)
        {
            var root = new XElement(Presentation + (asFlowDocument ? "FlowDocument" : "Section"));
            // Each open element with the HTML tag that opened it; null for one opened implicitly.
            var open = new Stack<KeyValuePair<string, XElement>>();
            // The root has a null key, so no closing tag can pop it and the stack is never empty.
            open.Push(new KeyValuePair<string, XElement>(null, root));

            foreach (Match token in TokenRegex.Matches(html ?? string.Empty))
            {
                var tag = token.Groups[2].Value.ToLowerInvariant();
                if (token.Groups[4].Success)
                {
                    var text = WebUtility.HtmlDecode(token.Value);
                    // Whitespace between blocks is dropped so that it does not open an empty
                    // paragraph; inside a paragraph or inline it is kept.
                    if (!string.IsNullOrWhiteSpace(text) || !IsBlockContainer(open.Peek().Value))
                    {
                        InlineParent(open).Add(new XText(text));
                    }
                }
                else if (tag.Length == 0)
                {
                    // A comment.
                }
                else if (token.Groups[1].Value == "/")
                {
                    // A closing tag with no open match is ignored. Otherwise every element opened
                    // after it is closed too, including implicit ones, so '<b><i>x</b>' closes
                    // both.
                    if (open.Any(e => e.Key == tag))
                    {
                        while (open.Pop().Key != tag) { }
                    }
                }
                else if (tag == "br")
                {
                    InlineParent(open).Add(new XElement(Presentation + "LineBreak"));
                }
                else if (tag == "p" || tag == "div")
                {
                    Open(open, tag, BlockParent(open), new XElement(Presentation + "Paragraph"));
                }
                else if (Regex.IsMatch(tag, "^h[1-6]$"))
                {
                    // For example, h1 gives 26 - 2 = 24 and h6 gives 26 - 12 = 14.
                    var fontSize = 26 - 2 * (tag[1] - '0');
                    Open(open, tag, BlockParent(open), new XElement(Presentation + "Paragraph", new XAttribute("FontSize", fontSize), new XAttribute("FontWeight", "Bold")));
                }
                else if (tag == "ul" || tag == "ol")
                {
                    Open(open, tag, BlockParent(open), new XElement(Presentation + "List", new XAttribute("MarkerStyle", tag == "ol" ? "Decimal" : "Disc")));
                }
                else if (tag == "li")
                {
                    // A new item closes the previous one back to the innermost open List, as in
                    // '<ul><li>A<li>B'. An item outside any list gets an implicit List.
                    if (open.Any(e => e.Value.Name.LocalName == "List"))
                    {
                        while (open.Peek().Value.Name.LocalName != "List")
                        {
                            open.Pop();
                        }
                    }
                    else
                    {
                        Open(open, null, BlockParent(open), new XElement(Presentation + "List"));
                    }

                    Open(open, tag, open.Peek().Value, new XElement(Presentation + "ListItem"));
                }
                else if (InlineTags.TryGetValue(tag, out var name))
                {
                    var element = new XElement(Presentation + name);
                    // The href is read for every inline tag, but it is set only on links whose
                    // value is a well-formed absolute URI; other links get no NavigateUri.
                    var href = HrefRegex.Match(token.Groups[3].Value);
                    var uri = WebUtility.HtmlDecode(href.Groups[1].Value + href.Groups[2].Value + href.Groups[3].Value);
                    if (tag == "a" && Uri.IsWellFormedUriString(uri, UriKind.Absolute))
                    {
                        element.Add(new XAttribute("NavigateUri", uri));
                    }

                    Open(open, tag, InlineParent(open), element);
                }
            }

            // Without DisableFormatting, indentation whitespace would be put between elements and
            // would end up in the text content.
            return root.ToString(SaveOptions.DisableFormatting);
        }

        #region Private members

        private static bool IsBlockContainer(XElement element)
        {
            return BlockContainers.Contains(element.Name.LocalName);
        }

        private static void Open(Stack<KeyValuePair<string, XElement>> open, string tag, XElement parent, XElement element)
        {
            parent.Add(element);
            open.Push(new KeyValuePair<string, XElement>(tag, element));
        }

        /// <summary>
        /// Closes the open paragraph and its inlines, and opens a list item where a list is open.
        /// </summary>
        private static XElement BlockParent(Stack<KeyValuePair<string, XElement>> open)
        {
            // Popping to the nearest container makes '<p>a<h2>b' give two sibling paragraphs
            // instead of nested ones.
            while (!IsBlockContainer(open.Peek().Value))
            {
                open.Pop();
            }

            // A List only takes ListItems, so a block opened directly in a list is wrapped in an
            // implicit one.
            if (open.Peek().Value.Name.LocalName == "List")
            {
                Open(open, null, open.Peek().Value, new XElement(Presentation + "ListItem"));
            }

            return open.Peek().Value;
        }

        /// <summary>
        /// The open paragraph or inline; text outside one opens a paragraph.
        /// </summary>
        private static XElement InlineParent(Stack<KeyValuePair<string, XElement>> open)
        {
            if (IsBlockContainer(open.Peek().Value))
            {
                Open(open, null, BlockParent(open), new XElement(Presentation + "Paragraph"));
            }

            return open.Peek().Value;
        }

        #endregion
    }
}
