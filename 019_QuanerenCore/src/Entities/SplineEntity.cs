/*
 * Wraps a Spline2d as a drawable entity with a seam, dynamic entities and notches. A spline can be
 * built from control points, from a Spline2d, or from a PolyEntity's points. Serialization stores
 * the closure before the points, so that the spline can be rebuilt with the right closure. The
 * seam outline is built on first use and cached in _seamEntity, which Transform and Reverse clear
 * whenever the geometry changes. The spline can also be simplified into line and polyline
 * entities, checked against a minimum size, and repaired by dropping control points that lie too
 * close together.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;

namespace Quaneren.Core.Entities
{
    /// <summary>
    /// Smooth curve through its control points, held as a Spline2d. The control points are the
    /// points the curve passes through; a closed spline joins its last point back to the first.
    /// </summary>
    [Serializable]
    [DataContract(Name = "Spline", Namespace = "http://quaneren.com/xml/entities")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    [Obfuscation(Exclude = true)]
    public class SplineEntity : CurveGroupEntity
    {
        private Spline2d _geometry;
        /// <summary>
        /// Cache for GetSeamEntity. Transform and Reverse clear it. It is not serialized, so an
        /// entity that has been read back builds it again.
        /// </summary>
        [NonSerialized] private ContinuousEntity _seamEntity;

        public SplineEntity(Layer layer, ReadOnlyCollection<Layer> secondaryLayers, Spline2d spline,
                            Seam seam = null, ReadOnlyCollection<DynamicEntity> dynamicEntities = null,
                            ExtensionStyleContainer extensionStyles = null, int order = -1, Guid? persistentId = null,
                            string partTemplateId = null, bool excludeFromPerimeter = false)
            : base(layer, secondaryLayers, seam, dynamicEntities ?? EmptyDynamicEntityCollection, extensionStyles, order,
                   persistentId, partTemplateId, excludeFromPerimeter)
        {
            // The given Spline2d is kept as it is, not copied; only the copy constructor makes its
            // own copy of the source's spline.
            _geometry = spline;
            UpdateNotchesFromGeometryChange();
        }

        public SplineEntity(Layer layer, ReadOnlyCollection<Layer> secondaryLayers, IEnumerable<Point2d> points, bool isClosed,
                            Seam seam = null, ReadOnlyCollection<DynamicEntity> dynamicEntities = null,
                            ExtensionStyleContainer extensionStyles = null, int order = -1, Guid? persistentId = null,
                            string partTemplateId = null, bool excludeFromPerimeter = false)
            : this(layer, secondaryLayers, new Spline2d(points, isClosed), seam, dynamicEntities, extensionStyles, order,
                   persistentId, partTemplateId, excludeFromPerimeter)
        {
        }

        public SplineEntity(SplineEntity source)
            : base(source)
        {
            _geometry = new Spline2d(source._geometry);
            UpdateNotchesFromGeometryChange();
        }

        /// <summary>
        /// A spline through the polyline's points, closed when the polyline is.
        /// </summary>
        public SplineEntity(PolyEntity poly)
            : this(poly.Layer, poly.SecondaryLayers, poly.Points, poly.IsClosed, poly.Seam, poly.DynamicEntities,
                   poly.ExtensionStyles, poly.Order, poly.PersistentId, poly.PartTemplateId, poly.ExcludeFromPerimeter)
        {
        }

        public Spline2d Geometry => _geometry;

        public SplineEntity WithGeometry(Spline2d geometry) => With(geometry: geometry);

        public override Curve2d Curve => _geometry;

        public override bool IsClosed => _geometry.IsClosed;

        /// <summary>
        /// The points the spline passes through.
        /// </summary>
        public IEnumerable<Point2d> ControlPoints => _geometry.ControlPoints.ToList().AsReadOnly();

        /// <summary>
        /// GetControlPointCount is read for the display string instead of enumerating
        /// ControlPoints.
        /// </summary>
        private string DebuggerDisplay => $"<Spline Points:{_geometry.GetControlPointCount()} Closed:{IsClosed}>";

        #region Serialization

        /// <summary>
        /// Order 1 makes this member read after the closure flag. The setter builds the spline from
        /// the stored points with the closure that was read just before.
        /// </summary>
        [DataMember(Name = "ControlPoints", Order = 1)]
        private IEnumerable<Point2d> SerializableControlPoints
        {
            get => ControlPoints;
            set => _geometry = new Spline2d(value, _isClosedOnRead);
        }

        /// <summary>
        /// Read before the points, so the spline is rebuilt with the right closure.
        /// </summary>
        [DataMember(Name = "IsClosed", Order = 0)]
        private bool SerializableIsClosed
        {
            // Writing reports the current closure. Reading only records the value, because the
            // spline cannot be built before its points arrive.
            get => IsClosed;
            set => _isClosedOnRead = value;
        }

        /// <summary>
        /// Holds the closure read from storage until the control points setter uses it.
        /// </summary>
        [NonSerialized] private bool _isClosedOnRead;

        #endregion

        public override bool EqualWithTolerance(ContinuousEntity other, double tolerance = 0.011)
        {
            // Only another SplineEntity can be equal.
            return other is SplineEntity otherSpline && _geometry.EqualWithTolerance(otherSpline._geometry, tolerance);
        }

        public override RectangularBounds GetBounds() => _geometry.GetBounds();

        public override Line2d GetPerpendicularLineAtPoint(Point2d point, double length)
        {
            return _geometry.GetPerpendicularLineAtPoint(point, length);
        }

        public override CurveGroupEntity WithCurves(CurveGroup2d curve)
        {
            // A Spline2d is used as given. Any other curve group must be a BezierGroup2d, which is
            // wrapped with this spline's closure; any other kind throws on the cast.
            return With(geometry: curve as Spline2d ?? new Spline2d((BezierGroup2d)curve, IsClosed));
        }

        /// <summary>
        /// Straight runs become lines and the rest polylines, each carrying the dynamic entities
        /// that fall in its share of the length.
        /// </summary>
        public override IEnumerable<ContinuousEntity> GetSimpleEntities(PositiveDouble maximumDeviation)
        {
            var simpleGeometries = _geometry.GetSimpleGeometries(maximumDeviation).ToList();
            // The total counts line and polyline lengths only. Geometries of any other kind count
            // as zero and produce no entity below.
            var totalLength = simpleGeometries.Sum(g => g is Line2d line ? line.Length : g is Poly2d poly ? poly.GetArcLength() : 0.0);

            // from and to are fractions of the total length, so each piece takes its share of the
            // dynamic entities. For a line of length 2 followed by a polyline of length 6, the
            // line gets 0 to 0.25 and the polyline 0.25 to 1.
            var from = 0.0;
            foreach (var geometry in simpleGeometries)
            {
                switch (geometry)
                {
                    case Line2d line:
                        var toLine = from + line.Length / totalLength;
                        // Every piece keeps this entity's seam, extension styles, order and
                        // persistent id.
                        yield return new LineEntity(Layer, SecondaryLayers, line, Seam,
                            GetUpdatedDynamicEntities(new OpenBInterval<double>(from, toLine)).ToList().AsReadOnly(),
                            ExtensionStyles, Order, PersistentId);
                        from = toLine;
                        break;
                    case Poly2d poly:
                        var toPoly = from + poly.GetArcLength() / totalLength;
                        yield return new PolyEntity(Layer, SecondaryLayers, poly, Seam,
                            GetUpdatedDynamicEntities(new OpenBInterval<double>(from, toPoly)).ToList().AsReadOnly(),
                            ExtensionStyles, Order, PersistentId);
                        from = toPoly;
                        break;
                }
            }
        }

        public override bool Transform(ITransform2d tm)
        {
            var result = _geometry.Transform(tm);
            // The transformed geometry is assumed to stay a Spline2d. The cached seam outline is
            // dropped because it was offset from the old shape.
            _geometry = (Spline2d)result.Result;
            _seamEntity = null;
            UpdateNotchesFromGeometryChange();
            RaisePropertyChanged();
            return result.IsExact;
        }

        public override void Reverse()
        {
            // The cache is cleared for the same reason as in Transform.
            _geometry = (Spline2d)_geometry.Reverse();
            _seamEntity = null;

            // The seam is only reversed when its two end styles differ.
            if (HasSeam && _seam.StartStyle != _seam.EndStyle)
            {
                _seam = _seam.Reverse();
            }

            // Dynamic entities are mirrored along the arc length, which a reversal leaves
            // unchanged.
            ReverseDynamicEntities(_geometry.GetArcLength());
        }

        public override void ReverseForFlip() => Reverse();

        /// <summary>
        /// The seam outline is the spline offset by the seam width, built once and kept until the
        /// geometry changes.
        /// </summary>
        public override ContinuousEntity GetSeamEntity()
        {
            if (!HasSeam)
            {
                // Without a seam, the result is a new entity over the same Spline2d instance. It
                // keeps the seam, dynamic entities, extension styles and order.
                return new SplineEntity(Layer, SecondaryLayers, _geometry, _seam, DynamicEntities, ExtensionStyles, Order);
            }

            if (_seamEntity == null)
            {
                // The offset is treated as open when the ends are farther apart than
                // JoinTolerance. The new spline still takes this entity's IsClosed flag.
                var isOpen = !Start.IsWithinCircle(End, JoinTolerance);
                var expanded = _geometry.Expand(Seam.Width, isOpen);
                // The outline goes on the seam's layer, with no seam and no dynamic entities of
                // its own.
                _seamEntity = new SplineEntity(Seam.Layer, SecondaryLayers, new Spline2d(expanded, IsClosed), null,
                                               EmptyDynamicEntityCollection, ExtensionStyles);
            }
            return _seamEntity;
        }

        public override ContinuousEntity WithHeelExtension(double extensionLength)
            => ExtendedEntity(_geometry.WithHeelExtension(extensionLength));

        public override ContinuousEntity WithToeExtension(double extensionLength)
            => ExtendedEntity(_geometry.WithToeExtension(extensionLength));

        public override ContinuousEntity WithExtensions(double heelExtension, double toeExtension)
            => ExtendedEntity(_geometry.WithExtensions(heelExtension, toeExtension));

        /// <summary>
        /// An extended spline is no longer closed; it keeps its Bezier segments as they are.
        /// </summary>
        private ContinuousEntity ExtendedEntity(ContinuousGeometry geometry)
        {
            // The extended geometry is assumed to be a BezierGroup2d.
            return With(geometry: new Spline2d((BezierGroup2d)geometry, false));
        }

        protected override bool IsValidWithMinimum(double minimumLength)
        {
            // Fewer than three control points are never valid.
            if (_geometry.GetControlPointCount() < 3)
            {
                return false;
            }
            // A spline whose ends lie apart by at least the minimum is valid at any length. When
            // the ends meet, as in a closed loop, the arc length must reach the minimum.
            return !Start.IsWithinCircle(End, minimumLength) || GetArcLength() >= minimumLength;
        }

        /// <summary>
        /// Drops through points closer than 0.0195 to their neighbour; too few points left means the
        /// entity is removed (null).
        /// </summary>
        public override bool TryRepairEntity(out ContinuousEntity repairedEntity)
        {
            var points = ControlPoints.ToList();
            // Each point is compared with the last kept point, not with its original neighbour.
            // For (0,0), (0.01,0), (1,0), (2,0), the second point is dropped, and three points
            // remain to form a new spline.
            var kept = new List<Point2d> { points[0] };
            foreach (var point in points.Skip(1))
            {
                if (point.DistanceTo(kept.Last()) >= 0.0195)
                {
                    kept.Add(point);
                }
            }

            // When nothing is dropped, the entity itself is handed back and the method returns
            // false, meaning no repair was made.
            if (kept.Count == points.Count)
            {
                repairedEntity = this;
                return false;
            }

            // A repair always returns true, even when it removes the entity by handing back null.
            repairedEntity = kept.Count >= 3 ? With(geometry: new Spline2d(kept, IsClosed)) : null;
            return true;
        }

        /// <summary>
        /// A clone keeps the persistent id.
        /// </summary>
        public override Entity Clone() => MakeClonedEntity(PersistentId);

        /// <summary>
        /// The pieces of a split of this spline, less the spline pieces shorter than 0.0195 (the
        /// smallest element length), which a split at or next to an end leaves behind; other
        /// entities pass through, as BezierGroupEntity's does for its kind.
        /// </summary>
        public IEnumerable<Entity> OptimizeSplitResultsForTolerance(IEnumerable<Entity> splitResults)
            => splitResults.Where(e => !(e is SplineEntity spline) || spline.GetArcLength() >= 0.0195).ToList();


        /// <summary>
        /// The geometry and seam are both copied, so the clone shares neither with this entity.
        /// </summary>
        protected override Entity MakeClonedEntity(Guid persistentId)
            => With(geometry: new Spline2d(_geometry), persistentId: persistentId, seam: Seam?.Clone());

        /// <summary>
        /// The current geometry, seam, dynamic entities, extension styles and perimeter flag are
        /// carried over. Null arguments fall back to this entity's values.
        /// </summary>
        public override Entity With(Layer layer = null, ReadOnlyCollection<Layer> secondaryLayers = null, int? order = null,
                                    Guid? persistentId = null, string partTemplateId = null)
            => With(layer, secondaryLayers, _geometry, order, Seam, DynamicEntities, ExtensionStyles, persistentId,
                    partTemplateId, ExcludeFromPerimeter);

        /// <summary>
        /// Secondary layers, geometry, order and part template id always stay as they are. A null
        /// seam or null dynamic entities keep the current ones through the full overload.
        /// </summary>
        public override ContinuousEntity With(Layer layer = null, Seam seam = null,
                                              ReadOnlyCollection<DynamicEntity> dynamicEntities = null,
                                              bool? excludeFromPerimeter = null,
                                              ExtensionStyleContainer extensionStyles = null,
                                              Guid? persistentId = null)
            => With(layer ?? Layer, SecondaryLayers, _geometry, Order, seam, dynamicEntities, extensionStyles, persistentId,
                    PartTemplateId, excludeFromPerimeter);

        /// <summary>
        /// Every With and clone path ends here. Each null argument takes this entity's value, and a
        /// Spline2d passed in is kept without copying.
        /// </summary>
        public SplineEntity With(Layer layer = null, ReadOnlyCollection<Layer> secondaryLayers = null,
                                 Spline2d geometry = null, int? order = null, Seam seam = null,
                                 ReadOnlyCollection<DynamicEntity> dynamicEntities = null,
                                 ExtensionStyleContainer extensionStyles = null, Guid? persistentId = null,
                                 string partTemplateId = null, bool? excludeFromPerimeter = null)
            => new SplineEntity(layer ?? Layer, secondaryLayers ?? SecondaryLayers, geometry ?? _geometry, seam ?? Seam,
                                dynamicEntities ?? DynamicEntities, extensionStyles ?? ExtensionStyles, order ?? Order,
                                persistentId ?? PersistentId, partTemplateId ?? PartTemplateId,
                                excludeFromPerimeter ?? ExcludeFromPerimeter);
    }
}
