/*
 * Holds editable copies of one point entity's label, center, radius and rotation for a
 * single-selection property panel. The constructor and Refresh copy these values from the entity.
 * Each property setter goes through a Change method. If the new value matches the stored one, it
 * only raises PropertyChanged. Otherwise it updates the field, builds a replacement with
 * Entity.With, and passes the old and new entity with a PointGeometryReport to
 * Editor.ReplaceEntity. Every replacement is built from Entity, so it starts from whichever entity
 * was last given to the constructor or to Refresh.
 */
using System;
using System.Reflection;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.UndoRedo;

namespace Quaneren.Presentation.Pattern.Elements.Point
{
    [Obfuscation(Exclude = true)]
    public class PointGeometry : ElementGeometry
    {
        string _label;
        double _centerX;
        double _centerY;
        double _radius;
        double _rotation;

        public PointGeometry(IEditor editor, Entity entity)
            : base(editor)
        {
            // A null entity and a non-point entity both end in ArgumentNullException.
            Entity = entity as PointEntity ?? throw new ArgumentNullException(nameof(entity));
            
            _label = Entity.Label;
            _centerX = Entity.Center.X;
            _centerY = Entity.Center.Y;
            _radius = Entity.Radius;
            _rotation = Entity.Rotation;
        }

        public PointEntity Entity { get; private set; }

        public override void Refresh(Entity entity)
        {
            // Unlike the constructor, this cast throws InvalidCastException for a non-point
            // entity. Each field is then re-synced from the new entity.
            Entity = (PointEntity) entity;

            Set(() => Label, ref _label, Entity.Label);
            Set(() => CenterX, ref _centerX, Entity.Center.X);
            Set(() => CenterY, ref _centerY, Entity.Center.Y);
            Set(() => Radius, ref _radius, Entity.Radius);
            Set(() => Rotation, ref _rotation, Entity.Rotation);
        }

        public override void Focus(object state)
        {
            // A GeometryPoint state is forwarded unchanged. Any other state, null included,
            // focuses the Label property.
            switch (state)
            {
                case GeometryPoint point:
                    base.Focus(point);
                    break;

                default:
                    base.Focus(PointGeometryFocusProperty.Label);
                    break;
            }

        }
        #region Label

        void ChangeLabel(string label)
        {
            // The comparison is ordinal, so a change of case alone counts as an edit. When the
            // text is equal, PropertyChanged is still raised so that bindings re-read the stored
            // label.
            if (string.CompareOrdinal(_label, label) == 0)
            {
                RaisePropertyChanged(() => Label);
                return;
            }

            Set(() => Label, ref _label, label);

            var newEntity = Entity.With(label: _label);
            var report = new PointGeometryReport(Entity, newEntity);
            Editor.ReplaceEntity(Entity, newEntity, report, true);
        }

        public string Label
        {
            get => _label;
            set => ChangeLabel(value);
        }

        #endregion

        #region Transformation

        void ChangeCenter(double x, double y)
        {
            var center = new Point2d(x, y);
            // A center that lies within LengthUnitsTolerance of the current one counts as
            // unchanged. Both coordinates are re-notified and no entity is replaced.
            if (center.IsWithinCircle(Entity.Center, LengthUnitsTolerance))
            {
                RaisePropertyChanged(() => CenterX);
                RaisePropertyChanged(() => CenterY);
                return;
            }

            Set(() => CenterX, ref _centerX, x);
            Set(() => CenterY, ref _centerY, y);

            var newEntity = Entity.With(center: center);
            var report = new PointGeometryReport(Entity, newEntity);
            Editor.ReplaceEntity(Entity, newEntity, report, true);
        }

        public double CenterX
        {
            get => _centerX;
            // Each setter pairs the new coordinate with the stored other one, so editing X keeps
            // _centerY.
            set => ChangeCenter(value, _centerY);
        }

        public double CenterY
        {
            get => _centerY;
            set => ChangeCenter(_centerX, value);
        }

        void ChangeRadius(double radius)
        {
            // The comparison uses the raw input, but the stored value is clamped. For example,
            // entering 0.01 gives Math.Max(0.01, 0.0195) = 0.0195.
            if (IsEqual(_radius, radius))
            {
                RaisePropertyChanged(() => Radius);
                return;
            }

            Set(() => Radius, ref _radius, Math.Max(radius, 0.0195));

            // The entity is built from _radius, meaning the clamped value, not the raw input.
            var newEntity = Entity.With(radius: new NonnegativeDouble(_radius, 1e-05));
            var report = new PointGeometryReport(Entity, newEntity);
            Editor.ReplaceEntity(Entity, newEntity, report, true);
        }

        public double Radius
        {
            get => _radius;
            set => ChangeRadius(value);
        }

        private void ChangeRotation(double rotation)
        {
            // The input is normalized with ConstrainAngle(true) before it is compared and stored.
            // Two inputs that normalize to the same angle therefore count as equal under
            // IsEqualAngle.
            if (IsEqualAngle(_rotation, rotation.ConstrainAngle(true)))
            {
                RaisePropertyChanged(() => Rotation);
                return;
            }

            Set(() => Rotation, ref _rotation, rotation.ConstrainAngle(true));

            var newEntity = Entity.With(rotation: _rotation);
            var report = new PointGeometryReport(Entity, newEntity);
            Editor.ReplaceEntity(Entity, newEntity, report, true);
        }

        public double Rotation
        {
            get => _rotation;
            set => ChangeRotation(value);
        }
        #endregion
    }
}
