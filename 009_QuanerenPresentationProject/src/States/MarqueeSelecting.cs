using System.Windows;
using Quaneren.Core.Geometry;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Project.States
{
    /// <summary>
    /// Represents the state where a user selects multiple <see cref="Pattern"/>s 
    /// using the 'Marquee Select' tool in a to create a new selection field.
    /// </summary>
    public sealed class MarqueeSelecting : State
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MarqueeSelecting"/> state.
        /// </summary>
        public MarqueeSelecting(Point clickPoint)
        {
            // Fixed corner of the marquee in world coordinates. The other corner follows the
            // pointer.
            ClickPoint = clickPoint;
        }

        /// <summary>
        /// The mouse click point in world coordinates.
        /// </summary>
        public Point ClickPoint { get; }
    }
}
