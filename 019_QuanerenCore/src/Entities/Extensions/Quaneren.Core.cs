namespace Quaneren.Core.Entities.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Quaneren.Core.Geometry;
    using Quaneren.Core.Mathematics;
    using Quaneren.Core.Entities.Anchors;
    using Quaneren.Core.Entities.Notches;
	
	/// <summary>
    /// Contains extension methods for <see cref="Entity"/> and its derived classes
    /// </summary>
    public static class EntityExtensions
    {
        #region Enums

        /// <summary>
        /// Indicates how close the entity point is to a supplied point, and whether or not it can 
        /// be closer if the entity was oriented in reverse.
        /// </summary>
        /// <remarks>
        /// Used as the result of the "IsCloserTo" extension
        /// </remarks>
        public enum Proximity
        {
            /// <summary>
            /// The entity is closer than the supplied distance (closest endpoint to supplied point entity is closer to supplied point than supplied distance).
            /// </summary>
            Closer,

            /// <summary>
            /// The entity is not closer than the supplied distance (closest endpoint to supplied point entity is NOT closer to supplied point than supplied distance).
            /// </summary>
            Further,

            /// <summary>
            /// The entity would be closer if its direction were reversed
            /// </summary>
            CloserIfReversed,
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// If applied to a continuous entity then it will report whether
        /// either the start or the end of the entity is closer than the
        /// supplied distance to the supplied point.
        /// </summary>
        /// <remarks>
        /// If applied to a discrete entity, then it will report only whether the
        /// center of that entity is closer than the supplied distance to the 
        /// supplied point.
        /// </remarks>
        /// <param name="ent">The entity to interrogate, passed in implicitly.</param>
        /// <param name="point">The point to compare.</param>
        /// <param name="distance">The distance to test the proximity in comparison to</param>
        /// <param name="newDistance">The newDistance as output</param>
        /// <param name="allowReversal">Whether to allow reversal</param>
        /// <returns><see cref="Proximity"/> as a result</returns>
        public static Proximity IsCloserTo(this Entity ent, Point2d point, double distance, out double newDistance, bool allowReversal = false)
        {
            double distStart = 0;
            double distEnd = double.MaxValue;

            if (ent is ContinuousEntity)
            {
                var cEnt = ent as ContinuousEntity;

                distStart = point.DistanceTo(cEnt.Start);

                if (allowReversal)
                {
                    distEnd = point.DistanceTo(cEnt.End);
                }

                // Without reversal, distEnd stays at MaxValue, so the start is always the point
                // used.
                if (distStart <= distEnd) 
                {
                    newDistance = distStart;
                    return newDistance < distance ? Proximity.Closer : Proximity.Further;
                }
                
                newDistance = distEnd;
                // The end is closer, but this only reports the entity as CloserIfReversed. The
                // entity itself is not reversed.
                return newDistance < distance ? Proximity.CloserIfReversed : Proximity.Further;
            }

            if (ent is DiscreteEntity)
            {
                var dEnt = ent as DiscreteEntity;

                newDistance = point.DistanceTo(dEnt.Center);
                return newDistance < distance ? Proximity.Closer : Proximity.Further;
            }

            // When the entity is neither continuous nor discrete, newDistance comes out as
            // MaxValue and the result is Further.
            newDistance = distEnd;
            return Proximity.Further;
        }

        /// <summary>
        /// Get the end point from a continuous entity.
        /// </summary>
        /// <param name="ent">The entity.</param>
        /// <returns>
        /// Returned point
        /// </returns>
        public static Point2d EndPoint(this Entity ent)
        {
            if (ent is ContinuousEntity)
            {
                return (ent as ContinuousEntity).End;
            }

            if (ent is DiscreteEntity)
            {
                return (ent as DiscreteEntity).Center;
            }

            // Point2d.Zero is returned when the entity is neither continuous nor discrete, so the
            // caller cannot tell it apart from a real point at the origin.
            return Point2d.Zero;
        }

        /// <summary>
        /// Get the start point from a continuous entity.
        /// </summary>
        /// <param name="ent">The entity.</param>
        /// <returns>
        /// Returned point
        /// </returns>
        public static Point2d StartPoint(this Entity ent)
        {
            if (ent is ContinuousEntity)
            {
                return (ent as ContinuousEntity).Start;
            }

            if (ent is DiscreteEntity)
            {
                return (ent as DiscreteEntity).Center;
            }

            return Point2d.Zero;
        }

        /// <summary>
        /// Reverses a single entity if it is a continuous entity
        /// </summary>
        /// <param name="ent">Entity to reverse</param>
        public static void ReverseEntity(this Entity ent)
        {
            if (ent is ContinuousEntity)
            {
                (ent as ContinuousEntity).Reverse();
            }
        }

        /// <summary>
        /// Returns whether or not a continuous entity has a seam
        /// </summary>
        /// <param name="ent"> The entity to check </param>
        /// <returns> Whether the given entity has a seam</returns>
        public static bool HasSeam(this Entity ent)
        {
            if (ent is ContinuousEntity)
            {
                return ((ContinuousEntity)ent).HasSeam;
            }

            return false;
        }

        /// <summary>
        /// Returns whether or not a continuous entity has a notch
        /// </summary>
        /// <param name="entity"> The entity to check </param>
        /// <returns> Whether the given entity has a notch</returns>
        public static bool HasNotches(this Entity entity)
        {
            if (entity is ContinuousEntity)
            {
                return ((ContinuousEntity)entity).DynamicEntities.Any(e2 => e2 is Notch);
            }

            return false;
        }

        /// <summary>
        /// Returns whether or not a continuous entity has an anchor
        /// </summary>
        /// <param name="entity"> The entity to check </param>
        /// <returns> Whether the given entity has an anchor</returns>
        public static bool HasAnchors(this Entity entity)
        {
            if (entity is ContinuousEntity)
            {
                return ((ContinuousEntity)entity).DynamicEntities.Any(e2 => e2 is Anchor);
            }

            return false;
        }

        /// <summary>
        /// Returns an entity with an alignment layer added. Also excludes other alignment layers
        /// </summary>
        /// <param name="ent">The entity the layer will be added to</param>
        /// <param name="alignmentLayer">The number of the layer to be added</param>
        /// <returns><see cref="Entity"/> with alignment layer</returns>
        public static Entity AddAlignmentLayer(this Entity ent, int alignmentLayer)
        {
            // Any existing alignment layer is dropped first, so an entity ends up with exactly
            // one.
            var secondaryLayers = ent.SecondaryLayers.Where(AlignmentLayer.IsNotAlignmentLayer).ToList(); // Remove existing alignment layers. We only have one per object.

            secondaryLayers.Add(new AlignmentLayer(alignmentLayer));
            // A new entity is returned through With, leaving ent as it was.
            return ent.With(secondaryLayers: secondaryLayers.AsReadOnly());
        }

        /// <summary>
        /// Gets if a given entity is not a seam, but is a seam on a different entity of the given pattern.
        /// <para>
        /// Unfortunately, this means, in the very common case that mergeSeams is "false" and you're giving a
        /// Piece, we have to loop through all the nested pieces of that item and test:
        /// <code>
        /// foreach (var subPiece in this.Nests) 
        /// {
        ///     if (subPiece.IsSeamEntity(e)) 
        ///     {
        ///         return true;
        ///     }
        /// }
        /// </code>
        /// <para>
        /// Part of me wants to say "Just don't do that" but I don't know if that's intended for the whole UI
        /// </para>
        /// </para>
        /// </summary>
        /// <param name="entity">The entity to find</param>
        /// <param name="pattern">The pattern to test in</param>
        /// <returns> Whether the entity is not a seam but is a seam on a different entity </returns>
        public static bool IsSeamEntity(this Entity entity, Pattern pattern)
        {
            var checkEntity = entity as ContinuousEntity;

            if (checkEntity == null)
            {
                return false;
            }

            if (checkEntity.HasSeam)
            {
                return false;
            }

            // This is false when the entity, or one with the same PersistentId, is already in the
            // pattern, and true otherwise.
            return !(pattern.Entities.Any(e => e == entity || e.PersistentId == entity.PersistentId));
        }

        #endregion
    }

    /// <summary>
    /// Defines one or more groups of entities that will be merged together.
    /// </summary>
    public class ContinuousEntityPath : List<ContinuousEntity>
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ContinuousEntityPath"/> class.
        /// </summary>
        /// <param name="entities">Enumerable collection of ContinuousEntity objects</param>
        public ContinuousEntityPath(IEnumerable<ContinuousEntity> entities)
            : base(entities)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ContinuousEntityPath"/> class.
        /// </summary>
        public ContinuousEntityPath()
        {
        }

        #endregion
    }

    /// <summary>
    /// Defines a list of ContinuousEntityPath objects each of which ideally defines a merging of entities.
    /// </summary>
    public class ContinuousEntityPathsResult : List<ContinuousEntityPath>
    {
        #region Fields

        private List<ContinuousEntity> _originals;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ContinuousEntityPathsResult"/> class.
        /// </summary>
        public ContinuousEntityPathsResult()
        {
            _originals = new List<ContinuousEntity>();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the Originals.
        /// </summary>
        public IEnumerable<ContinuousEntity> Originals
        {
            get
            {
                return _originals;
            }

            internal set
            {
                // The setter copies into its own list, so later changes to the source collection
                // do not reach Originals.
                _originals = new List<ContinuousEntity>(value);
            }
        }

        #endregion
    }

    /// <summary>
    /// Contains extension methods for merging
    /// </summary>
    public static class MergeExtensions
    {
        #region Public Methods and Operators

        /// <summary>
        /// Gets the path(s) through a collection of entities for the purpose of joining them into a single entity.
        /// </summary>
        /// <remarks>
        /// THe method arranges existing entities into  one or more paths so that you can eventually merge them into a 
        /// single entity and, potentially a second (or more) entity which be unconnected but returned in the same result 
        /// container.  Since exact connections are difficult to achieve, the "connectionTolreance" value determines how
        /// close existing entity end points must be to connect them but also how much existing entities will be trimmed
        /// or extended to create their connection.
        /// 
        /// The method will NOT adjust the original entities passed into the method. Instead it will
        /// return clones of those entities with the above described changes.
        /// 
        /// The Original property of the ContinuousEntityPathsResult object will return the entities in the order they appear
        /// in the paths.
        /// </remarks>
        /// <param name="enumerableOriginals">The collection of original continuousEntities to analyze.</param>
        /// <param name="connectionTolerance">
        /// The connectionTolerance value equates to the connecting entity needed to trim or extend to connect them.
        /// </param>
        /// <returns>
        /// A result set that details one or more paths you can use to create merged entities
        /// </returns>
        public static ContinuousEntityPathsResult GetPathsForMerging(
            this IEnumerable<ContinuousEntity> enumerableOriginals,
            double connectionTolerance)
        {
            // A List is reused without copying. It is only read here, because the work is done on
            // clones.
            var originals = (enumerableOriginals as List<ContinuousEntity>)
                            ?? enumerableOriginals.ToList();
            var result = new ContinuousEntityPathsResult();

            // Zero or one entity cannot form a path, so the result comes back empty and Originals
            // is empty too.
            if (originals.Count <= 1)
            {
                return result;
            }

            var effectedOriginals = new List<ContinuousEntity>();
            // Each clone is the key and maps back to its original, so paths built from clones can
            // report their originals in path order.
            var cloneOriginalDictionary = originals.ToDictionary(entity => (ContinuousEntity)entity.Clone());

            // go until no paths are returned
            ContinuousEntityPath listResult;
            var clonedEntities = new List<ContinuousEntity>(cloneOriginalDictionary.Keys);

            // Paths keep being pulled from the shrinking clone list until none is returned. A
            // clone that joins nothing is left out of every path.
            do
            {
                listResult = GetNextPath(clonedEntities, connectionTolerance);

                if (listResult.Any())
                {
                    effectedOriginals.AddRange(listResult.Select(e => cloneOriginalDictionary[e]));
                    result.Add(listResult);
                }
            }
            while (listResult.Any());

            result.Originals = effectedOriginals;
            return result;
        }

        #endregion

        #region Methods

        private static ContinuousEntityPath GetNextPath(List<ContinuousEntity> entityList, double connectionTolerance)
        {
            var path = new ContinuousEntityPath();

            // if 1, you only have one entity left to add someplace
            while (entityList.Count > 1 && path.Count == 0)
            {
                // start with an entity which has a start and end unowned by others in the list
                var currentEntity = FindUnconnectedEntity(entityList, connectionTolerance);
                entityList.Remove(currentEntity);
                path.Add(currentEntity);

                while (currentEntity != null)
                {
                    // Of the candidates near the current end, whichever end lies closest is taken.
                    // A candidate that links by its end is reversed so the path keeps running
                    // start to end.
                    var entityCandidates = entityList.FindAll(e => e.IsConnectedTo(currentEntity.End, connectionTolerance));
                    var dist = double.PositiveInfinity;
                    ContinuousEntity newEntity = null;
                    var link = Point2d.InvalidPoint;

					foreach (var listEntity in entityCandidates)
                    {
                        // if the start connects to the end of the current
                        var settingDist = listEntity.Start.DistanceTo(currentEntity.End);
                        if (settingDist < dist)
                        {
                            newEntity = listEntity;
                            link = listEntity.Start;
                            dist = settingDist;
                        }

                        // if the end connects to the end of the current
                        settingDist = listEntity.End.DistanceTo(currentEntity.End);
                        if (settingDist < dist)
                        {
                            newEntity = listEntity;
                            link = listEntity.End;
                            dist = settingDist;
                        }
                    }

                    if (newEntity != null)
                    {
                        entityList.Remove(newEntity);

                        if (link == newEntity.End)
                        {
                            newEntity.Reverse();
                        }

                        path.Add(newEntity);
                    }

                    currentEntity = newEntity;
                }

                // don't return collections of 1
                if (path.Count == 1)
                {
                    path.Clear();
                }
            }

            return path;
        }

        /// <summary>
        /// The chain starts from an entity with a free start. If there is none, it starts from one
        /// with a free end and reverses that entity in place. If every terminal is connected, the
        /// entities form a loop and the first one is used.
        /// </summary>
        private static ContinuousEntity FindUnconnectedEntity(IReadOnlyList<ContinuousEntity> entities, double connectionTolerance)
        {
            // First round - check for simply ordered connections where the
            // start of this entity does not connect to another's end but 
            // its end hooks up to another's start.
            foreach (var entity in entities)
            {
                // The entity's own ends are left out, so it never matches itself.
                if (GetTerminusWithin(entities.Except(new[] { entity }).ToList(), entity.Start, connectionTolerance) == null)
                {
                    return entity;
                }
            }

            // Second round - check for entities connected the wrong way around:
            // i.e. this entity doesn't connect to any others by its start but it's end does.
            foreach (var entity in entities)
            {
                if (GetTerminusWithin(entities.Except(new[] { entity }).ToList(), entity.End, connectionTolerance) == null)
                {
                    entity.Reverse();
                    return entity;
                }
            }

            // There are no unconnected terminals, the given entities must form a closed loop
            return entities[0];
        }

        private static ContinuousEntity GetTerminusWithin(this List<ContinuousEntity> entities, Point2d point, double connectionTolerance)
        {
            return entities.GetStartWithin(point, connectionTolerance) ?? entities.GetEndWithin(point, connectionTolerance);
        }

        private static ContinuousEntity GetStartWithin(this List<ContinuousEntity> entityList, Point2d point, double connectionTolerance)
        {
            return entityList.FirstOrDefault(entity => point.IsWithinCircle(entity.Start, connectionTolerance));
        }

        private static ContinuousEntity GetEndWithin(this List<ContinuousEntity> entityList, Point2d point, double connectionTolerance)
        {
            return entityList.FirstOrDefault(entity => point.IsWithinCircle(entity.End, connectionTolerance));
        }

        /// <summary>
        /// Trims or extends consecutive entities of the given list so that
        /// each one connects to the next
        /// </summary>
        /// <param name="entities">List of entities to connect</param>
        /// <param name="connectionTolerance">Entity connection tolerance</param>
        /// <returns>Path of the connected entities</returns>
        public static ContinuousEntityPath GetTrimmedOrExtendedEntities(this IEnumerable<ContinuousEntity> entities, double connectionTolerance)
        {
            var path = new ContinuousEntityPath(entities);
            // The path is treated as closed when the first start lies within tolerance of the last
            // end. Only then is the last pair wrapped back to index 0.
            var closed = path.First().Start.IsWithinCircle(path.Last().End, connectionTolerance);

            // for each pair A and B
            for (var i = 0; i < path.Count; i++)
            {
                var entityA = path[i];
                var j = i + 1;

                // it's closed, so wrap the second
                // if not closed, who cares?
                if (i == path.Count - 1)
                {
                    if (!closed)
                    {
                        break;
                    }

                    j = 0;
                }

                var entityB = path[j];

                // do they actually connect?
                if (!entityA.End.IsWithinCircle(entityB.Start, .011d))
                {
                    // try to find an intersection point?
                    var intersections =
                        new List<Point2d>(entityA.GetIntersectionPoints(entityB, .001));

                    // special case - two entities being the whole thing and they don't intersect.
                    if ((path.Count == 2) && ((i == 1) && (j == 0)))
                    {
						var connectionToleranceAbs = System.Math.Abs(connectionTolerance);
                        var entityToeExtended = entityA.WithToeExtension(connectionToleranceAbs);
                        var entityHeelExtended = entityB.WithHeelExtension(connectionToleranceAbs);

                        // Split in place the curves we are already storying so that we can modify the split
                        // versions and update the source components
                        var aSplitResult = entityToeExtended.SplitAtIntersections(entityHeelExtended, .001);
                        var bSplitResult = entityHeelExtended.SplitAtIntersections(entityToeExtended, .001);

                        // by default we pick the largest segment
                        // but if we have a split on the splines
                        // we want the non-overlapping segment
                        foreach (var newB in bSplitResult.Result)
                        {
                            if (newB.End.IsWithinCircle(entityToeExtended.Start, .011))
                            {
                                // newB connects at the start
                                // so if the newB has another connection at the end
                                // it's not trimmable
                                if (!newB.End.IsWithinCircle(newB.Start, .011))
                                {
                                    entityHeelExtended = newB;
                                    path[j] = newB;
                                }
                            }
                        }

                        foreach (var newA in aSplitResult.Result)
                        {
                            // does newA connect where we split B?
                            if (newA.End.IsWithinCircle(entityHeelExtended.Start, .011))
                            {
                                // does newA connect where B was overlapping A?
                                if (newA.Start.IsWithinCircle(entityHeelExtended.End, .011))
                                {
                                    path[i] = newA;
                                }
                            }
                        }
                    }
                    else if (intersections.Count >= 1)
                    {
                        // It's possible that as we trim entity A, its interaction with entity B changes, so using
                        // the trimmed result as the trimming entity for entity B can be troublesome.  So we
                        // create a copy of entity A that is used for that operation, but we only return
                        // the trimmed entities, not the copy.
                        var clonedA = entityA.Clone() as ContinuousEntity;

                        path[i] = entityA.GetTrimmedEntity(entityB, JoinStyle.StartToEnd, TrimStyle.Reluctant);
                        path[j] = entityB.GetTrimmedEntity(clonedA, JoinStyle.EndToStart, TrimStyle.Reluctant);
                    }
                    else
                    {
						var connectionToleranceAbs = System.Math.Abs(connectionTolerance);
                        var entityToeExtended = entityA.WithToeExtension(connectionToleranceAbs);
                        var entityHeelExtended = entityB.WithHeelExtension(connectionToleranceAbs);

                        // When the two do not intersect as they are, they are extended by the
                        // absolute tolerance, A at its toe and B at its heel, and the intersection
                        // is tried again.
                        var possibleIntersections = new List<Point2d>(entityToeExtended.GetIntersectionPoints(entityHeelExtended, .001));

                        if (possibleIntersections.Count >= 1)
                        {
                            path[i] = entityToeExtended.GetTrimmedEntity(entityHeelExtended, JoinStyle.StartToEnd, TrimStyle.Reluctant);
                            path[j] = entityHeelExtended.GetTrimmedEntity(entityToeExtended, JoinStyle.EndToStart, TrimStyle.Reluctant);
                        }
                        else
                        {
                            // if they aren't lines or polys, join them with a new line.
                            if (entityA is LineEntity lA)
                            {
                                path[i] = lA.WithEnd(new Point2d(entityB.Start));
                            }
                            else if (entityB is LineEntity lB)
                            {
                                path[j] = lB.WithStart(new Point2d(entityA.End));
                            }
                            else if (entityA is PolyEntity pA)
                            {
                                path[i] = pA.With(geometry: pA.Geometry.WithEnd(new Point2d(entityB.Start)));
                            }
                            else if (entityB is PolyEntity pB)
                            {
                                path[j] = pB.With(geometry: pB.Geometry.WithStart(new Point2d(entityA.End)));
                            }
                            else
                            {
                                // make a line
                                var joiner = new LineEntity(
                                                entityToeExtended.Layer,
                                                new List<Layer>().AsReadOnly(),
                                                entityA.End,
                                                entityB.Start);
                                // The insert makes the path one longer, so the loop's next pass
                                // pairs the joiner with B. On the wrapped last pair j is 0, so the
                                // joiner goes at the front.
                                path.Insert(j, joiner);
                            }
                        }
                    }
                }
            }

            return path;
        }

        /// <summary>
        /// Gets the Radius of the Curve near the End/Start point of the Curve, the result is just an estimate close to the actual radius
        /// </summary>
        /// <param name="curve">CurveIntersectionEntity</param>
        /// <param name="distance">distance from start or end</param>
        /// <param name="fromStart">determines whether the radius is going to be near the start or the end</param>
        /// <returns>The estimated radius near the requested end</returns>
        public static double GetRadiusNearEnd(this CurveEntity curve, double distance, bool fromStart)
        {

            double radius;
            if (curve is ArcEntity entArc)
            {
                radius = entArc.Radius;
            }
            else
            {
                // If every sample is NaN, the result stays at double.MaxValue.
                radius = double.MaxValue;
                // Ten samples are taken within the first or last distance of arc length, limited
                // to the whole arc. The smallest finite radius of curvature is kept, so straight
                // spots that return NaN are ignored.
                var delta = System.Math.Min(distance, curve.GetArcLength()) / 10;
                foreach (var i in Enumerable.Range(1, 10))
                {
                    var tVal = fromStart ? i * delta : curve.GetArcLength() - i * delta;
                    var t = curve.Curve.TAtDistance(tVal);
                    var rCurve = curve.Curve.RadiusOfCurvature(t);
                    if (!(double.IsNaN(rCurve)))
                    {
                        radius = System.Math.Min(rCurve, radius);
                    }
                }
            }

            return radius;
        }

        private static void AddPointsIfNecessary(ContinuousEntity previousEntity, ContinuousEntity thisEntity,
            IList<Point2d> previousPoints, IList<Point2d> thisPoints)
        {
            var previousCurveEntity = previousEntity as CurveEntity;
            var curveEntity = thisEntity as CurveEntity;

            // Nothing is added when there is no predecessor or when neither side is a curve.
            // Points are only inserted next to a curve end.
            if (previousEntity == null || previousCurveEntity == null && curveEntity == null)
            {
                return;
            }

            // A side that is not a curve counts as radius 0. The branches below only read the
            // radius of the side that is a curve.
            var previousRadius = previousCurveEntity?.GetRadiusNearEnd(1, false) ?? 0d;
            var currentRadius = curveEntity?.GetRadiusNearEnd(1, true) ?? 0d;
            double distance;
            Line2d thisLine;
            double length;
            // take the lower of arc length or distance between points for 2 * max of radii.
            double dFrac;
            const double polyDFrac = 0.8d;
            const double curveDFrac = 0.4d;

            if (curveEntity == null)
            {
                // Points are spread along the straight segment that follows the curve, up to half
                // the curve's radius. thisPoints[0] is the shared join point, so points go in at
                // indexes 1 to 4, in front of the segment's far end.
                distance = previousRadius / 2;
                thisLine = new Line2d(thisPoints[0], thisPoints[1]);
                length = thisLine.Length;
                dFrac = polyDFrac;
                if (thisEntity is LineEntity thisLineEntity)
                {
                    var geom = thisLineEntity.Geometry;
                    length = geom.Length;
                    // A line, or a two-point poly, uses 0.4 of its length. A multi-segment poly
                    // uses 0.8 of its first segment. For example, a 10-unit line after a radius-20
                    // curve gives min(10, 10*0.4/4) = 1, so the points land 1, 2, 3 and 4 units
                    // from the join.
                    dFrac = curveDFrac;
                }
                else if (thisEntity is PolyEntity thisPolyEntity && thisPolyEntity.Geometry.Count == 2)
                {
                    length = thisPolyEntity.GetArcLength();
                    dFrac = curveDFrac;
                }

                distance = System.Math.Min(distance, length * dFrac / 4);
                foreach (var i in Enumerable.Range(1, 4))
                {
                    var point = thisLine.A + thisLine.V.Unit() * i * distance;
                    thisPoints.Insert(i, point);
                }
            }
            else if (previousCurveEntity == null)
            {
                distance = currentRadius / 2;
                var previousLine = new Line2d(
                    previousPoints[previousPoints.Count - 2],
                    previousPoints.Last());

                length = previousLine.Length;
                dFrac = polyDFrac;


                if (previousEntity is LineEntity lPrevious)
                {
                    var geom = lPrevious.Geometry;
                    length = geom.Length;
                    dFrac = curveDFrac;
                }
                else if (previousEntity is PolyEntity pPrevious && pPrevious.Geometry.Count == 2)
                {
                    length = pPrevious.GetArcLength();
                    dFrac = curveDFrac;
                }

                distance = System.Math.Min(distance, length * dFrac / 4);

                foreach (var i in Enumerable.Range(1, 4))
                {
                    // The same spacing is used on the previous straight segment, measured back
                    // from its end. Inserting at Count - i keeps the previous end point last, and
                    // each new point goes in before the one placed just before it, so they stay in
                    // order along the segment.
                    var point = previousLine.A + previousLine.V.Unit() * (previousLine.Length - i * distance);
                    previousPoints.Insert(previousPoints.Count - i, point);
                }
            } // Previous and curve entity exists
            else if ((previousRadius > currentRadius ? previousRadius / currentRadius : currentRadius / previousRadius) > 2)
            {
                if (previousRadius < currentRadius)
                {
                    // So we're starting with a more oblong curve on the previous entity
                    // so we want to add some shape to the current entity
                    // to do this, we're going to add some points to the current entity
                    var curve = curveEntity.Curve;
                    var tVal = curve.GetClosestTval(thisPoints[1]);
                    // Four points are placed on the flatter current curve, spaced at most 0.8 of
                    // the arc up to its second sampled point, and capped at twice the tighter
                    // previous radius in total. For example, with previousRadius 2 and arc length
                    // 10, the spacing is min(8, 4)/4 = 1.
                    var distance1 = System.Math.Min(curve.ArcLengthAtT(tVal) * 0.8, previousRadius / 2 * 4) / 4;
                    foreach (var i in Enumerable.Range(1, 4))
                    {
                        var point = curve.PointAtDistance(i * distance1);
                        thisPoints.Insert(i, point);
                    }

                }
                else
                {
                    // At least two previous points are needed, because the second-to-last one
                    // anchors the region being reshaped.
                    if (previousPoints.Count < 2)
                    {
                        return;
                    }
                    // So we're starting with a more oblong curve on the current entity
                    // so we want to add some shape to the previous entity
                    // to do this, we're going to add some points to the previous entity
                    var curve = previousCurveEntity.Curve;
                    var tVal = curve.GetClosestTval(previousPoints[previousPoints.Count - 2]);
                    // This mirrors the branch above, but measures back from the previous curve's
                    // end over its final stretch, with the cap set by the current radius.
                    var distance1 = System.Math.Min((curve.GetArcLength() - curve.ArcLengthAtT(tVal)) * 0.8, currentRadius / 2 * 4) / 4;
                    foreach (var i in Enumerable.Range(1, 4))
                    {
                        var point = curve.PointAtDistance(curve.GetArcLength() - i * distance1);

                        previousPoints.Insert(previousPoints.Count - i, point);
                    }
                }
            }
        }

        /// <summary>
        /// Trys to merge a set of continuous entities or returns null if it was not able to be merged.
        /// </summary>
        /// <remarks>
        /// Also returns null if the entity is already connected such that it has no discernible path for connecting
        /// its elements.
        /// </remarks>
        /// <param name="path">The path.</param>
        /// <param name="polyTolerance">The poly tolerance.</param>
        /// <param name="smoothingOn">if set to <c>true</c> [smoothing on].</param>
        /// <param name="mergeDistance">The distance within which the last two points of an entity are merged.</param>
        /// <returns>The merged continuousEntity.</returns>
        public static ContinuousEntity GetMergedEntity(
            this ContinuousEntityPath path,
            double polyTolerance,
            bool smoothingOn,
            double mergeDistance)
        {
            var newGeometryPoints = new List<Point2d> {
                path.First().Start
            };
            ContinuousEntity previousEntity = null;
            var path2 = path;
            var addFirstEntityBack = false;
            // A single entity never counts as closed, even when its own start and end touch. The
            // .011 limit is the same join tolerance used in GetTrimmedOrExtendedEntities.
            var isClosed = path.Count > 1 && path.First().Start.IsWithinCircle(path.Last().End, .011d);
            if (isClosed)
            {
                if (path.Last() is CurveEntity)
                {
                    // On a closed path the last curve acts as the predecessor of the first entity,
                    // so the seam where the end meets the start also gets smoothed.
                    previousEntity = path.Last();
                }
                if (path.First() is CurveEntity)
                {
                    // A closed path whose first entity is a curve is walked twice: the first
                    // entity is appended again so the join back to the start can be smoothed
                    // against the last entity. Because path2 and path refer to the same list, this
                    // adds to the caller's path, and the extra entry is taken off again after the
                    // loop.
                    path2.Add(path.First());
                    addFirstEntityBack = true;
                }
            }
            var entityCount = 0;
            foreach (var continuousEntity in path2)
            {
                var currentEntityIsCurveEntity = continuousEntity is CurveEntity;
                var continuousEntityGeometry = new List<Point2d>(continuousEntity.GetPoly(new PositiveDouble(polyTolerance)).Points);
                if (continuousEntityGeometry.Count > 2)
                {
                    // When the last two sampled points lie within mergeDistance of each other, the
                    // second-to-last one is dropped. This keeps a tiny closing segment from adding
                    // a kink where this entity's points meet the next entity's.
                    if (continuousEntityGeometry[continuousEntityGeometry.Count - 2].IsWithinCircle(continuousEntityGeometry.Last(), mergeDistance))
                    {
                        continuousEntityGeometry.RemoveAt(continuousEntityGeometry.Count - 2);
                    }
                }
                if (smoothingOn && currentEntityIsCurveEntity)
                {
                    // A spline needs at least four control points, so a curve sampled to fewer
                    // points is replaced with its start, its points at t 0.3333 and 0.6667, and
                    // its end.
                    if (continuousEntityGeometry.Count < 4)
                    {
                        continuousEntityGeometry = new List<Point2d>
                        {
                            continuousEntity.Start,
                            (continuousEntity as CurveEntity).Curve.AtT(0.3333),
                            (continuousEntity as CurveEntity).Curve.AtT(0.6667),
                            (continuousEntity as CurveEntity).Curve.End
                        };
                    }
                }
                if (smoothingOn)
                {
                    AddPointsIfNecessary(previousEntity, continuousEntity, newGeometryPoints, continuousEntityGeometry);
                }
                entityCount++;
                // When the first entity has been appended again, its points are not added a second
                // time. That pass only lets AddPointsIfNecessary shape the join at the closing
                // seam.
                if (!addFirstEntityBack || entityCount != path.Count)
                {
                    // The first point of each entity is skipped because it matches the last point
                    // already added from the previous entity. The list is seeded with the path's
                    // start for this reason.
                    newGeometryPoints.AddRange(continuousEntityGeometry.Skip(1));
                }
                previousEntity = continuousEntity;
            }
            if (addFirstEntityBack)
            {
                // This takes off the duplicate first entity appended above, so the path is back to
                // the count the caller passed in before it is used for layers and dynamic
                // entities.
                path.RemoveAt(path.Count - 1);
            }
            newGeometryPoints.RemoveOverlappingPoints();
            var first = path.First();
            var allExcluded = path.All(e => e.ExcludeFromPerimeter);
            ContinuousEntity newEntity;
            // With smoothing on and at least four points the result is a spline. Otherwise three
            // or more points give a poly and two give a line. With fewer than two, the line falls
            // back to the path's first start and last end.
            if (smoothingOn && newGeometryPoints.Count >= 4)
            {
                newEntity = new SplineEntity(first.Layer, first.SecondaryLayers, newGeometryPoints, isClosed, first.Seam, excludeFromPerimeter: allExcluded);
            }
            else if (newGeometryPoints.Count >= 3)
            {
                newEntity = new PolyEntity(first.Layer, first.SecondaryLayers,newGeometryPoints, first.Seam, excludeFromPerimeter: allExcluded);
            }
            else if (newGeometryPoints.Count == 2)
            {
                newEntity = new LineEntity(first.Layer, first.SecondaryLayers, newGeometryPoints[0], newGeometryPoints[1], first.Seam, excludeFromPerimeter: allExcluded);
            }
            else
            {
                newEntity = new LineEntity(first.Layer, first.SecondaryLayers, path.First().Start, path.Last().End, first.Seam, excludeFromPerimeter: allExcluded);
            }
            // Dynamic entities from every entity in the path are carried onto the merged result.
            // By this point the duplicate first entry has been removed.
            return newEntity.GetEntityWithUpdatedDynamicEntities(path);
        }

        /// <summary>
        /// Check the connecting status of 2 entities
        /// </summary>
        /// <param name="entity1">First entity</param>
        /// <param name="entity2">Potential entity to link to</param>
        /// <param name="tolerance"> The tolerance to use when linking </param>
        /// <returns>Bool representing the entity can be linked </returns>
        private static bool IsConnectedEndPoints(ContinuousEntity entity1, ContinuousEntity entity2, double tolerance)
        {
            // An entity never connects to itself, which here means to anything sharing its
            // PersistentId.
            if (entity1.PersistentId != entity2.PersistentId)
            {
                if (entity1.Start.IsWithinCircle(entity2.End, tolerance) ||
                    entity1.Start.IsWithinCircle(entity2.Start, tolerance) ||
                    entity1.End.IsWithinCircle(entity2.Start, tolerance) ||
                    entity1.End.IsWithinCircle(entity2.End, tolerance))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Whether we can return a list of paths for the list of entities or not within the given tolerance
        /// </summary>
        /// <param name="entities">The list of entities</param>
        /// <param name="tolerance">The given tolerance</param>
        /// <returns>Whether hooking is possible</returns>
        public static bool AnyPaths(this IEnumerable<ContinuousEntity> entities, double tolerance)
        {
            var continuousEntities = entities as IList<ContinuousEntity> ?? entities.ToList();

            // This returns true when any two different entities have an end within tolerance of
            // each other, in either orientation. It is a quadratic check.
            return continuousEntities.Any(e1 => continuousEntities.Any(e2 => IsConnectedEndPoints(e1, e2, tolerance)));
        }

        #endregion
    }
}
