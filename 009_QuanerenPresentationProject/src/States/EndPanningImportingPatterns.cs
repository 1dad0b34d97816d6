using System;
using System.Windows;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Project.States
{
    /// <summary>
    /// Represents the state of a <see cref="ProjectEditor"/> where a user has ended panning the importing patterns in the <see cref="ProjectEditor"/>.
    /// </summary>
    public class EndPanningImportingPatterns : State
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EndPanningImportingPatterns"/> class.
        /// </summary>
        public EndPanningImportingPatterns(DragPatternsImporting state)
        {
            // Panning always ends back in a specific import drag, so a null state is rejected; the
            // reference is kept so that drag can be resumed.
            DragState = state ?? throw new ArgumentNullException(nameof(state));
        }

        /// <summary>
        /// Returns the instance of the <see cref="DragPatternsImporting"/> state being panned.
        /// </summary>
        public DragPatternsImporting DragState { get; }
    }
}
