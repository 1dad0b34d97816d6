/*
 * Walks the parse tree of a PDF content stream and turns its path and state operators into calls
 * on a set of path builders, each of which receives every call. A transformation matrix is
 * combined by cm and saved and restored by q/Q. A layer is chosen by BDC/BMC/EMC marked content,
 * where an /OC tag picks a layer through the names given to AddLayerName. Every coordinate goes
 * through PointFromChildren, which applies that matrix and then Scale. Painting operators do
 * nothing when no builder has an active path, while c, v, y, l and h throw PdfPathException. Reset
 * must run before visiting, because Scale starts at 0 and only Reset sets it to 1; Finish then
 * lets each builder complete its output.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;
using Quaneren.Conversion.Pdf.Dialog;
using Quaneren.Core.Entities;
using Quaneren.Core.Plotting;

namespace Quaneren.Conversion.Pdf.Antlr
{
    /// <summary>
    /// Each Visit override returns null and works only by changing this visitor's state and the
    /// builders' state.
    /// </summary>
    public class PdfStreamVisitor : PdfStreamParserBaseVisitor<object>
    {
        /// <summary>
        /// Every operator is sent to each builder in this set; the constructor puts only the core
        /// builder in it.
        /// </summary>
        private readonly HashSet<PathBuilder> _builders;
        /// <summary>
        /// Maps the resource operand that follows /OC to a key of _layerMaps.
        /// </summary>
        private readonly Dictionary<string, string> _layerNames;
        private readonly Dictionary<string, PdfLayerItem> _layerMaps;
        private readonly PdfLayerItem _defaultLayer;
        private PdfLayerItem _currentLayer;

        /// <summary>
        /// Holds the layer in effect at each BDC or BMC, so that the matching EMC can restore it.
        /// </summary>
        private readonly Stack<PdfLayerItem> _markedContentStack;
        /// <summary>
        /// Holds only matrices, because the matrix is the only graphics state that q and Q save
        /// here.
        /// </summary>
        private readonly Stack<PdfMatrix> _graphicsStateStack;
        private PdfMatrix _currentTransformation;

        private readonly CorePathBuilder _pathBuilder;
        
        public PdfStreamVisitor(ImportLayers importLayers, Dictionary<string, PdfLayerItem> layerMaps,
            PdfImportOptions importOptions)
        {
            // The layer under the empty-string key is required, because BDC and EMC fall back to
            // it whenever a lookup fails or the stack is empty.
            if (!layerMaps.TryGetValue("", out _defaultLayer))
            {
                throw new InvalidOperationException("No default layer defined.");
            }

            _currentLayer = _defaultLayer;

            _pathBuilder = new CorePathBuilder(importLayers, layerMaps, _defaultLayer, importOptions);
            _builders = new HashSet<PathBuilder> {_pathBuilder};
            _layerNames = new Dictionary<string, string>();
            _layerMaps = layerMaps;
            _markedContentStack = new Stack<PdfLayerItem>();
            _graphicsStateStack = new Stack<PdfMatrix>();
            _currentTransformation = PdfMatrix.Identity();
        }

        /// <summary>
        /// Gives an empty list when there is no core builder, so callers never get null.
        /// </summary>
        public IEnumerable<Entity> CorePaths => _pathBuilder?.Paths ?? new List<Entity>();

        /// <summary>
        /// Restores Scale to 1 and goes back to the default layer; the matrix and marked-content
        /// stacks are left as they are.
        /// </summary>
        public void Reset()
        {
            Scale = 1;
            Offset = new Point(0, 0);
            foreach (var builder in _builders)
            {
                builder.Reset();
            }

            _currentLayer = _defaultLayer;
        }

        /// <summary>
        /// Multiplies each coordinate after the matrix has been applied; it is 0 until Reset runs,
        /// and at 0 every point is (0,0).
        /// </summary>
        public double Scale { get; set; }

        public Point Offset { get; set; }

        public void Finish()
        {
            foreach (var builder in _builders)
            {
                builder.Finish();
            }
        }

        public void AddLayerName(string key, string value)
        {
            _layerNames[key] = value;
        }

        /// <summary>
        /// Closes the subpath and then fills and strokes it; operator text that contains '*' picks
        /// the even-odd rule, and any other text picks nonzero.
        /// </summary>
        public override object VisitB(PdfStreamParser.BContext context)
        {
            // Painting with no path under construction is ignored rather than treated as an error.
            if (!_builders.Any(b => b.IsActivePath))
            {
                return null;
            }

            foreach (var builder in _builders)
            {
                builder.CloseSubPath();
                builder.FillAndStrokePath(context.children[0].GetText().Contains("*")
                    ? PdfFillRule.EvenOdd
                    : PdfFillRule.Nonzero);
            }

            return null;
        }

        /// <summary>
        /// Same as VisitB, but the subpath is filled and stroked without closing it first.
        /// </summary>
        public override object VisitBCap(PdfStreamParser.BCapContext context)
        {
            if (!_builders.Any(b => b.IsActivePath))
            {
                return null;
            }

            foreach (var builder in _builders)
            {
                builder.FillAndStrokePath(context.children[0].GetText().Contains("*")
                    ? PdfFillRule.EvenOdd
                    : PdfFillRule.Nonzero);
            }

            return null;
        }

        /// <summary>
        /// The current layer is pushed before any change, so the matching EMC restores it even when
        /// the tag is not /OC.
        /// </summary>
        public override object VisitBdc(PdfStreamParser.BdcContext context)
        {
            _markedContentStack.Push(_currentLayer);
            if (string.Equals(context.children[0].GetText(), "/OC", StringComparison.Ordinal))
            {
                // A resource name that was never given to AddLayerName becomes the empty key and
                // so ends on the default layer; a name that maps to an unknown layer does the
                // same.
                var layerName = _layerNames.TryGetValue(context.children[1].GetText(), out var name)
                    ? name
                    : string.Empty;
                _currentLayer = _layerMaps.TryGetValue(layerName, out var layer) ? layer : _defaultLayer;
                foreach (var builder in _builders)
                {
                    builder.CurrentLayer = _currentLayer;
                }
            }

            return null;
        }

        /// <summary>
        /// BMC names no layer, but the push keeps the stack paired with the EMC that ends it.
        /// </summary>
        public override object VisitBmc(PdfStreamParser.BmcContext context)
        {
            _markedContentStack.Push(_currentLayer);

            return null;
        }

        public override object VisitC(PdfStreamParser.CContext context)
        {
            if (!_builders.Any(b => b.IsActivePath))
            {
                throw new PdfPathException("c");
            }

            // The curve operands come as pairs: indexes 0-1 and 2-3 are the control points and 4-5
            // is the end point.
            var point1 = PointFromChildren(context.children, 0);
            var point2 = PointFromChildren(context.children, 2);
            var point3 = PointFromChildren(context.children, 4);
            foreach (var builder in _builders)
            {
                builder.AddBezier(point1, point2, point3);
            }

            return null;
        }

        /// <summary>
        /// The six operands are combined into the current matrix, which affects only points parsed
        /// from here on.
        /// </summary>
        public override object VisitCm(PdfStreamParser.CmContext context)
        {
            var a = double.Parse(context.children[0].GetText(), CultureInfo.InvariantCulture);
            var b = double.Parse(context.children[1].GetText(), CultureInfo.InvariantCulture);
            var c = double.Parse(context.children[2].GetText(), CultureInfo.InvariantCulture);
            var d = double.Parse(context.children[3].GetText(), CultureInfo.InvariantCulture);
            var e = double.Parse(context.children[4].GetText(), CultureInfo.InvariantCulture);
            var f = double.Parse(context.children[5].GetText(), CultureInfo.InvariantCulture);
            _currentTransformation = _currentTransformation.Multiply(a, b, c, d, e, f);
            return null;
        }

        public override object VisitEmc(PdfStreamParser.EmcContext context)
        {
            // An EMC with no matching BDC/BMC falls back to the default layer instead of throwing.
            _currentLayer = _markedContentStack.Count > 0 ? _markedContentStack.Pop() : _defaultLayer;

            foreach (var builder in _builders)
            {
                builder.CurrentLayer = _currentLayer;
            }

            // Any path still being built when marked content ends is dropped by every builder,
            // after the restored layer has been set.
            foreach (var builder in _builders)
            {
                builder.CancelCurrentPath();
            }
            
            return null;
        }

        public override object VisitF(PdfStreamParser.FContext context)
        {
            if (!_builders.Any(b => b.IsActivePath))
            {
                return null;
            }

            foreach (var builder in _builders)
            {
                builder.FillPath(context.children[0].GetText().Contains("*")
                    ? PdfFillRule.EvenOdd
                    : PdfFillRule.Nonzero);
            }

            return null;
        }

        public override object VisitH(PdfStreamParser.HContext context)
        {
            if (!_builders.Any(b => b.IsActivePath))
            {
                throw new PdfPathException("h");
            }

            foreach (var builder in _builders)
            {
                builder.CloseSubPath();
            }

            return null;
        }

        public override object VisitL(PdfStreamParser.LContext context)
        {
            if (!_builders.Any(b => b.IsActivePath))
            {
                throw new PdfPathException("l");
            }

            var point = PointFromChildren(context.children, 0);

            foreach (var builder in _builders)
            {
                builder.LineTo(point);
            }

            return null;
        }

        public override object VisitM(PdfStreamParser.MContext context)
        {
            // MoveTo does not check for an active path, because it is the operator that starts
            // one.
            var point = PointFromChildren(context.children, 0);

            foreach (var builder in _builders)
            {
                builder.MoveTo(point);
            }

            return null;
        }

        /// <summary>
        /// Ends the path without painting it, which is how a clip-only path is finished.
        /// </summary>
        public override object VisitN(PdfStreamParser.NContext context)
        {
            if (!_builders.Any(b => b.IsActivePath))
            {
                return null;
            }

            foreach (var builder in _builders)
            {
                builder.NoOpPath();
            }

            return null;
        }

        public override object VisitQ(PdfStreamParser.QContext context)
        {
            // One context serves both operators: the exact text "Q" restores and any other text
            // saves, and the clipping stack moves in step with the matrix stack.
            if (context.children[0].GetText().Equals("Q", StringComparison.Ordinal))
            {
                // More Q than q falls back to the identity matrix.
                _currentTransformation = _graphicsStateStack.Count > 0 ? _graphicsStateStack.Pop() : PdfMatrix.Identity();

                foreach (var builder in _builders)
                {
                    builder.PopClippingPath();
                }
            }
            else
            {
                _graphicsStateStack.Push(_currentTransformation);
                foreach (var builder in _builders)
                {
                    builder.PushClippingPath();
                }
            }

            return null;
        }

        public override object VisitRe(PdfStreamParser.ReContext context)
        {
            var point = PointFromChildren(context.children, 0);
            // The width and height skip the matrix but are still scaled, and are then added to the
            // transformed corner; for example "10 20 30 40 re" with the identity matrix and Scale
            // 1 draws (10,20), (40,20), (40,60), (10,60).
            var sizePoint = PointFromChildren(context.children, 2, false);

            foreach (var builder in _builders)
            {
                builder.MoveTo(point);
                builder.LineTo(point + new Vector(sizePoint.X, 0));
                builder.LineTo(point + new Vector(sizePoint.X, sizePoint.Y));
                builder.LineTo(point + new Vector(0, sizePoint.Y));
                builder.CloseSubPath();
            }

            return null;
        }

        /// <summary>
        /// Closes the subpath before stroking it, while VisitSCap strokes it as it is.
        /// </summary>
        public override object VisitS(PdfStreamParser.SContext context)
        {
            if (!_builders.Any(b => b.IsActivePath))
            {
                return null;
            }

            foreach (var builder in _builders)
            {
                builder.CloseSubPath();
                builder.StrokePath();
            }

            return null;
        }

        public override object VisitSCap(PdfStreamParser.SCapContext context)
        {
            if (!_builders.Any(b => b.IsActivePath))
            {
                return null;
            }

            foreach (var builder in _builders)
            {
                builder.StrokePath();
            }

            return null;
        }

        public override object VisitV(PdfStreamParser.VContext context)
        {
            if (!_builders.Any(b => b.IsActivePath))
            {
                throw new PdfPathException("v");
            }

            var point1 = PointFromChildren(context.children, 0);
            var point2 = PointFromChildren(context.children, 2);

            foreach (var builder in _builders)
            {
                // Gets two points, the second control point and the end point, because this curve
                // takes its first control point from the current point.
                builder.AddBezierControlStart(point1, point2);
            }

            return null;
        }

        public override object VisitWCap(PdfStreamParser.WCapContext context)
        {
            foreach (var builder in _builders)
            {
                // Only marks the path; the clip takes effect when a later painting or n operator
                // ends the path.
                builder.NextPathIsClipping = true;
            }
            return null;
        }

        public override object VisitY(PdfStreamParser.YContext context)
        {
            if (!_builders.Any(b => b.IsActivePath))
            {
                throw new PdfPathException("y");
            }

            var point1 = PointFromChildren(context.children, 0);
            var point2 = PointFromChildren(context.children, 2);

            foreach (var builder in _builders)
            {
                // Gets the first control point and the end point, because this curve uses its end
                // point as its second control point.
                builder.AddBezierControlEnd(point1, point2);
            }

            return null;
        }

        /// <summary>
        /// Reads the operand pair that starts at firstIndex, maps it through the current matrix
        /// unless withTransform is false, and multiplies it by Scale; for example "10 20" with the
        /// identity matrix and Scale 0.5 gives (5,10).
        /// </summary>
        private Point PointFromChildren(IList<IParseTree> children, int firstIndex, bool withTransform = true)
        {
            // Operands are parsed with the invariant culture, so "1.5" reads the same on every
            // machine regardless of its decimal separator.
            var x = double.Parse(children[firstIndex].GetText(), CultureInfo.InvariantCulture);
            var y = double.Parse(children[firstIndex + 1].GetText(), CultureInfo.InvariantCulture);
            var transformedPoint = withTransform ? _currentTransformation.Transform(x, y) : new Point(x, y);

            return new Point(transformedPoint.X * Scale, transformedPoint.Y * Scale);
        }
    }

    public static class PointExtensions
    {
        /// <summary>
        /// Straight-line distance between two points; TextPathBuilder.LineTo compares it with its
        /// tolerance.
        /// </summary>
        public static double DistanceTo(this Point from, Point to)
        {
            var xD = from.X - to.X;
            var yD = from.Y - to.Y;
            return Math.Sqrt(xD * xD + yD * yD);
        }
    }
}
