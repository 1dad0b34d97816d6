/*
 * Exposes an arc's center, start angle, sweep, radius and signed chord offset as editable values.
 * The constructor reads these values once from the edited entity into readonly fields, which the
 * getters return and which are not updated afterwards. Each setter opens an undo record, asks the
 * pattern manager to replace the entity, and closes the record with a header. The manager is given
 * a state object, a static factory that builds the new entity from that state's visual, and
 * AddToHost. Most factories also accept a CircleEntity, and the sweep factory can turn an arc into
 * a circle or a circle into an arc.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.PatternEditing.Tools.Editing;
using Quaneren.Presentation.Core.PatternEditing.Tools.Editing.Align;
using Quaneren.Presentation.Core.VisualModel;
using Quaneren.Presentation.Core.VisualModel.Handles;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Core.Mathematics;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Arc
{
    /// <summary>
    /// Handles the geometry for an arc.
    /// </summary>
    [global::System.Reflection.Obfuscation(Exclude = true)]
    public class ArcGeometry : Geometry
    {
        /// <summary>
        /// Values read once from the entity at construction; setters never write them.
        /// </summary>
        private readonly double _centerX;
        private readonly double _centerY;
        private readonly double _startAngle;
        private readonly double _sweepAngle;
        private readonly double _radius;
        /// <summary>
        /// Signed distance from the chord midpoint to the arc midpoint; the sign comes from the
        /// horizontal alignment below.
        /// </summary>
        private readonly double _offset;

        /// <summary>
        /// Instantiates a new <see cref="ArcGeometry"/>.
        /// </summary>
        /// <param name="host">The host to use.</param>
        /// <param name="visual">The visual being edited.</param>
        public ArcGeometry(IToolHost host, EntityVisual visual)
            : base(host, visual)
        {
            // The cast requires the visual's entity to be an ArcEntity; any other entity throws
            // InvalidCastException here.
            var entity = (ArcEntity)this.Visual.Entity;
            var chord = new Line2d(entity.Start, entity.End);
            Point2d middleChord = entity.Start.Center(entity.End);
            // Unsigned offset: for start (5,0), end (-5,0) and middle (0,5), the chord midpoint is
            // (0,0), so the offset is 5.
            double offset = middleChord.DistanceTo(entity.Middle);
            var bounds = entity.GetBounds();
            // Rotates a copy of the arc so its chord is horizontal, so the side of the bulge can
            // be read from Y alone.
            var alignedArc = (ArcEntity)Horizontal.GetAlignedEntity(new HorizontalAlignmentSource(this.Visual, bounds, chord));
            if (alignedArc.Middle.Y > alignedArc.Start.Y)
            {
                // A middle point above the aligned chord gives a negative offset, so the opposite
                // side stays positive.
                offset = -offset;
            }

            _centerX = entity.Center.X;
            _centerY = entity.Center.Y;

            // Applies the same ConstrainAngle(true) call that the start-angle setter and factory
            // use, so the shown and stored angles match.
            _startAngle = entity.Geometry.StartAngle.ConstrainAngle(true);

            _sweepAngle = entity.Geometry.SweepAngle;

            _radius = entity.Radius;

            _offset = offset;
        }

        /// <summary>
        /// Moves the center and keeps the radius and angles for an arc, or the radius and direction
        /// for a circle; any other entity yields null.
        /// </summary>
        private static Entity MakeEntityWithCenter(object state)
        {
            var source = (PointSource)state;
            var arc = source.Visual.Entity as ArcEntity;
            if (arc != null)
            {
                return arc.WithGeometry(new Arc2d(source.Point, arc.Radius, arc.StartAngle, arc.SweepAngle));
            }

            var circle = source.Visual.Entity as CircleEntity;
            if (circle == null)
            {
                return null;
            }

            return circle.WithGeometry(new Circle2d(source.Point, circle.Radius, circle.Direction));
        }

        private void ChangeCenterX(double centerX)
        {
            // The Y coordinate comes from the construction-time value, not from the entity's
            // current center.
            var source = new PointSource(this.Visual, new Point2d(centerX, _centerY));

            // Record and Stop bracket the replacement, so the change becomes one undo step with
            // this header.
            this.Host.UndoRedo.Record();
            this.Host.PatternManager.Replace(this.Visual.Entity, source, MakeEntityWithCenter, AddToHost);
            this.Host.UndoRedo.Stop(Resources.ChangedArcOrCircleUndoHeader);
        }

        /// <summary>
        /// Gets or sets the center x.
        /// </summary>
        public double CenterX
        {
            get { return _centerX; }
            set { this.ChangeCenterX(value); }
        }

        private void ChangeCenterY(double centerY)
        {
            // The X coordinate comes from the construction-time value, not from the entity's
            // current center.
            var source = new PointSource(this.Visual, new Point2d(_centerX, centerY));

            this.Host.UndoRedo.Record();
            this.Host.PatternManager.Replace(this.Visual.Entity, source, MakeEntityWithCenter, AddToHost);
            this.Host.UndoRedo.Stop(Resources.ChangedArcOrCircleUndoHeader);
        }

        /// <summary>
        /// Gets or sets the center y.
        /// </summary>
        public double CenterY
        {
            get { return _centerY; }
            set { this.ChangeCenterY(value); }
        }

        private static Entity MakeEntityWithStartAngle(object state)
        {
            var source = (SimpleValueSource<double>)state;
            var arc = (ArcEntity)source.Visual.Entity;
            // The angle is passed through ConstrainAngle(true) a second time, after the setter has
            // already done so.
            return arc.WithGeometry(new Arc2d(arc.Center, arc.Radius, source.Value.ConstrainAngle(true), arc.SweepAngle));
        }

        private void ChangeStartAngle(double startAngle)
        {
            var source = new SimpleValueSource<double>(this.Visual, startAngle.ConstrainAngle(true));

            this.Host.UndoRedo.Record();
            this.Host.PatternManager.Replace(this.Visual.Entity, source, MakeEntityWithStartAngle, AddToHost);
            this.Host.UndoRedo.Stop(Resources.ChangedArcOrCircleUndoHeader);
        }

        /// <summary>
        /// Gets or sets the start angle.
        /// </summary>
        public double StartAngle
        {
            get { return _startAngle; }
            set { this.ChangeStartAngle(value); }
        }

        private static Entity MakeEntityWithSweepAngle(object state)
        {
            const double FullCircle = 2.0 * Math.PI;

            var source = (SimpleValueSource<double>)state;

            var arc = source.Visual.Entity as ArcEntity;
            if (arc != null)
            {
                // A sweep of zero (double.Epsilon is the smallest positive double) or of magnitude
                // at least 2π turns the arc into a full circle; for example, 7.0 exceeds 6.283.
                if (Math.Abs(source.Value) <= double.Epsilon ||
                    source.Value >= FullCircle ||
                    source.Value <= -FullCircle)
                {
                    // The new circle keeps the layer, secondary layers, seam and dynamic entities,
                    // but not the start angle.
                    return new CircleEntity(
                        arc.Layer,
                        arc.SecondaryLayers,
                        new Circle2d(arc.Center, arc.Radius),
                        arc.Seam,
                        arc.DynamicEntities);
                }

                return arc.WithGeometry(new Arc2d(arc.Center, arc.Radius, arc.StartAngle, source.Value));
            }

            var circle = source.Visual.Entity as CircleEntity;
            if (circle == null)
            {
                return null;
            }

            // A circle becomes an arc only for a nonzero sweep strictly inside ±2π; the new arc
            // starts at angle 0.
            if (source.Value > -FullCircle && source.Value < FullCircle && Math.Abs(source.Value) > double.Epsilon)
            {
                return new ArcEntity(
                    circle.Layer,
                    circle.SecondaryLayers,
                    new Arc2d(circle.Center, circle.Radius, 0, source.Value),
                    circle.Seam,
                    circle.DynamicEntities);
            }

            // Any other sweep keeps the circle unchanged, as a clone.
            return circle.Clone();
        }

        private void ChangeSweepAngle(double sweepAngle)
        {
            var source = new SimpleValueSource<double>(this.Visual, sweepAngle);

            this.Host.UndoRedo.Record();
            this.Host.PatternManager.Replace(this.Visual.Entity, source, MakeEntityWithSweepAngle, AddToHost);
            this.Host.UndoRedo.Stop(Resources.ChangedArcCircleSweepUndoHeader);
        }

        /// <summary>
        /// Gets or sets the sweep angle.
        /// </summary>
        public double SweepAngle
        {
            get { return _sweepAngle; }
            set { this.ChangeSweepAngle(value); }
        }

        private static Entity MakeEntityWithRadius(object state)
        {
            var source = (SimpleValueSource<double>)state;
            var arc = source.Visual.Entity as ArcEntity;
            if (arc != null)
            {
                return arc.WithGeometry(new Arc2d(arc.Center, source.Value, arc.StartAngle, arc.SweepAngle));
            }

            var circle = source.Visual.Entity as CircleEntity;
            if (circle == null)
            {
                return null;
            }

            return circle.WithGeometry(new Circle2d(circle.Center, source.Value, circle.Direction));
        }

        private void ChangeRadius(double radius)
        {
            var source = new SimpleValueSource<double>(this.Visual, radius);

            this.Host.UndoRedo.Record();
            this.Host.PatternManager.Replace(this.Visual.Entity, source, MakeEntityWithRadius, AddToHost);
            this.Host.UndoRedo.Stop(Resources.ChangedArcCircleRadiusUndoHeader);
        }

        /// <summary>
        /// Gets or sets the radius.
        /// </summary>
        public double Radius
        {
            get { return _radius; }
            // The radius is clamped to at least 0.02 before the change, so entering 0 or -3 stores
            // 0.02.
            set { this.ChangeRadius(Math.Max(0.02, value)); }
        }

        /// <summary>
        /// Builds a point offset perpendicular to the chord's midpoint, and makes a new arc through
        /// the start, that point and the end.
        /// </summary>
        private static Entity MakeEntityWithOffset(object state)
        {
            var source = (SimpleValueSource<double>)state;
            // Only arcs are accepted here; a circle entity throws InvalidCastException.
            var arc = (ArcEntity)source.Visual.Entity;

            Point2d chord = new Point2d(arc.End - arc.Start).Unit();
            Point2d middleChord = arc.Start.Center(arc.End);
            chord *= source.Value;

            // (y, -x) rotates the scaled chord vector by -90°: for start (0,0), end (10,0) and
            // offset 2, the vector is (2,0), so the new middle point is (5,-2).
            var fromChordToPerpendicular = new Point2d(chord.Y, -chord.X);
            Point2d middleArea = middleChord + fromChordToPerpendicular;

            return arc.WithGeometry(new Arc2d(arc.Start, middleArea, arc.End));
        }

        private void ChangeOffset(double offset)
        {
            var source = new SimpleValueSource<double>(this.Visual, offset);

            this.Host.UndoRedo.Record();
            this.Host.PatternManager.Replace(this.Visual.Entity, source, MakeEntityWithOffset, AddToHost);
            this.Host.UndoRedo.Stop(Resources.ChangedOffsetOfArcUndoHeader);
        }

        /// <summary>
        /// Gets or sets the offset.
        /// </summary>
        public double Offset
        {
            get { return _offset; }
            set { this.ChangeOffset(value); }
        }
    }
}
