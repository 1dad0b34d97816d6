/*
 * Builds and evaluates ordered chains of template point ids joined by angle constraints.
 * CalculatePath starts at a point carrying one angle and walks outward through neighbours that
 * have angles of their own. CheckPath then orients the chain by the controls ending at each end,
 * or else the two ends are recorded as each other's counterparts. DeadReckonPath lays a path out
 * from lengths and angles, and TransformPathPoints fits interior points onto the real start and
 * end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Templates.Engine.Controls;
using Templates.Engine.Controls.Constraints;
using Templates.Engine.Exceptions;
using Templates.Engine.Positioners;
using Templates.Engine.Properties;
using Templates.Engine.Utilities;
using Templates.Engine.Variables;

namespace Templates.Engine.Paths
{
	/// <summary>
	/// The TemplatePath is a tool used to build guarantee placement of template points while preventing user input errors.
	/// For a path composed of template points and pattern control constraints only. (The path itself is distance constrained.)
	/// </summary>
	[Serializable, System.Reflection.Obfuscation( Exclude = true )]
	public class TemplatePath
	{
		/// <summary>
		/// The ids are copied into a new list; foundDirection says whether the orientation is
		/// already settled.
		/// </summary>
		public TemplatePath( IEnumerable<Guid> points, bool foundDirection )
		{
			FoundDirection = foundDirection;
			PathPoints = new List<Guid>( points );
		}

		public bool FoundDirection { get; private set; }

		/// <summary>
		/// Returns this instance when the id is already first, a new reversed path when it is last,
		/// and throws ArgumentException otherwise; the result always has FoundDirection true.
		/// </summary>
		public TemplatePath SpecifyStartPoint( Guid startPointId )
		{
			FoundDirection = true;
			if ( PathPoints.First() == startPointId )
				return this;
			if ( PathPoints.Last() == startPointId )
			{
				List<Guid> points = new List<Guid>();
				for ( int i = PathPoints.Count - 1; i >= 0; i-- )
					points.Add( PathPoints[i] );
				return new TemplatePath( points, true );
			}
			throw new ArgumentException( "StartPoint must be an ending point in the path." );
		}

		/// <summary>
		/// All the TemplatePoints in the path.
		/// </summary>
		public List<Guid> PathPoints { get; }

		/// <summary>
		/// The first (start) PatternPoint of the path.
		/// </summary>
		public Guid FirstPointId => PathPoints.First();

		/// <summary>
		/// The second (end) PatternPoint of the path if it's a two point path, otherwise the end PatternPoint.
		/// </summary>
		public Guid LastPointId => PathPoints.Last();

		public bool PointIsInteriorPathPoint( Guid pointId )
		{
			// Index 0 and the last index are skipped, so paths of two or fewer points have no
			// interior points.
			for ( int i = 1; i < PathPoints.Count - 1; i++ )
				if ( PathPoints[i] == pointId )
					return true;
			return false;
		}

		public bool PointIsAnEndPoint( Guid pointId )
		{
			return pointId == FirstPointId || pointId == LastPointId;
		}

		/// <summary>
		/// Reckons a position for every id from the second onward into evaluatedPathPoints, using
		/// positioner lengths and angles ending at the previous point. Returns the straight
		/// distance from the first reckoned point to the last.
		/// </summary>
		public double DeadReckonPath( List<AngleConstraint> angleConstraints,
			VariableCollection variables,
			TemplatePointDictionary points,
			out Dictionary<Guid, Point2d> evaluatedPathPoints )
		{
			evaluatedPathPoints = new Dictionary<Guid, Point2d>();

			// netDist is the distance from the first reckoned point to the previous one,
			// netAngleChange the last triangle's angle in degrees, leftSide the previous turn's
			// side.
			double netDist = 0;
			double netAngleChange = 0;
			bool leftSide = false;
			for ( int i = 1; i < PathPoints.Count; i++ )
			{
				Guid prevPoint = PathPoints[i - 1];
				TemplatePoint point = points[PathPoints[i]];
				Positioner positioner = point.Positioners.GetOnlyPathPositioner();
				// A single path positioner supplies the length from its variable; otherwise the
				// current distance to the previous point is kept.
				double distance = positioner != null ? EngineUtilities.GetPositionerValue( variables, positioner ) : point.DistanceTo( points[prevPoint] );

				AngleConstraint angleConstraint = angleConstraints.FirstOrDefault( c => c.EndPointId == prevPoint );
				// With no angle at the previous point the segment runs straight along its current
				// direction and the net distance restarts at its length. Both ids are added, so a
				// second such step would repeat a key and Dictionary.Add would throw.
				if ( angleConstraint == null )
				{
					netDist = distance;
					evaluatedPathPoints.Add( prevPoint, points[prevPoint] );
					evaluatedPathPoints.Add( point.Id, points[prevPoint] + ( ( point - points[prevPoint] ).Unit() * distance ) );
				}
				else
				{
					// Side of the line from the point two back through the previous point; an
					// angle ending at the first id makes index i - 2 negative and throws.
					bool currentLeftSide = EngineUtilities.PointLeftOfLine( point, points[PathPoints[i - 2]], ( points[prevPoint] - points[PathPoints[i - 2]] ).Unit() * 50000, true );

					double prevDist = netDist;
					double controlValue = EngineUtilities.GetControlValue( variables, angleConstraint );

					// The control value is corrected by the last net angle: a control of 90 with a
					// net angle of 30 gives 60 on the same side and 120 after a flip.
					double thirdSide = leftSide == currentLeftSide ? controlValue - netAngleChange : controlValue + netAngleChange;
					leftSide = currentLeftSide;
					// The new net distance comes from the triangle of this segment, the old net
					// distance and the corrected angle; the angle is then recomputed from the
					// three sides.
					netDist = EngineUtilities.FindThirdTriangleSide( distance, netDist, thirdSide );
					netAngleChange = CallabexMath.ToDegrees( EngineUtilities.FindAngleFromSides( prevDist, netDist, distance ) );

					// Candidates lie at the new net distance from the first reckoned point and at
					// the segment length from the previous one.
					DistanceComputationResult result = EngineUtilities.ComputePositionsFromDistanceAndDistance( point, netDist, distance, evaluatedPathPoints[PathPoints[0]], evaluatedPathPoints[prevPoint] );
					if ( result.PointsEqual )
						evaluatedPathPoints.Add( point.Id, result.Closer );
					else
					{
						// A candidate is accepted when its angle at the previous point matches the
						// control within 0.00001 degrees. If both match, the closer wins only for
						// a control of at most 180 on the side given by currentLeftSide;
						// otherwise, including when neither matches, the further one is used.
						bool closerFirst = Math.Abs( CallabexMath.ToDegrees( EngineUtilities.FindAngleBetweenPoints( result.Closer, evaluatedPathPoints[prevPoint], evaluatedPathPoints[PathPoints[i - 2]] ) ) - controlValue ) < 0.00001;
						bool furtherFirst = Math.Abs( CallabexMath.ToDegrees( EngineUtilities.FindAngleBetweenPoints( result.Further, evaluatedPathPoints[prevPoint], evaluatedPathPoints[PathPoints[i - 2]] ) ) - controlValue ) < 0.00001;
						if ( closerFirst && furtherFirst )
							evaluatedPathPoints.Add( point.Id, controlValue <= 180 && currentLeftSide == EngineUtilities.PointLeftOfLine( result.Closer, evaluatedPathPoints[PathPoints[i - 2]], ( evaluatedPathPoints[prevPoint] - evaluatedPathPoints[PathPoints[i - 2]] ).Unit() * 50000, true ) ? result.Closer : result.Further );
						else if ( closerFirst )
							evaluatedPathPoints.Add( point.Id, result.Closer );
						else
							evaluatedPathPoints.Add( point.Id, result.Further );
					}
				}
			}
			return netDist;
		}

		/// <summary>
		/// Method to find a path of Points starting and ending at pointAtAngle. IF first point is not the start point then
		/// the foundDirection output can be used to find the correct start/end.
		/// </summary>
		/// <exception cref="TemplatePointException">Thrown when there is no angle at the point or too few connected points.</exception>
		public static List<TemplatePoint> CalculatePath( TemplatePoint pointAtAngle, out bool foundDirection, TwoPointControlCollection twoPointControls, TemplatePointDictionary patternPoints )
		{
			// Only controls lying wholly at this point count; none, several, or one that is not an
			// AngleConstraint each throws with the same message.
			List<TwoPointControl> angleControls = twoPointControls.GetAllControlsOnlyAtPoint( pointAtAngle.Id ).Where( c => c.ControlType == ControlPositionerType.Angle ).ToList();
			if ( !angleControls.Any() )
				throw new TemplatePointException( Resources.PathErrorNoAngleAtPoint, pointAtAngle );
			if ( angleControls.Count > 1 )
				throw new TwoPointControlException( Resources.PathErrorNoAngleAtPoint, angleControls[1] );
			AngleConstraint angleControl = angleControls.First() as AngleConstraint;
			if ( angleControl == null )
				throw new TwoPointControlException( Resources.PathErrorNoAngleAtPoint, angleControls.First() );

			List<TemplatePoint> connectedPoints = patternPoints.Values.Where( p => pointAtAngle.ConnectedPoints.Contains( p.Id ) ).ToList();
			if ( connectedPoints.Count < 2 )
				throw new TemplatePointException( Resources.PathErrorNotEnoughConnectedPoints, connectedPoints );
			foundDirection = false;

			// Whether each named neighbour carries its own angle decides the layout: chains on
			// both sides, on one side, or three points.
			bool hasP1TwoPointControls = twoPointControls.PointHasAngleControlAttached( angleControl.AdjacentPoint1 ),
				hasP2TwoPointControls = twoPointControls.PointHasAngleControlAttached( angleControl.AdjacentPoint2 );

			if ( hasP1TwoPointControls && hasP2TwoPointControls )
			{
				List<TemplatePoint> firstPath = TraverseAnglePath( pointAtAngle.Id, connectedPoints.First( p => p.Id == angleControl.AdjacentPoint1 ), twoPointControls, patternPoints ).ToList();
				IEnumerable<TemplatePoint> secondPath = TraverseAnglePath( pointAtAngle.Id, connectedPoints.First( p => p.Id == angleControl.AdjacentPoint2 ), twoPointControls, patternPoints );

				// The first branch comes back ordered outward, so branches [B, C] and [D, E] join
				// as C, B, the angle point, D, E.
				firstPath.Reverse();
				firstPath.Add( pointAtAngle );
				firstPath.AddRange( secondPath );
				foundDirection = CheckPath( firstPath, twoPointControls, out List<TemplatePoint> correctPath );
				if ( foundDirection )
					return correctPath;
				// When no direction is found the path is returned as built and foundDirection
				// stays false for the caller.
				firstPath.First().PathCounterparts.Add( firstPath.Last().Id );
				firstPath.Last().PathCounterparts.Add( firstPath.First().Id );
				return firstPath;
			}

			if ( hasP1TwoPointControls || hasP2TwoPointControls )
			{
				TemplatePoint start = hasP1TwoPointControls ? connectedPoints.First( p => p.Id == angleControl.AdjacentPoint1 ) : connectedPoints.First( p => p.Id == angleControl.AdjacentPoint2 );
				List<TemplatePoint> secondPath;
				List<TemplatePoint> firstPath = TraverseAnglePath( pointAtAngle.Id, start, twoPointControls, patternPoints ).ToList();

				firstPath.Reverse();
				TemplatePoint end = hasP1TwoPointControls ? connectedPoints.First( p => p.Id == angleControl.AdjacentPoint2 ) : connectedPoints.First( p => p.Id == angleControl.AdjacentPoint1 );
				firstPath.AddRange( new[] { pointAtAngle, end } );
				foundDirection = CheckPath( firstPath, twoPointControls, out secondPath );
				if ( foundDirection )
					return secondPath;
				firstPath.First().PathCounterparts.Add( firstPath.Last().Id );
				firstPath.Last().PathCounterparts.Add( firstPath.First().Id );
				return firstPath;
			}

			// A named neighbour missing from the connected points is replaced by the first or last
			// connected point for this check only; the fallback below throws instead.
			foundDirection = CheckPath( new List<TemplatePoint>() { connectedPoints.FirstOrDefault( p => p.Id == angleControl.AdjacentPoint1 ) ?? connectedPoints.First(), pointAtAngle, connectedPoints.FirstOrDefault( p => p.Id == angleControl.AdjacentPoint2 ) ?? connectedPoints.Last() }, twoPointControls, out List<TemplatePoint> pathPoints );
			if ( foundDirection )
				return pathPoints;

			TemplatePoint firstPoint = connectedPoints.FirstOrDefault( p => p.Id == angleControl.AdjacentPoint1 );
			TemplatePoint secondPoint = connectedPoints.FirstOrDefault( p => p.Id == angleControl.AdjacentPoint2 );
			if ( firstPoint == null || secondPoint == null )
				throw new TemplatePointException( Resources.PathErrorNotEnoughConnectedPoints, connectedPoints );
			List<TemplatePoint> fallbackPath = new List<TemplatePoint>() { firstPoint, pointAtAngle, secondPoint };
			fallbackPath.First().PathCounterparts.Add( fallbackPath.Last().Id );
			fallbackPath.Last().PathCounterparts.Add( fallbackPath.First().Id );
			return fallbackPath;

		}

		/// <summary>
		/// Orients the path by the number of controls ending at each end. An end with exactly two
		/// becomes the start, the first end winning a tie; with counts 1 and 0 the end with none
		/// starts. Counts (0, 1) keep the order, (1, 0) reverse it, and (1, 1) or (0, 0) return
		/// false.
		/// </summary>
		private static bool CheckPath( List<TemplatePoint> points, TwoPointControlCollection twoPointControls, out List<TemplatePoint> pathPoints )
		{
			pathPoints = points;
			int firstCount = twoPointControls.GetControlsEndingAtPoint( points.First().Id ).Count();
			int lastCount = twoPointControls.GetControlsEndingAtPoint( points.Last().Id ).Count();
			if ( firstCount == 2 && lastCount == 2 )
				return true;
			if ( firstCount == 2 )
				return true;
			if ( lastCount == 2 )
			{
				// pathPoints is the same list as points, so the caller's list is reversed too.
				pathPoints.Reverse();
				return true;
			}

			if ( firstCount == 1 && lastCount == 0 )
			{
				pathPoints.Reverse();
				return true;
			}
			if ( lastCount == 1 && firstCount == 0 )
				return true;
			return false;
		}

		/// <summary>
		/// At each angle point the neighbour not just come from is next. The list starts with
		/// startPointNeighbor and ends with, inclusively, the first point lacking an angle, the
		/// start point, or a point already visited.
		/// </summary>
		private static IEnumerable<TemplatePoint> TraverseAnglePath( Guid startPointId, TemplatePoint startPointNeighbor, TwoPointControlCollection twoPointControls, TemplatePointDictionary patternPoints )
		{
			List<TemplatePoint> path = new List<TemplatePoint>();
			Guid psi = startPointId;
			TemplatePoint pso = startPointNeighbor;
			AngleConstraint currentAngleControl = (AngleConstraint)twoPointControls.GetAllControlsOnlyAtPoint( pso.Id ).FirstOrDefault( c => c.ControlType == ControlPositionerType.Angle );
			if ( currentAngleControl == null )
				throw new TemplatePointException( Resources.PathErrorAngleNotFound, startPointNeighbor );
			path.Add( pso );
			Guid nextID = currentAngleControl.AdjacentPoint1 == psi ? currentAngleControl.AdjacentPoint2 : currentAngleControl.AdjacentPoint1;

			// Follows the chain while each next point has its own angle; the first point without
			// one, or a point already reached, closes the path.
			while ( twoPointControls.PointHasAngleControlAttached( nextID ) && nextID != startPointId && path.All( p => p.Id != nextID ) )
			{
				if ( pso != null )
					psi = pso.Id;
				pso = patternPoints[nextID];
				path.Add( pso );
				currentAngleControl = (AngleConstraint)twoPointControls.GetAllControlsOnlyAtPoint( pso.Id ).FirstOrDefault( c => c.ControlType == ControlPositionerType.Angle );
				if ( currentAngleControl == null )
					throw new System.Data.NoNullAllowedException( Resources.PathErrorAngleNotFound );
				nextID = currentAngleControl.AdjacentPoint1 == psi ? currentAngleControl.AdjacentPoint2 : currentAngleControl.AdjacentPoint1;
			}
			path.Add( patternPoints[nextID] );
			return path;
		}

		/// <summary>
		/// Returns new positions for interior ids only. The first and last EvaluatedPoints entries
		/// act as the reckoned ends; the transform moves the reckoned start to the origin, scales,
		/// rotates by the angle between the two chords, and moves to the real start.
		/// </summary>
		internal static Dictionary<Guid, Point2d> TransformPathPoints( TemplatePathResult result, TemplatePointDictionary nonPathPoints, out TemplatePoint newPathEndPoint )
		{
			TemplatePoint start = nonPathPoints[ result.PathStart ];
			newPathEndPoint = nonPathPoints[ result.PathEnd ];
			// An unspecified end with a horizontal or vertical positioner is replaced by the
			// Closer candidate at the net distance from start when that distance exceeds the X or
			// Y gap.
			if ( !result.EndSpecified && newPathEndPoint.Positioners.NonPathCount != 0 )
			{
				switch ( newPathEndPoint.Positioners.GetTypeOfOnlyNonPathPositioner() )
				{
					case ControlPositionerType.Horizontal:
					{
						double minDist = Math.Abs( newPathEndPoint.X - start.X );
						if ( result.NetDistance > minDist )
							newPathEndPoint = newPathEndPoint.With( EngineUtilities.GetPositionFromHorizontalAndDistance( newPathEndPoint, minDist, result.NetDistance, start, start, start.X < newPathEndPoint.X ).Closer );
					}
					break;
					case ControlPositionerType.Vertical:
					{
						double minDist = Math.Abs( newPathEndPoint.Y - start.Y );
						if ( result.NetDistance > minDist )
							newPathEndPoint = newPathEndPoint.With( EngineUtilities.GetPositionFromVerticalAndDistance( newPathEndPoint, minDist, result.NetDistance, start, start, start.Y < newPathEndPoint.Y ).Closer );
					}
					break;
				}
			}
			double newNetDist = start.DistanceTo( newPathEndPoint );
			Point2d evaluatedPointsStart = result.EvaluatedPoints.First().Value;
			double angleDelta = EngineUtilities.GetNetAngleChange( evaluatedPointsStart, result.EvaluatedPoints.Last().Value, start, newPathEndPoint );
			// A reckoned net distance of 10 against a real distance of 5 gives 0.5, halving every
			// interior offset from the start.
			double scaleFactor = newNetDist / result.NetDistance;
			Dictionary<Guid, Point2d> newPoints = new Dictionary<Guid, Point2d>();
			Transform2d trans = new Transform2d();
			trans.Translate( -evaluatedPointsStart );
			trans.Scale( scaleFactor );
			trans.Rotate( angleDelta );
			trans.Translate( start );
			foreach ( Guid id in result.InteriorPathPoints )
			{
				Point2d point = result.EvaluatedPoints[ id ];
				newPoints.Add( id, trans.Transform( point ) );
			}

			return newPoints;
		}
	}
}
