using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using System.Collections.Generic;

namespace Quaneren.Core.Tools
{
    public static class ThinEntityTool
    {
	    public static bool IsEntityTypeSupported(Entity entity)
	    {
		    return entity is PolyEntity || entity is SplineEntity;
	    }

	    /// <summary>
        /// Returns a new entity that has had points removed within the maximum error. Poly and spline entities that lie within the maximum error
        /// of a straight line are converted to line entities.
        /// </summary>
        /// <param name="entity">The entity to thin.</param>
        /// <param name="maximumError">The maximum allowed error.</param>
        /// <returns>The new entity</returns>
        public static Entity GetThinnedEntity(Entity entity, double maximumError)
        {
            // A zero or negative error is replaced with 0.05 for thinning, but the straight-line
            // tests below use the value passed in.
            var enabledMaximumError = maximumError > 0 ? new PositiveDouble(maximumError) : new PositiveDouble(0.05);
	        switch (entity)
	        {
		        case PolyEntity poly:
			        // A polyline within the error of a straight line becomes a line from its start
			        // to its end, keeping its persistent id.
			        if (poly.Geometry.IsLine(maximumError))
				        return new LineEntity(poly.Layer, poly.SecondaryLayers, new Line2d(poly.Start, poly.End), poly.Seam.Clone(), poly.DynamicEntities, persistentId: poly.PersistentId);
			        return poly.With(geometry: poly.Geometry.Thin(enabledMaximumError));
		        case SplineEntity spline:
			        if (spline.Geometry.IsLine(maximumError))
				        return new LineEntity(spline.Layer, spline.SecondaryLayers, new Line2d(spline.Start, spline.End), spline.Seam.Clone(), spline.DynamicEntities, persistentId: spline.PersistentId);
			        return spline.With(geometry: spline.Geometry.Thin(enabledMaximumError));
	        }
	        return entity;
        }

        /// <summary>
        /// Removes points that lie within spacingTolerance of the next point, changing the list in
        /// place and returning the same list.
        /// </summary>
        internal static List<Point2d> Thin(this List<Point2d> points, double spacingTolerance)
        {
	        for (var i = 0; i < points.Count - 1; i++)
	        {
		        var point1 = points[i];
		        var point2 = points[i + 1];
		        if (point1.IsWithinCircle(point2, spacingTolerance))
		        {
			        // At the last pair the earlier point is removed, so the final endpoint stays.
			        if (i == points.Count - 2)
				        points.RemoveAt(i);
			        else
			        {
				        if (i > 0 && i < points.Count - 3)
				        {
					        // If the point three places ahead matches the second point of the
					        // pair, the first is removed instead, so both copies keep the same
					        // point.
					        if (points[i + 3].IsWithinCircle(point2, 0.00001))
					        {
						        points.RemoveAt(i); // Remove the start of the overlapping points to keep heights identical. You could always get around this by calling the new points to have the same height as the first one, but that would cause a jump in the middle
						        // Steps back so that index i is checked again against its new
						        // neighbour after the removal.
						        i--;
						        continue;
					        }
				        }
				        points.RemoveAt(i + 1);
			        }
			        // Back track to prevent the case where one point is within distance to two adjacent points 
			        i--;
		        }
	        }
	        return points;
        }
    }
}
