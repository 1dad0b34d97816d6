using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace HTMLConverter
{
	/// <summary>
	/// An element (Name set) or a text node (Name null) of a parsed HTML document.
	/// </summary>
	internal class HtmlNode
	{
		public HtmlNode(string name)
		{
			Name = name;
		}

		public string Name { get; }

		public string Text { get; set; }

		public Dictionary<string, string> Attributes { get; } = new Dictionary<string, string>();

		public List<HtmlNode> Children { get; } = new List<HtmlNode>();
	}

	/// <summary>
	/// Builds an element tree from the tokens of <see cref="HtmlLexicalAnalyzer"/>, forgiving
	/// malformed HTML: elements left open close at the end, a closing tag with no open element is
	/// dropped, and a p, li, tr, td or th opened directly inside one of the same name closes it.
	/// </summary>
	internal static class HtmlParser
	{
		private static readonly HashSet<string> VoidElements = new HashSet<string>
		{
			"br", "hr", "img", "input", "meta", "link", "area", "base", "col", "param", "wbr"
		};

		private static readonly HashSet<string> SelfClosingSiblings = new HashSet<string>
		{
			"p", "li", "tr", "td", "th", "dt", "dd", "option"
		};

		public static HtmlNode Parse(string html)
		{
			var root = new HtmlNode("#document");
			var open = new List<HtmlNode> { root };
			var lexer = new HtmlLexicalAnalyzer(html);

			lexer.GetNextToken();
			while (lexer.NextTokenType != HtmlTokenType.EOF)
			{
				switch (lexer.NextTokenType)
				{
					case HtmlTokenType.OpeningTagStart:
					{
						var element = new HtmlNode(lexer.NextToken);
						var isEmpty = ReadAttributes(lexer, element);
						var current = open[open.Count - 1];
						if (SelfClosingSiblings.Contains(element.Name) && current.Name == element.Name && open.Count > 1)
						{
							open.RemoveAt(open.Count - 1);
							current = open[open.Count - 1];
						}
						current.Children.Add(element);
						if (!isEmpty && !VoidElements.Contains(element.Name))
						{
							open.Add(element);
						}
						break;
					}
					case HtmlTokenType.ClosingTagStart:
					{
						var name = lexer.NextToken;
						SkipToTagEnd(lexer);
						var index = open.FindLastIndex(n => n.Name == name);
						if (index > 0)
						{
							open.RemoveRange(index, open.Count - index);
						}
						break;
					}
					case HtmlTokenType.Text:
						open[open.Count - 1].Children.Add(new HtmlNode(null) { Text = WebUtility.HtmlDecode(lexer.NextToken) });
						break;
				}

				lexer.GetNextToken();
			}

			return root;
		}

		/// <summary>
		/// Reads name="value" pairs up to the end of the tag; returns true for a tag ending in "/&gt;".
		/// A name without a value gets an empty value; the first of repeated names is kept.
		/// </summary>
		private static bool ReadAttributes(HtmlLexicalAnalyzer lexer, HtmlNode element)
		{
			string name = null;
			while (true)
			{
				lexer.GetNextToken();
				switch (lexer.NextTokenType)
				{
					case HtmlTokenType.Name:
						name = lexer.NextToken;
						if (!element.Attributes.ContainsKey(name))
						{
							element.Attributes[name] = string.Empty;
						}
						break;
					case HtmlTokenType.Atom:
						if (name != null && element.Attributes.TryGetValue(name, out var value) && value.Length == 0)
						{
							element.Attributes[name] = WebUtility.HtmlDecode(lexer.NextToken);
						}
						name = null;
						break;
					case HtmlTokenType.EqualSign:
						break;
					case HtmlTokenType.EmptyTagEnd:
						return true;
					default:
						// TagEnd, or EOF inside the tag.
						return false;
				}
			}
		}

		private static void SkipToTagEnd(HtmlLexicalAnalyzer lexer)
		{
			do
			{
				lexer.GetNextToken();
			}
			while (lexer.NextTokenType != HtmlTokenType.TagEnd &&
			       lexer.NextTokenType != HtmlTokenType.EmptyTagEnd &&
			       lexer.NextTokenType != HtmlTokenType.EOF);
		}

		public static string GetAttribute(this HtmlNode node, string name)
		{
			return node.Attributes.TryGetValue(name, out var value) ? value : null;
		}

		public static bool IsWhiteSpace(this HtmlNode node)
		{
			return node.Name == null && node.Text.All(char.IsWhiteSpace);
		}
	}
}
