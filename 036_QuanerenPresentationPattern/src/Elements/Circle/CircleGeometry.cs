using System;
using System.Linq.Expressions;
using System.Reflection;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.UndoRedo;

namespace Quaneren.Presentation.Pattern.Elements.Circle
{
    [Obfuscation(Exclude = true)]
    public class CircleGeometry : ElementGeometry
    {
        private double _centerX, _centerY, _sweepAngle, _radius;

        public CircleGeometry(IEditor editor, Entity entity)
            : base(editor)
        {
            // A null entity and an entity that is not a CircleEntity both throw the same
            // ArgumentNullException.
            Entity = entity as CircleEntity ?? throw new ArgumentNullException("entity");

            _centerX = Entity.Center.X;
            _centerY = Entity.Center.Y;

            _sweepAngle = Entity.Geometry.Sweep;

            _radius = Entity.Radius;
        }

        public CircleEntity Entity { get; private set; }

        public override void Refresh(Entity entity)
        {
            // Refresh takes the new entity and pushes its values to the bindings through Set,
            // which notifies only on change.
            Entity = (CircleEntity)entity;

            Set(() => CenterX, ref _centerX, Entity.Center.X);
            Set(() => CenterY, ref _centerY, Entity.Center.Y);

            Set(() => SweepAngle, ref _sweepAngle, Entity.Geometry.Sweep);

            Set(() => Radius, ref _radius, Entity.Radius);
            // Diameter has no backing field, so it is raised by hand whenever the radius may have
            // changed.
            RaisePropertyChanged(() => Diameter);
        }

        public override void Focus(object state)
        {
            switch(state)
            {
                case GeometryPoint geometryPoint:
                    InvokeFocusRequested(geometryPoint.Property);
                    break;

                default:
                    // Any state that is not a GeometryPoint moves the focus to the diameter field.
                    InvokeFocusRequested(CircleGeometryPointProperty.Diameter);
                    break;
            }
        }

        private void ChangeCenter(double x, double y)
        {
            var valueCenter = new Point2d(x, y);

            // A centre within tolerance of the current one is not replaced. The change events are
            // still raised so the bound fields go back to the stored values.
            if(valueCenter.IsWithinCircle(Entity.Center, LengthUnitsTolerance))
            {
                RaisePropertyChanged(() => CenterX);
                RaisePropertyChanged(() => CenterY);

                return;
            }

            Set(() => CenterX, ref _centerX, x);
            Set(() => CenterY, ref _centerY, y);

            // The new entity keeps the radius and direction and moves only the centre.
            var entity = Entity.With(geometry: new Circle2d(valueCenter, Entity.Radius, Entity.Direction));

            var report = new CircleGeometryReport(Entity, (CurveEntity)entity);

            Editor.ReplaceEntity(Entity, entity, report, true);
        }

        public double CenterX
        {
            get { return _centerX; }
            // Each setter passes the other coordinate's cached value, so editing X keeps the
            // current Y.
            set { ChangeCenter(value, _centerY); }
        }

        public double CenterY
        {
            get { return _centerY; }
            set { ChangeCenter(_centerX, value); }
        }

        private void ChangeSweepAngle(double sweepAngle)
        {
            if(IsEqualAngle(_sweepAngle, sweepAngle))
            {
                return;
            }

            // The cached sweep is stored after ConstrainAngle. The arc built below uses the entered
            // sweep wrapped to within one turn, so it passes the same check and keeps its direction.
            Set(() => SweepAngle, ref _sweepAngle, sweepAngle.ConstrainAngle(true));

            /* A circle can transform into an arc, even if it has been decomposed into a sweep of greater/less than 2 * PI or 2 * -PI, by updating its sweep. 
             * The moment _sweepAngle is less than 2 * PI or -2 * PI, an arc is what we have at that point in time - we need to create a new entity reflective of that.
             * 
             * On a side note, no we haven't missed the _sweepAngle != 0 condition in the statement above 
             * (an arc with 0 sweep is not a valid arc) - whether an arc can have 0 sweep is determined in the ArcEntity constructor.
             */

            var clonedEntity = _sweepAngle > -CallabexMath.TwoPi && _sweepAngle < CallabexMath.TwoPi && Math.Abs(_sweepAngle) > double.Epsilon ?
                    (Entity) new ArcEntity(Entity.Layer, Entity.SecondaryLayers, new Arc2d(Entity.Center, Entity.Radius, 0.0, sweepAngle % CallabexMath.TwoPi), Entity.Seam, Entity.DynamicEntities) :
                    Entity.Clone();

            // Both branches replace the entity, so an unchanged full sweep still swaps the entity
            // for a clone.
            var report = new CircleGeometryReport(Entity, (CurveEntity)clonedEntity);
            Editor.ReplaceEntity(Entity, clonedEntity, report, true);
        }

        public double SweepAngle
        {
            get { return _sweepAngle; }
            set { ChangeSweepAngle(value); }
        }

        private void ChangeRadius(double radius)
        {
            if(IsEqual(_radius, radius))
            {
                return;
            }

            // Handles issues around floating point errors.
            Set(() => Radius, ref _radius, Math.Max(radius, 0.0195));

            var entity = Entity.With(geometry: new Circle2d(Entity.Center, _radius, Entity.Direction));

            var report = new CircleGeometryReport(Entity, (CurveEntity)entity);

            Editor.ReplaceEntity(Entity, entity, report, true);
        }

        public double Radius
        {
            get { return _radius; }
            set { ChangeRadius(value); }
        }

        public double Diameter
        {
            get { return _radius * 2; }
            // The diameter is halved into a radius, so it follows the same checks and the same
            // minimum as Radius.
            set { ChangeRadius(value / 2); }
        }
    }
}
