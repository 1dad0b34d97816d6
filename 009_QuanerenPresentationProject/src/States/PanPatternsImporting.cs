using System;
using System.Windows;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using CursorsPlus = Quaneren.Presentation.Core.CursorsPlus;

namespace Quaneren.Presentation.Project.States
{
    /// <summary>
    /// Represents the state of a <see cref="ProjectEditor"/> where a user drags the mouse pointer with a collection of selected
    /// <see cref="Pattern"/>s on the <see cref="ProjectEditor"/> while holding down the 'Middle Mouse' button while in a <see cref="DragPatternsImporting"/>
    /// state. Allows a user to move the <see cref="Pattern"/>s without plotting them onto the <see cref="ProjectEditor"/>.
    /// </summary>
    public sealed class PanPatternsImporting : State, IContinuousRenderState, IMouseCapturedState
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PanPatternsImporting"/> class with a specified collection of <see cref="Pattern"/> instances
        /// to be dragged and a bitmap visual representation of the collection of patterns.
        /// </summary>
        /// <param name="dragState">
        ///     The <see cref="DragPatternsImporting"/> state being panned.
        /// </param>
        /// <param name="startPoint">
        ///     The point where the pointer started panning in world coordinates,
        /// </param>
        public PanPatternsImporting(DragPatternsImporting dragState, Point startPoint)
        {
            // Keeps the import drag being panned so the editor can go back to it when panning
            // ends. A null state is rejected.
            DragState = dragState ?? throw new ArgumentNullException(nameof(dragState));
            // Pan offsets are measured from this world point.
            StartPoint = startPoint;
        }

        /// <summary>
        /// Returns the instance of the <see cref="DragPatternsImporting"/> state being panned.
        /// </summary>
        public DragPatternsImporting DragState { get; }

        /// <summary>
        /// The point where the pointer is panning <see cref="ProjectEditor.Patterns"/> in the <see cref="ProjectEditor.Canvas"/>
        /// in world coordinates.
        /// </summary>
        public Point StartPoint { get; }

        /// <summary>
        /// Grabbing cursor, shown again on each recapture while the import is panned.
        /// </summary>
        public object RecaptureCursor => CursorsPlus.Grabbing.Cursor;
    }
}
