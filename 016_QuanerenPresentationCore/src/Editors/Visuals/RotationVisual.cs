/*
 * Builds and drives the guide shown during a rotation: a fixed reference cross, a cross that turns
 * with the angle, an arc sweeping from the zero direction to the current angle, a text label, and,
 * when snapping is on, a tick every DashDelta radians around the circle.
 * RotationVisualConstructionParameters derives the circle from the item's bounds.
 * RotationVisualBuilder turns those parameters into render descriptions. RotationVisual keeps the
 * descriptions and changes their elements in place on each Update. RebuildTicks replaces the ticks
 * when the snap step changes.
 */
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Rendering.Builders;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using SharpDX;
using SharpDX.Direct2D1;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.Rendering;
using Geometry = SharpDX.Direct2D1.Geometry;
using GeometryGroup = SharpDX.Direct2D1.GeometryGroup;

namespace Quaneren.Presentation.Core.Editors.Visuals
{
    /// <summary>
    /// Position is the point on the circle at Angle (radians from +X), and the tick's dash is drawn
    /// outward from it.
    /// </summary>
    public class RotationTickVisual
    {
        public Point2d Position { get; }
        public RenderDescription RenderDescription { get; }
        public double Angle { get; }

        public RotationTickVisual(Point2d position, RenderDescription renderDescription, double angle) =>
            (Position, RenderDescription, Angle) = 
                (position, renderDescription, angle);
    }

    /// <summary>
    /// The circle's centre and radius come from the bounds passed in, not from separate arguments.
    /// </summary>
    public class RotationVisualConstructionParameters
    {
        public IDpiScaleProvider DpiScaleProvider { get; }
        public Point2d Center { get; }
        public double Radius { get; }
        public int ReferenceBrush { get; }
        public int RotationBrush { get; }
        public int TextBrush { get; }
        public int ActiveTickBrush { get; }
        public Func<string> TextQueryFunction { get; }
        public string FontFamily { get; }
        public float FontSize { get; }
        public float FontPadding { get; }
        public bool IsRotationSnapping { get; }
        /// <summary>
        /// DashDelta is the only settable member, so RebuildTicks can change the tick spacing after
        /// construction.
        /// </summary>
        public double DashDelta { get; set; }
        public double DashOffset { get; }
        public double DashLength { get; }

        public RotationVisualConstructionParameters(
            RectangularBounds bounds,
            IDpiScaleProvider dpiScaleProvider,
            int referenceBrush,
            int rotationBrush,
            int textBrush,
            int activeTickBrush,
            Func<string> textQueryFunction,
            string fontFamily,
            float fontSize,
            float fontPadding,
            bool isRotationSnapping,
            double dashDelta,
            double dashOffset,
            double dashLength)
        {
            Center = bounds.Center;
            DpiScaleProvider = dpiScaleProvider;
            ReferenceBrush = referenceBrush;
            RotationBrush = rotationBrush;
            TextBrush = textBrush;
            ActiveTickBrush = activeTickBrush;
            TextQueryFunction = textQueryFunction;
            FontFamily = fontFamily;
            FontSize = fontSize;
            FontPadding = fontPadding;
            IsRotationSnapping = isRotationSnapping;
            DashDelta = dashDelta;
            DashOffset = dashOffset;
            DashLength = dashLength;
            // Radius is half of 1.25 times the diagonal, so the circle clears each corner by an
            // eighth of the diagonal. Example: 30 × 40 bounds give a diagonal of 50, padding of
            // 12.5 and a radius of 31.25, while each corner is 25 from the centre.
            var diagonalLength = Math.Sqrt(bounds.Width * bounds.Width + bounds.Height * bounds.Height);
            var diagonalPadding = diagonalLength * 0.25;
            
            Radius = (diagonalLength + diagonalPadding) / 2.0;
        }
    }

    public static class RotationVisualBuilder
    {
        /// <summary>
        /// Two full-diameter lines through the centre, one vertical and one horizontal, are grouped
        /// into one half-opacity geometry. The same builder makes the reference cross and the
        /// rotating cross, which differ only in brush.
        /// </summary>
        public static RenderDescription GetCrossRenderDescription(Point2d center, double radius, int brush)
        {

            Geometry l1 = LineBuilder.Make(new Point2d(center.X, center.Y - radius), new Point2d(center.X, center.Y + radius), 0);
            Geometry l2 = LineBuilder.Make(new Point2d(center.X + radius, center.Y), new Point2d(center.X - radius, center.Y), 0);

            var el = new GeometryElement(
                new GeometryGroup(ResourceManager.Direct2DFactory, FillMode.Winding, new[] { l1, l2 }),
                brush)
            { Opacity = 0.5f };

            return new RenderDescription(el)
            {
                Flags = RenderDescriptionFlags.ExcludeInBitmapGeneration | RenderDescriptionFlags.NormalRenderInBitmapRendering | RenderDescriptionFlags.RenderBeforeBitmaps,
                ZOrder = PatternRenderingZOrders.DisplayLine
            };
        }

        public static RenderDescription GetArcRenderDescription(Point2d center, double radius, int brush)
        {
            // The arc built here uses zero angles. UpdateSweepingArc replaces its geometry on each
            // update.
            Arc2d a = new Arc2d(center, radius, 0, 0, false);

            var el = new GeometryElement(ArcBuilder.Make(a), brush) { Opacity = 0.75f };

            return new RenderDescription(el)
            {
                Flags = RenderDescriptionFlags.ExcludeInBitmapGeneration | RenderDescriptionFlags.NormalRenderInBitmapRendering | RenderDescriptionFlags.RenderBeforeBitmaps,
                ZOrder = PatternRenderingZOrders.DisplayLine
            };
        }

        public static RenderDescription GetTextRenderDescription(
            IDpiScaleProvider dpiScaleProvider,
            Func<string> textQueryFunction,
            string fontFamily,
            float fontSize,
            float fontPadding,
            Point2d center,
            double radius,
            int brush)
        {
            // The label is anchored at the zero-angle point on the circle and is left-aligned and
            // vertically centred there. Its literal text is empty, and textQueryFunction is handed
            // to the element.
            var position = center + new Point2d(radius, 0);

            var te = new TextElement(
                dpiScaleProvider,
                Matrix3x2.Translation(position.ToVector2()),
                string.Empty,
                fontFamily,
                fontSize,
                brush,
                BasicElementFlags.Scaled,
                SharpDX.DirectWrite.FontWeight.Normal,
                SharpDX.DirectWrite.FontStyle.Normal,
                TextElementHorizontalAlignment.Left,
                TextElementVerticalAlignment.Center,
                textQueryFunction,
                new Vector2(fontPadding, 1),
                null,
                new Size2F(100, fontSize));

            return new RenderDescription(te)
            {
                Flags = RenderDescriptionFlags.ExcludeInBitmapGeneration |
                        RenderDescriptionFlags.NormalRenderInBitmapRendering,
                ZOrder = PatternRenderingZOrders.Text
            };
        }

        /// <summary>
        /// Lazily yields one tick for each step of delta radians, starting at 0 and stopping before
        /// 2π. Example: delta π/4 gives 8 ticks, at 0, π/4 … 7π/4. The tick at index i always lies
        /// at i × delta, which UpdateActiveTick relies on. delta must be positive, because with
        /// zero or a negative step the angle never reaches 2π and the loop never ends.
        /// </summary>
        public static IEnumerable<RotationTickVisual> GetTickVisuals(
            Point2d center,
            double radius,
            double delta,
            double dashOffset,
            double dashLength,
            int brush)
        {
            var currentAngle = 0.0;
            while (currentAngle < 2 * Math.PI)
            {
                // Rounding in the repeated additions can leave the angle just below 2π. That angle
                // is skipped so it does not repeat the tick at 0.
                if (!(Math.Abs(currentAngle - (2 * Math.PI)) < 1E-3))
                {
                    // pOut lies on the circle, and the dash runs outward along the same ray from
                    // dashOffset to dashOffset + dashLength beyond it. Example: radius 31.25,
                    // offset 2 and length 5 put the dash between 33.25 and 38.25 from the centre.
                    var pOut = center + new Point2d(radius, 0).Rotate(currentAngle);
                    var pIn = pOut + new Point2d(dashOffset, 0).Rotate(currentAngle);
                    var pEnd = pOut + new Point2d(dashOffset + dashLength, 0).Rotate(currentAngle);
                    var l = LineBuilder.Make(pIn, pEnd, 0);
                    
                    var elt = new GeometryElement(l, brush);
                    var rd = new RenderDescription(elt)
                    {
                        Flags = RenderDescriptionFlags.ExcludeInBitmapGeneration |
                                RenderDescriptionFlags.NormalRenderInBitmapRendering,
                        ZOrder = PatternRenderingZOrders.SnapPoint
                    };
                    yield return new RotationTickVisual(pOut, rd, currentAngle);
                    
                }

                currentAngle += delta;
            }
        }

        /// <summary>
        /// Ticks use the reference brush, which UpdateActiveTick restores when a tick stops being
        /// the active one.
        /// </summary>
        public static RotationVisual GetRotationVisual(RotationVisualConstructionParameters parameters)
        {
            var referenceCross = GetCrossRenderDescription(parameters.Center, parameters.Radius, parameters.ReferenceBrush);
            var rotatingCross = GetCrossRenderDescription(parameters.Center, parameters.Radius, parameters.RotationBrush);
            var sweepingArc = GetArcRenderDescription(parameters.Center, parameters.Radius, parameters.RotationBrush);
            var rotationText = GetTextRenderDescription(parameters.DpiScaleProvider, parameters.TextQueryFunction, parameters.FontFamily, parameters.FontSize, parameters.FontPadding, parameters.Center, parameters.Radius, parameters.TextBrush);

            var tickVisuals = new List<RotationTickVisual>();

            // Without snapping the tick list is empty, and then UpdateActiveTick and RebuildTicks
            // do nothing.
            if (parameters.IsRotationSnapping)
            {
                tickVisuals.AddRange(GetTickVisuals(parameters.Center, parameters.Radius, parameters.DashDelta, parameters.DashOffset,
                    parameters.DashLength, parameters.ReferenceBrush));
            }

            return new RotationVisual(parameters, referenceCross, rotatingCross, sweepingArc, rotationText, tickVisuals.AsReadOnly());
        }
    }

    public class RotationVisual : IVisualGuide
    {
        /// <summary>
        /// These hold the arc's drawing direction and the signed sweep from the previous update.
        /// UpdateSweepingArc compares against them to detect the angle crossing back over zero.
        /// </summary>
        private bool _isArcCcw;
        private double _lastArcSweepAngle;

        public RotationVisualConstructionParameters Parameters { get; }
        public RenderDescription ReferenceCross { get; }
        public RenderDescription RotatingCross { get; }
        public RenderDescription SweepingArc { get; }
        public RenderDescription RotationText { get; }
        public ReadOnlyCollection<RotationTickVisual> TickVisuals { get; private set; }

        public RotationVisual(
            RotationVisualConstructionParameters parameters,
            RenderDescription referenceCross,
            RenderDescription rotatingCross,
            RenderDescription sweepingArc,
            RenderDescription rotationText,
            ReadOnlyCollection<RotationTickVisual> tickVisuals)
        {
            // Parameters is required because UpdateActiveTick and RebuildTicks read brushes and
            // tick settings from it. The render descriptions are stored as given.
            Parameters = parameters ?? throw new ArgumentNullException(nameof(parameters));
            ReferenceCross = referenceCross;
            RotatingCross = rotatingCross;
            SweepingArc = sweepingArc;
            RotationText = rotationText;
            TickVisuals = tickVisuals;
        }

        /// <summary>
        /// Yields the four fixed descriptions and then the current ticks. Because it is evaluated
        /// again on each enumeration, it reflects ticks replaced by RebuildTicks.
        /// </summary>
        public IEnumerable<RenderDescription> AllRenderDescriptions
        {
            get
            {
                yield return ReferenceCross;
                yield return RotatingCross;
                yield return SweepingArc;
                yield return RotationText;
                foreach (var rotationTickVisual in TickVisuals)
                {
                    yield return rotationTickVisual.RenderDescription;
                }
            }
        }

        private void UpdateRotatingCross(float angle, Point2d center)
        {
            var element = (GeometryElement)RotatingCross.Element;
            // SharpDX's Matrix3x2.Rotation takes radians and turns the lines about the given
            // centre, so the cross stays centred on it.
            var rot = Matrix3x2.Rotation(angle, center.ToVector2());
            element.SetTransform(rot);
        }

        private void UpdateSweepingArc(float angle, Point2d center, double radius)
        {
            var element = (GeometryElement)SweepingArc.Element;

            // The arc always starts at the zero-angle point on the circle and ends at that point
            // rotated by angle.
            var p1 = new Point2d(center.X + radius, center.Y);
            var p2 = p1.RotateAbout(center, angle);

            Arc2d a = new Arc2d(p1, center, p2, !_isArcCcw);

            // An unchanged, non-zero sweep keeps the current geometry. Comparing with
            // float.Epsilon makes this an exact match in practice, and a zero sweep is always
            // rebuilt.
            if (Math.Abs(a.SweepAngle - _lastArcSweepAngle) < float.Epsilon &&
                a.SweepAngle != 0 && _lastArcSweepAngle != 0)
            {
                return;
            }

            // A jump from under a quarter turn to over three quarters in the current direction
            // means the angle has crossed back over zero. The direction then flips and the arc is
            // rebuilt the other way. The code treats counter-clockwise sweeps as positive and
            // clockwise ones as negative. Example: counter-clockwise, last sweep 0.1, new sweep
            // 6.2 → flip.
            if ((_isArcCcw && _lastArcSweepAngle < Math.PI / 2 && a.SweepAngle > 3 * Math.PI / 2) ||
                (!_isArcCcw && _lastArcSweepAngle > -Math.PI / 2 && a.SweepAngle < -3 * Math.PI / 2))
            {
                _isArcCcw = !_isArcCcw;
                a = new Arc2d(p1, center, p2, !_isArcCcw);
            }

            // The element is given a factory rather than a geometry. The lambda captures a after
            // any flip.
            element.MutateGeometryFunction = () => ArcBuilder.Make(a);
            _lastArcSweepAngle = a.SweepAngle;
        }

        private RotationTickVisual _lastTickVisual;

        /// <summary>
        /// Puts the previously highlighted tick back to the reference brush and a view-driven
        /// stroke, then highlights the tick nearest the angle. The index is the angle after
        /// ConstrainAngle(true), divided by DashDelta and rounded. Example: with DashDelta π/12, a
        /// constrained angle of 0.80 rad gives 0.80 / 0.2618 ≈ 3.06, which rounds to tick 3 at 45°.
        /// </summary>
        public void UpdateActiveTick(double angle, float viewStrokeWidth)
        {
            if (TickVisuals.Any())
            {
                if (_lastTickVisual != null)
                {
                    var element = (GeometryElement)_lastTickVisual.RenderDescription.Element;
                    element.Brush = Parameters.ReferenceBrush;
                    element.StrokeWidth = 1.5f;
                    element.StrokeWidthOptions = GeometryStrokeWidthOptions.UseStrokeWidthFromView;
                    _lastTickVisual = null;
                }

                var angleIndex = (int)Math.Round(angle.ConstrainAngle(true) / Parameters.DashDelta);
                _lastTickVisual = TickVisuals.ElementAtOrDefault(angleIndex);
                
                if (_lastTickVisual != null)
                {
                    var element = (GeometryElement)_lastTickVisual.RenderDescription.Element;
                    element.Brush = Parameters.ActiveTickBrush;
                    // The active tick is drawn at 1.5 times the current view stroke width (for
                    // example 2 becomes 3), using the element's own width instead of the view's.
                    element.StrokeWidth = viewStrokeWidth + viewStrokeWidth * 0.5f;
                    element.StrokeWidthOptions = GeometryStrokeWidthOptions.UseStrokeWidthFromElementScaled;
                }
            }
        }

        /// <summary>
        /// Moves the cross, the arc and the active tick to the same angle, in radians. The centre
        /// and radius come from the caller on each update rather than from Parameters.
        /// </summary>
        public void Update(float angle, Point2d center, double radius, float viewStrokeWidth)
        {
            UpdateRotatingCross(angle, center);
            UpdateSweepingArc(angle, center, radius);
            UpdateActiveTick(angle, viewStrokeWidth);
        }

        /// <summary>
        /// The new step is stored in Parameters because UpdateActiveTick divides by DashDelta, so
        /// tick indices stay in line with the new spacing. ToList runs the lazy generator once,
        /// instead of on every enumeration of TickVisuals.
        /// </summary>
        public void RebuildTicks(double delta)
        {
            if (!Parameters.IsRotationSnapping)
            {
                return;
            }

            Parameters.DashDelta = delta;
            TickVisuals = RotationVisualBuilder
                .GetTickVisuals(
                    Parameters.Center,
                    Parameters.Radius,
                    Parameters.DashDelta,
                    Parameters.DashOffset,
                    Parameters.DashLength,
                    Parameters.ReferenceBrush)
                .ToList()
                .AsReadOnly();
        }
    }
}
