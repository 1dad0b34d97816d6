/*
 * A WPF input element that maps a given point to a point on the canvas.
 */
using System.Windows;

namespace Quaneren.Presentation.Core.Rendering
{
    public interface IRenderingCanvas : IInputElement
    {
        Point GetCanvasPoint(Point point);
    }
}
