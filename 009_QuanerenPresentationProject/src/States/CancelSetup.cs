using System.Windows;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Project.States
{
    /// <summary>
    /// Represents the state where a user presses the 'Escape' while a <see cref="ProjectEditor"/> is in a <see cref="DragPatternsImporting"/> or
    /// <see cref="SelectingMultiplePatterns"/> state. Undos the last operation.
    /// </summary>
    public sealed class CancelSetup : State
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CancelSetup"/> class.
        /// </summary>
        public CancelSetup()
        {
        }
    }
}
