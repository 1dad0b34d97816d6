/*
 * Builds offset seam geometry for each seamed entity of a perimeter path and closes the corners
 * between neighbouring seams, alongside helpers for filtering, joining and measuring entity
 * collections. GetPathEntities walks the path as a cycle and pairs each entity with the neighbours
 * whose ends touch it. It then calls GetSeamEntities, which fills a SeamEndParams with tangents,
 * gaps, tangent crossings, widths and turn angles. MakeEndsMeet then picks a calculator for each
 * end by seam style and returns a CornerPoints describing extensions, trims and connector lines.
 * GetSeamEntities applies the start side before the end side, splices dynamics, and drops pieces
 * shorter than kSmallestEntityIncludeSize. The remaining methods filter entities by bounds or
 * tools, find last points, join lines, splines or beziers into one entity, and estimate a measured
 * radius.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Entities.Extends;
using System.Collections.ObjectModel;
using Quaneren.Core.Geometry;
using static Quaneren.Core.Geometry.ContinuousGeometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;
using System.Collections;
using Quaneren.Core.Plotting;


namespace Quaneren.Core.Entities.Extensions {
	/// <summary>
	/// All members are static and hold no state; the only shared value is the minimum-length
	/// constant below.
	/// </summary>
	public static class CollectionExtensions {
		/// <summary>
		/// Length below which generated seam pieces and connector lines are left out of results,
		/// tested as GetArcLength() &gt;= this value; it sits just under the 0.02 gap tolerance
		/// that the corner calculators use.
		/// </summary>
		private const double kSmallestEntityIncludeSize = 0.0195;

		/// <summary>
		/// A path counts as closed when its first entity connects to its last within 0.011, and an
		/// empty path is never closed. Input that is not a list is materialised once, so First and
		/// Last do not enumerate it twice.
		/// </summary>
		public static bool IsClosed(this IEnumerable<ContinuousEntity> enumerablePath) {
			var listPath = enumerablePath as IList<ContinuousEntity> ?? enumerablePath.ToList();
			return (listPath.Count > 0) && (listPath.First().IsConnectedTo(listPath.Last(), 0.011));
		}

		/// <summary>
		/// Both end points start as Point2d.InvalidPoint, which GetSeamEntities reads as "leave
		/// this end where it is". A calculator that returns early without setting them therefore
		/// changes nothing at that end.
		/// </summary>
		private static CornerPoints NewCornerPoints() {
			return new CornerPoints {
				startPoint = Point2d.InvalidPoint,
                endPoint = Point2d.InvalidPoint
			};
		}


        /// <summary>
        /// Returns every generated seam piece in path order, plus lookups from each source entity
        /// to its pieces. seamLookUpCache holds the pieces of seamed entities and an empty list for
        /// the rest; seamlessLookUpCache holds pieces only for unseamed ones. A null path yields an
        /// empty result.
        /// </summary>
        public static PathResult GetPathEntities(this IEnumerable<ContinuousEntity> enumerablePath,
			PerimeterPathOptions perimeterPathOptions) {
            var resultList = new List<ContinuousEntity>();
            var entitiesWithSeam = new List<ContinuousEntity>();
            var seamLookUpCache = new Dictionary<ContinuousEntity, IReadOnlyCollection<ContinuousEntity>>();
            var seamlessLookUpCache = new Dictionary<ContinuousEntity, IReadOnlyCollection<ContinuousEntity>>();
            if (enumerablePath == null) {
                return new PathResult(
                    resultList.AsReadOnly(),
                    new ReadOnlyCollection<ContinuousEntity>(entitiesWithSeam),
                    new ReadOnlyDictionary<ContinuousEntity, IReadOnlyCollection<ContinuousEntity>>(seamLookUpCache),
                    new ReadOnlyDictionary<ContinuousEntity, IReadOnlyCollection<ContinuousEntity>>(seamlessLookUpCache));
            }
            var listPath = enumerablePath as IList<ContinuousEntity> ?? enumerablePath.ToList();

            if (listPath.Count > 0) { //acceptable if path is one point and zero length 
                var maxIndex = listPath.Count - 1;
                for (var currentIndex = 0; currentIndex <= maxIndex; currentIndex++) {
                    var currentEntity = listPath.ElementAt(currentIndex);
                    // Indices wrap, so for index 0 the previous candidate is the last entity, and
                    // for the last index the next candidate is entity 0. With a single entity both
                    // candidates are that entity itself, so a closed single entity becomes its own
                    // neighbour.
                    var previousIndex = currentIndex != 0 ? currentIndex - 1 : maxIndex;
                    var nextIndex = currentIndex != maxIndex ? currentIndex + 1 : 0;
                    ContinuousEntity previousEntity = null;
                    // The previous neighbour is whichever adjacent entity ends within 0.011 of
                    // this entity's start. The preceding index is checked first, then the
                    // following one, so paths listed in either direction still pair up. If neither
                    // touches, previousEntity stays null and GetSeamEntities treats that end as
                    // open.
                    if (listPath[previousIndex].End.IsWithinCircle(currentEntity.Start, 0.011)) {
                        previousEntity = listPath[previousIndex];
                    } else if (listPath[nextIndex].End.IsWithinCircle(
                        currentEntity.Start, 0.011)) {
                        previousEntity = listPath[nextIndex];
                    }

                    // Mirror of the search above: the next neighbour is the adjacent entity whose
                    // start lies within 0.011 of this entity's end, preferring the following
                    // index.
                    ContinuousEntity nextEntity = null;
                    if (listPath[nextIndex].Start.IsWithinCircle(
                        currentEntity.End, 0.011) ) {
                        nextEntity = listPath[nextIndex];
                    } else if (listPath[previousIndex].Start.IsWithinCircle(
                        currentEntity.End, 0.011) ) {
                        nextEntity = listPath[previousIndex];
                    }
                    var seamEntities = GetSeamEntities(currentEntity, previousEntity, nextEntity,
                        perimeterPathOptions);
                    // Pieces are appended for every entity, seamed or not, so resultList keeps
                    // path order across the whole perimeter.
                    resultList.AddRange(seamEntities);
                    if (currentEntity.HasSeam) {
                        entitiesWithSeam.Add( currentEntity);
                        // Dictionary.Add throws on a duplicate key, so each seamed entity may
                        // appear only once in the path. Unseamed entities below are guarded with
                        // ContainsKey and keep their first result.
                        seamLookUpCache.Add(currentEntity, seamEntities);
                    } else {
                        if (!seamLookUpCache.ContainsKey(currentEntity)) {
                            seamLookUpCache.Add(currentEntity,
                                new List<ContinuousEntity>().AsReadOnly());
                        }

                        if (!seamlessLookUpCache.ContainsKey(currentEntity)) {
                            seamlessLookUpCache.Add(currentEntity, seamEntities);
                        }
                    }
                }
            }
			return new PathResult(
				resultList.AsReadOnly(),
                new ReadOnlyCollection<ContinuousEntity>(entitiesWithSeam),
				new ReadOnlyDictionary<ContinuousEntity, IReadOnlyCollection<ContinuousEntity>>(seamLookUpCache),
				new ReadOnlyDictionary<ContinuousEntity, IReadOnlyCollection<ContinuousEntity>>(seamlessLookUpCache));
        }


		/// <summary>
		/// Computes the start and end corners independently from the seam's StartStyle and
		/// EndStyle, then merges them. The start calculator's result is kept and only its end-side
		/// fields are overwritten, so any end fields the start calculator set are discarded. With
		/// no seam both ends stay InvalidPoint and nothing moves. A style outside the five listed
		/// throws ArgumentOutOfRangeException.
		/// </summary>
		public static CornerPoints MakeEndsMeet(SeamEndParams sep) {

			var returnPoints = NewCornerPoints();

			if (sep.currentEntity.Seam == null) {
				return returnPoints;
			}

			switch (sep.currentEntity.Seam.StartStyle) {
				case SeamStyle.Extend:
					returnPoints = CalculateExtendPoints(sep, true);
					break;
				case SeamStyle.Slant:
					returnPoints = CalculateSlantPoints(sep, true);
					break;
				case SeamStyle.Square:
					returnPoints = CalculateSquarePoints(sep, true);
					break;
				// Mirror and Square both route to CalculateExtendPoints, so they produce the same
				// corner as Extend.
				case SeamStyle.Mirror:
					returnPoints = CalculateMirrorPoints(sep, true);
					break;
				case SeamStyle.Return:
					returnPoints = CalculateReturnPoints(sep, true);
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}

			CornerPoints endPoints;
			switch (sep.currentEntity.Seam.EndStyle) {
				case SeamStyle.Extend:
					endPoints = CalculateExtendPoints(sep, false);
					break;
				case SeamStyle.Slant:
					endPoints = CalculateSlantPoints(sep, false);
					break;
				case SeamStyle.Square:
					endPoints = CalculateSquarePoints(sep, false);
					break;
				case SeamStyle.Mirror:
					endPoints = CalculateMirrorPoints(sep, false);
					break;
				case SeamStyle.Return:
					endPoints = CalculateReturnPoints(sep, false);
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
			// Copying field by field, rather than assigning endPoints as a whole, keeps
			// startPoint, the start connector and the start extensions computed above.
			returnPoints.useEndConnector = endPoints.useEndConnector;
			returnPoints.useEndConnectorToTrim = endPoints.useEndConnectorToTrim;
			returnPoints.endPoint = endPoints.endPoint;
			returnPoints.endConnectorStartPoint = endPoints.endConnectorStartPoint;
			returnPoints.endConnectorEndPoint = endPoints.endConnectorEndPoint;
			returnPoints.endPointHeelExtension = endPoints.endPointHeelExtension;
			returnPoints.endPointToeExtension = endPoints.endPointToeExtension;
			return returnPoints;
		}

        #region CalculateExtend

        /// <summary>
        /// Handles a corner where one side is an ArcEntity and the other is not a curve. Heel
        /// extensions lengthen an entity before its start and toe extensions after its end, and
        /// negative values shorten it. The start side writes only start fields and the end side
        /// only end fields; in this method only the start side ever creates a connector.
        /// </summary>
        public static CornerPoints CalculateExtendPointsArcLine(SeamEndParams sep, bool isStart) {
			var corner = NewCornerPoints();

			if (isStart) {
				// When the tangents give no usable crossing (code not positive) and the seam ends
				// are more than 0.02 apart, a straight connector from the previous seam end to the
				// current seam start closes the gap, and no extension is tried.
				if (sep.currentToPreviousIntersectionCode <= 0) {
					if (sep.currentSeamEntity.Start.DistanceTo(sep.previousSeamEntity.End) > 0.02) {
						corner.useStartConnector = true;
						corner.startConnectorStartPoint = sep.previousSeamEntity.End;
						corner.startConnectorEndPoint = sep.currentSeamEntity.Start;
						return corner;
					}
				}
				var currArcEntity = sep.currentSeamEntity as ArcEntity;
				if (currArcEntity != null) {
					// Here currEntity holds the previous seam entity lengthened past its end by
					// 1.1 times the current width, and prevEnt holds the current arc lengthened
					// before its start. The two are intersected within 0.020.
					var currEntity = sep.previousSeamEntity.WithToeExtension(sep.currentSeamWidth * 1.1);
					// The arc extension is capped at a third of the arc's missing circle times the
					// radius, and at 1.2 times the neighbour width. For sweep π/2, radius 1 and
					// previous width 0.5: (2π − π/2)/3 × 1 ≈ 1.571 against 0.6, so 0.6 is used.
					var extension = Math.Min(
						((Math.PI * 2.0) - Math.Abs(currArcEntity.SweepAngle)) / 3 * currArcEntity.Radius,
						sep.previousSeamWidth * 1.20);
					var prevEnt = currArcEntity.WithHeelExtension(extension);
					var intersections = currEntity.GetIntersectionPoints(prevEnt, .020).ToList();
					if (intersections.Count > 0) {
						corner.startPoint = intersections[0];
						// Splitting the extended arc at the crossing and comparing its last piece
						// with the original arc gives the extension actually needed. It is
						// negative when the crossing lies inside the original arc, which trims the
						// arc instead of lengthening it.
						var splitEnts = prevEnt.SplitAtIntersections(currEntity, .020).Result.ToList();
						if (splitEnts.Count > 1) {
							var newPrevArcLength = splitEnts[splitEnts.Count - 1].GetArcLength();
							var oldArcLength = currArcEntity.GetArcLength();
							extension = newPrevArcLength - oldArcLength;
						}
						corner.startPointHeelExtension = extension;
					} else {
						// With no crossing, a connector joins the previous seam entity pushed out
						// by the current width to the arc pulled back by at most the previous
						// width, and the arc starts at the connector's end.
						corner.useStartConnector = true;
						corner.startPointToeExtension = sep.currentSeamWidth;
						corner.startPointHeelExtension = Math.Min(extension, sep.previousSeamWidth);
						corner.startConnectorStartPoint = sep.previousSeamEntity.WithToeExtension(
							corner.startPointToeExtension).End;
						corner.startConnectorEndPoint = currArcEntity.WithHeelExtension(
							corner.startPointHeelExtension).Start;
						corner.startPoint =
							corner.startConnectorEndPoint;
					}
				} else {
					// Previous side is the arc: the same scheme with roles swapped. The last
					// crossing is taken as the corner, and the capped extension is kept as the
					// previous toe extension without refining it by splitting.
					var currPreviousArc = sep.previousSeamEntity as ArcEntity;
					if (currPreviousArc != null) {
						var currEntity = sep.currentSeamEntity.WithHeelExtension(sep.previousSeamWidth * 1.1);
						var extension = Math.Min(
							((Math.PI * 2.0) - Math.Abs(currPreviousArc.SweepAngle)) / 3 * currPreviousArc.Radius,
							sep.currentSeamWidth * 1.20);
						var prevEnt = currPreviousArc.WithToeExtension(extension);
						var intersections = prevEnt.GetIntersectionPoints(currEntity, .020).ToList();
						if (intersections.Count > 0) {
							corner.startPoint = intersections[intersections.Count - 1];
							corner.startPointToeExtension = extension;
						} else {
							corner.useStartConnector = true;
							corner.startPointToeExtension = Math.Min(extension, sep.currentSeamWidth);
							corner.startPointHeelExtension = sep.previousSeamWidth;
							corner.startConnectorStartPoint =
								currPreviousArc.WithToeExtension(corner.startPointToeExtension).End;
							corner.startConnectorEndPoint =
								sep.currentSeamEntity.WithHeelExtension(corner.startPointHeelExtension).Start;
							corner.startPoint =
								corner.startConnectorEndPoint;
						}
					} else {
						// Neither seam entity is an ArcEntity, so the ends are simply joined by a
						// connector.
						corner.useStartConnector = true;
						corner.startConnectorStartPoint = sep.previousSeamEntity.End;
						corner.startConnectorEndPoint = sep.currentSeamEntity.Start;
					}
				}
			} else {
				// End side: with no usable tangent crossing and a gap over 0.02, the corner is
				// returned unchanged, so endPoint stays InvalidPoint and the end is not touched.
				if (sep.nextToCurrentIntersectionCode <= 0) {
					if (sep.currentSeamEntity.End.DistanceTo(sep.nextSeamEntity.Start) > 0.02) {
						return corner;
					}
				}
				// Next entity is the arc. The current toe is lengthened by 1.1 × the next width
				// and the arc heel by the capped extension. The first crossing becomes the end
				// point and the capped value is stored as endPointHeelExtension; without a
				// crossing the current entity is simply pushed out by the next width.
				var nextArc = sep.nextSeamEntity as ArcEntity;
				if (nextArc != null) {
					var currEntity = sep.currentSeamEntity.WithToeExtension(sep.nextSeamWidth * 1.1);
					var extension = Math.Min(((Math.PI * 2.0) - Math.Abs(nextArc.SweepAngle)) / 3 * nextArc.Radius,
						sep.currentSeamWidth * 1.20);
					var nextEnt = nextArc.WithHeelExtension(extension);
					var intersections = currEntity.GetIntersectionPoints(nextEnt, .020).ToList();
					if (intersections.Count > 0) {
						corner.endPoint = intersections[0];
						corner.endPointHeelExtension = extension;
					} else {
						corner.endPointToeExtension = sep.nextSeamWidth;
						corner.endPoint = sep.currentSeamEntity.WithToeExtension(corner.endPointToeExtension).End;
					}
				} else {
					// Current entity is the arc. Its toe is extended, and the last crossing with
					// the heel-extended next entity becomes the end point. The first split piece's
					// length minus the original arc length gives the toe extension, which is
					// negative when the corner falls inside the arc.
					var currArc = sep.currentSeamEntity as ArcEntity;
					if (currArc != null) {
						var currentEntity = sep.nextSeamEntity.WithHeelExtension(sep.currentSeamWidth * 1.1);
						var extension = Math.Min(
							((Math.PI * 2.0) - Math.Abs(currArc.SweepAngle)) / 3 * currArc.Radius,
							sep.nextSeamWidth * 1.20);
						var prevEnt = currArc.WithToeExtension(extension);
						var intersections = prevEnt.GetIntersectionPoints(currentEntity, .020).ToList();
						if (intersections.Count > 0) {
							corner.endPoint = intersections[intersections.Count - 1];
							var splitEnts = prevEnt.SplitAtIntersections(currentEntity, .020).Result.ToList();
							if (splitEnts.Count > 0) {
								var newPrevArcLength = splitEnts[0].GetArcLength();
								var oldArcLength = currArc.GetArcLength();
								extension = newPrevArcLength - oldArcLength;
							}
							corner.endPointToeExtension = extension;
						} else {
							corner.endPointToeExtension = Math.Min(extension, sep.nextSeamWidth);
							corner.endPoint = currArc.WithToeExtension(corner.endPointToeExtension).End;
						}
					}
				}
			}
			return corner;
		}

		/// <summary>
		/// Meets two ArcEntity seams by intersecting their full circles (loose style, tolerance
		/// 0.020), so crossings beyond either arc are still found. The casts are unchecked and rely
		/// on CalculateExtendPoints having verified both types. Of two crossings, the one nearer
		/// the current seam start is kept; with none, intersectionPoint stays InvalidPoint.
		/// </summary>
		public static CornerPoints CalculateExtendPointsArcArc(SeamEndParams sep, bool isStart) {
			var corner = NewCornerPoints();
			var currArc = (ArcEntity) sep.currentSeamEntity;
			var currCircle = currArc.Geometry.ToCircle();
			if (isStart) {
				var prevArc = (ArcEntity) sep.previousSeamEntity;
				var prevCircle = prevArc.Geometry.ToCircle();
				var intersections = currCircle.GetIntersectionTvals(prevCircle, .020, IntersectionStyle.Loose);
				var intersectionPoint = Point2d.InvalidPoint;
				if (intersections.Count == 1) {
					intersectionPoint = currCircle.AtT(intersections[0]);
				} else if (intersections.Count > 1) {
					var int1 = currCircle.AtT(intersections[0]);
					var int2 = currCircle.AtT(intersections[1]);
					intersectionPoint = int1.DistanceTo(sep.currentSeamEntity.Start) <
					                    int2.DistanceTo(sep.currentSeamEntity.Start) ? int1 : int2;
				}
				// The crossing is used unless the turn exceeds π and the crossing lies farther
				// than the width sum from both arc ends; only that combination, or no crossing at
				// all, falls through to a connector. Example: widths 0.1 and 0.2, angle 4.0 and
				// crossing 0.5 from both ends gives a connector, while the same distances at angle
				// 2.0 use the crossing.
				if (intersections.Count != 0 && (!(sep.previousAngle > Math.PI) ||
				    !(currArc.Start.DistanceTo(
					      intersectionPoint) > sep.currentSeamWidth + sep.previousSeamWidth) ||
				    !(prevArc.End.DistanceTo(
					      intersectionPoint) > sep.currentSeamWidth + sep.previousSeamWidth))) {
					//If They meet use them
					corner.startPoint = intersectionPoint;
					// The heel extension is the arc length between the current start and the
					// crossing. It is negative when the crossing lies on the arc (within 0.001),
					// which trims the arc, and positive when the crossing lies beyond the start on
					// the same circle. A crossing within 0.011 of the start records no extension.
					if (intersectionPoint.DistanceTo(currArc.Start) > 0.011) {
						if (currArc.Geometry.PointIsOnArc(intersectionPoint, 0.001)) {
							var arc = new Arc2d(currArc.Start, currArc.Center, intersectionPoint,
								currArc.Direction == CircularDirection.Clockwise);
							corner.startPointHeelExtension = -arc.GetArcLength();
						} else {
							var arc = new Arc2d(intersectionPoint, currArc.Center, currArc.Start,
								currArc.Direction == CircularDirection.Clockwise);
							corner.startPointHeelExtension = arc.GetArcLength();
						}
					}
				} else {
					corner.useStartConnector = true;
					// Beyond 3π/2 both arcs are pushed out by their own widths before being
					// connected; otherwise the raw arc ends are joined.
					if (sep.previousAngle > 3.0 * Math.PI / 2.0) {
						corner.startConnectorStartPoint = prevArc.WithToeExtension(sep.previousSeamWidth).End;
						corner.startConnectorEndPoint = currArc.WithHeelExtension(sep.currentSeamWidth).Start;
					} else {
						corner.startConnectorStartPoint = prevArc.End;
						corner.startConnectorEndPoint = currArc.Start;
					}
					corner.startPoint = corner.startConnectorEndPoint;
					// A connector shorter than 0.02 is dropped and the crossing is used instead.
					// If there was no crossing, this leaves startPoint InvalidPoint and the start
					// is not moved.
					if (corner.startConnectorStartPoint.DistanceTo(corner.startConnectorEndPoint) < 0.02) {
						corner.useStartConnector = false;
						corner.startPoint = intersectionPoint;
					} else {
						corner.startPointHeelExtension = sep.currentSeamWidth;
					}
				}
			} else {
				// The end side mirrors the start: the crossing nearest the current arc end is used
				// unless the turn exceeds π and the crossing is farther than the width sum from
				// both ends. The on-arc test here uses a tolerance of 0.011.
				var nextArc = (ArcEntity) sep.nextSeamEntity;
				var nextCircle = nextArc.Geometry.ToCircle();
				var intersections = currCircle.GetIntersectionTvals(nextCircle, .020, IntersectionStyle.Loose);
				var intersectionPoint = Point2d.InvalidPoint;
				if (intersections.Count == 1) {
					intersectionPoint = currCircle.AtT(intersections[0]);
				} else if (intersections.Count > 1) {
					var int1 = currCircle.AtT(intersections[0]);
					var int2 = currCircle.AtT(intersections[1]);
					intersectionPoint = int1.DistanceTo(currArc.End) < int2.DistanceTo(currArc.End) ? int1 : int2;
				}
				if (intersections.Count == 0 || (sep.nextAngle > Math.PI &&
				    currArc.End.DistanceTo(
					      intersectionPoint) > sep.currentSeamWidth + sep.nextSeamWidth &&
				    nextArc.Start.DistanceTo(
					      intersectionPoint) > sep.currentSeamWidth + sep.nextSeamWidth)) {
					// The end-side fallback never produces a connector. Past 3π/2 the current arc
					// is pushed out by its width, or set to the crossing when the pushed ends land
					// within 0.02; otherwise it keeps its own end.
					if (sep.nextAngle > 3.0 * Math.PI / 2.0) {
						corner.endPoint = currArc.WithToeExtension(sep.currentSeamWidth).End;
						if (nextArc.WithHeelExtension(sep.nextSeamWidth).Start.DistanceTo(
								corner.endPoint) < 0.02) {
							corner.endPoint = intersectionPoint;
						} else {
							corner.endPointToeExtension = sep.currentSeamWidth;
						}
					} else {
						corner.endPoint = currArc.End;
					}
				} else {
					corner.endPoint = intersectionPoint;
					if (intersectionPoint.DistanceTo(currArc.End) > 0.011) {
						// The sign convention matches the start side: a negative toe extension
						// trims back to a crossing on the arc, and a positive one extends along
						// the circle to a crossing beyond the end.
						if (currArc.Geometry.PointIsOnArc(intersectionPoint, 0.011)) {
							var arc = new Arc2d(intersectionPoint, currArc.Center, currArc.End,
								currArc.Direction == CircularDirection.Clockwise);
							corner.endPointToeExtension = -arc.GetArcLength();
						} else {
							var arc = new Arc2d(currArc.End, currArc.Center, intersectionPoint,
								currArc.Direction == CircularDirection.Clockwise);
							corner.endPointToeExtension = arc.GetArcLength();
						}
					}
				}
			}
			return corner;
		}

		/// <summary>
		/// Corner between a non-curve first side and a CurveEntity second side. On the start side
		/// the previous seam entity is the line and the current one the curve; on the end side the
		/// current one is the line and the next the curve. Branches split on turn ≤ π, then on
		/// widths differing by at least 0.005, then on angle bands at π/2 and 3π/2.
		/// </summary>
		public static CornerPoints CalculateExtendPointsLineSpline(SeamEndParams sep, bool isStart) {
			var corner = NewCornerPoints();

			if (isStart) {
				if (sep.previousAngle <= Math.PI) {
					if (Math.Abs(sep.currentSeamWidth - sep.previousSeamWidth) >= 0.005) {
						// For a turn between π/2 and π with differing widths, the ends may be too
						// far apart to meet. That is when the tangents miss (code at or below OnA)
						// or the crossing is farther than the width sum from the current start.
						// Then both ends are pulled back by the other side's width and bridged by
						// a trimming connector; a previous entity no longer than the current width
						// is not pulled back.
						if (((sep.previousAngle > Math.PI / 2.0) &&
						     ((sep.currentToPreviousIntersectionCode <= IntersectionCode.OnA) ||
						      (sep.currentSeamEntity.Start.DistanceTo(sep.currentToPreviousIntersectionPoint) >
						       sep.previousSeamWidth + sep.currentSeamWidth)))) {
							corner.useStartConnector = true;
							corner.useStartConnectorToTrim = true;
							if (sep.previousSeamEntity.Start.DistanceTo(sep.previousSeamEntity.End) <=
							    sep.currentSeamWidth) {
								corner.startConnectorStartPoint = sep.previousSeamEntity.End;
							} else {
								corner.startConnectorStartPoint =
									sep.previousSeamEntity.WithToeExtension(-sep.currentSeamWidth).End;
							}
							corner.startConnectorEndPoint =
								sep.currentSeamEntity.WithHeelExtension(-sep.previousSeamWidth).Start;
						}
						else {
							// Otherwise the curve is lengthened before its start by 1.5 × its
							// distance to the tangent crossing. It is then trimmed greedily
							// against the previous entity lengthened by 1.5 × the gap. If the
							// trimmed start equals the extended start, no cut was found, and a
							// connector to the curve's closest point to the previous end is used
							// instead.
							corner.useStartConnectorToTrim = true;
							corner.startConnectorStartPoint = sep.previousEndTangent.A;
							var endMarker =
								sep.previousSeamEntity.WithToeExtension(
									1.5 * (sep.currentSeamEntity.Start.DistanceTo(
										       sep.previousSeamEntity.End)));
							corner.startPointHeelExtension =
								1.5 * sep.currentSeamEntity.Start.DistanceTo(sep.currentToPreviousIntersectionPoint);
							var newEnt = sep.currentSeamEntity.WithHeelExtension(
								corner.startPointHeelExtension);
							var trEnt = newEnt.GetTrimmedEntity(endMarker, JoinStyle.EndToStart, TrimStyle.Greedy, 0.005);
							corner.startConnectorEndPoint = trEnt.Start;
							if (newEnt.Start.Equals(trEnt.Start)) {
								corner.useStartConnector = true;
								corner.startConnectorStartPoint = sep.previousSeamEntity.End;
								corner.startConnectorEndPoint =
									sep.currentSeamEntity.ClosestCurvePoint(sep.previousSeamEntity.End);
							}
						}
					} else {
						// Equal widths: when either entity is shorter than the other side's width,
						// the tangent crossing is used directly. Otherwise the extended curve is
						// trimmed against the previous seam entity, and a trimming connector is
						// recorded from the previous source entity's end to the cut point.
						if ((sep.currentSeamEntity.Start.DistanceTo(sep.currentSeamEntity.End) <
						     sep.previousSeamWidth) ||
						    sep.previousSeamEntity.Start.DistanceTo(sep.previousSeamEntity.End) <=
						    sep.currentSeamWidth) {
							corner.startPoint = sep.currentToPreviousIntersectionPoint;
						} else {
							corner.useStartConnectorToTrim = true;
							corner.startPointHeelExtension =
								1.5 * sep.currentSeamEntity.Start.DistanceTo(sep.currentToPreviousIntersectionPoint);
							corner.startPoint =
								sep.currentSeamEntity.WithHeelExtension(
									corner.startPointHeelExtension).GetTrimmedEntity(
									sep.previousSeamEntity, JoinStyle.EndToStart, TrimStyle.Greedy, 0.005).Start;
							corner.startConnectorStartPoint = sep.previousEntity.End;
							corner.startConnectorEndPoint = corner.startPoint;
						}
					}
				} else {
					// Turn above π with differing widths: when the stored tangents miss, they are
					// recomputed from segments extended by the opposite widths, which gives a
					// second chance at a crossing.
					if (Math.Abs(sep.currentSeamWidth - sep.previousSeamWidth) > 0.005) {
						var code = sep.currentToPreviousIntersectionCode;
						var point = sep.currentToPreviousIntersectionPoint;
						if (code == IntersectionCode.NotOnAorB) {
							corner.startPointToeExtension = sep.currentSeamWidth;
							var prevSegment = sep.previousSeamEntity.WithToeExtension(corner.startPointToeExtension);
							corner.startPointHeelExtension = sep.previousSeamWidth;
							var curSegment = sep.currentSeamEntity.WithHeelExtension(
								corner.startPointHeelExtension);

							var prevLine = EntityEndTangent(prevSegment);
							var curLine = EntityStartTangent(curSegment);
							code = curLine.Intersection(prevLine, out point);
						}
						// Still no crossing. Below 3π/2 the raw ends are connected. Above it, the
						// point returned alongside the code is used if it lies within a width of
						// either end; otherwise the width-extended ends are connected.
						if (code == IntersectionCode.NotOnAorB) {
							//do something as lines are ll
							if (sep.previousAngle < 3.0 * Math.PI / 2.0) {
								corner.useStartConnector = true;
								corner.startConnectorStartPoint = sep.previousSeamEntity.End;
								corner.startConnectorEndPoint = sep.currentSeamEntity.Start;
								corner.startPoint = sep.currentSeamEntity.Start;
							} else {
								//do extension
								if ((point.DistanceTo(sep.currentSeamEntity.Start) <= sep.currentSeamWidth) ||
								    point.DistanceTo(sep.previousSeamEntity.End) <= sep.previousSeamWidth) {
									corner.startPoint = point;
								} else {
									corner.useStartConnector = true;
									corner.startPointHeelExtension = sep.previousSeamWidth;
									var newCurrent =
										sep.currentSeamEntity.WithHeelExtension(corner.startPointHeelExtension);
									corner.startPointToeExtension = sep.currentSeamWidth;
									var prevSegment =
										sep.previousSeamEntity.WithToeExtension(corner.startPointToeExtension);
									corner.startConnectorStartPoint = prevSegment.End;
									corner.startConnectorEndPoint = newCurrent.Start;
									corner.startPoint = newCurrent.Start;
								}
							}
						} else {
							//do something as point is found
							corner.useStartConnectorToTrim = true;
							// A crossing exists. The curve, lengthened before its start by the
							// previous width, is trimmed against the previous entity lengthened by
							// twice the current width. The cut start ends a trimming connector
							// drawn from the previous seam end.
							corner.startPointHeelExtension = sep.previousSeamWidth;

							var prevSegment =
								sep.previousSeamEntity.WithToeExtension(2.0 * sep.currentSeamWidth);
							var newCurrent = sep.currentSeamEntity.WithHeelExtension(
								corner.startPointHeelExtension);
							corner.startConnectorEndPoint =
								newCurrent.GetTrimmedEntity(prevSegment, JoinStyle.EndToStart, TrimStyle.Greedy, 0.005).Start;
							corner.startConnectorStartPoint = sep.previousSeamEntity.End;
						}
					} else {
						// Equal widths above π: up to 3π/2 the tangent crossing is the corner.
						// Beyond it both entities are pushed out by their widths and connected,
						// unless the pushed ends already lie within 0.020, in which case the
						// crossing is used.
						if (sep.previousAngle <= (3.0 * Math.PI / 2.0)) {
							corner.startPoint = sep.currentToPreviousIntersectionPoint;
						} else {
							corner.startPointHeelExtension = sep.previousSeamWidth;
							var currTmp = sep.currentSeamEntity.WithHeelExtension(corner.startPointHeelExtension);
							corner.startPointToeExtension = sep.currentSeamWidth;
							var prevTmp = sep.previousSeamEntity.WithToeExtension(
								corner.startPointToeExtension);
							if (currTmp.Start.DistanceTo(prevTmp.End) < .020) {
								corner.startPoint = sep.currentToPreviousIntersectionPoint;
							} else {
								corner.useStartConnector = true;
								corner.startPoint = currTmp.Start;
								corner.startConnectorStartPoint = prevTmp.End;
								corner.startConnectorEndPoint = currTmp.Start;
							}
						}
					}
				}
			} else {
				//End------------------------------------------------
				if (sep.nextAngle <= (Math.PI)) {
					// The end side (current line, next curve) follows the same bands but only sets
					// endPoint and extensions, never an end connector, so the line end is moved or
					// cut.
					if (Math.Abs(sep.currentSeamWidth - sep.nextSeamWidth) >= 0.005) {
						// The outer if has no braces: the first else belongs to the inner length
						// test and the second else to this condition. In the pulled-back case the
						// line end retreats by the next width, unless the line is no longer than
						// that width.
						if (((sep.nextAngle > Math.PI / 2.0) && ((sep.nextToCurrentIntersectionCode <= IntersectionCode.OnA) ||
						                                         (sep.nextSeamEntity.Start.DistanceTo(
							                                          sep.nextToCurrentIntersectionPoint) >
						                                          sep.currentSeamWidth + sep.nextSeamWidth))))
							if ((sep.currentSeamEntity.Start.DistanceTo(sep.currentSeamEntity.End) <=
							     sep.nextSeamWidth)) {
								corner.endPoint = sep.currentSeamEntity.End;
							} else {
								corner.endPoint =
									sep.currentSeamEntity.WithToeExtension(-sep.nextSeamWidth).End;
							}
						else {
							// Otherwise the next curve, lengthened by 1.5 × its distance to the
							// crossing, is trimmed against the line lengthened by 1.5 × the gap,
							// and the cut point becomes the line's end. With no cut, the line
							// keeps its end.
							var endMarker = sep.currentSeamEntity.WithToeExtension(
								1.5 * (sep.nextSeamEntity.Start.DistanceTo(
									sep.currentSeamEntity.End)));
							corner.endPointHeelExtension =
								1.5 * sep.nextSeamEntity.Start.DistanceTo(sep.nextToCurrentIntersectionPoint);
							var newEnt = sep.nextSeamEntity.WithHeelExtension(
								corner.endPointHeelExtension);
							var trEnt = newEnt.GetTrimmedEntity(endMarker, JoinStyle.EndToStart, TrimStyle.Greedy, 0.005);
							corner.endPoint = trEnt.Start;
							if (newEnt.Start.Equals(trEnt.Start)) {
								corner.endPoint = sep.currentSeamEntity.End;
							}
						}
					} else {
						if (((sep.nextSeamEntity.Start.DistanceTo(sep.nextSeamEntity.End) < sep.currentSeamWidth)) ||
						    sep.currentSeamEntity.Start.DistanceTo(sep.currentSeamEntity.End) <=
						    sep.nextSeamWidth) {
							corner.endPoint = sep.nextToCurrentIntersectionPoint;
						} else {
							var endMarker =
								sep.currentSeamEntity.WithToeExtension(
									1.5 * sep.currentSeamEntity.End.DistanceTo(
										sep.nextToCurrentIntersectionPoint));
							corner.endPointHeelExtension =
								1.5 * sep.nextSeamEntity.Start.DistanceTo(sep.nextToCurrentIntersectionPoint);
							corner.endPoint = sep.nextSeamEntity.WithHeelExtension(
								corner.endPointHeelExtension).GetTrimmedEntity(
								endMarker, JoinStyle.EndToStart, TrimStyle.Greedy, 0.005).Start;
						}
					}
				} else {
					// Above π with differing widths, the crossing is recomputed from
					// width-extended tangents if needed. The outcome is one of: keep the line end
					// (below 3π/2), use a nearby crossing, or push the line out by the next width.
					// When a crossing exists, the end goes to where the heel-extended next curve
					// is cut by the line extended by twice the next width.
					if (Math.Abs(sep.currentSeamWidth - sep.nextSeamWidth) >= 0.005) {
						var code = sep.nextToCurrentIntersectionCode;
						var point = sep.nextToCurrentIntersectionPoint;
						if (code == IntersectionCode.NotOnAorB) {
							corner.endPointToeExtension = sep.nextSeamWidth;
							var prevSegment = sep.currentSeamEntity.WithToeExtension(corner.endPointToeExtension);
							corner.endPointHeelExtension = sep.currentSeamWidth;
							var curSegment = sep.nextSeamEntity.WithHeelExtension(
								corner.endPointHeelExtension);

							var prevLine = EntityEndTangent(prevSegment);
							var curLine = EntityStartTangent(curSegment);
							code = curLine.Intersection(prevLine, out point);
						}
						if (code == IntersectionCode.NotOnAorB) {
							//do something as lines are ll
							if (sep.nextAngle < 3.0 * Math.PI / 2) {
								corner.endPoint = sep.currentSeamEntity.End;
							} else {
								//do extension
								if ((point.DistanceTo(sep.currentSeamEntity.End) <= sep.currentSeamWidth) ||
								    sep.nextToCurrentIntersectionPoint.DistanceTo(sep.nextSeamEntity.Start) <=
								    sep.nextSeamWidth) {
									corner.endPoint = point;
								} else {
									corner.endPointToeExtension = sep.nextSeamWidth;
									corner.endPoint =
										sep.currentSeamEntity.WithToeExtension(corner.endPointToeExtension).End;
								}
							}
						} else {
							//do something as point is found
							corner.endPointHeelExtension = sep.currentSeamWidth;

							var prevSegment =
								sep.currentSeamEntity.WithToeExtension(2.0 * sep.nextSeamWidth);
							var newCurrent = sep.nextSeamEntity.WithHeelExtension(corner.endPointHeelExtension);
							corner.endPoint = newCurrent.GetTrimmedEntity(prevSegment, JoinStyle.EndToStart, TrimStyle.Greedy, 0.005).Start;
						}
					} else {
						// Equal widths above π: the crossing up to 3π/2; beyond it, the line end
						// pushed out by the next width, unless that end and the pushed next start
						// already lie within 0.020.
						if (sep.nextAngle <= (3.0 * Math.PI / 2.0)) {
							corner.endPoint = sep.nextToCurrentIntersectionPoint;
						} else {
							corner.endPointToeExtension = sep.nextSeamWidth;
							var currTmp =
								sep.currentSeamEntity.WithToeExtension(corner.endPointToeExtension);
							corner.endPointHeelExtension = sep.currentSeamWidth;
							var nextTmp = sep.nextSeamEntity.WithHeelExtension(corner.endPointHeelExtension);
							if (currTmp.End.DistanceTo(nextTmp.Start) < 0.020) {
								corner.endPoint =
									sep.nextToCurrentIntersectionPoint;
							} else {
								corner.endPoint = currTmp.End;
							}
						}
					}
				}
			}

			return corner;
		}


		/// <summary>
		/// Counterpart of CalculateExtendPointsLineSpline for a curve followed by a non-curve. On
		/// the start side the previous seam entity is the curve and the current the line, so cuts
		/// are made on the curve's toe (JoinStyle.StartToEnd, keeping End) rather than on the
		/// line's heel.
		/// </summary>
		public static CornerPoints CalculateExtendPointsSplineLine(SeamEndParams sep, bool isStart) {
			var corner = NewCornerPoints();
			if (isStart) {
				if (sep.previousAngle <= Math.PI) {
					if (Math.Abs(sep.currentSeamWidth - sep.previousSeamWidth) >= .005) {
						// Pull-back case: both ends retreat by the other side's width into a
						// trimming connector, except that an entity shorter than that width keeps
						// its own end.
						if ((sep.previousAngle > Math.PI / 2.0) &&
						    ((sep.currentToPreviousIntersectionCode <= IntersectionCode.OnA) ||
						     sep.previousSeamEntity.End.DistanceTo(sep.currentToPreviousIntersectionPoint) >
						     sep.previousSeamWidth + sep.currentSeamWidth)) {
							corner.useStartConnector = true;
							corner.useStartConnectorToTrim = true;
							corner.startConnectorStartPoint =
								sep.previousSeamEntity.WithToeExtension(-sep.currentSeamWidth).End;
							corner.startConnectorEndPoint =
								sep.currentSeamEntity.WithHeelExtension(-sep.previousSeamWidth).Start;
							if (sep.previousSeamEntity.Start.DistanceTo(sep.previousSeamEntity.End) <=
							    sep.currentSeamWidth) {
								corner.startConnectorStartPoint = sep.previousSeamEntity.End;
							}
							if (sep.currentSeamEntity.Start.DistanceTo(sep.currentSeamEntity.End) <
							    sep.previousSeamWidth) {
								corner.startConnectorEndPoint = sep.currentSeamEntity.Start;
							}
						}
						else {
							// Trim case: the curve, lengthened past its end by 1.5 × its distance
							// to the crossing, is cut against the line extended before its start
							// by 1.5 × the gap. An unchanged end means no cut, so a connector from
							// the curve's closest point to the line start is used and the line
							// start is kept.
							var endMarker =
								sep.currentSeamEntity.WithHeelExtension(
									1.5 * (sep.currentSeamEntity.Start.DistanceTo(
										sep.previousSeamEntity.End)));
							corner.startPointToeExtension =
								1.5 * sep.previousSeamEntity.End.DistanceTo(sep.currentToPreviousIntersectionPoint);
							var prevEnt = sep.previousSeamEntity.WithToeExtension(corner.startPointToeExtension);
							var trEnt = prevEnt.GetTrimmedEntity(endMarker, JoinStyle.StartToEnd, TrimStyle.Greedy, 0.005);
							corner.startPoint = trEnt.End;
							if (prevEnt.End.Equals(trEnt.End)) {
								corner.useStartConnector = true;
								corner.startConnectorStartPoint = sep.previousSeamEntity.ClosestCurvePoint(sep.currentSeamEntity.Start);
								corner.startConnectorEndPoint = sep.currentSeamEntity.Start;
								corner.startPoint = sep.currentSeamEntity.Start;
							}
						}
					}
					else {
						if (sep.currentSeamEntity.Start.DistanceTo(sep.currentSeamEntity.End) <
						    sep.previousSeamWidth ||
						    sep.previousSeamEntity.Start.DistanceTo(sep.previousSeamEntity.End) <=
						    sep.currentSeamWidth) {
							corner.startPoint = sep.currentToPreviousIntersectionPoint;
						}
						else {
							var endMarker =
								sep.currentSeamEntity.WithHeelExtension(
									1.5 * sep.currentSeamEntity.Start.DistanceTo(
										sep.currentToPreviousIntersectionPoint));
							corner.startPointToeExtension =
								1.5 * sep.previousSeamEntity.End.DistanceTo(sep.currentToPreviousIntersectionPoint);
							corner.startPoint = sep.previousSeamEntity.WithToeExtension(
								corner.startPointToeExtension).GetTrimmedEntity(
								endMarker, JoinStyle.StartToEnd, TrimStyle.Greedy, 0.005).End;
						}
					}
				}
				else {
					// Above π with differing widths, the parallel-tangent handling matches the
					// line-to-curve case. When a crossing exists, the curve lengthened by the
					// current width is cut against the line lengthened back by twice the previous
					// width, and its cut end becomes the line's start point.
					if (Math.Abs(sep.currentSeamWidth - sep.previousSeamWidth) > 0.005) {
						var code = sep.currentToPreviousIntersectionCode;
						var point = sep.currentToPreviousIntersectionPoint;
						if (code == IntersectionCode.NotOnAorB) {
							corner.startPointToeExtension = sep.currentSeamWidth;
							var prevSegment = sep.previousSeamEntity.WithToeExtension(corner.startPointToeExtension);
							corner.startPointHeelExtension = sep.previousSeamWidth;
							var curSegment = sep.currentSeamEntity.WithHeelExtension(
								corner.startPointHeelExtension);

							var prevLine = EntityEndTangent(prevSegment);
							var curLine = EntityStartTangent(curSegment);
							code = curLine.Intersection(prevLine, out point);
						}
						if (code == IntersectionCode.NotOnAorB) {
							//do something as lines are ll
							if (sep.previousAngle < 3.0 * Math.PI / 2) {
								corner.useStartConnector = true;
								corner.startConnectorStartPoint = sep.previousSeamEntity.End;
								corner.startConnectorEndPoint = sep.currentSeamEntity.Start;
								corner.startPoint = sep.currentSeamEntity.Start;
							}
							else {
								//do extension
								if ((point.DistanceTo(sep.currentSeamEntity.Start) <= sep.currentSeamWidth) ||
								    (point.DistanceTo(sep.previousSeamEntity.End) <= sep.previousSeamWidth)) {
									corner.startPoint = point;
								}
								else {
									corner.useStartConnector = true;
									corner.startPointHeelExtension = sep.previousSeamWidth;
									var newCurrent =
										sep.currentSeamEntity.WithHeelExtension(corner.startPointHeelExtension);
									corner.startPointToeExtension = sep.currentSeamWidth;
									var prevSegment =
										sep.previousSeamEntity.WithToeExtension(corner.startPointToeExtension);
									corner.startConnectorStartPoint = prevSegment.End;
									corner.startConnectorEndPoint = newCurrent.Start;
									corner.startPoint = newCurrent.Start;
								}
							}
						}
						else {
							//do something as point is found
							corner.startPointToeExtension = sep.currentSeamWidth;
							var currSegment =
								sep.currentSeamEntity.WithHeelExtension(2.0 * sep.previousSeamWidth);
							var prevSegment = sep.previousSeamEntity.WithToeExtension(corner.startPointToeExtension);
							corner.startPoint = prevSegment.GetTrimmedEntity(currSegment, JoinStyle.StartToEnd, TrimStyle.Greedy, 0.005).End;
						}
					}
					else {
						if (sep.previousAngle <= (3.0 * Math.PI / 2.0)) {
							corner.startPoint = sep.currentToPreviousIntersectionPoint;
						}
						else {
							corner.startPointHeelExtension = sep.previousSeamWidth;
							var currTmp = sep.currentSeamEntity.WithHeelExtension(corner.startPointHeelExtension);
							corner.startPointToeExtension = sep.currentSeamWidth;
							var prevTmp = sep.previousSeamEntity.WithToeExtension(
								corner.startPointToeExtension);
							if (currTmp.Start.DistanceTo(prevTmp.End) < .020) {
								corner.startPoint = sep.currentToPreviousIntersectionPoint;
							}
							else {
								corner.useStartConnector = true;
								corner.startPoint = currTmp.Start;
								corner.startConnectorStartPoint = prevTmp.End;
								corner.startConnectorEndPoint = currTmp.Start;
							}
						}
					}
				}
			}
			else {
				// End side: the current seam entity is the curve and the next the line. Unlike the
				// line-to-curve end side, this one records end trimming connectors whose start is
				// where the curve is cut.
				if (sep.nextAngle <= (Math.PI)) {
					if (Math.Abs(sep.currentSeamWidth - sep.nextSeamWidth) >= 0.005) {
						if ((sep.nextAngle > Math.PI / 2.0) &&
						    ((sep.nextToCurrentIntersectionCode <= IntersectionCode.OnA) ||
						     (sep.currentSeamEntity.End.DistanceTo(sep.nextToCurrentIntersectionPoint) >
						      sep.currentSeamWidth + sep.nextSeamWidth))) {
							if (sep.currentSeamEntity.Start.DistanceTo(sep.currentSeamEntity.End) <=
							    sep.nextSeamWidth) {
								corner.endPoint = sep.currentSeamEntity.End;
							} else {
								corner.useEndConnectorToTrim = true;
								corner.endConnectorStartPoint =
									sep.currentSeamEntity.WithToeExtension(-sep.nextSeamWidth).End;
								corner.endConnectorEndPoint = sep.nextSeamEntity.Start;
							}
						} else {
							// The curve is lengthened by 1.5 × its distance to the crossing and
							// cut against the line extended back by 1.5 × the gap. An unchanged
							// end falls back to the curve's closest point to the line start, with
							// no toe extension.
							corner.useEndConnectorToTrim = true;
							var endMarker = sep.nextSeamEntity.WithHeelExtension(
								1.5 * sep.nextSeamEntity.Start.DistanceTo(sep.currentSeamEntity.End));
							corner.endPointToeExtension =
								1.5 * sep.currentSeamEntity.End.DistanceTo(sep.nextToCurrentIntersectionPoint);
							var currEnt = sep.currentSeamEntity.WithToeExtension(corner.endPointToeExtension);
							var trEnt = currEnt.GetTrimmedEntity(endMarker, JoinStyle.StartToEnd, TrimStyle.Greedy, 0.005);
							corner.endConnectorStartPoint = trEnt.End;
							corner.endConnectorEndPoint = sep.nextSeamEntity.End;
							if (currEnt.End.Equals(trEnt.End)) {
								corner.endPointToeExtension = 0;
								corner.endConnectorStartPoint = sep.currentSeamEntity.ClosestCurvePoint(sep.nextSeamEntity.Start);
							}
						}
					} else {
						if ((sep.currentSeamEntity.Start.DistanceTo(sep.currentSeamEntity.End) <=
						     sep.nextSeamWidth) ||
						    sep.nextSeamEntity.Start.DistanceTo(sep.nextSeamEntity.End) <=
						    sep.currentSeamWidth) {
							corner.endPoint = sep.nextToCurrentIntersectionPoint;
						} else {
							// Equal widths: the curve, extended past the crossing, is cut by the
							// next seam entity itself, and a trimming connector runs from the cut
							// point to the next start.
							corner.useEndConnectorToTrim = true;
							corner.endPointToeExtension =
								1.5 * sep.currentSeamEntity.End.DistanceTo(sep.nextToCurrentIntersectionPoint);
							corner.endPoint = sep.currentSeamEntity.WithToeExtension(
								corner.endPointToeExtension).GetTrimmedEntity(
								sep.nextSeamEntity, JoinStyle.StartToEnd, TrimStyle.Greedy, 0.005).End;
							corner.endConnectorStartPoint = corner.endPoint;
							corner.endConnectorEndPoint = sep.nextSeamEntity.Start;
						}
					}
				} else {
					if (Math.Abs(sep.currentSeamWidth - sep.nextSeamWidth) >= 0.005) {
						var code = sep.nextToCurrentIntersectionCode;
						var point = sep.nextToCurrentIntersectionPoint;
						if (code == IntersectionCode.NotOnAorB) {
							corner.endPointToeExtension = sep.nextSeamWidth;
							var prevSegment = sep.currentSeamEntity.WithToeExtension(corner.endPointToeExtension);
							corner.endPointHeelExtension = sep.currentSeamWidth;
							var curSegment = sep.nextSeamEntity.WithHeelExtension(
								corner.endPointHeelExtension);

							var prevLine = EntityEndTangent(prevSegment);
							var curLine = EntityStartTangent(curSegment);
							code = curLine.Intersection(prevLine, out point);
						}
						if (code == IntersectionCode.NotOnAorB) {
							//do something as lines are ll
							if (sep.nextAngle < 3.0 * Math.PI / 2.0) {
								corner.endPoint = sep.currentSeamEntity.End;
							} else {
								//do extension
								if ((point.DistanceTo(sep.currentSeamEntity.End) <=
								    sep.currentSeamWidth) || (sep.nextToCurrentIntersectionPoint.DistanceTo(
									                              sep.nextSeamEntity.Start) <=
								                              sep.nextSeamWidth)) {
									corner.endPoint = point;
								} else {
									corner.endPointToeExtension = sep.nextSeamWidth;
									corner.endPoint =
										sep.currentSeamEntity.WithToeExtension(corner.endPointToeExtension).End;
								}
							}
						} else {
							// Crossing found: the curve, lengthened by the next width, is cut
							// against the line extended back by twice the current width, and the
							// cut end starts a trimming connector to the next seam start.
							corner.useEndConnectorToTrim = true;
							corner.endPointToeExtension = sep.nextSeamWidth;
							var prevSegment =
								sep.nextSeamEntity.WithHeelExtension(2.0 * sep.currentSeamWidth);
							var newCurrent = sep.currentSeamEntity.WithToeExtension(corner.endPointToeExtension);
							corner.endConnectorStartPoint = newCurrent.GetTrimmedEntity(prevSegment, JoinStyle.StartToEnd, TrimStyle.Greedy, 0.005).End;
							corner.endConnectorEndPoint = sep.nextSeamEntity.Start;
						}
					}
					else {
						// Unbraced if/else. Up to 3π/2 the crossing is the end; beyond it the
						// curve is pushed out by the next width, unless the pushed ends already
						// lie within 0.020.
						if (sep.nextAngle <= (3.0 * Math.PI / 2.0))
							corner.endPoint = sep.nextToCurrentIntersectionPoint;
						else {
							corner.endPointToeExtension = sep.nextSeamWidth;
							var currTmp = sep.currentSeamEntity.WithToeExtension(corner.endPointToeExtension);
							corner.endPointHeelExtension = sep.currentSeamWidth;
							var nextTmp = sep.nextSeamEntity.WithHeelExtension(corner.endPointHeelExtension);
							if (currTmp.End.DistanceTo(nextTmp.Start) < .020)
								corner.endPoint = sep.nextToCurrentIntersectionPoint;
							else {
								corner.endPoint = currTmp.End;
							}
						}
					}
				}
			}
			return corner;
		}

		/// <summary>
		/// Used when a curve's neighbour on this side is the same source entity, as happens when a
		/// lone closed curve is its own previous and next in GetPathEntities. The turn between its
		/// own end and start picks one of three cases. The result always requests trimming, and the
		/// end-side call also fills startPoint, which MakeEndsMeet discards.
		/// </summary>
		public static CornerPoints CalculateExtendPointsClosedCurve(SeamEndParams sep, bool isStart) {
			var angle = isStart ? sep.previousAngle : sep.nextAngle;
			var intersect = isStart ? sep.currentToPreviousIntersectionPoint : sep.nextToCurrentIntersectionPoint;

			var doConnect = false;
			var start = Point2d.Zero;
			var end = Point2d.Zero;
			var heelExtension = 0.0;
			var toeExtension = 0.0;
			var connectStart = Point2d.InvalidPoint;

			// Below π no extensions are set and the connector points stay Point2d.Zero, which
			// GetSeamEntities treats as nothing to trim. From π to 3π/2 the seam is lengthened by
			// twice the width and trimmed against a zero-length marker placed at the tangent
			// crossing.
			if (angle < Math.PI) {
				connectStart = sep.currentSeamEntity.Start;
			} else if (angle <= 3 * Math.PI / 2) {
				toeExtension = 2 * sep.currentSeamWidth;
				heelExtension = 2 * sep.currentSeamWidth;
				start = intersect;
				end = intersect;
			} else {
				// Beyond 3π/2 a connector is tried, from the seam end pushed out by one width to
				// the seam start pulled out backwards by one width.
				doConnect = true;
				toeExtension = sep.currentSeamWidth;
				heelExtension = sep.currentSeamWidth;
			}

			if (doConnect) {
				start = sep.currentSeamEntity.WithToeExtension(toeExtension).End;
				end = sep.currentSeamEntity.WithHeelExtension(heelExtension).Start;
				// A connector shorter than the larger of 0.020 and a quarter of the width is
				// abandoned in favour of doubled extensions. For example, width 0.1 gives
				// max(0.020, 0.025) = 0.025.
				if (start.DistanceTo(end) < Math.Max(0.020, sep.currentSeamWidth / 4d)) {
					doConnect = false;
					toeExtension = 2 * sep.currentSeamWidth;
					heelExtension = 2 * sep.currentSeamWidth;
				}
			}

			var corner = NewCornerPoints();
			if (isStart) {
				corner.useStartConnector = doConnect;
				corner.useStartConnectorToTrim = true;
				corner.startConnectorStartPoint = start;
				corner.startConnectorEndPoint = end;
				corner.startPointHeelExtension = heelExtension;
				corner.startPointToeExtension = toeExtension;
				corner.startPoint = connectStart;
				corner.endPoint = connectStart;
			} else {
				corner.useEndConnectorToTrim = true;
				corner.endConnectorStartPoint = start;
				corner.endConnectorEndPoint = end;
				corner.endPointHeelExtension = heelExtension;
				corner.endPointToeExtension = toeExtension;
				corner.startPoint = connectStart;
				corner.endPoint = connectStart;
			}

			return corner;

		}
		
		/// <summary>
		/// Joins two distinct CurveEntity seams. For the start side prv is the previous seam entity
		/// and curr the current one; for the end side they are the current and next, so one body
		/// serves both ends.
		/// </summary>
		public static CornerPoints CalculateExtendPointsCurveCurve(SeamEndParams sep, bool isStart) {
			var angle = isStart ? sep.previousAngle : sep.nextAngle;
			var prvEntity = isStart ? sep.previousSeamEntity : sep.currentSeamEntity;
			var prvWidth = isStart ? sep.previousSeamWidth : sep.currentSeamWidth;
			var currEntity = isStart ? sep.currentSeamEntity : sep.nextSeamEntity;
			var currWidth = isStart ? sep.currentSeamWidth : sep.nextSeamWidth;
			var intersect = isStart ? sep.currentToPreviousIntersectionPoint : sep.nextToCurrentIntersectionPoint;
			var code = isStart ? sep.currentToPreviousIntersectionCode : sep.nextToCurrentIntersectionCode;

			var doConnect = false;
			var heelExtension = 0.0;
			var toeExtension = 0.0;

			// Ends already within 0.011 need nothing: every branch below is skipped, and the
			// result carries no trim, no connector and zero extensions.
			var connected = prvEntity.End.IsWithinCircle(currEntity.Start, 0.011);

			if (!connected) {
				// Turn up to π with differing widths: from π/2 up, a crossing farther than the
				// width sum from either end requests a connector. Each entity is then pulled back
				// by the other's width, the heel only on the start side and only for entities
				// longer than that width. Otherwise both get the width sum as extension.
				if (angle <= Math.PI) {
					if (Math.Abs(prvWidth - currWidth) > 0.005) {
						if (angle > Math.PI / 2
						    && (prvEntity.End.DistanceTo(intersect) > prvWidth + currWidth
						        || currEntity.Start.DistanceTo(intersect) > prvWidth + currWidth)) {
							doConnect = true;
							if (prvEntity.Start.DistanceTo(prvEntity.End) > currWidth) {

								toeExtension = -currWidth;
							}

							if (isStart && currEntity.Start.DistanceTo(currEntity.End) > prvWidth) {
								heelExtension = -prvWidth;
							}
						} else {
							heelExtension = prvWidth + currWidth;
							toeExtension = prvWidth + currWidth;
						}
					} else {
						// Equal widths up to π: at most π/2 there is no extension; above it, each
						// entity is extended by exactly its own distance to the tangent crossing.
						if (angle <= Math.PI / 2) {
							toeExtension = 0;
							heelExtension = 0;
						} else {
							toeExtension = 1 * prvEntity.End.DistanceTo(intersect);
							heelExtension = 1 * currEntity.Start.DistanceTo(intersect);
						}
					}
				} else {
					// Above π with differing widths and no tangent crossing: up to 3π/2 a close
					// crossing gives 1.25× width extensions and a far one a connector. Past 3π/2 a
					// far crossing gives a connector with extensions capped at the widths.
					if (Math.Abs(prvWidth - currWidth) > 0.005) {
						if (code == IntersectionCode.NotOnAorB) {
							if (angle <= 3 * Math.PI / 2) {
								if (prvEntity.End.DistanceTo(intersect) <= currWidth * 1.25
								    && currEntity.Start.DistanceTo(intersect) <= prvWidth * 1.25) {
									toeExtension = currWidth * 1.25;
									heelExtension = prvWidth * 1.25;
								} else {
									doConnect = true;
								}
							} else {
								if ((prvEntity.End.DistanceTo(intersect) <= prvWidth + currWidth
								     || currEntity.Start.DistanceTo(intersect) <=
								     prvWidth + currWidth)) {
									toeExtension = prvWidth + currWidth;
									heelExtension = prvWidth + currWidth;
								} else {
									doConnect = true;
									toeExtension = Math.Min(prvWidth, prvEntity.End.DistanceTo(intersect));
									heelExtension = Math.Min(currWidth, currEntity.Start.DistanceTo(intersect));
								}
							}
						} else {
							toeExtension = prvWidth + currWidth;
							heelExtension = prvWidth + currWidth;
						}
					} else {
						if (angle <= 3 * Math.PI / 2) {
							toeExtension = 2 * currWidth;
							heelExtension = 2 * prvWidth;
						} else {
							doConnect = true;
							toeExtension = currWidth;
							heelExtension = prvWidth;
						}
					}
				}
			}


			var start = Point2d.Zero;
			var end = Point2d.Zero;
			if (doConnect) {
				start = prvEntity.WithToeExtension(toeExtension).End;
				end = currEntity.WithHeelExtension(heelExtension).Start;
				// A connector shorter than max(0.020, a quarter of the larger width) is abandoned
				// in favour of a trim with twice-width extensions.
				if (start.DistanceTo(end) < Math.Max(0.020, Math.Max(prvWidth, currWidth) / 4d)) {
					doConnect = false;
					toeExtension = 2 * currWidth;
					heelExtension = 2 * prvWidth;
				}
			}

			// Without a connector, the extended previous side is cut greedily against the extended
			// current side. If its end did not move, no cut exists, and the code falls back to a
			// connector from the previous end to the nearest point on the current curve. Otherwise
			// the cut point is the marker's end on the start side and its start on the end side.
			if (!connected && !doConnect) {
				var toePrv = prvEntity.WithToeExtension(toeExtension);
				var tmpCurrent = currEntity.WithHeelExtension(heelExtension);
				var newStart = toePrv.GetTrimmedEntity(tmpCurrent, JoinStyle.StartToEnd, TrimStyle.Greedy, 0.005).End;
				if (toePrv.End.Equals(newStart)) {
					doConnect = true;
					heelExtension = toeExtension = 0.0;
					start = prvEntity.End;
					end = currEntity.ClosestCurvePoint(start);
				} else {
					if (isStart) {
						start = prvEntity.End;
						end = newStart;
					} else {
						start = newStart;
						end = currEntity.Start;
					}
				}
			}

			var corner = NewCornerPoints();
			if (isStart) {
				corner.useStartConnector = doConnect;
				// Trimming is requested only when the ends were apart; startPoint and endPoint
				// stay InvalidPoint either way.
				corner.useStartConnectorToTrim = !connected;
				corner.startPointHeelExtension = heelExtension;
				corner.startPointToeExtension = toeExtension;
				corner.startConnectorStartPoint = start;
				corner.startConnectorEndPoint = end;
			} else {
				corner.useEndConnectorToTrim = !connected;
				corner.endPointHeelExtension = heelExtension;
				corner.endPointToeExtension = toeExtension;
				corner.endConnectorStartPoint = start;
				corner.endConnectorEndPoint = end;
			}

			return corner;
		}


		/// <summary>
		/// Main calculator for the Extend style, and also for Mirror, Square and the Slant
		/// fallback. Checks run in this order: missing or unseamed neighbour, exact ArcEntity
		/// pairs, curve pairs, near-touching ends, mixed pairs, and finally plain line pairs
		/// inline. Type checks use GetType(), so subclasses of ArcEntity do not count as arcs here.
		/// </summary>
		public static CornerPoints CalculateExtendPoints(SeamEndParams sep, bool isStart) {
			var returnPoints = NewCornerPoints();

			if (isStart) {//Start---------------------------
				// With no seamed previous neighbour there is nothing to meet, so
				// CalculateReturnPoints joins the seam start back to the source entity's start.
				if ((sep.previousEntityIsNull) || (!sep.previousEntity.HasSeam)) {
					return CalculateReturnPoints(sep, true);
				}
				if ((sep.previousSeamEntity.GetType() == typeof(ArcEntity))
				    && (sep.currentSeamEntity.GetType() == typeof(ArcEntity))) {
					return CalculateExtendPointsArcArc(sep, true);
				}

				// Two curves belonging to the same source entity come from a closed curve that is
				// its own neighbour, and they get the closed-curve treatment.
				if (sep.previousSeamEntityIsCurve && sep.currentSeamEntityIsCurve) {
					if (sep.previousEntity != sep.currentEntity) {
						return CalculateExtendPointsCurveCurve( sep, true);
					}
					return CalculateExtendPointsClosedCurve( sep, true);
				}

				// Ends within 0.02 already meet. A non-curve current entity snaps its start to the
				// previous seam end, and a curve is left as is.
				if (sep.distToPrevious <= 0.02) {
					if (!sep.currentSeamEntityIsCurve)
						returnPoints.startPoint = sep.previousSeamEntity.End;
					return returnPoints;
				}

				if ((!sep.previousSeamEntityIsCurve && sep.currentSeamEntity.GetType() == typeof(ArcEntity))
				    || ((sep.previousSeamEntity.GetType() == typeof(ArcEntity)) && !sep.currentSeamEntityIsCurve))
					return CalculateExtendPointsArcLine(sep, true);

				if (!sep.previousSeamEntityIsCurve && sep.currentSeamEntityIsCurve)
					return CalculateExtendPointsLineSpline(sep, true);

				if (sep.previousSeamEntityIsCurve && !sep.currentSeamEntityIsCurve)
					return CalculateExtendPointsSplineLine(sep, true);

				// Last to show 2 lines connection

				// lines
				if (sep.currentToPreviousIntersectionCode <= 0) {
					// Line pair whose tangents give no usable crossing (code at or below zero):
					// the seam ends are connected when more than 0.020 apart; otherwise the start
					// is left alone.
					if (sep.currentSeamEntity.Start.DistanceTo(sep.previousSeamEntity.End) > 0.020) {
						returnPoints.useStartConnector = true;
						returnPoints.startConnectorStartPoint = sep.previousSeamEntity.End;
						returnPoints.startConnectorEndPoint = sep.currentSeamEntity.Start;
					}
					return returnPoints;
				} else if (sep.previousAngle <= Math.PI) {
					// Turn at most π with differing widths: if the crossing is off the lines or
					// too far from either end, both ends are pulled back and joined by a trimming
					// connector. Each pull-back is the smaller of half the entity's own length and
					// the other width. For example, previous length 0.3 and current width 0.2 pull
					// the previous end back by min(0.15, 0.2) = 0.15.
					if (Math.Abs(sep.currentSeamWidth - sep.previousSeamWidth) >= 0.005) {
						if ((sep.currentToPreviousIntersectionCode <= IntersectionCode.OnA) ||
						    ((sep.previousAngle > Math.PI / 2.0) &&
						     (sep.previousSeamEntity.End.DistanceTo(sep.currentToPreviousIntersectionPoint) >
						      sep.currentSeamWidth ||
						      sep.currentSeamEntity.Start.DistanceTo(sep.currentToPreviousIntersectionPoint) >
						      sep.previousSeamWidth))) {
							returnPoints.useStartConnector = true;
							returnPoints.useStartConnectorToTrim = true;
							returnPoints.startConnectorStartPoint =
								sep.previousSeamEntity.WithToeExtension(-Math.Min(
									sep.previousSeamEntity.Start.DistanceTo(sep.previousSeamEntity.End) / 2.0,
									sep.currentSeamWidth)).End;
							returnPoints.startConnectorEndPoint =
								sep.currentSeamEntity.WithHeelExtension(-Math.Min(
									sep.currentSeamEntity.Start.DistanceTo(sep.currentSeamEntity.End) / 2.0,
									sep.previousSeamWidth)).Start;
						} else {
							returnPoints.startPoint = sep.currentToPreviousIntersectionPoint;
						}
					} else {
						returnPoints.startPoint = sep.currentToPreviousIntersectionPoint;
					}
				} else {
					// Above π with differing widths, a missing crossing is retried on
					// width-extended tangents. If there is still none, the raw ends are connected
					// below 3π/2. Above it the crossing is used when it lies within a width of
					// either end; otherwise ends extended by up to a width, capped at their
					// distance to the crossing, are connected.
					if (Math.Abs(sep.currentSeamWidth - sep.previousSeamWidth) > 0.005) {
						var code = sep.currentToPreviousIntersectionCode;
						var point = sep.currentToPreviousIntersectionPoint;
						if (code == IntersectionCode.NotOnAorB) {
							returnPoints.startPointToeExtension = sep.currentSeamWidth;
							returnPoints.startPointHeelExtension = sep.previousSeamWidth;
							var prevSegment =
								sep.previousSeamEntity.WithToeExtension(returnPoints.startPointToeExtension);
							var curSegment = sep.currentSeamEntity.WithHeelExtension(
								returnPoints.startPointHeelExtension);

							var prevLine = EntityEndTangent(prevSegment);
							var curLine = EntityStartTangent(curSegment);
							code = curLine.Intersection(prevLine, out point);
						}
						if (code == IntersectionCode.NotOnAorB) {
							//do something as lines are ll
							if (sep.previousAngle < 3.0 * Math.PI / 2) {
								returnPoints.useStartConnector = true;
								returnPoints.startConnectorStartPoint = sep.previousSeamEntity.End;
								returnPoints.startConnectorEndPoint = sep.currentSeamEntity.Start;
								returnPoints.startPoint = sep.currentSeamEntity.Start;
							} else {
								//do extension
								if ((point.DistanceTo(sep.currentSeamEntity.Start) <= sep.currentSeamWidth) ||
								    point.DistanceTo(sep.previousSeamEntity.End) <= sep.previousSeamWidth) {
									returnPoints.startPoint = point;
								} else {
									returnPoints.useStartConnector = true;
									var newCurrent = sep.currentSeamEntity.WithHeelExtension(Math.Min(
										sep.currentSeamWidth,
										sep.currentSeamEntity.Start.DistanceTo(point)));
									var prevSegment = sep.previousSeamEntity.WithToeExtension(Math.Min(
										sep.previousSeamWidth,
										point.DistanceTo(sep.previousSeamEntity.End)));
									returnPoints.startConnectorStartPoint = prevSegment.End;
									returnPoints.startConnectorEndPoint = newCurrent.Start;
									returnPoints.startPoint = newCurrent.Start;
								}
							}
						} else {
							//do something as point is found
							returnPoints.startPoint = point;
						}
					} else {
						// Equal widths above π: the crossing is the corner up to 3π/2. Beyond that
						// the width-extended ends are connected, unless they already lie within
						// 0.020.
						if (sep.previousAngle <= (3.0 * Math.PI / 2.0)) {
							returnPoints.startPoint = sep.currentToPreviousIntersectionPoint;
						} else {
							var currTmp = sep.currentSeamEntity.WithHeelExtension(sep.currentSeamWidth);
							var prevTmp = sep.previousSeamEntity.WithToeExtension(
								sep.previousSeamWidth);
							if (currTmp.Start.DistanceTo(prevTmp.End) < .020) {
								returnPoints.startPoint = sep.currentToPreviousIntersectionPoint;
							} else {
								returnPoints.useStartConnector = true;
								returnPoints.startPoint = currTmp.Start;
								returnPoints.startConnectorStartPoint = prevTmp.End;
								returnPoints.startConnectorEndPoint = currTmp.Start;
							}
						}
					}
				}
			} else { //End--------------------------------------------
				// With no seamed next neighbour, the end is closed back to the source entity's end
				// by CalculateReturnPoints.
				if (sep.nextEntityIsNull || !sep.nextEntity.HasSeam) {
					return CalculateReturnPoints(sep, false);
				}
				// On the end side the exit for an unusable tangent crossing comes before type
				// dispatch, so for every type pair a code at or below zero leaves the end
				// untouched.
				if (sep.nextToCurrentIntersectionCode <= 0) {
					return returnPoints;
				}
				if ((sep.nextSeamEntity.GetType() == typeof(ArcEntity))
				    && (sep.currentSeamEntity.GetType() == typeof(ArcEntity))) {
					return CalculateExtendPointsArcArc( sep, false);
				}

				if (sep.nextSeamEntityIsCurve && sep.currentSeamEntityIsCurve) {
					if (sep.nextEntity != sep.currentEntity) {
						return CalculateExtendPointsCurveCurve( sep, false);
					}
					return CalculateExtendPointsClosedCurve( sep, false);
				}

				// Near-touching ends: only a curve next entity snaps the current end to the next
				// seam start; otherwise the end is left as is.
				if (sep.distToNext <= 0.02) {
					if (sep.nextSeamEntityIsCurve)
						returnPoints.endPoint = sep.nextSeamEntity.Start;
					return returnPoints;
				}

				if ((!sep.currentSeamEntityIsCurve && sep.nextSeamEntity.GetType() == typeof(ArcEntity))
				    || ((sep.currentSeamEntity.GetType() == typeof(ArcEntity)) && !sep.nextSeamEntityIsCurve))
					return CalculateExtendPointsArcLine( sep, false);

				if (!sep.currentSeamEntityIsCurve && sep.nextSeamEntityIsCurve)
					return CalculateExtendPointsLineSpline( sep, false);

				if (sep.currentSeamEntityIsCurve && !sep.nextSeamEntityIsCurve)
					return CalculateExtendPointsSplineLine( sep, false);

				// Last to show 2 lines connection
				if (sep.nextAngle <= (Math.PI)) {
					// Line pair, end side: only the current line's end is moved or cut. A
					// pulled-back end retreats by min(half the line's length, next width), without
					// a connector.
					if (Math.Abs(sep.currentSeamWidth - sep.nextSeamWidth) >= 0.005) {
						if ((sep.nextToCurrentIntersectionCode <= IntersectionCode.OnA) ||
						    ((sep.nextAngle > Math.PI / 2.0) &&
						     (sep.currentSeamEntity.End.DistanceTo(sep.nextToCurrentIntersectionPoint) >
						      sep.nextSeamWidth ||
						      sep.nextSeamEntity.Start.DistanceTo(sep.nextToCurrentIntersectionPoint) >
						      sep.currentSeamWidth))) {
							returnPoints.endPoint =
								sep.currentSeamEntity.WithToeExtension(-Math.Min(
									sep.currentSeamEntity.Start.DistanceTo(sep.currentSeamEntity.End) / 2.0,
									sep.nextSeamWidth)).End;
						} else {
							returnPoints.endPoint = sep.nextToCurrentIntersectionPoint;
						}
					} else {
						returnPoints.endPoint = sep.nextToCurrentIntersectionPoint;
					}
				} else {
					// Above π with differing widths, the end goes to the crossing when one is
					// found or near. Otherwise the line is pushed out by min(its width, its
					// distance to the crossing), or kept below 3π/2 when no crossing exists.
					if (Math.Abs(sep.currentSeamWidth - sep.nextSeamWidth) >= 0.005) {
						var code = sep.nextToCurrentIntersectionCode;
						var point = sep.nextToCurrentIntersectionPoint;
						if (code == IntersectionCode.NotOnAorB) {
							returnPoints.endPointToeExtension = sep.nextSeamWidth;
							returnPoints.endPointHeelExtension = sep.currentSeamWidth;
							var prevSegment = sep.currentSeamEntity.WithToeExtension(
								returnPoints.endPointToeExtension);
							var curSegment = sep.nextSeamEntity.WithHeelExtension(
								returnPoints.endPointHeelExtension);

							var prevLine = EntityEndTangent(prevSegment);
							var curLine = EntityStartTangent(curSegment);
							code = curLine.Intersection(prevLine, out point);
						}
						if (code == IntersectionCode.NotOnAorB) {
							//do something as lines are ll
							if (sep.nextAngle < 3.0 * Math.PI / 2) {
								returnPoints.endPoint = sep.currentSeamEntity.End;
							} else {
								//do extension
								if ((point.DistanceTo(sep.currentSeamEntity.End) <= sep.currentSeamWidth) ||
								    sep.nextToCurrentIntersectionPoint.DistanceTo(sep.nextSeamEntity.Start) <=
								    sep.nextSeamWidth) {
									returnPoints.endPoint = point;
								} else {
									returnPoints.endPoint = sep.currentSeamEntity.WithToeExtension(Math.Min(
										sep.currentSeamWidth, point.DistanceTo(sep.currentSeamEntity.End))).End;
								}
							}
						} else {
							//do something as point is found
							returnPoints.endPoint = point;
						}
					} else {
						if (sep.nextAngle <= (3.0 * Math.PI / 2.0))
							returnPoints.endPoint = sep.nextToCurrentIntersectionPoint;
						else {
							var currTmp = sep.currentSeamEntity.WithToeExtension(sep.currentSeamWidth);
							var nextTmp = sep.nextSeamEntity.WithHeelExtension(sep.nextSeamWidth);
							if (currTmp.End.DistanceTo(nextTmp.Start) < .020)
								returnPoints.endPoint = sep.nextToCurrentIntersectionPoint;
							else {
								returnPoints.endPoint = currTmp.End;
							}
						}
					}
				}
			}

			return returnPoints;
		}

        #endregion CalculateExtend

        #region DeltaSeamStyles
		public static CornerPoints CalculateMirrorPoints(SeamEndParams sep, bool isStart) {
			return CalculateExtendPoints(sep, isStart);
		}

		public static CornerPoints CalculateSquarePoints(SeamEndParams sep, bool isStart) {
			return CalculateExtendPoints(sep, isStart);
		}

		/// <summary>
		/// Cuts a corner on a slant when the turn lies between 20π/24 (150°) and 2π; smaller turns
		/// fall back to CalculateExtendPoints, and missing or unseamed start neighbours fall back
		/// to CalculateReturnPoints. On the end side the current entity plays the previous role and
		/// the next entity the current role, so the geometry below serves both ends.
		/// </summary>
		public static CornerPoints CalculateSlantPoints(SeamEndParams sep, bool isStart) {
            var ccEP = NewCornerPoints();
            ContinuousEntity previousEntity;
            ContinuousEntity previousSeamEntity;
            double previousSeamWidth;
            Line2d prevTangent;
            bool prevIsCurve;
            ContinuousEntity currentEntity;
            ContinuousEntity currentSeamEntity;
            double currentSeamWidth;
            Line2d currTangent;
            bool currIsCurve;
            if (isStart) {
				if ((sep.previousEntityIsNull) || (!sep.previousEntity.HasSeam)) {
					return CalculateReturnPoints( sep, true);
				}
				if (sep.previousAngle >= 20 * Math.PI / 24.0 && sep.previousAngle <= (Math.PI * 2.0)) {
                    previousEntity = sep.previousEntity;
                    previousSeamEntity = sep.previousSeamEntity;
                    previousSeamWidth = sep.previousSeamWidth;
                    prevTangent = sep.previousEndTangent;
                    prevIsCurve = sep.previousSeamEntityIsCurve;
                    currentEntity = sep.currentEntity;
                    currentSeamEntity = sep.currentSeamEntity;
                    currentSeamWidth = sep.currentSeamWidth;
                    currTangent = sep.currentStartTangent;
                    currIsCurve = sep.currentSeamEntityIsCurve;
                } else {
					return CalculateExtendPoints( sep, true);
				}
			} else {
				if (sep.nextEntityIsNull || (!sep.nextEntity.HasSeam)) {
					ccEP = CalculateReturnPoints(sep, false);
                }
				if (sep.nextAngle >= 20 * Math.PI / 24.0 && sep.nextAngle <= (Math.PI * 2.0)) {
                    previousEntity = sep.currentEntity;
                    previousSeamEntity = sep.currentSeamEntity;
                    previousSeamWidth = sep.currentSeamWidth;
                    prevTangent = sep.currentEndTangent;
                    prevIsCurve = sep.currentSeamEntityIsCurve;
                    currentEntity = sep.nextEntity;
                    currentSeamEntity = sep.nextSeamEntity;
                    currentSeamWidth = sep.nextSeamWidth;
                    currTangent = sep.nextStartTangent;
                    currIsCurve = sep.nextSeamEntityIsCurve;
                } else {
					return CalculateExtendPoints( sep, false);
				}
			}

            // Each seam tangent, pushed out at its toe by its own seam width, is intersected with
            // the other side's source tangent line. Those lines run from the previous source end
            // along its end vector, and from the current source start backwards along its start
            // vector. The slant is used only when both codes are OnA or OnAandB; otherwise the
            // extend calculation is used.
            var temPrevTangent = new Line2d(previousEntity.End, previousEntity.End + previousEntity.EndVector);
			var rotatePrevLine = new Line2d(currTangent);
			rotatePrevLine = rotatePrevLine.ExtendToe(currentSeamWidth);
			var prevCode = rotatePrevLine.Intersection(temPrevTangent, out var prevPoint);

            var temCurTangent = new Line2d(currentEntity.Start, currentEntity.Start - currentEntity.StartVector);
			var rotateCurLine = new Line2d( prevTangent);
			rotateCurLine = rotateCurLine.ExtendToe(previousSeamWidth);
			var curCode = rotateCurLine.Intersection(temCurTangent, out var curPoint);

			if (isStart) {
				if (((curCode == IntersectionCode.OnA) || (curCode == IntersectionCode.OnAandB))
				    && ((prevCode == IntersectionCode.OnA) || (prevCode == IntersectionCode.OnAandB))) {
					ccEP.useStartConnector = true;
					ccEP.useStartConnectorToTrim = true;
					// On curves the crossings are projected onto the seam entity extended by its
					// width, so the connector ends lie on the curve itself.
					if (prevIsCurve) {
						ccEP.startPointToeExtension = previousSeamWidth;
						curPoint = previousSeamEntity.WithToeExtension(ccEP.startPointToeExtension).ClosestCurvePoint(curPoint);
					}
					if (currIsCurve) {
						ccEP.startPointHeelExtension = currentSeamWidth;
						prevPoint = currentSeamEntity.WithHeelExtension( ccEP.startPointHeelExtension).ClosestCurvePoint(prevPoint);
					}
					ccEP.startPoint = prevPoint;//Flip-Flop prevpoint with curpoint to trim the previous thats? looks better!
					ccEP.startConnectorStartPoint = curPoint;
					ccEP.startConnectorEndPoint = prevPoint;
				} else {
					return CalculateExtendPoints(sep, true);
				}
			} else {
				if (((curCode == IntersectionCode.OnA) || (curCode == IntersectionCode.OnAandB)) 
				    && ((prevCode == IntersectionCode.OnA) || (prevCode == IntersectionCode.OnAandB))) {
					// End side: the trimming connector runs from the slant crossing to
					// previousEntity.End, which here is the current source entity's original end.
					ccEP.useEndConnectorToTrim = true;
					if (prevIsCurve) {
						ccEP.endPointToeExtension = previousSeamWidth;
						curPoint = previousSeamEntity.WithToeExtension(ccEP.endPointToeExtension).ClosestCurvePoint(curPoint);
					}
					ccEP.endConnectorStartPoint = curPoint;
					ccEP.endConnectorEndPoint = previousEntity.End;
				} else {
					return CalculateExtendPoints( sep, false);
				}
			}
			return ccEP;
		}
		#endregion //DeltaSeamStyles

        #region CalculateReturn

        /// <summary>
        ///  This function SHOULD solve seams that we dont want to extend to the point past >8 degrees to 90 degrees
        ///  Arc to line, arc to curve, curve to curve, line to curve, line to line
        /// </summary>
        public static CornerPoints CalculateReturnPoints(SeamEndParams sep, bool isStart) {
			// Closes a seam end back to the source outline instead of meeting the neighbour. A
			// sharp turn (below π/2), or a turn below π when the neighbour has a positive width,
			// builds a return line from the source corner and trims the seam against it. Every
			// other case, including no neighbour, joins the source end to the seam end with a
			// plain connector.
			var corner = NewCornerPoints();
			double angle;

			if (isStart) {
				corner.useStartConnector = true;
				corner.useStartConnectorToTrim = false;
				if (!sep.previousEntityIsNull) {
					if (sep.previousAngle < Math.PI / 2.0 ||
					    sep.previousSeamWidth > 0.0 && sep.previousAngle < Math.PI) {
						// The return line leaves the source start rotated by half the turn from
						// the start vector, with length |2 × larger width / sin(angle)|. With
						// widths 0.25 and 0.5 and angle π/2 that is 2 × 0.5 / 1 = 1.0. Near the
						// 0.01 clamp the sine is about 0.01, making the line about 200 times the
						// width.
						var minMaxWidth = Math.Max(sep.currentSeamWidth, sep.previousSeamWidth);
						var builtAmt = Math.Abs((2.0 * minMaxWidth) / Math.Sin(sep.previousAngle));
						var dir = sep.currentEntity.StartVector;
						dir = dir.Rotate(sep.previousAngle / -2.0);
						angle = dir.Angle.ConstrainAngle(true);
						var line = new Line2d(sep.currentEntity.Start, builtAmt, angle);
						var returnEntity = new LineEntity(sep.currentSeamEntity.Layer,
							sep.currentSeamEntity.SecondaryLayers, line);
						// The seam entity is trimmed greedily at its start against the return
						// line. The connector runs from the source start to the cut point, which
						// also becomes the new start.
						var trimEnt = sep.currentSeamEntity.GetTrimmedEntity(returnEntity, JoinStyle.EndToStart, TrimStyle.Greedy, 0.005);
						corner.useStartConnectorToTrim = true;
						corner.startConnectorStartPoint =
							sep.currentEntity.Start;
						corner.startConnectorEndPoint = trimEnt.Start;
						corner.startPoint = corner.startConnectorEndPoint;
						return corner;
					}
				}
				corner.startConnectorStartPoint = sep.currentEntity.Start;
				corner.startConnectorEndPoint = sep.currentSeamEntity.Start;
				return corner;
			} else {
				corner.useEndConnector = true;
				corner.useEndConnectorToTrim = false;
				if (!sep.nextEntityIsNull) {
					if (sep.nextAngle < Math.PI / 2.0 ||
					    sep.nextSeamWidth > 0.0 && sep.nextAngle < Math.PI) {
						// The end side mirrors this, rotating the end vector by π plus half the
						// turn and trimming with EndToEnd to get the new seam end, which the
						// connector joins to the source end.
						var minMaxWidth = Math.Max(sep.currentSeamWidth, sep.nextSeamWidth);
						var builtAmt = Math.Abs((2.0 * minMaxWidth) / (Math.Sin(sep.nextAngle)));
						var dir = sep.currentEntity.EndVector;
						dir = dir.Rotate(Math.PI + (sep.nextAngle / 2.0));
						angle = dir.Angle.ConstrainAngle(true);
						var line = new Line2d(sep.currentEntity.End, builtAmt, angle);
						var returnEntity = new LineEntity(sep.currentSeamEntity.Layer,
							sep.currentSeamEntity.SecondaryLayers, line);
						var trimEnt = sep.currentSeamEntity.GetTrimmedEntity(returnEntity, JoinStyle.EndToEnd, TrimStyle.Greedy, 0.005);
						corner.useEndConnectorToTrim = true;
						corner.endConnectorStartPoint = trimEnt.End;
						corner.endConnectorEndPoint = sep.currentEntity.End;
						corner.endPoint = trimEnt.End;
						return corner;
					}
				}
				corner.endConnectorStartPoint = sep.currentSeamEntity.End;
				corner.endConnectorEndPoint = sep.currentEntity.End;
				return corner;
			}
		}

        #endregion CalculateReturn

		/// <summary>
		/// Unseamed entities keep their own geometry; only the inline dynamic primitives gathered
		/// for the entity are spliced into it.
		/// </summary>
		private static ReadOnlyCollection<ContinuousEntity> GetSeamlessEntities(ContinuousEntity entity,
            PerimeterPathOptions perimeterPathOptions) {
            var gatherDynamicLUT = ContinuousEntity.GetInlineDynamicPrimitives(entity,
				perimeterPathOptions);

			var returnEntity = entity.GetSplicedDynamics(gatherDynamicLUT,
				perimeterPathOptions);
			return returnEntity.AsReadOnly();
		}


		/// <summary>
		/// Returns a line that ends at the entity's start and points against the direction of
		/// travel. A LineEntity gives its own reversed segment, a PolyEntity its reversed first
		/// segment, and anything else the line from Start + StartVector back to Start. The
		/// intersection codes and points stored in SeamEndParams depend on this orientation.
		/// </summary>
		private static Line2d EntityStartTangent(ContinuousEntity theEntity) {
			if (theEntity.GetType() == typeof(LineEntity)) {
				return new Line2d(theEntity.End, theEntity.Start);
			} else if (theEntity.GetType() == typeof(PolyEntity)) {
                return ((PolyEntity)theEntity).Geometry.StartLine.Reverse();
			}

            return new Line2d(theEntity.Start + theEntity.StartVector, theEntity.Start);
		}

		/// <summary>
		/// Counterpart that ends at the entity's end and points along the direction of travel: the
		/// whole line, the last poly segment, or End − EndVector to End.
		/// </summary>
		private static Line2d EntityEndTangent(ContinuousEntity theEntity) {
			if (theEntity.GetType() == typeof(LineEntity)) {
				return new Line2d(theEntity.Start, theEntity.End);
			} else if (theEntity.GetType() == typeof(PolyEntity)) {
				return ((PolyEntity)theEntity).Geometry.EndLine;
			}

			return new Line2d(theEntity.End - theEntity.EndVector, theEntity.End);
		}

		/// <summary>
		/// Builds the seam pieces for one entity from its neighbours. Unseamed entities only get
		/// dynamics spliced, and circles and ellipses get their seam entity spliced without corner
		/// work. For the rest, SeamEndParams is filled, corners come from MakeEndsMeet, the start
		/// and then the end of middleEntity are adjusted, dynamics are spliced and curve tangents
		/// restored. Output order is start connector, pieces, end connector.
		/// </summary>
		public static ReadOnlyCollection<ContinuousEntity> GetSeamEntities(this ContinuousEntity entity,
            ContinuousEntity previousEntity, ContinuousEntity nextEntity, PerimeterPathOptions perimeterPathOptions) {
			if (!entity.HasSeam) {
				return GetSeamlessEntities(entity, perimeterPathOptions);
			}
			if (entity is CircleEntity || entity is EllipseEntity) {
				var closedSeamEntity = entity.GetSeamEntity();
				var closedDynamicLUT = ContinuousEntity.GetInlineDynamicPrimitiveConstructors(entity,
					closedSeamEntity, perimeterPathOptions);
				return closedSeamEntity.GetSplicedDynamics(closedDynamicLUT, perimeterPathOptions)
					.Where(e => e.GetArcLength() >= kSmallestEntityIncludeSize).ToList().AsReadOnly();
			}
            // sep is filled in stages below and must be complete before MakeEndsMeet runs.
            var sep = new SeamEndParams {
                currentEntity = entity,
                currentSeamEntity = entity.GetSeamEntity()
			};

			var defaultSeam = new Seam(sep.currentSeamEntity.Layer, 0.0, SeamStyle.Return,
				SeamStyle.Return);

			// A missing neighbour is replaced by a zero-length line at this entity's start (or
			// end) carrying a zero-width Return seam, so the setup can read tangents and widths
			// without null checks. The IsNull flags tell the calculators that the neighbour is not
			// real.
			var prev = previousEntity ?? new LineEntity(entity.Layer, entity.SecondaryLayers,
				                           entity.Start, entity.Start, defaultSeam);
			sep.previousEntity = prev;

			var nex = nextEntity ?? new LineEntity(entity.Layer, entity.SecondaryLayers,
				                          entity.End, entity.End, defaultSeam);
			sep.nextEntity = nex;

			sep.previousEntityIsNull = previousEntity == null;
			sep.nextEntityIsNull = nextEntity == null;

            var returnEntities = new List<ContinuousEntity>();
			sep.previousSeamEntity = sep.previousEntity.GetSeamEntity();
			sep.nextSeamEntity = sep.nextEntity.GetSeamEntity();

			// Curve flags come from CurveEntity, while the dispatchers also test ArcEntity by
			// exact type, so both classifications steer the corner choice.
			sep.previousSeamEntityIsCurve = sep.previousSeamEntity is CurveEntity;
			sep.currentSeamEntityIsCurve = sep.currentSeamEntity is CurveEntity;
			sep.nextSeamEntityIsCurve = sep.nextSeamEntity is CurveEntity;

            sep.previousEndTangent = EntityEndTangent(sep.previousSeamEntity);
            sep.currentStartTangent =EntityStartTangent(sep.currentSeamEntity);
			sep.currentEndTangent = EntityEndTangent(sep.currentSeamEntity);
			sep.nextStartTangent = EntityStartTangent(sep.nextSeamEntity);

            sep.distToPrevious = sep.currentSeamEntity.Start.DistanceTo(sep.previousSeamEntity.End);
			sep.distToNext = sep.currentSeamEntity.End.DistanceTo(sep.nextSeamEntity.Start);

            // Each corner's tangent crossing is computed once here and shared by every calculator;
            // the start-side pair matches the end-side pair the neighbour sees.
            sep.currentToPreviousIntersectionCode = sep.currentStartTangent.Intersection(sep.previousEndTangent, out sep.currentToPreviousIntersectionPoint);
			sep.nextToCurrentIntersectionCode = 	sep.nextStartTangent.Intersection(sep.currentEndTangent, out sep.nextToCurrentIntersectionPoint);

			sep.currentSeamWidth = entity.Seam.Width;
			sep.previousSeamWidth = sep.previousEntity.Seam.Width;
			sep.nextSeamWidth = sep.nextEntity.Seam.Width;

			// The turn angle is the current start direction minus the reversed previous end
			// direction, constrained and then clamped to at least 0.01. A straight continuation
			// gives a difference of −π, which lands at π, and the calculators read angles in bands
			// around π/2, π and 3π/2. The floor also keeps the 1/sin in CalculateReturnPoints
			// finite.
			var entityAngle = sep.currentSeamEntity.StartVector.Angle.ConstrainAngle(true);
			var entityOutAngle = (sep.previousEndTangent.Rotate(Math.PI).V.Angle).ConstrainAngle(true);
			sep.previousAngle = Math.Max((entityAngle - entityOutAngle).ConstrainAngle(true), .01);

			entityAngle = sep.nextSeamEntity.StartVector.Angle.ConstrainAngle(true);
			entityOutAngle = (sep.currentEndTangent.Rotate(Math.PI).V.Angle).ConstrainAngle(true);
			sep.nextAngle = Math.Max((entityAngle - entityOutAngle).ConstrainAngle(true), .01);

			LineEntity firstLineSegment = null;
            var middleEntity = sep.currentSeamEntity;
			LineEntity lastLineSegment = null;

			var doneFirst = false;
			var doneLast = false;

            // middleEntity starts as the unadjusted seam entity. doneFirst and doneLast record
            // whether each end was changed, which later decides which curve tangents are restored.
            var cornerPoints = MakeEndsMeet(sep);
            if (cornerPoints.useStartConnector) {
				firstLineSegment = new LineEntity(sep.currentSeamEntity.Layer, sep.currentSeamEntity.SecondaryLayers,
					cornerPoints.startConnectorStartPoint, cornerPoints.startConnectorEndPoint);
			}

			// Trimming start: the seam entity is lengthened before its start, by the heel
			// extension when positive or else by 1.5 × its distance to the connector end, then cut
			// greedily against the connector line used as a marker. A connector end left at
			// Point2d.Zero means it was never set, and the start is not touched.
			if (cornerPoints.useStartConnectorToTrim) {
				if (cornerPoints.startConnectorEndPoint != Point2d.Zero) {
					doneFirst = true;
					var tmpLine1 = firstLineSegment ?? new LineEntity(sep.currentSeamEntity.Layer,
						                                   sep.currentSeamEntity.SecondaryLayers,
						                                   cornerPoints.startConnectorStartPoint,
						                                   cornerPoints.startConnectorEndPoint);
					var endMarker = tmpLine1;
					middleEntity = middleEntity.WithHeelExtension(cornerPoints.startPointHeelExtension > 0
						? cornerPoints.startPointHeelExtension
						: 1.5 * middleEntity.Start.DistanceTo(
						                                   cornerPoints.startConnectorEndPoint));
					var dbg1 = middleEntity.Start;
					middleEntity = middleEntity.GetTrimmedEntity(endMarker, JoinStyle.EndToStart, TrimStyle.Greedy,
						0.005);
					// A spline whose start did not move in the cut gets a second attempt, with the
					// marker's end moved onto the spline's closest point. If the start still
					// differs from the connector end by more than 1e-5, it is moved there outright
					// so the connector and spline meet.
					if (middleEntity.GetType() == typeof(SplineEntity)) {
						if (dbg1 == middleEntity.Start) {
							endMarker = ContinuousEntity.MoveEndPoint(endMarker,
								middleEntity.ClosestCurvePoint(cornerPoints.startConnectorEndPoint)) as LineEntity;
							middleEntity = middleEntity.GetTrimmedEntity(endMarker, JoinStyle.EndToStart, TrimStyle.Greedy,
								.005);
						}
						if (middleEntity.Start.DistanceTo(cornerPoints.startConnectorEndPoint) > 1e-5) {
							middleEntity = ContinuousEntity.MoveStartPoint(middleEntity, cornerPoints.startConnectorEndPoint);
						}
					}
				}
			} else if (cornerPoints.startPoint != Point2d.InvalidPoint) {
				doneFirst = true;
				if ((middleEntity.GetType() == typeof(ArcEntity))) {
					middleEntity = middleEntity.WithHeelExtension(cornerPoints.startPointHeelExtension);
				} else {
					middleEntity = ContinuousEntity.MoveStartPoint(middleEntity, cornerPoints.startPoint);
				}
			}

			// An end connector with either point still at Point2d.Zero is cancelled, so it is
			// neither built nor added.
			if (cornerPoints.useEndConnector) {
				if (cornerPoints.endConnectorStartPoint == Point2d.Zero ||
				    cornerPoints.endConnectorEndPoint == Point2d.Zero) {
					cornerPoints.useEndConnector = false;
				} else {
					lastLineSegment = new LineEntity(sep.currentSeamEntity.Layer, sep.currentSeamEntity.SecondaryLayers,
						cornerPoints.endConnectorStartPoint, cornerPoints.endConnectorEndPoint);
				}
			}

			// Trimming the end mirrors the start: lengthen past the end by the toe extension or
			// 1.5 × the distance to the marker start, cut with StartToEnd, and for splines retry
			// and force the end onto the connector start.
			if (cornerPoints.useEndConnectorToTrim) {
				if (cornerPoints.endConnectorStartPoint != Point2d.Zero) {
					doneLast = true;
					var tmpLine3 = lastLineSegment ?? new LineEntity(sep.currentSeamEntity.Layer,
						                                   sep.currentSeamEntity.SecondaryLayers,
						                                   cornerPoints.endConnectorStartPoint,
						                                   cornerPoints.endConnectorEndPoint);
					var endMarker = tmpLine3;
					middleEntity = middleEntity.WithToeExtension(cornerPoints.endPointToeExtension > 0
						? cornerPoints.endPointToeExtension
						: 1.5 * middleEntity.End.DistanceTo(endMarker.Start));
					var dbg1 = middleEntity.End;
					middleEntity = middleEntity.GetTrimmedEntity(endMarker, JoinStyle.StartToEnd, TrimStyle.Greedy,
						0.005);
					if (middleEntity.GetType() == typeof(SplineEntity)) {
						if (dbg1 == middleEntity.End) {
							endMarker = ContinuousEntity.MoveStartPoint(endMarker,
								middleEntity.ClosestCurvePoint(cornerPoints.endConnectorStartPoint)) as LineEntity;
							middleEntity = middleEntity.GetTrimmedEntity(endMarker, JoinStyle.StartToEnd, TrimStyle.Greedy,
								.005);
						}
						if (middleEntity.End.DistanceTo(cornerPoints.endConnectorStartPoint) > 1e-5) {
							middleEntity = ContinuousEntity.MoveEndPoint(middleEntity, cornerPoints.endConnectorStartPoint);			
						}
					}
				}
			} else if (cornerPoints.endPoint != Point2d.InvalidPoint) {
				doneLast = true;
				if ((middleEntity.GetType() == typeof(ArcEntity))) {
					middleEntity = middleEntity.WithToeExtension( cornerPoints.endPointToeExtension);
				} else {
					middleEntity = ContinuousEntity.MoveEndPoint(middleEntity, cornerPoints.endPoint);			
				}
			}

			// Connectors and pieces shorter than kSmallestEntityIncludeSize are left out; for
			// example, a 0.015 connector is dropped and a 0.02 one kept.
			if (firstLineSegment != null && firstLineSegment.GetArcLength() >= kSmallestEntityIncludeSize) {
				returnEntities.Add(firstLineSegment);
			}

			var gatherDynamicLUT = ContinuousEntity.GetInlineDynamicPrimitiveConstructors(entity, 
				middleEntity,perimeterPathOptions);

			var newSplicedList = middleEntity.GetSplicedDynamics(
				gatherDynamicLUT,perimeterPathOptions);

			// For spline and bezier sources, ends that were not adjusted get the source's own
			// tangent back. With several pieces, the first piece's start and the last piece's end
			// are set. With one piece only the side opposite a single adjusted end is set, and
			// nothing when both or neither end changed.
			if (entity.GetType() == typeof(SplineEntity)
			    || entity.GetType() == typeof(BezierEntity)
			    || entity.GetType() == typeof(BezierGroupEntity)) {
				if (newSplicedList.Count > 1) {
					if (!doneFirst)
						ChangeStartTangent(newSplicedList[0], entity);
					if (!doneLast)
						ChangeEndTangent(newSplicedList[newSplicedList.Count - 1], entity);
				} else { //count==1
					if (doneLast && !doneFirst) {
						ChangeStartTangent(newSplicedList[0], entity);
					} else if (doneFirst && !doneLast) {
						ChangeEndTangent(newSplicedList[0], entity);
					}
				}
			}
			returnEntities.AddRange(newSplicedList.Where(e => e.GetArcLength() >= kSmallestEntityIncludeSize));

			if (cornerPoints.useEndConnector && lastLineSegment != null &&
			    lastLineSegment.GetArcLength() >= kSmallestEntityIncludeSize)
				returnEntities.Add(lastLineSegment);

			return returnEntities.AsReadOnly();
		}

        #region ChangeTangent and Vector Updaters

        /// <summary>
        ///  This function to be used when we extend a PolyEntity, Spline or Bezier and need to alter its path for
        ///  a seam
        /// </summary>
        /// <param name="seamEntity"></param>
        /// <param name="parentEntity"></param>
        private static void ChangeStartTangent(ContinuousEntity seamEntity, ContinuousEntity parentEntity) {
            // Reads the start tangent angle from a spline, bezier or bezier-group parent; any
            // other parent throws ArgumentException. It writes the angle only when the seam entity
            // is a SplineEntity or BezierGroupEntity, and leaves other seam types unchanged.
            double angle;
			switch (parentEntity) {
				case SplineEntity spline:
					angle = spline.Geometry.TangentAtStart().Angle;
					break;
				case BezierEntity bezier:
					angle = bezier.Geometry.TangentAtStart().Angle;
					break;
				case BezierGroupEntity bezierGroup:
					angle = bezierGroup.Geometry.TangentAtStart().Angle;
					break;
				default:
					throw new ArgumentException($"{nameof(ChangeStartTangent)} called with invalid entity type {parentEntity.GetType()}");
			}
			switch (seamEntity) {
				case SplineEntity ccSpline:
					ccSpline.Geometry.SetStartAngle(angle);
					break;
				case BezierGroupEntity ccBezierGroup:
					ccBezierGroup.Geometry.SetStartAngle(angle);
					break;
            }
        }

		/// <summary>
		/// Same as ChangeStartTangent but for the end, and the angle written is the parent's end
		/// tangent angle plus π.
		/// </summary>
		private static void ChangeEndTangent(ContinuousEntity seamEntity, ContinuousEntity parentEntity) {
            double angle;
			switch (parentEntity) {
				case SplineEntity spline:
					angle = spline.Geometry.TangentAtEnd().Angle;
					break;
				case BezierEntity bezier:
					angle = bezier.Geometry.TangentAtEnd().Angle;
					break;
				case BezierGroupEntity bezierGroup:
					angle = bezierGroup.Geometry.TangentAtEnd().Angle;
					break;
				default:
					throw new ArgumentException($"{nameof(ChangeEndTangent)} called with invalid entity type {parentEntity.GetType()}");
			}
			switch (seamEntity) {
				case SplineEntity ccSpline:
					ccSpline.Geometry.SetEndAngle(angle + Math.PI);
					break;
				case BezierGroupEntity ccBezierGroup:
					ccBezierGroup.Geometry.SetEndAngle(angle + Math.PI);
					break;
			}
        }
        #endregion ChangeTangent and Vector Updaters

		/// <summary>
		/// Points of all entities are concatenated lazily in path order, with no merging of the
		/// points where neighbours meet.
		/// </summary>
		public static IEnumerable<Point2d> GetPoly(this IEnumerable<ContinuousEntity> path, PositiveDouble tolerance) {
			return path.SelectMany(entity => entity.GetPoly(tolerance));
		}

		public static IEnumerable<Point2d> GetExternalPoly(this IEnumerable<ContinuousEntity> path, PositiveDouble tolerance) {
			return path.SelectMany(entity => entity.GetExternalPoly(tolerance));
		}

		/// <summary>
		/// Empty input gives default(Point2d), and a null last element throws ArgumentException.
		/// Point, text, font and barcode entities report their Center, continuous entities their
		/// End, and any other type throws NotSupportedException.
		/// </summary>
		public static Point2d GetLastPoint(this IEnumerable<Entity> entities) {
			var entityList = entities as IList<Entity> ?? entities.ToList();
			if (!entityList.Any()) {
				return default(Point2d);
			}

			var entity = entityList.Last();
			if (entity == null) {
				throw new ArgumentException("Last entity cannot be null.", nameof(entities));
			}
			if (entity is PointEntity point) {
				return point.Center;
			}
            if (entity is TextEntity text) {
                return text.Center;
            } 
            if (entity is FontEntity font) {
                return font.Center;
            } 
            if (entity is BarcodeEntity barcode) {
                return barcode.Center;
            } 
            if (entity is ContinuousEntity continuousEntity) {
				return continuousEntity.End;
			}
			throw new NotSupportedException("Entity type not supported. Only points and continuous entities allowed.");
		}

		/// <summary>
		/// Only the last collection is consulted, so an empty last collection gives
		/// default(Point2d) even when earlier ones hold entities. The cast selects the Entity
		/// overload above.
		/// </summary>
		public static Point2d GetLastPoint(this IEnumerable<EntityCollection> items) {
			var itemList = items as IList<EntityCollection> ?? items.ToList();
			if (!itemList.Any()) {
				return default(Point2d);
			}
			return ((IEnumerable<Entity>)itemList.Last()).GetLastPoint();
		}

		public static Point2d GetLastPoint(this IEnumerable<IEnumerable<EntityCollection>> items) {
            var itemList = items as IList<IEnumerable<EntityCollection>> ?? items.ToList();
            if (!itemList.Any())
				return default(Point2d);
			return itemList.Last().GetLastPoint();
		}

		/// <summary>
		/// The bounds are first inflated by 1e-5 in X and Y. An entity then passes when those
		/// bounds contain its whole bounds or either of its corners, or when it spans them from
		/// left to right.
		/// </summary>
		public static IEnumerable<Entity> GetFilteredEntitySet(this IEnumerable<Entity> entities, RectangularBounds bounds) {
			var fuzzyBounds = bounds.Inflate(new Point2d(0.00001, 0.00001));
			return entities
				.Where(entity => fuzzyBounds.Contains(entity.GetBounds())
				                 || fuzzyBounds.Contains(entity.GetBounds().Min)
				                 || fuzzyBounds.Contains(entity.GetBounds().Max)
				                 ||(entity.GetBounds().Min.X < fuzzyBounds.Min.X && entity.GetBounds().Max.X > fuzzyBounds.Max.X)
				);
		}

		/// <summary>
		/// Flattens the primitive entities of every copy, then filters them by bounds and by tool.
		/// </summary>
		public static IEnumerable<Entity> GetFilteredEntitySet(this Nest nest, RectangularBounds bounds, IEnumerable<Tool> filter, ToolMap toolMap) {
			return nest.Copies.SelectMany(copy => copy.GetPrimitiveEntities(), (copy, entity) => entity).GetFilteredEntitySet(bounds, filter, toolMap);
		}

		public static IEnumerable<Entity> GetFilteredEntitySet(this Copy copy, RectangularBounds bounds, IEnumerable<Tool> filter, ToolMap toolMap) {
			return copy.GetPrimitiveEntities().Select(entity => entity).GetFilteredEntitySet(bounds, filter, toolMap);
		}

		/// <summary>
		/// Entities on layers unknown to the tool map are dropped before the map lookup, and the
		/// rest pass when their layer's tool is in the filter.
		/// </summary>
		public static IEnumerable<Entity> GetFilteredEntitySet(this IEnumerable<Entity> entities, IEnumerable<Tool> filter, ToolMap toolMap) {
			return entities.Where(entity => toolMap.Keys.Contains(entity.Layer))
				.Where(entity => filter.Contains(toolMap[entity.Layer]));
		}

		public static IEnumerable<Entity> GetFilteredEntitySet(this IEnumerable<Entity> entities, RectangularBounds bounds, IEnumerable<Tool> filter, ToolMap toolMap) {
			return entities.GetFilteredEntitySet(bounds).GetFilteredEntitySet(filter, toolMap);
		}

		public static IEnumerable<Entity> GetFilteredEntitySet(this Nest nest, RectangularBounds bounds, IEnumerable<ProcessType> filter, ToolMap toolMap) {
			return nest.Copies.SelectMany(copy => copy.GetPrimitiveEntities(), (copy, entity) => entity).GetFilteredEntitySet(bounds, filter, toolMap);
		}

		public static IEnumerable<Entity> GetFilteredEntitySet(this Copy copy, RectangularBounds bounds, IEnumerable<ProcessType> filter, ToolMap toolMap) {
			return copy.GetPrimitiveEntities().Select(entity => entity).GetFilteredEntitySet(bounds, filter, toolMap);
		}

		public static IEnumerable<Entity> GetFilteredEntitySet(this IEnumerable<Entity> entities, IEnumerable<ProcessType> filter, ToolMap toolMap) {
			return entities.Where(entity => filter.Contains(toolMap[entity.Layer].ProcessType));
		}

		public static IEnumerable<Entity> GetFilteredEntitySet(this IEnumerable<Entity> entities, RectangularBounds bounds, IEnumerable<ProcessType> filter, ToolMap toolMap) {
			return entities.GetFilteredEntitySet(bounds).GetFilteredEntitySet(filter, toolMap);
		}

		/// <summary>
		/// The copies overload feeds every copy's AllEntities into the entity overload below.
		/// </summary>
		public static IEnumerable<Tool> GetReferencedTools(this IEnumerable<Copy> copies, ToolMap toolMap) {
			return copies.SelectMany(copy => copy.AllEntities(), (copy, entity) => entity).GetReferencedTools(toolMap);
		}

		/// <summary>
		/// Tools are collected from distinct known layers; the second Distinct removes repeats when
		/// several layers share one tool.
		/// </summary>
		public static IEnumerable<Tool> GetReferencedTools(this IEnumerable<Entity> entities, ToolMap toolMap) {
			return entities.Where(entity => toolMap.Keys.Contains(entity.Layer))
				.Select(entity => entity.Layer).Distinct()
				.Select(layer => toolMap[layer]).Distinct();
		}

		/// <summary>
		/// Materialised with ToList, unlike the lazy tool and filter queries above.
		/// </summary>
		public static IEnumerable<ProcessType> GetReferencedProcessTypes(this IEnumerable<Entity> entities, ToolMap toolMap) {
			return entities.GetReferencedTools(toolMap).Select(tool => tool.ProcessType).Distinct().ToList();
		}

		/// <summary>
		/// Grows one RectangleBuilder with each copy's bounds and returns the result.
		/// </summary>
		public static RectangularBounds GetBounds(this IEnumerable<Copy> copies) {
			var rectBuilder = new RectangleBuilder();
			foreach (Copy copy in copies) {
				rectBuilder.Include(copy.GetBounds());
			}
			return rectBuilder.GetBounds();
		}

        /// <summary>
        /// Merges lines, polylines and bezier entities into one PolyEntity by concatenating their
        /// points in input order, with beziers flattened at tolerance 0.002 first. Every input must
        /// be one of these four kinds, and at least one input is needed. Layer, secondary layers
        /// and seam come from the first PolyEntity, else the first entity. Notches are rebuilt on
        /// the result, and an anchor is carried over only when the inputs hold exactly one.
        /// </summary>
        public static PolyEntity JoinLines(this IEnumerable<ContinuousEntity> entities) {
			var entitiesEnumerable = entities as ContinuousEntity[] ?? entities.ToArray();
			var dynamics = entitiesEnumerable.SelectMany(e => e.DynamicEntities).Where(d => d is Quaneren.Core.Entities.Anchors.Anchor).ToList();
            var joinedPolys = entitiesEnumerable.Select((ContinuousEntity e) =>
			{
				IEnumerable<Point2d> enumerable = e.As((LineEntity e2) => new[]
				{
					e2.A,
					e2.B
				}) ?? (e.As((PolyEntity e2) => e2.Geometry) ?? (e.As((BezierEntity e2) => e2.GetPoly(new PositiveDouble(0.002)).Points) ?? e.As((BezierGroupEntity e2) => e2.GetPoly(new PositiveDouble(0.002)).Points)));
				return enumerable.ToArray<Point2d>();
			}).Where((Point2d[] c) => c.Any<Point2d>()).SelectMany((Point2d[] c) => c).ToList<Point2d>();
			joinedPolys = joinedPolys.RemoveOverlappingPoints(1e-05, 3);
            ContinuousEntity entity1 = entitiesEnumerable.FirstOrDefault((ContinuousEntity e) => e is PolyEntity) ?? entitiesEnumerable[0];
			PolyEntity entity = new PolyEntity(entity1.Layer, entity1.SecondaryLayers, joinedPolys, entity1.Seam);
			var newDynEnts = new List<DynamicEntity>(entity.GetUpdatedNotchesFromDynamicEntities(entitiesEnumerable));

			if (dynamics.Count == 1) {
				newDynEnts.Add(dynamics[0]);
			}

			return entity.With(null, null, null, null, null, newDynEnts.AsReadOnly());
		}

		/// <summary>
		/// Greedily chains lines into polylines: take any remaining line, then repeatedly append
		/// the far end of a line touching the chain end (0.01 to find it, 0.011 for OtherEnd).
		/// Chains grow only from the first line's End, and the starting line follows HashSet order,
		/// so how lines split into chains can vary. One-line chains come back as LineEntity; longer
		/// ones become PolyEntity with the first line's layer and seam.
		/// </summary>
		public static ICollection<Entity> CombineLinesToPolys(this IEnumerable<LineEntity> entities) {
			var lineEntities = new HashSet<LineEntity>(entities);
			var polyLines = new HashSet<Entity>();
			var finalRemainingLineEntities = new HashSet<Entity>();
			while (lineEntities.Count > 0) {
				var firstLine = lineEntities.First();
				lineEntities.Remove(firstLine);
				if (lineEntities.Count == 0) {
					finalRemainingLineEntities.Add(firstLine);
					break;
				}
				var poly = new List<Point2d>(){firstLine.Start, firstLine.End};
				var connectionPoint = firstLine.End;
				while (lineEntities.Count > 0) {
					var line = lineEntities.FirstOrDefault(l => l.Geometry.IsConnectedTo(connectionPoint, 0.01));
					if (line == null) {
						break;
					}
					lineEntities.Remove(line);
					connectionPoint = line.OtherEnd(connectionPoint, 0.011);
					poly.Add(connectionPoint);
				}
				if (poly.Count == 2) {
					finalRemainingLineEntities.Add(firstLine);
				} else {
					var polyDefinition = new Poly2d(poly);
					var polyLine = new PolyEntity(firstLine.Layer, firstLine.SecondaryLayers, polyDefinition,
						firstLine.Seam);
					polyLines.Add(polyLine);
				}
			}

			polyLines.UnionWith(finalRemainingLineEntities);

			return polyLines;
		}

        /// <summary>
        /// Builds one spline through line ends, poly vertices and spline control points, taken in
        /// input order. At least one input must contribute points, since joinedPolys[0] is read.
        /// </summary>
        public static Entity JoinSplines(this IEnumerable<ContinuousEntity> entities) {
            var entitiesEnumerable = entities as ContinuousEntity[] ?? entities.ToArray();
            var dynamics =  entitiesEnumerable.SelectMany(e => e.DynamicEntities).Where(d => d  is Quaneren.Core.Entities.Anchors.Anchor).ToList();
            var joinedPolys =
                entitiesEnumerable.Select(
                    (ContinuousEntity e) => {
                            IEnumerable<Point2d> enumerable = e.As((LineEntity e2) => new[] {e2.A, e2.B}) ??
                                                              (e.As((PolyEntity e2) => e2.Geometry) ??
                                                               e.As((SplineEntity e2) => e2.ControlPoints));
                            return enumerable.ToArray();
                        }
                ).Where((Point2d[] c) =>c.Any() ).SelectMany((Point2d[] c) => c).ToList();
            // Closure is decided before overlapping points are removed, so a path whose first and
            // last points coincide within 0.011 gives a closed spline.
            var doClose = joinedPolys[0].IsWithinCircle(joinedPolys.Last(), 0.011);
            joinedPolys = joinedPolys.RemoveOverlappingPoints(0.001, 3);
			ContinuousEntity entity1 = entitiesEnumerable.FirstOrDefault((ContinuousEntity e) => e is SplineEntity) ?? entitiesEnumerable[0];
			SplineEntity tmpSpline = new SplineEntity(entity1.Layer, entity1.SecondaryLayers, new Spline2d(joinedPolys, doClose), entity1.Seam);
			List<DynamicEntity> newDynEnts = new List<DynamicEntity>(tmpSpline.GetUpdatedNotchesFromDynamicEntities(entitiesEnumerable));

			if (dynamics.Count == 1) {
				newDynEnts.Add(dynamics[0]);
			}

			return tmpSpline.With(null, null, null, null, null, newDynEnts.AsReadOnly());
		}

		/// <summary>
		/// Wraps each BezierEntity as a one-curve group, takes BezierGroupEntity curves as they
		/// are, skips other types, and joins the groups with TangentStyle.All at tolerance 1e-5.
		/// Notches and a single anchor are then added as in JoinLines.
		/// </summary>
		public static Entity JoinBeziers(this IEnumerable<ContinuousEntity> entities) {
			var entitiesEnumerable = entities as ContinuousEntity[] ?? entities.ToArray();
            var dynamics = entitiesEnumerable.SelectMany(e => e.DynamicEntities).Where(d => d  is Quaneren.Core.Entities.Anchors.Anchor).ToList();
			var beziers = entitiesEnumerable.Select((ContinuousEntity e) => {
				BezierGroup2d bgE = e.As<BezierEntity, BezierGroup2d>((BezierEntity e2) => new BezierGroup2d((Bezier2d) e2.Curve)) ??
				                    e.As<BezierGroupEntity, BezierGroup2d>((BezierGroupEntity e2) => (BezierGroup2d) e2.Curve);
				return bgE;
			}).Where((BezierGroup2d c) => c != null).ToList();
			var tangentStyle = BezierGroup2d.TangentStyle.All;
			var newBez = BezierGroup2d.Join(beziers, tangentStyle, new PositiveDouble(1e-05));
			ContinuousEntity entity1 = entitiesEnumerable.FirstOrDefault((ContinuousEntity e) => e is BezierGroupEntity) ??
			                           entitiesEnumerable[0];
			BezierGroupEntity tmpBezier = new BezierGroupEntity(entity1.Layer, entity1.SecondaryLayers, newBez, entity1.Seam, ContinuousEntity.EmptyDynamicEntityCollection);

			List<DynamicEntity> newDynEnts = new List<DynamicEntity>(tmpBezier.GetUpdatedNotchesFromDynamicEntities(entitiesEnumerable));

			if (dynamics.Count == 1) {
				newDynEnts.Add(dynamics[0]);
			}

			return tmpBezier.With(null, null, null, null, null, newDynEnts.AsReadOnly());
		}

        /// <summary>
        /// Estimates a radius for entity from its two neighbours in entities. It returns 0.0 unless
        /// exactly two other entities remain, both continuous, joined according to
        /// Point2d.GetJoinStyle, and the lines through them cross (not NotOnAorB, parallel or
        /// point). The angle at the crossing and the entity's points feed the area-based radius,
        /// which an arc conversion can then lower.
        /// </summary>
        public static double TryCalculateMeasuredRadius(this IEnumerable<Entity> entities, Entity entity) {

            // Points handed to the area-based radius: three points for an arc, the vertices of a
            // poly, the control points of a spline. Any other type throws NotSupportedException
            // when called.
            IEnumerable<Point2d> GetPointsForArea(Entity o) {
                switch (o) {
	                case ArcEntity arc:
		                return new[] {arc.Start, arc.Middle, arc.End};
	                case PolyEntity pl:
		                return pl.Geometry;
	                case SplineEntity sp:
		                return sp.ControlPoints;
	                default:
		                throw new NotSupportedException("Entity type not supported.");
                }
            }
            // Except is a set operation, so a neighbour listed twice collapses to one entry, and
            // the count check then returns 0.0.
            var connectedEntities = entities.Except(new []{entity}).ToArray();
            if (connectedEntities.Length != 2 ) {
				return 0.0;
            }
            var connectedEntity1 = connectedEntities[0] as ContinuousEntity;
            var connectedEntity2 = connectedEntities[1] as ContinuousEntity;
            if (connectedEntity1 == null || connectedEntity2 == null) {
                return 0.0;
            }
            var joinStyle = Point2d.GetJoinStyle(out _, connectedEntity1.Start, connectedEntity1.End,
                connectedEntity2.Start, connectedEntity2.End);
            if (joinStyle == JoinStyle.None) {
                return 0.0;
            }
            // The crossing is taken between the lines through each neighbour's Start and End, with
            // tolerance 0.001, not between the neighbours' curves.
            var intersectionCode = Point2d.Intersection(connectedEntity1.Start, connectedEntity1.End,
                connectedEntity2.Start, connectedEntity2.End, out var intersection, 0.001);
            if (intersectionCode == IntersectionCode.NotOnAorB || intersectionCode == IntersectionCode.InputWasParallel ||
                intersectionCode == IntersectionCode.InputWasPoint) {
				return 0.0;
            }

            // The angle between the vectors from the crossing to neighbour 1's End and neighbour
            // 2's Start comes from acos of the normalised dot product; perpendicular neighbours
            // give acos(0) = π/2.
            var V1 = connectedEntity1.End - intersection;
            var V2 = connectedEntity2.Start - intersection;
            var angle = Math.Acos(V1.Dot(V2) / (V1.Abs() * V2.Abs()));

            var newRadius = CallabexMath.CalcRadiusFromArea(GetPointsForArea(entity).ToList(), intersection, angle);

            var converter = new EntityToArcConverter();
            if (!converter.CanConvert(entity)) {
                return newRadius;
            }

            // When the entity converts to an arc, the smaller radius wins; for example, an
            // estimate of 1.2 against an arc of radius 1.0 returns 1.0.
            var convEntity = converter.Convert(entity).First()  as ArcEntity;
            if (convEntity != null) {
	            // Used to make sure the radius is correct for arc (only redoes math for other entites to get an arc measured from inside).
	            return Math.Min(newRadius, convEntity.Radius);
            }
            return newRadius;

        }

        /// <summary>
        /// Converts any (almost) entity into a line so it can be used for exporting to DXF / SVG
        /// </summary>
        /// <param name="entities"></param>
        /// <param name="parentLayer"></param>
        /// <returns></returns>
        public static IEnumerable<Entity> ConvertAnyNotchPrimitiveToLineEntity(this IEnumerable<Entity> entities,Layer parentLayer) {

			// Lazy iterator. Each NotchPrimitive becomes a LineEntity on parentLayer that keeps
			// its geometry, secondary layers, extension styles, order, ids and perimeter
			// exclusion, but has an empty seam and no dynamics. Every other entity passes through
			// unchanged.
			foreach (var entity in entities) {

				if (entity is NotchPrimitive notch) {
                    yield return new LineEntity(parentLayer,notch.SecondaryLayers, notch.Geometry, Seam.EmptySeam , DynamicEntityCollection.EmptyCollection, notch.ExtensionStyles, notch.Order, notch.PersistentId, notch.PartTemplateId, notch.ExcludeFromPerimeter);
					continue;
                }
				yield return entity;
            }
        }
    }
}
