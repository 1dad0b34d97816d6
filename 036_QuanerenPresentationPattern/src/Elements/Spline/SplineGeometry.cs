/*
 * Edits one segment of a spline at a time. The control points numbered PrimaryPointNumber and
 * SecondaryPointNumber are 1-based and always consecutive, and they are exposed as start and end
 * coordinates, delta, length and angle, next to the closed flag and the total arc length. Each
 * setter builds a new SplineEntity and hands it to Editor.ReplaceEntity with an undo report.
 * Displayed values sit in backing fields that SetPropertiesFromEntity reloads when the segment
 * changes or when Refresh supplies a replacement entity. Editor point-selection requests move the
 * segment, and the selection preview highlights its two points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Features;
using GalaSoft.MvvmLight;

namespace Quaneren.Presentation.Pattern.Elements.Spline
{
    [Obfuscation(Exclude = true)]
    public class SplineGeometry : ElementGeometry
    {
        private double _startX;
        private double _startY;
        private double _endX;
        private double _endY;
        private double _deltaX;
        private double _deltaY;
        private double _length;
        private double _angle;
        private bool _isGeometryClosed;
        private int _primaryPointNumber = 1;

        public SplineGeometry(IEditor editor, Quaneren.Core.Entities.Entity entity) : base(editor)
        {
            // Entity must be assigned before the reads below, which go through it; a null or
            // non-spline entity throws ArgumentNullException.
            Entity = entity as SplineEntity ?? throw new ArgumentNullException(nameof(entity));
            _startX = Entity.Geometry.GetControlPoint(0).X;
            _startY = Entity.Geometry.GetControlPoint(0).Y;
            _endX = Entity.Geometry.GetControlPoint(1).X;
            _endY = Entity.Geometry.GetControlPoint(1).Y;
            _deltaX = NativeDelta.X;
            _deltaY = NativeDelta.Y;
            _length = NativeDelta.Abs();
            _angle = NativeDelta.Angle;
            _isGeometryClosed = Entity.IsClosed;

            if (IsShowingGeometryPointSelectionPreview)
            {
                CreateGeometryPointSelectionPreview();
            }
        }

        public SplineEntity Entity { get; private set; }

        /// <summary>
        /// Converts the 1-based point numbers to 0-based indices. MvvmLight's Set raises
        /// PropertyChanged only for values that differ, and the preview is refreshed last so its
        /// highlighted points follow the segment.
        /// </summary>
        private void SetPropertiesFromEntity()
        {
            Set(() => StartX, ref _startX, Entity.Geometry.GetControlPoint(PrimaryPointNumber - 1).X);
            Set(() => StartY, ref _startY, Entity.Geometry.GetControlPoint(PrimaryPointNumber - 1).Y);
            Set(() => EndX, ref _endX, Entity.Geometry.GetControlPoint(SecondaryPointNumber - 1).X);
            Set(() => EndY, ref _endY, Entity.Geometry.GetControlPoint(SecondaryPointNumber - 1).Y);
            Set(() => DeltaX, ref _deltaX, NativeDelta.X);
            Set(() => DeltaY, ref _deltaY, NativeDelta.Y);
            Set(() => Length, ref _length, NativeDelta.Abs());
            Set(() => Angle, ref _angle, NativeDelta.Angle);
            Set(() => IsGeometryClosed, ref _isGeometryClosed, Entity.IsClosed);

            RefreshGeometryPointSelectionPreview();
        }

        public override void Refresh(Quaneren.Core.Entities.Entity entity)
        {
            // Entity is replaced first so the clamp and reload below read the new geometry;
            // TotalLength and MaximumPrimaryPointNumber are computed from it, so they get explicit
            // notifications.
            Entity = (SplineEntity) entity;
            RaisePropertyChanged(() => TotalLength);
            RaisePropertyChanged(() => MaximumPrimaryPointNumber);

            // Keeps the segment inside a spline that lost points: with 4 control points and
            // PrimaryPointNumber 4, it drops to 3, giving indices 2 and 3.
            if (PrimaryPointNumber > Entity.Geometry.GetControlPointCount() - 1)
            {
                PrimaryPointNumber = Entity.Geometry.GetControlPointCount() - 1;
                RaisePropertyChanged(() => SecondaryPointNumber);
            }

            SetPropertiesFromEntity();
        }

        public int PrimaryPointNumber
        {
            get { return _primaryPointNumber; }
            set
            {
                if (_primaryPointNumber == value)
                {
                    return;
                }

                Set(() => PrimaryPointNumber, ref _primaryPointNumber, value);
                // SecondaryPointNumber is derived, so its change notice has to be raised by hand.
                RaisePropertyChanged(() => SecondaryPointNumber);
                SetPropertiesFromEntity();
            }
        }

        public int SecondaryPointNumber => PrimaryPointNumber + 1;

        /// <summary>
        /// A closed spline offers one segment fewer: with 5 control points the maximum is 4 when
        /// open and 3 when closed.
        /// </summary>
        public int MaximumPrimaryPointNumber =>
            Entity.IsClosed ? Entity.Geometry.GetControlPointCount() - 2 : Entity.Geometry.GetControlPointCount() - 1;

        protected override void Editor_GeometryPointSelectionRequested(object sender,
            GeometryPointSelectionRequestedEventArgs e)
        {
            // e.Index is a 0-based point index; picking the last point of a 5-point open spline
            // gives 5, which is clamped to 4, so the last segment is shown.
            var selected = e.Index + 1;
            PrimaryPointNumber = selected > MaximumPrimaryPointNumber
                ? MaximumPrimaryPointNumber
                : selected;
        }

        public override void Focus(object state)
        {
            // End is focused only when the state is the geometry point of the last control point;
            // null, other types and every other point focus Start.
            var point = state as GeometryPoint;
            var propState = (point != null && point.PointIndex == Entity.ControlPoints.Count() - 1)
                ? SplineGeometryPointProperty.End
                : SplineGeometryPointProperty.Start;
            base.Focus(propState);
        }

        protected override IEnumerable<GeometryPoint> GetGeometryPointsForSelectionPreview()
        {
            // Yields nothing when the editor has no visual for this entity, and skips either point
            // if the visual lacks it.
            if (!((IEditor) Editor).EntityVisuals.TryGetValue(Entity, out var visual)) yield break;

            var point1 = visual.GeometryPoints.FirstOrDefault(p => p.PointIndex == PrimaryPointNumber - 1);
            if (point1 != null)
            {
                yield return point1;
            }

            var point2 = visual.GeometryPoints.FirstOrDefault(p => p.PointIndex == SecondaryPointNumber - 1);
            if (point2 != null)
            {
                yield return point2;
            }
        }

        /// <summary>
        /// Returns null, which SetPointAtNumber treats as a rejection, when the new position lies
        /// within LengthUnitsTolerance of the current one.
        /// </summary>
        private Quaneren.Core.Entities.Entity MakeEntityWithPoint(int index, Point2d point)
        {
            var points = Entity.Geometry.ControlPoints.ToList();
            var previousPoint = points[index];
            if (previousPoint.IsWithinCircle(point, LengthUnitsTolerance))
            {
                return null;
            }

            points[index] = point;
            // In a closed spline the first and last control points move together so the loop stays
            // joined.
            if (Entity.IsClosed)
            {
                if (index == 0)
                {
                    points[points.Count - 1] = point;
                }
                else if (index == points.Count - 1)
                {
                    points[0] = point;
                }
            }

            points = points.RemoveOverlappingPoints(0.01, 3);

            return Entity.With(geometry: new Spline2d(points, Entity.IsClosed));
        }

        /// <summary>
        /// Lets SetPointAtNumber apply either an absolute position (MakeEntityWithPoint) or an
        /// offset (MakeEntityWithDelta) through the same path.
        /// </summary>
        private delegate Quaneren.Core.Entities.Entity MakeEntityMethod(int index, Point2d point);

        /// <summary>
        /// Turns the 1-based number into an index and asks the builder for a new entity; a null or
        /// non-spline result returns false without touching the editor, otherwise the entity is
        /// swapped in with an undo report.
        /// </summary>
        private bool SetPointAtNumber(double x, double y, int pointNumber, MakeEntityMethod method)
        {
            var point = new Point2d(x, y);
            if (!(method(pointNumber - 1, point) is SplineEntity entity))
            {
                return false;
            }

            var report = new SplineGeometryReport(Entity, entity);
            Editor.ReplaceEntity(Entity, entity, report, true);
            return true;
        }

        /// <summary>
        /// On success the cache takes the typed value; on rejection the notification alone makes
        /// bindings read back the unchanged field, reverting the control. StartY, EndX, EndY,
        /// DeltaX and DeltaY follow the same pattern.
        /// </summary>
        public double StartX
        {
            get { return _startX; }
            set
            {
                if (SetPointAtNumber(value, _startY, PrimaryPointNumber, MakeEntityWithPoint))
                {
                    Set(() => StartX, ref _startX, value);
                }
                else
                {
                    RaisePropertyChanged(() => StartX);
                }
            }
        }

        public double StartY
        {
            get { return _startY; }
            set
            {
                if (SetPointAtNumber(_startX, value, PrimaryPointNumber, MakeEntityWithPoint))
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
                if (SetPointAtNumber(value, _endY, SecondaryPointNumber, MakeEntityWithPoint))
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
                if (SetPointAtNumber(_endX, value, SecondaryPointNumber, MakeEntityWithPoint))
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
        /// index is the segment's first point, and the point after it is placed at points[index] +
        /// delta. A delta shorter than LengthUnitsTolerance becomes a tolerance-length step along
        /// the current direction: a current offset of (3, 4) has unit (0.6, 0.8), so delta becomes
        /// (0.6, 0.8) times the tolerance. The result is null when the moved point would stay
        /// within tolerance of where it is.
        /// </summary>
        private Quaneren.Core.Entities.Entity MakeEntityWithDelta(int index, Point2d delta)
        {
            var points = Entity.ControlPoints.ToList();
            if (delta.Abs() < LengthUnitsTolerance)
            {
                delta = (points[index + 1] - points[index]).Unit() * LengthUnitsTolerance;
            }

            if (points[index + 1].IsWithinCircle(points[index] + delta, LengthUnitsTolerance))
            {
                return null;
            }

            points[index + 1] = points[index] + delta;

            return Entity.With(geometry: new Spline2d(points, Entity.IsClosed));
        }

        private Point2d NativeDelta =>
            Entity.Geometry.GetControlPoint(SecondaryPointNumber - 1) -
            Entity.Geometry.GetControlPoint(PrimaryPointNumber - 1);

        public double DeltaX
        {
            get { return _deltaX; }
            set
            {
                // The typed delta travels as the point argument with PrimaryPointNumber, so
                // MakeEntityWithDelta reads it as an offset from the first point.
                if (SetPointAtNumber(value, _deltaY, PrimaryPointNumber, MakeEntityWithDelta))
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
                if (SetPointAtNumber(_deltaX, value, PrimaryPointNumber, MakeEntityWithDelta))
                {
                    Set(() => DeltaY, ref _deltaY, value);
                }
                else
                {
                    RaisePropertyChanged(() => DeltaY);
                }
            }
        }

        private void ChangeLength(double length)
        {
            // An equal length returns without an edit. Lengths below 0.0195, the same native value
            // shown in the explorer error message, are raised to it, so a typed 0.01 is stored and
            // applied as 0.0195.
            if (IsEqual(_length, length))
            {
                return;
            }

            Set(() => Length, ref _length, Math.Max(length, 0.0195));
            var points = Entity.Geometry.ControlPoints.ToList();
            var origin = points[PrimaryPointNumber - 1];
            var delta = points[PrimaryPointNumber] - origin;
            // Scales the offset so its magnitude equals _length; for example an offset of length 2
            // with a target of 3 gives ratio 1.5. A zero offset is extended along the x axis.
            if (delta.Abs() == 0)
                delta = new Point2d(1, 0);
            var ratio = _length / delta.Abs();
            points[PrimaryPointNumber] = points[PrimaryPointNumber - 1] + delta * ratio;

            var newEntity = Entity.With(geometry: new Spline2d(points, Entity.IsClosed));
            var report = new SplineGeometryReport(Entity, newEntity);
            Editor.ReplaceEntity(Entity, newEntity, report, true);
        }

        public double Length
        {
            get { return _length; }
            set { ChangeLength(value); }
        }

        private void ChangeAngle(double angle)
        {
            // An equal angle still raises the notification so a bound control falls back to the
            // stored value.
            if (IsEqualAngle(_angle, angle))
            {
                RaisePropertyChanged(() => Angle);
                return;
            }

            Set(() => Angle, ref _angle, angle);

            var points = Entity.Geometry.ControlPoints.ToList();
            var origin = points[PrimaryPointNumber - 1];
            var point = points[PrimaryPointNumber];
            var delta = point - origin;
            // Rotating by the difference keeps the segment length: for a current direction of 30
            // and a requested 45, the second point turns by 15 about the first, in Point2d.Angle's
            // units.
            var deltaAngle = angle - delta.Angle;
            points[PrimaryPointNumber] = point.RotateAbout(origin, deltaAngle);
            var newEntity = Entity.With(geometry: new Spline2d(points, Entity.IsClosed));
            var report = new SplineGeometryReport(Entity, newEntity);
            Editor.ReplaceEntity(Entity, newEntity, report, true);
        }

        public double Angle
        {
            get { return _angle; }
            set { ChangeAngle(value); }
        }

        public bool IsGeometryClosed
        {
            get { return _isGeometryClosed; }
            set { ChangeIsCloseState(value); }
        }

        public double TotalLength => Entity.Geometry.GetArcLength();

        /// <summary>
        /// Closing appends a copy of the first point unless the last already lies within 0.005 of
        /// it; opening keeps the point list as it is. The undo report type follows the direction of
        /// the change.
        /// </summary>
        private void ChangeIsCloseState(bool isClosed)
        {
            if (_isGeometryClosed == isClosed)
            {
                return;
            }

            Set(() => IsGeometryClosed, ref _isGeometryClosed, isClosed);

            var points = Entity.Geometry.ControlPoints.ToList();

            if (isClosed)
            {
                if (points[0].DistanceTo(points.Last()) > 0.005)
                {
                    points.Add(points[0]);
                }
            }

            var geometry = new Spline2d(points, isClosed);
            var newEntity = Entity.With(geometry: geometry);
            var report = isClosed
                ? (OperationReport) new CloseGeometryReport(new[] {Entity}, new[] {newEntity})
                : new OpenGeometryReport(new[] {Entity}, new[] {newEntity});
            Editor.ReplaceEntity(Entity, newEntity, report, true);
        }
    }
}
