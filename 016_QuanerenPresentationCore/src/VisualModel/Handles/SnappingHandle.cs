/*
 * A snappable, non-breaking handle owned by a visual, fixed to SnappingHandleProperty.Point with
 * index -1 and its own size; Is and IsNot test for this type, subclasses included, and suit use as
 * predicates.
 */
using System.Windows;
using System.Windows.Shapes;
using Quaneren.Core.Geometry;

namespace Quaneren.Presentation.Core.VisualModel.Handles
{
    public class SnappingHandle : GeometryHandle
    {
        public SnappingHandle(EntityVisual visual, Point2d point, Shape shape, Size handleSize)
            : base(visual, SnappingHandleProperty.Point, GeometryPointType.Point, -1, point, shape, null, null, null, null, true, false)
        {
            Size = handleSize;
        }

        public static bool Is(GeometryHandle handle)
        {
            return handle is SnappingHandle;
        }

        public static bool IsNot(GeometryHandle handle)
        {
            return !Is(handle);
        }
    }
}
