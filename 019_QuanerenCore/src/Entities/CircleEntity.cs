using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Quaneren.Core.Geometry;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using JetBrains.Annotations;

namespace Quaneren.Core.Entities
{
    /// <summary>
    /// An entity that will make a complete closed arc (circle, closed ellipse) on the part.
    /// </summary>
    [Obfuscation(Exclude = true)] // MUST KEEP THIS TYPE FOR SERIALIZATION TO WORK
    [Serializable]
    [DataContract(Name = "Circle", Namespace = "http://cutting-entities.example/xml/entities")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class CircleEntity : CurveEntity, IRepairableEntity
    {
        /// <summary>
        /// Replaced rather than mutated by Transform and by the Center, Radius and Direction
        /// setters; every other member reads it, so notches must be refreshed after each
        /// replacement.
        /// </summary>
        private Circle2d _geometry;

        /// <summary>
        /// Initializes a new instance of the <see cref="CircleEntity"/> class.
        /// </summary>
        /// <param name="layer">The primary layer bit that this entity should be drawn/cut on.</param>
        /// <param name="secondaryLayers">The secondary layers this entity should write/track too.</param>
        /// <param name="circle">The circle geometry that defines this entity.</param>
        /// <param name="seam">Optional seam data.</param>
        /// <param name="dynamicEntities">Optional dynamic entities calculators.</param>
        /// <param name="extensionStyles">the style to apply to any heel and toe extensions</param>
        /// <param name="order">order of entity in its encapsulating PartProfile.Entities collection</param>
        /// <param name="persistentId">The persistent identifier of the entity. If not specified one will be generated.</param>
        /// <param name="partTemplateId">The partTemplateId to set for this entity. If null the template will be loaded from the original from the default location.</param>
        /// <param name="excludeFromPerimeter">flag to exclude this entity being included in the perimeter</param>
        public CircleEntity(
            [NotNull] Layer layer,
            [NotNull, ItemNotNull] ReadOnlyCollection<Layer> secondaryLayers,
            [NotNull] Circle2d circle,
            [CanBeNull] Seam seam,
            [NotNull, ItemNotNull] ReadOnlyCollection<DynamicEntity> dynamicEntities,
            // those are last for backward compatibility, calling when not specifying them should work
            [CanBeNull, ItemCanBeNull] ExtensionStyleContainer extensionStyles = null,
            int order = -1,
            Guid? persistentId = null,
            string partTemplateId = null,
            bool excludeFromPerimeter = false)
            : base(layer, secondaryLayers, seam, dynamicEntities, extensionStyles, order, persistentId, partTemplateId, excludeFromPerimeter)
        {
            // Notches are derived from the geometry, so they are recomputed once it is assigned;
            // calling this before the assignment would work from no geometry.
            _geometry = circle;
            UpdateNotchesFromGeometryChange();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CircleEntity"/> class without dynamic
        /// entities, and without a seam unless one is given.
        /// </summary>
        public CircleEntity(
            [NotNull] Layer layer,
            [NotNull, ItemNotNull] ReadOnlyCollection<Layer> secondaryLayers,
            [NotNull] Circle2d circle,
            [CanBeNull] Seam seam = null,
            bool excludeFromPerimeter = false)
            : this(layer, secondaryLayers, circle, seam, EmptyDynamicEntityCollection, excludeFromPerimeter: excludeFromPerimeter)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CircleEntity" /> class.
        /// </summary>
        /// <param name="source"></param>
        public CircleEntity([NotNull] CircleEntity source) : base(source)
        {
            // The geometry reference is shared with the source, not copied; Clone is the path that
            // copies it.
            _geometry = source.Geometry;
            UpdateNotchesFromGeometryChange();
        }

        /// <summary>
        /// Gets the geometry of this circle.
        /// </summary>
        /// <value>
        /// The circle geometry.
        /// </value>
        public Circle2d Geometry => _geometry;

        /// <summary>
        /// support structural sharing of immutable objects by creating a new entity with the specified geometry and all other attributes copied.
        /// </summary>
        public CircleEntity WithGeometry(Circle2d geometry)
            => With(geometry: geometry);

        /// <summary>
        /// Gets the curve that defines this entity.
        /// </summary>
        public override Curve2d Curve => _geometry;

        /// <summary>
        /// Gets a value indicating whether this instance is closed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is closed; otherwise, <c>false</c>.
        /// </value>
        public override bool IsClosed => true;

        /// <summary>
        /// Gets the bounds of the entity.
        /// </summary>
        /// <returns>the bounds of the geometry of this entity</returns>
        public override RectangularBounds GetBounds() => Curve.GetBounds();

        /// <summary>
        /// Determines whether the specified length is valid based on the minimum of 
        /// each radius of the curve.
        /// </summary>
        /// <param name="minimumLength">The minimum length.</param>
        /// <returns>
        ///   <c>true</c> if the specified length is valid based on the minimum of 
        /// each radius; otherwise, <c>false</c>.
        /// </returns>
        protected override bool IsValidWithMinimum(double minimumLength) => Radius >= minimumLength;

        /// <summary>
        /// Creates a new entity with possibly overridden properties, from this instance. instances are immutable, and values are copied from the existing intance.
        /// </summary>
        /// <returns>
        /// The  object
        /// </returns>
        public override Entity With(
            Layer layer = null,
            ReadOnlyCollection<Layer> secondaryLayers = null,
            int? order = null,
            Guid? persistentId = null,
            string partTemplateId = null) => With(
            layer,
            secondaryLayers,
            Geometry,
            _seam,
            DynamicEntities,
            ExtensionStyles,
            order,
            persistentId,
            partTemplateId,
            ExcludeFromPerimeter);

        /// <summary>
        /// Creates a new <see cref="ContinuousEntity" /> with optionally overriden properties.
        /// </summary>
        /// <returns>
        /// The new <see cref="ContinuousEntity" />
        /// </returns>
        public override ContinuousEntity With(
            Layer layer = null,
            Seam seam = null,
            ReadOnlyCollection<DynamicEntity> dynamicEntities = null,
            bool? excludeFromPerimeter = null,
            ExtensionStyleContainer extensionStyles = null,
            Guid? persistentId = null)
            => With(
                layer ?? Layer,
                SecondaryLayers,
                Geometry,
                seam,
                dynamicEntities,
                extensionStyles,
                Order,
                persistentId,
                PartTemplateId,
                excludeFromPerimeter);

        /// <summary>
        /// Creates a new  with optionally overridden properties.
        /// </summary>
        /// <param name="layer">The layer.</param>
        /// <param name="secondaryLayers">The secondary layers.</param>
        /// <param name="geometry"></param>
        /// <param name="seam">The wheel seam properties.</param>
        /// <param name="dynamicEntities">The dynamic entities.</param>
        /// <param name="extensionStyles"></param>
        /// <param name="order"></param>
        /// <param name="partTemplateId"></param>
        /// <param name="excludeFromPerimeter"></param>
        /// <param name="persistentId"></param>
        /// <returns>
        /// A new  equal to  with the selected attributes replaced with the provided values.
        /// </returns>
        public CircleEntity With(
            Layer? layer = null,
            ReadOnlyCollection<Layer>? secondaryLayers = null,
            Circle2d? geometry = null,
            Seam? seam = null,
            ReadOnlyCollection<DynamicEntity>? dynamicEntities = null,
            ExtensionStyleContainer? extensionStyles = null,
            int? order = null,
            Guid? persistentId = null,
            string partTemplateId = null,
            bool? excludeFromPerimeter = null)
            => new CircleEntity(layer ?? Layer, secondaryLayers ?? SecondaryLayers, geometry ?? Geometry, seam ?? _seam, dynamicEntities ?? DynamicEntities, extensionStyles ?? ExtensionStyles, order ?? Order, persistentId ?? PersistentId, partTemplateId ?? PartTemplateId, excludeFromPerimeter ?? ExcludeFromPerimeter);

        /// <summary>
        /// Creates a copy of this instance that does not share any reference type properties with this instance.
        /// </summary>
        /// <returns>
        /// a  object that does copies reference types rather than shared them.
        /// </returns>
        public override Entity Clone() => MakeClonedEntity(PersistentId);

        /// <summary>
        /// Makes the cloned entity.
        /// </summary>
        protected override Entity MakeClonedEntity(Guid persistentId) => With(geometry: (Circle2d)Geometry.Clone(), seam: Seam?.Clone(), persistentId: persistentId);

        /// <summary>
        /// Transforms this instance in-place by the specified TM.
        /// </summary>
        /// <param name="tm">The tm.</param>
        /// <returns>true if the transform was exact</returns>
        public override bool Transform(ITransform2d tm)
        {
            // The transform may not keep an exact circle; the cast leaves the field null when the
            // result is some other curve, and any later member reading the geometry would then
            // fail.
            var transformResult = Geometry.Transform(tm);
            _geometry = transformResult.Result as Circle2d;
            UpdateNotchesFromGeometryChange();
            RaisePropertyChanged();

            // Inexact means the stored circle only approximates the transformed shape; callers
            // decide whether that is acceptable.
            return transformResult.IsExact;
        }

        #region DataMembers for Serialization

        /// <summary>
        /// The center of the circle geometry
        /// </summary>
        [DataMember]
        public Point2d Center
        {
            get { return new Point2d(_geometry.Center); }
            set
            {
                // Circle2d has no setter, so a new circle is built keeping the other two values.
                // When the field is null, a deserialized entity starts with radius 1.0 and
                // counterclockwise until the other members arrive in turn. The radius is passed as
                // _geometry.Radius, as the shown Circle2d constructor order requires.
                _geometry = _geometry == null ? new Circle2d(value, 1.0, CircularDirection.Counterclockwise) : new Circle2d(value, _geometry.Radius, _geometry.Direction);
                RaisePropertyChanged(() => Geometry);
                RaisePropertyChanged(() => Center);
            }
        }

        /// <summary>
        /// The radius of the circle geometry
        /// </summary>
        [DataMember]
        public double Radius
        {
            get { return _geometry.Radius; }
            set
            {
                // Same null fallback as Center: origin and counterclockwise until those members
                // are read.
                _geometry = _geometry == null ? new Circle2d(new Point2d(), value, CircularDirection.Counterclockwise) : new Circle2d(_geometry.Center, value, _geometry.Direction);
                RaisePropertyChanged(() => Geometry);
                RaisePropertyChanged(() => Radius);
            }
        }

        /// <summary>
        /// The direciton of the circle geometry.
        /// </summary>
        [DataMember]
        public CircularDirection Direction
        {
            get { return _geometry.Direction; }
            set
            {
                // Keeps center and start point, and so the radius; a null field gets the origin and
                // radius 1.0.
                _geometry = _geometry == null ? new Circle2d(new Point2d(), 1.0, value) : new Circle2d(_geometry.Center, _geometry.Start, value);
                RaisePropertyChanged(() => Geometry);
                RaisePropertyChanged(() => Direction);
            }
        }

        #endregion // DataMembers for Serialization



        /// <summary>
        /// Gets the length of the arc of this continuous entity.
        /// </summary>
        /// <returns>the length of the arc</returns>
        public override double GetArcLength() => Radius * Math.PI * 2.0;

        /// <summary>
        /// Gets the length of the arc for the range of the arc specified, in model units.
        /// </summary>
        /// <param name="range">the range to measure the arc length over</param>
        /// <returns>the length of the arc for the specified range</returns>
        public override double GetArcLength(Interval<double> range) => Radius * Math.PI * 2 * (range.B - range.A);

        /// <summary>
        /// Determines whether this instance is equal to another within the specified tolerances.
        /// </summary>
        /// <param name="other">the entity to compare to</param>
        /// <param name="tolerance">the allowable diviation between the entities</param>
        /// <returns>true if equal</returns>
        public override bool EqualWithTolerance([NotNull] ContinuousEntity other, double tolerance = 0.011)
        {
            // A circle is never equal to any other entity kind, even one tracing the same points.
            if (other is not CircleEntity entity) {
                return false;
            }
            return _geometry.EqualWithTolerance(entity._geometry, tolerance);
        }

        /// <summary>
        /// Returns the normal of the curve at a specified point.
        /// </summary>
        /// <param name="point">The point to get the normal at.</param>
        /// <param name="length">The length of the normal line.</param>
        /// <returns></returns>
        public override Line2d GetPerpendicularLineAtPoint(Point2d point, double length)
            => Geometry.GetPerpendicularLineAtPoint(point, length);

        /// <summary>
        /// Reverses this instance.
        /// </summary>
        public override void Reverse()
        {
            // Done through the property setter so Geometry and Direction change notifications fire
            // and the circle is rebuilt rather than edited in place.
            Direction = Curve2d.GetReverseDirection(Geometry.Direction);
            // A seam with equal start and end styles reads the same either way, so it is reversed
            // only when the styles differ.
            if (HasSeam && _seam.StartStyle != _seam.EndStyle) {
                _seam = _seam.Reverse();
            }
            // Dynamic entities are placed by distance along the curve; the full circumference, for
            // example 2π·10 ≈ 62.83 for radius 10, is the length they are mirrored over.
            ReverseDynamicEntities(_geometry.GetArcLength());
        }

        /// <summary>
        /// Reverse any contained state to work on a flipped part. Only flip this instance of the entity.
        /// </summary>
        public override void ReverseForFlip()
        {
            //Flip the dynamic entities only. Don't touch the basic geometry of the entity.
            //This entity will have been flipped by way of physically rotating the part 180-deg about the x-axis. Any changes to the geometry are already inherent.
            ReverseDynamicEntities(_geometry.GetArcLength());
        }

        /// <summary>
        /// Gets this entity to be used as a wheel seam path.
        /// </summary>
        /// <returns>entity to used as a seam path</returns>
        public override ContinuousEntity GetSeamEntity()
        {
            if (HasSeam) {
                // The seam path sits on one side of the circle chosen by direction.
                // Counterclockwise grows the radius, for example 10 + 2 = 12; clockwise shrinks
                // it, and the result is clamped at 0.01 so a seam wider than the radius, such as
                // 10 - 12, still gives a valid circle.
                double newRadius = Geometry.Direction == CircularDirection.Counterclockwise ? Radius + Seam.Width : Math.Max(0.01, Radius - Seam.Width);
                // The seam path is its own entity on the seam layer. It carries no seam or dynamic
                // entities so they are not applied twice, and order -1 marks it as outside the
                // profile ordering.
                return new CircleEntity(Seam.Layer, SecondaryLayers, new Circle2d(Center, newRadius, Direction), null, new DynamicEntityCollection().AsReadOnly(), ExtensionStyles, -1);
            }
            else {
                // Without a seam the entity is used as the path itself; a fresh instance is
                // returned so callers cannot change this one.
                return new CircleEntity(Layer, SecondaryLayers, _geometry, _seam, DynamicEntities, ExtensionStyles, Order);
            }
        }

        /// <summary>
        /// Adds a heel extension to this bead entity.
        /// </summary>
        /// <param name="extensionLength">Length of the extension.</param>
        /// <returns>
        /// a new ContinuousEntity with the heel extension added
        /// </returns>
        /// <exception cref="System.InvalidOperationException">convert from circle to arc</exception>
        public override ContinuousEntity WithHeelExtension(double extensionLength)
        {
            // circle with heel extensions are combined into a single curve as an arc, since the beginning and end
            // can't be overlapped ERROR-7791  ERROR-7440
            if (Geometry.WithHeelExtension(extensionLength) is not Arc2d extendedPerimeter) {
                // A circle has a single start and end point, so an extended circle would overlap
                // itself. The geometry layer returns an open arc instead, and any other result is
                // treated as a failure.
                throw new InvalidOperationException("Error converting Circle to Arc when adding heel extension");
            }

            // The result changes type from circle to arc. Identity, order and template carry over
            // so the extended entity still stands in for this one.
            return new ArcEntity(Layer, SecondaryLayers, extendedPerimeter,
                Seam, DynamicEntities, ExtensionStyles, Order, PersistentId, PartTemplateId, ExcludeFromPerimeter);
        }

        /// <summary>
        /// Adds a toe extension to this bead entity.
        /// </summary>
        /// <param name="extensionLength">Length of the extension.</param>
        /// <returns>
        /// a new ContinuousEntity with the toe extension added
        /// </returns>
        /// <exception cref="System.InvalidOperationException">convert from circle to arc</exception>
        public override ContinuousEntity WithToeExtension(double extensionLength)
        {
            // circle with toe extensions are combined into a single curve as an arc, since the beginning and end
            // can't be overlapped ERROR-7791  ERROR-7440
            if (Geometry.WithToeExtension(extensionLength) is not Arc2d extendedPerimeter) {
                // As with the heel, only an arc result is accepted; anything else means the
                // conversion failed.
                throw new InvalidOperationException("Error converting Circle to Arc when adding toe extension");
            }

            return new ArcEntity(Layer, SecondaryLayers, extendedPerimeter,
                Seam, DynamicEntities, ExtensionStyles, Order, PersistentId, PartTemplateId, ExcludeFromPerimeter);
        }

        /// <summary>
        /// Adds a heel and toe extension to this bead entity.
        /// </summary>
        /// <param name="heelExtension">the length of the heel extension.</param>
        /// <param name="toeExtension">the length of the toe extension.</param>
        /// <returns>the extended entity</returns>
        public override ContinuousEntity WithExtensions(double heelExtension, double toeExtension)
        {
            // circle with extensions are combined into a single curve as an arc, since the beginning and end
            // can't be overlapped ERROR-7791  ERROR-7440
            if (Geometry.WithExtensions(heelExtension, toeExtension) is not Arc2d combinedCurve) {
                // Both extensions are applied in one geometry call rather than chaining heel then
                // toe, because after the first extension the entity is an arc and no longer a
                // circle.
                throw new InvalidOperationException("Error converting Circle to Arc when adding heel and toe extensions");
            }
            return new ArcEntity(Layer, SecondaryLayers, combinedCurve,
                Seam, DynamicEntities, ExtensionStyles, Order, PersistentId, PartTemplateId, ExcludeFromPerimeter);
        }

        /// <summary>
        /// Only an extreme radius counts as repairable; every other circle reports false with a
        /// null result.
        /// </summary>
        public bool TryRepairEntity(out ContinuousEntity repairedEntity)
        {
            // Strictly greater than 1e6, so a radius of exactly 1e6 is left alone.
            if (Radius > 1e6)
            {
                // The center and direction are kept and only the size is replaced with a fixed
                // value; the repaired circle does not follow the original size in any way.
                const double defaultRadius = 500;
                repairedEntity = With(geometry: new Circle2d(Center, defaultRadius, Direction));
                return true;
            }

            repairedEntity = null;
            return false;
        }
    }
}
