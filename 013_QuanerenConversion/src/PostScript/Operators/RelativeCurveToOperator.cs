/*
 * Implements rcurveto by passing three points popped from the operand stack to the current
 * graphics.
 */
using Quaneren.Core.Geometry;

namespace Quaneren.Conversion.PostScript.Operators
{
    [BuiltInOperator("rcurveto")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class RelativeCurveToOperator : DrawOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            // The points come off in reverse order: the last pair written becomes c and the first
            // becomes a.
            Point2d c = postScriptContext.PopPoint();
            Point2d b = postScriptContext.PopPoint();
            Point2d a = postScriptContext.PopPoint();

            postScriptContext.CurrentGraphics.RCurveTo(a, b, c);
        }
    }
}
