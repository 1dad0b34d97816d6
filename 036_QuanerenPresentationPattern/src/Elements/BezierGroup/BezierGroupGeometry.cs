/*
 * Exposes one curve of a Bezier group as editable numbers: the curve's start and end points, the
 * chord between them as delta, length and angle, and read-only handle values. Curve points sit at
 * every third control point, so point number n maps to control index (n-1)*3, and the selected
 * curve runs from point n to point n+1. Each setter builds a new entity, either through a
 * MakeEntity method passed to SetPointAtNumber or through a Change method, and hands it to
 * Editor.ReplaceEntity with a report. Refresh accepts a new entity, and SetPropertiesFromEntity
 * then re-reads the cached fields and raises change notices.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.UndoRedo;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;


namespace Quaneren.Presentation.Pattern.Elements.BezierGroup
{
    using Point = Quaneren.Core.Geometry.Point2d;
    [Obfuscation(Exclude = true)]
    public class BezierGroupGeometry : ElementGeometry
    {
        #region Fields

        /// <summary>
        /// Curve points sit at indices 0, 3, 6 and so on, with the two control points between them
        /// acting as handles, so curve k (0-based) starts at index 3k.
        /// </summary>
        private const int ControlPointsPerCurve = 3;

        /// <summary>
        /// Smallest gap, in the geometry's length units, that MakeEntityWithPoint keeps between a
        /// moved curve point and the neighbouring control point it checks.
        /// </summary>
        private const double MinimumHandleDistance = 0.0195;

        /// <summary>
        /// Cached values shown in the editor fields; SetPropertiesFromEntity re-reads them from the
        /// entity for the current selection.
        /// </summary>
        private double _startX;

        private double _startY;

        private double _endX;

        private double _endY;

        private double _deltaX;

        private double _deltaY;

        private double _length;

        private double _angle;

        /// <summary>
        /// 1-based number of the curve point that starts the selected curve; Refresh and the
        /// selection handler keep it within 1..MaximumSelectablePointNumber, which is the curve
        /// count.
        /// </summary>
        private int _selectedPointNumber = 1;
        #endregion

        #region Constructors

        public BezierGroupGeometry(IEditor editor, Entity entity)
            : base(editor)
        {
            // The as-cast yields null both for a null entity and for any other entity type, so
            // both cases throw ArgumentNullException.
            Entity = entity as BezierGroupEntity
                     ?? throw new ArgumentNullException(nameof(entity));

            _startX = StartPoint.X;
            _startY = StartPoint.Y;
            _endX = EndPoint.X;
            _endY = EndPoint.Y;
            _deltaX = NativeDelta.X;
            _deltaY = NativeDelta.Y;
            _length = NativeDelta.Abs();
            _angle = NativeDelta.Angle;

            // The selection preview is only built when the base flag asks for it.
            if (IsShowingGeometryPointSelectionPreview)
            {
                CreateGeometryPointSelectionPreview();
            }
        }

        #endregion

        #region Properties

        public BezierGroupEntity Entity { get; private set; }

        /// <summary>
        /// Re-reads every cached field for the current SelectedPointNumber and raises notices for
        /// the computed handle properties, which have no backing field, then moves the selection
        /// preview to the new curve ends.
        /// </summary>
        private void SetPropertiesFromEntity()
        {
            Set(() => StartX, ref _startX, StartPoint.X);
            Set(() => StartY, ref _startY, StartPoint.Y);
            Set(() => EndX, ref _endX, EndPoint.X);
            Set(() => EndY, ref _endY, EndPoint.Y);
            Set(() => DeltaX, ref _deltaX, NativeDelta.X);
            Set(() => DeltaY, ref _deltaY, NativeDelta.Y);
            Set(() => Length, ref _length, NativeDelta.Abs());
            Set(() => Angle, ref _angle, NativeDelta.Angle);
            RaisePropertyChanged(() => V0X);
            RaisePropertyChanged(() => V0Y);
            RaisePropertyChanged(() => V1X);
            RaisePropertyChanged(() => V1Y);
            RaisePropertyChanged(() => StartLength);
            RaisePropertyChanged(() => StartAngle);
            RaisePropertyChanged(() => EndLength);
            RaisePropertyChanged(() => EndAngle);
            RefreshGeometryPointSelectionPreview();
        }

        public override void Refresh(Entity entity)
        {
            // The entity must be swapped first because MaximumSelectablePointNumber reads it; this
            // cast throws for any other entity type.
            Entity = (BezierGroupEntity)entity;
            RaisePropertyChanged(() => TotalLength);
            RaisePropertyChanged(() => MaximumSelectablePointNumber);

            // If curves were removed, a selection past the last curve is pulled back to it:
            // selection 4 on a group reduced to 2 curves becomes 2.
            if (SelectedPointNumber > MaximumSelectablePointNumber)
            {
                SelectedPointNumber = MaximumSelectablePointNumber;
                RaisePropertyChanged(() => NextPointNumber);
            }

            SetPropertiesFromEntity();
        }

        public int SelectedPointNumber
        {
            get { return _selectedPointNumber; }
            set
            {
                if (_selectedPointNumber == value)
                {
                    return;
                }

                Set(() => SelectedPointNumber, ref _selectedPointNumber, value);
                RaisePropertyChanged();
                // Reloads the Start, End, Delta, Length and Angle fields so they show the newly
                // selected curve.
                SetPropertiesFromEntity();
            }
        }

        /// <summary>
        /// Start of the selected curve: point number 2 reads control index 3.
        /// </summary>
        private Point StartPoint => ((CurveGroup2d) Entity.Geometry).GetControlPoint
            ((SelectedPointNumber - 1) * ControlPointsPerCurve);

        /// <summary>
        /// ElementAt is 0-based, so point number n selects curve n-1.
        /// </summary>
        private Bezier2d SelectedCurve => (Bezier2d) ((CurveGroup2d) Entity.Geometry).Curves
            .ElementAt(SelectedPointNumber - 1);

        public int MaximumSelectablePointNumber =>
            ((CurveGroup2d) Entity.Geometry).Curves.Count();

        public int NextPointNumber => SelectedPointNumber + 1;

        /// <summary>
        /// End of the selected curve: point number 2 reads control index 6.
        /// </summary>
        private Point EndPoint => ((CurveGroup2d) Entity.Geometry).GetControlPoint
            ((NextPointNumber - 1) * ControlPointsPerCurve);

        #endregion

        #region Methods

        protected override void Editor_GeometryPointSelectionRequested(
            object sender, GeometryPointSelectionRequestedEventArgs e)
        {
            // Integer division maps a picked control index to the curve point that starts its
            // segment: indices 6, 7 and 8 all give point 3. Picking the group's final point gives
            // the curve count plus one, which is clamped so the last curve stays selected.
            int selectedPointNumber = e.Index / ControlPointsPerCurve + 1;
            SelectedPointNumber = selectedPointNumber > MaximumSelectablePointNumber
                ? MaximumSelectablePointNumber
                : selectedPointNumber;
        }

        public override void Focus(object state)
        {
            var geometryPoint = state as GeometryPoint;
            // Picking the group's final point focuses the End field; any other point, or no point,
            // focuses the curve point.
            state = geometryPoint != null && geometryPoint.PointIndex ==
                Entity.ControlPoints.Count() - 1
                    ? BezierGroupGeometryPointProperty.End
                    : BezierGroupGeometryPointProperty.CurvePoint;
            base.Focus(state);
        }

        /// <summary>
        /// Yields the visual's geometry points at the selected curve's start and end indices,
        /// skipping any not found, and yields nothing when the entity has no visual.
        /// </summary>
        protected override IEnumerable<GeometryPoint> GetGeometryPointsForSelectionPreview()
        {
            if (!((IEditor) Editor).EntityVisuals.TryGetValue(Entity, out EntityVisual visual))
            {
                yield break;
            }

            GeometryPoint point1 = visual.GeometryPoints.FirstOrDefault(
                p => p.PointIndex == (SelectedPointNumber - 1) *
                     ControlPointsPerCurve);

            if (point1 != null)
            {
                yield return point1;
            }

            GeometryPoint point2 = visual.GeometryPoints.FirstOrDefault(
                p => p.PointIndex == (NextPointNumber - 1) *
                     ControlPointsPerCurve);

            if (point2 != null)
            {
                yield return point2;
            }
        }

        /// <summary>
        /// index is a 0-based point number. Returns null, meaning no change, when the requested
        /// point or the point after nudging lies within LengthUnitsTolerance of the current
        /// position.
        /// </summary>
        private Entity MakeEntityWithPoint(int index, Point point)
        {
            List<Point> controlPoints = Entity.ControlPoints.ToList();
            int geometryPointIndex = index * ControlPointsPerCurve;

            if (point.IsWithinCircle(controlPoints[geometryPointIndex],
                LengthUnitsTolerance))
            {
                return null;
            }

            Point p = point;

            // The first point is kept at least MinimumHandleDistance from control index 3; a point
            // that comes closer is placed on the circle of that radius around index 3, in the
            // direction of the current first point.
            if (geometryPointIndex == 0)
            {
                Point secondHandle = controlPoints[ControlPointsPerCurve];

                if (secondHandle.IsWithinCircle(point, MinimumHandleDistance))
                {
                    p = secondHandle + (controlPoints.First() - secondHandle).Unit() *
                        MinimumHandleDistance;
                }
            }
            else if (geometryPointIndex == controlPoints.Count - 1)
            {
                // For the last point the neighbour is BezierGroupGeometryPointPriority.End, which
                // is 4, places from the end of the list, which is three indices before the last
                // point.
                Point secondHandle =
                    controlPoints[controlPoints.Count - BezierGroupGeometryPointPriority.End];

                if (secondHandle.IsWithinCircle(point, MinimumHandleDistance))
                {
                    p = secondHandle + (controlPoints.Last() - secondHandle).Unit() *
                        MinimumHandleDistance;
                }
            }
            else
            {
                // Interior points are checked against the point three indices back and, only if
                // that one is far enough, the point three ahead. The push runs from the neighbour
                // toward the request, or toward the current position when they coincide: neighbour
                // (0,0) and request (0.01,0) give (0.0195,0).
                Point previousSecondHandle =
                    controlPoints[geometryPointIndex - ControlPointsPerCurve];

                if (previousSecondHandle.IsWithinCircle(p, MinimumHandleDistance))
                {
                    p = previousSecondHandle + ((p - previousSecondHandle).Abs() > 0
                        ? p - previousSecondHandle
                        : controlPoints[geometryPointIndex] - previousSecondHandle).Unit() *
                        MinimumHandleDistance;
                }
                else
                {
                    Point nextFirstHandle =
                        controlPoints[geometryPointIndex + ControlPointsPerCurve];

                    if (nextFirstHandle.IsWithinCircle(p, MinimumHandleDistance))
                    {
                        p = nextFirstHandle + ((p - nextFirstHandle).Abs() > 0
                            ? p - nextFirstHandle
                            : controlPoints[geometryPointIndex] - nextFirstHandle).Unit() *
                            MinimumHandleDistance;
                    }
                }
            }

            if (p.IsWithinCircle(controlPoints[geometryPointIndex], LengthUnitsTolerance))
            {
                return null;
            }

            // Both neighbouring handles move by the same delta as the point, keeping their offsets
            // from it: moving index 3 from (1,1) to (2,1) shifts indices 2 and 4 by (1,0). The
            // bounds checks skip the missing handle at either end of the group.
            Point delta = p - controlPoints[geometryPointIndex];

            if (geometryPointIndex - 1 >= 0)
            {
                controlPoints[geometryPointIndex - 1] += delta;
            }

            controlPoints[geometryPointIndex] = p;

            if (geometryPointIndex < controlPoints.Count - 1)
            {
                controlPoints[geometryPointIndex + 1] += delta;
            }

            return Entity.With(geometry: new BezierGroup2d(controlPoints));
        }

        /// <summary>
        /// Shape shared by MakeEntityWithPoint and MakeEntityWithDelta: a 0-based point index and a
        /// value, returning the new entity or null for no change.
        /// </summary>
        private delegate Entity MakeEntityMethod(int index, Point point);

        /// <summary>
        /// Converts the 1-based pointNumber to the 0-based index the builder expects. On success
        /// the editor replaces the entity and records a report of the before and after entities; a
        /// null result returns false without touching the editor.
        /// </summary>
        private bool SetPointAtNumber(double x, double y, int pointNumber,
            MakeEntityMethod method)
        {
            var p = new Point(x, y);

            if (!(method.Invoke(pointNumber - 1, p) is BezierGroupEntity updated))
            {
                return false;
            }

            var report = new BezierGroupGeometryReport(Entity, updated);
            Editor.ReplaceEntity(Entity, updated, report);
            return true;
        }

        public double StartX
        {
            get { return _startX; }
            set
            {
                // Only X comes from the edit; Y is taken from the current start point so the other
                // coordinate is kept.
                if (SetPointAtNumber(value, StartPoint.Y, SelectedPointNumber,
                    MakeEntityWithPoint))
                {
                    Set(() => StartX, ref _startX, value);
                }
                else
                {
                    // When nothing changed, re-raising the notice makes the bound field show the
                    // unchanged cached value again.
                    RaisePropertyChanged(() => StartX);
                }
            }
        }

        public double StartY
        {
            get { return _startY; }
            set
            {
                if (SetPointAtNumber(StartPoint.X, value, SelectedPointNumber,
                    MakeEntityWithPoint))
                {
                    Set(() => StartY, ref _startY, value);
                }
                else
                {
                    RaisePropertyChanged(() => StartY);
                }
            }
        }

        public double EndX
        {
            get { return _endX; }
            set
            {
                // NextPointNumber routes the edit to the end of the selected curve.
                if (SetPointAtNumber(value, EndPoint.Y, NextPointNumber, MakeEntityWithPoint))
                {
                    Set(() => EndX, ref _endX, value);
                }
                else
                {
                    RaisePropertyChanged(() => EndX);
                }
            }
        }

        public double EndY
        {
            get { return _endY; }
            set
            {
                if (SetPointAtNumber(EndPoint.X, value, NextPointNumber, MakeEntityWithPoint))
                {
                    Set(() => EndY, ref _endY, value);
                }
                else
                {
                    RaisePropertyChanged(() => EndY);
                }
            }
        }

        /// <summary>
        /// Returns the start of each curve followed by the group's end, so it has one more entry
        /// than there are curves.
        /// </summary>
        private IEnumerable<Point> GetCurvePoints() =>
            ((CurveGroup2d) Entity.Geometry).Curves
            .Select(c => c.Start)
            .Concat(new[]
            {
                Entity.End
            });

        /// <summary>
        /// point is the wanted chord vector from the selected curve's start to its end, not an
        /// absolute position. The start stays put, the end becomes start plus point, and its
        /// handles shift by the new chord minus the old: chord (2,0) changed to (2,1) moves the end
        /// and both handles by (0,1).
        /// </summary>
        private Entity MakeEntityWithDelta(int index, Point point)
        {
            // A vector within tolerance of the current chord only re-raises both delta notices and
            // returns null.
            if (point.IsWithinCircle(NativeDelta, LengthUnitsTolerance))
            {
                RaisePropertyChanged(() => DeltaX);
                RaisePropertyChanged(() => DeltaY);
                return null;
            }

            // The cached deltas are stored before the entity is rebuilt, so both fields already
            // hold the new vector when the setter's own Set runs.
            Set(() => DeltaX, ref _deltaX, point.X);
            Set(() => DeltaY, ref _deltaY, point.Y);
            List<Point> curvePoints = GetCurvePoints().ToList();
            List<Point> controlPoints = Entity.ControlPoints.ToList();
            // The end of the curve at this index sits at control index 3(index+1).
            int geometryPointIndex = (index + 1) * ControlPointsPerCurve;
            Point oldVector = curvePoints[index + 1] - curvePoints[index];
            Point deltaVector = point - oldVector; // Delta between last and current deltas

            if (geometryPointIndex - 1 >= 0)
            {
                controlPoints[geometryPointIndex - 1] += deltaVector;
            }

            controlPoints[geometryPointIndex] = curvePoints[index] + point;

            // The bounds check skips the handle beyond the group's final point.
            if (geometryPointIndex < controlPoints.Count - 1)
            {
                controlPoints[geometryPointIndex + 1] += deltaVector;
            }

            return Entity.With(geometry: new BezierGroup2d(controlPoints));
        }

        /// <summary>
        /// Chord of the selected curve, from its start point to its end point.
        /// </summary>
        private Point NativeDelta => EndPoint - StartPoint;

        public double DeltaX
        {
            get { return _deltaX; }
            set
            {
                if (SetPointAtNumber(value, NativeDelta.Y, SelectedPointNumber,
                    MakeEntityWithDelta))
                {
                    Set(() => DeltaX, ref _deltaX, value);
                }
                else
                {
                    RaisePropertyChanged(() => DeltaX);
                }
            }
        }

        public double DeltaY
        {
            get { return _deltaY; }
            set
            {
                if (SetPointAtNumber(NativeDelta.X, value, SelectedPointNumber,
                    MakeEntityWithDelta))
                {
                    Set(() => DeltaY, ref _deltaY, value);
                }
                else
                {
                    RaisePropertyChanged(() => DeltaY);
                }
            }
        }

        /// <summary>
        /// Slides the selected curve's end along its chord to the new length, carrying both
        /// neighbouring handles by the same offset: start (0,0), end (3,4) and length 10 give scale
        /// 2, new end (6,8) and handles shifted by (3,4). An equal length only re-raises the
        /// notice.
        /// </summary>
        private void ChangeLength(double length)
        {
            if (IsEqual(_length, length))
            {
                RaisePropertyChanged(() => Length);
                return;
            }

            Set(() => Length, ref _length, length);

            List<Point> curvePoints = GetCurvePoints().ToList();
            Point startPoint = curvePoints[SelectedPointNumber - 1];
            Point endPoint = curvePoints[SelectedPointNumber];
            Point vector = endPoint - startPoint;
            // The end point slides along the current chord. A zero-length chord has no direction,
            // so it is extended along the x axis.
            if (vector.Abs() == 0)
                vector = new Point(1, 0);
            double scale = length / vector.Abs();
            Point newEndPoint = startPoint + vector * scale;
            Point deltaPoint = newEndPoint - endPoint;
            List<Point> controlPoints = Entity.ControlPoints.ToList();
            // SelectedPointNumber times three is the control index of the selected curve's end.
            int geometryPointIndex = SelectedPointNumber * ControlPointsPerCurve;

            if (geometryPointIndex - 1 >= 0)
            {
                controlPoints[geometryPointIndex - 1] += deltaPoint;
            }

            controlPoints[geometryPointIndex] = newEndPoint;

            if (geometryPointIndex < controlPoints.Count - 1)
            {
                controlPoints[geometryPointIndex + 1] += deltaPoint;
            }

            // Unlike the setters routed through SetPointAtNumber, this replaces the entity
            // whenever the length differs from the cached one.
            var entity = Entity.With(geometry: new BezierGroup2d(controlPoints));
            var report = new BezierGroupGeometryReport(Entity, entity);
            Editor.ReplaceEntity(Entity, entity, report);
        }

        public double Length
        {
            get { return _length; }
            set { ChangeLength(value); }
        }

        /// <summary>
        /// Rotates the selected curve's end about its start by the requested angle minus the
        /// chord's current angle, normalised by ConstrainAngle, and shifts both neighbouring
        /// handles by the end point's move. An angle that IsEqualAngle finds unchanged only
        /// re-raises the notice.
        /// </summary>
        private void ChangeAngle(double angle)
        {
            if (IsEqualAngle(_angle, angle))
            {
                RaisePropertyChanged(() => Angle);
                return;
            }

            Set(() => Angle, ref _angle, angle);

            List<Point> controlPoints = Entity.ControlPoints.ToList();
            int geometryPointIndex = SelectedPointNumber * ControlPointsPerCurve;
            List<Point> curvePoints = GetCurvePoints().ToList();
            Point startPoint = curvePoints[SelectedPointNumber - 1];
            Point endPoint = curvePoints[SelectedPointNumber];
            Point vector = endPoint - startPoint;
            double deltaAngle = (angle - vector.Angle).ConstrainAngle();
            Point rotatedPoint = endPoint.RotateAbout(startPoint, deltaAngle);
            Point deltaPoint = rotatedPoint - controlPoints[geometryPointIndex];

            if (geometryPointIndex - 1 >= 0)
            {
                controlPoints[geometryPointIndex - 1] += deltaPoint;
            }

            controlPoints[geometryPointIndex] = rotatedPoint;

            if (geometryPointIndex < controlPoints.Count - 1)
            {
                controlPoints[geometryPointIndex + 1] += deltaPoint;
            }

            var entity = Entity.With(geometry: new BezierGroup2d(controlPoints));
            var report = new BezierGroupGeometryReport(Entity, entity);
            Editor.ReplaceEntity(Entity, entity, report);
        }

        public double Angle
        {
            get { return _angle; }
            set { ChangeAngle(value); }
        }

        /// <summary>
        /// These handle values are computed from the selected curve on every read and have no
        /// cached field, so SetPropertiesFromEntity raises their notices explicitly.
        /// </summary>
        public double V0X => SelectedCurve.V0.X;

        public double V0Y => SelectedCurve.V0.Y;

        public double V1X => SelectedCurve.V1.X;

        public double V1Y => SelectedCurve.V1.Y;

        /// <summary>
        /// Distance from the selected curve's start to its start handle; StartAngle gives the
        /// direction of the same vector.
        /// </summary>
        public double StartLength => (SelectedCurve.StartHandle - SelectedCurve.Start).Abs();

        public double StartAngle =>
            (SelectedCurve.StartHandle - SelectedCurve.Start).Angle.ConstrainAngle();

        /// <summary>
        /// Distance from the selected curve's end to its end handle; EndAngle gives the direction
        /// of the same vector.
        /// </summary>
        public double EndLength => (SelectedCurve.EndHandle - SelectedCurve.End).Abs();

        public double EndAngle =>
            (SelectedCurve.EndHandle - SelectedCurve.End).Angle.ConstrainAngle();

        /// <summary>
        /// Arc length of the whole group, not only the selected curve; Refresh raises its notice
        /// after each entity swap.
        /// </summary>
        public double TotalLength => ((ContinuousGeometry) Entity.Geometry).GetArcLength();

        #endregion
    }
}
