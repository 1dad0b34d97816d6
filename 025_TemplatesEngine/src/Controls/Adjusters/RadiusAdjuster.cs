/*
 * Resizes an arc, circle or ellipse from a measured radius value and places a control handle along
 * that radius. GetBounds draws the handle from the entity's centre out to its rim. ApplyAdjustment
 * reads the new radius from the measured lengths, rebuilds the geometry and records the result
 * back there. For ellipses, Placement chooses the axis: Primary drives A and Secondary drives B.
 * Every other entity type is rejected in both methods.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using JetBrains.Annotations;
using Templates.Engine.Exceptions;
using Templates.Engine.Properties;
using Templates.Engine.Utilities;

namespace Templates.Engine.Controls.Adjusters
{
    /// <summary>
    /// an expected radius adjuster, which the position of is dependent on a secondary point, or other arc
    /// </summary>
    [Serializable]
    [DataContract]
    [Obfuscation(Exclude = true)]
    public class RadiusAdjuster : Adjuster
    {
        /// <summary>
        /// Any value below 0.0195, including negatives, is raised to 0.0195, so a default of 0 is
        /// stored as 0.0195.
        /// </summary>
        public RadiusAdjuster(Guid elementId, AdjusterPlacement placement, [NotNull] string variableName,
            double value = 0)
            : base(elementId, placement, variableName, Math.Max(0.0195, value))
        {
        }

        public override Control With(
            string variableName = default,
            double? value = default)
        {
            return new RadiusAdjuster(ElementId, Placement, variableName ?? VariableName, value ?? Value);
        }

        public override Adjuster With(
            Guid? elementId = default,
            AdjusterPlacement? placement = default,
            string variableName = default,
            double? value = default)
        {
            return new RadiusAdjuster(
                elementId ?? ElementId,
                placement ?? Placement,
                variableName ?? VariableName,
                value ?? Value);
        }

        public override RectangularBounds GetBounds(TemplatePattern pattern)
        {
            var entity = pattern.Entities.FirstOrDefault(e => e.PersistentId == ElementId);
            if (entity == null)
                throw new ArgumentException("Radius Adjuster's targeted entity must exist in the pattern.");

            // This stays null for unsupported types and causes the exception below.
            RectangularBounds bounds = null;
            //not all entities support radius adjusters.
            switch (entity)
            {
                case ArcEntity entityArc:
                    {
                        var arc = entityArc;
                        // For an arc the handle runs from the centre to the arc's middle point.
                        bounds = new RectangularBounds(arc.Center, arc.Middle);
                        break;
                    }
                case CircleEntity entityCircle:
                    {
                        var circle = entityCircle;
                        var center = circle.Center;
                        // For a circle the handle runs from the centre straight up by one radius.
                        bounds = new RectangularBounds(center, new Point2d(center.X, center.Y + circle.Radius));
                        break;
                    }
                case EllipseEntity entityEllipse:
                    {
                        var ellipse = entityEllipse;
                        var center = ellipse.Center;
                        switch (Placement)
                        {
                            case AdjusterPlacement.Primary:
                                // The handle runs from the centre along +x by A (Primary) or along
                                // +y by B (Secondary), so the ellipse's Rotation is not applied.
                                bounds = new RectangularBounds(center, new Point2d(center.X + ellipse.A, center.Y));
                                break;
                            case AdjusterPlacement.Secondary:
                                bounds = new RectangularBounds(center, new Point2d(center.X, center.Y + ellipse.B));
                                break;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                        break;
                    }
            }
            if (bounds == null)
                throw new ArgumentOutOfRangeException(Resources.RadiusAdjusterErrorInvalidType);

            return CheckBounds(bounds);
        }

        internal override ContinuousEntity ApplyAdjustment(ContinuousEntity entity, AdjusterHelper helper,
            EntityCollection entities)
        {
            var newLength = helper.MeasuredLengths.GetControlValue(helper.PatternId, this);
            ContinuousEntity newEntity;
            switch (entity)
            {
                case ArcEntity entityArc:
                    {
                        var arc = entityArc;
                        // Coincident endpoints leave no chord to fit a circle to.
                        if (helper.Start.DistanceTo(helper.End) < Constants.TinyTolerance)
                            throw new EntityComputationException(Resources.EntityErrorArcEndPointsOverlap, entity);
                        // A negative measured value marks a reversed arc; the sign is captured
                        // before the clamp below replaces the value with a positive one.
                        var startOrEndPointReversed = newLength < 0;

                        // A circle through both endpoints needs a radius of at least half the
                        // chord, so a chord of 10 with a requested radius of 3 becomes 5.
                        var minDistance = helper.Start.DistanceTo(helper.End) * 0.5;
                        if (Math.Abs(newLength) < minDistance)
                        {
                            newLength = minDistance;
                        }
                        var centerPt = arc.Center;
                        // Gets the candidate points that lie newLength from both new endpoints,
                        // ordered as Closer and Further.
                        var result = EngineUtilities.ComputePositionsFromDistanceAndDistance(
                            new TemplatePoint(centerPt), newLength, newLength, helper.Start,
                            helper.End);
                        var arcEntityIsClockwise =
                            EngineUtilities.PointLeftOfLine(centerPt, arc.Start, arc.End);
                        var closerPointLeftOfLine =
                            EngineUtilities.PointLeftOfLine(result.Closer, helper.Start, helper.End);
                        // The candidate is chosen by matching the side of the old centre against
                        // the old arc's ends with the side of Closer against the new chord. The
                        // reversed case takes the opposite candidate and flips the direction flag,
                        // and a single candidate (PointsEqual) is used directly.
                        var geometry = startOrEndPointReversed
                            ? result.PointsEqual
                                ? new Arc2d(helper.Start, result.Closer, helper.End,
                                    (arc.Direction != CircularDirection.Clockwise))
                                : new Arc2d(helper.Start,
                                    arcEntityIsClockwise == closerPointLeftOfLine
                                        ? result.Further
                                        : result.Closer, helper.End,
                                    (arc.Direction != CircularDirection.Clockwise))
                            : new Arc2d(helper.Start,
                                arcEntityIsClockwise == closerPointLeftOfLine ? result.Closer : result.Further,
                                helper.End, arc.Direction == CircularDirection.Clockwise);

                        newEntity = arc.WithGeometry(geometry);
                        break;
                    }

                case CircleEntity entityCircle:
                    {
                        var circle = entityCircle;
                        Circle2d geometry;
                        // The new centre is helper.End when it is given, otherwise the old centre;
                        // the radius is always the measured value.
                        if (helper.End == null)
                            geometry = new Circle2d(circle.Center, newLength, circle.Direction);
                        else
                            geometry = new Circle2d(helper.End, newLength,
                            circle.Direction);
                        newEntity = circle.WithGeometry(geometry);
                        break;
                    }

                case EllipseEntity entityEllipse:
                    {
                        var ellipse = entityEllipse;
                        Ellipse2d geometry;
                        switch (Placement)
                        {
                            case AdjusterPlacement.Primary:
                                // Primary replaces the A axis and Secondary the B axis; the centre
                                // follows the same End-or-old-centre rule as for circles.
                                if (helper.End == null)
                                    geometry = new Ellipse2d(ellipse.Center, newLength, ellipse.B, ellipse.Rotation,
                                ellipse.Direction);
                                else
                                    geometry = new Ellipse2d(helper.End, newLength, ellipse.B, ellipse.Rotation,
                                    ellipse.Direction);
                                break;
                            case AdjusterPlacement.Secondary:
                                if (helper.End == null)
                                    geometry = new Ellipse2d(ellipse.Center, ellipse.A, newLength, ellipse.Rotation,
                                    ellipse.Direction);
                                else
                                    geometry = new Ellipse2d(helper.End, ellipse.A, newLength, ellipse.Rotation,
                                    ellipse.Direction);
                                break;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                        newEntity = ellipse.WithGeometry(geometry);
                        break;
                    }
                default:
                    throw new EntityComputationException(Resources.RadiusAdjusterErrorInvalidType, entity);
            }
            // Records the rebuilt entity so later reads of the measured lengths match the new
            // geometry.
            helper.MeasuredLengths.TryUpdate(helper.PatternId, ElementId, newEntity, PermissionLevel.Internal);
            return newEntity;
        }

        /// <summary>
        /// returns the type of control
        /// </summary>
        public override ControlPositionerType ControlType => ControlPositionerType.Radius;

        /// <summary>
        /// indicates whether this control uses a variable
        /// </summary>
        public override bool UsesVariable => true;
    }
}
