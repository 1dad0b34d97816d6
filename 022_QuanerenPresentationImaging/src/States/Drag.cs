using System.Windows;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering.Extensions;
using JetBrains.Annotations;
using SharpDX;
using Point = System.Windows.Point;

namespace Quaneren.Presentation.Imaging.States
{
    /// <summary>
    /// Indicates a dragging operation.
    /// </summary>
    public abstract class Drag : State
    {
        #region Protected Constructor(s)
        /// <summary>
        /// Constructs a new <see cref="Drag" />.
        /// </summary>
        protected Drag(Point startPoint)
        {
            // The start point must be in the same view space as the points later passed to
            // GetDisplacement.
            StartPoint = startPoint;
        } 
        #endregion

        #region Public Properties
        /// <summary>
        /// Returns the starting point of the drag.
        /// </summary>
        public Point StartPoint { get; }
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns the distance to drag.
        /// </summary>
        [Pure]
        public virtual Vector2 GetDisplacement(Point point) => (point - StartPoint).ToVector2(); 
        #endregion
    }
}
