/*
 * Turns a PolyEntity into a SplineEntity with the same points, closed flag, layers, seam, dynamic
 * entities and extension styles.
 */
namespace Quaneren.Core.Tools
{
    public class ConvertPolyToSplineTool
    {
	    public static readonly int MinimumRequiredPolyPointsForConversion = 4;

	    public static Entities.Entity ConvertPolyToSpline(Entities.Entity entity)
	    {
		    var poly = (Entities.PolyEntity)entity;
		    return new Entities.SplineEntity(poly.Layer, poly.SecondaryLayers, poly.Points, poly.IsClosed, poly.Seam, poly.DynamicEntities, poly.ExtensionStyles);
	    }
    }
}
