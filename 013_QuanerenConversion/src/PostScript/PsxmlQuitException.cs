/*
 * Internal parse exception that always carries the message "quit encountered" and no Name.
 */
namespace Quaneren.Conversion.PostScript
{
    internal class PsxmlQuitException : PostScriptParseException
    {
        public PsxmlQuitException() : base("quit encountered")
        {
        }
    }
}
