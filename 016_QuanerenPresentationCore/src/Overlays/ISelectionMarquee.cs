/*
 * Contract for a selection overlay drawn as a WPF Path. It is shown at a point, then resized or
 * selected from a start point and the current point, and each of these returns a Rect.
 */
using System;
using System.Windows;
using System.Windows.Shapes;

namespace Quaneren.Presentation.Core.Overlays
{
    public interface ISelectionMarquee
    {
        bool IsVisible { get; }
        void Show(Point location);
        void Hide();
        Rect Resize(Point initialLocation, Point location);
        Rect Select(Point initialLocation, Point location);
        Rect SelectAndHide(Point initialLocation, Point location);
        void UpdateBrushes();
        Path Path { get; }
        event EventHandler<MarqueeResizeEventArgs> Resizing;
    }
}
