using System;
using System.Drawing;

namespace Quaneren.UI
{
    /// <summary>Hands the graphics of a window's frame to a NonClientPaintEvent handler.</summary>
    public class NonClientPaintEventArgs : EventArgs
    {
        public NonClientPaintEventArgs(Graphics graphics)
        {
            Graphics = graphics;
        }

        public Graphics Graphics { get; private set; }
    }
}
