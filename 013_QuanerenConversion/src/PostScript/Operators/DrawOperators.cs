/*
 * Implements path-building operators by popping coordinates and forwarding them to the context's
 * CurrentGraphics. It also provides a no-op operator and currentpoint, which reads the current
 * point back out. moveto, rmoveto, lineto and rlineto each pop one point, and curveto pops three.
 */
using System.Reflection;
using Quaneren.Core.Geometry;

namespace Quaneren.Conversion.PostScript.Operators
{
    [Obfuscation(Exclude = true)]
    public abstract class DrawOperator : Operator
    {
    }

    [BuiltInOperator("donothing")]
    [Obfuscation(Exclude = true)]
    public class DoNothingOperator : DrawOperator
    {
        /// <summary>
        /// Consumes no operands and leaves the stacks unchanged.
        /// </summary>
        public override void Execute(PostScriptContext postScriptContext)
        {
        }
    }

    [BuiltInOperator("currentpoint")]
    [Obfuscation(Exclude = true)]
    public class CurrentPointOperator : DrawOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            var p = postScriptContext.CurrentGraphics.CurrentPoint;

            // Transform p back into user space.     
            postScriptContext.CurrentGraphics.CurrentMatrix.Transform.Push();
            // Push saves the matrix before Inverse changes it, and Pop restores it afterwards;
            // without that pair, every later drawing operation would use the inverted matrix.
            postScriptContext.CurrentGraphics.CurrentMatrix.Transform.Inverse();
            p = postScriptContext.CurrentGraphics.CurrentMatrix.Transform.Transform(p);
            postScriptContext.CurrentGraphics.CurrentMatrix.Transform.Pop();

            // X is pushed before Y, so the result leaves x below y on the operand stack.
            postScriptContext.Push(p.X);
            postScriptContext.Push(p.Y);
        }
    }

    [BuiltInOperator("moveto")]
    [Obfuscation(Exclude = true)]
    public class MoveToOperator : DrawOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            var p = postScriptContext.PopPoint();
            postScriptContext.CurrentGraphics.MoveTo(p);
        }
    }

    [BuiltInOperator("rmoveto")]
    [Obfuscation(Exclude = true)]
    public class RelativeMoveToOperator : DrawOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            var p = postScriptContext.PopPoint();
            postScriptContext.CurrentGraphics.RMoveTo(p);
        }
    }

    [BuiltInOperator("lineto")]
    [Obfuscation(Exclude = true)]
    public class LineToOperator : DrawOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            var p = postScriptContext.PopPoint();
            postScriptContext.CurrentGraphics.LineTo(p);
        }
    }

    [BuiltInOperator("rlineto")]
    [Obfuscation(Exclude = true)]
    public class RelativeLineToOperator : DrawOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            var p = postScriptContext.PopPoint();
            postScriptContext.CurrentGraphics.RLineTo(p);
        }
    }

    [BuiltInOperator("curveto")]
    [Obfuscation(Exclude = true)]
    public class CurveToOperator : DrawOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            // Points come off in reverse: the last-written point p3 is on top, followed by p2 and
            // then p1. So "x1 y1 x2 y2 x3 y3 curveto" maps to CurveTo(p1, p2, p3).
            Point2d p3 = postScriptContext.PopPoint();
            Point2d p2 = postScriptContext.PopPoint();
            Point2d p1 = postScriptContext.PopPoint();

            postScriptContext.CurrentGraphics.CurveTo(p1, p2, p3);
        }
    }
}
