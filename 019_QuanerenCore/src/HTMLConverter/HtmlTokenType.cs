/*
 * Names the kinds of token read from HTML markup, through end of input.
 */
namespace HTMLConverter
{
	internal enum HtmlTokenType
	{
		OpeningTagStart,
		ClosingTagStart,
		TagEnd,
		EmptyTagEnd,
		EqualSign,
		Name,
		Atom,
		Text,
		Comment,
		EOF
	}
}
