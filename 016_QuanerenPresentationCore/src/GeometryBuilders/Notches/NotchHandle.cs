/*
 * Wraps a generic geometry handle so that it also carries the notch it edits. The constructor
 * passes the visual, the notch position property, a point-type handle, the shapes and the drag
 * callbacks to the base handle, and it keeps the notch so callers can tell which notch a handle
 * belongs to. The static Is and IsNot methods let code filter mixed handle collections by type.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.VisualModel;
using System;
using System.Windows.Shapes;

namespace Quaneren.Presentation.Core.GeometryBuilders.Notches
{
    public class NotchHandle : GeometryHandle
    {
        public NotchHandle
        (
            EntityVisual visual,
            Notch notch,
            Point2d point,
            Shape shape,
            Shape cursorShape,
            Action<GeometryHandle, Point2d> visualMutator,
            Func<Point2d, Entity> entityCreator
        ) : base(
            visual,
            NotchHandleProperty.Position,
            GeometryPointType.Point,
            -1,
            point,
            shape,
            cursorShape,
            null,
            visualMutator,
            entityCreator)
        {
            Notch = notch;
        }

        /// <summary>
        /// Set only by the constructor. It holds the notch as it was when the handle was built, not
        /// the notch produced by later drags.
        /// </summary>
        public Notch Notch { get; private set; }

        public static bool Is(GeometryHandle handle)
        {
            return handle is NotchHandle;
        }

        public static bool IsNot(GeometryHandle handle)
        {
            return !Is(handle);
        }
    }
}
