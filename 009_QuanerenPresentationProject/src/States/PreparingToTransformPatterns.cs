using System.Windows;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Project.States
{
    /// <summary>
    /// Represents the state where a user is holding down the left mouse button while the <see cref="ProjectEditor"/>
    /// is in a <see cref="DragPatternsImporting"/> state. However that drag action has not officially triggered yet.
    /// </summary>
    public sealed class PreparingToTransformPatterns : State
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PreparingToTransformPatterns"/> state.
        /// </summary>
        public PreparingToTransformPatterns(Point clickPoint)
        {
            // Stored so the real transform can begin from the original press point once the drag
            // threshold is crossed.
            ClickPoint = clickPoint;
        }

        /// <summary>
        /// The point where the user first attempted to transform the patterns in the project editor canvas.
        /// </summary>
        public Point ClickPoint { get; }

        /// <summary>
        /// In this pre-drag state the mouse-capture interface is ignored, so the mouse is not
        /// captured before a drag actually starts.
        /// </summary>
        public override bool IgnoreMouseCaptureInterface => true;
    }
}
