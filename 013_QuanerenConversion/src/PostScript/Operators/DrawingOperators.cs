/*
 * Maps PostScript painting, path, colour and graphics-state operators onto the interpreter, each
 * class bound to its operator name through BuiltInOperator and run through Execute. Each operator
 * reads its operands from the operand stack of the shared PostScriptContext and calls into
 * CurrentGraphics. Operands usually come off in the reverse of the order they were written. gsave,
 * grestore and grestoreall move graphics states between CurrentGraphics and the context's graphics
 * stack, so a grestore depends on an earlier gsave having saved a state. setcolor pops as many
 * operands as the colour space chosen by an earlier setcolorspace requires.
 */
using Quaneren.Conversion.PostScript.Models;
using Quaneren.Conversion.PostScript.Procedures;
using Quaneren.Core.Geometry;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Quaneren.Conversion.PostScript.Operators
{
    [BuiltInOperator("clip")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class ClipOperator : DrawOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            postScriptContext.CurrentGraphics.Clip();
        }
    }

    [BuiltInOperator("clippath")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class ClipPathOperator : DrawOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            postScriptContext.CurrentGraphics.ClipPath();
        }
    }

    [BuiltInOperator("setlinewidth")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class SetLineWidthOperator : DrawOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            postScriptContext.CurrentGraphics.SetLineWidth(postScriptContext.PopDouble());
        }
    }

    [BuiltInOperator("setmiterlimit")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class SetMiterlimitOperator : DrawOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            postScriptContext.CurrentGraphics.SetMiterLimit(postScriptContext.PopDouble());
        }
    }

    [BuiltInOperator("setflat")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class SetFlatOperator : DrawOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            postScriptContext.CurrentGraphics.SetFlat(postScriptContext.PopDouble());
        }
    }

    [BuiltInOperator("setrgbcolor")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class SetRGBColorOperator : DrawOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            // C# evaluates the three PopDouble calls left to right, so the first argument of
            // SetRGBColor receives the top of the stack. In "r g b setrgbcolor" that is the last
            // operand written.
            postScriptContext.CurrentGraphics.SetRGBColor(postScriptContext.PopDouble(), postScriptContext.PopDouble(),
                                                          postScriptContext.PopDouble());
        }
    }

    [BuiltInOperator("setcmykcolor")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class SetCMYKColorOperator : DrawOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            // The same left-to-right evaluation applies here: four values are popped, and the
            // first argument gets the topmost operand, which is the last one written.
            postScriptContext.CurrentGraphics.SetCMYKColor(postScriptContext.PopDouble(), postScriptContext.PopDouble(),
                                                           postScriptContext.PopDouble(), postScriptContext.PopDouble());
        }
    }

    [BuiltInOperator("sethsbcolor")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class SetHSBColorOperator : DrawOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            // Operands are written "hue saturation brightness sethsbcolor", so they are popped in
            // reverse and each local gets its own operand before conversion.
            double brightness = postScriptContext.PopDouble();
            double saturation = postScriptContext.PopDouble();
            double hue = postScriptContext.PopDouble();
            double[] rgb = HsbToRgb(hue, saturation, brightness);
            // The converted components go through SetRGBColor, so the graphics state records an
            // RGB colour and not the HSB triple.
            postScriptContext.CurrentGraphics.SetRGBColor(rgb[0], rgb[1], rgb[2]);
        }

        /// <summary>
        /// Converts hue, saturation and brightness, each expected in 0..1, into red, green and blue
        /// in the same range by splitting the hue circle into six sectors.
        /// </summary>
        private static double[] HsbToRgb(double h, double s, double v)
        {
            // With no saturation the colour is a grey whose level is the brightness, whatever the
            // hue.
            if (s <= 0)
            {
                return new[] { v, v, v };
            }
            // Only the fractional part of the hue is used, so 1.0 acts like 0 and -0.25 acts like
            // 0.75. Multiplying by 6 gives a value in [0, 6).
            double h6 = (h - System.Math.Floor(h)) * 6;
            // i is the sector index, 0 to 5, and f is the position within that sector.
            int i = (int)System.Math.Floor(h6);
            double f = h6 - i;
            // p is the lowest channel level. As f goes from 0 to 1 within a sector, q falls from v
            // toward p and t rises from p toward v.
            double p = v * (1 - s);
            double q = v * (1 - s * f);
            double t = v * (1 - s * (1 - f));
            // Example: h 0.5, s 1, v 1 gives h6 3, i 3 and f 0, so p 0, q 1 and t 0, and case 3
            // returns 0, 1, 1 (cyan). The default branch covers sector 5.
            switch (i % 6)
            {
                case 0: return new[] { v, t, p };
                case 1: return new[] { q, v, p };
                case 2: return new[] { p, v, t };
                case 3: return new[] { p, q, v };
                case 4: return new[] { t, p, v };
                default: return new[] { v, p, q };
            }
        }
    }

    [BuiltInOperator("setgray")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class SetGrayOperator : DrawOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            postScriptContext.CurrentGraphics.SetGray(postScriptContext.PopDouble());
        }
    }

    [BuiltInOperator("newpath")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class NewPathOperator : DrawOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            postScriptContext.CurrentGraphics.NewPath();
        }
    }

    [BuiltInOperator("closepath")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class ClosePathOperator : DrawOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            postScriptContext.CurrentGraphics.ClosePath();
        }
    }

    [BuiltInOperator("stroke")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class StrokeOperator : DrawOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            postScriptContext.CurrentGraphics.Stroke();
        }
    }

    [BuiltInOperator("showpage")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class ShowPageOperator : DrawOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            postScriptContext.CurrentGraphics.ShowPage();
        }
    }

    [BuiltInOperator("gsave")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class SaveGraphicsStateOperator : DrawOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            // Pushes the graphics' CurrentState onto the context's graphics stack, where a later
            // grestore or grestoreall takes it back.
            postScriptContext.PushGraphics(postScriptContext.CurrentGraphics.CurrentState);
        }
    }

    [BuiltInOperator("grestore")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class RestoreGraphicsStateOperator : DrawOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            // Takes the most recently saved state. Behaviour on an empty graphics stack is left to
            // PopGraphics.
            PostScriptGraphicsState state = postScriptContext.PopGraphics();
            postScriptContext.CurrentGraphics.CurrentState = state;
        }
    }

    [BuiltInOperator("grestoreall")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class RestoreAllGraphicStateOperator : DrawOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            // Pops every saved state and assigns each in turn, so the state left in place is the
            // one at the bottom of the stack. Example: with A saved and then B, the loop assigns B
            // and then A. An empty stack leaves the current state unchanged.
            while (postScriptContext.GraphicsStack.Count > 0)
            {
                PostScriptGraphicsState state = postScriptContext.PopGraphics();
                postScriptContext.CurrentGraphics.CurrentState = state;
            }
        }
    }
    [BuiltInOperator("fill")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class FillOperator : DrawOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            // Painting is followed by NewPath so that the next path starts empty.
            postScriptContext.CurrentGraphics.Fill();
            postScriptContext.CurrentGraphics.NewPath();
        }
    }
    [BuiltInOperator("eofill")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class EoFillOperator : DrawOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            // eofill runs the same steps as fill here: Fill and then NewPath.
            postScriptContext.CurrentGraphics.Fill();
            postScriptContext.CurrentGraphics.NewPath();
        }
    }

    [BuiltInOperator("rectfill")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class RectangleFillOperator : DrawOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            // The topmost operand decides the form. A number means the "x y width height" form; a
            // string or array means the form that carries its rectangles in that object.
            PostScriptObject swapDetect = postScriptContext.Pop();
            if (swapDetect is PostScriptNumber)
            {
                // The number is put back so the operands can be popped in order: height, width,
                // then the x, y origin through PopPoint.
                postScriptContext.Push(swapDetect);
                double height = postScriptContext.PopDouble();
                double width = postScriptContext.PopDouble();
                Point2d origin = postScriptContext.PopPoint();

                postScriptContext.CurrentGraphics.FillRect(origin, width, height);
            }
            else if (swapDetect is PostScriptString || swapDetect is PostScriptObjectArray)
            {
                //this is a version of rectfill that takes its rectangles from a string or an array, unimplemented
            }
            else
            {
                // Any other type is reported with its value in the message, which is formatted
                // with the invariant culture.
                throw new PostScriptParseException(string.Format(CultureInfo.InvariantCulture, "Expected num|array|string, Got \"{0}\"", swapDetect));
            }
        }
    }

    [BuiltInOperator("arc")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class ArcOperator : DrawOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            // Operands are written "x y r angle1 angle2 arc", so they come off in reverse: the
            // angles first, then the radius, then the centre point.
            double angle2 = postScriptContext.PopDouble();
            double angle1 = postScriptContext.PopDouble();
            double radius = postScriptContext.PopDouble();
            Point2d center = postScriptContext.PopPoint();

            postScriptContext.CurrentGraphics.Arc(center, radius, angle1, angle2);
        }
    }

    [BuiltInOperator("arcn")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class NegetiveArcOperator : DrawOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            double angle2 = postScriptContext.PopDouble();
            double angle1 = postScriptContext.PopDouble();
            double radius = postScriptContext.PopDouble();
            Point2d center = postScriptContext.PopPoint();

            // Same operand layout as arc; only the graphics call differs, ArcN.
            postScriptContext.CurrentGraphics.ArcN(center, radius, angle1, angle2);
        }
    }

    [BuiltInOperator("arct")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class ArcFromTangentsOperator : DrawOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            // For "x1 y1 x2 y2 r arct" the radius is on top, then the second tangent point, then
            // the first.
            double radius = postScriptContext.PopDouble();
            Point2d p2 = postScriptContext.PopPoint();
            Point2d p1 = postScriptContext.PopPoint();

            postScriptContext.CurrentGraphics.ArcT(radius, p1, p2);
        }
    }

    [BuiltInOperator("currentcolor")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class CurrentColorOperator : DrawOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            // Pushes the colour components in the order CurrentColor yields them, so how many are
            // pushed depends on the colour held, for example three for an RGB colour.
            foreach (double doubleComponent in postScriptContext.CurrentGraphics.CurrentColor)
            {
                postScriptContext.Push(doubleComponent);
            }
        }
    }

    [BuiltInOperator("currentcolorspace")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class CurrentColorSpaceOperator : DrawOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            PostScriptObjectArray array = new PostScriptObjectArray();
            // The result is a one-element array holding the colour space name with a leading
            // slash, for example "/DeviceRGB".
            List<PostScriptObject> items = new List<PostScriptObject> { new PostScriptName("/" + postScriptContext.CurrentGraphics.ColorSpaceName) };
            array.Objects = items;

            postScriptContext.Push(array);
        }
    }

    [BuiltInOperator("setcolor")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class SetColorOperator : DrawOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            // How many operands are popped depends on the colour space currently selected: 1 for
            // DeviceGray, 3 for DeviceRGB and 4 for DeviceCMYK.
            switch (postScriptContext.CurrentGraphics.ColorSpaceName)
            {
                case "DeviceGray":
                    postScriptContext.CurrentGraphics.CurrentColor = postScriptContext.PopDoubles(1);
                    break;
                case "DeviceRGB":
                    postScriptContext.CurrentGraphics.CurrentColor = postScriptContext.PopDoubles(3);
                    break;
                case "DeviceCMYK":
                    postScriptContext.CurrentGraphics.CurrentColor = postScriptContext.PopDoubles(4);
                    break;
                case "Pattern":
                    // For Pattern, one operand is taken off the stack and not stored, so the
                    // current colour keeps its value.
                    PostScriptObject patternRef = postScriptContext.Pop();
                    break;
                // Any other colour space name pops nothing, which leaves the colour operands on
                // the stack.
                default:
                    break;
            }
        }
    }

    [BuiltInOperator("setcolorspace")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class SetColorSpaceOperator : DrawOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            // Accepts either a bare name such as DeviceRGB or an array whose first element names
            // the colour family, as in an Indexed array.
            PostScriptObject obj = postScriptContext.Pop();
            if (obj is PostScriptObjectArray)
            {
                PostScriptObjectArray csArray = obj as PostScriptObjectArray;
                // An empty array has no family name and is rejected.
                if (csArray.Length < 1)
                {
                    throw new PostScriptParseException("Not enough items in the array");
                }
                // The first element is pushed and popped again through PopName, so it gets the
                // same name conversion used for a bare operand.
                postScriptContext.Push(csArray[0]);
                PostScriptName name = postScriptContext.PopName();

                switch (name.Value)
                {
                    // Indexed and Separation get 1 component and Pattern gets 2. Any other array
                    // family leaves the colour space unchanged.
                    case "Indexed":
                    case "Separation":
                        postScriptContext.CurrentGraphics.SetColorSpace(name.Value, 1);
                        break;
                    case "Pattern":
                        postScriptContext.CurrentGraphics.SetColorSpace(name.Value, 2);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // The operand is put back so that PopName can read it as a name.
                postScriptContext.Push(obj);
                PostScriptName name = postScriptContext.PopName();

                switch (name.Value)
                {
                    // The device spaces get their usual component counts, which setcolor later
                    // uses to decide how many operands to pop.
                    case "DeviceGray":
                        postScriptContext.CurrentGraphics.SetColorSpace(name.Value, 1);
                        break;
                    case "DeviceRGB":
                        postScriptContext.CurrentGraphics.SetColorSpace(name.Value, 3);
                        break;
                    case "DeviceCMYK":
                        postScriptContext.CurrentGraphics.SetColorSpace(name.Value, 4);
                        break;
                    // An unrecognised name is consumed without changing the colour space.
                    default:
                        break;
                }
            }
        }
    }
}
