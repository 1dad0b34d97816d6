/*
 * Converts HTML text to WPF flow XAML: HtmlParser builds a node tree, and a recursive walk
 * starting in AddBlocks turns each node into XElements under a FlowDocument or Section root. Block
 * nodes go through AddBlock, which hands lists and tables to their own builders. Runs of inline
 * nodes are gathered into Paragraphs and mapped by AddInline and AddText. A preformatted flag, set
 * by pre, is passed down the recursion and makes text keep its line breaks instead of collapsing
 * white space.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace HTMLConverter
{
	/// <summary>
	/// Turns HTML into WPF flow-document XAML text (FlowDocument or Section with Paragraph, List,
	/// Table, Bold, Italic, Underline, Hyperlink, Span, Run and LineBreak elements) that
	/// XamlReader.Parse can load. Styles, scripts and images are left out.
	/// </summary>
	public static class HtmlToXamlConverter
	{
		/// <summary>
		/// Every element is created in this namespace, so the serialized root carries it as the
		/// default xmlns and no element needs a prefix.
		/// </summary>
		private static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

		/// <summary>
		/// Nodes named here are skipped together with their whole subtree, whether they appear in
		/// block position, in inline position or as list children.
		/// </summary>
		private static readonly HashSet<string> IgnoredElements = new HashSet<string>
		{
			"head", "title", "script", "style", "meta", "link", "img", "input", "select", "option", "textarea",
			"button", "iframe", "object", "embed", "noscript", "caption", "col", "colgroup"
		};

		/// <summary>
		/// Names here go to AddBlock in block position; inside a paragraph, AddInline flattens them
		/// to their inline content.
		/// </summary>
		private static readonly HashSet<string> BlockElements = new HashSet<string>
		{
			"html", "body", "div", "section", "article", "header", "footer", "nav", "main", "aside", "form",
			"center", "address", "dl", "dt", "dd", "p", "h1", "h2", "h3", "h4", "h5", "h6", "pre", "blockquote",
			"ul", "ol", "li", "table", "thead", "tbody", "tfoot", "tr", "td", "th", "hr"
		};

		/// <summary>
		/// AddBlock indexes this only from its h1 to h6 cases, so the lookup cannot miss.
		/// </summary>
		private static readonly Dictionary<string, double> HeadingFontSizes = new Dictionary<string, double>
		{
			{ "h1", 24 }, { "h2", 20 }, { "h3", 17 }, { "h4", 15 }, { "h5", 13 }, { "h6", 12 }
		};

		/// <summary>
		/// Outside pre, any run of white space becomes one space, e.g. "a \n\t b" becomes "a b".
		/// </summary>
		private static readonly Regex WhiteSpace = new Regex(@"\s+");

		/// <summary>
		/// Converts the HTML to XAML. With asFlowDocument the root is a FlowDocument, otherwise a
		/// Section. Malformed HTML is read as forgivingly as a browser would; null gives an empty
		/// root.
		/// </summary>
		public static string ConvertHtmlToXaml(string htmlString, bool asFlowDocument)
		{
			var document = HtmlParser.Parse(htmlString);
			var root = new XElement(Xaml + (asFlowDocument ? "FlowDocument" : "Section"));
			AddBlocks(root, document.Children, false);
			// Writes the XAML on one line, without added indentation or line breaks between
			// elements.
			return root.ToString(SaveOptions.DisableFormatting);
		}

		private static bool IsBlock(HtmlNode node)
		{
			// Text nodes have a null Name, so they are never blocks.
			return node.Name != null && BlockElements.Contains(node.Name);
		}

		/// <summary>
		/// Adds the nodes to a block container; runs of inline content between blocks become
		/// paragraphs.
		/// </summary>
		private static void AddBlocks(XElement container, IEnumerable<HtmlNode> nodes, bool preformatted)
		{
			// Holds the open paragraph for consecutive inline nodes; each block resets it, e.g.
			// "a<div>b</div>c" gives Paragraph(a), Section(Paragraph(b)), Paragraph(c).
			XElement paragraph = null;
			foreach (var node in nodes)
			{
				if (node.Name != null && IgnoredElements.Contains(node.Name))
				{
					continue;
				}

				if (IsBlock(node))
				{
					paragraph = null;
					AddBlock(container, node, preformatted);
					continue;
				}

				if (paragraph == null)
				{
					// White space between blocks starts no paragraph.
					if (node.IsWhiteSpace() && !preformatted)
					{
						continue;
					}
					paragraph = new XElement(Xaml + "Paragraph");
					container.Add(paragraph);
				}
				// Once a paragraph is open, white-space text still goes in; AddText collapses it
				// to a single-space Run.
				AddInline(paragraph, node, preformatted);
			}
		}

		private static void AddBlock(XElement container, HtmlNode node, bool preformatted)
		{
			switch (node.Name)
			{
				// html and body add no element of their own; their children go straight into the
				// current container.
				case "html":
				case "body":
					AddBlocks(container, node.Children, preformatted);
					break;
				case "p":
				case "dt":
				{
					var paragraph = new XElement(Xaml + "Paragraph");
					container.Add(paragraph);
					AddInlines(paragraph, node.Children, preformatted);
					break;
				}
				case "h1":
				case "h2":
				case "h3":
				case "h4":
				case "h5":
				case "h6":
				{
					var paragraph = new XElement(Xaml + "Paragraph",
						new XAttribute("FontSize", HeadingFontSizes[node.Name]),
						new XAttribute("FontWeight", "Bold"));
					container.Add(paragraph);
					AddInlines(paragraph, node.Children, preformatted);
					break;
				}
				case "pre":
				{
					var paragraph = new XElement(Xaml + "Paragraph", new XAttribute("FontFamily", "Courier New"));
					container.Add(paragraph);
					// Passes true whatever the incoming flag is, so text under pre keeps its line
					// breaks.
					AddInlines(paragraph, node.Children, true);
					break;
				}
				case "blockquote":
				case "dd":
				{
					// A WPF margin is left,top,right,bottom, so this indents the content 24 units
					// from the left only.
					var section = new XElement(Xaml + "Section", new XAttribute("Margin", "24,0,0,0"));
					container.Add(section);
					AddBlocks(section, node.Children, preformatted);
					break;
				}
				case "ul":
				case "ol":
					AddList(container, node, preformatted);
					break;
				case "table":
					AddTable(container, node, preformatted);
					break;
				case "hr":
					// An empty paragraph whose 1-unit bottom border draws a gray horizontal rule.
					container.Add(new XElement(Xaml + "Paragraph",
						new XAttribute("BorderBrush", "Gray"),
						new XAttribute("BorderThickness", "0,0,0,1")));
					break;
				default:
				{
					// div and the other containers, and list items or table parts found outside
					// their list or table.
					var section = new XElement(Xaml + "Section");
					container.Add(section);
					AddBlocks(section, node.Children, preformatted);
					break;
				}
			}
		}

		private static void AddList(XElement container, HtmlNode node, bool preformatted)
		{
			var list = new XElement(Xaml + "List", new XAttribute("MarkerStyle", node.Name == "ol" ? "Decimal" : "Disc"));
			container.Add(list);
			foreach (var child in node.Children)
			{
				// White-space text between items adds no empty ListItem.
				if (child.IsWhiteSpace() || (child.Name != null && IgnoredElements.Contains(child.Name)))
				{
					continue;
				}

				var listItem = new XElement(Xaml + "ListItem");
				list.Add(listItem);
				// An li gives its children; any other child, such as stray text, becomes a
				// ListItem of its own, so "<ul>x<li>y</li></ul>" yields two items. AddBlocks wraps
				// inline content in a Paragraph.
				AddBlocks(listItem, child.Name == "li" ? child.Children : new List<HtmlNode> { child }, preformatted);
			}
		}

		private static void AddTable(XElement container, HtmlNode node, bool preformatted)
		{
			var table = new XElement(Xaml + "Table");
			container.Add(table);
			// Collects bare tr children of the table; it is cleared after each thead, tbody or
			// tfoot, so later bare rows start a new group below that one and document order is
			// kept.
			XElement rowGroup = null;
			foreach (var child in node.Children)
			{
				switch (child.Name)
				{
					case "thead":
					case "tbody":
					case "tfoot":
					{
						var group = new XElement(Xaml + "TableRowGroup");
						table.Add(group);
						// Only tr children are read; white-space text and other nodes in the group
						// are dropped, as are table children that are neither groups nor rows.
						foreach (var row in child.Children.Where(r => r.Name == "tr"))
						{
							AddTableRow(group, row, preformatted);
						}
						rowGroup = null;
						break;
					}
					case "tr":
						if (rowGroup == null)
						{
							rowGroup = new XElement(Xaml + "TableRowGroup");
							table.Add(rowGroup);
						}
						AddTableRow(rowGroup, child, preformatted);
						break;
				}
			}
		}

		private static void AddTableRow(XElement rowGroup, HtmlNode row, bool preformatted)
		{
			var tableRow = new XElement(Xaml + "TableRow");
			rowGroup.Add(tableRow);
			foreach (var cell in row.Children.Where(c => c.Name == "td" || c.Name == "th"))
			{
				var tableCell = new XElement(Xaml + "TableCell");
				if (cell.Name == "th")
				{
					// FontWeight on the cell is inherited by all of its content.
					tableCell.Add(new XAttribute("FontWeight", "Bold"));
				}
				tableRow.Add(tableCell);
				// Cells hold blocks, so cell text goes through AddBlocks and gets a Paragraph.
				AddBlocks(tableCell, cell.Children, preformatted);
			}
		}

		private static void AddInlines(XElement parent, IEnumerable<HtmlNode> nodes, bool preformatted)
		{
			foreach (var node in nodes)
			{
				AddInline(parent, node, preformatted);
			}
		}

		private static void AddInline(XElement parent, HtmlNode node, bool preformatted)
		{
			if (node.Name == null)
			{
				AddText(parent, node.Text, preformatted);
				return;
			}

			if (IgnoredElements.Contains(node.Name))
			{
				return;
			}

			XElement inline;
			switch (node.Name)
			{
				case "br":
					parent.Add(new XElement(Xaml + "LineBreak"));
					return;
				case "b":
				case "strong":
					inline = new XElement(Xaml + "Bold");
					break;
				case "i":
				case "em":
				case "cite":
				case "var":
					inline = new XElement(Xaml + "Italic");
					break;
				case "u":
				case "ins":
					inline = new XElement(Xaml + "Underline");
					break;
				case "a":
					inline = new XElement(Xaml + "Hyperlink");
					var href = node.GetAttribute("href");
					// The link target is kept only when it is non-blank and parses as a relative
					// or absolute URI. Otherwise the Hyperlink has no NavigateUri but still shows
					// its text.
					if (!string.IsNullOrWhiteSpace(href) && Uri.TryCreate(href.Trim(), UriKind.RelativeOrAbsolute, out var uri))
					{
						inline.Add(new XAttribute("NavigateUri", uri.OriginalString));
					}
					break;
				case "code":
				case "tt":
				case "kbd":
				case "samp":
					inline = new XElement(Xaml + "Span", new XAttribute("FontFamily", "Courier New"));
					break;
				case "sub":
					inline = new XElement(Xaml + "Span", new XAttribute("BaselineAlignment", "Subscript"));
					break;
				case "sup":
					inline = new XElement(Xaml + "Span", new XAttribute("BaselineAlignment", "Superscript"));
					break;
				case "s":
				case "strike":
				case "del":
					inline = new XElement(Xaml + "Span", new XAttribute("TextDecorations", "Strikethrough"));
					break;
				default:
					if (IsBlock(node))
					{
						// A block inside a paragraph keeps only its text, on a line of its own.
						if (parent.HasElements)
						{
							// HasElements tests for any child element, so a block that is the
							// paragraph's first content gets no leading break.
							parent.Add(new XElement(Xaml + "LineBreak"));
						}
						// A pre reached here switches its own content to preformatted.
						AddInlines(parent, node.Children, preformatted || node.Name == "pre");
						return;
					}
					// span, font and any other inline element.
					inline = new XElement(Xaml + "Span");
					break;
			}

			parent.Add(inline);
			AddInlines(inline, node.Children, preformatted);
		}

		private static void AddText(XElement parent, string text, bool preformatted)
		{
			if (preformatted)
			{
				// CRLF becomes LF before splitting, so "a\r\n\nb" splits into "a", "" and "b".
				// That gives Run a, LineBreak, LineBreak, Run b; empty lines add only their break.
				var lines = text.Replace("\r\n", "\n").Split('\n');
				for (var i = 0; i < lines.Length; i++)
				{
					if (i > 0)
					{
						parent.Add(new XElement(Xaml + "LineBreak"));
					}
					if (lines[i].Length > 0)
					{
						parent.Add(new XElement(Xaml + "Run", new XAttribute("Text", lines[i])));
					}
				}
				return;
			}

			var collapsed = WhiteSpace.Replace(text, " ");
			// Only a Paragraph with no child element yet is trimmed. Leading space inside a Bold
			// or Span at the paragraph start stays, and trailing space is never trimmed.
			if (!parent.HasElements && parent.Name.LocalName == "Paragraph")
			{
				// A paragraph starts without leading white space.
				collapsed = collapsed.TrimStart();
			}
			// Text that collapses to nothing, such as a lone space at the start of a paragraph,
			// adds no Run.
			if (collapsed.Length > 0)
			{
				parent.Add(new XElement(Xaml + "Run", new XAttribute("Text", collapsed)));
			}
		}
	}
}
