/*
 * A non-snapping handle fixed to PreviewHandleProperty.Point whose visual mutator is its own
 * Mutate, set after the base constructor, so InvokeVisualMutator just moves this handle's shape.
 */
using System.Windows;
using System.Windows.Shapes;
using Quaneren.Core.Geometry;

namespace Quaneren.Presentation.Core.VisualModel.Handles
{
    public class PreviewHandle : GeometryHandle
    {
        public PreviewHandle(EntityVisual visual, Point2d point, Shape shape, Size handleSize)
            : base(visual, PreviewHandleProperty.Point, GeometryPointType.Point, -1, point, shape, null, null, null, null, false, false)
        {
            Size = handleSize;
            VisualMutator = Mutate;
        }

        /// <summary>
        /// Moves the shape by the difference from the stored Point, then stores the new point:
        /// going from (10, 10) to (15, 12) shifts the shape by (5, 2).
        /// </summary>
        private void Mutate(GeometryHandle handle, Point2d point)
        {
            Point2d v = point - Point;
            Vector vector = new Vector(v.X, v.Y);
            CanvasManager.Translate(Shape, vector);
            Point = point;
        }

        public static bool Is(GeometryHandle handle)
        {
            return handle is PreviewHandle;
        }

        public static bool IsNot(GeometryHandle handle)
        {
            return !Is(handle);
        }
    }
}
