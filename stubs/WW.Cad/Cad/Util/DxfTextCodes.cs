// Stand-in for WW.Cad (no registry serves it): internal handling of the codes inside DXF string values
// and texts.
using System.Globalization;
using System.Text;

namespace WW.Cad.Util
{
    /// <summary>
    /// Escapes of string values (caret control characters, \U+XXXX) and the control codes of TEXT
    /// (%%d, %%p, %%c...) and MTEXT (\P, \f...;, {...}) values.
    /// </summary>
    internal static class DxfTextCodes
    {
        /// <summary>
        /// Turns a value as stored in the file into its text: ^J and the like into control
        /// characters, "^ " into a caret and \U+XXXX into the character.
        /// </summary>
        public static string DecodeValue(string value)
        {
            if (value.IndexOf('^') < 0 && value.IndexOf("\\U+", System.StringComparison.OrdinalIgnoreCase) < 0)
            {
                return value;
            }

            var sb = new StringBuilder(value.Length);
            for (int i = 0; i < value.Length; i++)
            {
                char c = value[i];
                // Only ^ followed by a space or by @ to _ is an escape; any other caret is kept.
                if (c == '^' && i + 1 < value.Length && (value[i + 1] == ' ' || value[i + 1] >= '@' && value[i + 1] <= '_'))
                {
                    char next = value[++i];
                    sb.Append(next == ' ' ? '^' : (char)(next - '@'));
                    continue;
                }

                if (c == '\\' && i + 6 < value.Length && (value[i + 1] == 'U' || value[i + 1] == 'u') && value[i + 2] == '+' &&
                    int.TryParse(value.Substring(i + 3, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int code))
                {
                    sb.Append((char)code);
                    i += 6;
                    continue;
                }

                sb.Append(c);
            }

            return sb.ToString();
        }

        /// <summary>
        /// The inverse of <see cref="DecodeValue"/> for a single-line value.
        /// </summary>
        public static string EncodeValue(string text)
        {
            var sb = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                if (c == '^')
                {
                    sb.Append("^ ");
                }
                else if (c < 0x20)
                {
                    sb.Append('^').Append((char)(c + 0x40));
                }
                else
                {
                    sb.Append(c);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// The plain text of a TEXT value: %%d, %%p and %%c become the degree, plus/minus and
        /// diameter signs, %%% a percent sign, %%nnn the character nnn, and the %%o, %%u and %%k
        /// switches are dropped.
        /// </summary>
        public static string SimplifyText(string text)
        {
            if (string.IsNullOrEmpty(text) || text.IndexOf("%%", System.StringComparison.Ordinal) < 0)
            {
                return text ?? string.Empty;
            }

            var sb = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '%' && i + 2 < text.Length && text[i + 1] == '%')
                {
                    char code = char.ToLowerInvariant(text[i + 2]);
                    switch (code)
                    {
                        case 'd': sb.Append('\u00B0'); i += 2; continue;
                        case 'p': sb.Append('\u00B1'); i += 2; continue;
                        case 'c': sb.Append('\u00D8'); i += 2; continue;
                        case '%': sb.Append('%'); i += 2; continue;
                        case 'o':
                        case 'u':
                        case 'k':
                            i += 2;
                            continue;
                    }

                    if (char.IsDigit(code) && i + 4 < text.Length &&
                        int.TryParse(text.Substring(i + 2, 3), NumberStyles.None, CultureInfo.InvariantCulture, out int number))
                    {
                        sb.Append((char)number);
                        i += 4;
                        continue;
                    }
                }

                sb.Append(text[i]);
            }

            return sb.ToString();
        }

        /// <summary>
        /// The plain text of an MTEXT value: \P and \N become line breaks, \~ a space, \\ \{ \} the
        /// character, \S a^b; a stacked fraction a/b; braces and all other format codes (\f...;,
        /// \H...;, \C...;, \L, \O...) are dropped.
        /// </summary>
        public static string SimplifyMText(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            var sb = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '{' || c == '}')
                {
                    continue;
                }

                if (c != '\\' || i + 1 >= text.Length)
                {
                    sb.Append(c);
                    continue;
                }

                char code = text[++i];
                switch (code)
                {
                    case 'P':
                    case 'N':
                    case 'X':
                        sb.Append('\n');
                        break;
                    case '~':
                        sb.Append(' ');
                        break;
                    case '\\':
                    case '{':
                    case '}':
                        sb.Append(code);
                        break;
                    case 'L':
                    case 'l':
                    case 'O':
                    case 'o':
                    case 'K':
                    case 'k':
                        break;
                    case 'S':
                    {
                        int end = text.IndexOf(';', i + 1);
                        string stack = end < 0 ? text.Substring(i + 1) : text.Substring(i + 1, end - i - 1);
                        sb.Append(stack.Replace('^', '/').Replace('#', '/'));
                        i = end < 0 ? text.Length : end;
                        break;
                    }
                    case 'A':
                    case 'C':
                    case 'c':
                    case 'F':
                    case 'f':
                    case 'H':
                    case 'h':
                    case 'Q':
                    case 'q':
                    case 'T':
                    case 't':
                    case 'W':
                    case 'w':
                    case 'p':
                    {
                        int end = text.IndexOf(';', i + 1);
                        i = end < 0 ? text.Length : end;
                        break;
                    }
                    default:
                        sb.Append(code);
                        break;
                }
            }

            return SimplifyText(sb.ToString());
        }
    }
}
