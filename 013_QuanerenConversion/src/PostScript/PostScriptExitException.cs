/*
 * Internal parse exception that always carries the message "exit encountered".
 */
namespace Quaneren.Conversion.PostScript
{
    internal class PostScriptExitException : PostScriptParseException
    {
        public PostScriptExitException() : base("exit encountered")
        {
        }
    }
}
