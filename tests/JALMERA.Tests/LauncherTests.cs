/*
 * Tests the launcher's version handling and its conversion of HTML release notes into
 * flow-document XAML. The converter's output is parsed with LINQ to XML, and its elements are
 * looked up in the WPF presentation namespace kept in Presentation.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using JALMERA.Launcher.Util;
using JALMERA.ServerApi.Data.Util;
using Xunit;

namespace JALMERA.Tests
{
    public class LauncherTests
    {
        private static readonly XNamespace Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        [Fact]
        public void FixVersionMakesAShortVersionEqualToTheFileVersion()
        {
            Assert.Equal(new Version(1, 2, 0, 0), Version.Parse("1.2").FixVersion());
            Assert.Equal(new Version(1, 2, 3, 4), Version.Parse("1.2.3.4").FixVersion());
        }

        [Fact]
        public void ReleaseNotesBecomeAFlowDocumentWithBoldTextAndALink()
        {
            var xaml = HtmlToXamlConverter.ConvertHtmlToXaml(
                "<h2>JALMERA 1.4</h2><p>Themes load <b>twice as fast</b> &amp; more.<br>See <a href=\"https://portal.example/news\">news</a></p>", true);

            var document = XElement.Parse(xaml);
            Assert.Equal(Presentation + "FlowDocument", document.Name);
            // The br adds no text, so "more." and "See" run together, and &amp; comes back as a
            // plain ampersand.
            Assert.Equal(new[] { "JALMERA 1.4", "Themes load twice as fast & more.See news" }, document.Elements().Select(p => p.Value));
            Assert.Equal("twice as fast", document.Descendants(Presentation + "Bold").Single().Value);
            Assert.Single(document.Descendants(Presentation + "LineBreak"));
            Assert.Equal("https://portal.example/news", (string)document.Descendants(Presentation + "Hyperlink").Single().Attribute("NavigateUri"));
        }

        [Fact]
        public void ListsAndLooseTextStayInsideBlocksAndUnknownTagsKeepTheirText()
        {
            // Covers text before the first block, li and p tags that are never closed, and a bare
            // "<" followed by a space.
            var document = XElement.Parse(HtmlToXamlConverter.ConvertHtmlToXaml("Intro <span>text</span><ul>\n<li>One<li>Two</ul><p>a < b", true));

            // The loose text before the ul is wrapped into a paragraph of its own, and span keeps
            // only its text.
            Assert.Equal(new[] { "Paragraph", "List", "Paragraph" }, document.Elements().Select(e => e.Name.LocalName));
            Assert.Equal("Intro text", document.Elements().First().Value);
            Assert.Equal(new[] { "One", "Two" }, document.Descendants(Presentation + "ListItem").Select(i => i.Element(Presentation + "Paragraph").Value));
            Assert.Equal("a < b", document.Elements().Last().Value);
        }
    }
}
