/*
 * Editable geometry model for one line entity, behind a property panel that shows start and end
 * coordinates, delta, length and angle. Each value is cached in a field, filled in the constructor
 * and re-synced by Refresh through the base Set helper. Every setter goes through a Change method.
 * That method rejects an edit that does nothing or is too short by re-raising the change
 * notification, so the bound view reads the cached value again. Otherwise it updates the cache,
 * builds a new entity and passes the old entity, the new one and a report to Editor.ReplaceEntity.
 */
using System;
using System.Reflection;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Elements.Line
{
    [Obfuscation(Exclude = true)]
    public class LineGeometry : ElementGeometry
    {
        #region fields
        private double            _startX;
        private double            _startY;
        private double            _endX;
        private double            _endY;
        private double            _deltaX;
        private double            _deltaY;
        private double            _length;
        private double            _angle;
        #endregion fields
        #region constructors
        public LineGeometry(IEditor editor, Entity entity) : base (editor)
        {
            // Only a LineEntity is accepted: null or any other entity type throws
            // ArgumentNullException rather than an invalid-cast error.
            Entity     =  entity as LineEntity ?? throw new ArgumentNullException(nameof(entity));
            _startX    =  Entity.A.X;
            _startY    =  Entity.A.Y;
            _endX      =  Entity.B.X;
            _endY      =  Entity.B.Y;
            // The delta is B minus A, so A=(1,2) and B=(4,6) give a delta of (3,4).
            _deltaX    =  Entity.B.X - Entity.A.X;
            _deltaY    =  Entity.B.Y - Entity.A.Y;
            _length    =  Entity.GetArcLength();
            _angle     =  Entity.Geometry.V.Angle;
        }
        #endregion constructors
        #region properties
        public LineEntity        Entity    { get; private set; }
        #endregion properties
        #region methods
        public override void Refresh(Entity entity)
        {
            // This is a plain cast, so a non-line entity throws here. After it, the cached fields
            // follow the new entity.
            Entity = (LineEntity) entity;
            Set(() => StartX,  ref _startX,   Entity.A.X);
            Set(() => StartY,  ref _startY,   Entity.A.Y);
            Set(() => EndX,    ref _endX,     Entity.B.X);
            Set(() => EndY,    ref _endY,     Entity.B.Y);
            Set(() => DeltaX,  ref _deltaX,   Entity.B.X - Entity.A.X);
            Set(() => DeltaY,  ref _deltaY,   Entity.B.Y - Entity.A.Y);
            Set(() => Length,  ref _length,   Entity.GetArcLength());
            Set(() => Angle,   ref _angle,    Entity.Geometry.V.Angle);
        }
        #endregion methods

        #region start point
        /// <summary>
        /// Minimum-length rule, also used by the drag handles in LineGeometryPointBuilder: the line
        /// is too short when Abs of b minus a is under 0.0195.
        /// </summary>
        public static bool IsLengthBelowMinimum(Point2d a, Point2d b)
        {
            return (b - a).Abs() < 0.0195;
        }

        private void ChangeStart(double x, double y)
        {
            var start = new Point2d(x, y);
            // The edit is dropped if the new start is within LengthUnitsTolerance of the current
            // start, so nothing really changed, or if it would make the line too short.
            if (start.IsWithinCircle(Entity.A, LengthUnitsTolerance) || IsLengthBelowMinimum(start, Entity.B))
            {
                RaisePropertyChanged(() => StartX);
                RaisePropertyChanged(() => StartY);
                return;
            }
            // The cache is updated first. Entity still holds the old line until Refresh is called
            // with the new one.
            Set(() => StartX, ref _startX, x);
            Set(() => StartY, ref _startY, y);
            var newEntity   =  Entity.With(null, null, new Line2d(start, Entity.B));
            var report      =  new LineGeometryReport(Entity, newEntity);
            Editor.ReplaceEntity(Entity, newEntity, report);
        }

        public double StartX 
        { 
            get { return _startX;  }
            // The other coordinate is taken from the entity's current start, not from the cached
            // field.
            set { ChangeStart(value, Entity.A.Y); }
        }

        public double StartY
        {
            get { return _startY; }
            set { ChangeStart(Entity.A.X, value); }
        }
        #endregion start point
        #region end point
        private void ChangeEnd(double x, double y)
        {
            var end = new Point2d(x, y);
            if (end.IsWithinCircle(Entity.B, LengthUnitsTolerance) || IsLengthBelowMinimum(Entity.A, end))
            {
                RaisePropertyChanged(() => EndX);
                RaisePropertyChanged(() => EndY);
                return;
            }
            Set(() => EndX, ref _endX, x);
            Set(() => EndY, ref _endY, y);
            var newEntity =  Entity.With(null, null, new Line2d(Entity.A, end));

            var report =  new LineGeometryReport(Entity, newEntity);
            Editor.ReplaceEntity(Entity, newEntity, report);
        }

        public double EndX
        {
            get { return _endX; }
            set { ChangeEnd(value, Entity.B.Y); }
        }

        public double EndY
        {
            get { return _endY; }
            set { ChangeEnd(Entity.B.X, value); }
        }

        private void ChangeDelta(double x, double y)
        {
            // Delta is relative to the start, so the new end is A plus the delta: A=(1,1) with
            // delta (2,0) puts B at (3,1).
            var end = Entity.A + new Point2d(x, y);
            // The no-op test compares the computed end with the current end B, not the entered
            // delta with the cached one.
            if (end.IsWithinCircle(Entity.B, LengthUnitsTolerance) || IsLengthBelowMinimum(Entity.A, end))
            {
                RaisePropertyChanged(() => DeltaX);
                RaisePropertyChanged(() => DeltaY);
                return;
            }
            Set(() => DeltaX, ref _deltaX, x);
            Set(() => DeltaY, ref _deltaY, y);
            var newEntity   =  Entity.WithGeometry(new Line2d(Entity.A, end));
            var report      =  new LineGeometryReport(Entity, newEntity);
            Editor.ReplaceEntity(Entity, newEntity, report);
        }

        public double DeltaX
        {
            get { return _deltaX; }
            // The Y component is recomputed from the entity rather than taken from _deltaY.
            set { ChangeDelta(value, Entity.B.Y - Entity.A.Y); }
        }

        public double DeltaY
        {
            get { return _deltaY; }
            set { ChangeDelta(Entity.B.X - Entity.A.X, value); }
        }

        private void ChangeLength(double length)
        {
            // Compared with the cached length, so entering the value already shown only refreshes
            // the view.
            if (IsEqual(length, _length))
            {
                RaisePropertyChanged(() => Length);
                return;
            }
            // Values under 0.0195, including zero and negatives, are clamped to that minimum.
            Set(() => Length, ref _length, Math.Max(0.0195, length));
            // The line is scaled about its start by factor = new length / current length, applied
            // to V. A line of length 5 set to 10 gets factor 2, keeps A and keeps its direction.
            var factor         =  _length / Entity.Geometry.Length;
            var newEntity      =  Entity.WithGeometry(new Line2d(Entity.A, Entity.A + Entity.Geometry.V * factor));
            var report         =  new LineGeometryReport(Entity, newEntity);
            Editor.ReplaceEntity(Entity, newEntity, report);
        }

        public double Length
        {
            get { return _length; }
            set { ChangeLength(value); }
        }

        private void ChangeAngle(double angle)
        {
            // Compared with the cached angle through IsEqualAngle rather than plain equality.
            if (IsEqualAngle(angle, _angle)) 
            {
                RaisePropertyChanged(() => Angle);
                return;
            }
            Set(() => Angle, ref _angle, angle);
            // B is rotated about A by the difference between the requested angle and V's current
            // angle. A stays fixed and the distance to B is unchanged. For example, 30 to 90 turns
            // B by 60 in whatever unit V.Angle uses.
            var da          = angle - Entity.Geometry.V.Angle;
            var a           = Entity.A;
            var b           = Entity.B.RotateAbout(a, da);
            var newEntity   = Entity.WithGeometry(new Line2d(a, b));    
            var report      = new LineGeometryReport(Entity, newEntity);
            Editor.ReplaceEntity(Entity, newEntity, report);
        }

        public double Angle 
        {
            get { return _angle; }
            set { ChangeAngle(value); }
        }
        #endregion end point
    }
}
