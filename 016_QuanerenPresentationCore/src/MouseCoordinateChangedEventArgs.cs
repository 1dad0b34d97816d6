using System;
using System.Windows;

namespace Quaneren.Presentation.Core
{
    /// <summary>
    /// Carries the mouse position in canvas coordinates.
    /// </summary>
    public class MouseCoordinateChangedEventArgs : EventArgs
    {
        public MouseCoordinateChangedEventArgs(Point position)
        {
            Position = position;
        }

        public Point Position { get; }
    }
}
