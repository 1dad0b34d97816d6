/*
 * Import error for PostScript parsing; only the two-argument constructor sets Name, which
 * otherwise stays null.
 */
namespace Quaneren.Conversion.PostScript
{
    public class PostScriptParseException : ImportException
    {
        public PostScriptParseException(string str) : base(str)
        {
        }

        public PostScriptParseException(string str, string name) : base(str)
        {
            Name = name;
        }

        public string Name { get; set; }
    }
}
