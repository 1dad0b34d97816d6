/*
 * Builds a TemplatePattern from a pattern and its template parts through a chain of constructors.
 * Every constructor ends in the full one, which passes the pattern's own properties to the base
 * class and stores the template fields. The rebuild constructor renames saved entity ids through
 * the entity map, places the saved points against the pattern's current entities, and then drops
 * groups and controls whose points or entities are missing, recording each one in the error
 * result. Points are placed in three steps: old points that still match are kept, entities left
 * without a point get new ones, and then relations are computed. Two-point controls are added only
 * after the points are in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting.Pattern;
using Templates.Engine.Controls;
using Templates.Engine.Controls.Adjusters;
using Templates.Engine.Controls.Constraints;
using Templates.Engine.Controls.Enhancers;
using Templates.Engine.Controls.Expanders;
using Templates.Engine.Controls.Modifiers;
using Templates.Engine.Groups;
using Templates.Engine.IO;
using Templates.Engine.Paths;
using Templates.Engine.Positioners;
using Templates.Engine.Settings;
using Group = Templates.Engine.Groups.Group;

namespace Templates.Engine
{
    public partial class TemplatePattern
    {
        #region .ctors
        /// <summary>
        /// Builds a template around a pattern, taking its template points from the points given (or,
        /// when there are none, from the entities) and placing the controls on them.
        /// </summary>
        /// <param name="computeTemplatePoints">If true, the points are matched against the entities and relations are worked out again.</param>
        private TemplatePattern(Pattern pattern, TemplateSettings settings, Dictionary<Guid, EntityRebuildSource> entityMaps, ControlCollection controls,
                                TemplatePointDictionary points, GroupCollection groups, Point2d location, bool computeTemplatePoints, Poly2d perimeter,
                                PerimeterResult perimeterResult, RectangularBounds bounds, bool variablesApplied)
            : this(pattern, settings, new EntityCollection(pattern.Entities), entityMaps, controls, new List<TemplatePath>(), new TemplatePointDictionary(),
                   groups, location, perimeter, perimeterResult, bounds, variablesApplied)
        {
            // When the points are recomputed, the copies are made without their connected points,
            // because PlaceTemplatePoints works the relations out again. Otherwise the copies keep
            // their connections and go straight into _points. Both kinds of copy get a fresh empty
            // PositionerSet.
            if (computeTemplatePoints)
            {
                // The chained constructor starts _points as a new empty dictionary, so whatever
                // this call places is all the template will hold.
                PlaceTemplatePoints(CopyPoints(points, false));
            }
            else
            {
                _points.AddRange(CopyPoints(points, true));
            }

            // This runs only after _points is filled. In the rebuild constructor, the two-point
            // controls that are gone after this call are reported as removed, so the call can drop
            // controls as well as add them.
            AddTwoPointControls();
        }

        /// <summary>
        /// Takes every part of the template as given.
        /// </summary>
        private TemplatePattern(Pattern pattern, TemplateSettings settings, EntityCollection entities, Dictionary<Guid, EntityRebuildSource> entityMaps,
                                ControlCollection controls, List<TemplatePath> paths, TemplatePointDictionary points, GroupCollection groups, Point2d location,
                                Poly2d perimeter, PerimeterResult perimeterResult, RectangularBounds bounds, bool variablesApplied)
            : base(pattern.PersistentId, entities, pattern.Group, pattern.PerimeterType, pattern.PerimeterOptions, pattern.Constraints,
                   pattern.ExtendedPatternProperties, location, pattern.Rotation, pattern.Name, pattern.IsSelected, pattern.AllowNesting ?? true,
                   pattern.PatternFillColorStyle, pattern.PatternFillColor, pattern.PatternFillStriped, pattern.QuotaFillColorStyle, pattern.QuotaFillColor,
                   pattern.QuotaFillStriped, pattern.CopyFillColorStyle, pattern.CopyFillColor, pattern.CopyFillStriped, perimeter, perimeterResult, bounds,
                   pattern.BackgroundId, pattern.BackgroundPhoto, pattern.EntityBackgroundPhotoLocation, pattern.LocalOrigin, pattern.Slices)
        {
            _templateSettings = settings;
            // A new dictionary is built from the one passed in, so later changes to this
            // template's map do not reach the caller's dictionary. The controls, paths, points and
            // groups below are stored as references and stay shared with the caller.
            _entityMaps = new Dictionary<Guid, EntityRebuildSource>(entityMaps);
            _controls = controls;
            _paths = paths;
            _points = points;
            _groups = groups;
            _variablesApplied = variablesApplied;
        }

        /// <summary>
        /// Rebuilds a saved template on a pattern of the project. The entity map renames the saved
        /// entity ids to the pattern's; controls and groups left without their points or entities
        /// are dropped and reported in the error result.
        /// </summary>
        internal TemplatePattern(Pattern pattern, SerializableTemplatePattern serialized, TemplateSettings settings, Dictionary<Guid, Guid> entityMap,
                                 out TemplatePatternErrorResult errorResult)
            : this(pattern, settings, new EntityCollection(pattern.Entities),
                   serialized.EntityMaps.ToDictionary(m => MapId(m.Key, entityMap), m => m.Value), MapControls(serialized.Controls, entityMap),
                   new List<TemplatePath>(), new TemplatePointDictionary(),
                   new GroupCollection(serialized.Groups.Select(g => new Group(g.Entities.Select(id => MapId(id, entityMap)).ToList(), g.InsertionPointId, g.InsertionPoint))),
                   pattern.Location, pattern.GetPerimeter(), pattern.GetPerimeterResult(new PerimeterPathOptions(false, false)), pattern.GetBounds(), false)
        {
            // Created before any pruning so removed groups and controls can be added as they are
            // found. As an out parameter it has to be assigned before the constructor returns.
            errorResult = new TemplatePatternErrorResult(this);

            // The saved points are rebuilt with the entity ids in their maps renamed through
            // MapId. Their connections and positioners are passed as null, so PlaceTemplatePoints
            // and the later control placement fill them in.
            var points = serialized.TemplatePoints.Values.Select(p => new TemplatePoint(p.Point, p.Id, null, null,
                new EntityMapCollection(p.EntityMaps.Select(m => new PointEntityMap(MapId(m.EntityId, entityMap), m.Relationship, m.EntityPointIndex))),
                null, p.IsTransient));
            // After this, _points can lack some saved ids, and those gaps decide which groups and
            // controls are pruned below.
            PlaceTemplatePoints(points);

            // A group is dropped when its insertion point was not placed, or when any of its
            // mapped entity ids matches no entity of the pattern. For example, a group over A and
            // B, where B has no mapping and no entity with that id, is removed. ToList takes a
            // snapshot first, so _groups is not changed while it is being enumerated.
            foreach (var group in _groups.Where(g => !_points.ContainsKey(g.InsertionPointId) || !g.Entities.All(id => Entities.Any(e => e.PersistentId == id))).ToList())
            {
                _groups.Remove(group);
                errorResult.RemovedGroups.Add(group);
            }

            // IsPlaced decides per control type which point and element ids must still exist. The
            // snapshot lets RemoveFromCollection change _controls during the loop.
            foreach (var control in _controls.GetAllControls().Where(c => !IsPlaced(c)).ToList())
            {
                RemoveFromCollection(control);
                errorResult.RemovedControls.Add(control);
            }

            // A snapshot is taken before AddTwoPointControls, so Except yields the controls it
            // held before and no longer holds. Controls that the call adds are not reported.
            var twoPointControls = _controls.TwoPointControls.ToList();
            AddTwoPointControls();
            errorResult.RemovedControls.AddRange(twoPointControls.Except(_controls.TwoPointControls));
        }

        /// <summary>
        /// A pattern read from a legacy template file, with the points read with it.
        /// </summary>
        internal TemplatePattern(EntityCollection entities, TemplatePointDictionary templatePoints, string name, Point2d location)
            : this(new Pattern(entities).With(persistedId: Guid.NewGuid(), location: location, name: name), TemplateSettings.GetDefaultSettings(), entities,
                   new Dictionary<Guid, EntityRebuildSource>(), new ControlCollection(), new List<TemplatePath>(), templatePoints, new GroupCollection(),
                   location, null, null, null, false)
        {
            // The legacy points are passed in as _points already, so only their relations are
            // computed. The pattern gets a new Guid, default settings, and no perimeter or bounds.
            ComputeTemplatePointRelations();
        }
        #endregion .ctors

        /// <summary>
        /// Applied to every rebuilt entity: notches that no longer fit on its new length are dropped.
        /// </summary>
        private static ContinuousEntity RunPostProcessing(ContinuousEntity entity)
        {
            // Notches are updated from the entity's current geometry, and the same entity instance
            // is returned.
            entity.UpdateNotchesFromGeometryChange();
            return entity;
        }

        /// <summary>
        /// Keeps the points that still match the entities, gives points to the entities left
        /// without one and connects the points along the entities.
        /// </summary>
        private void PlaceTemplatePoints(IEnumerable<TemplatePoint> points)
        {
            // The indexer assignment means that, if two entities share a PersistentId, the later
            // one wins instead of an exception being thrown.
            var entityDictionary = new Dictionary<Guid, Entity>();
            foreach (var entity in Entities)
            {
                entityDictionary[entity.PersistentId] = entity;
            }

            // Old points are placed first. The query below then picks only the entities that no
            // placed point relates to. For example, if a saved point still maps to entity E, E
            // gets no new points.
            AddOldTemplatePoints(new TemplatePointDictionary(points), entityDictionary, _templateSettings.ExposeInteriorPoints);
            CreateTemplatePointsFromEntities(Entities.Where(e => !_points.Values.Any(p => p.EntityMaps.HasRelationship(e.PersistentId))).ToList(),
                                             _templateSettings.ExposeInteriorPoints);
            // Relations are computed once every point, old and new, is in _points.
            ComputeTemplatePointRelations();
        }

        /// <summary>
        /// Copies of the points without positioners or path counterparts, which are worked out again
        /// when the controls are placed.
        /// </summary>
        private static IEnumerable<TemplatePoint> CopyPoints(TemplatePointDictionary points, bool keepConnections)
        {
            // The sixth argument is always a new empty PositionerSet. Only keepConnections decides
            // whether the connected point ids are carried over.
            return points.Values.Select(p => new TemplatePoint(p.Point, p.Id, keepConnections ? new List<Guid>(p.ConnectedPoints) : null, null,
                                                               new EntityMapCollection(p.EntityMaps), new PositionerSet(), p.IsTransient)).ToList();
        }

        private bool IsPlaced(Control control)
        {
            // AngleConstraint is tested before TwoPointControl, so an angle is judged by all three
            // of its points. A control that matches none of the cases counts as placed and is
            // never pruned.
            switch (control)
            {
                case AngleConstraint angle:
                    return _points.ContainsKey(angle.StartPointId) && _points.ContainsKey(angle.AdjacentPoint1) && _points.ContainsKey(angle.AdjacentPoint2);
                case TwoPointControl twoPoint:
                    return _points.ContainsKey(twoPoint.StartPointId) && _points.ContainsKey(twoPoint.EndPointId);
                case Adjuster adjuster:
                    return HasElement(adjuster.ElementId);
                case Enhancer enhancer:
                    return _points.ContainsKey(enhancer.ConnectingPointId) && HasElement(enhancer.NeighboringEntityId1) && HasElement(enhancer.NeighboringEntityId2);
                case ArrayModifier array:
                    return _points.ContainsKey(array.InsertionPointId);
                case PolarArrayModifier polarArray:
                    return _points.ContainsKey(polarArray.InsertionPointId) && _points.ContainsKey(polarArray.RotationCenterPointId);
                default:
                    return true;
            }
        }

        private void RemoveFromCollection(Control control)
        {
            switch (control)
            {
                case TwoPointControl twoPoint:
                    _controls.TwoPointControls.Remove(twoPoint);
                    break;
                case Adjuster adjuster:
                    _controls.Adjusters.Remove(adjuster);
                    break;
                case Expander expander:
                    _controls.Expanders.Remove(expander);
                    break;
                case Enhancer enhancer:
                    _controls.Enhancers.Remove(enhancer);
                    break;
                case Modifier modifier:
                    _controls.Modifiers.Remove(modifier);
                    break;
            }
        }

        private static Guid MapId(Guid id, Dictionary<Guid, Guid> entityMap)
        {
            // Ids missing from the map pass through unchanged. With the map {A→B}, A gives B and C
            // gives C.
            return entityMap.TryGetValue(id, out var newId) ? newId : id;
        }

        private static ControlCollection MapControls(ControlCollection controls, Dictionary<Guid, Guid> entityMap)
        {
            // Only adjusters and enhancers have entity ids renamed. Two-point controls, expanders
            // and modifiers are put into new collections with their ids as saved.
            return new ControlCollection(new TwoPointControlCollection(controls.TwoPointControls),
                                         controls.Adjusters.Select(a => a.With(elementId: MapId(a.ElementId, entityMap))).ToList(),
                                         new List<Expander>(controls.Expanders),
                                         controls.Enhancers.Select(e => e.With(MapId(e.NeighboringEntityId1, entityMap), MapId(e.NeighboringEntityId2, entityMap))).ToList(),
                                         new List<Modifier>(controls.Modifiers));
        }
    }
}
