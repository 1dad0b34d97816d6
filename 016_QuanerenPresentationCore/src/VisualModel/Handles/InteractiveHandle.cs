/*
 * A handle with no owning visual, index -1 and no cursor shape or callbacks, which cannot snap or
 * break, carries its own size and keeps a selection flag that ToggleSelection flips.
 */
using System;
using System.Windows;
using System.Windows.Shapes;
using Quaneren.Core.Geometry;

namespace Quaneren.Presentation.Core.VisualModel.Handles
{
    public class InteractiveHandle : GeometryHandle
    {
        public InteractiveHandle(Enum property, GeometryPointType pointType, Point2d point, Shape shape, Size size)
            : base(null, property, pointType, -1, point, shape, null, null, null, null, false, false)
        {
            Size = size;
        }

        public void ToggleSelection()
        {
            IsSelected = !IsSelected;
        }

        public bool IsSelected { get; set; }
    }
}
