/*
 * Ranks font geometry points by integer value: center is 0, corners 1.
 */
namespace Quaneren.Presentation.Pattern.Elements.Font
{
    public static class FontGeometryPointPriority
    {
        public static readonly int Center = 0;
        public static readonly int Corner = 1;
    }
}
