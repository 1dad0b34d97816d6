using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Plugin.Templates.UI.Presentation.States;
using Plugin.Templates.UI.Properties;
using System;
using System.Windows;
using Templates.Engine.Controls;
using Templates.Engine.Utilities;

namespace Plugin.Templates.UI.TemplateEditing
{
    /// <summary>
    /// Converts a mouse drag into a new control offset. The result is expressed in model units for
    /// the linear cases and in canvas units for the radius and slanted corner cases.
    /// </summary>
    internal static class ControlOffsetProvider
    {
        public static double GetOffset(Point2d point, DragTwoPointControl state, Viewer viewer)
        {
            // Directional constraints are remapped onto the perpendicular axis by GetOffsetType
            // before the calculation.
            return GetOffset(viewer,
                             GetOffsetType(state.Control),
                             point,
                             state.StartPoint.ToPoint(),
                             state.VisualControlStart,
                             state.VisualControlEnd,
                             state.Start,
                             state.End,
                             state.Control.Offset);
        }

        public static double GetOffset(
            Viewer viewer,
            ControlPositionerType type,
            Point2d currentMousePoint,
            Point2d mouseStartPoint,
            Point2d visualStart,
            Point2d visualEnd,
            Point2d controlStart,
            Point2d controlEnd,
            double oldOffset)
        {
            // Dividing screen deltas by the zoom gives model units. For example, a 40 px drag at
            // scale 2 adds 20 to the offset.
            var zoom = viewer.View.ScaleFactor;

            switch (type)
            {
                case ControlPositionerType.Horizontal:
                    return (currentMousePoint.X - mouseStartPoint.X) / zoom + oldOffset;

                case ControlPositionerType.Vertical:
                    // Screen Y grows downward, so the subtraction is reversed to make an upward
                    // drag positive.
                    return (mouseStartPoint.Y - currentMousePoint.Y) / zoom + oldOffset;

                case ControlPositionerType.Radius:
                {
                    // This calculates the distance from the center of the arc to the mouse
                    var distanceFromCenter = viewer.GetCanvasPoint(currentMousePoint.ToVector2()).ToPoint2d().
                                                    DistanceTo(visualStart);

                    return distanceFromCenter;
                }

                case ControlPositionerType.Distance:
                {
                    // A vertical control line moves horizontally, so it reuses the
                    // horizontal-offset formula.
                    if (Math.Abs(controlStart.X - controlEnd.X) < double.Epsilon)
                    {
                        return (currentMousePoint.X - mouseStartPoint.X) / zoom + oldOffset;
                    }

                    // A horizontal control line moves vertically, so it reuses the vertical-offset
                    // formula.
                    if (Math.Abs(controlStart.Y - controlEnd.Y) < double.Epsilon)
                    {
                        return (mouseStartPoint.Y - currentMousePoint.Y) / zoom + oldOffset;
                    }

                    // Get a vector of the direction of the line
                    var lineVector = (controlEnd - controlStart).Unit();

                    // Get a vector that points outside to the left or right by rotating our direction vector
                    var outsideVectorOne = lineVector.Rotate(0, 1);
                    var outsideVectorTwo = lineVector.Rotate(0, -1);

                    // Calculate where the mouse is now, in canvas coordinates       
                    var mouseVector = viewer.GetCanvasPoint(currentMousePoint.ToVector2()).ToPoint2d() - visualStart;

                    // Calculate the projection of the mouse vector onto the outside vector
                    var magnitudeVector = outsideVectorOne * mouseVector.ScalarProjection(outsideVectorOne);

                    // Pythagorean theorem, because the mouse vector forms a right triangle with the outside vector and our previous direction vector
                    var offset = magnitudeVector.Abs();

                    // Determine if the mouse is moving in the same direction as our calculated outside vector
                    var pointOneLeft = EngineUtilities.PointLeftOfLine(
                        viewer.GetCanvasPoint(currentMousePoint.ToVector2()).ToPoint2d(),
                        visualStart,
                        visualEnd,
                        false);

                    // Determines which side of the line each perpendicular points to. The mouse
                    // side is then compared against both.
                    var vectorOneLeft = EngineUtilities.PointLeftOfLine(visualStart + outsideVectorOne, visualStart, visualEnd, false);

                    var vectorTwoLeft = EngineUtilities.PointLeftOfLine(visualStart + outsideVectorTwo, visualStart, visualEnd, false);

                    // If the mouse is on the same side as the first outside vector, the offset is negative by convention.
                    if (pointOneLeft == vectorOneLeft && pointOneLeft != vectorTwoLeft)
                    {
                        offset *= -1.0;
                    }

                    return offset;
                }

                default:
                    // Control types other than the four handled above cannot be dragged, so they
                    // are rejected with an exception.
                    throw new ArgumentOutOfRangeException(nameof(type));
            }
        }

        /// <summary>
        /// For a directional constraint the axis is swapped: anything not horizontal maps to
        /// horizontal, and horizontal maps to vertical.
        /// </summary>
        internal static ControlPositionerType GetOffsetType(Control control)
        {
            if (control is global::Templates.Engine.Controls.Constraints.DirectionalConstraint)
            {
                return (control.ControlType != ControlPositionerType.Horizontal)
                           ? ControlPositionerType.Horizontal
                           : ControlPositionerType.Vertical;
            }

            return control.ControlType;
        }
    }
}
