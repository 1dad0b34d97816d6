using System;
using System.Windows;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Project.States
{
    /// <summary>
    /// Represents the state of a <see cref="ProjectEditor"/> where a user zooms into the <see cref="ProjectEditor.Patterns"/>
    /// while in a <see cref="DragPatternsImporting"/> state.
    /// </summary>
    public class ZoomingPatternsImporting : State
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ZoomingPatternsImporting"/> class.
        /// </summary>
        public ZoomingPatternsImporting(DragPatternsImporting state)
        {
            // Zooming happens inside an import drag, so the drag state is required and kept so it
            // can be restored afterwards.
            PreviousState = state ?? throw new ArgumentNullException(nameof(state));
        }

        /// <summary>
        /// Returns the instance of the <see cref="DragPatternsImporting"/> state being zoomed.
        /// </summary>
        public DragPatternsImporting PreviousState { get; }

        /// <summary>
        /// Zooming does not use the mouse-capture interface, so capture and the recapture cursor
        /// are left as they are.
        /// </summary>
        public override bool IgnoreMouseCaptureInterface => true;
    }
}
