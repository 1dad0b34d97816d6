/*
 * Wraps a Bezier2d curve as a serializable entity with layers, an optional seam and dynamic
 * entities, and derives seam outlines, simplified lines or polylines, extended curve groups and
 * copies from it. Transform, Reverse and deserialization change the curve in place through the
 * Geometry setter, which drops the cached seam entity and raises a property change; WithGeometry
 * and the With overloads build a new BezierEntity instead, keeping the current value for each null
 * argument. GetSeamEntity builds the seam entity on first use and caches it, and the cache is
 * dropped when the curve changes or when the cached entity reports a change. A static helper tests
 * whether several Bezier entities together trace a circle and, if so, returns a matching
 * CircleEntity.
 */
using Quaneren.Core.Geometry;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Mathematics;

namespace Quaneren.Core.Entities
{
    /// <summary>
    /// Represents an entity of Bezier 2D curve type.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://patternsoft.example/xml/entities", Name = "Bezier")]
    [Obfuscation(Exclude = true)]
    public class BezierEntity : CurveEntity
    {
        /// <summary>
        /// The curve this entity draws; Curve, GetBounds, equality and every derived entity read
        /// it, and assigning it through Geometry keeps the seam cache in step.
        /// </summary>
        private Bezier2d _geometry;
        /// <summary>
        /// Cached seam entity, null until GetSeamEntity builds one or the protected constructor
        /// supplies one; while set, this entity is subscribed to its PropertyChanged event.
        /// </summary>
        private ContinuousEntity _seamEntity;

        #region Constructors

        /// <summary>
        /// Constructs a Bezier2d entity.
        /// </summary>
        public BezierEntity(Layer layer,
            ReadOnlyCollection<Layer> secondaryLayers,
            IEnumerable<Point2d> points,
            Seam seam,
            ReadOnlyCollection<DynamicEntity> dynamicEntities,
            ExtensionStyleContainer extensionStyles = null,
            int order = -1, Guid? persistentId = null,
            string partTemplateId = null,
            bool excludeFromPerimeter = false) :
            this(layer, secondaryLayers, new Bezier2d(points is List<Point2d> list ? list : points.ToList()), seam, dynamicEntities, extensionStyles, order, persistentId, partTemplateId, excludeFromPerimeter)
        {
        }

        /// <summary>
        /// Constructs a Bezier2d entity without dynamic entities, and without a seam unless one is
        /// given.
        /// </summary>
        public BezierEntity(Layer layer,
            ReadOnlyCollection<Layer> secondaryLayers,
            IEnumerable<Point2d> points,
            Seam seam = null,
            bool excludeFromPerimeter = false) :
            this(layer, secondaryLayers, points, seam, EmptyDynamicEntityCollection, excludeFromPerimeter: excludeFromPerimeter)
        {
        }

        /// <summary>
        /// Constructs a Bezier2d entity without dynamic entities, and without a seam unless one is
        /// given.
        /// </summary>
        public BezierEntity(Layer layer,
            ReadOnlyCollection<Layer> secondaryLayers,
            Bezier2d geometry,
            Seam seam = null,
            bool excludeFromPerimeter = false) :
            this(layer, secondaryLayers, geometry, seam, EmptyDynamicEntityCollection, excludeFromPerimeter: excludeFromPerimeter)
        {
        }

        /// <summary>
        /// Constructs a Bezier2d entity.
        /// </summary>
        public BezierEntity(Layer layer,
            ReadOnlyCollection<Layer> secondaryLayers,
            Bezier2d geometry,
            Seam seam,
            ReadOnlyCollection<DynamicEntity> dynamicEntities,
            ExtensionStyleContainer extensionStyles = null,
            int order = -1,
            Guid? persistentId = null,
            string partTemplateId = null,
            bool excludeFromPerimeter = false) :
            base(layer, secondaryLayers, seam, dynamicEntities, extensionStyles, order, persistentId, partTemplateId, excludeFromPerimeter)
        {
            // Notches are recomputed right after the curve is stored, so they match the new
            // geometry before the constructor returns.
            _geometry = geometry;
            UpdateNotchesFromGeometryChange();
        }

        /// <summary>
        /// Lets MakeClonedEntity hand a copy an already-built seam entity, so the copy need not
        /// expand the curve again.
        /// </summary>
        protected BezierEntity(Layer layer,
            ReadOnlyCollection<Layer> secondaryLayers,
            Bezier2d geometry, Seam seam,
            ReadOnlyCollection<DynamicEntity> dynamicEntities,
            ContinuousEntity seamEntity,
            ExtensionStyleContainer extensionStyles, 
            int order = -1,
            Guid? persistentId = null,
            string partTemplateId = null,
            bool excludeFromPerimeter = false) :
            this(layer, secondaryLayers, geometry, seam, dynamicEntities, extensionStyles, order, persistentId, partTemplateId, excludeFromPerimeter)
        {
            // A supplied seam entity is only kept while it is subscribed, so any change to it
            // empties the cache through SeamEntityChanged.
            if (seamEntity != null)
            {
                seamEntity.PropertyChanged += SeamEntityChanged;
                _seamEntity = seamEntity;
            }
            UpdateNotchesFromGeometryChange();
        }

        /// <summary>
        /// Copy constructor. Creates a cloned object of the given entity
        /// </summary>
        /// <param name="entity">The object to be cloned.</param>
        public BezierEntity(BezierEntity entity) :
            base(entity)
        {
            // The base copy constructor has already run by this point, so this check only guards
            // the rest of the copy.
            if (entity == null)
                throw new ArgumentNullException(nameof(entity));
            // The copy refers to the same Bezier2d object as the source, unlike Clone, which
            // clones the geometry; the cached seam entity is not copied and is rebuilt on demand.
            _geometry = entity.Geometry ?? throw new NullReferenceException("The geometry of the entity argument was null.");
            UpdateNotchesFromGeometryChange();
        }
        #endregion

        /// <summary>
        /// Any property change on the cached seam entity, whatever the property, empties the cache
        /// so the next GetSeamEntity call rebuilds it.
        /// </summary>
        private void SeamEntityChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            InvalidateSeam();
        }

        /// <summary>
        /// Unsubscribing before clearing the field means a dropped seam entity can no longer call
        /// back into this entity; calling this when the cache is already empty does nothing.
        /// </summary>
        private void InvalidateSeam()
        {
            if (_seamEntity != null)
            {
                _seamEntity.PropertyChanged -= SeamEntityChanged;
                _seamEntity = null;
            }
        }

        /// <summary>
        /// Only the curves are compared; layers, seam and dynamic entities are ignored, and any
        /// entity that is not a BezierEntity is never equal.
        /// </summary>
        public override bool EqualWithTolerance(ContinuousEntity other, double tolerance = 0.011)
        {
            return other is BezierEntity otherBezier && _geometry.EqualWithTolerance(otherBezier._geometry, tolerance);
        }

        /// <summary>
        /// Returns a flag indicating whether or not the entity is closed, i.e. whether the start and end points of the entity are within a distance less than the valid minumum.
        /// </summary>
        /// <value>If <c>true</c>, the entity is closed, when <c>false</c>, the values are not.</value>
        public override bool IsClosed => Start.IsWithinCircle(End, 0.011);

        #region Properties
        /// <summary>
        /// Returns the underlying Bezier2d geometry.
        /// </summary>
        public Bezier2d Geometry
        {
            // Assigning null here throws, and any successful assignment drops the cached seam
            // entity, because that entity was built from the previous curve.
            get { return _geometry; }
            private set
            {
                if (value == null)
                    throw new NullReferenceException("Assigning null to the geometry property is not allowed.");
                InvalidateSeam();
                _geometry = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Returns a new entity through the typed With overload; this entity is left unchanged.
        /// </summary>
        public BezierEntity WithGeometry(Bezier2d geometry) => With(geometry: geometry);

        /// <summary>
        /// Returns top curve geometry of the entity.
        /// </summary>
        public override Curve2d Curve => _geometry;

        /// <summary>
        /// Bounds come from the curve alone, so the seam width does not widen them.
        /// </summary>
        public override RectangularBounds GetBounds() => Geometry.GetBounds();

        /// <summary>
        /// Exposed as a data member so the curve's control points are what gets serialized; the
        /// getter hands out a read-only list copy, so callers cannot alter the curve through it.
        /// </summary>
        [DataMember]
        public IEnumerable<Point2d> ControlPoints
        {
            get { return _geometry.ControlPoints.ToList().AsReadOnly(); }
            // Restoring the points builds a fresh Bezier2d and assigns it through Geometry, so the
            // seam cache is dropped and a change is raised.
            private set { Geometry = new Bezier2d(value.ToArray()); }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// The clone keeps this entity's PersistentId; other callers of MakeClonedEntity may pass a
        /// different id.
        /// </summary>
        public override Entity Clone() => MakeClonedEntity(PersistentId);

        /// <summary>
        /// The geometry, the seam and any cached seam entity are cloned, so edits to the copy do
        /// not reach this entity, while the dynamic entity collection and the extension styles are
        /// passed on as they are.
        /// </summary>
        protected override Entity MakeClonedEntity(Guid persistentId) =>
            new BezierEntity(
                Layer,
                SecondaryLayers,
                (Bezier2d)Geometry.Clone(),
                Seam.Clone(),
                DynamicEntities,
                _seamEntity != null ? (ContinuousEntity) _seamEntity.Clone() : _seamEntity,
                ExtensionStyles, 
                Order, 
                persistentId, 
                PartTemplateId,
                ExcludeFromPerimeter);

        /// <summary>
        /// If the transform yields something other than a Bezier2d, the cast gives null and the
        /// Geometry setter throws; the returned flag reports whether the transform was exact.
        /// </summary>
        public override bool Transform(ITransform2d tm)
        {
            var transformResult = Geometry.Transform(tm);
            Geometry = transformResult.Result as Bezier2d;
            UpdateNotchesFromGeometryChange();
            RaisePropertyChanged();
            return transformResult.IsExact;
        }

        public override void Reverse()
        {
            // Reversing through the setter drops the cached seam entity, whose outline follows the
            // old direction.
            Geometry = (Bezier2d)_geometry.Reverse();
            // A seam with the same style at both ends reads the same in either direction, so only
            // a seam with different end styles has to be reversed.
            if (HasSeam && _seam.StartStyle != _seam.EndStyle)
            {
                _seam = _seam.Reverse();
            }
            // Dynamic entities are placed along the curve, so they are mirrored over the full arc
            // length of the reversed curve.
            ReverseDynamicEntities(_geometry.GetArcLength());
        }

        public override void ReverseForFlip() => Reverse();

        /// <summary>
        /// Returns the entity describing the seam of this entity.
        /// </summary>
        /// <returns>The seam entity, or a copy of this entity when it has no seam.</returns>
        public override ContinuousEntity GetSeamEntity()
        {
            // Without a seam a new entity over the same curve is returned each time; it is not
            // cached, and it keeps neither PersistentId, PartTemplateId nor ExcludeFromPerimeter.
            if (!HasSeam) return new BezierEntity(Layer, SecondaryLayers, _geometry, _seam, DynamicEntities, ExtensionStyles, Order);

            // The seam outline is built once and reused until InvalidateSeam clears it.
            if (_seamEntity == null)
            {
                try
                {
                    // The outline expands the curve by the seam width and lies on the seam's
                    // layer, with no seam and no dynamic entities of its own.
                    _seamEntity = new BezierGroupEntity(
                        Seam.Layer,
                        SecondaryLayers,
                        ((Bezier2d)Curve).Expand(Seam.Width, true),
                        null,
                        DynamicEntityCollection.EmptyCollection,
                        ExtensionStyles);
                }
                catch (Exception)
                {
                    // If the expansion throws, the seam falls back to the seam of a straight line
                    // from Start to End, so a seam entity is still returned.
                    var simple = new LineEntity(Layer, SecondaryLayers, Start, End, Seam, DynamicEntities, ExtensionStyles, Order);
                    _seamEntity = simple.GetSeamEntity();
                }
                // Subscribing here ties the cache to the new entity's changes, whichever branch
                // built it.
                _seamEntity.PropertyChanged += SeamEntityChanged;
            }
            return _seamEntity;
        }

        /// <summary>
        /// Get entities from the current entity with the provided maximum deviation.
        /// </summary>
        /// <param name="maximumDeviation">The maximum deviation that the current entity can create a straight path to the previous one.</param>
        public override IEnumerable<ContinuousEntity> GetSimpleEntities(PositiveDouble maximumDeviation)
        {
            // Exactly one entity is yielded: a line between the curve's ends when the curve counts
            // as a line under maximumDeviation, otherwise a polyline from GetPoly; both keep this
            // entity's seam, dynamic entities and identity.
            var simpleEntity = Geometry.IsLine(maximumDeviation) ?
                 new LineEntity(Layer, SecondaryLayers, Geometry.Start, Geometry.End, Seam, DynamicEntities, ExtensionStyles, Order, PersistentId, PartTemplateId, ExcludeFromPerimeter) :
                 (ContinuousEntity)new PolyEntity(Layer, SecondaryLayers, GetPoly(maximumDeviation), Seam, DynamicEntities, ExtensionStyles, Order, PersistentId, PartTemplateId, ExcludeFromPerimeter);

            yield return simpleEntity;
        }

        public override Line2d GetPerpendicularLineAtPoint(Point2d point, double length) => Geometry.GetPerpendicularLineAtPoint(point, length);

        /// <summary>
        /// The extension methods turn the curve into a BezierGroupEntity and extend that, so the
        /// result is a group entity and this entity is left unchanged.
        /// </summary>
        public override ContinuousEntity WithHeelExtension(double length) =>
            new BezierGroupEntity(Layer, SecondaryLayers, Geometry, Seam, DynamicEntities, ExtensionStyles, Order, PersistentId, PartTemplateId, ExcludeFromPerimeter).WithHeelExtension(length);

        public override ContinuousEntity WithToeExtension(double length) =>
            new BezierGroupEntity(Layer, SecondaryLayers, Geometry, Seam, DynamicEntities, ExtensionStyles, Order, PersistentId, PartTemplateId, ExcludeFromPerimeter).WithToeExtension(length);

        public override ContinuousEntity WithExtensions(double heelExtension, double toeExtension) =>
            new BezierGroupEntity(Layer, SecondaryLayers, Geometry, Seam, DynamicEntities, ExtensionStyles, Order, PersistentId, PartTemplateId, ExcludeFromPerimeter).WithExtensions(heelExtension, toeExtension);

        /// <summary>
        /// At least four control points are needed; after that, either the ends lie at least
        /// minimumLength apart, or the arc is long enough, so a closed loop with Start on End
        /// passes once its arc length reaches minimumLength.
        /// </summary>
        protected override bool IsValidWithMinimum(double minimumLength) =>
            _geometry.ControlPoints.Count() >= 4 && (!Start.IsWithinCircle(End, minimumLength) || GetArcLength() >= minimumLength);

        #endregion

        /// <summary>
        /// Forwards to the typed overload with the current curve, seam, dynamic entities and
        /// extension styles, so only layers, order, id and template can change here.
        /// </summary>
        public override Entity With(Layer layer = null, ReadOnlyCollection<Layer> secondaryLayers = null, int? order = null, Guid? persistentId = null, string partTemplateId = null) =>
        With(layer, secondaryLayers, Geometry, order, Seam, DynamicEntities, ExtensionStyles, persistentId, partTemplateId, ExcludeFromPerimeter);

        /// <summary>
        /// Every argument goes through the typed overload's null fallback, so passing null keeps
        /// the current value and none of these overloads can remove a seam.
        /// </summary>
        public override ContinuousEntity With(
            Layer layer = null,
            Seam seam = null,
            ReadOnlyCollection<DynamicEntity> dynamicEntities = null,
            bool? excludeFromPerimeter = null,
            ExtensionStyleContainer extensionStyles = null,
            Guid? persistentId = null) =>
                With(
                layer ?? Layer,
                SecondaryLayers, Geometry, Order, seam, dynamicEntities, extensionStyles, persistentId, PartTemplateId, excludeFromPerimeter);

        /// <summary>
        /// Each null argument falls back to this entity's value; the result is always a new entity,
        /// and this entity is never altered.
        /// </summary>
        public BezierEntity With(
            Layer layer = null,
            ReadOnlyCollection<Layer> secondaryLayers = null,
            Bezier2d geometry = null,
            int? order = null,
            Seam seam = null,
            ReadOnlyCollection<DynamicEntity> dynamicEntities = null,
            ExtensionStyleContainer extensionStyles = null,
            Guid? persistentId = null,
            string partTemplateId = null,
            bool? excludeFromPerimeter = null) =>
                new BezierEntity(
                    layer ?? Layer,
                    secondaryLayers ?? SecondaryLayers,
                    geometry ?? Geometry,
                    seam ?? Seam,
                    dynamicEntities ?? DynamicEntities,
                    extensionStyles ?? ExtensionStyles,
                   order ?? Order,
                   persistentId ?? PersistentId,
                   partTemplateId ?? PartTemplateId,
                    excludeFromPerimeter ?? ExcludeFromPerimeter);

        /// <summary>
        /// Determines if the beziers are the perimeter of a circle and return the circle.
        /// </summary>
        public static CircleEntity CircleFromBeziers(IList<BezierEntity> beziers)
        {
            // Holds the beziers already fully checked, so each shared joint is tested once and not
            // again from its other side.
            var usedBeziers = new HashSet<BezierEntity>();
            // Each of n arcs must sweep an equal share of the full turn; for four beziers that is
            // π/2, about 1.571 radians.
            var expectedAngle = 2 * Math.PI / beziers.Count;
            foreach (var bezier in beziers)
            {
                // The lengths of V0 and V1 must agree within 9%, so a ratio of 0.95 passes and
                // 0.90 fails.
                var radiusRatio = bezier.Geometry.V0.Abs() / bezier.Geometry.V1.Abs();
                if (Math.Abs(1 - radiusRatio) > 0.09)
                {
                    return null;
                }

                var startAngle = bezier.Geometry.V0.Angle;
                // Folding any sweep over π back below π makes an arc of 3π/2 count as π/2, so both
                // readings of the same angle compare alike against expectedAngle.
                var sweepAngle = Math.Abs(bezier.Geometry.V1.Angle + Math.PI - startAngle).ConstrainAngle(true);
                if (sweepAngle > Math.PI)
                {
                    sweepAngle = 2 * Math.PI - sweepAngle;
                }
                if (System.Math.Abs(sweepAngle - expectedAngle) > 0.035) // 2 degree difference
                {
                    return null;
                }

                // A curve that changes bending direction cannot be part of a circle.
                if (bezier.Geometry.InflectionPoints().Any()) return null;

                // Must be connected to other beziers that form the same perimeter
                var endpoints = new List<Point2d> { bezier.Start, bezier.End };
                foreach (var endPoint in endpoints)
                {
                    // Neighbours are found by end points within 0.011 of this end; none or two or
                    // more means the pieces do not form one simple closed loop.
                    var connected = beziers.Except(new[] { bezier }).Where(other => other.Start.IsWithinCircle(endPoint, 0.011) || other.End.IsWithinCircle(endPoint, 0.011)).ToList();
                    if (connected.Count != 1)
                    {
                        // must be connected to another bezier
                        return null;
                    }

                    if (usedBeziers.Contains(connected[0])) continue;

                    // At a smooth joint the vectors from VectorAtPoint on the two beziers must
                    // have about equal length and point in opposite directions, within 9% and
                    // 0.035 radians.
                    var derivative = bezier.Geometry.VectorAtPoint(endPoint);
                    var connectedDerivative = connected[0].Geometry.VectorAtPoint(endPoint);
                    var derivativeRatio = derivative.Abs() / connectedDerivative.Abs();
                    if (Math.Abs(1 - derivativeRatio) > 0.09)
                    {
                        // The derivatives can't be too different between lines
                        return null;
                    }

                    var angleBetweenDerivatives = (derivative.Angle - connectedDerivative.Angle).ConstrainAngle(true);
                    if (Math.Abs(angleBetweenDerivatives - Math.PI) > 0.035) // 2 degrees
                    {
                        // The derivatives should be opposing
                        return null;
                    }
                }
                usedBeziers.Add(bezier);
            }

            // The circle is fitted from the joint bounds: centre at the bounds' centre and radius
            // half its width, drawn counterclockwise whatever the direction of the beziers.
            var bounds = new EntityCollection(beziers).GetBounds();
            var radius = bounds.Width / 2;
            var geometry = new Circle2d(bounds.Center, radius, CircularDirection.Counterclockwise);
            // Layers and seam come from the first bezier, and the circle has no dynamic entities.
            return new CircleEntity(beziers[0].Layer, beziers[0].SecondaryLayers, geometry, beziers[0].Seam, ContinuousEntity.EmptyDynamicEntityCollection);
        }
    }
}
