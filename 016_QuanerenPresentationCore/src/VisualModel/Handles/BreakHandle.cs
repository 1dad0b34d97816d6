/*
 * A PreviewHandle subclass with type tests of its own; it moves like any PreviewHandle and, being
 * one, is skipped by the selection-based HitTest. Is and IsNot suit use as Where predicates.
 */
using System.Windows;
using System.Windows.Shapes;
using Quaneren.Core.Geometry;

namespace Quaneren.Presentation.Core.VisualModel.Handles
{
    public class BreakHandle : PreviewHandle
    {
        public BreakHandle(EntityVisual visual, Point2d point, Shape shape, Size handleSize)
            : base(visual, point, shape, handleSize)
        {
        }

        public static bool Is(GeometryHandle handle)
        {
            return handle is BreakHandle;
        }

        public static bool IsNot(GeometryHandle handle)
        {
            return !Is(handle);
        }
    }
}
