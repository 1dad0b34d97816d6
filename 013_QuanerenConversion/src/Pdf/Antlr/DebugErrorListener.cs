/*
 * ANTLR error listener whose SyntaxError override ignores every reported error.
 */
using Antlr4.Runtime;

namespace Quaneren.Conversion.Pdf.Antlr
{
    public class DebugErrorListener : BaseErrorListener
    {
        public override void SyntaxError(IRecognizer recognizer, IToken offendingSymbol, int line, int charPositionInLine, string msg,
            RecognitionException e)
        {
        }
    }
}
