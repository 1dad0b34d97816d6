/*
 * Plain state that records the point where the marquee selection started and has no other
 * behaviour.
 */
using System.Windows;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Pattern.States
{
    public sealed class MarqueeSelecting : State
    {
        public MarqueeSelecting(Point clickPoint)
        {
            ClickPoint = clickPoint;
        }

        public Point ClickPoint { get; }
    }
}
