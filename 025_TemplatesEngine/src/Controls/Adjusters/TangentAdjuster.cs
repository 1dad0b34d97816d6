/*
 * Rebuilds an arc entity so that it meets a neighboring entity tangentially at the template point
 * they share, while both arc endpoints stay fixed. ApplyAdjustment first finds the shared point.
 * It then builds two lines: one through that point at a quarter turn to the neighbor's direction,
 * and the perpendicular bisector of the arc's chord. It takes their intersection from
 * GetLineIntersection as the new center. Of the two arcs on that center, it keeps the one whose
 * direction at the shared point lies closest to the neighbor's, then records the result in the
 * helper's measured lengths. GetBounds returns a small square around the shared point.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Templates.Engine.Exceptions;
using Templates.Engine.Extensions;
using Templates.Engine.Properties;
using Templates.Engine.Utilities;
#pragma warning disable 659

namespace Templates.Engine.Controls.Adjusters
{
    [Serializable]
    [DataContract]
    [Obfuscation(Exclude = true)]
    public class TangentAdjuster : Adjuster
    {
        #region Fields

        /// <summary>
        /// Half the side of the square that GetBounds returns: its corners sit 5 units from the
        /// shared point on both axes, so the square is 10 by 10.
        /// </summary>
        public const double TangentVectorScale = 5D;
        public const double CurrentVectorScale = 2D;
        /// <summary>
        /// Serialized under the name NeighboringEntityId; it identifies the entity the arc must
        /// meet tangentially.
        /// </summary>
        [DataMember(Name = "NeighboringEntityId")]
        private readonly Guid _neighboringEntity;

        #endregion

        #region Constructors

        /// <summary>
        /// Always passes Primary placement and a value of 0 to the base.
        /// </summary>
        public TangentAdjuster(Guid elementId, Guid neighboringEntityId, string variableName)
            : base(elementId, AdjusterPlacement.Primary, variableName, 0.0)
        {
            _neighboringEntity = neighboringEntityId;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The value argument is not used; the copy keeps this neighbor and, through the
        /// constructor, is Primary with value 0.
        /// </summary>
        public override Control With(string variableName = null, double? value = null) => new TangentAdjuster(ElementId, NeighboringEntityId, variableName ?? VariableName);

        /// <summary>
        /// Placement and value are not passed on, so every copy is Primary; only the element and
        /// the variable name can change.
        /// </summary>
        public override Adjuster With(Guid? elementId = null, AdjusterPlacement? placement = null, string variableName = null, double? value = null)
            => new TangentAdjuster(elementId ?? ElementId, NeighboringEntityId, variableName ?? VariableName);

        public override RectangularBounds GetBounds(TemplatePattern pattern)
        {
            // Only the targeted element is checked here; the lookup below also needs a template
            // point that the element shares with the neighbor.
            if (pattern.Entities.FirstOrDefault(e => e.PersistentId == ElementId) == null)
            {
                throw new ArgumentException("Tangent Adjuster's targetted entity must exist in the pattern.");
            }

            // The shared point is the first template point whose entity maps include both the
            // element and the neighbor.
            var point = pattern.TemplatePoints.Find(p => p.EntityMaps.Exists(m => m.EntityId == ElementId) && p.EntityMaps.Exists(m => m.EntityId == NeighboringEntityId));

            return new RectangularBounds(new[]
                                         {
                                             new Point2d(point.X + TangentVectorScale, point.Y + TangentVectorScale),
                                             new Point2d(point.X - TangentVectorScale, point.Y - TangentVectorScale)
                                         });
        }

        /// <summary>
        /// Preconditions: entity must be an ArcEntity, and the neighbor id must resolve to a
        /// ContinuousEntity in entities; if either fails, EntityComputationException is thrown
        /// before any geometry runs.
        /// </summary>
        internal override ContinuousEntity ApplyAdjustment(ContinuousEntity entity, AdjusterHelper helper, EntityCollection entities)
        {
            if ((entity as ArcEntity) == null)
            {
                throw new EntityComputationException(Resources.TangentAdjusterErrorInvalidType, entity);
            }

            var neighborEntity = entities.FirstOrDefault(e => e.PersistentId == NeighboringEntityId) as ContinuousEntity;

            if (neighborEntity == null)
            {
                throw new EntityComputationException(Resources.TangentAdjusterErrorInvalidNeighbor, entity);
            }

            // Any exception inside this block, including the TemplatePointException thrown below,
            // is rethrown as EntityComputationException with the failed-rebuild message.
            try
            {
                // reverse is true when helper.Start is the point shared with the neighbor;
                // otherwise helper.End is taken as the shared point.
                var reverse = helper.Start.EntityMaps.Exists(m => m.EntityId == ElementId) && helper.Start.EntityMaps.Exists(m => m.EntityId == NeighboringEntityId);

                var sharedPoint = reverse ? helper.Start : helper.End;

                var neighborVectorFromSharedToRest = sharedPoint.EntityMaps.GetRelationship(NeighboringEntityId) == EntityPointRelationship.EndPoint ? neighborEntity.EndVector : -neighborEntity.StartVector;
                // This line passes through the shared point at a quarter turn to the neighbor's
                // vector, so it holds every center whose circle meets the neighbor's direction
                // tangentially there.
                var tangentLine = Line2d.FromVector(sharedPoint, neighborVectorFromSharedToRest.Rotate(0, Math.PI / 2));

                var edgeOrigin = reverse ? helper.End : helper.Start;
                var chord = new Line2d(edgeOrigin, sharedPoint);
                var chordVectorFromSharedToRest = edgeOrigin - sharedPoint;
                // Every point on the chord's perpendicular bisector is equally far from both arc
                // endpoints, so where it crosses the line above is the one center that meets both
                // conditions.
                var chordBisector = Line2d.FromVector(chord.Center(), chordVectorFromSharedToRest.Rotate(0, Math.PI / 2));

                // The two lines are parallel, and so never cross, when the neighbor's vector lies
                // along the chord.
                if (!GetLineIntersection(tangentLine, chordBisector, out var center))
                {
                    throw new TemplatePointException(Resources.PointErrorTangentAdjuster, helper.Start, helper.End);
                }

                // In both cases p1 is helper.Start and p2 is helper.End, so the arc keeps its
                // start-to-end order.
                var p1 = reverse ? sharedPoint : edgeOrigin;
                var p2 = reverse ? edgeOrigin : sharedPoint;

                var arc1 = new Arc2d(p1, center, p2, true);
                var arc2 = new Arc2d(p1, center, p2, false);
                // Gives each candidate's vector at the shared point: the start tangent when the
                // shared point is p1, or the negated end tangent when it is p2.
                var arc1StartVector = reverse ? arc1.TangentAtStart() : -arc1.TangentAtEnd();
                var arc2StartVector = reverse ? arc2.TangentAtStart() : -arc2.TangentAtEnd();
                var distance1 = arc1StartVector.DistanceTo(neighborVectorFromSharedToRest);
                var distance2 = arc2StartVector.DistanceTo(neighborVectorFromSharedToRest);
                // The candidate whose vector lies nearer the neighbor's vector wins; on a tie,
                // arc2 is taken.
                var newEntity = ((ArcEntity)entity).WithGeometry(distance1 < distance2 ? arc1 : arc2);

                // Stores the rebuilt arc's measurement for this element at Internal permission;
                // the result of TryUpdate is not checked.
                helper.MeasuredLengths.TryUpdate(helper.PatternId, ElementId, newEntity, PermissionLevel.Internal);
                return newEntity;
            }
            catch
            {
                throw new EntityComputationException(Resources.EntityErrorFailedRebuild, entity);
            }
        }

        /// <summary>
        /// ApplyAdjustment passes the chord's perpendicular bisector as the second argument. Both
        /// lines are intersected as finite segments, so they are stretched first and then tried in
        /// up to four orientations; the first point found wins, and a false return makes
        /// ApplyAdjustment fail.
        /// </summary>
        private static bool GetLineIntersection(Line2d neighborTangent, Line2d chord, out Point2d point)
        {
            var chordSlope = chord.A.SlopeBetween(chord.B);
            var neighborSlope = neighborTangent.A.SlopeBetween(neighborTangent.B);
            // A vertical segment can't be extended through the slope, so it is extended along Y
            // instead.
            chord = Stretch(chord, chordSlope);
            neighborTangent = Stretch(neighborTangent, neighborSlope);

            var intersectionList = neighborTangent.Intersection(chord).ToList();

            if (intersectionList.Any())
            {
                point = intersectionList.First();
                return true;
            }

            // Rotates the line half a turn about its start point and retries the intersection with
            // that copy.
            var neighbor180 = neighborTangent.RotateAbout(neighborTangent.A, Math.PI);
            intersectionList = neighbor180.Intersection(chord).ToList();

            if (intersectionList.Any())
            {
                point = intersectionList.First();
                return true;
            }

            // After Stretch, A is the low-X end, or the low-Y end if the line is vertical, so this
            // half-turn copy reaches past that end by the full stretched length.
            var chordR = chord.RotateAbout(chord.A, Math.PI);
            intersectionList = neighborTangent.Intersection(chordR).ToList();

            if (intersectionList.Any())
            {
                point = intersectionList.First();
                return true;
            }

            // The last try pairs both turned copies.
            intersectionList = neighbor180.Intersection(chordR).ToList();

            if (intersectionList.Any())
            {
                point = intersectionList.First();
                return true;
            }

            point = Point2d.Zero;
            return false;
        }

        /// <summary>
        /// Extends a segment by 50 units past each end along X, keeping its slope and anchoring on
        /// A; for example, A(0,0) and B(10,5) with slope 0.5 become (-50,-25) to (60,30).
        /// </summary>
        private static Line2d Stretch(Line2d line, double slope)
        {
            if (double.IsInfinity(slope))
            {
                // In the vertical case, A(3,1) and B(3,4) become (3,-49) to (3,54).
                return new Line2d(new Point2d(line.A.X, Math.Min(line.A.Y, line.B.Y) - 50), new Point2d(line.A.X, Math.Max(line.A.Y, line.B.Y) + 50));
            }

            var minX = Math.Min(line.A.X, line.B.X) - 50;
            var maxX = Math.Max(line.A.X, line.B.X) + 50;
            return new Line2d(new Point2d(minX, line.A.Y + (minX - line.A.X) * slope), new Point2d(maxX, line.A.Y + (maxX - line.A.X) * slope));
        }

        #endregion

        #region Properties

        public Guid NeighboringEntityId => _neighboringEntity;

        public override ControlPositionerType ControlType => ControlPositionerType.Tangent;

        /// <summary>
        /// No variable drives this adjuster, and the value it passes to the base is always 0.
        /// </summary>
        public override bool UsesVariable => false;

        #endregion
    }
}
