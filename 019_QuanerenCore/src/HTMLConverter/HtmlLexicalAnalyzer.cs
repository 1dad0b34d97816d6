using System;
using System.Collections.Generic;
using System.Text;

namespace HTMLConverter
{
	/// <summary>
	/// Splits HTML text into tokens. It never fails: a '&lt;' that starts no tag is text, and an
	/// unterminated tag, comment or quoted value ends at the end of the input.
	/// </summary>
	internal class HtmlLexicalAnalyzer
	{
		private readonly string _input;
		private int _position;
		private bool _insideTag;
		private bool _afterEqualSign;
		// Set after the start of a script or style tag: its content up to the closing tag is raw text.
		private string _rawTextElement;

		public HtmlLexicalAnalyzer(string input)
		{
			_input = input ?? string.Empty;
		}

		public HtmlTokenType NextTokenType { get; private set; }

		/// <summary>
		/// The tag or attribute name (lower case), the attribute value, or the text; empty for
		/// the other token kinds.
		/// </summary>
		public string NextToken { get; private set; }

		private bool AtEnd => _position >= _input.Length;

		private char Current => _input[_position];

		private char Peek(int offset) => _position + offset < _input.Length ? _input[_position + offset] : '\0';

		private void Set(HtmlTokenType type, string value)
		{
			NextTokenType = type;
			NextToken = value;
		}

		public void GetNextToken()
		{
			if (_insideTag)
			{
				GetNextTagToken();
				return;
			}

			if (AtEnd)
			{
				Set(HtmlTokenType.EOF, string.Empty);
				return;
			}

			if (_rawTextElement != null)
			{
				var end = _input.IndexOf("</" + _rawTextElement, _position, StringComparison.OrdinalIgnoreCase);
				if (end < 0)
				{
					end = _input.Length;
				}
				_rawTextElement = null;
				if (end > _position)
				{
					Set(HtmlTokenType.Text, _input.Substring(_position, end - _position));
					_position = end;
					return;
				}
			}

			if (Current == '<')
			{
				if (string.CompareOrdinal(_input, _position, "<!--", 0, 4) == 0)
				{
					var end = _input.IndexOf("-->", _position + 4, StringComparison.Ordinal);
					var text = end < 0 ? _input.Substring(_position + 4) : _input.Substring(_position + 4, end - _position - 4);
					_position = end < 0 ? _input.Length : end + 3;
					Set(HtmlTokenType.Comment, text);
					return;
				}

				if (Peek(1) == '!' || Peek(1) == '?')
				{
					// Doctype and processing instructions are passed on as comments.
					var end = _input.IndexOf('>', _position);
					var text = end < 0 ? _input.Substring(_position + 2) : _input.Substring(_position + 2, end - _position - 2);
					_position = end < 0 ? _input.Length : end + 1;
					Set(HtmlTokenType.Comment, text);
					return;
				}

				if (Peek(1) == '/' && char.IsLetter(Peek(2)))
				{
					_position += 2;
					Set(HtmlTokenType.ClosingTagStart, ReadName());
					_insideTag = true;
					_afterEqualSign = false;
					return;
				}

				if (char.IsLetter(Peek(1)))
				{
					_position += 1;
					var name = ReadName();
					Set(HtmlTokenType.OpeningTagStart, name);
					if (name == "script" || name == "style")
					{
						_rawTextElement = name;
					}
					_insideTag = true;
					_afterEqualSign = false;
					return;
				}
			}

			// Text runs to the next '<' that can start a tag; a lone '<' is text.
			var builder = new StringBuilder();
			builder.Append(Current);
			_position++;
			while (!AtEnd && Current != '<')
			{
				builder.Append(Current);
				_position++;
			}
			Set(HtmlTokenType.Text, builder.ToString());
		}

		private void GetNextTagToken()
		{
			while (!AtEnd && char.IsWhiteSpace(Current))
			{
				_position++;
			}

			if (AtEnd)
			{
				_insideTag = false;
				Set(HtmlTokenType.EOF, string.Empty);
				return;
			}

			if (Current == '>')
			{
				_position++;
				_insideTag = false;
				Set(HtmlTokenType.TagEnd, string.Empty);
				return;
			}

			if (Current == '/' && Peek(1) == '>')
			{
				_position += 2;
				_insideTag = false;
				_rawTextElement = null;
				Set(HtmlTokenType.EmptyTagEnd, string.Empty);
				return;
			}

			if (Current == '=')
			{
				_position++;
				_afterEqualSign = true;
				Set(HtmlTokenType.EqualSign, string.Empty);
				return;
			}

			if (Current == '"' || Current == '\'')
			{
				var quote = Current;
				var end = _input.IndexOf(quote, _position + 1);
				var text = end < 0 ? _input.Substring(_position + 1) : _input.Substring(_position + 1, end - _position - 1);
				_position = end < 0 ? _input.Length : end + 1;
				_afterEqualSign = false;
				Set(HtmlTokenType.Atom, text);
				return;
			}

			var builder = new StringBuilder();
			while (!AtEnd && !char.IsWhiteSpace(Current) && Current != '>' && Current != '=' &&
			       !(Current == '/' && Peek(1) == '>'))
			{
				builder.Append(Current);
				_position++;
			}

			if (builder.Length == 0)
			{
				// A stray character such as a lone '/' is skipped.
				_position++;
				GetNextTagToken();
				return;
			}

			if (_afterEqualSign)
			{
				_afterEqualSign = false;
				Set(HtmlTokenType.Atom, builder.ToString());
			}
			else
			{
				Set(HtmlTokenType.Name, builder.ToString().ToLowerInvariant());
			}
		}

		private string ReadName()
		{
			var start = _position;
			while (!AtEnd && (char.IsLetterOrDigit(Current) || Current == '-' || Current == '_' || Current == ':'))
			{
				_position++;
			}
			return _input.Substring(start, _position - start).ToLowerInvariant();
		}
	}
}
