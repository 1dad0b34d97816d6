/*
 * Turns a Bezier group entity's flat control-point list into draggable handles and keeps the drawn
 * path and the entity in step while they are dragged. The list runs start, first control, then
 * triples of control, curve point and control, then the last control and the end. Each handle gets
 * two callbacks. The visual mutator edits the WPF PathGeometry and canvas shapes in place during a
 * drag, using the difference from the point currently drawn. The entity creator copies the control
 * points captured at construction and builds a new entity with the moved geometry. Make yields
 * handles in control-point order, so a handle's list position equals its control-point index, and
 * it ends with one hidden snap handle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.GeometryBuilders;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.PatternEditing;
using Quaneren.Presentation.Core.VisualModel;
using Quaneren.Presentation.Core.VisualModel.Handles;

namespace Quaneren.Presentation.Core.GeometryBuilders.Curves
{
    /// <summary>
    /// Defines how a curve is constructed via a series of control points.
    /// </summary>
    internal sealed class BezierGroupHandleBuilder : GeometryHandleBuilder, IGeometryHandleBuilder
    {
        /// <summary>
        /// Passed to every shape factory with a resource-key string such as "EndHandleFillBrush",
        /// so the host is where the brushes come from.
        /// </summary>
        private readonly IToolHost _host;
        /// <summary>
        /// Fixed at construction, so every entity creator works from these original points, not
        /// from points already moved on screen.
        /// </summary>
        private readonly BezierGroupEntity _entity;

        /// <summary>
        /// Initialises a new instance of <see cref="BezierGroupHandleBuilder"/>.
        /// </summary>
        /// <param name="visual">The visual.</param>
        public BezierGroupHandleBuilder(IToolHost host, EntityVisual visual)
            : base(visual)
        {
            _host = host;
            // The cast throws InvalidCastException when the visual's entity is not a
            // BezierGroupEntity.
            _entity = (BezierGroupEntity)visual.Entity;
        }

        #region Start

        private void MutateStart(GeometryHandle handle, Point2d point)
        {
            // Despite the variable name, this is the start handle (control point 1), which travels
            // with the start point.
            var endHandle = Visual.Handles.GetHandle(BezierGroupHandleProperty.StartHandle);
            // The path's StartPoint holds control point 0, and the PolyBezierSegment holds control
            // points 1 onward, so segment index k is control point k + 1.
            var endFigure = ((PathGeometry)Visual.Path.Data).Figures[0];
            var bezierSegment = (PolyBezierSegment)endFigure.Segments[0];

            // The offset is taken from the point currently drawn, so repeated mutator calls during
            // one drag each add only the new movement.
            var start = endFigure.StartPoint.ToPoint();
            var difference = (point - start).ToVector();

            endFigure.StartPoint = point.ToPoint();
            // Segment point 0 is control point 1, so the start handle keeps its offset from the
            // start.
            bezierSegment.Points[0] += difference;

            // Both ends of the start handle's display line move, because the line joins two points
            // that moved by the same offset.
            TranslateDisplayLine(
                endHandle.DisplayLine, DisplayLinePoint.Both, difference);

            CanvasManager.Translate(handle.Shape, difference);
            CanvasManager.Translate(endHandle.Shape, difference);
        }

        private Entity CreateEntityAtStart(Point2d point)
        {
            var controlPoints = _entity.ControlPoints.ToArray();
            // The copy comes from ToArray, so assigning into it leaves the entity's own collection
            // untouched.
            var difference = point - controlPoints[0];

            controlPoints[0] = point;
            // Control point 1 is shifted by the same offset. For example, start (0,0) moved to
            // (2,1) takes control (5,0) to (7,1).
            controlPoints[1] = controlPoints[1] + difference;

            return _entity.WithGeometry(new BezierGroup2d(controlPoints));
        }

        /// <summary>
        /// Only the start is drawn as a rectangle; every other handle here is an ellipse. It is one
        /// of the two handles built with canSnap set to true.
        /// </summary>
        private GeometryHandle BuildStart()
        {
            var handle = new GeometryHandle(
                Visual,
                BezierGroupHandleProperty.Start,
                GeometryPointType.Start,
                0,
                _entity.Start,
                MakeRectangleShape(GeometryHandle.DefaultSize,
                _entity.Start, _host,
                "StartHandleFillBrush", "StartHandleStrokeBrush"),
                MakeRectangleCursorShape(_entity.Start, Cursors.Cross),
                visualMutator: MutateStart,
                entityCreator: CreateEntityAtStart,
                canSnap: true);

            return handle;
        }

        #endregion

        #region Start handle

        /// <summary>
        /// Moves only control point 1 (segment index 0) and leaves the start point alone.
        /// </summary>
        private void MutateStartHandle(GeometryHandle handle, Point2d point)
        {
            var figure = (PathGeometry)Visual.Path.Data;
            var bezierSegment = (PolyBezierSegment)figure.Figures[0].Segments[0];
            var difference = (point - bezierSegment.Points[0].ToPoint()).ToVector();

            bezierSegment.Points[0] = point.ToPoint();

            // Only the display line's End moves, because the line runs from the fixed start to
            // this control point.
            TranslateDisplayLine(
                handle.DisplayLine, DisplayLinePoint.End, difference);

            handle.Translate(difference);
        }

        /// <summary>
        /// Replaces control point 1 outright; no other point changes.
        /// </summary>
        private Entity CreateEntityAtStartHandle(Point2d point)
        {
            var controlPoints = _entity.ControlPoints.ToArray();

            controlPoints[1] = point;

            return _entity.WithGeometry(new BezierGroup2d(controlPoints));
        }

        /// <summary>
        /// The display line is drawn from control point 0 to control point 1, matching the End-only
        /// translation in MutateStartHandle.
        /// </summary>
        private GeometryHandle BuildStartHandle()
        {
            var controlPoints = _entity.ControlPoints.ToArray();

            var handle = new GeometryHandle(
                Visual,
                BezierGroupHandleProperty.StartHandle,
                GeometryPointType.Point,
                1,
                controlPoints[1],
                MakeEllipseShape(GeometryHandle.DefaultSize,
                controlPoints[1], _host,
                "EndHandleFillBrush", "EndHandleStrokeBrush"),
                MakeEllipseCursorShape(controlPoints[1], Cursors.Cross),
                MakeDisplayLineShape(controlPoints[0], controlPoints[1], _host,
                "DisplayLineStrokeBrush"),
               visualMutator: MutateStartHandle,
               entityCreator: CreateEntityAtStartHandle);

            return handle;
        }

        #endregion

        #region Control Point

        /// <summary>
        /// Both indices are control-point indices, and subtracting 1 turns each into a segment
        /// index, because the segment does not hold control point 0.
        /// </summary>
        private static Point2d GetInverseUnitVector(
            PolyBezierSegment segment, int index, int index1)
        {
            // The rotation of the upgoing vector of our panel gives us the inverse of the unit
            // vector anchored at the chosen curve point.
            var origin = segment.Points[index - 1].ToPoint();
            // The point at index1 is read before MutateControlPoint writes the dragged point into
            // the segment, so this direction comes from the control's previously drawn position.
            var anchor =
                segment.Points[index1 - 1].ToPoint() - origin;

            // Rotating by π radians reverses the vector, and Unit scales it to length one, giving
            // the direction from the curve point away from that control.
            return anchor.Rotate(Math.PI).Unit();
        }

        /// <summary>
        /// Here index is the curve point, index1 the dragged control and index2 the control on the
        /// other side. The dragged control takes the new point, and the other control is moved onto
        /// the opposite ray.
        /// </summary>
        private Entity CreateEntityFromControlPoint(int index, int index1, int index2,
            Point2d point)
        {
            var controlPoints = _entity.ControlPoints.ToArray();
            var origin = controlPoints[index];

            // We do not know how big the vector will be that will draw the 'straight' panel
            // to the other side of our curve point. All we know is its direction, which directly
            // relates to direction of the handle we have just directly moved.

            // In this case, we wish to preserve the direction of the neighbouring
            // control point however change its distance from the chosen curve point to match
            // the distance from, not the other 'neighbouring control point'
            // that we are about to move, but the main curve point.

            // This allows us to matain 'straight' panels that do not just move in a direction
            // which is no longer straight, but move in a direction which is necessary to maintain
            // a straight vector with the 'neighbouring control point'.

            var distanceVector = point - origin;
            // Only the offset of the opposite control is kept here, and its Abs() supplies the
            // scale along the new direction.
            var anchor = controlPoints[index2] - origin;

            var inverseUnitVector = distanceVector.Rotate(Math.PI).Unit();
            // For example, with the curve point at (0,0) and the point at (3,4), the reversed unit
            // vector is (-0.6,-0.8), so the opposite control is placed along that ray.
            var neighbouringControlPoint = origin + (inverseUnitVector * anchor.Abs());

            controlPoints[index1] = point;
            controlPoints[index2] = neighbouringControlPoint;

            return _entity.WithGeometry(new BezierGroup2d(controlPoints));
        }

        /// <summary>
        /// Draws the same straightening rule as CreateEntityFromControlPoint, but directly on the
        /// segment points and on the two handles' shapes and lines.
        /// </summary>
        private void MutateControlPoint(int index, int index1, int index2,
            Point2d point)
        {
            var figure = (PathGeometry)Visual.Path.Data;
            var bezierSegment = (PolyBezierSegment)figure.Figures[0].Segments[0];

            // This direction is worked out before either segment point is overwritten, since it
            // reads the dragged control's current position.
            var inverseUnitVector = GetInverseUnitVector(bezierSegment, index, index1);

            var unitStartPoint = bezierSegment.Points[index - 1];
            var unitEndPoint = bezierSegment.Points[index2 - 1];

            // The opposite control's current distance from the curve point is kept. For example,
            // at distance 10 with direction (-0.6,-0.8), it lands at the curve point plus (-6,-8).
            var unitVectorDistance = Point.Subtract(unitEndPoint, unitStartPoint);

            var vector = inverseUnitVector * unitVectorDistance.Length;

            var resultPoint = Point.Add(unitStartPoint, vector.ToVector());

            // The dragged control's shape and line move by the gap between its drawn position and
            // the new point.
            var start = bezierSegment.Points[index1 - 1];
            var startDifference = (point - start.ToPoint()).ToVector();

            // The dragged control takes the pointer position, while the opposite control takes the
            // computed point on the reversed ray.
            bezierSegment.Points[index1 - 1] = point.ToPoint();
            bezierSegment.Points[index2 - 1] = resultPoint;

            // The opposite control's shape is moved by how far its point jumped, so it stays on
            // top of the redrawn curve.
            var resultDifference =
                new System.Windows.Vector(
                    resultPoint.X - unitEndPoint.X, resultPoint.Y - unitEndPoint.Y);

            // Update the selected control point and also the neighbouring control point..
            var handle1 = Visual.Handles[index1];
            // Handle list positions match control-point indices because Make yields handles in
            // control-point order.
            var handle2 = Visual.Handles[index2];

            TranslateDisplayLine(
                handle1.DisplayLine, DisplayLinePoint.End, startDifference);
            TranslateDisplayLine(
                handle2.DisplayLine, DisplayLinePoint.End, resultDifference);

            CanvasManager.Translate(handle1.Shape, startDifference);
            CanvasManager.Translate(handle2.Shape, resultDifference);
        }

        #endregion

        #region Curve

        /// <summary>
        /// Moving a curve point carries both of its neighbouring controls with it, so the tangent
        /// at that point keeps its shape.
        /// </summary>
        private void MutateCurvePoint(int index, Point2d point)
        {
            var figure = (PathGeometry)Visual.Path.Data;
            var bezierSegment = (PolyBezierSegment)figure.Figures[0].Segments[0];

            // The curve point at control index `index` sits at segment index index - 1, and its
            // neighbours sit at index - 2 and index.
            var start = bezierSegment.Points[index - 1];
            var difference = (point - start.ToPoint()).ToVector();

            bezierSegment.Points[index - 2] += difference;
            bezierSegment.Points[index - 1] = point.ToPoint();
            bezierSegment.Points[index] += difference;

            // The three handles sit at list positions index - 1, index and index + 1, matching
            // their control-point indices.
            var control1Handle = Visual.Handles[index - 1];
            var pointHandle = Visual.Handles[index];
            var control2Handle = Visual.Handles[index + 1];

            // Both display lines join the curve point to a control, and both ends moved by the
            // same offset, so each whole line is shifted.
            TranslateDisplayLine(
                control1Handle.DisplayLine, DisplayLinePoint.Both, difference);
            TranslateDisplayLine(
                control2Handle.DisplayLine, DisplayLinePoint.Both, difference);

            CanvasManager.Translate(control1Handle.Shape, difference);
            CanvasManager.Translate(pointHandle.Shape, difference);
            CanvasManager.Translate(control2Handle.Shape, difference);
        }

        /// <summary>
        /// Applies the same shift as MutateCurvePoint to a copy of the original control points. For
        /// example, moving the curve point at (10,0) to (10,2) moves both its controls up by 2.
        /// </summary>
        private Entity MakeEntityFromCurvePoint(int index, Point2d point)
        {
            var controlPoints = _entity.ControlPoints.ToArray();
            var difference = point - controlPoints[index];

            controlPoints[index] = point;
            controlPoints[index - 1] = controlPoints[index - 1] + difference;
            controlPoints[index + 1] = controlPoints[index + 1] + difference;

            return _entity.WithGeometry(new BezierGroup2d(controlPoints));
        }

        /// <summary>
        /// Builds the handles for the triple centred on a curve point, yielding them in index order
        /// (control before, curve point, control after) to keep list positions equal to
        /// control-point indices.
        /// </summary>
        private IEnumerable<GeometryHandle> BuildCurveHandles(int index)
        {
            var points = _entity.ControlPoints.ToArray();
            // The caller passes a multiple of 3 starting at 3, so index - 1 and index + 1 are the
            // controls around that curve point.
            var controlIndex1 = index - 1;
            var controlIndex2 = index + 1;

            var control1Point = points[controlIndex1];
            var curvePoint = points[index];
            var control2Point = points[controlIndex2];

            var control1Shape = MakeEllipseShape(
                GeometryHandle.DefaultSize, control1Point,
                _host, "EndHandleFillBrush", "EndHandleStrokeBrush");
            var curveShape = MakeEllipseShape(
                GeometryHandle.DefaultSize, curvePoint, 
                _host, "PointHandleFillBrush", "PointHandleStrokeBrush");
            var control2Shape = MakeEllipseShape(
                GeometryHandle.DefaultSize, control2Point, _host,
                "EndHandleFillBrush", "EndHandleStrokeBrush");

            // Both display lines start at the curve point, so a control handle's line End is the
            // control end that MutateControlPoint translates.
            var displayLine1 = MakeDisplayLineShape(
                curvePoint, control1Point, _host, "DisplayLineStrokeBrush");
            var displayLine2 = MakeDisplayLineShape(
                curvePoint, control2Point, _host, "DisplayLineStrokeBrush");

            yield return new GeometryHandle(
                Visual,
                BezierGroupHandleProperty.ControlPoint,
                GeometryPointType.Point,
                controlIndex1,
                control1Point,
                control1Shape,
                MakeEllipseCursorShape(control1Point, Cursors.Cross),
                displayLine1,
                visualMutator: (h, p) => MutateControlPoint(
                    index, controlIndex1, controlIndex2, p),
                entityCreator: p => CreateEntityFromControlPoint(
                    index, controlIndex1, controlIndex2, p));

            // The curve point has no display line of its own; its neighbours' lines are moved by
            // MutateCurvePoint instead.
            yield return new GeometryHandle(
                Visual,
                BezierGroupHandleProperty.CurvePoint,
                GeometryPointType.Point,
                index,
                curvePoint,
                curveShape,
                MakeEllipseCursorShape(curvePoint, Cursors.Cross),
                null,
                (h, p) => MutateCurvePoint(
                    index, p),
                p => MakeEntityFromCurvePoint(
                    index, p),
                true,
                true);

            // The index1 and index2 arguments are swapped compared with the first control, so
            // dragging this control mirrors the one before the curve point.
            yield return new GeometryHandle(
                Visual,
                BezierGroupHandleProperty.ControlPoint,
                GeometryPointType.Point,
                controlIndex2,
                control2Point,
                control2Shape,
                MakeEllipseCursorShape(control2Point, Cursors.Cross),
                displayLine2,
                visualMutator: (h, p) => MutateControlPoint(
                    index, controlIndex2, controlIndex1, p),
                entityCreator: p => CreateEntityFromControlPoint(
                    index, controlIndex2, controlIndex1, p));
        }

        #endregion

        #region End Handle

        /// <summary>
        /// Moves only the last control (control index n - 2) and leaves the end point in place.
        /// </summary>
        private void MutateEndHandle(GeometryHandle handle, Point2d point)
        {
            var figure = (PathGeometry)Visual.Path.Data;
            var bezierSegment = (PolyBezierSegment)figure.Figures[0].Segments[0];
            // The segment holds n - 1 points for n control points, so Count - 2 is segment index n
            // - 3, which is control point n - 2.
            var index = bezierSegment.Points.Count - 2;
            var difference = (point - bezierSegment.Points[index].ToPoint()).ToVector();

            bezierSegment.Points[index] = point.ToPoint();

            TranslateDisplayLine(
                handle.DisplayLine, DisplayLinePoint.End, difference);

            handle.Translate(difference);
        }

        /// <summary>
        /// Replaces the second-to-last control point and nothing else.
        /// </summary>
        private Entity CreateEntityAtEndHandle(Point2d point)
        {
            var controlPoints = _entity.ControlPoints.ToArray();

            controlPoints[controlPoints.Length-2] = point;

            return _entity.WithGeometry(new BezierGroup2d(controlPoints));
        }

        /// <summary>
        /// The display line runs from the end point to the last control, so MutateEndHandle moves
        /// only its End.
        /// </summary>
        private GeometryHandle BuildEndHandle()
        {
            var controlPoints = _entity.ControlPoints.ToArray();
            var end = controlPoints[controlPoints.Length - 1];
            var control2Point = controlPoints[controlPoints.Length - 2];

            var shape = MakeEllipseShape(
                GeometryHandle.DefaultSize,
                control2Point, _host, "EndHandleFillBrush", "EndHandleStrokeBrush");

            var displayLine = MakeDisplayLineShape(
                end, control2Point, _host, "DisplayLineStrokeBrush");

            var handle = new GeometryHandle(
                Visual,
                BezierGroupHandleProperty.EndHandle,
                GeometryPointType.Point,
                controlPoints.Length - 2,
                control2Point,
                shape,
                MakeEllipseCursorShape(control2Point, Cursors.Cross),
                displayLine,
                visualMutator: MutateEndHandle,
                entityCreator: CreateEntityAtEndHandle);

            return handle;
        }

        #endregion

        #region End

        /// <summary>
        /// Mirrors MutateStart at the other end: the end point and its control move together by the
        /// same offset.
        /// </summary>
        private void MutateEnd(GeometryHandle handle, Point2d point)
        {
            var endHandle = Visual.Handles.GetHandle(BezierGroupHandleProperty.EndHandle);

            var figure = (PathGeometry)Visual.Path.Data;
            var bezierSegment = (PolyBezierSegment)figure.Figures[0].Segments[0];

            var end = bezierSegment.Points.Last().ToPoint();
            var difference = (point - end).ToVector();

            // The last segment point is the end, and the one before it is the last control, which
            // is shifted so its offset from the end is kept.
            bezierSegment.Points[bezierSegment.Points.Count - 1] = point.ToPoint();
            bezierSegment.Points[bezierSegment.Points.Count - 2] += difference;

            TranslateDisplayLine(
                endHandle.DisplayLine, DisplayLinePoint.Both, difference);

            CanvasManager.Translate(handle.Shape, difference);
            CanvasManager.Translate(endHandle.Shape, difference);
        }

        /// <summary>
        /// Shifts the end and the control before it by the same offset, on a copy of the original
        /// control points.
        /// </summary>
        private Entity CreateEntityAtEnd(Point2d point)
        {
            var controlPoints = _entity.ControlPoints.ToArray();
            var index = controlPoints.Length - 1;
            var difference = point - controlPoints[index];

            controlPoints[index] = point;
            controlPoints[index-1] = controlPoints[index-1] + difference;

            return _entity.WithGeometry(new BezierGroup2d(controlPoints));
        }

        /// <summary>
        /// GetControlPointCount() - 1 is the end's control-point index, which equals its list
        /// position. This handle and the start are the two built with canSnap set to true.
        /// </summary>
        private GeometryHandle BuildEnd()
        {
            var handle = new GeometryHandle(
                Visual,
                BezierGroupHandleProperty.End,
                GeometryPointType.End,
                _entity.Geometry.GetControlPointCount() - 1,
                _entity.End,
                MakeEllipseShape(GeometryHandle.DefaultSize,
                _entity.End, _host, "EndHandleFillBrush", "EndHandleStrokeBrush"),
                MakeEllipseCursorShape(_entity.End, Cursors.Cross),
                visualMutator: MutateEnd,
                entityCreator: CreateEntityAtEnd,
                canSnap: true);

            return handle;
        }

        #endregion

        private GeometryHandle BuildMiddleSnapPoint()
        {
            // The centre is the point half the arc length along the curve, so it marks the middle
            // by distance along the curve.
            var center = _entity.Geometry.PointAtDistance(_entity.GetArcLength() / 2, 1.0 / 200);
            var shape = MakeCrossShape(GeometryHandle.DefaultSize,
                center, _host, "StartHandleFillBrush", "StartHandleStrokeBrush");
            // The shape is created but hidden, so this handle is not drawn as a cross.
            shape.Visibility = System.Windows.Visibility.Hidden;
            return new SnappingHandle(Visual, center, shape, GeometryHandle.DefaultSize);
        }

        /// <inheritdoc cref="IGeometryHandleBuilder.Make"/>
        public IEnumerable<GeometryHandle> Make()
        {
            var points = _entity.ControlPoints.ToArray();
            // A valid list has length 3k + 4 for k interior curve points. Fewer than four points
            // makes this negative (for example, (3 - 4) / 3 is -1), and no handles are produced.
            var controlPointCount = (points.Length - 4) / 3;

            if (controlPointCount < 0)
            {
                yield break;
            }

            // Yield order is what ties list positions to control-point indices, which the mutators
            // and GetAdjacentPoints rely on when they index Visual.Handles.
            yield return BuildStart();
            yield return BuildStartHandle();

            // i steps through the interior curve points 3, 6, and so on. With 7 points only i = 3
            // runs, giving handles 2, 3 and 4, followed by the end handle at 5 and the end at 6.
            for (var i = 3; i < points.Length - 2; i += 3)
            {
                foreach (var handle in BuildCurveHandles(i))
                {
                    yield return handle;
                }
            }

            yield return BuildEndHandle();
            yield return BuildEnd();

            // The snap handle comes last, so it sits one position past the end handle's list
            // position.
            yield return BuildMiddleSnapPoint();
        }

        /// <summary>
        /// Gets the points of the handles three positions before and after the given handle.
        /// </summary>
        /// <param name="visual">The visual.</param>
        /// <param name="handle">The handle.</param>
        public static Point2d[] GetAdjacentPoints(EntityVisual visual, GeometryHandle handle)
        {
            // Get adjacent points
            var index = visual.Handles.IndexOf(handle);

            // IndexOf uses the list position, which in this layout is also the handle's
            // control-point index.
            if (index == -1)
            {
                throw new InvalidOperationException(
                    "Handle does not belong to entity visual.");
            }

            // Handles below index 3, or within the last four, are rejected because the point
            // three handles away on either side would be the snap handle, or would fall
            // outside the list.
            if (index < 3 || index >= visual.Handles.Count - 4)
            {
                throw new InvalidOperationException(
                    "Handle must not be a start or end handle.");
            }

            // For a curve point, handles three places away are the previous and next curve points,
            // or the start and end. For example, with 10 control points, index 3 gives handles 0
            // and 6.
            return new[]
            {
                visual.Handles[index - 3].Point,
                visual.Handles[index + 3].Point
            };
        }
    }
}
