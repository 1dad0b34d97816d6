/*
 * Defines an anchor that describes repeated marks (points, circles or lines) placed along a parent
 * continuous entity, serializable as a data contract. Within this class, values are assigned only
 * in the constructor; With, Clone, ReverseAnchor and Scale all return new instances built through
 * it. GetAnchorPoints turns the count and end distances into distances and positions along the
 * parent, and GetAnchorPrimitives turns those positions into point, circle or line entities. A
 * lazily built static map lists which process types each anchor shape accepts. Equality comes in
 * two forms: == compares with a 1e-05 tolerance and by layer Id, while Equals and GetHashCode use
 * each field's own equality.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting;
using Quaneren.Core.Entities.Cycles;
using Quaneren.Core.Plotting.Sorting;

namespace Quaneren.Core.Entities.Anchors
{
    /// <summary>
    /// Represents one anchor assigned to another entity.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://quaneren.com/xml/entities")]
    [Obfuscation(Exclude = true)]
    public sealed class Anchor : DynamicEntity, IEquatable<Anchor>
    {
        /// <summary>
        /// The DataMember Order values, not declaration order, set the serialized order:
        /// EntityType, Layer, Count, Radius, Length, DistanceFromStart, DistanceFromEnd.
        /// </summary>
        [DataMember(Name = "Layer", Order = 20)]
        private Layer _layer;

        [DataMember(Name = "EntityType", Order = 10)]
        private AnchorEntityType _entityType;

        [DataMember(Name = "Radius", Order = 40)]
        private PositiveDouble _radius;

        [DataMember(Name = "Length", Order = 50)]
        private PositiveDouble _length;

        [DataMember(Name = "DistanceFromStart", Order = 60)]
        private NonnegativeDouble _distanceFromStart;

        [DataMember(Name = "DistanceFromEnd", Order = 70)]
        private NonnegativeDouble _distanceFromEnd;

        /// <summary>
        /// A value of 1 takes the centering branch in GetAnchorPoints; any other value goes to
        /// evenly spaced distances.
        /// </summary>
        [DataMember(Name = "Count", Order = 30)]
        private int _count;

        /// <summary>
        /// Cache for CompatibilityMap; it stays null until the getter first runs and is not a data
        /// member, so it is never serialized.
        /// </summary>
        private static Dictionary<AnchorEntityType, List<ProcessType>> _compatibilityMap;

        public Layer Layer => _layer;

        public AnchorEntityType EntityType => _entityType;

        public PositiveDouble Radius => _radius;

        public PositiveDouble Length => _length;

        public NonnegativeDouble DistanceFromStart => _distanceFromStart;

        public NonnegativeDouble DistanceFromEnd => _distanceFromEnd;

        public int Count => _count;

        /// <summary>
        /// Initializes a new instance of the <see cref="Anchor" /> class.
        /// </summary>
        /// <param name="layer">The layer to draw with.</param>
        /// <param name="entityType">Type of the entity.</param>
        /// <param name="anchorCount">The anchor count.</param>
        /// <param name="radius">The radius.</param>
        /// <param name="length">The length.</param>
        /// <param name="distanceFromStart">The distance from start.</param>
        /// <param name="distanceFromEnd">The distance from end.</param>
        public Anchor(Layer layer, AnchorEntityType entityType, int anchorCount,
            PositiveDouble radius, PositiveDouble length,
            NonnegativeDouble distanceFromStart,
            NonnegativeDouble distanceFromEnd)
        {
            _layer = layer;
            _entityType = entityType;
            _count = anchorCount;
            _radius = radius;
            _length = length;
            _distanceFromStart = distanceFromStart;
            _distanceFromEnd = distanceFromEnd;
        }

        /// <summary>
        /// Creates a new instance copying all the property values from this instance,
        /// replacing any property values provided.
        /// </summary>
        /// <param name="layer">if set to not <c>null</c> will new this.Layer value.</param>
        /// <param name="entityType">if set to not <c>null</c> will new this.EntityType value.</param>
        /// <param name="anchorCount">if set to not <c>null</c> will new this.Count value.</param>
        /// <param name="radius">The new this.Radius value.</param>
        /// <param name="length">The new this.Length value.</param>
        /// <param name="distanceFromStart">The new this.DistanceFromStart value.</param>
        /// <param name="distanceFromEnd">The new this.DistanceFromEnd value.</param>
        /// <returns>Entities.Anchor.</returns>
        public Anchor With(Layer layer = null, AnchorEntityType? entityType = null, int? anchorCount = null,
            PositiveDouble? radius = null, PositiveDouble? length = null, NonnegativeDouble? distanceFromStart = null,
            NonnegativeDouble? distanceFromEnd = null)
        {
            // Each null argument falls back to this instance's value, so With cannot set Layer to
            // null; e.g. With(anchorCount: 3) copies everything but Count.
            return new Anchor(layer ?? this.Layer, entityType ?? this.EntityType, anchorCount ?? this.Count,
                radius ?? this.Radius, length ?? this.Length, distanceFromStart ?? this.DistanceFromStart,
                distanceFromEnd ?? this.DistanceFromEnd);
        }

        /// <summary>
        /// Returns the compatibility map for which <see cref="ProcessType" /> works with which <see cref="AnchorEntityType" />.
        /// </summary>
        /// <value>The compatibility map.</value>
        public static Dictionary<AnchorEntityType, List<ProcessType>> CompatibilityMap
        {
            get
            {
                // After the first call the same dictionary and list objects are returned, so a
                // caller that edits them changes the map for every later caller.
                if (_compatibilityMap != null)
                {
                    return _compatibilityMap;
                }

                var line = new List<ProcessType>
                {
                    ProcessType.Cut,
                    ProcessType.Mark,
                    ProcessType.Inkjet,
                    ProcessType.Reference,
                    ProcessType.Crease,
                    ProcessType.Print,
                };

                // Points accept Drill and Punch but not Cut or Crease, unlike the line and circle
                // lists, which hold the same six process types.
                var point = new List<ProcessType>
                {
                    ProcessType.Mark,
                    ProcessType.Inkjet,
                    ProcessType.Drill,
                    ProcessType.Punch,
                    ProcessType.Reference,
                    ProcessType.Print,
                };

                var circle = new List<ProcessType>
                {
                    ProcessType.Cut,
                    ProcessType.Mark,
                    ProcessType.Inkjet,
                    ProcessType.Reference,
                    ProcessType.Crease,
                    ProcessType.Print,
                };
                _compatibilityMap = new Dictionary<AnchorEntityType, List<ProcessType>>
                {
                    { AnchorEntityType.Point, point },
                    { AnchorEntityType.Circle, circle },
                    { AnchorEntityType.Line, line },
                };

                return _compatibilityMap;
            }
        }

        /// <summary>
        /// Clones this instance with the same values, but a new Id.
        /// </summary>
        /// <returns>Entities.Anchor.</returns>
        public Anchor Clone()
        {
            return new Anchor(this.Layer, EntityType, Count, Radius, Length, DistanceFromStart, DistanceFromEnd);
        }

        /// <summary>
        /// Reverses the anchor so the distance from start and end are swapped.
        /// </summary>
        /// <returns>Entities.Anchor.</returns>
        public Anchor ReverseAnchor()
        {
            // Swaps the two distances and keeps all other values, e.g. start 10 and end 30 become
            // start 30 and end 10.
            return With(distanceFromStart: DistanceFromEnd, distanceFromEnd: DistanceFromStart);
        }

        /// <summary>
        /// Gets the anchor primitives.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <returns>IEnumerable&lt;Entity&gt;.</returns>
        public IEnumerable<Entity> GetAnchorPrimitives(ContinuousEntity parent)
        {
            return GetAnchorPrimitives(parent, this);
        }

        /// <summary>
        /// Gets the anchor primitives.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="anchor">The anchor.</param>
        /// <returns>IEnumerable&lt;Entity&gt;.</returns>
        public static IEnumerable<Entity> GetAnchorPrimitives(ContinuousEntity parent, Anchor anchor)
        {
            // This is an iterator, so nothing runs, including the type check below, until the
            // result is enumerated; with no anchor points the unknown-type exception is never
            // thrown.
            var anchorPoints = GetAnchorPoints(parent, anchor);
            if (anchor.EntityType != AnchorEntityType.Line)
            {
                foreach (var anchorPoint in anchorPoints)
                {
                    switch (anchor.EntityType)
                    {
                        case AnchorEntityType.Circle:
                            // Each circle is centered on its anchor point, uses the anchor radius
                            // and a clockwise direction, and has no extra layers or dynamic
                            // entities.
                            yield return new CircleEntity(anchor.Layer, new List<Layer>().AsReadOnly(),
                                new Circle2d(anchorPoint.Point, anchor.Radius, CircularDirection.Clockwise),
                                null, new List<DynamicEntity>().AsReadOnly());
                            break;
                        case AnchorEntityType.Point:
                            // The anchor radius is wrapped as a NonnegativeDouble with tolerance
                            // 1e-05 and passed to the PointEntity constructor.
                            yield return new PointEntity(anchor.Layer, new List<Layer>().AsReadOnly(),
                                anchorPoint.Point, 0, new NonnegativeDouble(anchor.Radius, 1e-05), "");
                            break;
                        default:
                            throw new ArgumentOutOfRangeException(nameof(anchor), anchor, @"Unknown anchor type.");
                    }
                }
            }
            else
            {
                // The parent builds lines of anchor.Length at the anchor points; each line is
                // emitted with an Extend seam on the default layer with value 0.
                var lines = parent.GetLinesAtAnchorPoints(anchorPoints, anchor.Length);
                foreach (var line in lines)
                {
                    var seam = new Seam(Core.Layer.DefaultLayer, 0, SeamStyle.Extend);
                    yield return new LineEntity(anchor.Layer, new List<Layer>().AsReadOnly(), line, seam,
                        new List<DynamicEntity>().AsReadOnly());
                }
            }
        }

        public static IEnumerable<AnchorPoint> GetAnchorPoints(ContinuousEntity parent, Anchor anchor)
        {
            if (anchor.Count == 1)
            {
                // With a single anchor, the free arc between the two end distances is split
                // evenly, so the anchor sits midway between them. Example: arc 100, start 10, end
                // 30 gives remaining 60, extra 30, start distance 40.
                var parentArcLength = parent.GetArcLength();
                var remainingArcLength = parentArcLength - (anchor.DistanceFromStart + anchor.DistanceFromEnd);
                var extraCenteringStartDistance = remainingArcLength / 2D;
                // MinMax is applied with bounds 0 and the arc length, which matters when the end
                // distances add up to more than the arc and the remaining length is negative.
                var startDistance = (anchor.DistanceFromStart + extraCenteringStartDistance).MinMax(0, parentArcLength);
                var onlyAnchorPoint = new List<AnchorPoint>()
                {
                    new AnchorPoint(startDistance, parent.GetPointAtDistance(startDistance))
                };
                return onlyAnchorPoint;
            }

            // Any count other than 1, including 0 or negative, is handed to
            // GetEvenlySpacedDistances, which is also told whether the parent's start and end
            // points coincide.
            var distances = ContinuousEntity.GetEvenlySpacedDistances(ContinuousEntity.AreStartAndEndPointSame(parent),
                parent.GetArcLength(), anchor.Count, anchor.DistanceFromStart, anchor.DistanceFromEnd);

            // Select is lazy, so GetPointAtDistance runs again each time the result is enumerated.
            var anchorPoints = distances.Select(d => new AnchorPoint(d, parent.GetPointAtDistance(d)));
            return anchorPoints;
        }

        public override bool IsPathEligible(PerimeterPathOptions perimeterPathOptions)
        {
            // Anchors are never path eligible, whatever the options.
            return false;
        }

        /// <inheritdoc />
        public override DynamicEntity Scale(double scaleFactor)
        {
            // A zero or negative factor leaves the anchor unscaled and returns a copy.
            if (scaleFactor <= 0D)
            {
                return this.Clone();
            }

            // Count is kept while the radius, length and distances are multiplied, e.g. factor 2
            // turns radius 1.5 and start distance 10 into 3 and 20.
            var result = new Anchor(this.Layer, EntityType, Count, new PositiveDouble(Radius * scaleFactor),
                new PositiveDouble(Length * scaleFactor),
                new NonnegativeDouble(DistanceFromStart * scaleFactor, 1e-05),
                new NonnegativeDouble(DistanceFromEnd * scaleFactor, 1e-05));
            return result;
        }

        public static bool operator ==(Anchor a1, Anchor a2)
        {
            // If both are null, or both are same instance, return true.
            if (ObjectExtensions.References(a1, a2))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (a1 is null)
            {
                return false;
            }

            if (a2 is null)
            {
                return false;
            }

            // Layers are matched by Id and doubles within 1e-05, which is looser than
            // Equals(Anchor), where the layer and each value use their own Equals.
            return a1.Layer.Id == a2.Layer.Id
                && a1.EntityType == a2.EntityType
                && a1.Count == a2.Count
                && Math.Abs(a1.Length - a2.Length) < 1e-05
                && Math.Abs(a1.Radius - a2.Radius) < 1e-05
                && Math.Abs(a1.DistanceFromStart - a2.DistanceFromStart) < 1e-05
                && Math.Abs(a1.DistanceFromEnd - a2.DistanceFromEnd) < 1e-05;
        }

        public static bool operator !=(Anchor a1, Anchor a2)
        {
            return !(a1 == a2);
        }

        public bool Equals(Anchor other)
        {
            // This goes through the overloaded == operator, which treats two nulls as equal, so a
            // null other returns false here.
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Equals(this.Layer, other.Layer)
                && EntityType == other.EntityType
                && Radius.Equals(other.Radius)
                && Length.Equals(other.Length)
                && DistanceFromStart.Equals(other.DistanceFromStart)
                && DistanceFromEnd.Equals(other.DistanceFromEnd)
                && this.Count == other.Count;
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj is Anchor anchor)
            {
                return Equals(anchor);
            }

            return false;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // In the unchecked block the multiply-by-397 and XOR chain wraps on overflow; a
                // null layer contributes 0, and the fields used are the same as in Equals(Anchor).
                var hashCode = this.Layer == null ? 0 : this.Layer.GetHashCode();
                hashCode = (hashCode * 397) ^ (int)EntityType;
                hashCode = (hashCode * 397) ^ Radius.GetHashCode();
                hashCode = (hashCode * 397) ^ Length.GetHashCode();
                hashCode = (hashCode * 397) ^ DistanceFromStart.GetHashCode();
                hashCode = (hashCode * 397) ^ DistanceFromEnd.GetHashCode();
                hashCode = (hashCode * 397) ^ Count;
                return hashCode;
            }
        }
    }
}
