/*
 * Converts HTML strings with HtmlToXamlConverter.ConvertHtmlToXaml and parses the output with
 * XElement, which also proves the output is well formed. One test maps headings, inline
 * formatting, links, line breaks, lists and tables to FlowDocument blocks and drops head content.
 * The other feeds malformed markup and expects the text to survive in order. A true second
 * argument gives a FlowDocument root and false gives a Section.
 */
using System.Linq;
using System.Xml.Linq;
using HTMLConverter;
using Xunit;

namespace Quaneren.Tests.Core
{
    public class HtmlToXamlConverterTests
    {
        /// <summary>
        /// Element names in the converter's output are looked up in this WPF presentation
        /// namespace.
        /// </summary>
        private static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        [Fact]
        public void SmallDocumentBecomesAFlowDocumentOfParagraphsListsAndLinks()
        {
            // The title and style in the head must not appear as text, and the double space in the
            // heading must collapse to one.
            var html = "<html><head><title>T</title><style>p {}</style></head><body>" +
                       "<h1>Release  notes</h1>" +
                       "<p>Fixed <b>nesting</b> &amp; <a href=\"https://example.com/help\">help</a>.<br/>Next line</p>" +
                       "<ul><li>One</li><li>Two</li></ul>" +
                       "<table><tr><th>Name</th><td>Value</td></tr></table>" +
                       "</body></html>";

            var root = XElement.Parse(HtmlToXamlConverter.ConvertHtmlToXaml(html, true));

            Assert.Equal(Xaml + "FlowDocument", root.Name);
            var blocks = root.Elements().ToList();
            // The h1 becomes a bold Paragraph, the p a Paragraph, the ul a List and the table a
            // Table.
            Assert.Equal(new[] { "Paragraph", "Paragraph", "List", "Table" }, blocks.Select(b => b.Name.LocalName));
            Assert.Equal("Bold", (string)blocks[0].Attribute("FontWeight"));
            Assert.Equal("Release notes", (string)blocks[0].Element(Xaml + "Run").Attribute("Text"));

            var paragraph = blocks[1];
            Assert.Equal("Fixed ", (string)paragraph.Elements().First().Attribute("Text"));
            Assert.Equal("nesting", (string)paragraph.Element(Xaml + "Bold").Element(Xaml + "Run").Attribute("Text"));
            // The &amp; entity is decoded, so the second Run reads " & ".
            Assert.Equal(" & ", (string)paragraph.Elements(Xaml + "Run").ElementAt(1).Attribute("Text"));
            Assert.Equal("https://example.com/help", (string)paragraph.Element(Xaml + "Hyperlink").Attribute("NavigateUri"));
            Assert.NotNull(paragraph.Element(Xaml + "LineBreak"));

            Assert.Equal(2, blocks[2].Elements(Xaml + "ListItem").Count());
            var cells = blocks[3].Descendants(Xaml + "TableCell").ToList();
            Assert.Equal(2, cells.Count);
            // The th cell is marked bold and the td cell holds a single Run.
            Assert.Equal("Bold", (string)cells[0].Attribute("FontWeight"));
            Assert.Equal("Value", (string)cells[1].Descendants(Xaml + "Run").Single().Attribute("Text"));
            Assert.DoesNotContain(root.Descendants(Xaml + "Run"), r => ((string)r.Attribute("Text")).Contains("p {}"));
        }

        [Fact]
        public void MalformedHtmlStillGivesWellFormedXamlWithAllItsText()
        {
            // "a < b" contains a bare '<', the i tag is never closed, and a stray </div> closes
            // nothing. The last attribute value also never gets its closing quote.
            var html = "<p>a < b <i>open</p></div><p>second <b attr=\"x>y</b>";

            var xaml = HtmlToXamlConverter.ConvertHtmlToXaml(html, false);
            var root = XElement.Parse(xaml);

            Assert.Equal(Xaml + "Section", root.Name);
            var text = string.Concat(root.Descendants(Xaml + "Run").Select(r => (string)r.Attribute("Text")));
            // The text survives in order, while everything swallowed by the unterminated
            // attribute, including "y", is lost.
            Assert.Equal("a < b opensecond ", text);
            Assert.Equal(2, root.Elements(Xaml + "Paragraph").Count());

            // Null input still yields a FlowDocument root, and a comment that is never closed
            // hides everything after it.
            Assert.Equal(Xaml + "FlowDocument", XElement.Parse(HtmlToXamlConverter.ConvertHtmlToXaml(null, true)).Name);
            Assert.Empty(XElement.Parse(HtmlToXamlConverter.ConvertHtmlToXaml("<!-- never closed <p>x", true)).Elements());
        }
    }
}
