using System;
using System.Windows;

namespace Quaneren.Presentation.Core.Overlays;
/// <summary>
/// Event arguments for marquee resize events.
/// </summary>
public class MarqueeResizeEventArgs : EventArgs
{
    public MarqueeResizeEventArgs(Rect bounds)
    {
        Bounds = bounds;
    }
    /// <summary>
    /// Rectangle the marquee should occupy after the resize.
    /// </summary>
    public Rect Bounds { get; }
}
