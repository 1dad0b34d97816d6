using System.Windows;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Imaging.States
{
    /// <summary>
    /// Indicates that the user is making a marquee selection.
    /// </summary>
    public class MarqueeSelecting : State
    {
        #region Public Constructor(s)
        /// <summary>
        /// Constructs a new <see cref="MarqueeSelecting" />.
        /// </summary>
        /// <param name="clickPoint">The point that was clicked.</param>
        public MarqueeSelecting(Point clickPoint) 
        {
            // The click point is the fixed corner of the marquee.
            ClickPoint = clickPoint;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Returns the point that was clicked.
        /// </summary>
        public Point ClickPoint { get; }
        #endregion
    }
}
