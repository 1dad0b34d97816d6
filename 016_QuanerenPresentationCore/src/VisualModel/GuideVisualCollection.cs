/*
 * Builds and holds the guide markers a drawing tool shows over its canvas: crosshairs through a
 * point, crosshairs turned to an angle, and dashed circles of a given radius. Each Add method maps
 * a model point to view pixels through the host's CanvasManager and builds WPF shapes whose stroke
 * brushes are bound to host properties. It wraps those shapes in a guide visual that keeps the
 * model point and parameters. The shapes hold fixed pixel coordinates, so Rebuild recreates every
 * guide from its stored model values whenever the view mapping changes. Tangent guides take their
 * angle from whatever entity type lies behind a handle, and TryGet and its callers find guides by
 * pixel distance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.GeometryBuilders.Conics;
using Quaneren.Presentation.Core.GeometryBuilders.Curves;
using Quaneren.Presentation.Core.PatternEditing;
using Quaneren.Presentation.Core.VisualModel.Handles;

namespace Quaneren.Presentation.Core.VisualModel
{
    /// <summary>
    /// An observable collection, so anything bound to it is told of each guide added or removed.
    /// </summary>
    public class GuideVisualCollection : System.Collections.ObjectModel.ObservableCollection<GuideVisual>
    {
        /// <summary>
        /// Source of the canvas mapping, the view size and the bound stroke brushes; the
        /// constructor rejects null.
        /// </summary>
        private readonly IToolHost _host;
        /// <summary>
        /// Dash pattern shared by every dashed crosshair arm and circle built here.
        /// </summary>
        private DoubleCollection _dashArray;

        public GuideVisualCollection(IToolHost host)
        {
            if (host == null) throw new ArgumentNullException("host");

            _host = host;
            // WPF reads these values as multiples of the stroke thickness: a long dash, then gap,
            // short dash, gap, short dash, gap.
            _dashArray = new DoubleCollection(new[] { 10.0, 4, 3, 4, 3, 4 });
        }

        /// <summary>
        /// Stroke is bound to the host's GuideLineStrokeBrush, so a brush change shows at once
        /// without a rebuild; hit testing is off, so the line never takes mouse input from the
        /// canvas beneath.
        /// </summary>
        private Line MakeCrosshairLine(double x1, double y1, double x2, double y2)
        {
            var line = new Line
            {
                X1 = x1,
                Y1 = y1,
                X2 = x2,
                Y2 = y2,
                Fill = Brushes.Transparent,
                StrokeThickness = 1,
                StrokeStartLineCap = PenLineCap.Square,
                StrokeEndLineCap = PenLineCap.Square,
                StrokeDashCap = PenLineCap.Square,
                StrokeDashArray = _dashArray,
                SnapsToDevicePixels = true,
                IsHitTestVisible = false
            };
            var binding = new Binding("GuideLineStrokeBrush") { Source = _host };
            line.SetBinding(Shape.StrokeProperty, binding);
            return line;
        }

        /// <summary>
        /// Draws a square outline centred on the position as a polyline of five points, the first
        /// point repeated to close it. For size 6 at (100,50) the corners lie at x 97 and 103, y 47
        /// and 53.
        /// </summary>
        static Shape MakeTarget(IToolHost host, Point position, double size)
        {
            var halfSize = size / 2;
            var shape = new Polyline
            {
                Points = new PointCollection
                {
                    new Point(position.X - halfSize, position.Y - halfSize),
                    new Point(position.X - halfSize, position.Y + halfSize),
                    new Point(position.X + halfSize, position.Y + halfSize),
                    new Point(position.X + halfSize, position.Y - halfSize),
                    new Point(position.X - halfSize, position.Y - halfSize),
                },
                Fill = Brushes.Transparent,
                StrokeThickness = 1,
                StrokeStartLineCap = PenLineCap.Square,
                StrokeEndLineCap = PenLineCap.Square,
                SnapsToDevicePixels = true,
                IsHitTestVisible = false,
            };
            var binding = new Binding("StartHandleStrokeBrush") { Source = host };
            shape.SetBinding(Shape.StrokeProperty, binding);
            return shape;
        }

        /// <summary>
        /// Each arm starts one pixel outside the target square and runs to the view edge. With
        /// TargetSize 6 at view position (100,50), the left arm runs from x=96 to 0 and the right
        /// arm from x=104 to the view width.
        /// </summary>
        private NormalGuideVisual MakeNormalGuide(Point2d point)
        {
            var viewPosition = _host.CanvasManager.GetViewPosition(point);
            var halfSize = TargetSize / 2;

            var line1 = MakeCrosshairLine(viewPosition.X - halfSize - 1.0, viewPosition.Y, 0.0, viewPosition.Y);
            var line2 = MakeCrosshairLine(viewPosition.X + halfSize + 1.0, viewPosition.Y, _host.ViewSize.Width, viewPosition.Y);
            var line3 = MakeCrosshairLine(viewPosition.X, viewPosition.Y - halfSize - 1.0, viewPosition.X, 0.0);
            var line4 = MakeCrosshairLine(viewPosition.X, viewPosition.Y + halfSize + 1.0, viewPosition.X, _host.ViewSize.Height);
            var shape = MakeTarget(_host, viewPosition, TargetSize);

            return new NormalGuideVisual(point, new[] { line1, line2, line3, line4, shape });
        }

        public void AddNormalGuide(Point2d point)
        {
            Add(MakeNormalGuide(point));
        }

        /// <summary>
        /// Arms are as long as the view diagonal, so once rotated about a point inside the view
        /// they still reach past every edge. The target square stays unrotated.
        /// </summary>
        private AngleGuideVisual MakeAngleGuide(Point2d point, double angle)
        {
            var viewPosition = _host.CanvasManager.GetViewPosition(point);
            var halfSize = TargetSize / 2;
            var lineSize = Math.Sqrt(_host.ViewSize.Width*_host.ViewSize.Width + _host.ViewSize.Height*_host.ViewSize.Height);

            var line1 = MakeCrosshairLine(viewPosition.X - halfSize - 1.0, viewPosition.Y, viewPosition.X - halfSize - 1.0 - lineSize, viewPosition.Y);
            var line2 = MakeCrosshairLine(viewPosition.X + halfSize + 1.0, viewPosition.Y, viewPosition.X + halfSize + 1.0 + lineSize, viewPosition.Y);
            var line3 = MakeCrosshairLine(viewPosition.X, viewPosition.Y - halfSize - 1.0, viewPosition.X, viewPosition.Y - halfSize - 1.0 - lineSize);
            var line4 = MakeCrosshairLine(viewPosition.X, viewPosition.Y + halfSize + 1.0, viewPosition.X, viewPosition.Y + halfSize + 1.0 + lineSize);
            var shape = MakeTarget(_host, viewPosition, TargetSize);

            // The angle is converted to degrees and negated, because RotateTransform turns
            // clockwise on the y-down screen; each arm turns about the guide centre.
            line1.RenderTransform = new RotateTransform(-angle.ToDegrees(), viewPosition.X, viewPosition.Y);
            line2.RenderTransform = new RotateTransform(-angle.ToDegrees(), viewPosition.X, viewPosition.Y);
            line3.RenderTransform = new RotateTransform(-angle.ToDegrees(), viewPosition.X, viewPosition.Y);
            line4.RenderTransform = new RotateTransform(-angle.ToDegrees(), viewPosition.X, viewPosition.Y);

            return new AngleGuideVisual(point, angle, new[] { line1, line2, line3, line4, shape });
        }

        public void AddAngleGuide(Point2d point, double angle)
        {
            Add(MakeAngleGuide(point, angle));
        }

        #region MakeTangentGuides Helpers

        /// <summary>
        /// Start and start-handle handles take the start vector's angle; every other handle takes
        /// the end vector's angle.
        /// </summary>
        private static double? GetBezierEntityAngle(BezierEntity entity, GeometryHandle handle)
        {
            if (handle.Property.Equals(BezierHandleProperty.Start) || handle.Property.Equals(BezierHandleProperty.StartHandle))
                return entity.StartVector.Angle;

            return entity.EndVector.Angle;
        }

        /// <summary>
        /// In a chain where every third control index lies on the curve (0, 3, 6, ...), this maps a
        /// control index to its nearest on-curve index. For example, 4 maps to 3 and 5 maps to 6.
        /// </summary>
        private static int GetCurvePointIndex(int controlIndex)
        {
            if (controlIndex % 3 == 0)
                return controlIndex;
            if ((controlIndex - 1) % 3 == 0)
                return controlIndex - 1;
            if ((controlIndex + 1) % 3 == 0)
                return controlIndex + 1;
            return -1;
        }

        /// <summary>
        /// Maps an index linearly onto the curve parameter: index 3 out of 7 control points gives t
        /// = 3/6 = 0.5.
        /// </summary>
        private static double GetAngleAtIndex(BezierGroupEntity entity, int index, int count)
        {
            var t = index/(count - 1.0);
            return entity.Curve.TangentAtT(t).Angle;
        }

        /// <summary>
        /// For a snapping handle, uses the point halfway along the arc length, found with tolerance
        /// 0.005. Any other handle uses its own point.
        /// </summary>
        private static Point2d GetBezierGroupClosestPoint(BezierGroupEntity entity, GeometryHandle handle)
        {
            var snappingHandle = handle as Quaneren.Presentation.Core.VisualModel.Handles.SnappingHandle;
            if (snappingHandle != null)
            {
                var length = entity.GetArcLength();
                var midPointDistance = length / 2.0;
                return entity.Geometry.PointAtDistance(midPointDistance, 0.005);
            }
            return handle.Point;
        }

        /// <summary>
        /// Looks for the handle point among the control points. A point not found there is
        /// projected onto the curve, and the tangent at that parameter is used.
        /// </summary>
        private static double? GetBezierGroupEntityAngle(BezierGroupEntity entity, GeometryHandle handle)
        {
            var controlPoints = entity.Geometry.ControlPoints.ToList();
            var index = controlPoints.IndexOf(handle.Point);

            if (index == -1)
            {
                var closestPoint = GetBezierGroupClosestPoint(entity, handle);
                var t = entity.Curve.GetClosestTval(closestPoint);
                var tangent = entity.Curve.TangentAtT(t);
                return tangent.Angle;
            }

            // The first two and the last two control points belong to the end segments, so they
            // use the entity's start or end vector.
            if (index == 0 || index == 1)
                return entity.StartVector.Angle;
            if (index == controlPoints.Count - 1 || index == controlPoints.Count - 2)
                return entity.EndVector.Angle;

            // Interior points use the tangent at their on-curve neighbour, placed by index
            // fraction rather than by projection.
            var curvePointIndex = GetCurvePointIndex(index);
            return curvePointIndex != -1 ? GetAngleAtIndex(entity, curvePointIndex, controlPoints.Count) : 0.0;
        }

        private static double? GetSplineEntityAngle(SplineEntity entity, GeometryHandle handle)
        {
            // Projects the handle onto the spline and uses the tangent at that parameter.
            var t = entity.Curve.GetClosestTval(handle.Point);
            return entity.Curve.TangentAtT(t).Angle;
        }

        private static double? GetArcEntityAngle(ArcEntity entity, GeometryHandle handle)
        {
            // Start, End and Middle handles read the tangent at t = 0, 1 and 0.5; any other handle
            // yields 0.
            if (handle.Property.Equals(ArcHandleProperty.Start))
                return entity.Curve.TangentAtT(0.0).Angle;
            if (handle.Property.Equals(ArcHandleProperty.End))
                return entity.Curve.TangentAtT(1.0).Angle;
            if (handle.Property.Equals(ArcHandleProperty.Middle))
                return entity.Curve.TangentAtT(0.5).Angle;
            return 0.0;
        }

        private static double? GetLineEntityAngle(LineEntity entity)
        {
            return entity.StartVector.Angle;
        }

        /// <summary>
        /// At vertex 0 this returns the start vector's angle, and at any later vertex the direction
        /// from the previous vertex. Example: for vertices (0,0), (10,0), (10,10), vertex 2 gives
        /// vector (0,10). A point that is not a vertex takes the direction of its closest segment,
        /// or 0 if there is none.
        /// </summary>
        private static double? GetPolyEntityAngle(PolyEntity entity, Point2d point)
        {
            var poly = entity.Geometry;

            var index = poly.IndexOf(point);
            if (index == -1)
            {
                var segmentIndex = poly.ClosestSegment(point);
                if (segmentIndex == -1)
                    return 0.0;
                var segment = poly.Segments.ElementAt(segmentIndex);
                return segment.V.Angle;
            }

            if (index == 0)
                return entity.StartVector.Angle;

            var prevPoint = poly[index - 1];
            var vector = poly[index] - prevPoint;
            return vector.Angle;
        }

        /// <summary>
        /// Tries each entity type in order, and the first that yields an angle wins. It falls back
        /// to 0 when none applies.
        /// </summary>
        private static double? GetTangentAngle(Entity entity, GeometryHandle handle)
        {
            return
                entity.As<BezierEntity, double?>(e => GetBezierEntityAngle(e, handle)) ??
                entity.As<BezierGroupEntity, double?>(e => GetBezierGroupEntityAngle(e, handle)) ??
                entity.As<SplineEntity, double?>(e => GetSplineEntityAngle(e, handle)) ??
                entity.As<ArcEntity, double?>(e => GetArcEntityAngle(e, handle)) ??
                entity.As<LineEntity, double?>(GetLineEntityAngle) ??
                entity.As<PolyEntity, double?>(e => GetPolyEntityAngle(e, handle.Point)) ??
                0.0;
        }

        #endregion

        /// <summary>
        /// Two angle guides match when their points lie within 0.01 of each other and their angles
        /// differ by less than 0.001.
        /// </summary>
        private bool HasAngleGuide(Point2d point, double angle)
        {
            if (this.Count == 0)
                return false;
            return this.OfType<AngleGuideVisual>().Any(g => g.Point.IsWithinCircle(point, 0.01) && System.Math.Abs(g.Angle - angle) < 0.001);
        }

        /// <summary>
        /// Lazily evaluated, so the duplicate check runs as each guide is requested. When
        /// AddTangentGuide adds the first guide, the second is checked against a collection that
        /// already holds it.
        /// </summary>
        private IEnumerable<AngleGuideVisual> MakeTangentGuides(GeometryHandle handle, double offset)
        {
            var angle = GetTangentAngle(handle.Visual.Entity, handle) ?? 0.0;

            // Offsets under 0.01 give a single guide through the handle point, with no duplicate
            // check.
            if (System.Math.Abs(offset) < 0.01)
            {
                yield return MakeAngleGuide(handle.Point, angle);
            }
            else
            {
                // Two centres are offset diagonally on either side of the handle, then rotated
                // about it by the tangent angle. With offset 5 and angle 0 they sit at (x+5, y+5)
                // and (x-5, y-5).
                var point1 = new Point2d(handle.Point.X + offset, handle.Point.Y + offset);
                var point2 = new Point2d(handle.Point.X - offset, handle.Point.Y - offset);

                point1 = point1.RotateAbout(handle.Point, angle);
                point2 = point2.RotateAbout(handle.Point, angle);
                if (!HasAngleGuide(point1, angle))
                    yield return MakeAngleGuide(point1, angle);
                if (!HasAngleGuide(point2, angle))
                    yield return MakeAngleGuide(point2, angle);
            }
        }

        public void AddTangentGuide(GeometryHandle handle, double offset)
        {
            // Each guide is added as soon as it is produced, so the duplicate check for the next
            // guide sees it.
            foreach (var guide in MakeTangentGuides(handle, offset))
                Add(guide);
        }

        private DistanceGuideVisual MakeDistanceGuide(Point2d point, double radius)
        {
            var viewPosition = _host.CanvasManager.GetViewPosition(point);
            // Scales the model radius to pixels: radius 20 at zoom factor 2 draws a 40-pixel
            // circle.
            var viewRadius = radius*_host.CanvasManager.ZoomFactor;

            var path = new Path
            {
                Data = new EllipseGeometry(viewPosition, viewRadius, viewRadius),
                Fill = Brushes.Transparent,
                StrokeThickness = 1,
                StrokeStartLineCap = PenLineCap.Square,
                StrokeEndLineCap = PenLineCap.Square,
                StrokeDashCap = PenLineCap.Square,
                StrokeDashArray = _dashArray,
                SnapsToDevicePixels = true,
                IsHitTestVisible = false
            };
            var shape = MakeTarget(_host, viewPosition, TargetSize);

            // Bound like the crosshair arms, so circle and crosshairs follow the same host brush.
            var binding = new Binding("GuideLineStrokeBrush") { Source = _host };
            path.SetBinding(Shape.StrokeProperty, binding);

            return new DistanceGuideVisual(point, radius, new Shape[] { path, shape });
        }

        public void AddDistanceGuide(Point2d point, double radius)
        {
            Add(MakeDistanceGuide(point, radius));
        }

        /// <summary>
        /// Removes guides one at a time, so listeners get a Remove notification carrying each guide
        /// before the base clear raises its reset.
        /// </summary>
        protected override void ClearItems()
        {
            foreach (var visual in this.ToArray())
                this.Remove(visual);

            base.ClearItems();
        }

        /// <summary>
        /// Rebuilds a guide of the same kind from its stored model values at the current view
        /// mapping. A guide of any other type yields null.
        /// </summary>
        private GuideVisual MakeClone(GuideVisual guide)
        {
            return
                guide.As<NormalGuideVisual, GuideVisual>(g => MakeNormalGuide(g.Point)) ??
                guide.As<AngleGuideVisual, GuideVisual>(g => MakeAngleGuide(g.Point, g.Angle)) ??
                guide.As<DistanceGuideVisual, GuideVisual>(g => MakeDistanceGuide(g.Point, g.Radius));
        }

        public void Rebuild()
        {
            // Clones are made before Clear, since Clear empties the collection they are read from.
            // Null clones are dropped, so guides of other types do not survive a rebuild.
            var guides = this.Select(MakeClone).Where(c => c != null).ToArray();
            Clear();
            foreach (var guideVisual in guides)
                Add(guideVisual);
        }

        public GuideVisual TryGet(Point point)
        {
            // Hit radius in view pixels is half the default handle width plus the handle
            // tolerance, measured from each guide's model point mapped at the current view.
            var size = GeometryHandle.DefaultSize.Width/2 + GeometryHandle.Tolerance;
            // Returns the first match in collection order, or null when no guide is that close.
            return this.FirstOrDefault(v =>
            {
                var viewPosition = _host.CanvasManager.GetViewPosition(v.Point);
                return (point - viewPosition).Length <= size;
            });
        }

        public bool TryRemoveAt(Point point)
        {
            var guideVisual = TryGet(point);
            // Returns false both when no guide is near and when the removal fails.
            return guideVisual != null && Remove(guideVisual);
        }

        public bool ExistsNear(Point point)
        {
            return TryGet(point) != null;
        }

        /// <summary>
        /// Edge length in pixels of the target square drawn at every guide centre.
        /// </summary>
        public double TargetSize
        {
            get { return 6.0; }
        }

        /// <summary>
        /// A new dash array only reaches guides built later or recreated by Rebuild; existing
        /// shapes keep the collection they were given.
        /// </summary>
        public DoubleCollection DashArray
        {
            get { return _dashArray; }
            set { _dashArray = value; }
        }
    }
}
