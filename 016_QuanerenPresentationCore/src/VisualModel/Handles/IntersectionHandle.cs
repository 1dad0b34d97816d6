/*
 * A snappable, non-breaking handle for a visual, fixed to IntersectionHandleProperty.Point and
 * point type Point with index -1 and drawn at the given size; Is accepts any IVisualHandle.
 */
using System.Windows;
using System.Windows.Shapes;
using Quaneren.Core.Geometry;

namespace Quaneren.Presentation.Core.VisualModel.Handles
{
    public class IntersectionHandle : GeometryHandle
    {
        public IntersectionHandle(EntityVisual visual, Point2d point, Shape shape, Shape cursorShape, Size size)
            : base(visual, IntersectionHandleProperty.Point, GeometryPointType.Point, -1, point, shape, cursorShape, null, null, null, true, false)
        {
            Size = size;
        }

        public static bool Is(IVisualHandle handle)
        {
            return handle is IntersectionHandle;
        }
    }
}
