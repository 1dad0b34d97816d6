/*
 * A snappable, non-breaking handle with no owning visual, fixed to SnappableHandleProperty.Point
 * with index -1 and its own size; Is and IsNot accept any IVisualHandle, not only geometry
 * handles.
 */
using System.Windows;
using System.Windows.Shapes;
using Quaneren.Core.Geometry;

namespace Quaneren.Presentation.Core.VisualModel.Handles
{
    public class SnappableHandle : GeometryHandle
    {
        public SnappableHandle(Point2d point, Shape shape, Size handleSize)
            : base(null, SnappableHandleProperty.Point, GeometryPointType.Point, -1, point, shape, null, null, null, null, true, false)
        {
            Size = handleSize;
        }

        public static bool Is(IVisualHandle handle)
        {
            return handle is SnappableHandle;
        }

        public static bool IsNot(IVisualHandle handle)
        {
            return !Is(handle);
        }
    }
}
