/*
 * Presents the shared geometry of a selection of arcs as text fields for a properties panel.
 * Getters fold each arc's value through ConsolidationHelper. Setters give the helper the entered
 * text, a function that builds each replacement entity and a factory for an ArcGeometryReport.
 * Offset is computed once in the constructor and cached in _offset, while the other getters
 * recompute on every read. A sweep of a full turn or more replaces the arc with a circle.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Converters;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Elements.Arc
{
    [Obfuscation(Exclude = true)]
    public class ConsolidatedArcGeometry : ConsolidatedElementGeometry
    {
        private readonly string _offset;

        public ConsolidatedArcGeometry(IEditor editor, System.Collections.Generic.IEnumerable<Entity> entities)
            : base(editor)
        {
            // Cast runs lazily, so ToList throws InvalidCastException if any entity is not an
            // ArcEntity; a null sequence reaches the ArgumentNullException check.
            var toList = entities == null ? null : entities.Cast<ArcEntity>().ToList().AsReadOnly();
            if (toList == null) throw new ArgumentNullException("entities");
            Entities = toList;
            // Offset is the distance from the chord midpoint to the arc midpoint: for a half
            // circle of radius 2 from (-2,0) to (2,0) through (0,2) it is 2. A rotated clone,
            // turned by the chord's angle, decides the sign.
            _offset = ConsolidationHelper.GetLength(Entities, e =>
            {
                var line = new Line2d(e.Start, e.End);
                var center = e.Start.Center(e.End);
                double offset = center.DistanceTo(e.Middle);
                var bounds = e.GetBounds();
                double theta = Math.Abs(line.V.Angle) < 0.0 ? Math.PI : line.V.Angle;
                var aligned = (ArcEntity)GetAlignedEntity(e, bounds, theta);
                // After rotating by minus the chord angle the chord lies horizontal with start and
                // end at the same Y, so a midpoint above the start makes the offset negative.
                if (aligned.Middle.Y > aligned.Start.Y)
                    offset = -offset;

                return LengthUnitsConverter.CurrentConverter.FromNative(offset);
            });
        }

        public ReadOnlyCollection<ArcEntity> Entities { get; }

        /// <summary>
        /// The caller passes the entity's own bounds, so oriCenter equals bounds.Center and
        /// tgtCenter equals oriCenter; the net effect is a rotation about the bounds center. A
        /// clone is transformed, so the selected entity is left unchanged.
        /// </summary>
        private static Entity GetAlignedEntity(Entity entity, RectangularBounds bounds, double theta)
        {
            var transform = new Transform2d();
            var oriCenter = entity.GetBounds().Center;
            var tgtCenter = oriCenter.RotateAbout(bounds.Center, -theta);
            transform.Translate(-oriCenter);
            transform.Rotate(-theta);
            transform.Translate(tgtCenter);
            var clone = entity.Clone();
            clone.Transform(transform);
            return clone;
        }

        public string CenterX
        {
            get
            {
                return ConsolidationHelper.GetLength(Entities, e => e.Center.X);
            }
            set
            {
                // Passing null for the Y text means the helper receives only the X text; radius
                // and both angles are copied into the new Arc2d.
                ConsolidationHelper.SetPoint(Editor, Entities, value, null, e => e.Center,
                        (e, p) => e.With(geometry: new Arc2d(p, e.Radius, e.StartAngle, e.SweepAngle)),
                        (o, n) => new ArcGeometryReport(o, n));
            }
        }

        public string CenterY
        {
            get
            {
                return ConsolidationHelper.GetLength(Entities, e => e.Center.Y);
            }
            set
            {
                ConsolidationHelper.SetPoint(Editor, Entities, null, value, e => e.Center,
                        (e, p) => e.With(geometry: new Arc2d(p, e.Radius, e.StartAngle, e.SweepAngle)),
                        (o, n) => new ArcGeometryReport(o, n));
            }
        }

        public string StartAngle
        {
            get
            {
                return ConsolidationHelper.GetAngle(Entities, e => e.StartAngle);
            }
            set
            {
                // Multiplying by the sign constrains the angle's magnitude and then restores the
                // sign, so a negative start angle stays negative.
                ConsolidationHelper.SetAngle(Editor, Entities, value, IsEqual, e => e.StartAngle,
                        (e, r) => e.With(geometry: new Arc2d(e.Center, e.Radius, (r * r.Sign()).ConstrainAngle(true) * r.Sign(), e.SweepAngle)),
                        (o, n) => new ArcGeometryReport(o, n));
            }
        }

        public string SweepAngle
        {
            get
            {
                return ConsolidationHelper.GetAngle(Entities, e => e.SweepAngle);
            }
            set
            {
                ConsolidationHelper.SetAngle(Editor, Entities, value, IsEqual, e => e.SweepAngle,
                        (e, a) =>
                        {
                            // A magnitude of 2π or more yields a CircleEntity keeping center,
                            // radius, layers, seam and dynamic entities but dropping the start
                            // angle. For example, 6.2832 becomes a circle, while 6.28 stays an
                            // arc.
                            return (a <= -2 * Math.PI || a >= 2 * Math.PI)
                                ? ((Entity)new CircleEntity(e.Layer, e.SecondaryLayers, new Circle2d(e.Center, e.Radius), e.Seam, e.DynamicEntities))
                                : e.With(geometry: new Arc2d(e.Center, e.Radius, e.StartAngle, a));
                        },
                        (o, n) => new ArcGeometryReport(o, n));
            }
        }

        public string Radius
        {
            get
            {
                return ConsolidationHelper.GetLength(Entities, e => e.Radius);
            }
            set
            {
                // Each arc is given the constant 0.0195; the new radius keeps center and both
                // angles.
                ConsolidationHelper.SetLength(Editor, Entities, value, e => 0.0195, null, IsEqual, e => e.Radius,
                                (e, r) => e.With(geometry: new Arc2d(e.Center, r, e.StartAngle, e.SweepAngle)),
                                (o, n) => new ArcGeometryReport(o, n));
            }
        }

        private static Entity WithOffset(ArcEntity entity, double offset)
        {
            // Any magnitude under 0.0195, negative ones included, becomes +0.0195, so -0.01 turns
            // into 0.0195.
            if (System.Math.Abs(offset) < 0.0195)
                offset = 0.0195;
            // For a chord from (0,0) to (4,0) with offset 1, unit is (1,0), perpendicular is
            // (0,-1) and the point is (2,-1). That point is passed to Arc2d between Start and End.
            var unit = new Point2d(entity.End - entity.Start).Unit() * offset;
            var center = entity.Start.Center(entity.End);
            var perpendicular = new Point2d(unit.Y, -unit.X);
            var newCenter = center + perpendicular;
            return entity.WithGeometry(new Arc2d(entity.Start, newCenter, entity.End));
        }

        public string Offset
        {
            get
            {
                return _offset;
            }
            set
            {
                // The current-value selector returns the cached _offset text converted to native
                // units for every arc instead of measuring each arc.
                ConsolidationHelper.SetLength(Editor, Entities, value, null, null, IsEqual, e => LengthUnitsConverter.CurrentConverter.ToNative(_offset.AsDouble()), WithOffset,
                        (o, n) => new ArcGeometryReport(o, n));
            }
        }
    }
}
