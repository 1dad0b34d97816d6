using Quaneren.Presentation.Core;
using System.Windows;
using Quaneren.Presentation.Core.Editors;
using CursorsPlus = Quaneren.Presentation.Core.CursorsPlus;

namespace Quaneren.Presentation.Project.States
{
    /// <summary>
    /// Represents the state of the <see cref="ProjectEditor"/> where it pans the <see cref="ProjectEditor.Patterns"/> when
    /// the 'Middle Mouse' button is down.
    /// </summary>
    public sealed class Pan : State, IContinuousRenderState, IMouseCapturedState
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Pan"/> class with a specified point to pan about.
        /// </summary>
        /// <param name="clickPoint">
        ///     The point, in world coordinates, to pan about. 
        /// </param>
        public Pan(Point clickPoint)
        {
            // World point under the cursor when panning began. The view is moved to keep this
            // point under the pointer.
            ClickPoint = clickPoint;
        }

        /// <summary>
        /// The point, in world coordinates, to pan about.
        /// </summary>
        public Point ClickPoint { get; }

        /// <summary>
        /// The same grabbing cursor as import panning, so both pans look alike.
        /// </summary>
        public object RecaptureCursor => CursorsPlus.Grabbing.Cursor;
    }
}
