using System.Windows;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Project.States
{
    /// <summary>
    /// Represents the state where a user selects multiple <see cref="Pattern"/>s on the <see cref="ProjectEditor"/>
    /// using a left click and shift key.
    /// </summary>
    public sealed class SelectingMultiplePatterns : State
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SelectingMultiplePatterns"/> state.
        /// </summary>
        public SelectingMultiplePatterns()
        {
        }
    }
}
