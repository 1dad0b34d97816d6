/*
 * Character tests for identifier-style tokens, plus string helpers that clamp substring lengths
 * instead of throwing.
 */
namespace Templates.Engine.Extensions {
  internal static class StringExtensions {
    public static bool IsStartOfToken(this char c) {
      // Only ASCII letters and underscore count, so digits and accented letters cannot start a
      // token.
      return (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || c == '_';
    }

    public static bool IsValidTokenCharacter(this char c) {
      return c.IsStartOfToken() || (c >= '0' && c <= '9');
    }

    public static string Replace(this string s, string oldValue, char newChar) {
      return s.Replace(oldValue, new string(newChar, 1));
    }

    public static string Replace(this string s, char oldChar, string newValue) {
      return s.Replace(new string(oldChar, 1), newValue);
    }

    /// <summary>
    /// A negative length gives an empty string, and a length at or past the end returns the whole
    /// string.
    /// </summary>
    public static string LeftSubstring(this string s, int length) {
      if (length < 0) {
        return string.Empty;
      }
      if (length >= s.Length) {
        return s;
      }
      return s.Substring(0, length);
    }

    public static string RightSubstring(this string s, int length) {
      if (length < 0) {
        return string.Empty;
      }
      if (length >= s.Length) {
        return s;
      }
      // Takes the last length characters, e.g. "abcdef" with 2 starts at index 4 and gives "ef".
      return s.Substring(s.Length - length, length);
    }
  }
}
