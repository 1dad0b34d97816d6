/*
 * Finds where a boundary starts among connected curve entities, then follows endpoint-to-endpoint
 * connections to gather a closed perimeter or path. RightmostEndpoints and RightmostBounds locate
 * the rightmost endpoint or bounding extent. FirstPerimeterEntityAtPoint and
 * PerimeterEndpointOfEntityAtBounds choose which entity and which end to leave from.
 * BuildPerimeter walks forward and, if needed, backward, with NextEntityOnPath taking the smallest
 * turn at each junction; it removes each entity it takes from the caller's eligible list and,
 * under a direction constraint, stores reversed clones. BuildPath follows only unambiguous
 * connections. Every endpoint match uses the join tolerance as a radius.
 */
using System;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Core.Geometry;
using Quaneren.Core.Graphs;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Mathematics;
using Point2d = Quaneren.Core.Geometry.Point2d;

namespace Quaneren.Core.Entities.Cycles
{
	public class CycleDetection
	{
		/// <summary>
		/// Skips entities whose two ends meet. With ignoreUnconnected it also skips entities that
		/// no other non-referencing entity connects to. An endpoint wins only if its X beats the
		/// current best by at least joinTolerance. Endpoints level with the best X join the result
		/// when they coincide with the best point, or replace it when they are higher. Example: A
		/// (0,0)-(5,0), then B (5,0)-(5,3). A sets (5,0); B's start coincides, so B is added. B's
		/// end has equal X but higher Y, so the result becomes (5,3) with only B.
		/// </summary>
		public static (IList<ContinuousEntity> RightmostEntities, Point2d rightmostPoint) RightmostEndpoints(IList<ContinuousEntity> entities, double joinTolerance, bool ignoreUnconnected = true)
		{
			List<ContinuousEntity> rightmostEntities = new List<ContinuousEntity>();
			// The minimum-value sentinel lets the first qualifying entity win; if nothing
			// qualifies, even after the fallback, this point is returned with an empty list.
			Point2d rightmostPoint = new Point2d(double.MinValue, double.MinValue);
			foreach (ContinuousEntity entity in entities.Where(entity => !entity.Start.IsWithinCircle(entity.End, joinTolerance)))
			{
				if (!ignoreUnconnected || entities.Any(e => e.References(entity) == false && e.IsConnectedTo(entity, joinTolerance)))
				{
					if (entity.Start.X >= rightmostPoint.X + joinTolerance)
					{
						if (entity.End.X >= rightmostPoint.X + joinTolerance)
						{
							// Both ends beat the best: a near-vertical entity gives its upper end,
							// otherwise its right end.
							if (Math.Abs(entity.Start.X - entity.End.X) < joinTolerance)
							{
								rightmostPoint = entity.Start.Y > entity.End.Y ? entity.Start : entity.End;
							}
							else
							{
								rightmostPoint = entity.Start.X > entity.End.X ? entity.Start : entity.End;
							}

							rightmostEntities = new List<ContinuousEntity> { entity };
							continue;
						}
					}

					// At most one end is clearly right of the best point here.
					if (entity.Start.X >= rightmostPoint.X + joinTolerance)
					{
						rightmostPoint = entity.Start;
						rightmostEntities = new List<ContinuousEntity> { entity };
					}
					else if (entity.End.X >= rightmostPoint.X + joinTolerance)
					{
						rightmostPoint = entity.End;
						rightmostEntities = new List<ContinuousEntity> { entity };
					}
					else
					{
						// Neither end is clearly further right, so ends level with the best X are
						// tie-broken by coincidence or height.
						if (Math.Abs(rightmostPoint.X - entity.Start.X) < joinTolerance)
						{
							if (rightmostPoint.IsWithinCircle(entity.Start, joinTolerance))
							{
								rightmostEntities.Add(entity);
							}
							else if (entity.Start.Y > rightmostPoint.Y)
							{
								rightmostPoint = entity.Start;
								rightmostEntities = new List<ContinuousEntity> { entity };
							}
						}

						if (Math.Abs(rightmostPoint.X - entity.End.X) < joinTolerance)
						{
							if (rightmostPoint.IsWithinCircle(entity.End, joinTolerance))
							{
								rightmostEntities.Add(entity);
							}
							else if (entity.End.Y > rightmostPoint.Y)
							{
								rightmostPoint = entity.End;
								rightmostEntities = new List<ContinuousEntity> { entity };
							}
						}
					}
				}
			}

			// If ignoring unconnected entities finds nothing, the search reruns once over all
			// entities; that second call cannot recurse again.
			return ignoreUnconnected && !rightmostEntities.Any() ? RightmostEndpoints(entities, joinTolerance, false) : (rightmostEntities, rightmostPoint);
		}
		/// <summary>
		/// Compares each entity's bounding-box maximum corner instead of its endpoints. Unlike
		/// RightmostEndpoints, entities whose ends meet are kept under ignoreUnconnected; only open
		/// entities with no connecting partner are skipped. A box wins when its max X is larger by
		/// at least joinTolerance, or when it is level within tolerance and higher in Y. The
		/// winner's box max X is returned, with the same single fallback pass.
		/// </summary>
		public static (ContinuousEntity RightmostEntity, double boundsX) RightmostBounds(IList<ContinuousEntity> entities, double joinTolerance, bool ignoreUnconnected = true)
		{
			ContinuousEntity rightmostEntity = null;
			Point2d rightmostBounds = new Point2d(double.MinValue, double.MinValue);

			foreach (ContinuousEntity entity in entities)
			{
				if (ignoreUnconnected)
				{
					if (entity.Start.IsWithinCircle(entity.End, joinTolerance) == false && entities.Any(e => e.References(entity) == false && e.IsConnectedTo(entity, joinTolerance)) == false)
					{
						continue;
					}
				}

				RectangularBounds entityBounds = entity.GetBounds();

				if ((Math.Abs(entityBounds.Max.X - rightmostBounds.X) < joinTolerance && entityBounds.Max.Y > rightmostBounds.Y) ||
					entityBounds.Max.X - rightmostBounds.X >= joinTolerance)
				{
					rightmostEntity = entity;
					rightmostBounds = entityBounds.Max;
				}
			}

			return ignoreUnconnected && rightmostEntity == null ? RightmostBounds(entities, joinTolerance, false) : (rightmostEntity, rightmostBounds.X);
		}

		/// <summary>
		/// Picks which end of a poly to leave from, given the X where its bounds peak. It scans
		/// interior vertices from second-to-last down to index 1 for one matching boundsX, then
		/// returns End if the following vertex is higher than the preceding one, otherwise Start.
		/// Example: points (0,0),(5,1),(0,4) with boundsX 5 match index 1, and 4 &gt; 0 gives End.
		/// With no interior match, End is returned; two points or fewer give the higher end.
		/// </summary>
		private static Point2d PerimeterEndpointOfPolyAtBounds(PolyEntity polyEntity, double boundsX)
		{
			Point2d perimeterEndpoint;

			if (polyEntity.Points.Count() <= 2)
			{
				return polyEntity.End.Y > polyEntity.Start.Y ? polyEntity.End : polyEntity.Start;
			}

			// Indexing needs a list; an existing List is reused rather than rebuilt.
			List<Point2d> points = polyEntity.Points as List<Point2d> ?? polyEntity.Points.ToList();
			int boundsIndex = polyEntity.Points.Count() - 2;
			for (; boundsIndex > 0; boundsIndex--)
			{
				Point2d point = points[boundsIndex];
				if (Math.Abs(point.X - boundsX) < CadConversionConstants.VertexMatchingTolerance)
				{
					break;
				}
			}

			if (boundsIndex > 0)
			{
				Point2d boundsPoint = points[boundsIndex - 1];
				perimeterEndpoint = points[boundsIndex + 1].Y > boundsPoint.Y ? polyEntity.End : polyEntity.Start;
			}
			else
			{
				perimeterEndpoint = polyEntity.End;
			}

			return perimeterEndpoint;
		}

		/// <summary>
		/// Returns End for closed entities and for kinds not handled below. A vertical line gives
		/// its upper end, and any other line its left end. An arc with both ends on boundsX gives
		/// Start if counterclockwise, otherwise End. With neither end on boundsX it gives null, and
		/// with one end there the opposite choice. Curves are tessellated and judged like polys
		/// around their highest-X vertex.
		/// </summary>
		public static Point2d? PerimeterEndpointOfEntityAtBounds(ContinuousEntity entity, double boundsX, double joinTolerance)
		{
			if (entity.IsClosed || entity.Start.IsWithinCircle(entity.End, joinTolerance))
			{
				return entity.End;
			}

			switch (entity)
			{
				case PolyEntity polyEntity:
					return PerimeterEndpointOfPolyAtBounds(polyEntity, boundsX);
				case LineEntity lineEntity:
					{
						if (Math.Abs(lineEntity.Start.X - lineEntity.End.X) < CadConversionConstants.VertexMatchingTolerance)
						{
							return lineEntity.Start.Y > lineEntity.End.Y ? lineEntity.Start : lineEntity.End;
						}
						else
						{
							return lineEntity.Start.X < lineEntity.End.X ? lineEntity.Start : lineEntity.End;
						}
					}
				case ArcEntity arcEntity:
					// concaved arc
					if (Math.Abs(arcEntity.Start.X - boundsX) < CadConversionConstants.VertexMatchingTolerance
						&& Math.Abs(arcEntity.End.X - boundsX) < CadConversionConstants.VertexMatchingTolerance)
					{
						return arcEntity.Direction == CircularDirection.Counterclockwise ? arcEntity.Start : arcEntity.End;
					}

					// not an arc segment associated with the bounds
					if (Math.Abs(arcEntity.Start.X - boundsX) >= CadConversionConstants.VertexMatchingTolerance
						&& Math.Abs(arcEntity.End.X - boundsX) >= CadConversionConstants.VertexMatchingTolerance)
					{
						return null;
					}

					// convex arc
					return arcEntity.Direction == CircularDirection.Counterclockwise ? arcEntity.End : arcEntity.Start;
			}

			Poly2d entityGeometry = null;
			switch (entity)
			{
                case BezierEntity bezierEntity:
                    entityGeometry = bezierEntity.GetPoly(new PositiveDouble(CadConversionConstants.VertexMatchingTolerance));
                    break;
                case BezierGroupEntity bezierGroupEntity:
                    entityGeometry = bezierGroupEntity.GetPoly(new PositiveDouble(CadConversionConstants.VertexMatchingTolerance));
                    break;
                case SplineEntity splineEntity:
                    entityGeometry = splineEntity.GetPoly(new PositiveDouble(CadConversionConstants.VertexMatchingTolerance));
					break;
			}

			if (entityGeometry != null)
			{
				// Too few vertices to have an interior peak.
				if (entityGeometry.Count < 3)
				{
					return entity.End;
				}
				// On a tie, the first vertex with the greatest X is kept.
				int boundsIndex = 0;
				double maxX = entityGeometry[0].X;
				for (int i = 1; i < entityGeometry.Count; i++)
				{
					if (entityGeometry[i].X > maxX)
					{
						boundsIndex = i;
						maxX = entityGeometry[i].X;
					}
				}

				// A peak at either end of the tessellation lacks neighbours on both sides, so no
				// end is chosen.
				if (boundsIndex == 0 || boundsIndex == entityGeometry.Count - 1)
				{
					return null;
				}

				Point2d nextPoint = entityGeometry[boundsIndex + 1];
				Point2d previousPoint = entityGeometry[boundsIndex - 1];
				return nextPoint.Y > previousPoint.Y ? entity.End : entity.Start;
			}

			return entity.End;
		}

		/// <summary>
		/// For each entity, takes the direction leaving rightmostPoint: StartVector when its start
		/// is there, otherwise the reversed EndVector. It keeps the direction whose angle has the
		/// smallest sine, so one pointing straight down (sine -1) beats one pointing left (sine 0).
		/// Ties keep the earlier entity, and an empty list gives null.
		/// </summary>
		public static ContinuousEntity FirstPerimeterEntityAtPoint(IList<ContinuousEntity> rightmostEntities, Point2d rightmostPoint, double joinTolerance)
		{
			double minEntityAngle = double.MaxValue;
			ContinuousEntity firstPerimeterEntity = null;
			foreach (ContinuousEntity entity in rightmostEntities)
			{
				double entityAngle = Math.Sin(((entity.Start.IsWithinCircle(rightmostPoint, joinTolerance)
					? entity.StartVector
					: -entity.EndVector)).Angle);
				if (entityAngle < minEntityAngle)
				{
					minEntityAngle = entityAngle;
					firstPerimeterEntity = entity;
				}
			}
			return firstPerimeterEntity;
		}

		/// <summary>
		/// Returns null when nothing touches fromPoint, or when several entities do and branching
		/// is off. With several candidates it narrows to fromEntity's layer, taking a lone match
		/// outright and dropping the filter when it keeps none or all. It then compares directions
		/// leaving fromPoint, rounded to three decimals, and picks the smallest turn in the
		/// requested rotation. Ties keep the first candidate.
		/// </summary>
		private static ContinuousEntity NextEntityOnPath(
            IEnumerable<ContinuousEntity> eligibleEntities,
            ContinuousEntity fromEntity,
            Point2d fromPoint,
            DirectionConstraint direction,
            bool branchingAllowed,
            double joinTolerance)
		{
            // Only endpoints count, so an entity passing through fromPoint mid-way is not a
            // candidate.
            List<ContinuousEntity> connectableEntities = eligibleEntities
                .Where(entity => fromPoint.IsWithinCircle(entity.Start, joinTolerance) || fromPoint.IsWithinCircle(entity.End, joinTolerance))
				.ToList();
			if (connectableEntities.Any() == false)
			{
				return null;
			}
			if (connectableEntities.Count == 1)
			{
				return connectableEntities.First();
			}
			if (branchingAllowed == false)
			{
				return null;
			}

			//if there is more than one connection, filter the connectable entities to only the entities on the same layer when possible
			List<ContinuousEntity> sameLayerConnectableEntities = connectableEntities
				.Where(e => e.Layer == fromEntity.Layer)
				.ToList();

			if (sameLayerConnectableEntities.Count == 1)
			{
				return sameLayerConnectableEntities.First();
			}

			if (sameLayerConnectableEntities.Count > 0 && sameLayerConnectableEntities.Count < connectableEntities.Count)
			{
				connectableEntities = sameLayerConnectableEntities;
			}

            Point2d fromVector = fromEntity.Start.IsWithinCircle(fromPoint, joinTolerance) ? fromEntity.StartVector : -fromEntity.EndVector;
            double fromAngle = Math.Round(fromVector.Angle, 3);

            double smallestAngleChange = CallabexMath.TwoPi;
            ContinuousEntity bestEntity = null;
            foreach (ContinuousEntity entity in connectableEntities)
            {
                Point2d toVector = entity.Start.IsWithinCircle(fromPoint, joinTolerance) ? entity.StartVector : -entity.EndVector;
                double toAngle = Math.Round(toVector.Angle, 3);

                double angleChange = direction == DirectionConstraint.CounterClockwise ? toAngle - fromAngle : fromAngle - toAngle;
                angleChange = angleChange.ConstrainAngle();

                if (angleChange < smallestAngleChange)
                {
                    bestEntity = entity;
                    smallestAngleChange = angleChange;
                }
            }

			return bestEntity;
		}

		/// <summary>
		/// Reverses a clone and puts it at the same index, so the list entry is replaced instead of
		/// being reversed in place through this call.
		/// </summary>
		private static void ReverseEntityAtIndex(IList<ContinuousEntity> entityList, int index)
		{
            ContinuousEntity cycleEntity = entityList[index].Clone() as ContinuousEntity;
			entityList.RemoveAt(index);
			cycleEntity.ReverseEntity();
			entityList.Insert(index, cycleEntity);
		}
		
		/// <summary>
		/// Reverses only on a definite mismatch; DirectionConstraint.None never triggers it.
		/// </summary>
		private static void ReverseEntityIfDirectionDoesNotMatch(IList<ContinuousEntity> list, int index, DirectionConstraint directionConstraint, CircularDirection entityDirection)
		{
			if (directionConstraint == DirectionConstraint.Clockwise && entityDirection == CircularDirection.Counterclockwise
				|| directionConstraint == DirectionConstraint.CounterClockwise && entityDirection == CircularDirection.Clockwise)
			{
				ReverseEntityAtIndex(list, index);
			}
		}

		/// <summary>
		/// Orients a single closed entity and always returns true. Circles and rectangles use their
		/// Direction. An arc counts as counterclockwise when it is counterclockwise with positive
		/// sweep, or clockwise with negative sweep. Polys and tessellated curves count as
		/// counterclockwise when their signed area is positive. Other entity types are left as they
		/// are.
		/// </summary>
		private static bool BuildCycleWithClosedEntity(IList<ContinuousEntity> cycle, DirectionConstraint directionConstraint, double joinTolerance)
		{
			if (directionConstraint == DirectionConstraint.None)
			{
				return true;
			}

			switch (cycle[0])
			{
				case CircleEntity circleEntity:
					{
						CircleEntity castEntity = circleEntity;
						ReverseEntityIfDirectionDoesNotMatch(cycle, 0, directionConstraint, castEntity.Direction);
						break;
					}
				case ArcEntity arcEntity:
					{
						ArcEntity castEntity = arcEntity;
						bool isCounterClockwise = castEntity.Direction == CircularDirection.Counterclockwise && castEntity.SweepAngle > 0.0
							|| (castEntity.Direction == CircularDirection.Clockwise && castEntity.SweepAngle < 0.0);
						ReverseEntityIfDirectionDoesNotMatch(cycle, 0, directionConstraint, isCounterClockwise ? CircularDirection.Counterclockwise : CircularDirection.Clockwise);
						break;
					}
				case RectangleEntity rectangleEntity:
					{
						RectangleEntity castEntity = rectangleEntity;
						ReverseEntityIfDirectionDoesNotMatch(cycle, 0, directionConstraint, castEntity.Direction);
						break;
					}
				case PolyEntity polyEntity:
					{
						var castEntity = polyEntity;

						bool isClockwise = castEntity.Geometry.GetSignedArea() > 0;
						ReverseEntityIfDirectionDoesNotMatch(cycle, 0, directionConstraint, isClockwise ? CircularDirection.Counterclockwise : CircularDirection.Clockwise);
						break;
					}
				case SplineEntity _:
                case BezierEntity _:
                case BezierGroupEntity _:
					var entitySignedArea = cycle[0].GetPoly(CadConversionConstants.MinimumTessellationStep).GetSignedArea();
					ReverseEntityIfDirectionDoesNotMatch(cycle, 0, directionConstraint, entitySignedArea > 0 ? CircularDirection.Counterclockwise : CircularDirection.Clockwise);
					break;
			}

			return true;
		}

		/// <summary>
		/// Expects perimeter to hold the first entity at index 0. The walk starts at
		/// firstPerimeterPoint and aims to get back to that entity's other end. Under a direction
		/// constraint, each entity crossed from End to Start is stored as a reversed clone. The map
		/// remembers the original of each clone, so trimmed entities go back to the eligible list
		/// unreversed. Returns whether the perimeter closed.
		/// </summary>
		public static bool BuildPerimeter(
			List<ContinuousEntity> perimeter,
			List<ContinuousEntity> entitiesEligibleForPerimeter,
			ContinuousEntity firstPerimeterEntity,
			Point2d firstPerimeterPoint,
			DirectionConstraint directionConstraint = DirectionConstraint.None,
			double joinTolerance = CadConversionConstants.VertexMatchingTolerance)
		{
			if (perimeter[0].IsClosed || perimeter[0].Start.IsWithinCircle(perimeter[0].End, joinTolerance))
			{
				return BuildCycleWithClosedEntity(perimeter, directionConstraint, joinTolerance);
			}

			Dictionary<ContinuousEntity, ContinuousEntity> perimeterReverseEntityToOriginalEntityMap = new Dictionary<ContinuousEntity, ContinuousEntity>();

            Point2d perimeterStartPoint = firstPerimeterEntity.OtherEnd(firstPerimeterPoint);

			Point2d PerimeterLastConnectionPoint = firstPerimeterPoint;
			ContinuousEntity perimeterLastEntity = firstPerimeterEntity;

			if (directionConstraint != DirectionConstraint.None)
			{
				// The first entity must end at firstPerimeterPoint so the chain continues from its
				// End.
				if (firstPerimeterEntity.Start.IsWithinCircle(firstPerimeterPoint, joinTolerance))
				{
					ReverseEntityAtIndex(perimeter, 0);
					perimeterReverseEntityToOriginalEntityMap[perimeter[0]] = firstPerimeterEntity; // save a reference to the original entity
				}
			}

            // With no constraint, turns are still chosen counterclockwise.
            DirectionConstraint nextEntityDirectionConstraint = directionConstraint == DirectionConstraint.Clockwise
                    ? DirectionConstraint.Clockwise
                    : DirectionConstraint.CounterClockwise;

            // create polyline starting with the firstExplorableEntity
            // end when we've gone all the way around back to the start or reach an entity we've already processed
            while (!PerimeterLastConnectionPoint.IsWithinCircle(perimeterStartPoint, joinTolerance))
			{
                ContinuousEntity nextEntity = NextEntityOnPath(
                    entitiesEligibleForPerimeter,
                    perimeterLastEntity,
                    PerimeterLastConnectionPoint,
                    nextEntityDirectionConstraint,
                    true,
                    joinTolerance);

				// A dead end stops the forward walk; the backward walk below may still close the
				// loop.
				if (nextEntity == null)
				{
					break;
				}

				perimeterLastEntity = nextEntity;

				entitiesEligibleForPerimeter.Remove(perimeterLastEntity);

				PerimeterLastConnectionPoint = perimeterLastEntity.OtherEnd(PerimeterLastConnectionPoint);

				// Arriving at Start means the entity was crossed End to Start, so a reversed clone
				// is stored instead.
				if (directionConstraint != DirectionConstraint.None && perimeterLastEntity.Start.IsWithinCircle(PerimeterLastConnectionPoint, joinTolerance))
				{
					ContinuousEntity entity = perimeterLastEntity.Clone() as ContinuousEntity;
					if (entity != null)
					{
						entity.Reverse();
						perimeterReverseEntityToOriginalEntityMap[entity] = perimeterLastEntity; // save a reference to the original entity
						perimeterLastEntity = entity;
					}
				}

				perimeter.Add(perimeterLastEntity);
			}

			// we have an unclosed perimeter missing some info at its start
			// build it backwards from the first entity until we close or hit an entity already in the perimeter
			bool foundConnectedPerimeter = false;
			// Extends from the perimeter's start with the opposite turning sense, inserting at the
			// front and reversing entities crossed Start to End. It stops at a dead end, at
			// closure, or when the new start point touches an entity already in the perimeter.
			if (!PerimeterLastConnectionPoint.IsWithinCircle(perimeterStartPoint, joinTolerance))
			{
				perimeterLastEntity = perimeter[0];
				DirectionConstraint reverseDirectionConstraint = nextEntityDirectionConstraint == DirectionConstraint.Clockwise
					? DirectionConstraint.CounterClockwise
					: DirectionConstraint.Clockwise;

				do
				{
                    ContinuousEntity nextEntity = NextEntityOnPath(
                        entitiesEligibleForPerimeter,
                        perimeterLastEntity,
                        perimeterStartPoint,
                        reverseDirectionConstraint,
                        true,
                        joinTolerance);

					if (nextEntity == null)
					{
						break;
					}

					perimeterLastEntity = nextEntity;
					entitiesEligibleForPerimeter.Remove(perimeterLastEntity);
					perimeterStartPoint = perimeterLastEntity.OtherEnd(perimeterStartPoint);

					if (directionConstraint != DirectionConstraint.None && perimeterLastEntity.End.IsWithinCircle(perimeterStartPoint, joinTolerance))
					{
						ContinuousEntity entity = perimeterLastEntity.Clone() as ContinuousEntity;
						if (entity != null)
						{
							entity.Reverse();
							perimeterReverseEntityToOriginalEntityMap[entity] = perimeterLastEntity; // save a reference to the original entity
							perimeterLastEntity = entity;
						}
					}
					
					foundConnectedPerimeter = perimeter.Any(entity => perimeterStartPoint.IsWithinCircle(entity.Start, joinTolerance) || perimeterStartPoint.IsWithinCircle(entity.End, joinTolerance));
					perimeter.Insert(0, perimeterLastEntity);

				} while (foundConnectedPerimeter == false && PerimeterLastConnectionPoint.IsWithinCircle(perimeterStartPoint, joinTolerance) == false);
			}

			// When the backward walk meets the perimeter, entities from the last one touching that
			// point to the list's end are removed. They are returned to the eligible list as their
			// original objects, and the perimeter is reported closed at that point.
			if (foundConnectedPerimeter)
			{
				ContinuousEntity lastProcessedEntity = perimeter.LastOrDefault(entity => perimeterStartPoint.IsWithinCircle(entity.Start, joinTolerance) || perimeterStartPoint.IsWithinCircle(entity.End, joinTolerance));
				if (lastProcessedEntity != null)
				{
					int lastProcessedIndex = perimeter.IndexOf(lastProcessedEntity);
					for (int i = perimeter.Count - 1; i >= lastProcessedIndex; i--)
					{
                        ContinuousEntity e = perimeter[i];
                        entitiesEligibleForPerimeter.Add(perimeterReverseEntityToOriginalEntityMap.ContainsKey(e) ? perimeterReverseEntityToOriginalEntityMap[e] : e);

						perimeter.RemoveAt(i);
					}
				}
				PerimeterLastConnectionPoint = perimeterStartPoint;
			}

			return PerimeterLastConnectionPoint.IsWithinCircle(perimeterStartPoint, joinTolerance);
		}

		/// <summary>
		/// Joins the entity tessellations into one polygon and reverses the whole perimeter when
		/// its signed area contradicts the constraint: negative for counterclockwise, positive for
		/// clockwise. Reversing flips each entity, as a clone, and the list order, so a chain whose
		/// ends met in order still does. Zero area, fewer than two entities or no constraint leave
		/// the perimeter unchanged.
		/// </summary>
		public static void AdjustPerimeterDirectionUsingArea(List<ContinuousEntity> perimeter, DirectionConstraint cycleDirectionConstraint)
		{
			if (perimeter.Count < 2 || cycleDirectionConstraint == DirectionConstraint.None)
			{
				return;
			}

			//check direction by calculating combined area
			PositiveDouble minimumTessellationStep = CadConversionConstants.MinimumTessellationStep;
			Poly2d perimeterPoly = perimeter[0].GetPoly(minimumTessellationStep);

			foreach (ContinuousEntity entity in perimeter.Skip(1))
			{
				Poly2d p = entity.GetPoly(minimumTessellationStep);
				// entity direction might not match final perimeter direction, causing duplicated vertices
				perimeterPoly.AppendNonDuplicate(p.Points, CadConversionConstants.MinimumTessellationStep);
			}

			double area = perimeterPoly.GetSignedArea();
			if (cycleDirectionConstraint == DirectionConstraint.CounterClockwise && area < 0f
				|| cycleDirectionConstraint == DirectionConstraint.Clockwise && area > 0f)
			{
				for (int i = 0; i < perimeter.Count; i++)
				{
                    ContinuousEntity entity = perimeter[i].Clone() as ContinuousEntity;
					if (entity != null)
					{
						entity.Reverse();
						perimeter[i] = entity;
					}
				}
				
				perimeter.Reverse();
			}
		}

		/// <summary>
		/// Extends path from its last entity's End when appending, or from its first entity's Start
		/// when prepending. It returns true once the free end reaches the first entity's Start as
		/// captured on entry. Connections are looked up in allEntities, so the walk returns false
		/// at zero or several connections, or when the only one was already used. Taken entities
		/// leave availableEntities and are not reversed.
		/// </summary>
		private static bool BuildPathFromPoint(
			IList<ContinuousEntity> path,
			bool appending,
			IReadOnlyCollection<ContinuousEntity> allEntities,
			ICollection<ContinuousEntity> availableEntities,
			double joinTolerance)
		{
			Point2d startFitPoint = path.First().Start;
			ContinuousEntity currentEntity = appending ? path.Last() : path.First();
			Point2d endFitPoint = appending ? currentEntity.End : currentEntity.Start;

			// Running out of available entities ends the walk unclosed.
			while (availableEntities.Any())
			{
				List<ContinuousEntity> connectedEntities = allEntities
					.Where(entity => endFitPoint.IsWithinCircle(entity.Start, joinTolerance) || endFitPoint.IsWithinCircle(entity.End, joinTolerance))
					.Except(new List<ContinuousEntity> { currentEntity })
					.ToList();

				if (connectedEntities.Count > 1)
				{
					//if there is more than one connection, filter the connectable entities to only the entities on the same layer when possible
					List<ContinuousEntity> sameLayerConnectableEntities = connectedEntities
						.Where(entity => entity.Layer == currentEntity.Layer)
						.ToList();

					// The layer filter applies only when it leaves exactly one candidate.
					if (sameLayerConnectableEntities.Count == 1)
					{
						connectedEntities = sameLayerConnectableEntities;
					}
				}

				if (connectedEntities.Count != 1 || availableEntities.Contains(connectedEntities.First()) == false)
				{
					return false;
				}

				currentEntity = connectedEntities.First();
				
				availableEntities.Remove(currentEntity);

				if (appending)
				{
					path.Add(currentEntity);
				}
				else
				{
					path.Insert(0, currentEntity);
				}

				endFitPoint = currentEntity.OtherEnd(endFitPoint);
				if (endFitPoint.IsWithinCircle(startFitPoint, joinTolerance))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Returns true at once for a closed first entity, or when walking on from its End closes
		/// the path. Otherwise it also grows the path backward from its Start, keeps whatever it
		/// added, and returns false.
		/// </summary>
		public static bool BuildPath(
			IList<ContinuousEntity> path,
			IReadOnlyCollection<ContinuousEntity> allEntities,
			ICollection<ContinuousEntity> availableEntities,
			double joinTolerance)
		{
			if (path.First().IsClosed || path.First().Start.IsWithinCircle(path.First().End, joinTolerance))
			{
				return true;
			}

			if (BuildPathFromPoint(path, true, allEntities, availableEntities, joinTolerance))
			{
				return true;
			}

			BuildPathFromPoint(path, false, allEntities, availableEntities, joinTolerance);
			
			return false;
		}
	}
}
