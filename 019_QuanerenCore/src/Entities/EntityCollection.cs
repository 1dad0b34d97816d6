using Quaneren.Core.Entities.Cycles;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Core.Geometry;
using Quaneren.Core.Graphs;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Core.Entities
{
    /// <summary>
    /// The EntityCollection object is used to group a collection of entities such as those
    /// read from a DXF file.
    /// </summary>
    [Serializable]
    [Obfuscation(Exclude = true)]
    [CollectionDataContract(Namespace = "http://quaneren.com/xml/plotting", Name = "EntityCollection")]
    public class EntityCollection : ObservableCollection<Entity>
    {
        #region Fields

        /// <summary>
        /// Cached result of GetBounds. Every change to the collection through this class sets it
        /// back to null so the next call rebuilds it from the current items.
        /// </summary>
        private RectangularBounds _bounds;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Create an EntityCollection then add entities to it one at a time.
        /// </summary>
        public EntityCollection() { }

        /// <summary>
        /// Create an EntityCollection containing a single entity. More entities can be added after creation.
        /// </summary>
        public EntityCollection(Entity entity)
        {
            Add(entity);
        }

        /// <summary>
        /// Create an EntityCollection containing a series of entities. More entities can be added after creation.
        /// </summary>
        public EntityCollection(IEnumerable<Entity> entities) : base(entities)
        {
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Occurs when <see cref="EntityCollection"/>'s cached <see cref="RectangularBounds"/> gets invalidated by change in collection items
        /// </summary>
        public event EventHandler BoundsInvalidated;

        /// <summary>
        /// Gets a value indicating whether the set of Entities defines a closed path
        /// </summary>
        public bool IsClosed
        {
            get
            {
                if (Count == 0)
                    return false;

                var first = this[0] as ContinuousEntity;
                if (Count == 1)
                    return first != null && first.IsClosed; //return false if the collection has only one Entity that is not a closed path

                var previous = first;
                ContinuousEntity current = null;
                for (var j = 1; j < Count; j++)
                {
                    // Entities that are not continuous are skipped. The chain carries on from the
                    // next continuous entity, and a non-continuous first item never joins the gap
                    // test.
                    if (previous != null)
                    {
                        var next = this[j] as ContinuousEntity;
                        if (next != null)
                        {
                            current = next;
                            // 0.011 is the same gap as the default joinTolerance of
                            // GetGroupedEntities. Ends closer than this count as joined, so a tiny
                            // drawing gap does not break the loop.
                            if (previous.End.DistanceTo(current.Start) > 0.011)
                                return false;
                            previous = current;
                        }
                    }
                    else
                    {
                        previous = this[j] as ContinuousEntity;
                    }
                }

                // The loop closes only if the last continuous entity ends within tolerance of the
                // start of the first item. If the first item is not continuous, the result is
                // always false.
                if (first != null && current != null)
                    return current.End.DistanceTo(first.Start) <= 0.011;

                return false;
            }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Creates a copy of this entity collection, including the entities that it contains
        /// </summary>
        public EntityCollection Clone()
        {
            return new EntityCollection(this.Select(i => i.Clone()));
        }

        /// <summary>
        /// Replace a single entity in the collection with another entity at the index of the original entity in the collection
        /// </summary>
        /// <param name="oldEntity">The entity to be replaced</param>
        /// <param name="newEntity">The replacement entity</param>
        public void ReplaceEntity(Entity oldEntity, Entity newEntity)
        {
            // IndexOf returns -1 when oldEntity is absent, and the indexer then throws
            // ArgumentOutOfRangeException.
            var origIndex = IndexOf(oldEntity);
            this[origIndex] = newEntity;
        }

        /// <summary>
        /// Remove a single entity and return the zero-based index of the removed entity.
        /// </summary>
        public int RemoveEntity(Entity ent)
        {
            // An entity that is not in the collection gives -1 here, so RemoveAt throws instead of
            // returning -1.
            var retIndex = IndexOf(ent);
            RemoveAt(retIndex);
            return retIndex;
        }

        /// <summary>
        /// Remove a range of entities. If any entity does not exist
        /// within the collection no error will be thrown.
        /// </summary>
        public void RemoveRange(IEnumerable<Entity> entities)
        {
            foreach (var entity in entities)
            {
                // This goes to Items directly to skip the per-item change notices. The bounds
                // cache is cleared once below, but no CollectionChanged event is raised for these
                // removals.
                Items.Remove(entity);
            }
            InvalidateBoundsCache();
        }

        /// <summary>
        /// Remove a range of entities by matching the PersistentId of the one entity to another. If any entity does not exist
        /// within the collection no error will be thrown.
        /// </summary>
        public void RemoveRangeById(IEnumerable<Entity> entities)
        {
            foreach (var entity in entities)
            {
                // Get corresponding entity by PersistentId.
                var matchingItem = Items.FirstOrDefault(item => item.PersistentId == entity.PersistentId);
                // Remove the entity by reference.
                if (matchingItem != null) Items.Remove(matchingItem);
            }
            InvalidateBoundsCache();
        }

        /// <summary>
        /// Get an array of the entities contained in the EntityCollection
        /// </summary>
        public Entity[] ToArray()
        {
            return Items.ToArray();
        }

        /// <summary>
        /// Add a range of entities to the existing collection.
        /// </summary>
        public void AddRange(IEnumerable<Entity> items)
        {
            foreach (var item in items)
            {
                // Items are added to Items directly so that bounds are cleared once for the whole
                // batch. Listeners to CollectionChanged get no notice of these additions.
                Items.Add(item);
            }
            InvalidateBoundsCache();
        }

        /// <summary>
        /// Each of the overrides below runs through Add, Remove, Clear and the indexer. Each clears
        /// the cached bounds and raises BoundsInvalidated.
        /// </summary>
        protected override void ClearItems()
        {
            base.ClearItems();
            InvalidateBoundsCache();
        }

        protected override void InsertItem(int index, Entity item)
        {
            base.InsertItem(index, item);
            InvalidateBoundsCache();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            InvalidateBoundsCache();
        }

        protected override void SetItem(int index, Entity item)
        {
            base.SetItem(index, item);
            InvalidateBoundsCache();
        }

        private void InvalidateBoundsCache()
        {
            _bounds = null;
            NotifyBoundsInvalidated();
        }

        private void NotifyBoundsInvalidated()
        {
            BoundsInvalidated?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Enumerable property to get all entities derived from Entity
        /// </summary>
        public IEnumerable<Entity> GetEntities()
        {
            return GetEntities(_ => true); //Important: must return all entities
        }

        /// <summary>
        /// Enumerable property to get all entities derived from Entity where filter lmabda evaluates to true
        /// </summary>
        /// <param name="filter">Function that determines whether the item will be returned</param>
        public IEnumerable<Entity> GetEntities(Predicate<Entity> filter)
        {
            // The query is lazy. It runs against the live item list when it is enumerated, so
            // changing the collection while enumerating throws.
            return Items.Where(e => filter(e));
        }

        /// <summary>
        /// Enumerable property to get ContinuousEntity instances so user doesn't have to use "OfType<>"
        /// </summary>
        public IEnumerable<ContinuousEntity> ContinuousEntities
        {
            get
            {
                return GetEntities(e => e is ContinuousEntity).Cast<ContinuousEntity>();
            }
        }


        /// <summary>
        /// Returns true if there is are any TextEntities.
        /// </summary>
        public bool HasTextEntities
        {
            get
            {
                var textEntities = GetEntities(e => e is TextEntity);
                if (textEntities is null) return false;
                return textEntities.Count() > 0;
            }
        }

        /// <summary>
        /// Enumerable property to get TextEntity instances so user doesn't have to use "OfType<>"
        /// </summary>
        public IEnumerable<TextEntity> TextEntities
        {
            get
            {
                return GetEntities(e => e is TextEntity).Cast<TextEntity>();
            }
        }

        /// <summary>
        /// Enumerable property to get all non continuous entities
        /// </summary>
        public IEnumerable<Entity> NonContinuousEntities
        {
            get
            {
                return GetEntities(e => !(e is ContinuousEntity));
            }
        }

        public IEnumerable<DiscreteEntity> DiscreteEntities
        {
            get
            {
                return GetEntities(e => e is DiscreteEntity).Cast<DiscreteEntity>();
            }
        }

        public RectangularBounds GetBounds()
        {
            // Bounds are built once and reused until an add, remove, replace, clear or Transform
            // clears the cache. Moving an entity by itself does not clear it.
            return _bounds ?? (_bounds = new RectangularBounds(Items));
        }

        /// <summary>
        /// Sets the new coordinates for the entities in the collection.
        /// </summary>
        public void Transform(Transform2d transform)
        {
            foreach (var item in Items)
            {
                // Entities are changed in place, so other collections sharing these instances see
                // the move too.
                item.Transform(transform);
            }
            InvalidateBoundsCache();
        }

        /// <summary>
        /// For the given criteria find all other entities in the collection that are connected to a perimeter or interior path.
        /// </summary>
        /// <param name="perimeterOptions"></param>
        /// <param name="cycleDirectionConstraint"></param>
        /// <param name="groupsToCreate"></param>
        /// <param name="joinTolerance">This parameter is highly obscure and rarely used.
        /// There is only one known case it is used - when We05XX/We0603 is missing a vertex that the start/end point that
        /// His="" attribute points to. The toolplot creates other entities (marked with Add="1" he=""
        /// and with coordinates not corresponding to ones in We0602) presumably for the purpose of compensating gap
        /// of the missing vertex. The dxf file we got for "Fiber Holder, Pin Keeper" appears to have something like that,
        /// with 0.1 gap new entity created by toolplot.
        ///
        /// At the moment we deem it's too risky to change the default, because this parameter affects many functions.
        /// But at some point it may be wise to raise the default tolerance to 0.1 instead. </param>
        /// <param name="filter"></param>
        /// <returns>The grouped entities and a boolean indicating if the perimeter was completed or not</returns>
        public EntityGroupResult GetGroupedEntities(PerimeterOptions perimeterOptions, DirectionConstraint cycleDirectionConstraint = DirectionConstraint.None, CycleGroups groupsToCreate = CycleGroups.All, double joinTolerance = Entity.JoinTolerance, Func<Entity, bool> filter = null)
        {
            //
            // 1. Create two "perimeter cycles". One for the "rightmost endpoints" (outer perimeter)
            //    and one for the "rightmost bounds" (detects closed cycle for horizontal inner shape)
            //

            var startpoints = new List<ContinuousEntity>();
            var bPerimCompleted = false;
            var correctedPerimeterDirection = false;

            // Create a perimeterSource containing the ContinuousEntity(s) earlier found to be eligible perimeters of the shape.
            var perimeterSource = ContinuousEntities.Where(perimeterOptions.EntityIsEligibleForPerimeter).ToList();
            // If a filter is specified, refine the perimeterSource list once more.
            if (filter != null)
            {
                perimeterSource = perimeterSource.Where(e => filter(e)).ToList();
            }

            // Get any entities that are not included in the perimeter to be used as the interior path.
            var rejects = groupsToCreate.HasFlag(CycleGroups.Interior)
                ? ContinuousEntities.Except(perimeterSource).ToList()
                : new List<ContinuousEntity>();

            if (groupsToCreate.HasFlag(CycleGroups.Perimeter) && perimeterSource.Any()) 
            {
                //outer perimeter test. Find starting point and first entity. 
                var (perimEntityStarts, rightmostEndpointsMaxX) = CycleDetection.RightmostEndpoints(perimeterSource, joinTolerance, true);
                Point2d rightmostEndpoint;
                (var rightmostBoundsEntity, var rightmostBoundsMaxX) = CycleDetection.RightmostBounds(perimeterSource, joinTolerance, true);
                ContinuousEntity entityPerim;
                //rightmost test
                if (rightmostBoundsMaxX > rightmostEndpointsMaxX.X + joinTolerance)
                {
                    entityPerim = rightmostBoundsEntity;
                    var newRightmostEndpoint = CycleDetection.PerimeterEndpointOfEntityAtBounds(entityPerim, rightmostBoundsMaxX, joinTolerance);
                    //we should stop the cycle at whichever of the two points is later, and use the other for pt1
                    if (newRightmostEndpoint == null)
                    {
                        // No endpoint lies at the bounds limit, so the entity's End is used. The
                        // direction is then corrected by area once the perimeter is complete.
                        rightmostEndpoint = entityPerim.End;
                        correctedPerimeterDirection = true;
                    }
                    else
                    {
                        rightmostEndpoint = newRightmostEndpoint.Value;
                    }
                }
                else
                {
                    //normal perimeter test
                    if (perimEntityStarts.Count > 1)
                    {
                        entityPerim = CycleDetection.FirstPerimeterEntityAtPoint(perimEntityStarts, rightmostEndpointsMaxX, joinTolerance);
                        rightmostEndpoint = rightmostEndpointsMaxX;
                    }
                    else
                    {
                        entityPerim = perimEntityStarts[0];
                        rightmostEndpoint = entityPerim.End;
                    }
                }
                
                if (entityPerim != null)
                {
                    startpoints.Add(entityPerim);
                    perimeterSource.Remove(entityPerim);

                    // Find and add entities to cyclePerim until a closed path is found.
                    bPerimCompleted = CycleDetection.BuildPerimeter(startpoints, perimeterSource, entityPerim, rightmostEndpoint, cycleDirectionConstraint, joinTolerance);
                    // An area-based correction is needed only when the start came from bounds
                    // without an endpoint. Otherwise BuildPerimeter already follows the direction
                    // constraint.
                    if (cycleDirectionConstraint != DirectionConstraint.None && bPerimCompleted && correctedPerimeterDirection)
                    {
                        CycleDetection.AdjustPerimeterDirectionUsingArea(startpoints, cycleDirectionConstraint);
                    }
                }
            }

            //
            // 3. Find intersecting groups of cycles
            //
            var paths = new List<ReadOnlyCollection<ContinuousEntity>>();
            if (groupsToCreate.HasFlag(CycleGroups.Interior))
            {
                // Rejects come first, then the perimeter entities left over. Path building seeds
                // from index 0, so this order decides which entity starts each path.
                var source = rejects.Concat(perimeterSource); //important. this is the order they will be tested unless the user has set his own constraints.
                IList<ContinuousEntity> remainingEntities = source as IList<ContinuousEntity> ?? source.ToList();
                // This is a snapshot of all candidates made before any removal. BuildPath can look
                // up neighbours in it while remainingEntities shrinks.
                var remainingArray = new ReadOnlyCollection<ContinuousEntity>(new List<ContinuousEntity>(remainingEntities));
                while (remainingEntities.Any())
                {
                    // Each pass takes the first remaining entity as a seed. BuildPath removes the
                    // entities it joins, so the loop ends when every entity belongs to some path.
                    var path = new List<ContinuousEntity> { remainingEntities[0] };
                    remainingEntities.RemoveAt(0);
                    CycleDetection.BuildPath(path, remainingArray, remainingEntities, joinTolerance);
                    paths.Add(path.AsReadOnly());
                }
            }
            //
            // 4. Return a list of discrete entities.
            //
            var discretes = groupsToCreate.HasFlag(CycleGroups.Discreet) ? DiscreteEntities.ToList() : new List<DiscreteEntity>();
            return new EntityGroupResult(startpoints.AsReadOnly(), paths.AsReadOnly(), discretes.AsReadOnly(), bPerimCompleted);
        }

        /// <summary>
        /// LWPolylines with exactly 2 points are interpreted as PolyEntity. This replaces every PolyEntity with exactly 2 points with a LineEntity.
        /// </summary>
        /// <returns>
        /// Returns true and a new EntityCollection if any replacements were made.
        /// Returns false and this collection if none were found.
        /// </returns>
        public (bool wereChangesMade, EntityCollection cleanedCollection) Replace2PointPolyWithLine()
        {
            var cleaned = new List<Entity>();
            var replacementsMade = false;
            foreach (var entity in this)
            {
                if (entity is PolyEntity poly && poly.Points.Count() == 2)
                {
                    replacementsMade = true;
                    cleaned.Add(new LineEntity(entity.Layer, entity.SecondaryLayers, poly.Start, poly.End, poly.Seam, poly.DynamicEntities, poly.ExtensionStyles, poly.Order, poly.PersistentId, poly.PartTemplateId, poly.ExcludeFromPerimeter));
                }
                else
                {
                    cleaned.Add(entity);
                }
            }
            // When nothing changed, the same instance is returned. Callers must not assume they
            // got a copy.
            return replacementsMade
                ? (true, new EntityCollection(cleaned))
                : (false, this);
        }

        /// <summary>
        /// We've seen entities that aren't valid (such as LineEntity with no coordinates) that have failed to center parts (AxisAlignBoundingBoxCenter). This will first try to repair any entities that it can, but mark any invalid that it doesn't so they can be removed from further processing.
        /// </summary>
        /// <returns>
        /// Returns true and a new EntityCollection if changes were made.
        /// Returns false and this collection if no changes were necessary.
        /// </returns>
        public (bool wereChangesMade, EntityCollection fixedCollection) RemoveOrRepairInvalidEntities()
        {
            var fixedEntities = new List<Entity>(Count);
            var wereChangesMade = false;
            foreach (var entity in this)
            {
                // Invalid entities are dropped, not repaired. Nothing is added to the output for
                // them.
                if (!entity.IsValid())
                {
                    //remove invalid entities
                    wereChangesMade = true;
                }
                else if (entity is IRepairableEntity repairableEntity &&
                    repairableEntity.TryRepairEntity(out var repaired))
                {
                    wereChangesMade = true;
                    // A successful repair may give back null, and that removes the entity.
                    if (repaired != null) fixedEntities.Add(repaired);
                }
                else
                {
                    fixedEntities.Add(entity);
                }
            }
            return wereChangesMade ? (true, new EntityCollection(fixedEntities)) : (false, this);
        }

        /// <summary>
        /// Many parts are constructed strangely with PersistentIds being re-used in particularly odd ways. This will clean an EntityCollection so that all entities have unique PersistentIds
        /// </summary>
        /// <returns>null if no changes are necessary. A new EntityCollection if changes are needed.</returns>
        public static EntityCollection CleanDuplicatePersistentIds(EntityCollection entities)
        {
            var duplicatesWereFound = false;
            // The count runs over the whole collection for every entity, so this is O(n squared).
            // Every member of a duplicate group gets a new id, including the first one.
            var cleanedEntities = new EntityCollection(entities.Select(entity => {
                //make every PersistentId unique - only guaranteed to create dupe GUIDs once in #3.11x1e19 -ish times
                if (entities.Count(e => e.PersistentId == entity.PersistentId) > 1)
                {
                    duplicatesWereFound = true;
                    return entity.With(persistentId: Guid.NewGuid());
                }
                return entity;
            }));
            // The projection is run in full by the EntityCollection constructor before this line,
            // so duplicatesWereFound is already set.
            return !duplicatesWereFound ? null : cleanedEntities;
        }

        /// <summary>
        /// Find the entity in the collection with the highest bounds.Max.X value.
        /// If the entity within the collection with the highest X yields a path
        /// that runs counter clockwise then return null as that signifies a hole.
        /// </summary>
        public ContinuousEntity FindEntityMaxX()
        {
            var savedMaxX = double.MinValue;
            var savedMinX = double.MinValue;
            ContinuousEntity result = null;
            foreach (var continuousEntity in ContinuousEntities)
            {
                var bound = continuousEntity.GetBounds();

                // X values within 0.001 below the current maximum count as a tie. The tie goes to
                // the entity whose Min.X is larger, meaning the narrower one at the right edge.
                if ((bound.Max.X > savedMaxX) ||
                    ((savedMaxX - bound.Max.X < 0.001) && (bound.Min.X > savedMinX)))
                {
                    savedMaxX = bound.Max.X;
                    savedMinX = bound.Min.X;
                    result = continuousEntity;
                }
            }
            return result;
        }

        // MaxX is a tricky way to determine direction of shape. Consider text like capital O.
        //  It might be easier to solve some entities by looking upwards, but that's not much of a start point.

        public DirectedEntity FindDirectedEntityMaxX()
        {
            ContinuousEntity entMaxX = FindEntityMaxX();
            if (entMaxX == null) return null;

            DirectedEntity startDirectedEnt = DirectedEntity.Create(entMaxX);
            // Circles and ellipses carry their own direction, so area is not used for them.
            if (startDirectedEnt.Entity is CircleEntity circle)
            {
                if (circle.Direction == CircularDirection.Clockwise)
                {
                    return startDirectedEnt.End;
                }

                return startDirectedEnt.Start;
            }

            if (startDirectedEnt.Entity is EllipseEntity ell)
            {
                if (ell.Direction == CircularDirection.Clockwise)
                {
                    return startDirectedEnt.End;
                }

                return startDirectedEnt.Start;
            }

            double totalArea = 0;
            if (entMaxX.IsClosed)
            {
                // The entity is turned into a polygon at 0.001 tolerance. Its signed area sign
                // gives the direction, and a negative area means the End direction.
                totalArea = entMaxX.GetPoly(new PositiveDouble(0.001)).GetSignedArea();
            }
            else
            {
                // An open entity has no area of its own, so the signed areas of every continuous
                // entity are added together. This is an estimate for the whole shape.
                foreach (var continuousEntity in ContinuousEntities)
                {
                    totalArea += continuousEntity.GetPoly(new PositiveDouble(0.001)).GetSignedArea();
                }
            }
            if (totalArea < 0)
            {
                return startDirectedEnt.End;
            }
            // An exact zero comes from degenerate shapes such as lines. The choice then falls back
            // to comparing endpoint coordinates.
            if (Equals(totalArea, 0d))
            {
                // Perhaps a horizontal line, use Y of start point as area result
                // Or Two vertical lines, compare X of start and end points to determine endpoint.
                var startDblX = startDirectedEnt.Start.Point.X;
                var endDblX = startDirectedEnt.End.Point.X;

                if (Equals(startDblX, endDblX))
                {
                    if (startDirectedEnt.Start.Point.Y > startDirectedEnt.End.Point.Y)
                    {
                        return startDirectedEnt.Start;
                    }

                    return startDirectedEnt.End;
                }
                if (startDblX > endDblX)
                {
                    return startDirectedEnt.Start;
                }

                return startDirectedEnt.End;
            }
            return startDirectedEnt.Start;
        }

        #endregion Public Methods

        #region Private Methods

        private static EntityCycle FindBestCycle(IEnumerable<EntityCycle> cycles)
        {
            double bestArea = 0;
            EntityCycle result = null;
            foreach (var cycle in cycles)
            {
                var area = cycle.GetArea();
                if (area > bestArea)
                {
                    bestArea = area;
                    result = cycle;
                }
            }
            return result;
        }

        private static IEnumerable<EntityCycle> GetBestCycles(EntityCollection entities, EntityCollection rejects)
        {
            var graph = EntityGraph.CreateGraph(entities.ContinuousEntities);
            var disconnected = graph.RemoveDisconnectedVertices();
            foreach (var directedEntity in disconnected)
            {
                // Disconnected entities are moved to rejects once. They are also taken out of the
                // working copy so they are never chosen as a start.
                if (rejects.IndexOf(directedEntity.Entity) < 0)
                {
                    rejects.Add(directedEntity.Entity);
                }
                entities.Remove(directedEntity.Entity);
            }

            while (true)
            {
                if (entities.Count == 0) yield break;
                // Each pass starts from the rightmost entity that is left. A cycle through it is
                // most likely an outer loop.
                var entToGo = entities.FindDirectedEntityMaxX();
                var ent = entToGo?.Entity;
                if (ent == null)
                    yield break;

                var cycles = graph.FindCycles(entToGo);

                if(cycles.Count == 0)
                {
                    // This entity has no connections. It is a stranded
                    // line (not a shape). So remove it and move on.
                    graph.removeVertex(entToGo);
                    entities.Remove(ent);
                    if (rejects.IndexOf(ent) < 0)
                    {
                        rejects.Add(ent);
                    }
                    continue;
                }

                EntityCycle bestCycle;
                if (cycles.Count == 1)
                {
                    bestCycle = cycles.First();
                    yield return bestCycle;
                    foreach (var directedEntity in bestCycle)
                    {
                        graph.removeVertex(directedEntity);
                        entities.Remove(directedEntity.Entity);
                    }
                    continue;
                }

                // The largest positive area wins. If no cycle has a positive area, the first cycle
                // found is used.
                bestCycle = FindBestCycle(cycles) ?? cycles[0];
                yield return bestCycle;
                foreach (var directedEntity in bestCycle)
                {
                    graph.removeVertex(directedEntity);
                    entities.Remove(directedEntity.Entity);
                }
            }
        }

        private static void GetBestCycles(List<IEnumerable<DirectedEntity>> list, EntityCollection entities, EntityCollection rejects)
        {
            // ToList forces the lazy iterator to run fully. That work changes entities and
            // rejects, so it must finish before they are read.
            var bestCycles = GetBestCycles(entities, rejects).ToList();

            // Always sort the big ones towards the front.
            var bestSorted = bestCycles.OrderByDescending((EntityCycle cycle) => cycle.GetAreaComparison());
            list.AddRange(bestSorted);
        }

        #endregion Private Methods

        #region Public Functions

        public GraphResult GetBestCycles()
        {
            return GetBestCycles(ContinuousEntities);
        }

        public static GraphResult GetBestCycles(IEnumerable<ContinuousEntity> entities)
        {
            var list = new List<IEnumerable<DirectedEntity>>();
            // A copy is made because cycle finding removes entities as it goes. The caller's
            // collection stays untouched.
            var entitiesCopy = new EntityCollection(entities);
            var totalEntities = entitiesCopy.Count;

            var rejects = new EntityCollection();
            GetBestCycles(list, entitiesCopy, rejects);

            // So -- Another big using case for the rejects! If using perimeters there are lines left over, use them here and bestCycles...
            if (list.Sum(p => p.Count()) + rejects.Count > totalEntities)
            {
                foreach (var entity in rejects.Where(entity => list.Select((IEnumerable<DirectedEntity> deList) => deList.FirstOrDefault(i => i.Entity == entity)).Any((DirectedEntity found) => found != null)).ToList())
                {
                    rejects.Remove(entity);
                }
            }

            return new GraphResult(list.AsReadOnly(), rejects.ContinuousEntities.ToList().AsReadOnly());
        }

        public static ReadOnlyCollection<ReadOnlyCollection<DirectedEntity>> GetBestPaths(IEnumerable<ContinuousEntity> entities)
        {
            var result = new List<ReadOnlyCollection<DirectedEntity>>();
            var graph = EntityGraph.CreateGraph(entities);
            List<EntityPath> paths = graph.FindUnambiguousPaths();
            if (paths != null && paths.Count != 0)
            {
                result.AddRange(paths.Select((EntityPath path) => new ReadOnlyCollection<DirectedEntity>(new List<DirectedEntity>(path))));
            }
            return result.AsReadOnly();
        }

        public IEnumerable<Entity> GetTransformedEntities(ITransform2d tm)
        {
            return this.SelectMany(e => e.GetTransformedEntities(tm));
        }

        public EntityCollection WithExtension(double extensionLength)
        {
            return WithExtensionCore(extensionLength, ExtensionType.Both);
        }

        public EntityCollection WithHeelExtension(double extensionLength)
        {
            return WithExtensionCore(extensionLength, ExtensionType.Heel);
        }

        public EntityCollection WithToeExtension(double extensionLength)
        {
            return WithExtensionCore(extensionLength, ExtensionType.Toe);
        }

        private enum ExtensionType
        {
            Heel,
            Toe,
            Both
        }

        private EntityCollection WithExtensionCore(double extensionLength, ExtensionType extensionType)
        {
            var entities = new EntityCollection();
            foreach (var entity in this)
            {
                if(entity is ContinuousEntity continuousEntity)
                {
                    switch (extensionType)
                    {
                        case ExtensionType.Heel:
                            var newContinuousEntity = continuousEntity.WithHeelExtension(extensionLength);
                            entities.Add(newContinuousEntity);
                            break;
                        case ExtensionType.Toe:
                            newContinuousEntity = continuousEntity.WithToeExtension(extensionLength);
                            entities.Add(newContinuousEntity);
                            break;
                        case ExtensionType.Both:
                            newContinuousEntity = continuousEntity.WithExtensions(extensionLength, extensionLength);
                            entities.Add(newContinuousEntity);
                            break;
                    }
                }
                else
                {
                    entities.Add(entity);
                }
            }
            return entities;
        }

        public SplitXEntityCollection SplitX(double x)
        {
            var left = new EntityCollection();
            var right = new EntityCollection();

            foreach (var continuousEntity in ContinuousEntities)
            {
                var split = continuousEntity.SplitX(x);
                left.AddRange(split.Left);
                right.AddRange(split.Right);
            }

            foreach (var discreteEntity in NonContinuousEntities)
            {
                // A non-continuous entity is placed whole, by its start point. A start exactly at
                // x goes to the right side.
                if (discreteEntity.StartPoint().X >= x)
                {
                    right.Add(discreteEntity);
                }
                else
                {
                    left.Add(discreteEntity);
                }
            }

            return new SplitXEntityCollection(left, right);
        }

        public EntityCollection SplitXRange(double left, double right)
        {
            // This keeps what lies between left and right. Entities crossing either line are cut
            // by SplitX.
            return SplitX(left).Right.SplitX(right).Left;
        }

        public void ForEach<T>(Action<T> action)
        {
            foreach (var element in this.OfType<T>())
                action(element);
        }

        #endregion Public Functions

    }
}
