/*
 * Rounds the corner where two neighboring line or poly entities meet at a connecting point by
 * inserting an arc entity of a given radius. EnhanceEntities reads the radius from the
 * measured-length manager and records it in EvaluatedValue. It then finds the arc center by
 * intersecting copies of both neighbors shifted by the radius, trims each neighbor back to its
 * tangent point, and adds the arc and two transient points. GetBounds and GetArcRadius estimate
 * the same radius without building anything, and both fall back to DefaultRadius for values under
 * 1e-05.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Templates.Engine.Utilities;
using Templates.Engine.Variables;

namespace Templates.Engine.Controls.Enhancers
{
    using Properties = Templates.Engine.Properties.Resources;

    /// <summary>
    /// An enhancer that creates a fillet out of an arc or a line
    /// </summary>
    [Serializable]
    [DataContract]
    [Obfuscation(Exclude = true)]
    public class ArcFilletEnhancer : Enhancer
    {
        /// <summary>
        /// The default arc fillet's radius to be used when the underlying variable 
        /// is linked to an invalid length variable.
        /// </summary>
        public const double DefaultRadius = .5;

        /// <inheritdoc/>
        public ArcFilletEnhancer(Guid neighboringEntityId1, Guid neighboringEntityId2,
            Guid connectingPointId, string variableName, double value)
            : base(neighboringEntityId1, neighboringEntityId2, connectingPointId, variableName, value) { }

        /// <summary>
        /// The control type
        /// </summary>
        [Browsable(false)]
        public override ControlPositionerType ControlType => ControlPositionerType.Fillet;

        /// <summary>
        /// Gets the rectangular bounds around the arc fillet
        /// </summary>
        /// <param name="pattern">The pattern with which to pull class members</param>
        [SuppressMessage("ReSharper", "ClassCanBeSealed.Global")]
        public override RectangularBounds GetBounds(TemplatePattern pattern)
        {
            // The radius is chosen in this order: the value cached by the last EnhanceEntities run
            // once variables are applied, then the fixed Value when no variable is named,
            // otherwise an estimate from the neighbors.
            double value;
            if (pattern.VariablesApplied)
                value = EvaluatedValue;
            else if (string.IsNullOrEmpty(VariableName))
                value = Value;
            else
            {
                // First throws if either neighbor is missing, and the cast throws if it is not
                // continuous. The shorter arc length is the estimate; for example, neighbors of
                // length 3 and 1.2 give 1.2.
                var c0 = (ContinuousEntity)pattern.Entities.First(e => e.PersistentId == NeighboringEntityId1);
                var c1 = (ContinuousEntity)pattern.Entities.First(e => e.PersistentId == NeighboringEntityId2);
                value = Math.Min(c0.GetArcLength(), c1.GetArcLength());
            }

            // Negative or near-zero values fall back to 0.5, so the box is never a single point.
            if (value < 1e-05)
                value = DefaultRadius;

            var point = pattern.TemplatePoints[ConnectingPointId];
            // Size of the bounding box is 2x larger than arc's radius
            return new RectangularBounds(new Point2d(point.X + value, point.Y + value),
                new Point2d(point.X - value, point.Y - value));
        }

        internal override void EnhanceEntities(EntityCollection entities, TemplatePointDictionary points,
            MeasuredValueHelper helper)
        {
            // The radius is resolved through the measured-length manager for this pattern, so a
            // measured-length variable can drive it.
            var radius = helper.MeasuredLengths.GetControlValue(helper.PatternId, this);

            // This is stored before the zero check, so GetBounds and GetArcRadius see the radius
            // even when no fillet is made.
            EvaluatedValue = radius;
            // A radius that is negative or below 1e-05 makes no fillet: the connecting point's
            // measured length is updated with no entity, and the neighbors are left untouched.
            if (radius < 0 || Math.Abs(radius) < .00001)
            {
                helper.MeasuredLengths.TryUpdateWithNoEntity(helper.PatternId, ConnectingPointId, PermissionLevel.Public);
                return;
            }

            // ArcFilletEnhancer only supports adding an ArcEntity
            var n1isLine = true;
            var n2isLine = true;
            PolyEntity n1poly = null, n2poly = null;
            var n1 = entities.First(e => e.PersistentId == NeighboringEntityId1);
            var n2 = entities.First(e => e.PersistentId == NeighboringEntityId2);
            // Each neighbor must be a LineEntity or a PolyEntity, and any other type throws; a
            // poly is treated as the straight segment from its start to its end.
            var n1line = n1 as LineEntity;
            if (n1line == null)
            {
                n1isLine = false;
                if ((n1poly = n1 as PolyEntity) == null)
                    throw new ArgumentException(Properties.EnhancerErrorInvalidNeighborType);
            }

            var n2line = n2 as LineEntity;
            if (n2line == null)
            {
                n2isLine = false;
                if ((n2poly = n2 as PolyEntity) == null)
                    throw new ArgumentException(Properties.EnhancerErrorInvalidNeighborType);
            }

            var line0 = n1isLine ? n1line.Geometry : new Line2d(n1poly.Start, n1poly.End);
            var line1 = n2isLine ? n2line.Geometry : new Line2d(n2poly.Start, n2poly.End);
            var point = points[ConnectingPointId];
            // This tests which end of each neighbor lies at the connecting point (within 1e-12),
            // so end0 and end1 become the far ends.
            bool line0AIsCp = line0.A.IsWithinCircle(point, 1e-12), line1AIsCp = line1.A.IsWithinCircle(point, 1e-12);
            var end0 = line0AIsCp ? line0.B : line0.A;
            var end1 = line1AIsCp ? line1.B : line1.A;
            var distance = end0.DistanceTo(end1);
            // Each offset is the neighbor's unit direction turned by Rotate(0, -1) and scaled to
            // the radius. If adding it moves the far end away from the other neighbor's far end,
            // it is turned by Rotate(-1, 0) instead.
            var offset0 = (line0.B - line0.A).Unit().Rotate(0, -1) * radius;
            var offset1 = (line1.B - line1.A).Unit().Rotate(0, -1) * radius;
            if ((end0 + offset0).DistanceTo(end1) > distance)
                offset0 = offset0.Rotate(-1, 0);
            if ((end1 + offset1).DistanceTo(end0) > distance)
                offset1 = offset1.Rotate(-1, 0);
            // Both neighbors are shifted by their offsets, and the crossing of the shifted
            // segments is taken as the arc center. If they do not cross within both segments, no
            // fillet fits and an InvalidOperationException is thrown.
            var o0Line = new Line2d(end0 + offset0, point + offset0);
            var o1Line = new Line2d(end1 + offset1, point + offset1);

            var result = o0Line.Intersection(o1Line, out var center);
            if (result != IntersectionCode.OnAandB)
                throw new InvalidOperationException(Properties.EnhancerErrorNoCenter);

            // The tangent points are the center moved by each offset turned with Rotate(-1, 0);
            // endA belongs to neighbor1 and endB to neighbor2.
            var endA = center + offset0.Rotate(-1, 0);
            var endB = center + offset1.Rotate(-1, 0);
            var swapped = false;
            // When the neighbors share no same-indexed endpoint, the net angle change from the far
            // ends to the tangent points is checked. If it exceeds π, the ends are swapped for
            // building the arc and swapped back after it is added.
            if (line0.A != line1.A && line0.B != line1.B)
                if (Math.Abs(EngineUtilities.GetNetAngleChange(end0 == line0.A ? end0 : end1,
                    end0 == line0.A ? end1 : end0, endA, endB)) > Math.PI)
                {
                    swapped = true;
                    SwapPoints(ref endA, ref endB);
                }

            var geo = new Arc2d(endA, center, endB);
            // An arc whose middle lies farther from the connecting point than its center does is
            // rebuilt with the extra false argument.
            var mid = geo.Middle;
            if (mid.DistanceTo(point) > center.DistanceTo(point))
                geo = new Arc2d(endA, center, endB, false);
            // The arc copies its layer, secondary layers and seam from neighbor1, and starts with
            // no dynamic entities.
            var newArc = new ArcEntity(n1.Layer, n1.SecondaryLayers, geo, n1isLine ? n1line.Seam : n1poly.Seam,
                new ReadOnlyCollection<DynamicEntity>(new List<DynamicEntity>()));
            entities.Add(newArc);
            // After this call, the connecting point's measured length refers to the new arc.
            helper.MeasuredLengths.TryUpdate(helper.PatternId, ConnectingPointId, newArc,
                PermissionLevel.Public);
            // This restores endA as neighbor1's tangent point before the neighbors are trimmed.
            if (swapped)
                SwapPoints(ref endA, ref endB);
            // Each neighbor keeps its far end and has its connecting-point end replaced by its
            // tangent point, so a poly becomes a two-point poly.
            Entity nent0;
            if (n1isLine)
                nent0 = n1line.With(geometry: new Line2d(line0AIsCp ? endA : line0.A, line0AIsCp ? line0.B : endA));
            else
                nent0 = n1poly.With(geometry: new Poly2d(new[]
                {
                    line0AIsCp ? endA : line0.A,
                    line0AIsCp ? line0.B : endA
                }));
            Entity nent1;
            if (n2isLine)
                nent1 = n2line.With(geometry: new Line2d(line1AIsCp ? endB : line1.A, line1AIsCp ? line1.B : endB));
            else
                nent1 = n2poly.With(geometry: new Poly2d(new[]
                {
                    line1AIsCp ? endB : line1.A,
                    line1AIsCp ? line1.B : endB
                }));

            entities.ReplaceEntity(n1, nent0);
            entities.ReplaceEntity(n2, nent1);
            // Transient points are placed at the tangent points and mapped to the new arc's start
            // and end.
            points.Add(new TemplatePoint(endA, null, null, null,
                new EntityMapCollection(new PointEntityMap(newArc.PersistentId, EntityPointRelationship.StartPoint)),
                isTransient: true));
            points.Add(new TemplatePoint(endB, null, null, null,
                new EntityMapCollection(new PointEntityMap(newArc.PersistentId, EntityPointRelationship.EndPoint)),
                isTransient: true));
        }

        private static void SwapPoints(ref Point2d a, ref Point2d b)
        {
            var old = a;
            a = b;
            b = old;
        }

        /// <summary>
        /// Returns the radius of the fillet
        /// </summary>
        public double GetArcRadius(TemplatePattern pattern, VariableCollection variables)
        {
            // This makes the same choice as GetBounds, except that a named variable that is
            // missing or cannot be evaluated gives DefaultRadius instead of a neighbor estimate.
            double value;
            if (pattern.VariablesApplied)
                value = EvaluatedValue;
            else if (string.IsNullOrEmpty(VariableName))
                value = Value;
            else
                value = variables.TryGetVariableByName(VariableName, out var v) && v.CanEvaluateValue
                    ? EngineUtilities.GetControlValue(variables, this)
                    : DefaultRadius;

            // For example, an evaluated 0 or -2 becomes 0.5.
            if (value < 1e-05)
                value = DefaultRadius;

            return value;
        }

        /// <inheritdoc/>
        public override Enhancer With(Guid? neighbor1Id = null, Guid? neighbor2Id = null, Guid? connectingPointId = null,
            string variableName = null, double? value = null) =>
            new ArcFilletEnhancer(neighbor1Id ?? NeighboringEntityId1,
                neighbor2Id ?? NeighboringEntityId2,
                connectingPointId ?? ConnectingPointId,
                variableName ?? VariableName,
                value ?? Value);
    }
}
