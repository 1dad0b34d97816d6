/*
 * Internal parse exception whose message and Name are both fixed through the two-argument base
 * constructor.
 */
namespace Quaneren.Conversion.PostScript
{
    internal class PsxmlStopException : PostScriptParseException
    {
        public PsxmlStopException()
            : base("stop hit", "stop exception")
        {
        }
    }
}
