/*
 * Cause of a geometry invalidation: Full, Added, Removed or Transformed.
 */
namespace Quaneren.Core.Geometry
{
    public enum GeometryInvalidateCause
    {
        Full,
        Added,
        Removed,
        Transformed
    }
}
