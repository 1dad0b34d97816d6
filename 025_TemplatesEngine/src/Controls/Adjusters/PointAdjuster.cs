/*
 * Reshapes an arc, polyline or Bezier group so that its arc length matches a measured value while
 * its ends sit on the helper's new start and end points. ApplyAdjustment reads the target length,
 * leaves an entity that already matches unchanged, and otherwise calls ComputeEntityPoints to get
 * a middle point, chord and orthogonal direction. Arcs and polylines are then reshaped by sliding
 * their middle point along that direction, and Bezier groups by scaling them across the chord,
 * each in an iterative search. Either way the result is written back to the measured lengths, and
 * GetBounds reuses ComputeEntityPoints to place the control at the middle point.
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
using Point2d = Quaneren.Core.Geometry.Point2d;

namespace Templates.Engine.Controls.Adjusters
{
    /// <summary>
    /// an adjuster used for positioning a specific point
    /// </summary>
    [Serializable]
    [DataContract]
    [Obfuscation(Exclude = true)]
    public class PointAdjuster : Adjuster
    {
        /// <summary>
        /// a constant value used to determine the point radius width/height
        /// </summary>
        public const float PointRadius = .25f;

        [UsedImplicitly]
        public PointAdjuster(Guid elementId, [NotNull] string variableName, double value)
            : base(elementId, AdjusterPlacement.Primary, variableName, value)
        {
        }

        /// <summary>
        /// returns the type of control
        /// </summary>
        public override ControlPositionerType ControlType => ControlPositionerType.Point;

        /// <summary>
        /// indicates whether this control uses a variable
        /// </summary>
        public override bool UsesVariable => true;

        public override Control With(
            string variableName = default,
            double? value = default)
        {
            return new PointAdjuster(
                ElementId,
                variableName ?? VariableName,
                value ?? Value);
        }

        public override Adjuster With(
            Guid? elementId = default,
            AdjusterPlacement? placement = default,
            string variableName = default,
            double? value = default)
        {
            return new PointAdjuster(
                elementId ?? ElementId,
                variableName ?? VariableName,
                value ?? Value);
        }

        public override RectangularBounds GetBounds(TemplatePattern pattern)
        {
            var entity = pattern.Entities.FirstOrDefault(e => e.PersistentId == ElementId);
            if (entity == null)
                throw new ArgumentException("Point Adjuster's targetted entity must exist in the pattern.");

            Point2d centerPoint, orthogonalVector;
            Line2d chord;
            if (!ComputeEntityPoints(entity, out centerPoint, out chord, out orthogonalVector))
                throw new ArgumentException("Point Adjuster's targetted entity must be a poly, bezier, or arc.");

            // Normalised so the two handle points added below lie exactly one unit either side of
            // the middle point.
            orthogonalVector = orthogonalVector.Unit();

            // A 0.5-unit square (PointRadius 0.25 on each side) around the middle point, plus the
            // two points along the orthogonal direction.
            return new RectangularBounds(
                new Point2d(centerPoint.X - PointRadius, centerPoint.Y - PointRadius),
                new Point2d(centerPoint.X + PointRadius, centerPoint.Y + PointRadius),
                centerPoint + orthogonalVector,
                centerPoint - orthogonalVector
                );
        }

        internal override ContinuousEntity ApplyAdjustment(ContinuousEntity entity, AdjusterHelper helper,
            EntityCollection entities)
        {
            // The target arc length comes from the measured lengths, not from Value, and it must
            // be strictly positive.
            var length = helper.MeasuredLengths.GetControlValue(helper.PatternId, this);
            if (length <= 0)
                throw new ArgumentException(Resources.PointAdjusterErrorNegativeValue);

            var currentLength = entity.GetArcLength();
            // Only an exact match skips the search; the current state is still recorded so the
            // measured lengths stay in step.
            if (Math.Abs(currentLength - length) < double.Epsilon)
            {
                helper.MeasuredLengths.TryUpdate(helper.PatternId, ElementId, entity, PermissionLevel.Internal);
                return entity;
            }

            Point2d centerPoint, orthogonalVector;
            Line2d chord;
            if (!ComputeEntityPoints(entity, out centerPoint, out chord, out orthogonalVector))
                throw new ArgumentException(Resources.PointAdjusterErrorInvalidType);

            // A curve through both endpoints can never be shorter than the straight chord between
            // them, so a target below the chord length has no solution.
            var diff = chord.Length;
            if (length < diff)
                throw new EntityComputationException(Resources.PointAdjusterErrorValueTooSmall, entity);

            var oldStart = entity.Start;
            var oldEnd = entity.End;
            //point adjusters don't move entities in a meaningful sense, so we need to find the centerpoint and move everything according to how it affects the chord
            var currentCenter = new Line2d(oldStart, oldEnd).Center();
            var desiredCenter = new Line2d(helper.Start, helper.End).Center();
            var translationVector = desiredCenter - currentCenter;
            // The middle point moves with the chord's midpoint. For example, if the old ends
            // (0,0)-(10,0) become (5,5)-(15,5), the midpoint goes from (5,0) to (10,5), so the
            // middle point shifts by (5,5).
            centerPoint += translationVector;

            try
            {
                // Bezier groups are scaled as a whole; arcs and polylines are rebuilt through a
                // moved middle point.
                var newEntity = entity is BezierGroupEntity
                        ? AdjustEntityWithScaling(entity, helper, oldStart, oldEnd, currentLength, length)
                        : AdjustEntityWithPoints(entity, helper, centerPoint, currentLength, length, orthogonalVector);

                helper.MeasuredLengths.TryUpdate(helper.PatternId, ElementId, newEntity, PermissionLevel.Internal);
                return newEntity;
            }
            catch
            {
                // Any failure during the rebuild, including an unsupported type or a failed cast,
                // is reported as one rebuild error for the original entity.
                throw new EntityComputationException(Resources.EntityErrorFailedRebuild, entity);
            }
        }

        /// <summary>
        /// Searches along the unit orthogonal direction for the middle-point offset that gives the
        /// target length. It stops after 500 passes or once within 0.00001 of the target, and
        /// returns the last entity even if it has not converged.
        /// </summary>
        private static ContinuousEntity AdjustEntityWithPoints(ContinuousEntity entity, AdjusterHelper helper,
            Point2d centerPoint, double entitylength, double targetLength, Point2d orthogonalVector)
        {
            const int maxIterations = 500;
            const double targetAccuracy = .00001;
            const double multiplier = 2;

            // Tracks the middle point's running offset along the orthogonal direction, starting
            // from the magnitude returned by Abs() and changed by every step.
            var orthogonal = orthogonalVector.Abs();
            orthogonalVector = orthogonalVector.Unit();

            // This is true when the entity is shorter than the target, so the first step is +1;
            // after the doubling below, the first move is 2 units.
            var shrink = entitylength < targetLength; //if shrinking, we want to start with a positive step
            var step = shrink ? 1d : -1d;
            var overshot = false;
            var iterations = 0;
            do
            {
                //if we'd exceed our bounds, reverse direction and take a smaller step (of a smaller step)
                if (step > 0 && entitylength > targetLength || step < 0 && entitylength < targetLength)
                    step *= -(1 / multiplier);
                else if (!overshot)//if we haven't gone too far, we can still take big steps
                    step *= multiplier;
                else //must be going too slowly, continue on course but take a smaller step
                    step *= 1 / multiplier;

                //if our distance keeps going back to zero and then increasing as we shrink, we need to flip our shrink vector
                if (!shrink && step < 0 && orthogonal < 0)
                    step *= -1;
                // The offset is kept in step with the point so that a negative offset shows the
                // middle point has crossed the chord.
                orthogonal += step;

                var stepVector = orthogonalVector * step;
                centerPoint += stepVector;

                // Each pass rebuilds through the fixed new endpoints and the moved middle point,
                // then measures the new length.
                entity = AdjustEntityPoint(entity, helper.Start, centerPoint, helper.End);
                entitylength = entity.GetArcLength();

                if (!overshot & shrink && entitylength > targetLength || !shrink && (entitylength < targetLength || orthogonal < 0))
                    overshot = true;

                iterations++;
            }
            while (iterations < maxIterations && Math.Abs(entitylength - targetLength) > targetAccuracy);

            return entity;
        }

        /// <summary>
        /// Searches for the scale across the chord that gives the target length. Each try rescales
        /// originalEntity rather than the previous result, so the scales never compound.
        /// </summary>
        private static ContinuousEntity AdjustEntityWithScaling(ContinuousEntity entity, AdjusterHelper helper,
            Point2d oldStart, Point2d oldEnd, double entitylength, double targetLength)
        {
            const int maxIterations = 500;
            const double targetAccuracy = .00001;
            const double multiplier = 2;

            var originalEntity = entity;

            var shrink = entitylength < targetLength; //if shrinking, we want to start with a positive step
            // Combined with the first step of +1 or -1, the first scale tried is 1.5 when the
            // entity must get longer and 0.5 when it must get shorter.
            var value = !shrink ? 1.5 : .5;
            var overshot = false;
            var iterations = 0;
            // This fixed scale along the chord maps the old chord length onto the new one, e.g. an
            // old chord of 10 and a new chord of 20 give 2.
            var originalLength = helper.Start.DistanceTo(helper.End) / oldStart.DistanceTo(oldEnd);

            var step = 0d;
            do
            {
                //if we'd exceed our bounds, reverse direction and take a smaller step (of a smaller step)
                if (step > 0 && entitylength > targetLength || step < 0 && entitylength < targetLength)
                    step *= -(1 / multiplier);
                else if (!overshot)//if we haven't gone too far, we can still take big steps
                    step += shrink ? 1 : -1;
                else //must be going too slowly, continue on course but take a smaller step
                    step *= 1 / multiplier;

                value += step;
                var multiplicity = 1.0;
                // A negative scale would mirror the shape, so the step is backed off by shrinking
                // fractions. For example, value 0.5 and step -2 give -1.5, then -0.5 after
                // removing half the step, then about 0.167 after a third.
                while (value < 0)
                {
                    multiplicity += 1;
                    overshot = true;
                    value -= step * (1 / multiplicity);
                }

                entity = ScaleEntityPoint(originalEntity, oldStart, oldEnd, helper.Start, helper.End, originalLength, value);
                entitylength = entity.GetArcLength();

                if (!overshot & shrink && entitylength > targetLength || !shrink && (entitylength < targetLength))
                    overshot = true;

                iterations++;
            }
            while (iterations < maxIterations && Math.Abs(entitylength - targetLength) > targetAccuracy);

            return entity;
        }

        /// <summary>
        /// Rebuilds the Bezier group in chord-aligned coordinates. It moves the old start to the
        /// origin, turns the old chord onto the x axis, scales x by the chord ratio and y by the
        /// search value, then turns and moves the result onto the new chord.
        /// </summary>
        private static ContinuousEntity ScaleEntityPoint(ContinuousEntity entity, Point2d oldStart, Point2d oldEnd, Point2d start, Point2d end, double xScale, double yScale)
        {
            var newEntity = (BezierGroupEntity)entity.Clone();
            var transform = new Transform2d();

            transform.Translate(-oldStart);
            transform.Rotate(-(oldEnd - oldStart).Angle);
            transform.Scale(xScale, yScale);
            transform.Rotate((end - start).Angle);
            transform.Translate(start);

            newEntity.Transform(transform);
            return newEntity;
        }

        /// <summary>
        /// Builds a three-point arc or polyline through the new ends and the given middle point;
        /// any other type throws.
        /// </summary>
        private static ContinuousEntity AdjustEntityPoint(ContinuousEntity entity, Point2d start,
            Point2d point, Point2d end)
        {
            var entityArc = entity as ArcEntity;
            if (entityArc != null)
            {
                return entityArc.WithGeometry(new Arc2d(start, point, end));
            }
            var entityPoly = entity as PolyEntity;
            if (entityPoly != null)
            {
                return entityPoly.With(
                    null, null, new Poly2d(start, point, end));
            }

            throw new ArgumentOutOfRangeException(nameof(entity));
        }

        /// <summary>
        /// Finds the middle point used to shape or place the adjuster, along with the chord and
        /// orthogonal vector derived from the entity's points. It returns false for any type other
        /// than arc, poly or Bezier group, leaving all outputs at zero.
        /// </summary>
        public static bool ComputeEntityPoints(Entity entity, out Point2d centerPoint, out Line2d chord,
            out Point2d orthogonalVector)
        {
            centerPoint = Point2d.Zero;
            orthogonalVector = centerPoint;
            chord = new Line2d(centerPoint, centerPoint);

            var entityArc = entity as ArcEntity;
            if (entityArc != null)
            {
                centerPoint = entityArc.Middle;
                EngineUtilities.GetChordLine(
                    new[] { entityArc.Start, centerPoint, entityArc.End },
                    centerPoint, out chord, out orthogonalVector);
                return true;
            }

            var entityPoly = entity as PolyEntity;
            if (entityPoly != null)
            {
                var points = entityPoly.Points.ToArray();
                // The polyline's second point is used as its middle point, so at least two points
                // are needed.
                centerPoint = points[1];
                EngineUtilities.GetChordLine(points, centerPoint, out chord, out orthogonalVector);
                return true;
            }

            var entityBez = entity as BezierGroupEntity;
            if (entityBez != null)
            {
                var controlPoints = entityBez.ControlPoints.ToArray();
                // The fourth control point is used as the middle point, so a Bezier group needs at
                // least four control points.
                centerPoint = controlPoints[3];

                EngineUtilities.GetChordLine(controlPoints, centerPoint, out chord, out orthogonalVector);
                return true;
            }

            return false;
        }
    }
}
