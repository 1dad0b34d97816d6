/*
 * Holds one part's drawing as a collection of entities, together with its perimeter type,
 * placement, fill colours, constraints and background photo, and derives perimeters, nesting
 * outlines, bounds and areas from it. Derived geometry is computed lazily into private cache
 * fields. InvalidateCaches clears them whenever the entity collection raises CollectionChanged or
 * BoundsInvalidated, so every constructor and OnDeserialized must subscribe to those events. Most
 * edits return a new Pattern through With, Clone or the transform methods. The background,
 * local-origin, seam and perimeter fixers instead change the collection in place and then
 * invalidate.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Cycles;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Core.Geometry;
using Quaneren.Core.Graphs;
using Quaneren.Core.Imaging;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Plotting;
using Quaneren.Core.Plotting.Sorting;
using Quaneren.Core.Slicer;
using Quaneren.Core.Profiling;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.ExtendedProperties;
using Quaneren.Core.Patterns;
using ColorInfo = Quaneren.Core.Patterns.PatternAndCopyColorInfo;

namespace Quaneren.Core
{
    [Serializable]
    [DataContract(Name = "Pattern", Namespace = "http://quaneren.com/xml", IsReference = true)]
    [KnownType("GetDerivedTypes")]
    [DebuggerDisplay("Name: {Name}, Id: {Id}, PID: {PersistentId}")]
    [Obfuscation(Exclude = true)]
    public partial class Pattern : IEntityCollectionProvider, IRectangularBoundsProvider, IExtensibleDataObject
    {
        /// <summary>
        /// Count of continuous entities above which a Box pattern skips cycle grouping in
        /// GetGroupedEntities and GetPerimeterResult. A Box pattern with 401 continuous entities
        /// gets the ungrouped shortcut, while one with 400 is grouped normally.
        /// </summary>
        private const int GiveFreePass = 400;

        #region Construction and Cloning

        /// <summary>
        /// Supplies known types to the data contract serializer through the KnownType attribute. It
        /// scans the assemblies loaded in the current application domain whose simple name contains
        /// the fixed text in the filter, and returns every type assignable to Pattern except
        /// Pattern itself. Only assemblies already loaded when the serializer asks are searched.
        /// </summary>
        internal static IEnumerable<Type> GetDerivedTypes()
        {
            Type type = typeof(Pattern);
            return (from assembly in
                        AppDomain.CurrentDomain.GetAssemblies().Where(r => r.GetName().Name.Contains("Quaneren")).ToList()
                    from types in assembly.GetTypes()
                    where type.IsAssignableFrom(types) && types != type
                    select types);
        }

        #endregion

        #region Grouping

        /// <summary>
        /// Groups the patter's entities.
        /// </summary>
        /// <param name="cycleDirectionConstraint">
        /// Optionally, the directions of the cycles in the paths closed inside the perimeter or returned as result paths can be constrained
        /// to counter clockwise or clockwise.
        /// </param>
        /// <param name="groupsToCreate">Specifies which groups are created.</param>
        /// <param name="joinTolerance">The tolerance that will be used to determine whether the start or end points of linear entities joined.</param>
        /// <param name="filter">Optional entity filter. May return true to include entities in the final set, and false to exclude them.</param>
        public EntityGroupResult GetGroupedEntities(
            DirectionConstraint cycleDirectionConstraint = DirectionConstraint.None,
            CycleGroups groupsToCreate = CycleGroups.All, double joinTolerance = Entity.JoinTolerance, Func<Entity, bool> filter = null)
        {
            // For a large Box pattern, grouping is skipped. The result has an empty perimeter, all
            // continuous entities as one path in collection order, and all discrete entities, with
            // false as the last constructor argument. In this branch cycleDirectionConstraint,
            // groupsToCreate, joinTolerance and filter are not used.
            if (PerimeterType == PerimeterType.Box && Entities.ContinuousEntities.Count() > GiveFreePass)
            {
                var paths = new List<ReadOnlyCollection<ContinuousEntity>>() { new List<ContinuousEntity>(Entities.ContinuousEntities).AsReadOnly() };
                return new EntityGroupResult(new List<ContinuousEntity>().AsReadOnly(), paths.AsReadOnly(), new List<DiscreteEntity>(Entities.DiscreteEntities).AsReadOnly(), false);
            }

            // Every other case delegates to the collection, using the perimeter options fixed when
            // the pattern was constructed.
            return Entities.GetGroupedEntities(_perimeterOptions, cycleDirectionConstraint, groupsToCreate, joinTolerance, filter);
        }

        #endregion

        #region MakeCycleEndpointsCoincident

        /// <summary>
        /// Makes cycle endpoints coincident.
        /// </summary>
        /// <param name="pattern">The pattern.</param>
        /// <param name="enumerableEntities">The enumerable entities.</param>
        private static void MakeCycleEndPointsCoincident(IEntityCollectionProvider pattern, IEnumerable<ContinuousEntity> enumerableEntities)
        {
            // A null sequence, or one with fewer than two entities, leaves the pattern untouched
            // because there is no neighbouring entity to snap to.
            if (enumerableEntities == null)
                return;

            // Copies the sequence so that positions can be indexed and overwritten as entities are
            // replaced.
            var entities = new List<ContinuousEntity>(enumerableEntities);
            if (entities.Count < 2)
                return;

            // Treats the list as a closed loop: each entity is compared with the next, and the
            // last with the first. With entities A, B, C the gaps checked are A end to B start, B
            // end to C start, and C end to A start.
            for (int index = 0; index < entities.Count; index++)
            {
                int nextIndex = index < entities.Count - 1 ? index + 1 : 0;
                var entity = entities[index];
                var nextEntity = entities[nextIndex];

                double distance = entity.EndPoint().DistanceTo(nextEntity.StartPoint());
                // Only gaps smaller than JoinTolerance but larger than 0.00001 are closed. Smaller
                // gaps already count as coincident, and larger ones are left as real openings.
                if (distance < Entity.JoinTolerance && distance > .00001)
                {
                    // The entity's end point is moved onto the next start point, so the next
                    // entity itself stays where it is. The replacement is written into the
                    // pattern's collection.
                    var newEntity = ContinuousEntity.MoveEndPoint(entity, nextEntity.StartPoint());
                    pattern.Entities.ReplaceEntity(entity, newEntity);

                    // Keeps the local list in step with the collection, so later steps, including
                    // the wrap from the last entity back to index 0, read the replacement rather
                    // than the entity that was removed.
                    entities[index] = newEntity;
                }
            }
        }

        /// <summary>
        /// Makes the cycle endpoints coincident.
        /// </summary>
        public void MakeCycleEndpointsCoincident()
        {
            // The continuous grouping is computed once without a direction constraint, then
            // walked: each inner path first, and the perimeter last.
            var grouped = GetGroupedEntities(DirectionConstraint.None, CycleGroups.Continuous);

            foreach (var group in grouped.PathsResult)
                MakeCycleEndPointsCoincident(this, group);

            MakeCycleEndPointsCoincident(this, grouped.Perimeter);            
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates an empty Box pattern with an empty group id, no name, default fill settings, and
        /// the shared default constraints and extended properties.
        /// </summary>
        public Pattern()
            : this(
                new EntityCollection(), Guid.Empty, PerimeterType.Box, PerimeterOptions.OnlyContinuous, DefaultConstraints, DefaultExtendedPatternProperties,
                new Point2d(0, 0), 0, "", false, PatternFillColorStyle.None, HSLColor.Transparent, PatternFillColorStyle.Material, HSLColor.White,
                CopyFillColorStyle.None, HSLColor.White)
        {}

        /// <summary>
        /// Wraps the given entities in a new EntityCollection with the same defaults as the
        /// parameterless constructor. Unlike the constructor that takes a location, it does not
        /// move the entities to the origin.
        /// </summary>
        public Pattern(IEnumerable<Entity> entities)
            : this(
                new EntityCollection(entities), Guid.Empty, PerimeterType.Box, PerimeterOptions.OnlyContinuous, DefaultConstraints, DefaultExtendedPatternProperties,
                new Point2d(0, 0), 0, "", false, PatternFillColorStyle.None, HSLColor.Transparent, PatternFillColorStyle.Material, HSLColor.White,
                CopyFillColorStyle.None, HSLColor.White)
        {}

        /// <summary>
        /// Builds the pattern through the full chain and then centres its entities on the origin,
        /// moving the offset into the location.
        /// </summary>
        public Pattern(IEnumerable<Entity> entities, PerimeterType perimeterType, Point2d location, double rotation, string name)
            : this(
                entities, Guid.Empty, perimeterType, PerimeterOptions.OnlyContinuous, DefaultConstraints, DefaultExtendedPatternProperties, location, rotation, name,
                false, PatternFillColorStyle.None, HSLColor.Transparent, PatternFillColorStyle.Material, HSLColor.White, CopyFillColorStyle.None, HSLColor.White,
                null, null, null, Guid.Empty, null, null, null)
        {
            // For a Derived pattern the centre comes from the perimeter-with-notches bounds;
            // otherwise it comes from the raw entity bounds. Both calls fill the shared _bounds
            // cache.
            Point2d entitiesCenter = perimeterType == PerimeterType.Derived ? GetBounds().Center : GetBoxPerimeterBounds().Center;
            // A centre within 0.02 of the origin is left alone. Otherwise the entities are
            // translated by the negated centre, and the centre, rotated by the pattern rotation,
            // is added to the location. With rotation 0, centre (10, 4) and location (100, 50),
            // the entities shift by (-10, -4) and the location becomes (110, 54).
            if (Math.Abs(entitiesCenter.DistanceTo(Point2d.Zero)) > 0.02)
            {
                var transformation = new Transform2d();
                transformation.Translate(-entitiesCenter);
                // The entities reach the main constructor through an "as EntityCollection" cast,
                // so a caller that passed an EntityCollection sees this translation applied to its
                // own collection.
                Entities.Transform(transformation);
                _location += entitiesCenter.Rotate(rotation);
            }
        }

        /// <summary>
        /// Chains to the full constructor with zero location and rotation. A null
        /// extendedPatternProperties falls back to the shared default collection, and the given
        /// perimeter, perimeterResult and bounds become prefilled caches.
        /// </summary>
        public Pattern(
            IEnumerable<Entity> entities, Guid group, PerimeterType perimeterType, PerimeterOptions perimeterOptions, PatternConstraintContainer constraints, string name,
            Poly2d perimeter = null, PerimeterResult perimeterResult = null,
            RectangularBounds bounds = null, ExtendedPropertyCollection extendedPatternProperties = null
        ) : this(
                entities, group, perimeterType, perimeterOptions, constraints, extendedPatternProperties ?? DefaultExtendedPatternProperties, new Point2d(0, 0), 0, name, false,
                PatternFillColorStyle.None, HSLColor.White, PatternFillColorStyle.Material, HSLColor.Transparent, CopyFillColorStyle.None, HSLColor.White,
                perimeter, perimeterResult, bounds, Guid.Empty, null, null, null
            )
        {}

        /// <summary>
        /// Like the overload above, but with no name and the shared default extended properties.
        /// </summary>
        public Pattern(
            IEnumerable<Entity> entities, Guid group, PerimeterType perimeterType, PerimeterOptions perimeterOptions, PatternConstraintContainer constraints,
            Poly2d perimeter = null, PerimeterResult perimeterResult = null, RectangularBounds bounds = null
        ) : this(
                entities, group, perimeterType, perimeterOptions, constraints, DefaultExtendedPatternProperties, new Point2d(0, 0), 0, "", false,
                PatternFillColorStyle.None, HSLColor.White, PatternFillColorStyle.Material, HSLColor.Transparent, CopyFillColorStyle.None, HSLColor.White,
                perimeter, perimeterResult, bounds, Guid.Empty, null, null, null
            )
        {}

        /// <summary>
        /// Uses the given EntityCollection as the pattern's own collection rather than copying it,
        /// with no name, zero location and zero rotation.
        /// </summary>
        public Pattern(
            EntityCollection entities, Guid group, PerimeterType perimeterType, PerimeterOptions perimeterOptions, PatternConstraintContainer constraints,
            Poly2d perimeter = null, PerimeterResult perimeterResult = null, RectangularBounds bounds = null)
            : this(
                entities, group, perimeterType, perimeterOptions, constraints, DefaultExtendedPatternProperties, new Point2d(0, 0), 0, "", false,
                PatternFillColorStyle.None, HSLColor.White, PatternFillColorStyle.Material, HSLColor.Transparent, CopyFillColorStyle.None, HSLColor.White,
                perimeter, perimeterResult, bounds, Guid.Empty, null, null, null)
        {}

        /// <summary>
        /// Copies the entities into a new EntityCollection and keeps the caller's placement, name
        /// and selection state, with default fill settings.
        /// </summary>
        public Pattern(
            IEnumerable<Entity> entities, Guid group, PerimeterType perimeterType, PerimeterOptions perimeterOptions, PatternConstraintContainer constraints,
            ExtendedPropertyCollection extendedPatternProperties, Point2d location, double rotation, string name, bool isSelected, Poly2d perimeter = null,
            PerimeterResult perimeterResult = null, RectangularBounds bounds = null
        )
            : this(
                new EntityCollection(entities), group, perimeterType, perimeterOptions, constraints, extendedPatternProperties, location, rotation, name, isSelected,
                PatternFillColorStyle.None, HSLColor.White, PatternFillColorStyle.Material, HSLColor.Transparent,
                CopyFillColorStyle.None, HSLColor.White, perimeter, perimeterResult, bounds, Guid.Empty, null, null, null)
        {}


        /// <summary>
        /// Uses the given EntityCollection directly, so this pattern subscribes to that
        /// collection's events and shares it with the caller.
        /// </summary>
        public Pattern(
            EntityCollection entities, Guid group, PerimeterType perimeterType, PerimeterOptions perimeterOptions, PatternConstraintContainer constraints,
            ExtendedPropertyCollection extendedPatternProperties, Point2d location, double rotation, string name, bool isSelected, Poly2d perimeter = null,
            PerimeterResult perimeterResult = null, RectangularBounds bounds = null)
            : this(
                entities, group, perimeterType, perimeterOptions, constraints, extendedPatternProperties, location, rotation, name, isSelected,
                PatternFillColorStyle.None, HSLColor.White, PatternFillColorStyle.Material, HSLColor.Transparent,
                CopyFillColorStyle.None, HSLColor.White, perimeter, perimeterResult, bounds, Guid.Empty, null, null, null)
        { }

        /// <summary>
        /// Main constructor for new patterns. Every instance gets a fresh Id and PersistentId,
        /// BackgroundId starts equal to Id, nesting is allowed, and all three striped flags stay
        /// false.
        /// </summary>
        public Pattern(
            EntityCollection entities, Guid group, PerimeterType perimeterType, PerimeterOptions perimeterOptions, PatternConstraintContainer constraints,
            ExtendedPropertyCollection extendedPatternProperties, Point2d location, double rotation, string name, bool isSelected, PatternFillColorStyle patternFillColorStyle,
            HSLColor patternFillColor, PatternFillColorStyle quotaFillColorStyle, HSLColor quotaFillColor,
            CopyFillColorStyle copyFillColorStyle, HSLColor copyFillColor)
        {
            // A null constraints argument is replaced by a new container, whereas a null entity
            // collection is rejected with ArgumentException.
            if (constraints == null)
                constraints = new PatternConstraintContainer();

            if (entities == null)
                throw new ArgumentException("Cannot construct a pattern with a null entity set.");

            _id = Guid.NewGuid();
            _backgroundId = _id;
            _persistentId = Guid.NewGuid();
            _group = group;
            _entities = entities;
            _perimeterType = perimeterType;
            _perimeterOptions = perimeterOptions;
            _constraints = constraints;
            _extendedPatternProperties = extendedPatternProperties;
            _location = location;
            _rotation = rotation;
            _name = name;
            _isSelected = isSelected;
            _allowNesting = true;
            _patternFillColorStyle = patternFillColorStyle;
            _patternFillColor = patternFillColor;
            _quotaFillColorStyle = quotaFillColorStyle;
            _quotaFillColor = quotaFillColor;
            _copyFillColorStyle = copyFillColorStyle;
            _copyFillColor = copyFillColor;

            // Subscribes to the stored collection so that later changes clear the derived caches;
            // several patterns sharing one collection each receive its events.
            RegisterEntityCollectionEvents();
        }

        /// <summary>
        /// Extends the main constructor with prefilled perimeter, perimeterResult and bounds caches
        /// plus background photo data. An EntityCollection argument is used as it is; any other
        /// sequence is copied into a new collection.
        /// </summary>
        public Pattern(
            IEnumerable<Entity> entities, Guid group, PerimeterType perimeterType, PerimeterOptions perimeterOptions, PatternConstraintContainer constraints,
            ExtendedPropertyCollection extendedPatternProperties, Point2d location, double rotation, string name, bool isSelected, PatternFillColorStyle patternFillColorStyle,
            HSLColor patternFillColor, PatternFillColorStyle quotaFillColorStyle, HSLColor quotaFillColor,
            CopyFillColorStyle copyFillColorStyle, HSLColor copyFillColor,
            Poly2d perimeter, PerimeterResult perimeterResult, RectangularBounds bounds, Guid backgroundId, BackgroundPhoto backgroundPhoto,
            Point2d? entityBackgroundPhotoLocation, Point2d? localOrigin)
            : this(
                entities as EntityCollection ?? new EntityCollection(entities), group, perimeterType, perimeterOptions, constraints, extendedPatternProperties, location, rotation, name, isSelected, patternFillColorStyle, patternFillColor,
                quotaFillColorStyle, quotaFillColor, copyFillColorStyle, copyFillColor
                )
        {
            _perimeter = perimeter;
            _perimeterResult = perimeterResult;
            _bounds = bounds;
            // Overrides the BackgroundId that the main constructor copied from the new Id, so
            // passing Guid.Empty leaves the pattern with an empty background id.
            _backgroundId = backgroundId;
            _backgroundPhoto = backgroundPhoto;
            // Null offsets become the zero point.
            _entityBackgroundPhotoLocation = entityBackgroundPhotoLocation ?? Point2d.Zero;
            _localOrigin = localOrigin ?? Point2d.Zero;
        }

        /// <summary>
        /// Full constructor used by With, Clone and the colour-info constructor. Unlike the main
        /// constructor, it keeps the given persistent id, allowNesting value and striped flags. Id
        /// is still new on every call, and a Guid.Empty persistedId is stored as given, which makes
        /// the PersistentId getter throw.
        /// </summary>
        public Pattern(
            Guid persistedId, EntityCollection entities, Guid group, PerimeterType perimeterType, PerimeterOptions perimeterOptions, PatternConstraintContainer constraints,
            ExtendedPropertyCollection extendedPatternProperties, Point2d location, double rotation,
            string name, bool isSelected, bool allowNesting, PatternFillColorStyle patternFillColorStyle, HSLColor patternFillColor, bool patternFillStriped,
            PatternFillColorStyle quotaFillColorStyle, HSLColor quotaFillColor, bool quotaFillStriped,
            CopyFillColorStyle copyFillColorStyle, HSLColor copyFillColor, bool copyFillStriped, Poly2d perimeter,
            PerimeterResult perimeterResult, RectangularBounds bounds, Guid backgroundId, BackgroundPhoto backgroundPhoto, Point2d entityBackgroundPhotoLocation, Point2d localOrigin,
            IEnumerable<Slice> slices = null)
        {
            if (constraints == null)
                constraints = new PatternConstraintContainer();

            _id = Guid.NewGuid();
            _backgroundId = _id;
            _persistentId = persistedId;
            _group = group;
            // Null entities throw ArgumentException naming the entities parameter.
            _entities = entities ?? throw new ArgumentException("Cannot construct a pattern with a null entity set.", nameof(entities));
            _perimeterType = perimeterType;
            _perimeterOptions = perimeterOptions;
            _constraints = constraints;
            _extendedPatternProperties = extendedPatternProperties;
            _location = location;
            _rotation = rotation;
            _name = name;
            _isSelected = isSelected;
            _allowNesting = allowNesting;
            _patternFillColor = patternFillColor;
            _patternFillColorStyle = patternFillColorStyle;
            _patternFillStriped = patternFillStriped;
            _quotaFillColorStyle = quotaFillColorStyle;
            _quotaFillColor = quotaFillColor;
            _quotaFillStriped = quotaFillStriped;
            _copyFillColorStyle = copyFillColorStyle;
            _copyFillColor = copyFillColor;
            _copyFillStriped = copyFillStriped;
            _perimeter = perimeter;
            _perimeterResult = perimeterResult;
            _bounds = bounds;
            _backgroundId = backgroundId;
            _backgroundPhoto = backgroundPhoto;
            _entityBackgroundPhotoLocation = entityBackgroundPhotoLocation;
            _localOrigin = localOrigin;
            // The Slices setter keeps a List<Slice> argument by reference and copies any other
            // sequence.
            this.Slices = slices;

            RegisterEntityCollectionEvents();
        }

        /// <summary>
        /// Use this constructor to create completely blank patterns from utility methods such
        /// as rating tools
        /// </summary>
        public Pattern(
            Guid persistedId, EntityCollection entities, Guid @group, PerimeterType perimeterType, PerimeterOptions perimeterOptions, PatternConstraintContainer constraints,
            Point2d location, double rotation, string name, bool isSelected, ColorInfo colorInfo)
            : this(
                persistedId, new EntityCollection(entities), group, perimeterType, perimeterOptions, constraints, DefaultExtendedPatternProperties, location, rotation, name, isSelected,
                true, colorInfo.PatternFillColorStyle, colorInfo.PatternFillColor, colorInfo.PatternFillStriped,
                colorInfo.QuotaFillColorStyle, colorInfo.QuotaFillColor, colorInfo.QuotaFillStriped,
                colorInfo.CopyFillColorStyle, colorInfo.CopyFillColor, colorInfo.CopyFillStriped,
                null, null, null, Guid.Empty, null, Point2d.Zero, Point2d.Zero, null)
        {
            // Uses the same centring rule and 0.02 threshold as the location-taking constructor,
            // but Location keeps the value passed in rather than absorbing the offset.
            var entitiesCenter = perimeterType == PerimeterType.Derived ? GetBounds().Center : GetBoxPerimeterBounds().Center;
            if (Math.Abs(entitiesCenter.DistanceTo(Point2d.Zero)) > 0.02)
            {
                var transformation = new Transform2d();
                transformation.Translate(-entitiesCenter);
                Entities.Transform(transformation);
            }
        }

        /// <summary>
        /// Returns a new pattern that takes each non-null argument and otherwise the current value.
        /// Id is always new, while the persistent id is kept unless one is given.
        /// </summary>
        public Pattern With(
            Guid? persistedId = null, EntityCollection entities = null, Guid? group = null, PerimeterType? perimeterType = null, PerimeterOptions perimeterOptions = null,
            PatternConstraintContainer constraints = null, ExtendedPropertyCollection extendedPatternProperties = null, Point2d? location = null, double? rotation = null,
            string name = null, bool? isSelected = null, bool? allowNesting = null, PatternFillColorStyle? patternFillColorStyle = null, HSLColor patternFillColor = null,
            bool? patternFillStriped = null, PatternFillColorStyle? quotaFillColorStyle = null, HSLColor quotaFillColor = null, bool? quotaFillStriped = null,
            CopyFillColorStyle? copyFillColorStyle = null, HSLColor copyFillColor = null, bool? copyFillStriped = null, Poly2d perimeter = null, PerimeterResult perimeterResult = null,
            RectangularBounds bounds = null, Guid? backgroundId = null, BackgroundPhoto backgroundPhoto = null, Point2d? entityBackgroundPhotoLocation = null,
            Point2d? localOrigin = null, IEnumerable<Slice> slices = null, bool cleanup = false)
        {
            // cleanup detaches this instance from its collection. When entities is null, the new
            // pattern keeps the same collection and subscribes to it itself, so without cleanup
            // both patterns react to its changes.
            if (cleanup)
                UnregisterEntityCollectionEvents();
            // Passing entities, perimeter options or a perimeter type makes the cached perimeter,
            // perimeterResult and bounds stale. In that case only the explicitly passed caches,
            // usually null, are used; otherwise the current caches are reused. For example,
            // With(location: p) keeps _perimeter, while With(entities: c) starts with no
            // perimeter.
            bool wasGeometryUpdated = entities != null || perimeterOptions != null || perimeterType.HasValue;

            // allowNesting falls back to the stored value and then to true, so the copy never has
            // a null AllowNesting. Slices fall back to the current list, which the setter then
            // shares by reference.
            Pattern updated = new Pattern(
                persistedId ?? _persistentId,
                entities ?? Entities, group ?? _group, perimeterType ?? _perimeterType, perimeterOptions ?? _perimeterOptions, constraints ?? _constraints, 
                extendedPatternProperties ?? ExtendedPatternProperties, location ?? _location, rotation ?? _rotation, name ?? _name, isSelected ?? _isSelected,
                allowNesting ?? _allowNesting ?? true, patternFillColorStyle ?? _patternFillColorStyle, patternFillColor ?? _patternFillColor, patternFillStriped ?? _patternFillStriped,
                quotaFillColorStyle ?? _quotaFillColorStyle, quotaFillColor ?? _quotaFillColor, quotaFillStriped ?? _quotaFillStriped,
                copyFillColorStyle ?? _copyFillColorStyle, copyFillColor ?? _copyFillColor, copyFillStriped ?? _copyFillStriped,
                wasGeometryUpdated ? perimeter : _perimeter, wasGeometryUpdated ? perimeterResult : _perimeterResult, wasGeometryUpdated ? bounds : _bounds,
                backgroundId ?? _backgroundId, backgroundPhoto ?? _backgroundPhoto,
                entityBackgroundPhotoLocation ?? _entityBackgroundPhotoLocation, localOrigin ?? _localOrigin, slices ?? Slices);

            return updated;
        }

        /// <summary>
        /// Does nothing for Box patterns. For Derived patterns, returns a copy whose entities are grouped with a
        /// counter clockwise perimeter, or a Box pattern if the perimeter is not closed.
        /// </summary>
        public Pattern WithCounterClockwisePerimeter()
        {
            // Any type other than Derived, Box included, returns this same instance.
            if (PerimeterType != PerimeterType.Derived)
                return this;

            // Regroups the entities with a counter clockwise constraint; the entities this returns
            // become the copy's new collection.
            var newGroupResult = Entities.GetGroupedEntities(PerimeterOptions, DirectionConstraint.CounterClockwise);
            // An open perimeter cannot be oriented, so the copy becomes a Box pattern instead. The
            // fourth positional argument is perimeterType, and the last is cleanup, false here, so
            // this instance keeps its subscriptions.
            if (newGroupResult.PerimeterIsClosed == false)
                return With(null, null, null, PerimeterType.Box, null, null, null, null, null, null,
                    null, null, null, null, null, null, null, null, null, null,
                    null, null, null, null, null, null, null, null, null, false);

            // Passing entities marks the geometry as updated, so the copy starts with empty
            // perimeter and bounds caches.
            return With(null, new EntityCollection(newGroupResult.AllEntities), null, null, null, null, null, null, null, null,
                null, null, null, null, null, null, null, null, null, null,
                null, null, null, null, null, null, null, null, null, false);
        }

        #endregion

        #region Entity Collection Handling

        /// <summary>
        /// Must run once for each instance, on the collection it stores; the constructors and
        /// OnDeserialized call it.
        /// </summary>
        private void RegisterEntityCollectionEvents()
        {
            Entities.CollectionChanged += EntityCollectionChanged;
            Entities.BoundsInvalidated += EntityBoundsInvalidated;
        }

        /// <summary>
        /// Only With, when cleanup is set, calls this. Afterwards this instance no longer clears
        /// its caches when the collection changes.
        /// </summary>
        private void UnregisterEntityCollectionEvents()
        {
            Entities.CollectionChanged -= EntityCollectionChanged;
            Entities.BoundsInvalidated -= EntityBoundsInvalidated;
        }

        /// <summary>
        /// Any change reported by the collection clears the derived geometry caches.
        /// </summary>
        private void EntityCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            InvalidateCaches();
        }

        /// <summary>
        /// Handled the same way as a collection change.
        /// </summary>
        private void EntityBoundsInvalidated(object sender, EventArgs e)
        {
            InvalidateCaches();
        }

        #endregion

        #region Properties

        /// <summary>
        /// A new value is assigned by every constructor call, including those behind With and
        /// Clone, so Id does not survive copying; it is kept only through serialization.
        /// </summary>
        [DataMember(Name = "Id", Order = 10)]
        private readonly Guid _id;
        /// <summary>
        /// Gets the pattern ID.
        /// </summary>
        public Guid Id { get { return _id; } }

        [DataMember(Name = "Name", Order = 20)]
        private readonly string _name;
        /// <summary>
        /// Gets the pattern name.
        /// </summary>
        public string Name { get { return _name; } }

        /// <summary>
        /// Only the location-taking constructor adds its centring offset here; the other
        /// constructors store the location as given.
        /// </summary>
        [DataMember(Name = "Location", Order = 30)]
        private readonly Point2d _location;
        /// <summary>
        /// Gets the location.
        /// </summary>
        public Point2d Location { get { return _location; } }

        [DataMember(Name = "Rotation", Order = 40)]
        private readonly double _rotation;
        /// <summary>
        /// The rotation.
        /// </summary>
        public double Rotation { get { return _rotation; } }

        /// <summary>
        /// The field is readonly, but the collection it refers to can change, and several patterns
        /// may share it after With or the EntityCollection-taking constructors.
        /// </summary>
        [DataMember(Name = "Entities", Order = 50)]
        private readonly EntityCollection _entities;
        /// <summary>
        /// Gets the entities.
        /// </summary>
        public EntityCollection Entities { get { return _entities; } }

        [DataMember(Name = "PerimeterType", Order = 60)]
        private PerimeterType _perimeterType;
        /// <summary>
        /// Gets the perimeter type.
        /// </summary>
        public PerimeterType PerimeterType { get { return _perimeterType; } }

        [DataMember(Name = "Constraints", Order = 70)]
        private PatternConstraintContainer _constraints;
        /// <summary>
        /// Gets the constraints.
        /// </summary>
        public PatternConstraintContainer Constraints { get { return _constraints; } }

        [DataMember(Name = "ExtendedPatternProperties", Order = 71)]
        private ExtendedPropertyCollection _extendedPatternProperties;
        /// <summary>
        /// Extended pattern properties.
        /// </summary>
        public ExtendedPropertyCollection ExtendedPatternProperties { get { return _extendedPatternProperties; } }

        /// <summary>
        /// These are single shared instances. Every pattern built through the defaulting
        /// constructors references these same objects, and OnDeserialized assigns
        /// DefaultConstraints to patterns read without constraints, so changing them affects all
        /// such patterns.
        /// </summary>
        public static readonly PatternConstraintContainer DefaultConstraints = new PatternConstraintContainer();
        public static readonly ExtendedPropertyCollection DefaultExtendedPatternProperties = new ExtendedPropertyCollection();

        /// <summary>
        /// Fixed for the lifetime of the instance and passed to every grouping done through
        /// GetGroupedEntities; With produces a pattern with different options.
        /// </summary>
        [DataMember(Name = "PerimeterOptions", Order = 80)]
        private readonly PerimeterOptions _perimeterOptions;
        /// <summary>
        /// Gets a value indicating how the perimeter was determined.
        /// </summary>
        public PerimeterOptions PerimeterOptions { get { return _perimeterOptions; } }

        /// <summary>
        /// Gets the center of the pattern relative to its bounds.
        /// </summary>
        public Point2d GetCenter()
        {
            return GetBounds().Center;
        }

        [DataMember(Name = "IsFlipped", Order = 90)] 
        private readonly bool _isFlipped;

        /// <summary>
        /// Not readonly because OnDeserialized supplies a fixed default when the stored data has no
        /// value.
        /// </summary>
        [DataMember(Name = "PatternFillColor", Order = 101)] 
        private HSLColor _patternFillColor;

        [DataMember(Name = "PatternFillColorStyle", Order = 102)] 
        private readonly PatternFillColorStyle _patternFillColorStyle;
        /// <summary>
        /// Denotes the style of pattern fill to use.
        /// </summary>
        public PatternFillColorStyle PatternFillColorStyle
        {
            get
            {
                return _patternFillColorStyle;
            }
        }

        [DataMember(Name = "PatternFillStriped", Order = 103)] 
        private readonly bool _patternFillStriped;
        /// <summary>
        /// Gets a value indicating whether the pattern fill is striped.
        /// </summary>
        public bool PatternFillStriped { get { return _patternFillStriped; } }

        /// <summary>
        /// Denotes the pattern plot fill color, but not YOUR pattern fill color,
        /// this is the plot fill color for the preview of the pattern.
        /// </summary>
        public HSLColor PatternFillColor { get { return _patternFillColor; } }

        public const PatternFillColorStyle DefaultPatternQuotaFillColorStyle = PatternFillColorStyle.Material;
        
        /// <summary>
        /// The quota fill fields are serialized under the names CustomFillColor and FillColorStyle,
        /// which differ from their property names. Stored data is matched by these data member
        /// names.
        /// </summary>
        [DataMember(Name = "CustomFillColor", Order = 100)] private readonly HSLColor _quotaFillColor;
        [DataMember(Name = "FillColorStyle", Order = 110)] private readonly PatternFillColorStyle _quotaFillColorStyle;

        [DataMember(Name = "QuotaFillStriped", Order = 111)] 
        private readonly bool _quotaFillStriped;
        /// <summary>
        /// Denotes the style of quota fill to use.
        /// </summary>
        public PatternFillColorStyle QuotaFillColorStyle
        {
            get
            {
                return _quotaFillColorStyle;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the quota fill is striped.
        /// </summary>
        public bool QuotaFillStriped { get { return _quotaFillStriped; } }

        /// <summary>
        /// Denotes the plot fill color, but not YOUR fill color, this
        /// is the plot fill color for the preview of the pattern.
        /// </summary>
        public HSLColor QuotaFillColor { get { return _quotaFillColor; } }

        [DataMember(Name = "CustomCopyFillColor", Order = 120)]
        private readonly HSLColor _copyFillColor;
        /// <summary>
        /// Denotes the plot fill color, but not YOUR fill color, this
        /// is the plot fill color for the preview of the pattern.
        /// </summary>
        public HSLColor CopyFillColor { get { return _copyFillColor; } }

        [DataMember(Name = "CopyFillColorStyle", Order = 130)]
        private readonly CopyFillColorStyle _copyFillColorStyle;
        /// <summary>
        /// Denotes the style of copy fill to use.
        /// </summary>
        public CopyFillColorStyle CopyFillColorStyle
        {
            get
            {
                return _copyFillColorStyle;
            }
        }

        [DataMember(Name = "CopyFillStriped", Order = 103)]
        private readonly bool _copyFillStriped;
        /// <summary>
        /// Gets a value indicating whether the copy fill is striped.
        /// </summary>
        public bool CopyFillStriped { get { return _copyFillStriped; } }

        /// <summary>
        /// Not a data member, so slices are not serialized and come back null. Clone and
        /// MakePatternCopy hand the same list to the copy.
        /// </summary>
        private List<Slice> _slices;

        public IEnumerable<Slice> Slices
        {
            get { return _slices; }
            // A List<Slice> value is stored by reference, any other sequence is copied into a new
            // list, and null stays null.
            set => _slices = value != null ? (value as List<Slice> ?? new List<Slice>(value)) : null;
        }


        [DataMember(Name = "Group", Order = 15)]
        private readonly Guid _group;
        /// <summary>
        /// Gets the group that the pattern was created in.
        /// </summary>
        public Guid Group
        {
            get { return _group; }
        }

        /// <summary>
        /// Not serialized, so a deserialized pattern reports false.
        /// </summary>
        private readonly bool _isSelected;
        /// <summary>
        /// Gets a value indicating whether this pattern is selected.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
        }


        /// <summary>
        /// Nullable so that data lacking the member can be read. OnDeserialized turns a missing
        /// value into true, and With and Clone also map null to true.
        /// </summary>
        [DataMember(Name = "AllowNesting", Order = 16)]
        private Nullable<bool> _allowNesting;
        /// <summary>
        /// Gets a value indicating whether this pattern can be nested.
        /// </summary>
        public Nullable<bool> AllowNesting
        {
            get { return _allowNesting; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is nestable.
        /// </summary>
        public bool IsNestable => (AllowNesting ?? true) && Constraints.Quota.HasValidQuota;

        #endregion

        #region Perimeter and Area

        /// <summary>
        /// -1 marks these caches as empty. InvalidateCaches does not reset them; only
        /// OnDeserialized sets them back to -1.
        /// </summary>
        private double _area = -1;
        private double _netArea = -1;

        public double GetArea()
        {
            // Box area is the bounds width times height, so bounds of 10 by 4 give 40. Derived
            // area is the area of the closed perimeter polygon.
            if (_area < 0)
            {
                if (PerimeterType == PerimeterType.Box)
                    _area = GetBounds().Width * GetBounds().Height;
                else
                    _area = GetPerimeter().GetArea();
            }

            return _area;
        }

        /// <summary>
        /// Calculates the net area of the GetPerimeter-determined area, minus the area of the closed polygons represented
        /// by internal entities.
        /// </summary>
        public double GetNetArea(ReadOnlyDictionary<Layer, ToolReference> toolReferenceMap)
        {
            // The result is cached on first use, so a different toolReferenceMap passed later does
            // not change it. Every internal entity without a seam must have its layer as a key of
            // the map, or the lookup throws KeyNotFoundException.
            if (_netArea < 0)
            {
                double grossArea = GetArea();
                if (PerimeterType == PerimeterType.Box)
                    _netArea = grossArea;
                else
                {
                    // Keeps internals without a seam whose tool process is neither Reference nor a
                    // marking process; the closed cycles found among them are the holes subtracted
                    // below.
                    var internals = new EntityCollection(
                        GetPerimeterResult(new PerimeterPathOptions()).Internals.Where
                            (e => 
                                !e.HasSeam() 
                                && toolReferenceMap[e.Layer].ProcessType != ProcessType.Reference && !ProcessTypeUtilities.IsMarkingProcess(toolReferenceMap[e.Layer].ProcessType)));
                    var cycles = internals.GetBestCycles();
                    foreach (var cycle in cycles.Results)
                    {
                        // Each cycle is flattened to a polygon at 0.005 tolerance. With gross area
                        // 100 and holes of area 4 and -9 (clockwise), the net area is 100 - 4 - 9
                        // = 87.
                        var poly = new Poly2d(cycle.Select(e => e.Entity).GetPoly(0.005), false);

                        //Take the magnitude of the area because it may be Clockwise
                        grossArea -= System.Math.Abs(poly.GetArea());
                    }
                    _netArea = grossArea;
                }
            }
            return _netArea;
        }

        public Poly2d GetPerimeter()
        {
            // Cached until InvalidateCaches or GetPerimeterWithNotches clears it.
            if (_perimeter == null)
            {
                if (PerimeterType == PerimeterType.Box)
                    _perimeter = GetBoxPerimeter();
                else
                {
                    // The Derived outline follows the perimeter path including notch geometry,
                    // lets entities be reversed to keep the path continuous, and is flattened at
                    // 0.005.
                    IEnumerable<ContinuousEntity> path = GetPerimeterWithNotches().Perimeter.GetContinuousPath(DirectionOptimization.ForceAllowReversal );
                    var points = path.GetPoly(0.005);
                    _perimeter = new Poly2d(points, false);
                    // Fewer than three points cannot enclose an area, so the box outline is used
                    // instead. Otherwise a copy of the first point is appended as the end to close
                    // the polygon.
                    if (_perimeter.Count < 3)
                        _perimeter = GetBoxPerimeter();
                    else
                        _perimeter = _perimeter.WithEnd(new Point2d(_perimeter.Start.X, _perimeter.Start.Y));
                }
            }

            return _perimeter;
        }

        /// <summary>
        /// Cached outline used for nesting; InvalidateCaches clears it.
        /// </summary>
        private Poly2d _nestingPerimeter;

        public Poly2d GetNestingPerimeter()
        {
            if (_nestingPerimeter == null)
            {
                // A Box pattern without seams nests as its bounds rectangle; a Box pattern with
                // any seam falls through to the calculation below.
                if (PerimeterType == PerimeterType.Box && !Entities.Any(e => e.HasSeam()))
                    _nestingPerimeter = GetBoxPerimeter();

                if (_nestingPerimeter == null)
                {
                    PerimeterResult result = GetPerimeterWithNotches();
                    _nestingPerimeter = GetPreliminaryNestingPerimeter(result);
                    var perimeterBounds = new RectangularBounds(_nestingPerimeter);
                    // For a Box pattern, the result is the rectangle covering both the preliminary
                    // outline and every internal entity. For a Derived pattern with internal
                    // points outside the preliminary outline, it is the rectangle covering the
                    // outline bounds and those points. Otherwise the preliminary outline is used
                    // as is.
                    if (PerimeterType == PerimeterType.Box)
                    {
                        var internalsBounds = new RectangularBounds(result.Internals);
                        _nestingPerimeter = perimeterBounds.Combine(internalsBounds).AsPoly;
                    }
                    else if (AnyInternalsOutsidePerimeter(result, _nestingPerimeter, false, out ICollection<Point2d> outsidePoints, out IList<Entity> outsideInternals))
                        _nestingPerimeter = new RectangularBounds(perimeterBounds.Concat(outsidePoints)).AsPoly;
                }
            }

            return _nestingPerimeter;
        }

        /// <summary>
        /// Cached once; later calls return it whatever PerimeterResult they pass, until
        /// InvalidateCaches clears it.
        /// </summary>
        private Poly2d _preliminaryDerivedNestingPerimeter;

        private Poly2d GetPreliminaryNestingPerimeter(PerimeterResult perimeterWithNotches)
        {
            if (_preliminaryDerivedNestingPerimeter == null)
            {
                IEnumerable<ContinuousEntity> path = perimeterWithNotches.Perimeter.GetContinuousPath(DirectionOptimization.ForceAllowReversal );
                // Uses the external outline of the path at 0.002 tolerance, which is finer than
                // GetPerimeter's 0.005.
                var points = path.GetExternalPoly(0.002);
                var poly = new Poly2d(points, false);
                // Points within 0.02 of each other count as duplicates, and the polygon is rebuilt
                // only when some were removed.
                var verifiedPoints = Poly2d.RemoveDuplicatePoints(poly, 0.02).ToList();
                if (verifiedPoints.Count != poly.Count)
                    poly = new Poly2d(verifiedPoints, true);
                // Too few points fall back to the box outline. Otherwise, if the ends are more
                // than 0.02 apart, a copy of the first point closes the polygon.
                if (poly.Count < 3)
                    poly = GetBoxPerimeter();
                else if (poly.First().IsWithinCircle(poly.Last(), 0.02) == false)
                    poly = poly.WithEnd(new Point2d(poly.First()));
                _preliminaryDerivedNestingPerimeter = poly;
            }
            return _preliminaryDerivedNestingPerimeter;
        }

        /// <summary>
        /// Tests internal entities for sample points outside the given outline. With checkOnly set,
        /// it returns true at the first outside point and leaves the output lists partly filled.
        /// Otherwise it gathers every outside point, and each offending entity once.
        /// </summary>
        private static bool AnyInternalsOutsidePerimeter(
            PerimeterResult perimeterWithNotches, Poly2d nestingPerimeter, bool checkOnly,
            out ICollection<Point2d> outsidePoints, out IList<Entity> outsideInternals)
        {
            outsidePoints = new List<Point2d>();
            outsideInternals = new List<Entity>();
            bool anyOutside = false;
            foreach (Entity entity in perimeterWithNotches.Internals)
            {
                // Entities on the layer named Reference, and notch primitives, never count as
                // outside.
                if (entity.Layer.Name.Equals("Reference", StringComparison.Ordinal) || entity is NotchPrimitive)
                    continue;

                // Sample points come from flattening at 0.020. Drill or punch point entities are
                // tested by their centre only, and other discrete entities by the flattened
                // primitives they are made of.
                var tolerance = new PositiveDouble(0.020);
                IEnumerable<Point2d> points;
                if (entity is ContinuousEntity continuousPrimitive)
                    points = continuousPrimitive.GetPoly(tolerance);
                else if (entity is DiscreteEntity discretePrimitive)
                {
                    if (entity is PointEntity && (entity.Layer.Name.Equals(ProcessType.Drill.ToString(), StringComparison.Ordinal) || entity.Layer.Name.Equals(ProcessType.Punch.ToString(), StringComparison.Ordinal)))
                        points = new [] { discretePrimitive.Center };
                    else
                        points = discretePrimitive.AbsolutePrimitives.SelectMany(p => p.GetPoly(tolerance));
                }
                else
                {
                    // Any other entity kind stops an attached debugger and then throws
                    // NotSupportedException.
                    Debugger.Break();
                    throw new NotSupportedException(entity.GetType().FullName + " is not supported for perimeter testing.");
                }

                bool foundOutside = false;
                foreach (var point in points)
                {
                    //Measurement error tolerance of more than 0.001.
                    if (nestingPerimeter.InPolygon(point, 0.001, 0.020, true) == false)
                    {
                        //If we don't care, just return
                        if (checkOnly)
                            return true;

                        foundOutside = true;
                        anyOutside = true;
                        outsidePoints.Add(point);
                    }
                }
                if (foundOutside)
                    outsideInternals.Add(entity);
            }

            return anyOutside;
        }

        /// <summary>
        /// Box patterns report false with a null grouping. For Derived patterns the grouping is
        /// returned through the out parameter. The perimeter counts as invalid when it is not
        /// closed, or when any internal entity has a point outside the preliminary nesting outline.
        /// </summary>
        public bool HasInvalidDerivedPerimeter(out EntityGroupResult groupedEntities)
        {
            if (PerimeterType != PerimeterType.Derived)
            {
                groupedEntities = null;
                return false;
            }

            groupedEntities = GetGroupedEntities(DirectionConstraint.None, CycleGroups.Perimeter);
            if (!groupedEntities.PerimeterIsClosed)
                return true;

            PerimeterResult result = GetPerimeterWithNotches();
            Poly2d nestingPerimeter = GetPreliminaryNestingPerimeter(result);
            return AnyInternalsOutsidePerimeter(result, nestingPerimeter, true, out ICollection<Point2d> outsidePoints, out IList<Entity> outsideInternals);
        }

        /// <summary>
        /// Runs the same test without checking the perimeter type and returns every internal entity
        /// with a point outside the preliminary outline; an empty list means there are none.
        /// </summary>
        public IList<Entity> GetInternalEntitiesOutsideDerivedPerimeter()
        {
            PerimeterResult result = GetPerimeterWithNotches();
            Poly2d nestingPerimeter = GetPreliminaryNestingPerimeter(result);
            AnyInternalsOutsidePerimeter(result, nestingPerimeter, false, out ICollection<Point2d> outsidePoints, out IList<Entity> outsideInternals);
            return outsideInternals;
        }

        /// <summary>
        /// Rotates each point of the nesting outline about the origin of the pattern's own
        /// coordinates, leaving the cached outline unchanged.
        /// </summary>
        public Poly2d GetRotatedNestingPerimeter(double rotation)
        {
            Poly2d nestingPerimeter = GetNestingPerimeter();
            var rotationTransform = new Transform2d();
            rotationTransform.Rotate(rotation);
            return new Poly2d(nestingPerimeter.Points.Select(point => rotationTransform.Transform(point)).ToList());
        }

        /// <summary>
        /// Rectangle of GetBounds, which covers the notch geometry from the perimeter-with-notches
        /// result.
        /// </summary>
        public Poly2d GetBoxPerimeter()
        {
            return GetBounds().AsPoly;
        }
        
        /// <summary>
        /// Bounding rectangle of the nesting outline rather than of the entities.
        /// </summary>
        public Poly2d GetNestingBoxPerimeter()
        {
            return GetNestingBounds().AsPoly;
        }

        public RectangularBounds GetNestingBounds()
        {
            return new RectangularBounds(GetNestingPerimeter());
        }

        /// <summary>
        /// True when perimeter grouping closes the perimeter. A Box pattern above 400 continuous
        /// entities gets the grouping shortcut instead.
        /// </summary>
        public bool ImportedPatternHasValidPerimeter()
        {
            return GetGroupedEntities(DirectionConstraint.None, CycleGroups.Perimeter).PerimeterIsClosed;
        }

        /// <summary>
        /// These caches are serialized, so a stored perimeter and perimeter result are used as they
        /// are after loading, until something invalidates them.
        /// </summary>
        [DataMember(Name = "Perimeter", Order = 150)]
        protected Poly2d _perimeter;

        [DataMember(Name = "PerimeterResult", Order = 160)]
        protected PerimeterResult _perimeterResult;

        /// <summary>
        /// Returns the cached result whenever one exists and ForceRecalculate is off, whatever
        /// other options are passed.
        /// </summary>
        public PerimeterResult GetPerimeterResult(PerimeterPathOptions perimeterOptions)
        {
            if (_perimeterResult != null && perimeterOptions.ForceRecalculate == false)
                return _perimeterResult;

            // Large Box patterns skip grouping: the perimeter is empty and every entity counts as
            // internal. This result is not cached.
            if (PerimeterType == PerimeterType.Box && Entities.ContinuousEntities.Count() > GiveFreePass)
                return new PerimeterResult(new List<ContinuousEntity>().AsReadOnly(), new List<Entity>(Entities.GetEntities()).AsReadOnly());

            // Groups everything and resolves the outer boundary into a final path. The internals
            // are the outer boundary's originals with their non-path dynamic primitives, each
            // inner path including its final path entities, and all discrete entities.
            EntityGroupResult grouped = GetGroupedEntities(DirectionConstraint.None, CycleGroups.All);
            PathResult outerBoundary = grouped.Perimeter.GetPathEntities(perimeterOptions);
            var internals = new List<Entity>();
            // includeFinalPath is false for the outer boundary, so its path entities appear only
            // as the perimeter and not among the internals.
            internals.AddRange(GetPrimitives(outerBoundary, false, perimeterOptions));
            foreach (var path in grouped.PathsResult.Select(path => path.GetPathEntities(perimeterOptions)))
                internals.AddRange(GetPrimitives(path, true, perimeterOptions));
            internals.AddRange(grouped.DiscreteEntities);
            var result = new PerimeterResult(outerBoundary.Path, internals.AsReadOnly());

            // ForceRecalculate computes without touching the cache. ForceNotchesInline keeps the
            // previous _pathResult, which GetPerimeterWithNotches combines with the cached
            // internals.
            if (perimeterOptions.ForceRecalculate == false)
                _perimeterResult = result;

            if (perimeterOptions.ForceNotchesInline == false)
                _pathResult = outerBoundary;

            return result;
        }

        [DataMember(Name = "Bounds", Order = 140)]
        protected RectangularBounds _bounds;

        //Background photo Values
        [DataMember(Name = "EditBackground", Order = 170)]
        private readonly BackgroundPhoto _backgroundPhoto;
        public BackgroundPhoto BackgroundPhoto { get { return _backgroundPhoto; } }
        [DataMember(Name = "BackgroundID", Order = 180)]
        private readonly Guid _backgroundId;

        public Guid BackgroundId { get { return _backgroundId; } }

        [DataMember(Name = "EntityBackgroundPhotoLocation", Order = 181)]
        private Point2d _entityBackgroundPhotoLocation;

        public Point2d EntityBackgroundPhotoLocation { get { return _entityBackgroundPhotoLocation; } }

        /// <summary>
        /// Set by OnDeserialized when the stored data had no persistent id and a new one was
        /// generated.
        /// </summary>
        public bool PersistentIdCreated;
        [DataMember(Name = "PersistentId", Order = 190)]
        private Guid _persistentId;

        /// <summary>
        /// Gets or sets the persistent id for the pattern. This is guaranteed to survive import round-trips and changes in sizes only.
        /// </summary>
        /// <value>
        /// The persistent id.
        /// </value>
        public Guid PersistentId
        {
            // An empty persistent id throws InvalidExpressionException instead of returning
            // Guid.Empty; Clone reads this property, so cloning such a pattern throws too.
            get
            {
                if (_persistentId == Guid.Empty)
                    throw new InvalidExpressionException("The pattern Persistent ID is Empty. This should never happen and we need to track down the reason it got in this state.");

                return _persistentId;
            }
        }

        #region Perimeter Notches

        /// <summary>
        /// Outer boundary path result kept by GetPerimeterResult. InvalidateCaches leaves it in
        /// place, but clearing _perimeterResult is enough to force a rebuild in
        /// GetPerimeterWithNotches.
        /// </summary>
        private PathResult _pathResult;

        /// <summary>
        /// refresh clears both caches first. When either cache is missing, the perimeter polygon is
        /// cleared and a perimeter result with default options is built and returned. Otherwise a
        /// new PerimeterResult combines the stored outer path with the cached internals.
        /// </summary>
        public PerimeterResult GetPerimeterWithNotches(bool refresh = false)
        {
            if (refresh)
            {
                _perimeterResult = null;
                _pathResult = null;
            }
            if (_perimeterResult == null || _pathResult == null)
            {
                _perimeter = null;
                return GetPerimeterResult(new PerimeterPathOptions());
            }

            return new PerimeterResult(_pathResult.Path, _perimeterResult.Internals);
        }

        /// <summary>
        /// A lazy iterator. Each original entity of the path result is yielded first, followed by
        /// the primitives of its dynamic entities that are not path eligible under the options. The
        /// final path entities follow, yielded themselves only when includeFinalPath is set, each
        /// again followed by its non-eligible dynamic primitives.
        /// </summary>
        private static IEnumerable<Entity> GetPrimitives(
            PathResult pathResult, bool includeFinalPath, PerimeterPathOptions perimeterOptions)
        {
            foreach (var originalEntity in pathResult.Originals)
            {
                yield return originalEntity;
                var entityReference = originalEntity;
                var nonPathwayPrimitives =
                    from dynamicEntity in originalEntity.DynamicEntities
                    where dynamicEntity.IsPathEligible(perimeterOptions) == false
                    from primitive in entityReference.GetDynamicEntityPrimitives(dynamicEntity)
                    select primitive;
                    
                foreach (var primitive in nonPathwayPrimitives)
                    yield return primitive;
            }

            // With originals A and B, final path entity P, and includeFinalPath false, the
            // sequence is A, A's non-path primitives, B, B's non-path primitives, then only P's
            // non-path primitives.
            foreach (var originalEntity in pathResult.Path)
            {
                if (includeFinalPath)
                    yield return originalEntity;

                var seamEntityReference = originalEntity;
                var nonPathwayPrimitives =
                    from dynamicEntity in originalEntity.DynamicEntities
                    where dynamicEntity.IsPathEligible(perimeterOptions) == false
                    from primitive in seamEntityReference.GetDynamicEntityPrimitives(dynamicEntity)
                    select primitive;

                foreach (var primitive in nonPathwayPrimitives)
                    yield return primitive;
            }
        }

        #endregion

        #endregion

        #region Cleanup

        /// <summary>
        /// Clears the perimeter, the perimeter result, both nesting outlines and the bounds,
        /// leaving the area caches and _pathResult as they are. Derived classes that add caches can
        /// override it.
        /// </summary>
        protected virtual void InvalidateCaches()
        {
            _perimeter = null;
            _perimeterResult = null;
            _preliminaryDerivedNestingPerimeter = null;
            _nestingPerimeter = null;
            _bounds = null;
        }

        /// <summary>
        /// Bounds of every entity in the perimeter-with-notches result, cached in _bounds.
        /// </summary>
        public RectangularBounds GetBounds()
        {
            if (_bounds != null)
                return _bounds;

            var builder = new RectangleBuilder();

            foreach (var entity in GetPerimeterWithNotches().AllEntities)
                builder.Include(entity.GetBounds());

            _bounds = builder.GetBounds();
            return _bounds;
        }

        /// <summary>
        /// Bounds of the raw entities. This shares _bounds with GetBounds, so whichever runs first
        /// after an invalidation fills the cache, and the other returns that value.
        /// </summary>
        public RectangularBounds GetBoxPerimeterBounds()
        {
            if (_bounds == null)
            {
                var builder = new RectangleBuilder();

                foreach (var entity in Entities)
                    builder.Include(entity.GetBounds());

                _bounds = builder.GetBounds();
            }
            return _bounds;
        }

        /// <summary>
        /// Bounds as placed: rotated by Rotation and translated by Location minus the bounds
        /// centre. For entities centred on the origin, the translation is just Location.
        /// </summary>
        public RectangularBounds GetPresentationBounds()
        {
            var transformation = new Transform2d();
            transformation.Rotate(Rotation);
            transformation.Translate(Location - GetBounds().Center);
            return GetBounds().Transform(transformation);
        }

        /// <summary>
        /// Copies with cloned entities through the constructor that creates a new persistent id, so
        /// unlike Clone the copy is a distinct pattern. AllowNesting becomes true and the striped
        /// flags false. Cached geometry, constraints, extended properties and slices are shared
        /// with this instance.
        /// </summary>
        public Pattern MakePatternCopy()
        {
            return new Pattern(new EntityCollection(this.Entities.Select(e => e.Clone())), Group, PerimeterType, PerimeterOptions, Constraints,
                ExtendedPatternProperties, Location, Rotation, Name, IsSelected,
                PatternFillColorStyle, PatternFillColor, QuotaFillColorStyle, QuotaFillColor, CopyFillColorStyle, CopyFillColor,
                _perimeter, _perimeterResult, _bounds, _backgroundId, _backgroundPhoto, _entityBackgroundPhotoLocation, _localOrigin) {Slices = _slices};
        }

        /// <summary>
        /// Copies with cloned entities but the same PersistentId, AllowNesting value and striped
        /// flags; a new Id is still assigned. The cached perimeter, perimeter result and bounds are
        /// passed over as they are, and constraints, extended properties, background photo and the
        /// slices list are shared by reference.
        /// </summary>
        public virtual Pattern Clone()
        {
            var clonedEntities = new EntityCollection(Entities.Select(e => e.Clone()));

            return new Pattern(
                PersistentId, clonedEntities, Group, PerimeterType, PerimeterOptions, Constraints, ExtendedPatternProperties, Location, Rotation,
                Name, IsSelected, AllowNesting ?? true, PatternFillColorStyle, PatternFillColor, PatternFillStriped,
                QuotaFillColorStyle, QuotaFillColor, QuotaFillStriped,
                CopyFillColorStyle, CopyFillColor, CopyFillStriped,
                _perimeter, _perimeterResult, _bounds, _backgroundId, _backgroundPhoto, _entityBackgroundPhotoLocation, _localOrigin)
            {
                Slices = _slices
            };
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Data contract deserialization runs neither constructors nor field initializers, so this
        /// handler restores what they would set: the event subscription, defaults for missing
        /// members, and the area cache markers.
        /// </summary>
        [OnDeserialized]
        public void OnDeserialized(StreamingContext c)
        {
            RegisterEntityCollectionEvents();

            if (!_allowNesting.HasValue)
                _allowNesting = true;

            if (_constraints == null)
                _constraints = DefaultConstraints;

            // Removes degenerate entities whose start and end lie within JoinTolerance of each
            // other and whose arc length is at most JoinTolerance.
            var dotEntities = Entities.ContinuousEntities.Where(entity => entity.Start.IsWithinCircle(entity.End, Entity.JoinTolerance) && entity.GetArcLength() <= Entity.JoinTolerance).ToList();
            if (dotEntities.Count > 0)
                Entities.RemoveRange(dotEntities);

            // An unset background offset is taken from the first entity's stored offset.
            if (Entities.Any() && _entityBackgroundPhotoLocation == Point2d.Zero)
            {
                _entityBackgroundPhotoLocation = Entities[0].BackgroundPhotoLocation;
            }

            // Resets the area caches to the -1 marker; without this, the zero left by
            // deserialization would be returned as a cached area.
            _area = -1;
            _netArea = -1;

            // Data without a persistent id gets a new one, and PersistentIdCreated records that it
            // was generated here.
            if (_persistentId == Guid.Empty)
            {
                _persistentId = Guid.NewGuid();
                PersistentIdCreated = true;
            }

            if (_extendedPatternProperties == null)
            {
                _extendedPatternProperties = new ExtendedPropertyCollection();
            }

            // A missing pattern fill colour gets a fixed HSL value.
            if (_patternFillColor == null)
                _patternFillColor = new HSLColor(0d, 1d, 0.5, 0d);
        }

        #endregion

        #region Centering

        /// <summary>
        /// Returns this same instance when the bounds centre is already within 0.00001 of the
        /// origin; otherwise it returns a clone whose entities are shifted by the negated centre.
        /// </summary>
        public Pattern CenterEntities(bool preservePatternLocation = false, bool applyCenterOffsetToLocalOrigin = false)
        {
            RectangularBounds bounds = GetBounds();
            if (bounds.Center.IsWithinCircle(Point2d.Zero, 0.00001))
                return this;

            var transformation = new Transform2d();
            transformation.Translate(-bounds.Center);

            Pattern pattern = Clone();
            pattern.Entities.Transform(transformation);
            if (preservePatternLocation || applyCenterOffsetToLocalOrigin)
            {
                // preservePatternLocation adds the rotated centre to Location, and
                // applyCenterOffsetToLocalOrigin subtracts the centre from LocalOrigin. With
                // rotation 0, Location (100, 50), LocalOrigin (0, 0) and centre (2, 3), the result
                // is Location (102, 53) and LocalOrigin (-2, -3).
                var preservedPatternLocation = preservePatternLocation ? Location + bounds.Center.Rotate(Rotation) : Location;
                var preservedLocalOrigin = applyCenterOffsetToLocalOrigin ? LocalOrigin - bounds.Center : LocalOrigin;
                // Only the eighth argument (location) and the twenty-eighth (localOrigin) are set,
                // and cleanup stays off.
                pattern = pattern.With(null, null, null, null, null, null, null, preservedPatternLocation, null, null, null, null, null, null, null, null, null, null, null, null,
                                null, null, null, null, null, null, null, preservedLocalOrigin);
            }
            return pattern;
        }
         #endregion

        #region Extension data

        /// <summary>
        /// Extension data.
        /// </summary>
        public virtual ExtensionDataObject ExtensionData { get; set; }

        #endregion

        #region Remove Invalid Notches

        /// <summary>
        /// Builds a new collection from Notch.ValidateNotches for each entity and returns it
        /// through With; cleanup, on by default, detaches this instance from its collection.
        /// </summary>
        public Pattern RemoveInvalidNotches(bool cleanup = true)
        {
            var entities = new EntityCollection();
            foreach(var entity in _entities)
            {
                entities.Add(Notch.ValidateNotches(entity));
            }

            return With(null, entities, null, null, null, null, null, null, null,
                null, null, null, null, null, null, null,
                null, null, null, null, null, null, null, null, null, null, null, null, null, cleanup);
            
        }

        #endregion

        #region Transform

        /// <summary>
        /// Returns a copy holding the transformed entities with Location, Rotation and other
        /// settings unchanged; passing entities leaves the copy with empty geometry caches.
        /// </summary>
        public Pattern Transform(ITransform2d transform, bool cleanup = true)
        {
            EntityCollection transformedEntities = Entities.GetTransformedEntities(transform).ToEntityCollection();

            return With(null, transformedEntities, null, null, null, null, null, null, null, 
                null, null, null, null, null, null, null,
                null, null, null, null, null, null, null, null, null, null, null, null, null, cleanup);
        }

        /// <summary>
        /// With scaleDynamicEntities, each entity keeps only the first entity its transform yields,
        /// and a continuous entity with dynamic entities gets a scaled copy of them. Without it,
        /// every transformed entity is kept and dynamic entities are not scaled separately.
        /// </summary>
        public Pattern Scale(double scaleFactor, bool scaleDynamicEntities = false, bool scalePatternLocation = false, bool cleanup = true)
        {
            EntityCollection entities;
            var transformation = new Transform2d();
            transformation.Scale(scaleFactor);
            if (scaleDynamicEntities)
            {
                entities = new EntityCollection();
                foreach (var e in Entities)
                {
                    var transformedEntity = e.GetTransformedEntities(transformation).FirstOrDefault();
                    var continuousEntity = transformedEntity as ContinuousEntity;
                    if (continuousEntity != null && continuousEntity.DynamicEntities.Count > 0)
                    {
                        var dynamicEntities = new DynamicEntityCollection(continuousEntity.DynamicEntities);
                        dynamicEntities.Scale(scaleFactor);
                        entities.Add(continuousEntity.With(dynamicEntities: dynamicEntities.AsReadOnly()));
                    }
                    else
                        entities.Add(transformedEntity);
                }
            }
            else
                entities = Entities.GetTransformedEntities(transformation).ToEntityCollection();
            // Location goes through the same scaling transform only when scalePatternLocation is
            // set.
            var location = scalePatternLocation ? transformation.Transform(Location) : Location;
            return With(null, entities, null, null, null, null, null, location, null, 
                null, null, null, null, null, null, null,
                null, null, null, null, null, null, null, null, null, null, null, null, null, cleanup);
        }

        #endregion

        #region Reversal

        /// <summary>
        /// Reverses each continuous entity when state is true.
        /// </summary>
        public Pattern Reverse(bool state)
        {
            // Reverses the continuous entities in place and returns this same instance; false
            // leaves everything as it is.
            if (state)
                Entities.ForEach<ContinuousEntity>(e => e.Reverse());
            return this;
        }
        
        /// <summary>
        /// DOES NOT reverse entity order. Flips each entity.
        /// </summary>
        public Pattern FlipEntitiesForReverse()
        {
            // Applies ReverseForFlip to each continuous entity in place, keeps the collection
            // order, and returns this instance.
            Entities.ForEach<ContinuousEntity>(e => e.ReverseForFlip());
            return this;
        }

        #endregion

        #region Local Origin

        [DataMember(Name = "LocalOrigin")]
        private Point2d _localOrigin;

        /// <summary>
        /// The entity origin that is forced when the pattern is created.
        /// </summary>
        public Point2d LocalOrigin
        {
            get { return _localOrigin; }
        }

        #endregion

        #region Background Photo

        /// <summary>
        /// True only when a photo is present and it has an image path for this pattern's
        /// BackgroundId.
        /// </summary>
        public bool HasValidBackgroundPhoto
        {
            get {
                return _backgroundPhoto != null && _backgroundPhoto.HasImagePath(_backgroundId);
            }
        }

        public void ApplyLocalOriginToEntities()
        {
            // An origin within JoinTolerance of zero leaves the entities alone. Otherwise each
            // entity is replaced by a clone shifted by the negated origin, iterating over a
            // snapshot because the replacements change the collection. _localOrigin itself is not
            // reset, so a second call shifts the entities again.
            if (_localOrigin.IsWithinCircle(Point2d.Zero, Entity.JoinTolerance))
                return;

            var transformation = Transform2d.Translation(-_localOrigin);
            
            foreach (var entity in Entities.ToList())
            {
                var movedEntity = entity.Clone();
                movedEntity.Transform(transformation);
                Entities.ReplaceEntity(entity, movedEntity);
            }

            InvalidateCaches();
        }

        public void CheckForDuplicatePersistentIds()
        {
            if (!Entities.Any())
                return;

            bool changed = false;
            foreach (var entity in Entities.ToList())
            {
                // Counts against the live collection, so in a set of duplicates every entity
                // except the last gets a new id. If A and B share id X, A is replaced with a new
                // id, after which B is the only X and keeps it.
                if (Entities.Count(e => e.PersistentId == entity.PersistentId) != 1)
                {
                    Entities.ReplaceEntity(entity, entity.With(persistentId: Guid.NewGuid()));
                    changed = true;
                }
            }

            if (changed)
                InvalidateCaches();
        }

        /// <summary>
        /// Does nothing for a zero offset or when there is no valid background photo. Otherwise it
        /// replaces each entity with a clone translated by position and invalidates the caches.
        /// </summary>
        private void PositionEntitiesOnBackgroundPhoto(Point2d position)
        {
            if (!HasValidBackgroundPhoto || position == Point2d.Zero)
                return;

            var transformation = Transform2d.Translation(position);

            foreach (var entity in Entities.ToList())
            {
                var movedEntity = entity.Clone();
                movedEntity.Transform(transformation);
                Entities.ReplaceEntity(entity, movedEntity);
            }

            InvalidateCaches();
        }

        /// <summary>
        /// Moves the entities by the stored background offset;
        /// UndoBackgroundPhotoPositionOnEntities moves them by its negation, so the two calls undo
        /// each other.
        /// </summary>
        public void PositionEntitiesOnBackgroundPhoto()
        {
            PositionEntitiesOnBackgroundPhoto(_entityBackgroundPhotoLocation);
        }

        public void UndoBackgroundPhotoPositionOnEntities()
        {
            PositionEntitiesOnBackgroundPhoto(-_entityBackgroundPhotoLocation);
        }
        #endregion

        #region EnforceCounterClockwisePerimeter
        /// <summary>
        /// This method will reverse the perimeter of the pattern if necessary and will also rectify the missing entities issue
        /// </summary>
        public void EnforceCounterClockwisePerimeter()
        {
            // Box patterns and open perimeters are left unchanged.
            if (PerimeterType == PerimeterType.Box)
                return;

            EntityGroupResult grouped = GetGroupedEntities(DirectionConstraint.None, CycleGroups.Perimeter);
            if (!grouped.PerimeterIsClosed)
                return;
            //Store a collection of old perimeter just for speeeeeed
            EntityCollection oldPerimeter = new EntityCollection(grouped.Perimeter);
            //Get CCW perimeter
            ReadOnlyCollection<ContinuousEntity> newPerimeter = oldPerimeter.GetGroupedEntities(PerimeterOptions, DirectionConstraint.CounterClockwise, CycleGroups.Perimeter).Perimeter;

            // Regrouping only the perimeter entities with a counter clockwise constraint gives the
            // oriented loop, which is then rotated to start at the old first entity. New order C,
            // D, A, B with old first A at index 2 becomes A, B, C, D. When that entity is absent,
            // IndexOf returns -1 and the order is kept.
            int index = newPerimeter.IndexOf((ContinuousEntity)oldPerimeter[0]);

            if (index > 0)
                newPerimeter = newPerimeter.Skip(index).Concat(newPerimeter.Take(index)).ToList().AsReadOnly();

            //Create lists of the difference
            List<Entity> removeEntities = oldPerimeter.Where(o => !newPerimeter.Any(n => o == n)).ToList();
            // Old perimeter entities missing from the new loop, compared with ==, are removed; new
            // ones are appended to the end of the collection, and unchanged ones stay where they
            // are.
            List<Entity> addEntities = newPerimeter.Where(n => !oldPerimeter.Any(o => n == o)).Cast<Entity>().ToList();

            if (removeEntities.Any())
                Entities.RemoveRange(removeEntities);
            if (addEntities.Any())
                Entities.AddRange(addEntities);

            InvalidateCaches();
        }
        #endregion

        #region Seams

        /// <summary>
        /// Walks one group in order. A seam whose start touches the previous seam's end within
        /// JoinTolerance, but has a different start style, gets its start style set to that end
        /// style while keeping its own end style. The replacement is recorded in replacedEntities
        /// and becomes the previous seam for the next step; the collection itself is not changed
        /// here.
        /// </summary>
        private static void FixSeamStylesInGroup(IReadOnlyCollection<ContinuousEntity> group, IDictionary<ContinuousEntity, ContinuousEntity> replacedEntities)
        {
            var firstSeam = group.FirstOrDefault();
            var lastSeam = firstSeam;
            foreach (var entity in group.Skip(1))
            {
                if (entity.HasSeam && lastSeam.HasSeam)
                {
                    if (lastSeam.End.IsWithinCircle(entity.Start, Entity.JoinTolerance) && lastSeam.Seam.EndStyle != entity.Seam.StartStyle)
                    {
                        var replacement = entity.With(seam: new Seam(entity.Seam.Layer, entity.Seam.Width, lastSeam.Seam.EndStyle, entity.Seam.EndStyle));
                        replacedEntities[entity] = replacement;
                        lastSeam = replacement;
                        continue;
                    }
                }

                lastSeam = entity;
            }

            // For a closed group, the first entity's start style is matched to the last entity's
            // end style when those ends touch. A single-entity group is skipped because its first
            // and last share a persistent id. The first entity is never replaced inside the loop,
            // so this is the only replacement it can get.
            var finalSeam = group.LastOrDefault();
            if (firstSeam != null && finalSeam != null && firstSeam.PersistentId != finalSeam.PersistentId)
            {
                if (finalSeam.HasSeam && firstSeam.HasSeam)
                {
                    if (finalSeam.End.IsWithinCircle(firstSeam.Start, Entity.JoinTolerance) && finalSeam.Seam.EndStyle != firstSeam.Seam.StartStyle)
                    {
                        var replacement = firstSeam.With(seam: new Seam(firstSeam.Seam.Layer, firstSeam.Seam.Width, finalSeam.Seam.EndStyle, firstSeam.Seam.EndStyle));
                        replacedEntities[firstSeam] = replacement;
                    }
                }
            }
        }

        /// <summary>
        /// Collects replacements for the perimeter and every path first and applies them
        /// afterwards, so the grouping is not changed while it is walked. The caches are
        /// invalidated only when something changed.
        /// </summary>
        public void MatchSeamStylesInPerimeterAndPaths()
        {
            var grouped = GetGroupedEntities(DirectionConstraint.None, CycleGroups.Continuous);
            var replacedEntities = new Dictionary<ContinuousEntity, ContinuousEntity>();
            //Find seam ends and match their styles
            FixSeamStylesInGroup(grouped.Perimeter, replacedEntities);
            foreach (var group in grouped.PathsResult)
                FixSeamStylesInGroup(group, replacedEntities);

            //Quick exit if nothing to change
            if (replacedEntities.Any() == false)
                return;

            foreach (var replaced in replacedEntities)
                Entities.ReplaceEntity(replaced.Key, replaced.Value);
            InvalidateCaches();
        }

        /// <summary>
        /// Any Mirror or Square start or end style becomes Extend, while the other end keeps its
        /// style. Start Mirror with end Extend becomes Extend at both ends, and start Square with
        /// end Mirror does too.
        /// </summary>
        public void ReplaceUnsupportedSeamStyles()
        {
            bool replaced = false;
            // Iterates over a snapshot of the continuous entities because ReplaceEntity changes
            // the collection during the loop.
            foreach (ContinuousEntity entity in Entities.OfType<ContinuousEntity>().ToList())
            {
                if (entity.Seam.StartStyle == SeamStyle.Mirror || entity.Seam.StartStyle == SeamStyle.Square
                    || entity.Seam.EndStyle == SeamStyle.Mirror || entity.Seam.EndStyle == SeamStyle.Square)
                {
                    var seamStyle = entity.Seam.StartStyle == SeamStyle.Mirror || entity.Seam.StartStyle == SeamStyle.Square ? SeamStyle.Extend : entity.Seam.StartStyle;
                    var endStyle = entity.Seam.EndStyle == SeamStyle.Mirror || entity.Seam.EndStyle == SeamStyle.Square ? SeamStyle.Extend : entity.Seam.EndStyle;
                    var newSeam = new Seam(entity.Seam.Layer, entity.Seam.Width, seamStyle, endStyle);
                    Entities.ReplaceEntity(entity, entity.With(seam: newSeam));
                    replaced = true;
                }
            }
            if (replaced)
                InvalidateCaches();
        }


        #endregion
	}
}
