/*
 * Backs the single-ellipse properties panel with editable numeric fields. The constructor and
 * Refresh copy center, axes and rotation from the entity into private fields, and Refresh raises
 * change notifications through Set. Each setter routes to a Change method. When the value is
 * effectively unchanged, that method only re-notifies. Otherwise it stores the value, builds a
 * replacement entity with a new Ellipse2d, and hands it with an EllipseGeometryReport to
 * Editor.ReplaceEntity.
 */
using System;
using System.Reflection;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.UndoRedo;

namespace Quaneren.Presentation.Pattern.Elements.Ellipse
{
    [Obfuscation(Exclude = true)]
    public class EllipseGeometry : ElementGeometry
    {
        private double _centerX;
        private double _centerY;
        private double _axisA;
        private double _axisB;
        private double _rotation;

        public EllipseGeometry(IEditor editor, Entity entity)
            : base(editor)
        {
            // A null entity and a non-ellipse entity both yield ArgumentNullException, because the
            // as-cast turns a wrong type into null.
            Entity = entity as EllipseEntity ?? throw new ArgumentNullException(nameof(entity));

            _centerX = Entity.Center.X;
            _centerY = Entity.Center.Y;
            _axisA = Entity.A;
            _axisB = Entity.B;
            _rotation = Entity.Rotation;
        }

        public EllipseEntity Entity { get; private set; }

        public override void Refresh(Entity entity)
        {
            // Entity is swapped before the Set calls, so later Change methods build on the
            // refreshed entity.
            Entity = (EllipseEntity)entity;

            Set(() => CenterX, ref _centerX, Entity.Center.X);
            Set(() => CenterY, ref _centerY, Entity.Center.Y);
            Set(() => AxisA, ref _axisA, Entity.A);
            Set(() => AxisB, ref _axisB, Entity.B);
            Set(() => Rotation, ref _rotation, Entity.Rotation);
        }

        private void ChangeCenter(double x, double y)
        {
            var center = new Point2d(x, y);

            // Don't move, geometry unchanged
            if (center.IsWithinCircle(Entity.Center, LengthUnitsTolerance))
            {
                // Raising change for both coordinates without altering the fields lets bound views
                // re-read the stored values. This discards an edit that fell within
                // LengthUnitsTolerance of the current center.
                RaisePropertyChanged(() => CenterX);
                RaisePropertyChanged(() => CenterY);
                return;
            }

            Set(() => CenterX, ref _centerX, x);
            Set(() => CenterY, ref _centerY, y);

            var newEntity =
                Entity.WithGeometry(new Ellipse2d(center, Entity.A, Entity.B, Entity.Rotation, Entity.Direction));

            var report = new EllipseGeometryReport(Entity, newEntity);
            Editor.ReplaceEntity(Entity, newEntity, report, true);
        }

        public double CenterX
        {
            get => _centerX;
            set => ChangeCenter(value, _centerY);
        }

        public double CenterY
        {
            get => _centerY;
            set => ChangeCenter(_centerX, value);
        }

        private void ChangeAxisA(double axisA)
        {
            if (IsEqual(_axisA, axisA))
            {
                RaisePropertyChanged(() => AxisA);
                return;
            }

            // The absolute value is floored at LengthUnitsTolerance, so a negative entry becomes
            // positive. The new entity then reads _axisA, so it gets the clamped value rather than
            // the raw input.
            Set(() => AxisA, ref _axisA, Math.Max(Math.Abs(axisA), LengthUnitsTolerance));

            var newEntity =
                Entity.WithGeometry(new Ellipse2d(Entity.Center, _axisA, Entity.B, Entity.Rotation, Entity.Direction));

            var report = new EllipseGeometryReport(Entity, newEntity);
            Editor.ReplaceEntity(Entity, newEntity, report, true);
        }

        public double AxisA
        {
            get => _axisA;
            set => ChangeAxisA(value);
        }

        private void ChangeAxisB(double axisB)
        {
            if (IsEqual(_axisB, axisB))
            {
                RaisePropertyChanged(() => AxisB);
                return;
            }

            // Same clamp as AxisA. The equality test above compares the raw input, so an entry
            // that differs only in sign still reaches this line.
            Set(() => AxisB, ref _axisB, Math.Max(Math.Abs(axisB), LengthUnitsTolerance));

            var newEntity =
                Entity.WithGeometry(new Ellipse2d(Entity.Center, Entity.A, _axisB, Entity.Rotation, Entity.Direction));

            var report = new EllipseGeometryReport(Entity, newEntity);
            Editor.ReplaceEntity(Entity, newEntity, report, true);
        }

        public double AxisB
        {
            get => _axisB;
            set => ChangeAxisB(value);
        }

        private void ChangeRotation(double rotation)
        {
            if (IsEqualAngle(_rotation, rotation))
            {
                RaisePropertyChanged(() => Rotation);
                return;
            }

            // The field keeps the angle as entered, while the entity receives it through
            // ConstrainAngle; the next Refresh overwrites the field with the entity's value.
            Set(() => Rotation, ref _rotation, rotation);

            var newEntity =
                Entity.WithGeometry(new Ellipse2d(Entity.Center, Entity.A, Entity.B, rotation.ConstrainAngle(), Entity.Direction));

            var report = new EllipseGeometryReport(Entity, newEntity);
            Editor.ReplaceEntity(Entity, newEntity, report, true);
        }

        public double Rotation
        {
            get => _rotation;
            set => ChangeRotation(value);
        }
    }
}
