/*
 * Aligns a design's cut paths to the fiducial marks found on the table. ProcessFiducials pairs the
 * detected marks with the design's marks, removes or reports mismatched ones, and returns a
 * ProcessedFiducialResult whose valid design and editor lists are index-aligned. One of the three
 * GetTableEntitiesOn methods then maps the stored cut paths using that pairing: a single affine or
 * homography for rigid material, a searched rotation plus translation for strict material, or a
 * per-triangle affine warp over a Delaunay mesh of the design marks for flexible material. The
 * design marks and cut paths are set at construction and shared by every call, while the triangle
 * helpers are static and work only on the lists passed to them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Vision.OpenCVUtilities;
using OpenCvSharp;
using Point2d = Quaneren.Core.Geometry.Point2d;
using Rect = OpenCvSharp.Rect;

namespace Quaneren.Vision.ImageProcessing
{
	public class DesignNester
	{
		public const double DistanceFromEstimateToleranceFactor = 8;

		/// <summary>
		/// Design marks in the order that every index-based step relies on; ProcessFiducials
		/// filters this list and the ordered image list by the same indices.
		/// </summary>
		public IReadOnlyList<FiducialLocation> DesignFiducials { get; }
		
		#region Fields

		/// <summary>
		/// Cut paths in design coordinates; they are only read, and each GetTableEntitiesOn call
		/// builds a new EntityCollection from them.
		/// </summary>
		private readonly EntityCollection _designCutPaths;
		/// <summary>
		/// A single converter shared by all instances, used to turn a ContinuousEntity into bezier
		/// groups before warping.
		/// </summary>
		private static readonly EntityToBezierConverter _bezierGroupConverter = new EntityToBezierConverter();
		
		#endregion // Fields
		
		#region Constructor

		public DesignNester(IReadOnlyList<FiducialLocation> designFiducials, EntityCollection designCutPaths)
		{
			DesignFiducials = designFiducials;
			_designCutPaths = designCutPaths;
		}
		
		#endregion // Constructor

		#region Fiducial Matching

		/// <summary>
		/// Tries matching strategies in order. When both lists hold exactly one master mark, the
		/// master-based matcher runs directly; otherwise the matcher is asked to locate the image
		/// master itself. If that also fails, a location-only PointMatcher pairs the points, and
		/// its matched points are wrapped as non-master locations with an empty unmapped list and a
		/// false final flag.
		/// </summary>
		public static PointMatchResult CalculateMatchingPoints(IReadOnlyList<FiducialLocation> designPoints, IReadOnlyList<FiducialLocation> imagePoints,  int minimumRequiredFiducials)
		{
			if (designPoints.Count(p => p.IsMaster) == 1 && imagePoints.Count(p => p.IsMaster) == 1)
			{
				return VectorPointMatcher.MatchPoints(designPoints, imagePoints, minimumRequiredFiducials);
			}

			if (VectorPointMatcher.FindImageMasterAndMatchPoints(designPoints, imagePoints, minimumRequiredFiducials, out var result))
			{
				return result;
			}

			PointMatcher matcher = new PointMatcher(designPoints.Select(p => p.Location).ToList(), imagePoints.Select(p => p.Location).ToList());
			matcher.MatchPoints();

			return new PointMatchResult(matcher.MatchedImagePoints.Select(p => new FiducialLocation(p,false)).ToList(),new KeyValuePair<int, Point2d>[0],false);
		}

		/// <summary>
		/// Fits one transform that maps design points to table points, pairing them by index.
		/// Exactly three pairs give an exact affine map; any other count goes to a homography
		/// fitted over all pairs with the plain least-squares method, so no pair is rejected.
		/// Unequal counts return a default-constructed Transform2d.
		/// </summary>
		private static Transform2d TransformFromTablePoints(IEnumerable<Point2d> pdfPoints,
			IEnumerable<Point2d> tablePoints)
		{
			var srcPoints = pdfPoints.Select(p => new OpenCvSharp.Point2d(p.X,p.Y)).ToList();
			var destPoints = tablePoints.Select(p => new OpenCvSharp.Point2d(p.X, p.Y)).ToList();

			if (destPoints.Count != srcPoints.Count)
			{
				return new Transform2d();
			}

			var matrix = destPoints.Count == 3
				? Cv2.GetAffineTransform(srcPoints.Select(p => new Point2f((float)p.X, (float)p.Y)),
					destPoints.Select(p => new Point2f((float)p.X, (float)p.Y)))
				: Cv2.FindHomography(srcPoints, destPoints, HomographyMethods.None);

			return Vision.OpenCVUtilities.CvUtilities.TransformFromMat(matrix);
		}
		
		/// <summary>
		/// Finds a rotation plus translation, with no scale or shear, by brute-force search. The
		/// per-pair offsets and the pairwise angle differences give a min–max range for each
		/// parameter. Each range is cut into 9 steps and extended by 2 steps on both sides, so
		/// there are 14 values per axis and 14³ = 2744 candidates, each scored by summed squared
		/// distance to the editor points.
		/// </summary>
		private static Transform2d TransformFromTablePointStrict(IReadOnlyList<Point2d> designPoints, IReadOnlyList<Point2d> editorPoints, out double transformRotation)
		{
			const int AttemptDivisor = 10;
			const int AttemptMargin = 2;

			transformRotation = 0;
			if (designPoints.Count != editorPoints.Count)
			{
				return new Transform2d();
			}

			double minOffsetX = double.PositiveInfinity;
			double maxOffsetX = double.NegativeInfinity;
			double minOffsetY = double.PositiveInfinity;
			double maxOffsetY = double.NegativeInfinity;

			for (var i = 0; i < designPoints.Count; i++)
			{
				// Example: design (0,0) paired with editor (3,1) gives offsets 3 and 1; the min
				// and max over all pairs bound the translation search.
				double xOffset = editorPoints[i].X - designPoints[i].X;
				minOffsetX = Math.Min(minOffsetX, xOffset);
				maxOffsetX = Math.Max(maxOffsetX, xOffset);

				double yOffset = editorPoints[i].Y - designPoints[i].Y;
				minOffsetY = Math.Min(minOffsetY, yOffset);
				maxOffsetY = Math.Max(maxOffsetY, yOffset);
			}

			double minRotation = double.PositiveInfinity;
			double maxRotation = double.NegativeInfinity;

			for (var i = 1; i < designPoints.Count; i++)
			{
				// The angle from point 0 to point i in editor space, minus the same angle in
				// design space. Point 0 is the pivot, so this loop starts at 1.
				double rot = (editorPoints[i] - editorPoints[0]).Angle - (designPoints[i] - designPoints[0]).Angle;

				// Wraps the difference into [-π, π], so a pair near the ±π seam such as 3.1 −
				// (−3.1) = 6.2 becomes about −0.08 instead of widening the range.
				if (Math.Abs(rot) > Math.PI)
				{
					rot = rot - (2*Math.PI)*Math.Sign(rot);
				}

				minRotation = Math.Min(minRotation, rot);
				maxRotation = Math.Max(maxRotation, rot);
			}
			
			Transform2d bestTransform = new Transform2d();
			double bestScore = double.PositiveInfinity;

			// Example: offsets spanning 0 to 9 give dx = 1, so offsetX runs from −2 to 11. When
			// all pairs agree, the step is 0 and every candidate uses the same offset.
			double dx = (maxOffsetX - minOffsetX) / (AttemptDivisor - 1);
			double dy = (maxOffsetY - minOffsetY) / (AttemptDivisor - 1);
			double dRot = (maxRotation - minRotation) / (AttemptDivisor - 1);

			for (int i = -AttemptMargin; i < AttemptDivisor + AttemptMargin; i++)
			{
				var offsetX = minOffsetX + i * dx;
				for (int j = -AttemptMargin; j < AttemptDivisor + AttemptMargin; j++)
				{
					var offsetY = minOffsetY + j * dy;
					for (int k = -AttemptMargin; k < AttemptDivisor + AttemptMargin; k++)
					{
						double rot = minRotation + k * dRot;
						Transform2d transform = new Transform2d();
						transform.Rotate(rot);
						transform.Translate(offsetX, offsetY);
						// pointIndex is captured by the Sum lambda and advanced per element, which
						// pairs each transformed point with the editor point at the same index. It
						// relies on Sum visiting points in order and is reset for every candidate.
						int pointIndex = 0;
						var score = transform
							.Transform(designPoints)
							.Sum(point => (editorPoints[pointIndex++] - point).AbsSquared());

						// Strict less-than keeps the first candidate in loop order when scores
						// tie.
						if (score < bestScore)
						{
							bestScore = score;
							bestTransform = transform;
							transformRotation = rot;
						}
					}
				}
			}

			return bestTransform;
		}

		/// <summary>
		/// Builds a Delaunay triangulation of the design marks with OpenCV's Subdiv2D and returns
		/// each triangle as three of the caller's own points, so later IndexOf lookups find them.
		/// Points are shifted so the minimum corner sits at the origin, because the subdivision
		/// rectangle starts at (0,0); the +1 on width and height keeps the ceiling-rounded maximum
		/// inside it. An empty list throws from Min before any work is done.
		/// </summary>
		public static IEnumerable<List<Point2d>> GetDelaunayTriangles(IReadOnlyList<Point2d> designFiducials)
		{
			int minX = (int) Math.Floor(designFiducials.Min(pt => pt.X));
			int minY = (int) Math.Floor(designFiducials.Min(pt => pt.Y));
			int maxX = (int) Math.Ceiling(designFiducials.Max(pt => pt.X));
			int maxY = (int) Math.Ceiling(designFiducials.Max(pt => pt.Y));

			List<List<Point2d>> returnValue = new List<List<Point2d>>();

			using (Subdiv2D subdiv = new Subdiv2D())
			{
				Rect rect = new Rect(0,0,(maxX-minX+1),(maxY-minY+1));
				
				subdiv.InitDelaunay(rect);

				foreach (var fiducial in designFiducials)
				{
					// Points are inserted as floats and lose precision, which the 0.001 tolerance
					// in the lookup below absorbs.
					var pt = new Point2f((float) fiducial.X - minX, (float) fiducial.Y - minY);
					subdiv.Insert(pt);
				}

				var triangleList = subdiv.GetTriangleList();

				// Each entry holds three x,y pairs in shifted float coordinates; adding minX and
				// minY back returns them to design space.
				foreach (var triangleVector in triangleList)
				{
					try
					{
						// If any vertex is not within 0.001 of an input mark, such as a vertex of
						// the subdivision's surrounding frame, First throws
						// InvalidOperationException and the catch below drops that triangle.
						var point1 = designFiducials.First(p =>
							p.IsWithinCircle(new Point2d(triangleVector[0] + minX, triangleVector[1] + minY), 0.001));
						var point2 = designFiducials.First(p =>
							p.IsWithinCircle(new Point2d(triangleVector[2] + minX, triangleVector[3] + minY), 0.001));
						var point3 = designFiducials.First(p =>
							p.IsWithinCircle(new Point2d(triangleVector[4] + minX, triangleVector[5] + minY), 0.001));

						List<Point2d> list = new List<Point2d> {point1, point2, point3};

						returnValue.Add(list);
					}
					catch (InvalidOperationException)
					{
					}
				}
			}

			return returnValue;
		}

		/// <summary>
		/// The weights are rounded to 6 decimals before the sign test, so points on an edge or a
		/// hair outside still count as contained. Triangles with fewer than 3 points or near-zero
		/// area never contain anything.
		/// </summary>
		private static bool TriangleContainsPoint(List<Point2d> triangle, Point2d point)
		{
			if (triangle.Count < 3)
			{
				return false;
			}
			
			// Calculate the barycentric coordinates of the point
			double denominator = (triangle[1].Y - triangle[2].Y) * (triangle[0].X - triangle[2].X) + (triangle[2].X - triangle[1].X) * (triangle[0].Y - triangle[2].Y);

			//Skip degenerate triangles
			if (Math.Abs(denominator) < .000001)
			{
				return false;
			}
			
			double alpha = ((triangle[1].Y - triangle[2].Y) * (point.X - triangle[2].X) + (triangle[2].X - triangle[1].X) * (point.Y - triangle[2].Y)) / denominator;
			double beta = ((triangle[2].Y - triangle[0].Y) * (point.X - triangle[2].X) + (triangle[0].X - triangle[2].X) * (point.Y - triangle[2].Y)) / denominator;
			// The three weights sum to 1, so gamma follows from the other two. Example: triangle
			// (0,0),(1,0),(0,1) and point (0.25,0.25) give denominator 1, alpha 0.5, beta 0.25 and
			// gamma 0.25.
			double gamma = 1 - alpha - beta;

			//Tests the barycentric coordinates to determine if the point is inside the triangle
			return Math.Round(alpha, 6) >= 0 && Math.Round(beta, 6) >= 0 && Math.Round(gamma, 6) >= 0;
		}

		/// <summary>
		/// Distance from a point to a triangle's outline: the smallest of the three vertex
		/// distances and the perpendicular distances to the edges the point projects onto. It is
		/// used only to choose the nearest triangle for a point outside the mesh.
		/// </summary>
		private static double TrianglePointDistance(List<Point2d> triangle, Point2d point)
		{
			double LineToPointDistance(Point2d endA, Point2d endB, Point2d pt)
			{
				Point2d ap = endB - endA;
				Point2d ac = pt - endA;
				double dotProduct = ap.Dot(ac);
				double squaredLength = ap.X*ap.X + ap.Y*ap.Y;
				// t is the point's projection onto the edge as a fraction of the edge length.
				// Outside 0..1 the foot lies off the segment, so that edge is skipped and the
				// vertex distances cover the case.
				double t = dotProduct / squaredLength;
				if (t < 0 || t > 1)
				{
					return double.PositiveInfinity;
				}

				(var A, var B, var C) = CoefficientsFromEndPoints(endA,endB);
				// Point-to-line distance |Ax+By+C|/√(A²+B²), using the line through both ends of
				// the edge.
				return Math.Abs(A * pt.X + B * pt.Y + C) / Math.Sqrt(A * A + B * B);
			}
			
			if (triangle.Count < 3)
			{
				return double.PositiveInfinity;
			}

			double distance = double.PositiveInfinity;

			for (int i = 0; i < 3; i++)
			{
				distance = Math.Min(distance,LineToPointDistance(triangle[i],triangle[(i+1) % 3],point));
				distance = Math.Min(distance, triangle[i].DistanceTo(point));
			}

			return distance;
		}
		
		/// <summary>
		/// Pairs each design triangle with the table triangle made of the editor points at the same
		/// indices, which relies on the two fiducial lists being index-aligned. A triangle with a
		/// vertex not found in designFiducials yields fewer than three points and is left out; with
		/// duplicate marks, IndexOf takes the first.
		/// </summary>
		private static TriangleMap CreateTriangleMap(IEnumerable<List<Point2d>> triangles, IReadOnlyList<Point2d> designFiducials, IReadOnlyList<Point2d> tableFiducials)
		{
			TriangleMap returnValue = new TriangleMap();

			foreach (var triangle in triangles)
			{
				List<Point2d> destTriangle = new List<Point2d>();

				foreach (var point2D in triangle)
				{
					var index = designFiducials.IndexOf(point2D);

					if (index > -1)
					{
						destTriangle.Add(tableFiducials[index]);
					}
				}

				if (destTriangle.Count == 3)
				{
					returnValue[triangle] = destTriangle;
				}
			}

			return returnValue;
		}

		/// <summary>
		/// Returns the first triangle that contains the point, or else the triangle nearest by
		/// TrianglePointDistance, so points outside the mesh are warped by the closest triangle's
		/// map. It returns null only when the collection is empty or no distance is below infinity.
		/// </summary>
		private static List<Point2d> TriangleForPoint(Point2d point, IReadOnlyCollection<List<Point2d>> triangles)
		{
			var returnValue = triangles.FirstOrDefault(t => TriangleContainsPoint(t, point));

			if (returnValue == null)
			{
				double closest = double.PositiveInfinity;

				foreach (var triangle in triangles)
				{
					var distance = TrianglePointDistance(triangle, point);
					if (distance<closest)
					{
						closest = distance;
						returnValue = triangle;
					}
				}
			}
			return returnValue;
		}

		/// <summary>
		/// Warps a single point by finding its triangle among the map's keys and applying the exact
		/// affine map from that key triangle to its value triangle. The affine matrix is recomputed
		/// on every call, and the point is returned unchanged when no triangle is found.
		/// </summary>
		private static Point2d TransformPointUsingTriangles(Point2d point, TriangleMap triangleMap)
		{
			var tableTriangle = TriangleForPoint(point, triangleMap.Keys);

			if (tableTriangle == null)
			{
				return point;
			}

			if (!triangleMap.TryGetValue(tableTriangle, out var designTriangle))
			{
				return point;
			}

			var src = CvUtilities.ConvertPointsToOpenCv(tableTriangle);
			var dst = CvUtilities.ConvertPointsToOpenCv(designTriangle);
			
			return CvUtilities.TransformFromMat(Cv2.GetAffineTransform(src, dst)).Transform(point);
		}

		/// <summary>
		/// Only the two end points move, so a line crossing several triangles stays straight rather
		/// than following the piecewise warp.
		/// </summary>
		private static LineEntity TransformLineUsingTriangles(LineEntity line, TriangleMap triangleMap)
		{
			var pointA = TransformPointUsingTriangles(line.A, triangleMap);
			var pointB = TransformPointUsingTriangles(line.B, triangleMap);

			return line.WithGeometry(new Line2d(pointA, pointB));
		}

		private static PolyEntity TransformPolyLineUsingTriangles(PolyEntity poly, TriangleMap triangleMap)
		{
			var polyPoints = poly.Points.Select(point => TransformPointUsingTriangles(point, triangleMap)).ToList();
			return poly.With(null, null, new Poly2d(polyPoints));
		}

		/// <summary>
		/// All four control points, handles included, go through the same point warp, so a handle
		/// may fall in a different triangle than its anchor.
		/// </summary>
		private static BezierEntity TransformBezierUsingTriangles(BezierEntity bezier, TriangleMap triangleMap)
		{
			var geometry = bezier.Geometry;
			var pointA = TransformPointUsingTriangles(geometry.Start, triangleMap);
			var pointB = TransformPointUsingTriangles(geometry.StartHandle, triangleMap);
			var pointC = TransformPointUsingTriangles(geometry.EndHandle, triangleMap);
			var pointD = TransformPointUsingTriangles(geometry.End, triangleMap);
			var newBezier = new Bezier2d(pointA, pointB, pointC, pointD);

			return bezier.WithGeometry(newBezier);
		}

		/// <summary>
		/// Rectangles come back as polylines because a warped rectangle is generally no longer
		/// axis-aligned; the rectangle's other properties are copied onto the new PolyEntity.
		/// </summary>
		private static PolyEntity TransformRectangleUsingTriangles(RectangleEntity rectangle, TriangleMap triangleMap)
		{
			var polyPoints = rectangle.AsPoly.Geometry.Select(p => TransformPointUsingTriangles(p, triangleMap));
			return new PolyEntity(rectangle.Layer, rectangle.SecondaryLayers, polyPoints, rectangle.Seam, rectangle.DynamicEntities, rectangle.ExtensionStyles, rectangle.Order, rectangle.PersistentId, rectangle.PartTemplateId, rectangle.ExcludeFromPerimeter);
		}

		/// <summary>
		/// Warps each curve's control points and starts every curve at the previous curve's warped
		/// end, so the path stays joined. Because neighbouring points may use different triangle
		/// maps, the tangent can break at a join. Where the incoming and outgoing angles differ by
		/// more than 0.001 rad, the previous end handle and the next start handle are rotated by
		/// half the difference about the join. Each curve is added one step late, after that
		/// adjustment, and the last one is added after the loop.
		/// </summary>
		private static BezierGroupEntity TransformBezierGroupUsingTriangles(BezierGroupEntity bezierGroup, TriangleMap triangleMap)
		{
			var curves = new List<Bezier2d>();
			Bezier2d currCurve = null;
			var currPoint = TransformPointUsingTriangles(bezierGroup.Start,triangleMap);

			foreach (var c in bezierGroup.Geometry.Curves.Cast<Bezier2d>())
			{
				var startHandle = TransformPointUsingTriangles(c.StartHandle, triangleMap);
				var endHandle = TransformPointUsingTriangles(c.EndHandle, triangleMap);
				var end = TransformPointUsingTriangles(c.End, triangleMap);

				if (currCurve == null)
				{
					currCurve = new Bezier2d(currPoint,startHandle,endHandle,end);
				}
				else
				{
					var angle1 = currCurve.TangentAtEnd().Angle;
					var angle2 = (startHandle - currPoint).Unit().Angle;

					// For angles near ±π on opposite sides of the seam, 2π is added to the
					// negative one. Example: angle1 3.1 and angle2 −3.1 become 3.1 and 3.18, a gap
					// of about 0.08 instead of 6.2.
					if (Math.Sign(angle1) != Math.Sign(angle2) && Math.Abs(angle1) > Math.PI/2 && Math.Abs(angle2) > Math.PI/2 )
					{
						if (Math.Sign(angle1) < 0)
						{
							angle1 += Math.PI * 2;
						}
						else
						{
							angle2 += Math.PI * 2;
						}
					}
					if (Math.Abs(angle1 - angle2) > .001)
					{
						var half = (angle1 - angle2) / 2d;
						var newEndHandle = currCurve.EndHandle.RotateAbout(currCurve.End, -half);
						curves.Add(currCurve.WithEndHandle(newEndHandle));

						startHandle = startHandle.RotateAbout(currPoint, half);
					}
					else
					{
						curves.Add(currCurve);
					}

					currCurve = new Bezier2d(currPoint,startHandle,endHandle,end);
				}

				currPoint = end;
			}
			
			curves.Add(currCurve);

			return bezierGroup.WithGeometry(new BezierGroup2d(curves));
		}

		/// <summary>
		/// Dispatches on entity type. Cases are tested in order, so an entity matching more than
		/// one pattern takes the first. A ContinuousEntity is converted to bezier groups and only
		/// the first group is warped; First throws if the converter yields none. Types not listed
		/// are returned unchanged.
		/// </summary>
		public static Entity TransformEntityUsingTriangles(Entity entity, TriangleMap triangleMap)
		{
			switch (entity)
			{
				case LineEntity line:
					return TransformLineUsingTriangles(line, triangleMap);
				case BezierEntity bezier:
					return TransformBezierUsingTriangles(bezier, triangleMap);
				case RectangleEntity rect:
					return TransformRectangleUsingTriangles(rect, triangleMap);
				case PolyEntity poly:
					return TransformPolyLineUsingTriangles(poly, triangleMap);
				case BezierGroupEntity bezGroup:
					return TransformBezierGroupUsingTriangles(bezGroup, triangleMap);
				case PointEntity point:
					return point.WithCenter(TransformPointUsingTriangles(point.Center, triangleMap));
				case ContinuousEntity continuousEntity:
					var bezGroups = _bezierGroupConverter.Convert(entity).Cast<BezierGroupEntity>();
					var bezGroupsTransform = bezGroups.First();

					return TransformBezierGroupUsingTriangles(bezGroupsTransform, triangleMap);
				default:
					return entity;
			}
		}

		/// <summary>
		/// Flexible material: triangulates the valid design marks and warps every cut path point by
		/// point through the triangle each point falls in. The reported rotation is 0.
		/// </summary>
		public TransformedEntityCollection GetTableEntitiesOnFlexibleMaterial(ProcessedFiducialResult result)
		{
			var triangles = GetDelaunayTriangles(result.ValidDesignFiducials.Select(l => l.Location).ToList());
			var triangleMap = CreateTriangleMap(triangles,result.ValidDesignFiducials.Select(l => l.Location).ToList(), result.ValidEditorFiducials.Select(l => l.Location).ToList());
			return new TransformedEntityCollection(new EntityCollection(_designCutPaths.Select(e => TransformEntityUsingTriangles(e, triangleMap))), 0);
		}

		/// <summary>
		/// Rigid material: one transform fitted over all valid pairs is applied to every cut path.
		/// The reported rotation is 0.
		/// </summary>
		public TransformedEntityCollection GetTableEntitiesOnRigidMaterial(ProcessedFiducialResult result)
		{
			var transform = TransformFromTablePoints(result.ValidDesignFiducials.Select(l => l.Location).ToList(), result.ValidEditorFiducials.Select(l => l.Location).ToList());

			return new TransformedEntityCollection(new EntityCollection(_designCutPaths.GetTransformedEntities(transform)), 0);
		}

		/// <summary>
		/// Strict material: rotation and translation only, with the searched rotation passed on in
		/// the result.
		/// </summary>
		public TransformedEntityCollection GetTableEntitiesOnStrictMaterial(ProcessedFiducialResult processResult)
		{
			var transform = TransformFromTablePointStrict(
			processResult.ValidDesignFiducials.Select(l => l.Location).ToList(),
			processResult.ValidEditorFiducials.Select(l => l.Location).ToList(),out var transformRotation);

			return new TransformedEntityCollection(new EntityCollection(_designCutPaths.GetTransformedEntities(transform)), transformRotation);
		}

		/// <summary>
		/// Matches the detected marks to the design, then splits them into kept pairs and errors.
		/// With a master match, the unmapped design indices are the outliers. Otherwise
		/// OutlierProcessor supplies outlier indices and an average offset. A null list gives full
		/// success when every design mark has a valid image location, the four-mark quadrant
		/// fallback when both lists hold four, and failure in all other cases.
		/// </summary>
		public ProcessedFiducialResult ProcessFiducials(IReadOnlyList<FiducialLocation> fiducialList, int minimumRequiredFiducials)
		{
			// With no detected marks, the method fails at once without running any matcher.
			if (fiducialList.Count == 0)
			{
				return ProcessedFiducialResult.FailedResult;
			}

			var results = CalculateMatchingPoints(DesignFiducials, fiducialList, minimumRequiredFiducials);
			var orderedImageLocations = results.OrderedFiducialLocations;

			IReadOnlyList<int> outlierIndices;
			IReadOnlyList<FiducialError> errors;

			if (results.UsesMaster)
			{
				outlierIndices = results.UnmappedPoints.Select(p => p.Key).ToList();
				errors = GetMasterErrors(results);
			}
			else
			{
				(outlierIndices,var averageOffset) = OutlierProcessor.FindOutliers(DesignFiducials.Select(l => l.Location).ToList(), orderedImageLocations.Select(l => l.Location).ToList());
				if (outlierIndices == null)
				{
					if (orderedImageLocations.Count == DesignFiducials.Count)
					{

						if (orderedImageLocations.All(p => p.Location != Point2d.InvalidPoint))
						{
							//Known Values, no FiducialError to report
							return new ProcessedFiducialResult(true, DesignFiducials, orderedImageLocations, null);
						}
					}

					if (DesignFiducials.Count == 4 && orderedImageLocations.Count == 4)
					{
						return ProcessFourFiducials(orderedImageLocations, minimumRequiredFiducials);
					}

					return ProcessedFiducialResult.FailedResult;
				}

				errors = GetErrors(orderedImageLocations, outlierIndices, averageOffset);
			}
			
			// Filtering both lists by the same indices keeps them aligned. Success needs at least
			// minimumRequiredFiducials pairs and equal counts.
			var workingDesignFiducials = DesignFiducials.Where((t, i) => !outlierIndices.Contains(i)).ToList();
			var workingImageResults = orderedImageLocations.Where((t, i) => !outlierIndices.Contains(i)).ToList();

			if (workingDesignFiducials.Count >= minimumRequiredFiducials && workingDesignFiducials.Count == workingImageResults.Count)
			{
				return new ProcessedFiducialResult(true, workingDesignFiducials, workingImageResults, errors);
			}

			return new ProcessedFiducialResult(false, workingDesignFiducials, workingImageResults, errors);
		}

		/// <summary>
		/// Each unmapped design point becomes an UnMappedDesign error at the point stored with it.
		/// </summary>
		private static IReadOnlyList<FiducialError> GetMasterErrors(PointMatchResult result)
		{
			return result.UnmappedPoints.Select(pair => new FiducialError(pair.Value, FiducialErrorType.UnMappedDesign))
				.ToList();
		}

		/// <summary>
		/// When four marks are expected, four are ordered and exactly one is an outlier, this first
		/// tries to estimate the missing mark. Only if that gives no usable point are per-index
		/// errors built. A design mark with no image point is UnMappedDesign and one paired with a
		/// wrong image point is MisMapped, both placed at the offset design location. An index past
		/// the design list but within the image list is UnMappedEditor.
		/// </summary>
		private IReadOnlyList<FiducialError> GetErrors(IReadOnlyList<FiducialLocation> orderedEditorFiducials, IReadOnlyList<int> outlierIndices, Point2d averageOffset)
		{
			List<FiducialError> returnValue = new List<FiducialError>();

			if (DesignFiducials.Count == 4 && orderedEditorFiducials.Count == 4 && outlierIndices.Count == 1)
			{
				var error = GuessFourthFiducialLocation(orderedEditorFiducials.Select(l => l.Location).ToList());

				if (error.Location != Point2d.InvalidPoint)
				{
					returnValue.Add(error);
				}
			}

			if (returnValue.Count == 0)
			{
				// Indices are walked from last to first, so the errors come out in reverse index
				// order.
				for (int i = outlierIndices.Count - 1; i >= 0; i--)
				{
					var pointIndex = outlierIndices[i];

					if (pointIndex < DesignFiducials.Count && pointIndex < orderedEditorFiducials.Count)
					{
						// Expected table position; for example, design mark (10,20) with average
						// offset (2,−1) gives (12,19).
						var location = DesignFiducials[pointIndex].Location + averageOffset;

						if (orderedEditorFiducials[pointIndex].Location == Point2d.InvalidPoint)
						{
							returnValue.Add(new FiducialError(location, FiducialErrorType.UnMappedDesign));
						}
						else
						{
							returnValue.Add(new FiducialError(location, orderedEditorFiducials[pointIndex].Location,
								FiducialErrorType.MisMapped));
						}
					}
					else if (pointIndex < orderedEditorFiducials.Count)
					{
						returnValue.Add(
							new FiducialError(orderedEditorFiducials[pointIndex].Location, FiducialErrorType.UnMappedEditor));
					}
				}
			}

			return returnValue;
		}

		/// <summary>
		/// Estimates where the single missing mark of four should be; goodFiducialIndex is the
		/// index of the one InvalidPoint entry, and any other input shape returns an InvalidPoint
		/// error. The image-to-design scale comes from the distances among the three present marks.
		/// Each present mark gets a circle whose radius is its design distance to the missing mark
		/// times that scale, and the three circles' intersections give the estimate.
		/// </summary>
		private FiducialError GuessFourthFiducialLocation(IReadOnlyList<Point2d> orderedEditorFiducials)
		{
			var goodFiducialIndex = orderedEditorFiducials.IndexOf(Point2d.InvalidPoint);
			
			if (DesignFiducials.Count != 4 || orderedEditorFiducials.Count != 4 || goodFiducialIndex<0 || orderedEditorFiducials.Count(p => p == Point2d.InvalidPoint)>1)
			{
				return new FiducialError(Point2d.InvalidPoint, FiducialErrorType.UnMappedDesign);
			}
				
			List<List<double>> designDistances = new List<List<double>>()
			{
				new List<double> { 0,0,0,0},
				new List<double> { 0,0,0,0},
				new List<double> { 0,0,0,0},
				new List<double> { 0,0,0,0},
			};

			// Symmetric matrix of design distances; the diagonal stays 0.
			for (int i = 0; i < DesignFiducials.Count; i++)
			{
				for (int j = i + 1; j < DesignFiducials.Count; j++)
				{
					designDistances[i][j] = DesignFiducials[i].Location.DistanceTo(DesignFiducials[j].Location);
					designDistances[j][i] = designDistances[i][j];
				}
			}
			
			// Pairs involving the missing mark stay infinite. They are skipped below, so the
			// infinity never enters a ratio.
			List<List<double>> imageDistances = new List<List<double>>()
			{
				new List<double> { 0,double.PositiveInfinity,double.PositiveInfinity,double.PositiveInfinity},
				new List<double> { double.PositiveInfinity,0,double.PositiveInfinity,double.PositiveInfinity},
				new List<double> { double.PositiveInfinity,double.PositiveInfinity,0,double.PositiveInfinity},
				new List<double> { double.PositiveInfinity,double.PositiveInfinity,double.PositiveInfinity,0},
			};

			for (int i = 0; i < orderedEditorFiducials.Count; i++)
			{
				if (i != goodFiducialIndex)
				{
					for (int j = i + 1; j < orderedEditorFiducials.Count; j++)
					{
						if (j != goodFiducialIndex)
						{
							imageDistances[i][j] = orderedEditorFiducials[i].DistanceTo(orderedEditorFiducials[j]);
							imageDistances[j][i] = imageDistances[i][j];
						}
					}
				}
			}

			List<double> goodFiducialRatio = new List<double>(4);
			
			for (int i = 0; i < orderedEditorFiducials.Count; i++)
			{
				if (i == goodFiducialIndex)
				{
					goodFiducialRatio.Add(double.PositiveInfinity);
					continue;
				}

				double totalRatios = 0;
				for (int j = 0; j < orderedEditorFiducials.Count; j++)
				{
					if (j == i || j == goodFiducialIndex)
					{
						continue;
					}

					totalRatios += imageDistances[i][j] / designDistances[i][j];
				}

				// Each present mark has two other present marks, hence the divide by 2. Example:
				// ratios 1.9 and 2.1 average to 2, so a design distance of 50 to the missing mark
				// gives radius 100.
				double averageRatio = totalRatios / 2;
				
				goodFiducialRatio.Add(designDistances[i][goodFiducialIndex] * averageRatio);
			}
		
			List<Circle2d> circles = new List<Circle2d>(3);
			
			for (int i = 0; i < orderedEditorFiducials.Count; i++)
			{
				if (i != goodFiducialIndex)
				{
					circles.Add(new Circle2d(orderedEditorFiducials[i], goodFiducialRatio[i], CircularDirection.Counterclockwise));
				}
			}

			// Intersects circles 0 with 1 and 1 with 2. If either pair has no intersection, no
			// estimate can be made.
			var firstToSecond = circles[0]
				.GetIntersectionTvals(circles[1], 0, ContinuousGeometry.IntersectionStyle.Loose)
				.Select(tVal => circles[0].AtT(tVal));
			
			var secondToThird = circles[1]
				.GetIntersectionTvals(circles[2], 0, ContinuousGeometry.IntersectionStyle.Loose)
				.Select(tVal => circles[1].AtT(tVal));

			var firstToSecondPoints = firstToSecond as Point2d[] ?? firstToSecond.ToArray();
			var secondToThirdPoints = secondToThird as Point2d[] ?? secondToThird.ToArray();
			if (!firstToSecondPoints.Any() || !secondToThirdPoints.Any())
			{
				return new FiducialError(Point2d.InvalidPoint, FiducialErrorType.UnMappedDesign);
			}

			// Picks the two intersections, one from each set, that lie closest together, which
			// discards the mirror solutions.
			int minFirst = -1;
			int minSecond = -1;
			double minPointDist = double.PositiveInfinity;
			
			foreach (var firstPoint in firstToSecondPoints)
			{
				foreach (var secondPoint in secondToThirdPoints)
				{
					var dist = firstPoint.DistanceTo(secondPoint);
					if (dist < minPointDist)
					{
						minFirst = Array.IndexOf(firstToSecondPoints, firstPoint);
						minSecond = Array.IndexOf(secondToThirdPoints, secondPoint);
						minPointDist = dist;
					}
				}
			}

			var firstToThird = circles[0]
				.GetIntersectionTvals(circles[2], 0, ContinuousGeometry.IntersectionStyle.Loose)
				.Select(tVal => circles[0].AtT(tVal));

			var firstToThirdPoints = firstToThird as Point2d[] ?? firstToThird.ToArray();
			if (!firstToThirdPoints.Any())
			{
				return new FiducialError(Point2d.InvalidPoint, FiducialErrorType.UnMappedDesign);
			}

			int minThird = -1;
			double minThirdDist = double.PositiveInfinity;
			
			// The intersection of circles 0 and 2 nearest to the chosen 0–1 point completes the
			// trio.
			foreach (var thirdPoint in firstToThirdPoints)
			{

				var dist = thirdPoint.DistanceTo(firstToSecondPoints[minFirst]);
				if (dist < minThirdDist)
				{
					minThird = Array.IndexOf(firstToThirdPoints, thirdPoint);
					minThirdDist = dist;
				}
			}

			// The estimate is the mean of the three chosen intersection points.
			return new FiducialError((firstToSecondPoints[minFirst] + firstToThirdPoints[minThird] + secondToThirdPoints[minSecond])/3, FiducialErrorType.UnMappedDesign);
		}


		/// <summary>
		/// Fallback for four expected marks when matching gave no outlier list. Each valid image
		/// mark is paired with the first design mark in the same quadrant around the centre of its
		/// own set's bounding box, so the pairing holds only while design and table keep their
		/// marks in the same quadrants.
		/// </summary>
		private ProcessedFiducialResult ProcessFourFiducials(IReadOnlyList<FiducialLocation> editorFiducials, int minimumRequiredFiducials)
		{
			List<FiducialLocation> matchedFiducials = editorFiducials.Where(p => p.Location != Point2d.InvalidPoint).ToList();
			
			// The method fails at once if there are fewer valid marks than required or more than
			// the design has.
			if (matchedFiducials.Count < minimumRequiredFiducials || matchedFiducials.Count > DesignFiducials.Count)
			{
				return ProcessedFiducialResult.FailedResult;
			}
			
			RectangularBounds designBounds = new RectangularBounds(DesignFiducials.Select(l => l.Location));
			RectangularBounds imageBounds = new RectangularBounds(matchedFiducials.Select(i => i.Location));

			List<FiducialLocation> orderedDesigns = new List<FiducialLocation>(matchedFiducials.Count);

			foreach (var imagePoint in matchedFiducials)
			{
				var relImagePoint = imagePoint.Location - imageBounds.Center;

				foreach (var designPoint in DesignFiducials)
				{
					var relDesignPoint = designPoint.Location - designBounds.Center;

					// If no design mark shares the quadrant, that image mark gets no partner, and
					// the result is reported as failed.
					if (Math.Sign(relImagePoint.X) == Math.Sign(relDesignPoint.X) && Math.Sign(relImagePoint.Y) == Math.Sign(relDesignPoint.Y))
					{
						orderedDesigns.Add(designPoint);
						break;
					}
				}
			}
			
			// Success only when every valid image mark found a quadrant partner; the two lists are
			// index-aligned by construction.
			return new ProcessedFiducialResult(orderedDesigns.Count == matchedFiducials.Count, orderedDesigns, matchedFiducials, null);
		}

#endregion // Fiducial Matching
		
		/// <summary>
		/// Coefficients of the line Ax + By + C = 0 through both points. Example: (0,0) and (1,0)
		/// give A 0, B 1, C 0, which is the line y = 0.
		/// </summary>
		internal static (double A, double B, double C) CoefficientsFromEndPoints(Point2d p1, Point2d p2)
		{
			double a = p1.Y - p2.Y;
			double b = p2.X - p1.X;
			double c = (p1.X * p2.Y) - (p2.X * p1.Y);

			return (a, b, c);
		}
	}
}
