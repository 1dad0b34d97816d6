/*
 * Holds a parametric pattern: template points derived from entity ends, centers and vertices, plus
 * the controls, paths and groups that say how those points may move. Editing methods change the
 * shared _points, _paths and _controls in place. They must keep each end point's positioners, the
 * path counterparts and the path directions consistent with the controls, and they clear the
 * cached control bounds when controls change. ApplyVariables runs the solve in a fixed order: give
 * undetermined paths a direction, dead-reckon path points, relax positioners on the remaining
 * points, apply expanders, rebuild entities from their points, run adjusters, enhancers and
 * modifiers, read control values back, and recenter. With, CloneTemplatePattern and
 * ComputeInteriorTemplatePoints return new instances rather than changing this one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Plotting;

using Templates.Engine.Controls;
using Templates.Engine.Controls.Adjusters;
using Templates.Engine.Controls.Constraints;
using Templates.Engine.Controls.Enhancers;
using Templates.Engine.Controls.Expanders;
using Templates.Engine.Controls.Extenders;
using Templates.Engine.Controls.Modifiers;
using Templates.Engine.Exceptions;
using Templates.Engine.Extensions;
using Templates.Engine.Groups;
using Templates.Engine.IO;
using Templates.Engine.Positioners;
using Templates.Engine.Properties;
using Templates.Engine.Settings;
using Templates.Engine.Utilities;
using Templates.Engine.Variables;
using Group = Templates.Engine.Groups.Group;

namespace Templates.Engine
{
    /// <summary>
    /// Represents a parameterized <see cref="Pattern"/>
    /// </summary>
    [DataContract(Name = "TemplatePattern", Namespace = "http://quaneren.com/xml", IsReference = true)]
    [DebuggerDisplay("Name: {Name}, PID: {PersistentId}")]
    [Obfuscation(Exclude = true)]
    [Serializable]
    public partial class TemplatePattern : Pattern
    {
        #region Fields
        /// <summary>
        /// Each path is an ordered list of template point ids joined by extenders, and
        /// FoundDirection tells whether its start point is fixed. The editing methods replace
        /// TemplatePath entries rather than edit them. They link the two ends of an undetermined
        /// path in each other's PathCounterparts and unlink them once a start is set.
        /// </summary>
        [OptionalField]
        private readonly List<Templates.Engine.Paths.TemplatePath> _paths;
        /// <summary>
        /// Keyed by the persistent id of a source entity. CreateTemplatePointsFromEntities stores a
        /// RectangleEntityRebuildSource for each rectangle it turns into a poly, so a later pass
        /// can reuse the corner point ids through GetPointId and drop the earlier center point.
        /// </summary>
        [OptionalField]
        private readonly Dictionary<Guid, EntityRebuildSource> _entityMaps;
        /// <summary>
        /// Holds two-point controls, adjusters, expanders, enhancers and modifiers. Methods that
        /// add, remove or replace controls call InvalidateControlBounds, because GetControlBounds
        /// caches a box that includes every control's bounds.
        /// </summary>
        [OptionalField]
        private readonly ControlCollection _controls;
        /// <summary>
        /// Template points keyed by id. A point's EntityMaps say which entities use it and how:
        /// start, end, insertion or interior vertex, with an optional index. Its Positioners hold
        /// the constraints of the two-point controls that end at it, looked up by the control's
        /// start point and type.
        /// </summary>
        [OptionalField]
        private readonly TemplatePointDictionary _points;
        /// <summary>
        /// The settings the pattern was built with. RemoveGroup reads ExposeInteriorPoints from
        /// them to decide whether the recreated points include poly and spline vertices.
        /// </summary>
        [OptionalField]
        private readonly TemplateSettings _templateSettings;
        /// <summary>
        /// Entity groups. Each group owns one template point (InsertionPointId) whose movement
        /// TryRebuildGroupedEntity applies to every entity in the group.
        /// </summary>
        [OptionalField]
        private readonly GroupCollection _groups;
        /// <summary>
        /// Set on the pattern that ApplyVariables returns, or on this instance itself when it has
        /// no controls.
        /// </summary>
        [OptionalField]
        private bool _variablesApplied;
        /// <summary>
        /// Filled lazily by GetControlBounds; null means the box must be recomputed.
        /// </summary>
        [OptionalField]
        private RectangularBounds _controlBounds;
        #endregion Fields

        #region .ctors
        /// <summary>
        /// Initializes a new instance of the <see cref="TemplatePattern"/> class.
        /// </summary>
        /// <param name="pattern">The pattern.</param>
        /// <param name="settings">Template *.ait file settings.</param>
        public TemplatePattern(Pattern pattern, TemplateSettings settings)
            : this(pattern, settings, new Dictionary<Guid, EntityRebuildSource>(), new ControlCollection(), new TemplatePointDictionary(), new GroupCollection(),
                    pattern.Location, true, pattern.GetPerimeter(), pattern.GetPerimeterResult(new PerimeterPathOptions(false, false)), pattern.GetBounds(), false)
        { }
        #endregion .ctors

        /// <summary>
        /// Creates a true deep copy of the TemplatePattern.
        /// </summary>
        /// <returns></returns>
        public TemplatePattern CloneTemplatePattern()
        {
            // Each path is rebuilt as a new TemplatePath with the same point ids and direction
            // flag, in a new list, so paths replaced or removed on the clone do not alter this
            // instance's list.
            var newPaths = new List<Templates.Engine.Paths.TemplatePath>(_paths.Select(p => new Templates.Engine.Paths.TemplatePath(p.PathPoints, p.FoundDirection)));

            // Entities, controls, points and groups go through their copying helpers (new
            // EntityCollection, Clone, ClonePoints, new GroupCollection), while location,
            // perimeter, bounds and the applied flag are carried over as they are.
            return new TemplatePattern(this, _templateSettings, new EntityCollection(Entities), _entityMaps, Controls.Clone(), newPaths, _points.ClonePoints(),
                        new GroupCollection(_groups), Location, _perimeter, _perimeterResult, _bounds, _variablesApplied);
        }

        /// <summary>
        /// Creates a copy of itself using non-null parameters
        /// </summary>
        /// <param name="controls">The template controls.</param>
        /// <param name="location"></param>
        /// <param name="computeTemplatePoints">Recompute the template points with updated controls.</param>
        /// <param name="reapplyControlPositioners"></param>
        /// <returns></returns>
        public TemplatePattern With(ControlCollection controls = null, Point2d? location = null, bool computeTemplatePoints = false,
                                    bool reapplyControlPositioners = true)
        {
            // With reapplyControlPositioners true, the overload without entities and paths is used
            // and computeTemplatePoints is passed on. With false, the current Entities and _paths
            // are handed over unchanged; ApplyVariables relies on this to keep its rebuilt
            // geometry. Null controls or location fall back to the current values.
            return reapplyControlPositioners
                ? new TemplatePattern(this, _templateSettings, _entityMaps, controls ?? Controls, _points, _groups, location ?? Location, computeTemplatePoints,
                                        _perimeter, _perimeterResult, _bounds, _variablesApplied)
                : new TemplatePattern(this, _templateSettings, Entities, _entityMaps, controls ?? Controls, _paths, _points, _groups, location ?? Location,
                                        _perimeter, _perimeterResult, _bounds, _variablesApplied);
        }

        /// <summary>
        /// Creates a copy of the template with its template points recomputed, with or without interior points exposed.
        /// </summary>
        /// <param name="expose">If true, interior points are exposed.</param>
        /// <returns></returns>
        public TemplatePattern ComputeInteriorTemplatePoints(bool expose)
        {
            // Works on a deep copy so that the positioners on this instance's points are left
            // untouched.
            var clone = CloneTemplatePattern();
            foreach (var pointId in clone.TemplatePoints.Keys.ToList())
            {
                // Keeps each point's location and entity maps but gives it an empty PositionerSet,
                // so no point constraints carry into the rebuilt pattern. The keys are snapshotted
                // with ToList before the loop writes to the dictionary.
                clone.TemplatePoints[pointId] = clone.TemplatePoints[pointId].With(null, null, new PositionerSet());
            }

            // Rebuilds through the serializable form, using fresh settings for the requested
            // exposure and an empty id map. The error result is discarded, so this method returns
            // whatever pattern that constructor produces.
            return new TemplatePattern(clone, new SerializableTemplatePattern(clone), new TemplateSettings(expose), new Dictionary<Guid, Guid>(),
                                        out TemplatePatternErrorResult _);
        }

        #region Properties
        /// <summary>
        /// Indicates whether or not the integer parameter settings have been applied, a precondition to many processes
        /// </summary>
        public bool VariablesApplied
        {
            get { return _variablesApplied; }
            private set { _variablesApplied = value; }
        }

        /// <summary>
        /// Gets a dictionary of template points, which don't correspond to entities.
        /// </summary>
        /// <value>
        /// The template points.
        /// </value>
        public TemplatePointDictionary TemplatePoints { get { return _points; } }

        /// <summary>
        /// Gets the template controls.
        /// </summary>
        /// <value>
        /// The template controls.
        /// </value>
        public ControlCollection Controls { get { return _controls; } }

        /// <summary>
        /// Gets a collection of point-to-point templates.
        /// </summary>
        /// <value>
        /// The template point paths.
        /// </value>
        public IReadOnlyList<Templates.Engine.Paths.TemplatePath> Paths { get { return _paths; } }

        /// <summary>
        /// Gets the entity groups.
        /// </summary>
        /// <value>
        /// The entity groups.
        /// </value>
        public GroupCollection Groups { get { return _groups; } }

        /// <summary>
        /// Entity Maps key'd by an original entity's Id
        /// </summary>
        internal ReadOnlyDictionary<Guid, EntityRebuildSource> EntityMaps { get { return new ReadOnlyDictionary<Guid, EntityRebuildSource>(_entityMaps); } }

        /// <summary>
        /// Gets the template settings.
        /// </summary>
        /// <value>
        /// The template settings.
        /// </value>
        public TemplateSettings TemplateSettings { get { return _templateSettings; } }

        /// <summary>
        /// Gets a value indicating whether or not a part contains undetermined paths.
        /// </summary>
        /// <value><c>true</c> if [any undetermined paths]; otherwise, <c>false</c>.</value>
        public bool AnyUndeterminedPaths { get { return _paths.Any(p => !p.FoundDirection); } }

        /// <summary>
        /// Gets a collection of modifiable text entities for use by the Integer Parameter Utility.
        /// </summary>
        /// <value>
        /// The modifiable text entities.
        /// </value>
        public IEnumerable<ModifiableTextEntity> ModifiableTextEntities
        {
            // A lazy iterator, so each enumeration walks Entities again. Null entries are skipped.
            // Text, barcode and font entities are tested in that order and wrapped, and every
            // other entity type yields nothing.
            get
            {
                foreach (var entity in Entities)
                {
                    if (entity == null) { continue; }

                    var asText = entity as TextEntity;
                    if (asText != null) { yield return new ModifiableTextEntity(asText); continue; }

                    var asBarcode = entity as BarcodeEntity;
                    if (asBarcode != null) { yield return new ModifiableTextEntity(asBarcode); continue; }

                    var asFont = entity as FontEntity;
                    if (asFont != null) { yield return new ModifiableTextEntity(asFont); }
                }
            }
        }
        #endregion Properties

        /// <summary>
        /// Gets the count of undetermined paths ending at a given point
        /// </summary>
        /// <param name="endPoint">The point id.</param>
        /// <returns>System.Int32.</returns>
        public int UndeterminedPathsEndingAt(Guid endPoint)
        {
            // Counts paths that still lack a direction and have endPoint as their first or last
            // point; a point that is only interior to such paths gives zero.
            return _paths.Count(p => !p.FoundDirection && p.PointIsAnEndPoint(endPoint));
        }

        /// <summary>
        /// Determines whether the specified identifier has element.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns><c>true</c> if the specified identifier has element; otherwise, <c>false</c>.</returns>
        public bool HasElement(Guid id)
        {
            // Entity persistent ids are searched first by a linear scan, then template point ids;
            // either match returns true.
            return Entities.Any(e => e.PersistentId == id) || _points.ContainsKey(id);
        }

        /// <summary>
        /// Gets the bounds of entities and template controls.
        /// Templates' bounds are determined by only template entities, so this method is used to retrieve a bounding box that completely wraps every
        /// part of a template.
        /// </summary>
        public RectangularBounds GetControlBounds()
        {
            // Built once and cached. It starts from the pattern's own bounds and grows to include
            // each control's bounds, and later calls return the same object until
            // InvalidateControlBounds clears it.
            if (_controlBounds == null)
            {
                var rect = new RectangleBuilder(GetBounds());

                // Each control measures itself against this pattern, so the box reflects the point
                // positions at the time it was built; only InvalidateControlBounds forces a
                // rebuild.
                foreach (var control in _controls.GetAllControls())
                {
                    rect.Include(control.GetBounds(this));
                }

                _controlBounds = rect.GetBounds();
            }

            return _controlBounds;
        }

        /// <summary>
        /// Computes the bounds of a template and it's controls as they would appear in PCE 
        /// given originals bounds are at origin and theoretical elements are rotated/offset.
        /// </summary>
        /// <returns></returns>
        public RectangularBounds GetControlPresentationBounds()
        {
            // The rotation goes into the transform before the translation that moves the bounds
            // center to Location. Example: with Location (10, 5) and a bounds center of (2, 1),
            // the translation added after the rotation is (8, 4).
            var transform = new Transform2d();
            transform.Rotate(Rotation);
            transform.Translate(Location - GetBounds().Center);
            var controlBounds = GetControlBounds();
            return controlBounds.Transform(transform);
        }

        /// <summary>
        /// Clears the cache read by GetControlBounds. It is called by the methods here that add,
        /// remove or reshape controls and paths.
        /// </summary>
        private void InvalidateControlBounds()
        {
            _controlBounds = null;
        }

        #region AddTemplatePattern methods
        /// <summary>
        /// Reconciles template points from an earlier state with the current entities. Each point
        /// is first filtered by the exposure rules. Then each of its maps is checked: the entity
        /// must still exist and still yield the same position within 1e-12. Matching points are
        /// kept, mismatching maps are split off into points at the entities' real positions, and
        /// maps to missing entities are dropped. Results are collected in pointsToAdd and written
        /// to _points only at the end.
        /// </summary>
        private void AddOldTemplatePoints(TemplatePointDictionary templatePoints, IReadOnlyDictionary<Guid, Entity> entityDictionary,
                                            bool exposeInteriorPoints)
        {
            var pointsToAdd = new List<TemplatePoint>();

            foreach (var kvp in templatePoints)
            {
                TemplatePoint pt = kvp.Value;

                // Enumerable.All returns true for an empty list, so when interior points are
                // hidden a point with no maps at all is skipped here as well.
                if (!exposeInteriorPoints)
                {
                    //Don't give a template point to a point which only identifies interior points
                    if (pt.EntityMaps.All(m => m.Relationship == EntityPointRelationship.InteriorPoint))
                    {
                        continue;
                    }
                }

                // In exposed mode, a point whose single map is an insertion point is dropped when
                // its entity is gone or is a poly or rectangle, since those entities are given
                // vertex points instead. Insertion points on other entity types pass through.
                if (exposeInteriorPoints && pt.EntityMaps.Count == 1)
                {
                    //Don't give a template point to insertion points unless they are on a non-simple entity (e.g. rect, poly)
                    if (pt.EntityMaps[0].Relationship == EntityPointRelationship.InsertionPoint)
                    {
                        if (!entityDictionary.ContainsKey(pt.EntityMaps[0].EntityId))
                        {
                            continue;
                        }

                        var ent = entityDictionary[pt.EntityMaps[0].EntityId];
                        if (ent is PolyEntity || ent is RectangleEntity) { continue; }
                    }
                }

                // Scratch state for one point: ids of missing entities, whether every found entity
                // still lands on the point, the nearest differing entity position, and each
                // mismatching map with its actual position. The nearest position starts at
                // MaxValue so the first mismatch replaces it.
                var missingEntities = new List<Guid>();
                bool entitiesMatchPoint = true;
                var closestPoint = new Point2d(double.MaxValue, double.MaxValue);
                var unequalEntityPoints = new Dictionary<PointEntityMap, Point2d>();
                foreach (var map in pt.EntityMaps)
                {
                    if (entityDictionary.TryGetValue(map.EntityId, out var ent))
                    {
                        Point2d? entPt;
                        try
                        {
                            // A map whose entity can no longer yield that relationship or index
                            // makes GetEntityPoint throw. The catch treats that map like one whose
                            // entity is missing.
                            entPt = EngineUtilities.GetEntityPoint(ent, map.Relationship, map.EntityPointIndex);
                        }
                        catch
                        {
                            missingEntities.Add(map.EntityId);
                            continue;
                        }

                        // A tolerance of 1e-12 is effectively exact equality. entitiesMatchPoint
                        // is a running AND, so once a mismatch is seen it stays false and the
                        // nearest-position search runs for every later map.
                        bool areEqual = entPt.Value.IsWithinCircle(pt.Point, 1e-12);
                        entitiesMatchPoint &= areEqual;

                        if (!entitiesMatchPoint)
                        {
                            if (entPt.Value.DistanceTo(pt.Point) < closestPoint.DistanceTo(pt.Point))
                            {
                                closestPoint = entPt.Value;
                            }

                            if (!areEqual) { unequalEntityPoints.Add(map, entPt.Value); }
                        }
                    }
                    else
                    {
                        missingEntities.Add(map.EntityId);
                    }
                }

                // Branches in order: no missing entity and all maps matching keeps the point as
                // is; no missing entity with a mismatch splits it; some but not all entities
                // missing drops those maps and splits on a mismatch. A point whose entities are
                // all missing fits no branch and is discarded. The single & evaluates both sides
                // but gives the same result as &&.
                if (missingEntities.Count == 0 & entitiesMatchPoint) //nothing odd about this template point
                {
                    pointsToAdd.Add(pt);
                }
                else if (missingEntities.Count == 0 && !entitiesMatchPoint) //all entity maps still exist and at least one does not match a point
                {
                    // When at least one map still matches, the point stays put with only its
                    // matching maps. Example: a point at (0, 0) shared by a line end and an arc
                    // start, where the arc start now sits at (1, 0). The point keeps only the line
                    // map, and the arc map is placed at (1, 0) by AddUnequalTemplatePoints.
                    if (pt.EntityMaps.Count > unequalEntityPoints.Count) //create a new point for the entities whose points don't match the template point
                    {
                        var unequal = unequalEntityPoints;
                        pointsToAdd.Add(pt.With(null, new EntityMapCollection(pt.EntityMaps.Where(m => !unequal.KeyExists(map => map.EntityId == m.EntityId))), null));
                    }
                    else //move the template point to the closest point
                    {
                        // Every map mismatches, so the point moves to the nearest entity position
                        // and keeps only the first map found at exactly that position. The
                        // remaining maps are placed by AddUnequalTemplatePoints.
                        pointsToAdd.Add(pt.With(closestPoint, new EntityMapCollection(unequalEntityPoints.Keys.First(m => unequalEntityPoints[m] == closestPoint)), null));
                    }

                    // Runs after the adjusted point is already in pointsToAdd. A map whose
                    // position equals the moved point therefore finds that point and is not given
                    // a second one.
                    AddUnequalTemplatePoints(unequalEntityPoints, pointsToAdd, entityDictionary);
                }
                else if (missingEntities.Count > 0 && missingEntities.Count != pt.EntityMaps.Count) //remove maps to missing entities
                {
                    if (entitiesMatchPoint)
                    {
                        // Every entity that was found still matches, so only the maps to missing
                        // entities are removed.
                        pointsToAdd.Add(pt.With(null, new EntityMapCollection(pt.EntityMaps.Where(m => !missingEntities.Contains(m.EntityId))), null));
                    }
                    else
                    {
                        //Split off maps to unequal entity points
                        if (pt.EntityMaps.Count - missingEntities.Count > unequalEntityPoints.Count)
                        {
                            // The point keeps the maps that are neither missing nor mismatching,
                            // as long as one such map remains. Example: five maps with two missing
                            // and two mismatching gives 5 - 2 = 3 > 2, so the one good map keeps
                            // the point.
                            pointsToAdd.Add(pt.With(null, new EntityMapCollection(pt.EntityMaps.Where(m => !missingEntities.Contains(m.EntityId)
                                                                                                            && !unequalEntityPoints.KeyExists(map => map.EntityId == m.EntityId))),
                                                                                            null));
                        }
                        else
                        {
                            // Every surviving map mismatches, so this is the same move-to-nearest
                            // handling as for the case with no missing entities.
                            pointsToAdd.Add(pt.With(closestPoint, new EntityMapCollection(unequalEntityPoints.Keys.First(m => unequalEntityPoints[m] == closestPoint)), null));
                        }

                        AddUnequalTemplatePoints(unequalEntityPoints, pointsToAdd, entityDictionary);
                    }
                }
            }

            foreach (var pt in pointsToAdd)
            {
                // When interior points are hidden, interior-vertex maps are stripped from every
                // kept point before it is stored, so only start, end and insertion relationships
                // remain.
                _points.Add(exposeInteriorPoints
                    ? pt
                    : pt.With(null, new EntityMapCollection(pt.EntityMaps.Where(m => !(m.Relationship == EntityPointRelationship.InteriorPoint))), null));
            }
        }

        /// <summary>
        /// For each mismatching map, looks for a point already at the entity's position within
        /// 1e-12, first among stored points and then among those pending in pointsToAdd. A found
        /// point gains the map in place. Otherwise a new point carrying just that map is queued.
        /// </summary>
        private void AddUnequalTemplatePoints(Dictionary<PointEntityMap, Point2d> unequalEntityPoints, List<TemplatePoint> pointsToAdd,
                                                IReadOnlyDictionary<Guid, Entity> entityDictionary)
        {
            foreach (var ent in unequalEntityPoints)
            {
                TemplatePoint pointAtEntity = _points.Find(p => p.Point.IsWithinCircle(ent.Value, 1e-12))
                                              ?? pointsToAdd.Find(p => p.Point.IsWithinCircle(ent.Value, 1e-12));

                if (pointAtEntity != null)
                {
                    // GetRelationship returns None only when the found point has no map to this
                    // entity. Any existing map to the same entity, whatever its relationship,
                    // blocks a second one.
                    if (pointAtEntity.EntityMaps.GetRelationship(ent.Key.EntityId) == EntityPointRelationship.None)
                    {
                        pointAtEntity.EntityMaps.Add(ent.Key);
                    }

                    continue;
                }

                // The index stays -1 unless the map is an interior vertex. For polys and splines
                // the index is re-derived from where the position now occurs in the geometry or
                // control points; the spline lookup uses List.IndexOf, which gives the first match
                // or -1.
                int arrayPosition = -1;
                if (ent.Key.Relationship == EntityPointRelationship.InteriorPoint)
                {
                    var asPoly = entityDictionary[ent.Key.EntityId] as PolyEntity;
                    if (asPoly != null)
                    {
                        arrayPosition = asPoly.Geometry.IndexOf(ent.Value);
                    }
                    else
                    {
                        var asSpline = entityDictionary[ent.Key.EntityId] as SplineEntity;
                        if (asSpline != null) { arrayPosition = asSpline.ControlPoints.ToList().IndexOf(ent.Value); }
                    }
                }

                pointsToAdd.Add(new TemplatePoint(ent.Value, null, null, null, new EntityMapCollection(ent.Key.WithEntityIndex(arrayPosition))));
            }
        }

        /// <summary>
        /// Creates a point carrying exactly one entity map, stores it and returns it, so the
        /// rectangle branch can keep a reference to it. entityIndex defaults to -1 for maps that
        /// are not tied to a vertex position.
        /// </summary>
        private TemplatePoint AddPoint(Point2d point, Guid entityId, EntityPointRelationship relationship, int entityIndex = -1)
        {
            var newPoint = new TemplatePoint(point, null, null, null, new EntityMapCollection(new PointEntityMap(entityId, relationship, entityIndex)));
            _points.Add(newPoint);
            return newPoint;
        }
        #endregion AddTemplatePattern methods

        #region AddControl Methods
        /// <summary>
        /// Reapplies each stored two-point control to the points, with addToPattern false because
        /// each control is already in the list. The loop runs backwards so that RemoveAt on a
        /// rejected control does not shift the controls not yet visited. Rejections are dropped,
        /// not reported.
        /// </summary>
        private void AddTwoPointControls()
        {
            for (int i = _controls.TwoPointControls.Count - 1; i >= 0; i--)
            {
                try
                {
                    AddTwoPointControl(_controls.TwoPointControls[i], new Templates.Engine.Paths.PathDataMap(), false);
                }
                catch (TwoPointControlException)
                {   //remove problematic two point control
                    _controls.TwoPointControls.RemoveAt(i);
                }
            }

            InvalidateControlBounds();
        }

        /// <summary>
        /// Routes a control to its collection by runtime type, testing two-point controls,
        /// adjusters, expanders, enhancers and modifiers in that order and returning at the first
        /// match. Only two-point controls are validated and turned into positioners and paths;
        /// addToPattern controls whether they are appended to TwoPointControls. Other kinds are
        /// appended directly. An unknown kind throws after the cache is cleared.
        /// </summary>
        public void AddControl(Control control, bool addToPattern = false)
        {
            InvalidateControlBounds();

            var asTP = control as TwoPointControl;
            if (asTP != null) { AddTwoPointControl(asTP, new Templates.Engine.Paths.PathDataMap(), addToPattern); return; }

            var asAdjuster = control as Adjuster;
            if (asAdjuster != null) { _controls.Adjusters.Add(asAdjuster); return; }

            var asExpander = control as Expander;
            if (asExpander != null) { _controls.Expanders.Add(asExpander); return; }

            var asEnhancer = control as Enhancer;
            if (asEnhancer != null) { _controls.Enhancers.Add(asEnhancer); return; }

            var asModifier = control as Modifier;
            if (asModifier != null) { _controls.Modifiers.Add(asModifier); return; }

            throw new ArgumentException("Control is of an unknown type.");
        }

        /// <summary>
        /// Validates a two-point control against its end point and records its effect. Extenders
        /// and directional constraints add a positioner to the end point, and angle constraints
        /// rebuild a path through it. The end point is written back at the end, and any rejection
        /// throws TwoPointControlException.
        /// </summary>
        private void AddTwoPointControl(TwoPointControl control, Templates.Engine.Paths.PathDataMap pathDataMap, bool addToPattern)
        {
            // Appended before any check runs, so a control rejected below stays in
            // TwoPointControls unless the caller removes it, as AddTwoPointControls does.
            if (addToPattern) { _controls.TwoPointControls.Add(control); }

            var start = control.StartPointId;
            var end = control.EndPointId;
            var controlPt = _points[end];

            //find if pathCounterparts or path contains a known point, update accordingly.
            if (!controlPt.HasPathFreedomRemaining)
            {
                // A point with no path freedom left accepts the control only if three things hold:
                // it already has path counterparts, an undetermined path ends at it, and exactly
                // one of its positioners starts inside a path.
                if (!controlPt.PathCounterparts.Any()
                    || !_paths.Exists(p => !p.FoundDirection && p.PointIsAnEndPoint(controlPt.Id))
                    || controlPt.Positioners.PositionersThatStartInPath(_paths) != 1)
                {
                    throw new TwoPointControlException(Resources.ControlErrorNoFreedom, control);
                }
            }

            var asExtender = control as Extender;
            var asDirConstraint = control as DirectionalConstraint;
            var asAngle = control as AngleConstraint;
            if (asExtender != null || asDirConstraint != null)
            {
                // A horizontal or vertical extender or directional constraint is refused when the
                // end point already has a positioner of that same type.
                if ((control.ControlType == ControlPositionerType.Horizontal || control.ControlType == ControlPositionerType.Vertical)
                    && controlPt.Positioners.AnyPositionersOfType(control.ControlType))
                {   //Can't use path counterparts for Horizontal or Vertical
                    throw new TwoPointControlException(Resources.ControlErrorOverSpecified, control);
                }
            }
            else if (asAngle != null)
            {
                // An angle vertex may not be a point whose only map is an insertion point, nor a
                // point already fixed horizontally or vertically.
                if (controlPt.EntityMaps.Count == 1 && controlPt.EntityMaps.First().Relationship == EntityPointRelationship.InsertionPoint)
                {
                    throw new TwoPointControlException(Resources.PathErrorInsertionPoint, control);
                }

                if (controlPt.Positioners.AnyPositionersOfType(ControlPositionerType.Horizontal)
                    || controlPt.Positioners.AnyPositionersOfType(ControlPositionerType.Vertical))
                {   // - If a horizontal or vertical positioner already exists on a point, we can't use it for an AngleConstraint. 
                    throw new TwoPointControlException(Resources.PathErrorPointHasControlAlready, control);
                }
            }

            // When the end point has counterparts (it ends an undetermined path) and exactly one
            // of its positioners comes from outside a path, SetPathStart first makes this point
            // the path's start and unlinks the counterparts. The positioner is then added as in
            // the plain case.
            if (controlPt.PathCounterparts.Any() //This check is primarily for borders, which use two extenders overlapping along a path.
                && controlPt.Positioners.PositionersThatStartOutOfPath(_paths) == 1 && (asExtender != null || asDirConstraint != null))
            {
                SetPathStart(end);
                controlPt.Positioners.Add(asExtender != null
                    ? asExtender.ApplyPositioner(start, false)
                    : asDirConstraint.ApplyPositioner(start));
            }
            else if (asExtender != null || asDirConstraint != null)
            {
                controlPt.Positioners.Add(asExtender != null
                    ? asExtender.ApplyPositioner(start, false)
                    : asDirConstraint.ApplyPositioner(start));
            }

            //angle paths must be recalculated every time an angle control is added
            if (asAngle != null)
            {
                // The path is traced from the vertex through the existing two-point controls. Its
                // flag is passed as AddAnglePath's direction argument, and AddAnglePath replaces
                // any path sharing more than one point, carrying removed extender data through
                // pathDataMap.
                bool needsDirection;
                var points = Templates.Engine.Paths.TemplatePath.CalculatePath(controlPt, out needsDirection, _controls.TwoPointControls, _points);
                var pathPoints = points.Select(p => p.Id).ToList();
                AddAnglePath(pathPoints, needsDirection, pathDataMap);
            }

            // Writes the end point back under its own id, so the dictionary entry is the point
            // whose positioners were changed above.
            _points.ReplacePoint(end, controlPt);
        }
        #endregion AddControl Methods

        #region RemoveControl Methods
        /// <summary>
        /// Wrapper to remove a collection of controls.
        /// </summary>
        /// <param name="controls">An enumeration of controls to remove from the template.</param>
        public void RemoveControls(IEnumerable<Control> controls)
        {
            // Controls are removed one at a time. Callers pass lists built with ToList, because
            // each removal edits the collections those controls come from.
            foreach (var c in controls) { RemoveControl(c); }
        }

        /// <summary>
        /// Removes a control and repairs what depended on it. Angle constraints, and distance
        /// extenders lying on a path, are handled by trimming, splitting or removing that path,
        /// which also removes neighbouring controls the path no longer needs. Other two-point
        /// controls lose their positioner, and a path ending at their end point may revert to
        /// undetermined. The remaining kinds are removed from their lists by reference.
        /// </summary>
        public void RemoveControl(Control control)
        {
            InvalidateControlBounds();

            var asTwoPoint = control as TwoPointControl;
            if (asTwoPoint != null)
            {
                TemplatePoint endPoint = _points[asTwoPoint.EndPointId];
                var asAngle = asTwoPoint as AngleConstraint;
                if (asAngle != null)
                {
                    // The vertex is looked for as an interior point of some path. If none is
                    // found, the angle is only dropped from the list.
                    var path = _paths.Find(p => p.PointIsInteriorPathPoint(asTwoPoint.EndPointId));
                    if (path == null) { _controls.TwoPointControls.Remove(asTwoPoint); return; }

                    // Fewer than three points cannot hold an angle vertex and throws. Longer paths
                    // are trimmed when an extender joins the vertex to a path end; otherwise they
                    // are split at the vertex.
                    switch (path.PathPoints.Count)
                    {
                        case 0:
                        case 1:
                        case 2:
                            throw new IndexOutOfRangeException("Path must have at least 3 path points.");

                        case 3: //A closed path of three points, in which two points have a relationship and the angle constraint on one point.
                                //They have all resulted from trimming a Four Point Region path, and need to be removed as a complete path again to fix.
                            RemovePath(path, true, out _);
                            break;

                        case 4: //this is only valuable if a third extender overlaps one of the four path points.
                            TryTrimAngleFromPath(asTwoPoint, path);
                            break;

                        default:
                            if (TryTrimAngleFromPath(asTwoPoint, path)) { break; }
                            BreakPathOnAngle(path, asTwoPoint);
                            break;
                    }
                }
                else if (asTwoPoint.ControlType == ControlPositionerType.Distance && _paths.Any() && asTwoPoint as Extender != null)
                {
                    // A distance extender is matched to a path in three ways, tried in order: a
                    // path ending at the extender's start with its end inside, the mirror case,
                    // and a path holding both of its points as interior points.
                    TemplatePoint startPoint = _points[asTwoPoint.StartPointId];
                    var pathWithExtender = _paths.FirstOrDefault(p => p.PointIsAnEndPoint(asTwoPoint.StartPointId)
                                                                            && p.PointIsInteriorPathPoint(asTwoPoint.EndPointId));
                    var oppPathWithExtender = _paths.FirstOrDefault(p => p.PointIsAnEndPoint(asTwoPoint.EndPointId)
                                                                       && p.PointIsInteriorPathPoint(asTwoPoint.StartPointId));

                    var onePathWithExtenders = _paths.FirstOrDefault(p => p.PointIsInteriorPathPoint(asTwoPoint.StartPointId)
                                                                            && p.PointIsInteriorPathPoint(asTwoPoint.EndPointId));
                    // Trims at the start side: the extender's end becomes the new path start, and
                    // the direction is treated as unknown.
                    if (pathWithExtender != null)
                    {
                        TrimPath(pathWithExtender, asTwoPoint, startPoint, endPoint, false);
                    }
                    else if (oppPathWithExtender != null)
                    {
                        // Mirror case: the extender's start becomes the new path start, and the
                        // path keeps its existing direction flag.
                        TrimPath(oppPathWithExtender, asTwoPoint, endPoint, startPoint, oppPathWithExtender.FoundDirection);
                    }
                    else if (onePathWithExtenders != null)
                    {
                        // Both points are interior to a four-point path, so this extender is its
                        // middle segment, and the whole path goes with its extenders and angles.
                        if (onePathWithExtenders.PathPoints.Count == 4)
                        {
                            RemovePath(onePathWithExtenders, true, out _);
                        }
                        else
                        {
                            // Looks for a path extender leading from this extender's end to a path
                            // end, or one leading to this extender's start from a path end.
                            // Because && binds tighter than ||, IsPathControl only restricts the
                            // first alternative.
                            var extenderOnPoint = _controls.TwoPointControls.GetExtenders().FirstOrDefault(e => e.IsPathControl && e.StartPointId == asTwoPoint.EndPointId
                                                                                                            && onePathWithExtenders.PointIsAnEndPoint(e.EndPointId)
                                                                            || e.EndPointId == asTwoPoint.StartPointId && onePathWithExtenders.PointIsAnEndPoint(e.StartPointId));
                            if (extenderOnPoint != null)
                            {
                                // A neighbouring extender reaches a path end, so both segments are
                                // trimmed off together.
                                TrimTwoSegmentsFromPath(onePathWithExtenders, extenderOnPoint, asTwoPoint);
                            }
                            else
                            {
                                // No neighbour reaches a path end, so the path is cut in two at
                                // this extender.
                                BreakPathOnSegment(onePathWithExtenders, asTwoPoint);
                            }
                        }
                    }
                    else
                    {
                        // The extender lies on no path, so only it and its positioner are removed.
                        RemoveTwoPointControlAndPositioner(asTwoPoint);

                        //Since this extender is unmapped now, we may need to unspecify its path start
                        TryUnSpecifyPath(asTwoPoint.EndPointId);
                    }
                }
                else
                {
                    // Every two-point control that is neither an angle constraint nor a distance
                    // extender with paths present takes this plain route.
                    RemoveTwoPointControlAndPositioner(asTwoPoint);

                    //Since this extender is unmapped now, we may need to unspecify its path start
                    TryUnSpecifyPath(asTwoPoint.EndPointId);
                }
            }
            else if (control is Adjuster asAdjuster) { _controls.Adjusters.Remove(asAdjuster); }
            else if (control is Expander asExpander) { _controls.Expanders.Remove(asExpander); }
            else if (control is Enhancer asEnhancer) { _controls.Enhancers.Remove(asEnhancer); }
            else if (control is Modifier asModifier) { _controls.Modifiers.Remove(asModifier); }
            else { throw new ArgumentException("Cannot remove a control of an unknown type."); }
        }

        /// <summary>
        /// Removes the control, and the positioner on its end point that starts at the control's
        /// start point and has the control's type.
        /// </summary>
        private void RemoveTwoPointControlAndPositioner(TwoPointControl control)
        {
            _controls.TwoPointControls.Remove(control);
            _points[control.EndPointId].Positioners.RemovePositionerStartingAt(control.StartPointId, control.ControlType);
            InvalidateControlBounds();
        }

        /// <summary>
        /// Counterpart links are kept symmetric, so both sides are removed together, and only when
        /// the start point lists the end point.
        /// </summary>
        private void RemovePathCounterParts(Guid start, Guid end)
        {
            TemplatePoint startPt = _points[start], endPt = _points[end];

            if (startPt.PathCounterparts.Contains(endPt.Id))
            {
                startPt.PathCounterparts.Remove(endPt.Id);
                endPt.PathCounterparts.Remove(startPt.Id);
            }
        }

        /// <summary>
        /// Breaks up a path into two without removing and extender point relations.
        /// Example: Turns a four point path containing one extender overlap into two paths:
        /// a three point path and a two point path.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="extender"></param>
        private void BreakPathOnSegment(Templates.Engine.Paths.TemplatePath path, TwoPointControl extender)
        {
            // Splits a path at an extender whose two points are both on it. Trace with path P0 P1
            // P2 P3 P4 and an extender from P2 to P3: A collects P0 and P1, sees P2 next, adds it,
            // puts P3 into B and jumps ahead, then B takes P4. That gives A = P0 P1 P2 and B = P3
            // P4. The point after the extender's start is taken to be its end.
            TemplatePoint startPoint = _points[extender.StartPointId];
            TemplatePoint endPoint = _points[extender.EndPointId];

            var pointsA = new List<Guid>(); //New path 1: mapped extender removed
            var pointsB = new List<Guid>(); //New path 2
            bool usePointsB = false;

            for (int i = 0; i < path.PathPoints.Count; i++)
            {
                Guid curPoint = path.PathPoints[i];

                if (usePointsB) { pointsB.Add(curPoint); }
                else { pointsA.Add(curPoint); }

                if (i < path.PathPoints.Count - 1)
                {
                    Guid nextPoint = path.PathPoints[i + 1];

                    //if the next point is the extender start, the next three points will be a new path
                    if (!usePointsB && nextPoint == startPoint.Id)
                    {
                        pointsA.Add(nextPoint);
                        // Reads two ahead. This stays in range because the caller only passes an
                        // extender whose start is an interior point, so at least one point follows
                        // it.
                        pointsB.Add(path.PathPoints[i + 2]);
                        i += 2;
                        usePointsB = true;
                    }
                }
            }

            //Build paths and remove old one
            var newPathA = new Templates.Engine.Paths.TemplatePath(pointsA, path.FoundDirection);
            var newPathB = new Templates.Engine.Paths.TemplatePath(pointsB, false);

            // Then make sure there's a counter part for path "b"
            TemplatePoint ptA = _points[path.FirstPointId];
            TemplatePoint ptB = _points[path.LastPointId];
            // If the old path's ends were counterparts, that link moves to the first new path's
            // end. The second path's ends are linked unconditionally, since that path starts
            // undetermined.
            if (ptA.PathCounterparts.Contains(ptB.Id))
            {
                ptA.PathCounterparts.Remove(ptB.Id);
                ptB.PathCounterparts.Remove(ptA.Id);

                ptA.PathCounterparts.Add(startPoint.Id);
                startPoint.PathCounterparts.Add(ptA.Id);
            }

            ptB.PathCounterparts.Add(endPoint.Id);
            endPoint.PathCounterparts.Add(ptB.Id);

            // The second path's extenders are marked undetermined to match
            // newPathB.FoundDirection, which is false.
            UpdatePathExtenderOrientations(newPathB, newPathB.FoundDirection);
            _paths.Remove(path);
            _paths.Add(newPathA);
            _paths.Add(newPathB);

            // Angles at either extender point lose the segment they measured, so they are removed
            // along with the extender.
            _controls.TwoPointControls.RemoveAngleControlAt(startPoint.Id);
            _controls.TwoPointControls.RemoveAngleControlAt(endPoint.Id);
            RemoveTwoPointControlAndPositioner(extender);
        }

        /// <summary>
        /// Splits a path at an angle vertex, which becomes both the last point of the first path
        /// and the first point of the second. Trace with P0 P1 P2 P3 and the vertex at P1: A = P0
        /// P1 and B = P1 P2 P3. The second path starts undetermined, and the angle is dropped from
        /// the list without touching positioners.
        /// </summary>
        private void BreakPathOnAngle(Templates.Engine.Paths.TemplatePath path, TwoPointControl angle)
        {
            var pointsA = new List<Guid>(); //New path 1: angle vertex removed
            var pointsB = new List<Guid>(); //New path 2
            bool usePointsB = false;

            for (int i = 0; i < path.PathPoints.Count; i++)
            {
                Guid curPoint = path.PathPoints[i];

                if (usePointsB) { pointsB.Add(curPoint); }
                else { pointsA.Add(curPoint); }

                if (i < path.PathPoints.Count - 1)
                {
                    Guid nextPoint = path.PathPoints[i + 1];

                    //if the next point is the angle vertex, the path needs to be broken here. The angle vertex should be added to both paths, 
                    //since the angle control will be removed, and we don't want there to be a point without at least one counter part.
                    if (!usePointsB && nextPoint == angle.EndPointId)
                    {
                        pointsA.Add(nextPoint);
                        pointsB.Add(nextPoint);
                        i++;
                        usePointsB = true;
                    }
                }
            }

            Guid removedPoint = angle.EndPointId;

            //Build paths and remove old one
            var newPathA = new Templates.Engine.Paths.TemplatePath(pointsA, path.FoundDirection);
            var newPathB = new Templates.Engine.Paths.TemplatePath(pointsB, false);

            //only need to add the part counterparts if they didn't already exist.
            TemplatePoint pt1 = _points[path.FirstPointId];
            TemplatePoint pt2 = _points[path.LastPointId];
            // The vertex becomes a counterpart of the old first point only when the old ends were
            // counterparts. It always becomes a counterpart of the old last point.
            if (pt1.PathCounterparts.Contains(pt2.Id))
            {
                pt1.PathCounterparts.Remove(pt2.Id);
                pt2.PathCounterparts.Remove(pt1.Id);
                pt1.PathCounterparts.Add(removedPoint);
                _points[removedPoint].PathCounterparts.Add(pt1.Id);
            }

            pt2.PathCounterparts.Add(removedPoint);
            _points[removedPoint].PathCounterparts.Add(pt2.Id);

            UpdatePathExtenderOrientations(newPathB, newPathB.FoundDirection);
            _paths.Remove(path);
            _paths.Add(newPathA);
            _paths.Add(newPathB);
            _controls.TwoPointControls.Remove(angle);
        }

        /// <summary>
        /// Snapshots the matching extenders with ToList because ReplaceControl edits the list being
        /// filtered. Only path extenders whose start and end both lie on the path are touched.
        /// </summary>
        private void UpdatePathExtenderOrientations(Templates.Engine.Paths.TemplatePath path, bool determined)
        {
            //Update the direction determined tag for all interior extenders
            foreach (var e in _controls.TwoPointControls.GetExtenders().Where(e => e.IsPathControl && path.PathPoints.Contains(e.StartPointId)
                                                                            && path.PathPoints.Contains(e.EndPointId)).ToList())
            {
                _controls.TwoPointControls.ReplaceControl(e, e.With(orientationDetermined: determined));
            }
        }

        /// <summary>
        /// Removes a path and all extenders outlining it from the pattern
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="removeAngle">If true, remove angle as well</param>
        /// <param name="removedExtenderData"></param>
        private void RemovePath(Templates.Engine.Paths.TemplatePath path, bool removeAngle, out Templates.Engine.Paths.PathDataMap removedExtenderData)
        {
            // Walks consecutive point pairs, removing the first two-point control that joins each
            // pair in either direction, together with its positioner. Each removed control is
            // recorded in removedExtenderData, so AddAnglePath can recreate extenders with the
            // same variable and offset. Angles at interior points are removed only when
            // removeAngle is set.
            removedExtenderData = new Templates.Engine.Paths.PathDataMap();
            for (int i = 1; i < path.PathPoints.Count; i++)
            {
                TwoPointControl ext = _controls.TwoPointControls.Find(c => (c.EndPointId == path.PathPoints[i] && c.StartPointId == path.PathPoints[i - 1])
                                                                        || (c.StartPointId == path.PathPoints[i] && c.EndPointId == path.PathPoints[i - 1]));
                RemoveTwoPointControlAndPositioner(ext);
                removedExtenderData.AddData(ext, false);

                if (removeAngle && i < path.PathPoints.Count - 1)
                {
                    _controls.TwoPointControls.RemoveAngleControlAt(path.PathPoints[i]);
                }
            }

            // At this point we need to make sure the part counter parts for this path 
            // are removed as well.
            RemovePathCounterParts(path.FirstPointId, path.LastPointId);

            // The cache is cleared because extenders, and possibly angles, left the control set.
            _paths.Remove(path);
            InvalidateControlBounds();
        }

        /// <summary>
        /// Trims a segment and two extenders from a path with overlapping extender segments.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="endingExtender"></param>
        /// <param name="adjacentExtender"></param>
        private void TrimTwoSegmentsFromPath(Templates.Engine.Paths.TemplatePath path, TwoPointControl endingExtender,
                                             TwoPointControl adjacentExtender)
        {
            // Handles an extender touching a path end (endingExtender) plus its neighbour. A point
            // list without endingExtender's two points decides the direction: it stays determined
            // only when endingExtender ends at a path end and the path was already determined. An
            // undetermined result links the neighbour's outer point with the remaining path end as
            // counterparts. Angles at the neighbour's points and both extenders are removed.
            TemplatePoint path1 = _points[path.FirstPointId], path2 = _points[path.LastPointId];
            bool keepPath1 = path.PointIsAnEndPoint(endingExtender.EndPointId);
            Guid adjacentPathEnd = keepPath1 ? adjacentExtender.StartPointId : adjacentExtender.EndPointId;
            RemovePathCounterParts(path.FirstPointId, path.LastPointId);
            var newPath = new Templates.Engine.Paths.TemplatePath(path.PathPoints.Where(p => p != endingExtender.StartPointId
                                                                                    && p != endingExtender.EndPointId),
                                                                keepPath1 && path.FoundDirection);

            if (!newPath.FoundDirection)
            {
                TemplatePoint resultPathPoint = keepPath1 ? path1 : path2;

                _points[adjacentPathEnd].PathCounterparts.Add(resultPathPoint.Id);
                resultPathPoint.PathCounterparts.Add(adjacentPathEnd);
            }

            //angle constraints must be removed due to path removal
            _controls.TwoPointControls.RemoveAngleControlAt(adjacentExtender.StartPointId);
            _controls.TwoPointControls.RemoveAngleControlAt(adjacentExtender.EndPointId);

            RemoveTwoPointControlAndPositioner(endingExtender);
            RemoveTwoPointControlAndPositioner(adjacentExtender);
        }

        /// <summary>
        /// Looks for a distance extender from the angle vertex to either end of the path. If one is
        /// found, the path is trimmed at it, and TrimPath also removes the angle at the vertex. If
        /// none is found, nothing changes and false is returned.
        /// </summary>
        private bool TryTrimAngleFromPath(TwoPointControl angle, Templates.Engine.Paths.TemplatePath affectedPath)
        {
            Extender extenderForPath = _controls.TwoPointControls.GetExtenders().FirstOrDefault(e =>
                        e.ControlType == ControlPositionerType.Distance
                        && ((e.StartPointId == angle.EndPointId && affectedPath.PointIsAnEndPoint(e.EndPointId))
                            || (e.EndPointId == angle.EndPointId && affectedPath.PointIsAnEndPoint(e.StartPointId))));
            if (extenderForPath == null) { return false; }

            //We have an extender in the path - trim the path down to two points
            var useData = affectedPath.PointIsAnEndPoint(extenderForPath.StartPointId);
            // The extender point at the path end is passed as the end being removed, and the
            // vertex as the new start. The direction is kept only when the extender runs from the
            // vertex to the path end.
            TrimPath(affectedPath, extenderForPath, useData ? _points[extenderForPath.StartPointId] : _points[extenderForPath.EndPointId],
                useData ? _points[extenderForPath.EndPointId] : _points[extenderForPath.StartPointId], !useData && affectedPath.FoundDirection);
            return true;
        }

        /// <summary>
        /// Cuts the controlToDelete segment off one end of a path. Example: path A B C D with an
        /// extender A to B, A as the removed end and B as the new start. The A-D counterpart link
        /// becomes B-D when the direction is unknown, and the path becomes B C D. Paths of three
        /// points or fewer are removed instead.
        /// </summary>
        private void TrimPath(Templates.Engine.Paths.TemplatePath affectedPath, TwoPointControl controlToDelete, TemplatePoint oldPathEndPoint,
                                TemplatePoint newPathStartPoint, bool knownDirection)
        {
            //trim the path
            var trimPath = affectedPath.PathPoints.Count > 3;
            Guid otherPathEndPointId = affectedPath.FirstPointId == oldPathEndPoint.Id ? affectedPath.LastPointId : affectedPath.FirstPointId;
            RemovePathCounterParts(oldPathEndPoint.Id, otherPathEndPointId);

            //This mess with knownDirection is because the path is being split by an angle constraint
            //The existing direction extender should be copied to the opposite point if the trimmed portion of the path is full.
            if (trimPath)
            {
                if (!knownDirection)
                {
                    _points[otherPathEndPointId].PathCounterparts.Add(newPathStartPoint.Id);
                    newPathStartPoint.PathCounterparts.Add(otherPathEndPointId);
                }

                var pathPoints = affectedPath.PathPoints.ToList();
                // The dropped point is the control's point opposite newPathStartPoint: if the new
                // start is the control's start, the control's end is taken to be the last path
                // point, otherwise the first.
                if (newPathStartPoint.Id == controlToDelete.StartPointId) { pathPoints.RemoveAt(pathPoints.Count - 1); } //remove last point
                else { pathPoints.RemoveAt(0); } //remove first point

                if (knownDirection && pathPoints[0] != newPathStartPoint.Id) { pathPoints.Reverse(); } //when removing an extender from a path with a known direction, the path start needs to be first.

                var newPath = new Templates.Engine.Paths.TemplatePath(pathPoints, knownDirection);

                _paths.Remove(affectedPath);
                _paths.Add(newPath);

                //angle constraints must be removed due to path removal
                _controls.TwoPointControls.RemoveAngleControlAt(newPathStartPoint.Id);

                RemoveTwoPointControlAndPositioner(controlToDelete);
                // Extenders on the shortened path take the kept direction flag.
                UpdatePathExtenderOrientations(newPath, knownDirection);
            }
            else //the path will be entirely overlayed and needs to be removed for this point
            {
                _paths.Remove(affectedPath);

                //angle constraints must be removed due to path removal
                _controls.TwoPointControls.RemoveAngleControlAt(newPathStartPoint.Id);

                RemoveTwoPointControlAndPositioner(controlToDelete);
                // With three points or fewer, the control from the new start to the other end is
                // removed as well, so no segment of the path remains.
                var rePoint = _controls.TwoPointControls.Find(c => (c.StartPointId == newPathStartPoint.Id && c.EndPointId == otherPathEndPointId)
                                                                || (c.EndPointId == newPathStartPoint.Id && c.StartPointId == otherPathEndPointId));
                RemoveTwoPointControlAndPositioner(rePoint);
            }
        }
        #endregion RemoveControl Methods

        /// <summary>
        /// Replaces the oldControl with the newControl. This is typically invoked when a user edits a control
        /// </summary>
        /// <param name="oldControl">The old control.</param>
        /// <param name="newControl">The new control.</param>
        /// <returns></returns>
        public bool ReplaceControl(Control oldControl, Control newControl)
        {
            // Swaps a control in its list at the same index. Returns false when the old control is
            // not found or is of none of the five known kinds. For two-point controls the
            // positioner on the end point is kept in step.
            if (oldControl.ControlType != newControl.ControlType)
            {
                // The positioner types must match, so for example a Distance extender cannot be
                // replaced by a Horizontal one. This check runs before the cache is cleared.
                throw new ArgumentException("Old and new controls must be of the same Control Type.");
            }

            InvalidateControlBounds();

            switch (oldControl)
            {
                case TwoPointControl asTwoPoint:
                    {
                        var controlListIndex = _controls.TwoPointControls.IndexOf(asTwoPoint);
                        if (controlListIndex < 0) { return false; }

                        var newCasted = (TwoPointControl)newControl;
                        _controls.TwoPointControls[controlListIndex] = newCasted;

                        // A changed variable name or value rewrites the positioner on the old end
                        // point in place. Comparing against double.Epsilon treats any nonzero
                        // difference as a change.
                        if (oldControl.VariableName != newControl.VariableName || Math.Abs(oldControl.Value - newControl.Value) > double.Epsilon)
                        {
                            _points[asTwoPoint.EndPointId].Positioners.ReplaceControlPositioner(asTwoPoint.StartPointId, oldControl.ControlType,
                                newControl.VariableName, newControl.Value);
                        }
                        else if (asTwoPoint.ControlType != ControlPositionerType.Angle
                            && asTwoPoint.StartPointId == newCasted.EndPointId && asTwoPoint.EndPointId == newCasted.StartPointId)
                        {
                            //circumstance for a swapped control, remove positioners and re-add to match points.
                            _points[asTwoPoint.EndPointId].Positioners.RemovePositionerStartingAt(asTwoPoint.StartPointId, asTwoPoint.ControlType);
                            // Reached only when name and value are unchanged and the two points
                            // are swapped. The positioner leaves the old end point, and a new one
                            // built from the new control is added to the new end point.
                            _points[newCasted.EndPointId].Positioners.Add(new Positioners.Positioner(newCasted.StartPointId, newCasted.VariableName, newCasted.Value,
                                                            newCasted.ControlType, newCasted.Direction, false, true));
                        }

                        return true;
                    }
                case Adjuster asAdjuster:
                    {
                        var controlListIndex = _controls.Adjusters.IndexOf(asAdjuster);
                        if (controlListIndex < 0) { return false; }

                        _controls.Adjusters[controlListIndex] = (Adjuster)newControl;
                        return true;
                    }
                case Expander asExpander:
                    {
                        var controlListIndex = _controls.Expanders.IndexOf(asExpander);
                        if (controlListIndex < 0) { return false; }

                        _controls.Expanders[controlListIndex] = (Expander)newControl;
                        return true;
                    }
                case Enhancer asEnhancer:
                    {
                        var controlListIndex = _controls.Enhancers.IndexOf(asEnhancer);
                        if (controlListIndex < 0) { return false; }

                        _controls.Enhancers[controlListIndex] = (Enhancer)newControl;
                        return true;
                    }
                case Modifier asModifier:
                    {
                        var controlListIndex = _controls.Modifiers.IndexOf(asModifier);
                        if (controlListIndex < 0) { return false; }

                        _controls.Modifiers[controlListIndex] = (Modifier)newControl;
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }
        }

        /// <summary>
        /// Adds an angle path and updates relevant extender persistent data information
        /// </summary>
        /// <param name="pathPoints">A list of path points.</param>
        /// <param name="foundDirection"></param>
        /// <param name="pathDataMap"></param>
        private void AddAnglePath(IList<Guid> pathPoints, bool foundDirection, Templates.Engine.Paths.PathDataMap pathDataMap)
        {
            // Installs a new path and brings positioners and extenders in line with it. Paths
            // sharing more than one point with it are removed first, iterating backwards because
            // RemovePath edits _paths, and their extender data is merged into pathDataMap.
            // Example: an existing path A B C shares two points with B C D and is removed; a path
            // sharing only C stays.
            for (int i = _paths.Count - 1; i >= 0; i--)
            {
                Templates.Engine.Paths.TemplatePath path = _paths[i];
                if (path.PathPoints.Count(pathPoints.Contains) > 1) //path points are already contained within an existing path
                {
                    RemovePath(path, false, out var map);
                    pathDataMap.MergeData(map);
                }
            }

            for (int i = 0; i < pathPoints.Count; i++)
            {
                var pathPt = _points[pathPoints[i]];

                //angle paths will always have indefinite orientation at first
                pathPt.Positioners.RemoveAllUndeterminedOrientationPositioners();

                // A point whose only positioner is a distance measured from the next path point is
                // fed against the path direction. The extender is flipped so it runs from this
                // point to the next, its orientation flag follows foundDirection, and the
                // positioner moves to the next point. A missing extender throws
                // TwoPointControlException.
                if (pathPt.Positioners.Count == 1 && i < pathPoints.Count - 1 && pathPt.Positioners.AnyPositionersOfTypeStartingAt(ControlPositionerType.Distance, pathPoints[i + 1]))
                {
                    var dirExt = _controls.TwoPointControls.GetExtenders().FirstOrDefault(c => c.EndPointId == pathPoints[i] && c.StartPointId == pathPoints[i + 1]);
                    if (dirExt == null) { throw new TwoPointControlException(Resources.ControlNotFoundInOldPath, null); }

                    var newExt = dirExt.With(startId: dirExt.EndPointId, endId: dirExt.StartPointId,
                                                        orientationDetermined: foundDirection);
                    _controls.TwoPointControls.ReplaceControl(dirExt, newExt);

                    //if there's a distance positioner at the bounds of the angle start, move it to the new point
                    pathPt.Positioners.RemoveDistancePositionerStartingAt(pathPoints[i + 1]);
                    _points[pathPoints[i + 1]].Positioners.Add(newExt.ApplyPositioner(pathPoints[i], true));
                }

                // Each point after the first that lacks exactly two positioners is given a
                // distance control from its predecessor if none exists. The new extender takes the
                // variable name and offset recorded in pathDataMap for that pair, and the current
                // distance as its value.
                if (pathPt.Positioners.Count != 2 && i != 0)
                {
                    Guid prevPoint = pathPoints[i - 1];

                    //We still need a distance control in the path. We need to make one from distance data.
                    if (!_controls.TwoPointControls.Exists(c => c.StartPointId == prevPoint && c.EndPointId == pathPt.Id
                                                           && c.ControlType == ControlPositionerType.Distance))
                    {
                        var tuple = pathDataMap.GetData(prevPoint, pathPt.Id);
                        var newExt = new Extender(prevPoint, pathPt.Id, ControlPositionerType.Distance,
                            ControlDirection.Undetermined, tuple.VariableName,
                            _points[prevPoint].DistanceTo(pathPt), tuple.Offset, foundDirection);
                        _controls.TwoPointControls.Add(newExt);
                        pathPt.Positioners.Add(newExt.ApplyPositioner(prevPoint, true));
                    }
                }
            }

            _paths.Add(new Templates.Engine.Paths.TemplatePath(pathPoints, foundDirection));

            //Make sure to update the path counterparts
            var firstPt = _points[pathPoints.First()];
            // An undetermined path records its two ends as counterparts, once; a determined path
            // adds no link.
            if (!foundDirection && !firstPt.PathCounterparts.Contains(pathPoints.Last()))
            {
                firstPt.PathCounterparts.Add(pathPoints.Last());
                _points[pathPoints.Last()].PathCounterparts.Add(pathPoints.First());
            }

            // Cleared because extenders may have been removed, flipped or created above.
            InvalidateControlBounds();
        }

        /// <summary>
        /// Creates template points for entities according to their type, then merges coinciding
        /// ones. Points are added one per relationship, so a line's end and the next line's start
        /// first become two points at the same spot, which RemoveTemplatePointDuplicates joins.
        /// Rectangles are swapped for polys. Entity types with no case get no points.
        /// </summary>
        private void CreateTemplatePointsFromEntities(IEnumerable<Entity> entities, bool exposeInteriorPoints)
        {
            List<Entity> replacedEntities = new List<Entity>();
            List<Entity> newEntities = new List<Entity>();

            foreach (var entity in entities)
            {
                switch (entity)
                {
                    // Arcs get three points: both ends, plus the center as an insertion point.
                    case ArcEntity asArc:
                        AddPoint(asArc.Start, asArc.PersistentId, EntityPointRelationship.StartPoint);
                        AddPoint(asArc.End, asArc.PersistentId, EntityPointRelationship.EndPoint);
                        AddPoint(asArc.Center, asArc.PersistentId, EntityPointRelationship.InsertionPoint);
                        break;
                    case BezierEntity asBezier:
                        AddPoint(asBezier.Start, asBezier.PersistentId, EntityPointRelationship.StartPoint);
                        AddPoint(asBezier.End, asBezier.PersistentId, EntityPointRelationship.EndPoint);
                        break;
                    case BezierGroupEntity asBezierGroup:
                        AddPoint(asBezierGroup.Start, asBezierGroup.PersistentId, EntityPointRelationship.StartPoint);
                        AddPoint(asBezierGroup.End, asBezierGroup.PersistentId, EntityPointRelationship.EndPoint);
                        break;
                    // Circles and ellipses have no ends, so only their center is mapped, as an
                    // insertion point.
                    case CircleEntity asCircle:
                        AddPoint(asCircle.Center, asCircle.PersistentId, EntityPointRelationship.InsertionPoint);
                        break;
                    case EllipseEntity asEllipse:
                        AddPoint(asEllipse.Center, entity.PersistentId, EntityPointRelationship.InsertionPoint);
                        break;
                    case LineEntity asLine:
                        AddPoint(asLine.Start, asLine.PersistentId, EntityPointRelationship.StartPoint);
                        AddPoint(asLine.End, asLine.PersistentId, EntityPointRelationship.EndPoint);
                        break;
                    case PolyEntity polyEnt:
                        {
                            // In exposed mode every vertex carries its index. A closed poly maps
                            // both its first and last geometry entries as interior vertices, and
                            // the loop then covers indices 1 to Count - 2. Example: a closed poly
                            // with 5 geometry entries gets points for indices 0 and 4 here, and
                            // for 1, 2 and 3 in the loop.
                            if (exposeInteriorPoints)
                            {
                                if (polyEnt.IsClosed)
                                {
                                    AddPoint(polyEnt.Start, polyEnt.PersistentId, EntityPointRelationship.InteriorPoint, 0);

                                    //closed polyEnts and splines contain the 1st point twice - once as a start and a again as a point
                                    AddPoint(polyEnt.End, polyEnt.PersistentId, EntityPointRelationship.InteriorPoint, polyEnt.Geometry.Count - 1);
                                }
                                else
                                {
                                    AddPoint(polyEnt.Start, polyEnt.PersistentId, EntityPointRelationship.StartPoint, 0);
                                    AddPoint(polyEnt.End, polyEnt.PersistentId, EntityPointRelationship.EndPoint, polyEnt.Geometry.Count - 1);
                                }

                                var geometry = polyEnt.Geometry;
                                for (int i = 1; i < geometry.Count - 1; i++)
                                {
                                    AddPoint(geometry[i], polyEnt.PersistentId, EntityPointRelationship.InteriorPoint, i);
                                }
                            }
                            else
                            {
                                // In hidden mode a closed poly is represented only by its bounds
                                // center as an insertion point, and continue skips the open-poly
                                // lines below.
                                if (polyEnt.IsClosed)
                                {
                                    AddPoint(polyEnt.GetBounds().Center, polyEnt.PersistentId, EntityPointRelationship.InsertionPoint);
                                    continue;
                                }
                                
                                AddPoint(polyEnt.Start, polyEnt.PersistentId, EntityPointRelationship.StartPoint, 0);
                                AddPoint(polyEnt.End, polyEnt.PersistentId, EntityPointRelationship.EndPoint, polyEnt.Points.Count() - 1);
                            }

                            break;
                        }
                    case RectangleEntity asRect:
                        {
                            // The rectangle is replaced by a poly of its geometry that keeps its
                            // layers, seam, order, persistent id and other properties, so maps
                            // made against the rectangle's id still resolve.
                            var geom = asRect.AsPoly.Geometry;
                            replacedEntities.Add(asRect);
                            var newPoly = new PolyEntity(asRect.Layer, asRect.SecondaryLayers, geom, asRect.Seam, asRect.DynamicEntities, asRect.ExtensionStyles,
                                                            asRect.Order, asRect.PersistentId, asRect.PartTemplateId, asRect.ExcludeFromPerimeter);

                            Dictionary<RectangleVertexLocation, Guid> vtxMap;
                            TemplatePoint newCreatedPoint = null;
                            if (exposeInteriorPoints)
                            {
                                //if we're rebuilding, we don't want the old insertion point to be there.
                                if (_entityMaps.ContainsKey(asRect.PersistentId))
                                {
                                    // A rebuild source from an earlier pass means a center
                                    // insertion point was made for this rectangle then. It is
                                    // removed so that only the corners represent the rectangle
                                    // now.
                                    _points.Remove(((RectangleEntityRebuildSource)_entityMaps[asRect.PersistentId]).Center.Id);
                                }

                                // Corner ids come from GetPointId, which reuses ids recorded for
                                // this rectangle earlier, so anything keyed to a corner id still
                                // finds it. Each corner maps to the new poly by vertex index 0 to
                                // 3.
                                TemplatePoint btmLeft = new TemplatePoint(geom[0],
                                                            GetPointId(asRect.PersistentId, RectangleVertexLocation.BottomLeft), null, null,
                                                            new EntityMapCollection(new PointEntityMap(newPoly.PersistentId, EntityPointRelationship.InteriorPoint, 0)));
                                _points.Add(btmLeft);

                                // The second and fourth vertices are labelled by winding.
                                // Clockwise gives BottomRight for the second and TopLeft for the
                                // fourth; any other direction gives TopLeft then BottomRight.
                                TemplatePoint corner2 = new TemplatePoint(geom[1],
                                                            GetPointId(asRect.PersistentId, asRect.Direction == CircularDirection.Clockwise
                                                                            ? RectangleVertexLocation.BottomRight : RectangleVertexLocation.TopLeft), null, null,
                                                            new EntityMapCollection(new PointEntityMap(newPoly.PersistentId, EntityPointRelationship.InteriorPoint, 1)));
                                _points.Add(corner2);

                                TemplatePoint topRight = new TemplatePoint(geom[2],
                                                            GetPointId(asRect.PersistentId, RectangleVertexLocation.TopRight), null, null,
                                                            new EntityMapCollection(new PointEntityMap(newPoly.PersistentId, EntityPointRelationship.InteriorPoint, 2)));
                                _points.Add(topRight);

                                TemplatePoint corner4 = new TemplatePoint(geom[3],
                                                            GetPointId(asRect.PersistentId, asRect.Direction == CircularDirection.Clockwise
                                                                            ? RectangleVertexLocation.TopLeft : RectangleVertexLocation.BottomRight), null, null,
                                                            new EntityMapCollection(new PointEntityMap(newPoly.PersistentId, EntityPointRelationship.InteriorPoint, 3)));
                                _points.Add(corner4);

                                vtxMap = new Dictionary<RectangleVertexLocation, Guid>
                                    {
                                        {RectangleVertexLocation.BottomLeft, btmLeft.Id },
                                        {asRect.Direction == CircularDirection.Clockwise ? RectangleVertexLocation.BottomRight : RectangleVertexLocation.TopLeft, corner2.Id},
                                        {RectangleVertexLocation.TopRight, topRight.Id },
                                        {asRect.Direction == CircularDirection.Clockwise ? RectangleVertexLocation.TopLeft : RectangleVertexLocation.BottomRight, corner4.Id }
                                    };
                            }
                            else
                            {
                                // Hidden mode records no corner ids, only the center insertion
                                // point, which the rebuild source keeps so that a later exposed
                                // pass can remove it.
                                vtxMap = new Dictionary<RectangleVertexLocation, Guid>();
                                newCreatedPoint = AddPoint(((Entity)asRect).GetBounds().Center, asRect.PersistentId, EntityPointRelationship.InsertionPoint);
                            }

                            // Overwrites any earlier rebuild source for this rectangle id.
                            _entityMaps[asRect.PersistentId] = new RectangleEntityRebuildSource(vtxMap, newCreatedPoint);

                            newEntities.Add(newPoly);
                            break;
                        }
                    case SplineEntity asSpline:
                        {
                            if (exposeInteriorPoints)
                            {
                                var points = asSpline.ControlPoints.ToList();

                                AddPoint(asSpline.Start, asSpline.PersistentId, EntityPointRelationship.StartPoint, 0);
                                AddPoint(asSpline.End, asSpline.PersistentId, EntityPointRelationship.EndPoint, points.Count - 1);

                                for (int i = 1; i < points.Count - 1; i++)
                                {
                                    AddPoint(points[i], asSpline.PersistentId, EntityPointRelationship.InteriorPoint, i);
                                }
                            }
                            else
                            {
                                // Without exposure the spline's start and end maps keep the
                                // default index of -1, and control points get no template points.
                                AddPoint(asSpline.Start, asSpline.PersistentId, EntityPointRelationship.StartPoint);
                                AddPoint(asSpline.End, asSpline.PersistentId, EntityPointRelationship.EndPoint);
                            }

                            break;
                        }
                    case DiscreteEntity asDiscrete:
                        AddPoint(asDiscrete.Center, entity.PersistentId, EntityPointRelationship.InsertionPoint);
                        break;
                }
            }

            // Replacement waits until after the loop because entities may be a lazy query over
            // Entities, as in RemoveGroup, and Entities must not change while it is enumerated.
            // The new polys are added after the removal, at the end of the entity list.
            base.Entities.RemoveRange(replacedEntities);
            base.Entities.AddRange(newEntities);

            // Coinciding points from neighbouring entities are merged only now, when every map
            // exists.
            RemoveTemplatePointDuplicates(exposeInteriorPoints);
        }

        /// <summary>
        /// Falls back to a fresh id when nothing is recorded for the entity or the recorded source
        /// is not a rectangle source.
        /// </summary>
        private Guid GetPointId(Guid entityId, RectangleVertexLocation location)
        {
            if (!_entityMaps.ContainsKey(entityId)) { return Guid.NewGuid(); }
            return (_entityMaps[entityId] as RectangleEntityRebuildSource)?.Points[location] ?? Guid.NewGuid();
        }

        private void MoveRebuiltEntityPoints()
        {
            //moving the points at the beginning of the pattern entity rebuilding corrupts the variables.
            //Therefore, the entity points which are not determined by a control need to get their new locations after pattern entities have been
            //rebuilt.
            foreach (var entity in Entities.Where(e => e is CurveEntity).ToList())
            {
                // Only points whose insertion map targets this curve, and from which no two-point
                // control starts, are considered. Arc centers also stay put when the point carries
                // any positioner; for circles and ellipses only the control check applies.
                foreach (var pointId in _points.Keys.ToList())
                {
                    if (_points[pointId].EntityMaps.Any(m => m.EntityId == entity.PersistentId && m.Relationship == EntityPointRelationship.InsertionPoint)
                        && !_controls.TwoPointControls.GetControlsStartingAtPoint(_points[pointId].Id).Any())
                    {
                        switch (entity)
                        {
                            case ArcEntity asArc:
                                if ((Point2d)_points[pointId] == asArc.Center) { break; }
                                if (_points[pointId].Positioners.Any()) { break; } //do not move a point which has an active positioner
                                _points.ReplacePoint(pointId, _points[pointId].With(asArc.Center));
                                break;
                            case CircleEntity asCircle:
                                if ((Point2d)_points[pointId] == asCircle.Center) { break; }
                                _points.ReplacePoint(pointId, _points[pointId].With(asCircle.Center));
                                break;
                            case EllipseEntity asEllipse:
                                if ((Point2d)_points[pointId] == asEllipse.Center) { break; }
                                _points.ReplacePoint(pointId, _points[pointId].With(asEllipse.Center));
                                break;
                        }
                    }
                }
            }
        }

        private void ComputeTemplatePointRelations()
        {
            //if the endpoints identified by a template point's entities also belong to several other template points
            //then all those points are connected somewhere along a pattern path
            foreach (var pt in _points.Values)
            {
                // Every point must map at least one entity; a point with none throws
                // TemplatePointException.
                if (!pt.EntityMaps.Any())
                {
                    throw new TemplatePointException(Resources.PointErrorNoMappedEntity, pt);
                }

                // Insertion points get no connections. For any other point, each map collects the
                // points that map the same entity with a different relationship. Example: a point
                // at a line's start gains the line's end point; if it is also an arc's end, it
                // gains the arc's start and center too.
                if (!pt.EntityMaps.Any(m => m.Relationship == EntityPointRelationship.InsertionPoint))
                {
                    var otherConnectingPoints = new List<Guid>();
                    foreach (var map in pt.EntityMaps)
                    {
                        var connectedPoints = _points.Values.Where(p => p.EntityMaps.Exists(m => m.EntityId == map.EntityId && m.Relationship != map.Relationship))
                                                            .Select(p => p.Id);
                        otherConnectingPoints.AddRange(connectedPoints);
                    }

                    // Connections are added without duplicates, so running this again, as
                    // RemoveGroup does, only adds missing links.
                    pt.ConnectedPoints.AddRangeWithoutDuplicates(otherConnectingPoints);
                }
            }
        }

        /// <summary>
        /// Removes any duplicate template points now after the entity mapping on each one is complete such that they only have 1 of each relation
        /// </summary>
        /// <param name="exposeInteriorPoints">if true, entity maps are not simplified</param>
        private void RemoveTemplatePointDuplicates(bool exposeInteriorPoints)
        {
            // Merges points closer than 1e-5 on both axes. Scanning i from the last key down, each
            // point merges its maps into the first other point not yet marked removed that
            // coincides with it. Example: keys k0, k1 and k2 at one spot: k2 merges into k0, then
            // k1 into k0, and k0 finds only marked partners and survives holding all three sets of
            // maps.
            var keys = _points.Keys.ToList();
            var removePoints = new List<Guid>();
            // Marks, by key index, the points already merged away. Marked points are never chosen
            // as merge targets, so no maps end up on a point that is about to be removed.
            var dictionary = new Dictionary<int, bool>();
            for (int i = 0; i < keys.Count; i++)
            {
                dictionary.Add(i, false);
            }

            for (int i = keys.Count - 1; i >= 0; i--)
            {
                TemplatePoint ptA = _points[keys[i]];
                for (int j = 0; j < keys.Count; j++)
                {
                    if (j != i && !dictionary[j])
                    {
                        TemplatePoint ptB = _points[keys[j]];
                        if (Math.Abs(ptA.X - ptB.X) < 1e-5 && Math.Abs(ptA.Y - ptB.Y) < 1e-5)
                        {
                            ptB.EntityMaps.MergeWithoutDuplicates(ptA.EntityMaps, exposeInteriorPoints);
                            removePoints.Add(keys[i]);
                            dictionary[i] = true;
                            break;
                        }
                    }
                }
            }

            foreach (var rem in removePoints)
            {
                // Removal waits until the scan ends so that the key list and its indexes stay
                // valid throughout.
                _points.Remove(rem);
            }
        }

        /// <summary>
        /// Runs the path validation underlying algorithm
        /// </summary>
        private List<Templates.Engine.Paths.TemplatePathResult> EvaluatePaths(VariableCollection variableCollection)
        {
            // Gives each undetermined path a start, dead-reckons each path's points from its
            // controls and angles, and returns one result per path in _paths order.
            var pathResults = new List<Templates.Engine.Paths.TemplatePathResult>();
            for (int i = 0; i < _paths.Count; i++) //Complete Direction Determination first
            {
                var interiorPathPointIds = new List<Guid>();
                var path = _paths[i];
                if (!path.FoundDirection)
                {
                    // path needs direction - if its backwards, we handle it
                    // if we cannot find out the direction we error
                    if (!_controls.TwoPointControls.Any(c =>
                            c.EndPointId == path.FirstPointId && !path.PointIsInteriorPathPoint(c.StartPointId))
                     && _controls.TwoPointControls.Count(c =>
                            c.EndPointId == path.LastPointId && !path.PointIsInteriorPathPoint(c.StartPointId)) == 1)
                    {
                        // The direction is chosen from controls that end at a path end and start
                        // outside the path. None at the first point and exactly one at the last
                        // keeps the first point as start; the mirror case reverses the path to
                        // start at its last point. Any other combination, such as outside controls
                        // at both ends, throws PathErrorNoDirection.
                        _paths[i] = path.SpecifyStartPoint(path.FirstPointId);
                    }
                    else if (!_controls.TwoPointControls.Any(c =>
                                c.EndPointId == path.LastPointId && !path.PointIsInteriorPathPoint(c.StartPointId))
                        && _controls.TwoPointControls.Count(c =>
                                c.EndPointId == path.FirstPointId && !path.PointIsInteriorPathPoint(c.StartPointId)) == 1)
                    {
                        // ReversePath rebuilds the path through AddAnglePath, which also edits
                        // _paths and flips extenders, before the result is stored at index i.
                        _paths[i] = ReversePath(path.LastPointId, path);
                    }
                    else throw new TemplatePathException(Resources.PathErrorNoDirection, _points[path.FirstPointId], _points[path.LastPointId]);

                    //Invalidate the path variable
                    path = _paths[i];
                }

                for (int j = 1; j < path.PathPoints.Count - 1; j++)
                {
                    interiorPathPointIds.Add(path.PathPoints[j]);
                }

                // Angles whose vertex lies anywhere on the path, ends included, feed the dead
                // reckoning.
                var angles = _controls.TwoPointControls.GetAngleConstraints().Where(angle => path.PathPoints.Contains(angle.EndPointId)).ToList();
                var lastPathPt = _points[path.LastPointId];
                //Path points are received from path deadreckon as a dictionary mapping TemplatePoints to their new locations
                double totalPathChange = path.DeadReckonPath(angles, variableCollection, _points, out Dictionary<Guid, Point2d> pathPointTransforms);
                // A total change of zero throws PathErrorZeroDistance; comparing with
                // double.Epsilon makes this a test for exactly zero.
                if (Math.Abs(totalPathChange) < double.Epsilon)
                {
                    throw new TemplatePathException(Resources.PathErrorZeroDistance, _points[path.FirstPointId], _points[path.LastPointId]);
                }

                // Records the interior points (moved by the path rather than by positioners),
                // whether the last point has no freedom left, and where the last point was before
                // the move.
                pathResults.Add(new Templates.Engine.Paths.TemplatePathResult(pathPointTransforms,
                                                    interiorPathPointIds, totalPathChange, !lastPathPt.HasFreedomRemaining,
                                                    path.FirstPointId, path.LastPointId, lastPathPt.Point));
            }

            return pathResults;
        }

        /// <summary>
        /// Applies template point positioners to template points
        /// </summary>
        private TemplatePointDictionary ApplyTemplatePointPositioners(VariableCollection variableCollection, MeasuredLengthManager measuredLengths,
                                                                    List<Guid> interiorPathPointIds, Settings.EngineSettings settings)
        {
            // Works on a separate dictionary holding only points that are not interior to a path.
            // Positioners are re-evaluated pass after pass, and each move is written at once, so
            // later points in the same pass see it. The loop stops only after a pass in which
            // every result equals the stored position exactly. Example: if B follows A and A
            // follows C, a pass visiting B first moves A; the next pass moves B.
            var nonPathPoints = interiorPathPointIds.Any()
                ? new TemplatePointDictionary(_points.Where(p => !interiorPathPointIds.Contains(p.Key)))
                : new TemplatePointDictionary(_points);

            var ptIds = nonPathPoints.Keys.ToList();
            bool anyPointMoved;
            do
            {
                anyPointMoved = false;
                foreach (var key in ptIds)
                {
                    TemplatePoint tempPoint = nonPathPoints[key];

                    Point2d resultPos = tempPoint.Positioners.ComputeResultingPosition(PersistentId, tempPoint, nonPathPoints,
                            variableCollection, measuredLengths, false, settings);

                    if (resultPos != tempPoint.Point)
                    {
                        nonPathPoints[key] = tempPoint.With(resultPos);
                        anyPointMoved = true;
                    }
                }
            } while (anyPointMoved);

            return nonPathPoints;
        }

        /// <summary>
        /// Applies the path changes to all path points and updates the template point dictionary accordingly
        /// </summary>
        /// <param name="nonPathPoints"></param>
        /// <param name="pathResults">The path results.</param>
        private void TransformAndUpdatePoints(TemplatePointDictionary nonPathPoints, IEnumerable<Templates.Engine.Paths.TemplatePathResult> pathResults)
        {
            // Writes solved positions into _points in a fixed order: each path's updated last
            // point, then the non-path points except those last points, then the path points' new
            // locations. Path locations are written last and override earlier writes for the same
            // id. newLocations.Add throws ArgumentException if two path results move the same
            // point id.
            var newLocations = new Dictionary<Guid, Point2d>();
            var changedPathEndPoints = new List<Guid>();

            //Find and transform the paths in our template pattern
            foreach (var transform in pathResults)
            {
                var pathPoints = Templates.Engine.Paths.TemplatePath.TransformPathPoints(transform, nonPathPoints, out TemplatePoint pathLastPoint);
                foreach (var kvp in pathPoints)
                {
                    newLocations.Add(kvp.Key, kvp.Value);
                }

                _points[pathLastPoint.Id] = pathLastPoint;
                changedPathEndPoints.Add(pathLastPoint.Id);
            }

            foreach (var point in nonPathPoints.Values.Where(p => !changedPathEndPoints.Exists(e => e == p.Id)))
            {
                _points[point.Id] = point;
            }

            //Move the points to their new locations
            foreach (var pt in newLocations)
            {
                _points[pt.Key] = _points[pt.Key].With(pt.Value);
            }
        }

        /// <summary>
        /// Applies expanders to template points
        /// </summary>
        /// <param name="variableCollection"></param>
        private void ApplyExpanders(VariableCollection variableCollection)
        {
            // The bounds are taken once before any expander runs, and affected points are chosen
            // from tempPoints, built from _points before the loop. Each affected point shifts by
            // the control value along the expander's direction, and several expanders add up.
            // Example: a value of 2 upward moves (3, 4) to (3, 6). Directions other than the four
            // handled move nothing.
            var bounds = GetBoxPerimeterBounds();
            var tempPoints = new TemplatePointDictionary(_points);

            foreach (var exp in _controls.Expanders)
            {
                IEnumerable<Guid> affectedPts = exp.GetAffectedPoints(tempPoints, bounds);
                var controlValue = EngineUtilities.GetControlValue(variableCollection, exp);
                switch (exp.Direction)
                {
                    case ControlDirection.Up:
                        foreach (var pt in affectedPts)
                        {
                            TemplatePoint templatePt = _points[pt];
                            _points[pt] = templatePt.With(new Point2d(templatePt.X, templatePt.Y + controlValue));
                        }

                        break;
                    case ControlDirection.Down:
                        foreach (var pt in affectedPts)
                        {
                            TemplatePoint templatePt = _points[pt];
                            _points[pt] = templatePt.With(new Point2d(templatePt.X, templatePt.Y - controlValue));
                        }

                        break;
                    case ControlDirection.Right:
                        foreach (var pt in affectedPts)
                        {
                            TemplatePoint templatePt = _points[pt];
                            _points[pt] = templatePt.With(new Point2d(templatePt.X + controlValue, templatePt.Y));
                        }

                        break;
                    case ControlDirection.Left:
                        foreach (var pt in affectedPts)
                        {
                            TemplatePoint templatePt = _points[pt];
                            _points[pt] = templatePt.With(new Point2d(templatePt.X - controlValue, templatePt.Y));
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Handles entities placed by a single insertion point, returning false when no point maps
        /// the entity that way or the type is not handled. Discrete entities first try text
        /// substitution at the new spot, else they are moved there. Closed polys move by the gap
        /// between the point and their bounds center, and circles and ellipses by the gap to their
        /// center. Example: a circle at (1, 1) with its point at (4, 5) moves by (3, 4).
        /// </summary>
        private bool TryRebuildInsertionPointEntity(Entity entity, VariableCollection variableCollection, out Entity newEntity, out TemplatePoint newPoint)
        {
            newEntity = null;
            newPoint = _points.Find(p => p.EntityMaps.GetRelationship(entity.PersistentId) == EntityPointRelationship.InsertionPoint);

            if (newPoint == null) { return false; }

            switch (entity)
            {
                case DiscreteEntity asDiscrete:
                    {
                        if (TryChangeTextEntityText(asDiscrete, variableCollection, out newEntity, newPoint.Point)) { return true; }

                        newEntity = asDiscrete.With(newPoint.Point);
                    }
                    break;
                // The when clause sends open polys to the default case, so they are rebuilt from
                // their start and end points instead.
                case PolyEntity asClosed when asClosed.IsClosed:
                    {
                        var transform = new Transform2d();
                        transform.Translate(newPoint.Point - asClosed.GetBounds().Center);
                        newEntity = asClosed.With(geometry: (Poly2d)((ContinuousGeometry)asClosed.Geometry).Transform(transform).Result);
                    }
                    break;
                case CircleEntity asCircle:
                    {
                        var transform = new Transform2d();
                        transform.Translate(newPoint.Point - asCircle.Center);
                        newEntity = asCircle.With(geometry: (Circle2d)((ContinuousGeometry)asCircle.Geometry).Transform(transform).Result);
                    }
                    break;
                case EllipseEntity asEllipse:
                    {
                        var transform = new Transform2d();
                        transform.Translate(newPoint.Point - asEllipse.Center);
                        newEntity = asEllipse.With(geometry: (Ellipse2d)((ContinuousGeometry)asEllipse.Geometry).Transform(transform).Result);
                    }
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Rebuilds a closed poly from every point mapped to it as an interior vertex, in the order
        /// _points enumerates them, then closes the geometry.
        /// </summary>
        private bool TryRebuildClosedEntity(Entity entity, out Entity newEntity)
        {
            newEntity = null;
            if (entity is PolyEntity asClosed && asClosed.IsClosed)
            {
                var newGeom = asClosed.With(geometry: new Poly2d(_points.Where(p => p.Value.EntityMaps.HasMapToEntityAt(entity.PersistentId, EntityPointRelationship.InteriorPoint))
                                                                                       .Select(p => p.Value.Point), false));
                var casted = newGeom.Geometry;
                casted.Close();
                newEntity = newGeom.With(geometry: casted);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Substitutes variable text into a text, barcode or font entity. The variable name is
        /// extracted from the text when it carries one; otherwise the whole text is tried as a
        /// name. Substitution needs a case-insensitive match with a non-empty expression, and a
        /// whole-text match counts only for Text variables. Example: text reading Width changes
        /// only if a Text variable named width, in any case, has an expression.
        /// </summary>
        private static bool TryChangeTextEntityText(DiscreteEntity entity, VariableCollection variableCollection, out Entity newEntity,
                                                    Point2d? newPoint = null)
        {
            ModifiableTextEntity modifyableEnt;
            if (entity is TextEntity text) { modifyableEnt = new ModifiableTextEntity(text); }
            else if (entity is BarcodeEntity barcode) { modifyableEnt = new ModifiableTextEntity(barcode); }
            else if (entity is FontEntity font) { modifyableEnt = new ModifiableTextEntity(font); }
            else { newEntity = null; return false; }

            bool varFound = EngineUtilities.TryGetVariableNameFromTextEntity(modifyableEnt.Text, out string varName);
            if (!varFound)
            {
                varName = modifyableEnt.Text;
            }

            if (variableCollection.TryGetVariableByNameInsensitive(varName, out var variable)
                && !string.IsNullOrEmpty(variable.Expression)
                && (varFound || variable.Type == Templates.Engine.Variables.ValueType.Text))
            {
                newEntity = newPoint.HasValue
                    ? modifyableEnt.GetModifiedEntity(newPoint.Value, variable.Expression)
                    : modifyableEnt.GetModifiedEntity(text: variable.Expression);
                return true;
            }

            // With no usable variable, the entity is still moved when a new point was given, and
            // that counts as success. With no point, false tells the caller to leave the entity
            // unchanged.
            if (newPoint.HasValue)
            {
                newEntity = entity.With(newPoint.Value);
                return true;
            }

            newEntity = null;
            return false;
        }

        /// <summary>
        /// Moves a grouped entity by how far its group's insertion point has travelled: the point's
        /// current position minus the position stored when the group was made. Example: stored at
        /// (0, 0) with the point now at (2, 3), a clone of the entity shifts by (2, 3). The is var
        /// pattern always matches, so GroupContainsEntity alone decides.
        /// </summary>
        private bool TryRebuildGroupedEntity(Entity entity, out Entity newEntity)
        {
            if (_groups.GroupContainsEntity(entity.PersistentId) && _groups.GetGroup(entity) is var group)
            {
                var groupTransform = new Transform2d();
                groupTransform.Translate(_points[group.InsertionPointId].Point - group.InsertionPoint);
                var transformedEnt = entity.Clone();
                transformedEnt.Transform(groupTransform);
                newEntity = transformedEnt;
                return true;
            }

            newEntity = null;
            return false;
        }

        /// <summary>
        /// Rebuilds the pattern entities according to the location of their countering template points or discards entities which do not match a template point
        /// </summary>
        /// <param name="measuredLengths"></param>
        /// <param name="variables"></param>
        /// <param name="toolMap"></param>
        /// <returns></returns>
        private IEnumerable<AdjusterHelper> RebuildEntities(MeasuredLengthManager measuredLengths, VariableCollection variables, ToolMap toolMap)
        {
            // Replaces each entity, by index, with one rebuilt from the solved points. Grouped,
            // insertion-point and closed-poly entities are tried first. Otherwise the start and
            // end points are found, and an adjuster with SkipEntityRebuild leaves the entity as it
            // is and queues an AdjusterHelper. Everything else must be a continuous entity with
            // both points. The queued helpers are returned for ApplyVariables to run after every
            // entity is rebuilt.
            var AdjusterHelpers = new List<AdjusterHelper>();

            for (int i = 0; i < Entities.Count; i++)
            {
                var contEnt = Entities[i] as ContinuousEntity;
                var entityGroup = _groups.GetGroup(Entities[i]);

                // An entity's adjusters are those aimed at its own id, plus tool adjusters aimed
                // at its group's insertion point.
                var adjusters = _controls.Adjusters.Where(a => a.ElementId == Entities[i].PersistentId
                                                           || (a.ControlType == ControlPositionerType.Tool && entityGroup != null
                                                               && entityGroup.InsertionPointId == a.ElementId)).ToList();

                // || short-circuits, so the first rebuild that succeeds wins, in the order group,
                // insertion point, closed poly, and newEnt holds its result.
                if (TryRebuildGroupedEntity(Entities[i], out var newEnt) || TryRebuildInsertionPointEntity(Entities[i], variables, out newEnt, out var newPoint)
                    || TryRebuildClosedEntity(Entities[i], out newEnt))
                {
                    measuredLengths.TryUpdate(PersistentId, newEnt.PersistentId, newEnt, PermissionLevel.Internal);

                    foreach (var a in adjusters)
                    {
                        if (a.SkipEntityRebuild)
                        {
                            // Skip-rebuild adjusters on these entities get helpers without start
                            // or end points. Tool adjusters only move the rebuilt entity to the
                            // layer of the tool they select.
                            AdjusterHelpers.Add(new AdjusterHelper(i, a, null, null, measuredLengths, PersistentId));
                        }
                        else if (a.ControlType == ControlPositionerType.Tool)
                        {
                            newEnt = newEnt.With(layer: toolMap.GetLayer(((ToolAdjuster)a).GetTool(variables, toolMap)));
                        }
                    }

                    Entities[i] = newEnt;
                    continue;
                }

                FindEntityPoints(Entities[i], out TemplatePoint start, out TemplatePoint end);

                bool skipRebuild = false;
                foreach (var adjuster in adjusters.Where(a => a.SkipEntityRebuild)) //skip rebuilding
                {
                    if (end == null)    //keeps find operations to a minimum, but only search if we need it
                    {
                        end = _points.Find(p => p.EntityMaps.GetRelationship(Entities[i].PersistentId) == EntityPointRelationship.InsertionPoint);
                    }

                    AdjusterHelpers.Add(new AdjusterHelper(i, adjuster, start, end, measuredLengths, PersistentId));
                    skipRebuild = true;
                }

                if (skipRebuild) { continue; }

                // A two-point rebuild needs both a start and an end point, and only continuous
                // entities can be rebuilt from them.
                if (start == null || end == null) { throw new TemplatePointException(Resources.PointErrorEndPointMissing); }
                if (contEnt == null) { throw new EntityComputationException(Resources.EntityErrorInvalidType, Entities[i]); }

                try
                {
                    ContinuousEntity rebuiltEnt;
                    // The rebuilder registered for this type is used only when some point maps the
                    // entity as an interior vertex; otherwise the entity is fitted to its two end
                    // points.
                    if (EntityRebuilder.EntityRebuilders.ContainsKey(contEnt.GetType())
                        && _points.Any(p => p.Value.EntityMaps.Any(m => m.Relationship == EntityPointRelationship.InteriorPoint
                                                                        && m.EntityId == contEnt.PersistentId)))
                    {
                        var interiorPointPositions = EntityRebuilder.GetEntityPoints(contEnt, _points).ToList();
                        rebuiltEnt = EntityRebuilder.EntityRebuilders[contEnt.GetType()].Invoke(EntityRebuilder.GetNewEntity(contEnt, variables, adjusters, toolMap),
                                                                                            interiorPointPositions,
                                                                                            start, end);
                    }
                    else
                    {
                        rebuiltEnt = RebuildEntity(start, end, contEnt, variables, adjusters, toolMap);
                    }

                    newEnt = RunPostProcessing(rebuiltEnt);
                }
                catch (Exception e)
                {
                    // Entity errors propagate unchanged, and any other failure becomes
                    // EntityErrorFailedRebuild for this entity.
                    if (e is EntityComputationException) { throw; }
                    throw new EntityComputationException(Resources.EntityErrorFailedRebuild, Entities[i]);
                }

                measuredLengths.TryUpdate(PersistentId, newEnt.PersistentId, newEnt, PermissionLevel.Internal);
                Entities[i] = newEnt;
            }

            return AdjusterHelpers;
        }

        /// <summary>
        /// Fits a continuous entity onto new start and end points by scaling, rotating and moving
        /// it. If both points lie within 1e-5 of the current ends, a fresh copy with variables,
        /// adjusters and tool applied is returned as is. Example: a line from (0, 0) to (2, 0)
        /// fitted to (1, 1) and (1, 5) is scaled by 4 / 2 = 2, rotated by the net angle change,
        /// then shifted so its start sits on (1, 1).
        /// </summary>
        private static ContinuousEntity RebuildEntity(TemplatePoint start, TemplatePoint end, ContinuousEntity contEnt, VariableCollection variables,
                                                        List<Adjuster> adjusters, ToolMap toolMap)
        {
            Point2d entityStart = contEnt.Start, entityEnd = contEnt.End;

            if (start.IsWithinCircle(entityStart, 1e-5)
                && end.IsWithinCircle(entityEnd, 1e-5))
            {
                return EntityRebuilder.GetNewEntity(contEnt, variables, adjusters, toolMap);
            }

            var xform = new Transform2d();
            xform.Translate(-start.Point);

            //Scale
            double scaleLevel = start.DistanceTo(end) / entityStart.DistanceTo(entityEnd);
            // A scale of zero means the new start and end coincide, which would collapse the
            // entity, so EntityErrorZeroLength is thrown.
            if (Math.Abs(scaleLevel) < double.Epsilon)
            {
                throw new EntityComputationException(Resources.EntityErrorZeroLength, contEnt);
            }

            //Rotation
            //At this stage, entity and segment are scaled and placed at the origin, 
            //we can just examine the change in change
            double angleChange = EngineUtilities.GetNetAngleChange(entityStart, entityEnd, start, end);
            xform.Scale(scaleLevel);
            xform.Rotate(angleChange);

            //replace at their rotated/scaled location
            xform.Translate(start);

            ContinuousEntity returnValue = EntityRebuilder.GetNewEntity(contEnt, variables, adjusters, toolMap);
            returnValue.Transform(xform);

            //Only a relative transformation SHOULD be required
            Point2d direction = start - returnValue.Start;
            // The scale and rotation act about the origin on an entity still placed in its old
            // position, so its start can end up away from the new start point; this last
            // translation moves the actual start exactly onto it.
            xform = new Transform2d();
            xform.Translate(direction);
            returnValue.Transform(xform);

            return returnValue;
        }

        /// <summary>
        /// Finds the start and end template points for an entity
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="start">The start.</param>
        /// <param name="end">The end.</param>
        private void FindEntityPoints(Entity entity, out TemplatePoint start, out TemplatePoint end)
        {
            // Scans points for this entity's start and end maps. A second start or second end
            // found before both are known throws. The scan stops as soon as both are set, so later
            // points are not checked, and an out value stays null if its map is not found.
            start = null;
            end = null;
            foreach (var pt in _points.Values)
            {
                switch (pt.EntityMaps.GetRelationship(entity.PersistentId))
                {
                    case EntityPointRelationship.StartPoint:
                        {
                            if (start != null) { throw new TemplatePointException(Resources.PointErrorMoreThanOneStart, pt); }

                            start = pt;

                            if (end == null) { continue; }

                            break;
                        }
                    case EntityPointRelationship.EndPoint:
                        {
                            if (end != null) { throw new TemplatePointException(Resources.PointErrorMoreThanOneEnd, pt); }

                            end = pt;

                            if (start == null) { continue; }

                            break;
                        }
                    default:
                        {
                            continue;
                        }
                }

                // Reached only through a case's break once both start and end are set; every other
                // path through the switch uses continue.
                break;
            }
        }

        /// <summary>
        /// Measured Length adjusters are dependent on exact changes. Backdoor establish that now when they scale the parameter with an exact value.
        /// </summary>
        private void UpdateControlValues()
        {
            // Reads control values back from the rebuilt geometry. Each extender gets the measured
            // value between its points for its type, each angle constraint the angle at its vertex
            // between its two adjacent points, and radius and point adjusters a value read from
            // their entity at their placement. Other adjusters keep their value, and First throws
            // if an adjuster's entity is gone.
            for (int i = 0; i < _controls.TwoPointControls.Count; i++)
            {
                var control = _controls.TwoPointControls[i];
                if (control is Extender asExtender)
                {
                    _controls.TwoPointControls[i] = asExtender.With(
                                        value: ControlValueProvider.GetExtenderValue(_points[asExtender.StartPointId], _points[asExtender.EndPointId],
                                                                                    asExtender.ControlType));
                    continue;
                }

                if (control.ControlType == ControlPositionerType.Angle)
                {
                    var angle = (AngleConstraint)control;
                    _controls.TwoPointControls[i] = angle.With(
                                        value: ControlValueProvider.GetAngleConstraintValue(_points[angle.AdjacentPoint1],
                                                        _points[angle.EndPointId], _points[angle.AdjacentPoint2]));
                }
            }

            for (int i = 0; i < _controls.Adjusters.Count; i++)
            {
                Adjuster adjuster = _controls.Adjusters[i];
                switch (adjuster.ControlType)
                {
                    case ControlPositionerType.Radius:
                    case ControlPositionerType.Point:
                        _controls.Adjusters[i] = adjuster.With(value: ControlValueProvider.GetAdjusterValue(
                                                            Entities.First(e => e.PersistentId == adjuster.ElementId),
                                                            adjuster.ControlType, adjuster.Placement));
                        break;
                }
            }
        }

        /// <summary>
        /// Validates variable names and applies new values to the variable collection
        /// </summary>
        /// <param name="variableCollection"></param>
        /// <param name="settings"></param>
        /// <param name="measuredLengths"></param>
        /// <param name="toolMap"></param>
        public TemplatePattern ApplyVariables(VariableCollection variableCollection, EngineSettings settings, MeasuredLengthManager measuredLengths,
                                              ToolMap toolMap)
        {
            // A copy of the starting Location is kept to position the result after centering.
            // Entities, points and controls of this instance are changed in place during the
            // solve.
            var startLocation = new Point2d(Location);
            try
            {
                // With no controls, only text variables are substituted, and this same instance is
                // flagged and returned instead of a new one.
                if (!_controls.AnyControls)  //Apply any text variables
                {
                    for (int i = 0; i < Entities.Count; i++)
                    {
                        if (Entities[i] is DiscreteEntity asDiscrete)
                        {
                            if (TryChangeTextEntityText(asDiscrete, variableCollection, out var newEntity))
                            {
                                Entities[i] = newEntity;
                            }
                        }
                    }

                    VariablesApplied = true;
                    return this;
                }

                // Each Measure adjuster's entity is registered with a null entity at internal
                // permission before any geometry changes.
                foreach (var adjuster in _controls.Adjusters.Where(a => a.ControlType == ControlPositionerType.Measure))
                {
                    //all measured length adjusters are assumed to be original lengths
                    measuredLengths.TryAdd(PersistentId, adjuster.ElementId, null, PermissionLevel.Internal);
                }

                //Path and point transformations
                var pathResults = EvaluatePaths(variableCollection);

                // Points interior to a path are moved only by their path result, so they are kept
                // out of positioner solving.
                var interiorPathPointIds = new List<Guid>();
                foreach (Templates.Engine.Paths.TemplatePathResult t in pathResults)
                {
                    interiorPathPointIds.AddRange(t.InteriorPathPoints);
                }

                // Order matters: path results come first, positioners then solve the remaining
                // points, TransformAndUpdatePoints merges both into _points, and expanders shift
                // the merged result.
                var tempPoints = ApplyTemplatePointPositioners(variableCollection, measuredLengths, interiorPathPointIds, settings);
                TransformAndUpdatePoints(tempPoints, pathResults);
                ApplyExpanders(variableCollection);

                //Rebuild the entities from their modified points
                var helpers = RebuildEntities(measuredLengths, variableCollection, toolMap);
                // Adjusters queued by RebuildEntities run only now, after every entity is rebuilt,
                // since each one receives the whole entity list.
                foreach (var help in helpers)
                {
                    Entities[help.EntityIndex] = help.Adjuster.ApplyAdjustment((ContinuousEntity)Entities[help.EntityIndex], help, Entities);
                }

                //Apply the enhancers
                var helper = new MeasuredValueHelper(measuredLengths, PersistentId);
                // Enhancers and then modifiers run in list order on the rebuilt entities and
                // points; modifiers receive the whole pattern.
                foreach (Enhancer e in _controls.Enhancers)
                {
                    e.EnhanceEntities(Entities, _points, helper);
                }

                //Apply the modifiers
                foreach (Modifier m in _controls.Modifiers)
                {
                    m.ModifyPattern(this, helper);
                }

                // Centers of arcs, circles and ellipses that no control drives are moved onto the
                // rebuilt centers before control values are read back.
                MoveRebuiltEntityPoints();

                UpdateControlValues();

                //center the part around the whatever template point's location it was opened at
                var offsetFromCenter = GetCenter();
                // The center offset is read before Center() moves everything to the origin, and is
                // added back to the starting location so that the result keeps its place. Example:
                // starting at (10, 0) with an offset of (1, 2) gives the result a location of (11,
                // 2).
                Center();

                // reapplyControlPositioners false keeps the rebuilt entities and the current paths
                // instead of recomputing the points.
                var newPattern = With(location: startLocation + offsetFromCenter, reapplyControlPositioners: false);
                newPattern.VariablesApplied = true;

                // Final entity lengths are published at public permission, after the internal
                // updates made during rebuilding.
                foreach (var ent in Entities)
                {
                    measuredLengths.TryUpdate(PersistentId, ent.PersistentId, ent, PermissionLevel.Public);
                }

                return newPattern;
            }
            catch (Exception e)
            {
                string message;
                var type = e.GetType();
                // Messages are chosen by exact runtime type, so a subclass of one of these
                // exceptions gets the generic TemplatesEngineError message. The original exception
                // is kept as the inner exception.
                if (type == typeof(PositionerComputationException))
                {
                    message = Resources.PositionComputationError;
                }
                else if (type == typeof(EntityComputationException))
                {
                    message = Resources.EntityError;
                }
                else if (type == typeof(TemplatePointException))
                {
                    message = Resources.TemplatePointError;
                }
                else if (type == typeof(TemplatePathException))
                {
                    message = Resources.PathError;
                }
                else if (type == typeof(TwoPointControlException))
                {
                    message = Resources.ControlError;
                }
                else if (type == typeof(RecursiveDefinitionException))
                {
                    message = Resources.RecursiveDefinitionError;
                }
                else
                {
                    message = Resources.TemplatesEngineError;
                }

                throw new TemplatesEngineException(message, e);
            }
        }

        /// <summary>
        /// Removes the controls which use a variable name
        /// </summary>
        /// <param name="varName">Name of the var.</param>
        public void RemoveControlsUsingVariable(string varName)
        {
            //Remove points from the positioners
            foreach (var pt in _points.Values)
            {
                // Positioners naming the variable are removed from every point first. Two-point
                // controls are then removed through RemoveControl so that paths are repaired,
                // while the other kinds are simply dropped from their lists. Every list is walked
                // backwards so removals do not skip entries.
                pt.Positioners.RemovePositionersWithVariableName(varName);
            }

            //Remove two point controls
            for (int i = _controls.TwoPointControls.Count - 1; i >= 0; i--)
            {
                if (_controls.TwoPointControls[i].UsesVariableName(varName))
                {
                    RemoveControl(_controls.TwoPointControls[i]);
                }
            }

            for (int i = _controls.Adjusters.Count - 1; i >= 0; i--)
            {
                if (_controls.Adjusters[i].UsesVariableName(varName))
                {
                    _controls.Adjusters.RemoveAt(i);
                }
            }

            for (int i = _controls.Expanders.Count - 1; i >= 0; i--)
            {
                if (_controls.Expanders[i].UsesVariableName(varName))
                {
                    _controls.Expanders.RemoveAt(i);
                }
            }

            for (int i = _controls.Enhancers.Count - 1; i >= 0; i--)
            {
                if (_controls.Enhancers[i].UsesVariableName(varName))
                {
                    _controls.Enhancers.RemoveAt(i);
                }
            }

            for (int i = _controls.Modifiers.Count - 1; i >= 0; i--)
            {
                if (_controls.Modifiers[i].UsesVariableName(varName))
                {
                    _controls.Modifiers.RemoveAt(i);
                }
            }

            InvalidateControlBounds();
        }

        /// <summary>
        /// Removes the variable mentions.
        /// </summary>
        /// <param name="oldVarName">Name of the old variable.</param>
        /// <returns></returns>
        public bool RemoveVariableMentions(string oldVarName)
        {
            //Remove points from the positioners
            for (int i = _controls.Adjusters.Count - 1; i >= 0; i--)
            {
                // Measure and tool adjusters using the name are removed outright. Every other
                // mention is then replaced with an empty name, and the result says whether any
                // such mention was found.
                if (_controls.Adjusters[i].ControlType == ControlPositionerType.Measure || _controls.Adjusters[i].ControlType == ControlPositionerType.Tool)
                {
                    if (_controls.Adjusters[i].UsesVariableName(oldVarName))
                    {
                        _controls.Adjusters.RemoveAt(i);
                    }
                }
            }

            InvalidateControlBounds();

            return ReplaceVariableMentions(oldVarName, "");
        }

        /// <summary>
        /// Replaces the variable mentions.
        /// </summary>
        /// <param name="oldVarName">Name of the old variable.</param>
        /// <param name="newVarName">Name of the new variable.</param>
        /// <returns></returns>
        public bool ReplaceVariableMentions(string oldVarName, string newVarName)
        {
            // Renames every use of a variable. Positioner names are rewritten too but do not count
            // toward the result; only controls whose name matched set mentionsFound.
            bool mentionsFound = false;

            //Remove points from the positioners
            foreach (var tempPt in _points.Values)
            {
                tempPt.Positioners.ReplacePositionerWithName(oldVarName, newVarName);
            }

            //Remove two point controls
            for (int i = _controls.TwoPointControls.Count - 1; i >= 0; i--)
            {
                if (_controls.TwoPointControls[i].UsesVariableName(oldVarName))
                {
                    mentionsFound = true;
                    _controls.TwoPointControls[i] = _controls.TwoPointControls[i].With(variableName: newVarName);
                }
            }

            for (int i = _controls.Adjusters.Count - 1; i >= 0; i--)
            {
                if (_controls.Adjusters[i].UsesVariableName(oldVarName))
                {
                    mentionsFound = true;
                    _controls.Adjusters[i] = (Adjuster)((Control)_controls.Adjusters[i]).With(newVarName, null);
                }
            }

            for (int i = _controls.Expanders.Count - 1; i >= 0; i--)
            {
                if (_controls.Expanders[i].UsesVariableName(oldVarName))
                {
                    mentionsFound = true;
                    _controls.Expanders[i] = _controls.Expanders[i].With(variableName: newVarName);
                }
            }

            for (int i = _controls.Enhancers.Count - 1; i >= 0; i--)
            {
                if (_controls.Enhancers[i].UsesVariableName(oldVarName))
                {
                    mentionsFound = true;
                    _controls.Enhancers[i] = (Enhancer)((Control)_controls.Enhancers[i]).With(newVarName, null);
                }
            }

            for (int i = _controls.Modifiers.Count - 1; i >= 0; i--)
            {
                Modifier modifier = _controls.Modifiers[i];
                if (modifier.UsesVariableName(oldVarName))
                {
                    mentionsFound = true;
                    // Controls that hold several variables replace only the matching one; other
                    // modifiers take the new name outright.
                    if (modifier is IMultiVariableControl multiVariableModifier)
                    {
                        _controls.Modifiers[i] = (Modifier)multiVariableModifier.ReplaceVariableMentions(oldVarName, newVarName);
                    }
                    else
                    {
                        _controls.Modifiers[i] = (Modifier)modifier.With(variableName: newVarName);
                    }
                }
            }

            return mentionsFound;
        }

        /// <summary>
        /// Groups the entities.
        /// </summary>
        /// <param name="groupedEntities">The entities to group.</param>
        /// <param name="insertionPoint">The insertion point.</param>
        /// <returns><see cref="Group"/> that was created</returns>
        public Group GroupEntities(ReadOnlyCollection<Entity> groupedEntities, Point2d insertionPoint)
        {
            // Collapses the template points of a set of entities into one insertion point. A point
            // of a grouped entity is kept if it also connects to a point outside the set, or if it
            // sits exactly at insertionPoint. The others are removed together with the two-point
            // controls and enhancers at them and the radius, tangent and point adjusters of
            // entities they map. Every grouped entity is then mapped to the insertion point.
            var entityMaps = new EntityMapCollection();
            TemplatePoint existingPoint = null;
            var includedPoints = new List<KeyValuePair<Guid, TemplatePoint>>();

            foreach (var entity in groupedEntities)
            {
                // Gathers every point mapped to any grouped entity first, so the test below can
                // tell connections inside the group from those leading outside.
                includedPoints.AddRangeWithoutDuplicates(_points.Where(p => p.Value.EntityMaps.HasRelationship(entity.PersistentId)));
            }

            foreach (var entity in groupedEntities) //Only remove template points if it's certain that they will not be connected to other entities
            {
                foreach (var pt in _points.Where(p => p.Value.EntityMaps.HasRelationship(entity.PersistentId)).ToList())
                {
                    // Exact equality: a point even slightly off insertionPoint is not reused. If
                    // several points match, the last one seen is used.
                    bool isInsertionPt = pt.Value.Point == insertionPoint;

                    if (isInsertionPt) { existingPoint = pt.Value; }

                    bool isInterior = false;
                    var removeList = new List<Guid>();
                    // Connections to points inside the group are cut on both sides. A connection
                    // leading outside marks the point isInterior and keeps it.
                    foreach (var connected in pt.Value.ConnectedPoints)
                    {
                        if (!includedPoints.Any(p => p.Key == connected))    //Don't remove the template point if the other template point has an entity NOT in the group
                        //we're creating.
                        {
                            isInterior = true;
                            continue;
                        }

                        removeList.Add(connected);
                        // The connected point may already have been removed while handling an
                        // earlier entity, hence the check.
                        if (_points.ContainsKey(connected)) //Only remove possible template point connections
                        {
                            _points[connected].ConnectedPoints.Remove(pt.Key);
                        }
                    }

                    foreach (var remId in removeList)
                    {
                        pt.Value.ConnectedPoints.Remove(remId);
                    }

                    //if the template point has an entity mapped that isn't being grouped, we don't want to create a group around it.
                    if (!isInterior && !isInsertionPt)
                    {
                        // Controls tied to a removed point go with it, including radius,
                        // tangent and point adjusters on entities mapped to that point.
                        RemoveControls(_controls.TwoPointControls.GetAllControlsAtPoint(pt.Key).ToList());
                        RemoveControls(_controls.Enhancers.Where(e => e.ConnectingPointId == pt.Key).ToList());
                        RemoveControls(_controls.Adjusters.Where(a => (a.ControlType == ControlPositionerType.Radius
                                                                    || a.ControlType == ControlPositionerType.Tangent
                                                                    || a.ControlType == ControlPositionerType.Point)
                                                                    && pt.Value.EntityMaps.HasRelationship(a.ElementId)).ToList());
                        _points.Remove(pt.Key);
                    }
                }

                // Each grouped entity is mapped to the group point as an insertion point with no
                // vertex index.
                entityMaps.Add(new PointEntityMap(entity.PersistentId, EntityPointRelationship.InsertionPoint, -1));
            }

            TemplatePoint newPoint;
            if (existingPoint == null)
            {
                newPoint = new TemplatePoint(insertionPoint, null, null, null, entityMaps);
                _points.Add(newPoint);
            }
            else
            {
                newPoint = existingPoint;
                // Reusing the point keeps its id, and its old maps are replaced by the group's
                // insertion maps.
                newPoint.EntityMaps.Clear();
                newPoint.EntityMaps.AddRange(entityMaps);
            }

            // The group stores its entity ids, the insertion point id and the point's location at
            // grouping time; TryRebuildGroupedEntity later compares that location with the solved
            // position.
            var group = new Group(groupedEntities.Select(e => e.PersistentId).ToList(), newPoint.Id, newPoint.Point);
            _groups.Add(group);

            return group;
        }

        /// <summary>
        /// Removes the group.
        /// </summary>
        /// <param name="group">The group.</param>
        public void RemoveGroup(Group group)
        {
            //Remove any controls around the insertion point.
            RemoveControls(_controls.TwoPointControls.GetAllControlsAtPoint(group.InsertionPointId).ToList());
            RemoveControls(_controls.Adjusters.Where(a => a.ElementId == group.InsertionPointId).ToList());
            // Array and polar array modifiers anchored at the group point are removed too, because
            // the point itself is about to go.
            RemoveControls(_controls.Modifiers.OfType<ArrayModifier>().Where(m => m.InsertionPointId == group.InsertionPointId).ToList());
            RemoveControls(_controls.Modifiers.OfType<PolarArrayModifier>().Where(m => m.InsertionPointId == group.InsertionPointId).ToList());

            //Remove the original insertion point
            _points.Remove(group.InsertionPointId);

            // Recreates points for the former members using the pattern's exposure setting.
            // Coinciding points merge with their neighbours through RemoveTemplatePointDuplicates,
            // which runs over all points.
            CreateTemplatePointsFromEntities(Entities.Where(e => group.Entities.Contains(e.PersistentId)), _templateSettings.ExposeInteriorPoints);
            // Relations are recomputed for every point so the new points connect to their
            // entities' other points.
            ComputeTemplatePointRelations();
            _groups.Remove(group);
        }

        /// <summary>
        /// Reverses the path.
        /// </summary>
        /// <param name="newStartPoint">The new start point.</param>
        /// <param name="path">The path.</param>
        private Templates.Engine.Paths.TemplatePath ReversePath(Guid newStartPoint, Templates.Engine.Paths.TemplatePath path)
        {
            // SpecifyStartPoint gives the reordered path. AddAnglePath then installs it as a
            // determined path: the old path shares all its points, so it is removed, and its
            // extenders are rebuilt from a data map of the current controls.
            var newPath = path.SpecifyStartPoint(newStartPoint);

            AddAnglePath(newPath.PathPoints, true, Templates.Engine.Paths.PathDataMap.MakePathMap(_controls, true));

            return newPath;
        }

        /// <summary>
        /// Sets the path start.
        /// </summary>
        /// <param name="newPathStart">The new path start identifier.</param>
        /// <param name="oldPathEnd">If specified, path start is set on the path with the given new start AND end</param>
        private void SetPathStart(Guid newPathStart, Guid? oldPathEnd = null)
        {
            // Gives a path the requested start. Without oldPathEnd, the first path with
            // newPathStart at either end is used, and if none exists PathErrorNoPathOnPoint is
            // thrown. If that point is the path's last, the path goes through ReversePath.
            // Otherwise the path is re-specified, its end counterparts are unlinked, and its
            // extenders are marked determined.
            Templates.Engine.Paths.TemplatePath oldPath;

            if (oldPathEnd == null)
            {
                oldPath = _paths.Find(p => p.PointIsAnEndPoint(newPathStart));
            }
            else
            {
                oldPath = _paths.Find(p => p.PointIsAnEndPoint(newPathStart) && p.PointIsAnEndPoint(oldPathEnd.Value));
            }

            if (oldPath == null) { throw new TemplatePointException(Resources.PathErrorNoPathOnPoint); }

            if (oldPath.LastPointId == newPathStart) { ReversePath(newPathStart, oldPath); return; }

            _paths.Remove(oldPath);
            var newPath = oldPath.SpecifyStartPoint(newPathStart);
            _paths.Add(newPath);

            _points[newPathStart].PathCounterparts.Remove(oldPath.LastPointId);
            _points[oldPath.LastPointId].PathCounterparts.Remove(newPathStart);

            UpdatePathExtenderOrientations(newPath, true);
        }

        /// <summary>
        /// Removes all extenders using the pathEnd as a vertex and updates the model accordingly
        /// </summary>
        private void TryUnSpecifyPath(Guid controlEndPointId)
        {
            // Reverts directed paths that end at the given point when their ends are balanced.
            // Controls from outside the path are counted at each end; if both counts are equal and
            // below two (0 and 0, or 1 and 1), the path becomes undetermined. Example: after the
            // only outside control at the last point is removed, with none at the first, both
            // counts are 0.
            for (int i = 0; i < _paths.Count; i++)
            {
                Templates.Engine.Paths.TemplatePath path = _paths[i];
                if (path.FoundDirection && path.PointIsAnEndPoint(controlEndPointId))
                {
                    int startDirectedCount = _controls.TwoPointControls.GetControlsEndingAtPoint(path.FirstPointId)
                                                .Count(c => !path.PointIsInteriorPathPoint(c.StartPointId));

                    int endDirectedCount = _controls.TwoPointControls.GetControlsEndingAtPoint(path.LastPointId)
                                                .Count(c => !path.PointIsInteriorPathPoint(c.StartPointId));

                    if (endDirectedCount < 2 && startDirectedCount == endDirectedCount)
                    {
                        _paths[i] = new Templates.Engine.Paths.TemplatePath(path.PathPoints, false);
                        _points[path.FirstPointId].PathCounterparts.Add(path.LastPointId);
                        _points[path.LastPointId].PathCounterparts.Add(path.FirstPointId);
                        UpdatePathExtenderOrientations(path, false);
                    }
                }
            }
        }

        /// <summary>
        /// Centers the template on its origin
        /// </summary>
        private void Center()
        {
            // Moves the entities and every template point so that the bounds center lands on the
            // origin, unless it is already within 1e-5 of it. Example: a bounds center of (3, -2)
            // shifts everything by (-3, 2).
            var bounds = GetBounds();
            if (bounds.Center.IsWithinCircle(Point2d.Zero, 1e-5)) { return; }

            var trans = new Transform2d();
            trans.Translate(-bounds.Center);
            Entities.Transform(trans);

            foreach (var pointId in _points.Keys.ToList())
            {
                TemplatePoint point = _points[pointId];
                _points[pointId] = point.With(trans.Transform(point));
            }
        }
    }
}
